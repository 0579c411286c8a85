/*
 * Windows Forms preview window for a section report: the caller sets Report and calls PreLoad,
 * whose CheckRpt validates the data source, resolves a missing XML file (search, then a user
 * prompt), checks the Detail section and loads each sub-report layout recursively. CheckRpt also
 * hooks each Detail section's Format event to CheckForImage, which fills Picture controls from
 * file names held in specially named TextBoxes for every record. When the form loads it adds Save
 * and Help toolbar buttons, runs Report, reports captured exceptions and shows the document.
 * Report must be set before Load, and PreLoad must run before that Run for the image handling to
 * apply.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ActiveReports_Common;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace ActiveReports_Designer.Views
{
    public class RpxViewer : Form
    {
        /// <summary>
        /// Exceptions are collected here with Capture and displayed later with Show rather than
        /// thrown.
        /// </summary>
        private readonly ActiveReports_Common.IExceptionDispatchService exceptionDispatchService;
        /// <summary>
        /// Supplies the reports and XML directories and the file-search and report-lookup helpers
        /// used by CheckRpt and CheckForImage.
        /// </summary>
        private readonly ActiveReports_Common.RegistryUtilities registryUtilities;
        private readonly string fileNotFound = SharedResources.file_not_found;
        private readonly string warning = SharedResources.warning;
        private readonly string noDatasource = SharedResources.no_datasource;
        private readonly string noPattern = SharedResources.no_pattern;
        private readonly string noControls = SharedResources.no_controls;
        private readonly string renameDetail = SharedResources.renameDetail;
        private readonly string open = SharedResources.Open;
        private readonly string help = SharedResources.Help;
        private readonly string save = SharedResources.Save;
        /// <summary>
        /// Holds the first XML file the user picks in CheckRpt, so later data sources with missing
        /// files in the same PreLoad reuse it without asking again.
        /// </summary>
        private string xmlOverride = string.Empty;
        /// <summary>
        /// Initial directory of the save dialog; updated after each confirmed save.
        /// </summary>
        private string folder = string.Empty;
        private OpenFileDialog dlgOpenFile;
        private IContainer components;
        /// <summary>
        /// Last image loaded by CheckForImage; reset to null at the start of every call.
        /// </summary>
        private Image image;
        private Viewer arvMain;
        private ImageList imageList;

        public RpxViewer(ActiveReports_Common.IExceptionDispatchService exceptionDispatchService, ActiveReports_Common.RegistryUtilities registryUtilities, string initialFolder)
        {
            this.exceptionDispatchService = exceptionDispatchService;
            this.registryUtilities = registryUtilities;
            // Runs before InitializeComponent so any culture it sets is in place when the form's
            // resources are applied.
            DorririaSettings.SetupRuntimeCulture();
            InitializeComponent();
            folder = initialFolder;
            LoadResources();
        }

        public SectionReport Report { get; set; }

        #region TextBox Handling
        /// <summary>
        /// Returns false when Report is null or fails validation; clears xmlOverride first so an
        /// XML choice from an earlier call is not reused, and passes the reports directory as the
        /// folder for sub-report lookup.
        /// </summary>
        public bool PreLoad()
        {
            if (Report == null)
            {
                return false;
            }

            xmlOverride = string.Empty;
            return CheckRpt(registryUtilities.GetReportsDirectory(), Report);
        }
        
        protected override void Dispose(bool disposing)
        { 
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RpxViewer));
            arvMain = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
            imageList = new System.Windows.Forms.ImageList(this.components);
            dlgOpenFile = new OpenFileDialog();
            SuspendLayout();
            // 
            // arvMain
            // 
            arvMain.AnnotationDropDownVisible = true;
            resources.ApplyResources(arvMain, "arvMain");
            arvMain.BackColor = System.Drawing.SystemColors.Control;
            arvMain.CurrentPage = 0;
            arvMain.Name = "arvMain";
            arvMain.PreviewPages = 0;
            arvMain.Sidebar.ParametersPanel.ContextMenu = null;
            arvMain.Sidebar.ParametersPanel.Width = 180;
            arvMain.Sidebar.SearchPanel.ContextMenu = null;
            arvMain.Sidebar.SearchPanel.Width = 180;
            arvMain.Sidebar.ThumbnailsPanel.ContextMenu = null;
            arvMain.Sidebar.ThumbnailsPanel.Width = 180;
            arvMain.Sidebar.TocPanel.ContextMenu = null;
            arvMain.Sidebar.TocPanel.Text = "Contents";
            arvMain.Sidebar.TocPanel.Width = 180;
            arvMain.Sidebar.Width = 180;
            arvMain.ViewType = GrapeCity.Viewer.Common.Model.ViewType.Continuous;
            // 
            // imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "Save16x16.ico");
            imageList.Images.SetKeyName(1, "Help.ico");
            // 
            // RpxViewer
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(arvMain);
            MinimizeBox = false;
            Name = "rpxViewer";
            ShowInTaskbar = false;
            WindowState = FormWindowState.Maximized;
            Load += new EventHandler(OnFormLoad);
            ResumeLayout(false);
        }

        private void LoadResources()
        {
            arvMain.TableOfContents.Text = SharedResources.contents;
            Text = StringConstants.TitlePreview;
        }

        /// <summary>
        /// Runs the report inside a try so a failure is captured instead of escaping the Load
        /// handler; if the dispatch service's Show returns true, the form is closed.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            // Image indexes 0 and 1 match the Save16x16 and Help keys set in InitializeComponent.
            arvMain.Toolbar.ToolStrip.Items.Add(save, imageList.Images[0], OnSave);
            arvMain.Toolbar.ToolStrip.Items.Add(help, imageList.Images[1], OnHelp);
            try
            {
                Report.Run();
            }

            catch (Exception ex)
            {
                exceptionDispatchService.Capture(ex, Severity.Error);
            }

            if (exceptionDispatchService.Show(SharedResources.ExceptionFound + "\n\n", Text))
            {
                Close();
            }

            WindowState = FormWindowState.Maximized;
            arvMain.Document = Report.Document;
        }

        private void OnHelp(object sender, EventArgs e)
        {
            Utilities.ViewerHelpClick();
        }

        /// <summary>
        /// Saves the viewer's document under a name defaulting to the window title with an rdf
        /// extension; only IOException is caught and shown in a message box.
        /// </summary>
        private void OnSave(object sender, EventArgs e)
        {
            try
            {
                var saveRdf = new SaveFileDialog
                {
                    Title = save,
                    Filter = StringConstants.Docs,
                    InitialDirectory = folder,
                    FileName = Text,
                    DefaultExt = "rdf",
                    AddExtension = true
                };
                if (saveRdf.ShowDialog(this) == DialogResult.OK)
                {
                    folder = Path.GetDirectoryName(saveRdf.FileName);
                    arvMain.Document.Save(saveRdf.FileName);
                }
            }

            catch (IOException ex)
            {
                _ = MessageBox.Show(this, ex.ToString());
            }
        }

        /// <summary>
        /// The file name is upper-cased above the localized not-found text.
        /// </summary>
        private void ShowFileNotFoundMessage(string filename)
        {
            _ = MessageBox.Show(filename.ToUpper() + "\n" + fileNotFound, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled, which callers test by length.
        /// </summary>
        private string ShowOpenXml()
        {
            dlgOpenFile.Filter = StringConstants.Xml;
            dlgOpenFile.DefaultExt = "xml";
            dlgOpenFile.InitialDirectory = registryUtilities.GetXmlDirectory();
            dlgOpenFile.CheckFileExists = true;
            dlgOpenFile.FileName = string.Empty;
            dlgOpenFile.Title = open;
            return dlgOpenFile.ShowDialog(this) == DialogResult.OK ? dlgOpenFile.FileName : string.Empty;
        }

        /// <summary>
        /// Handles one image set in a detail record: IMAGE_FILENAME, IMAGE_HOLDER and optional
        /// IMAGE_NOT_FOUND, each with the suffix appended (suffix "_2" gives IMAGE_FILENAME_2).
        /// Returns false if the file-name or holder control is missing or of the wrong type, and
        /// true otherwise, even when no image could be loaded.
        /// </summary>
        private bool CheckForImage(Detail detail, string suffix)
        {
            const string fileNameProperty = "IMAGE_FILENAME";
            const string holderProperty = "IMAGE_HOLDER";
            const string notFoundProperty = "IMAGE_NOT_FOUND";

            Label lblImageNotFound = null;
            Picture picture;
            TextBox txt;
            ARControl fileNameControl;
            ARControl holderControl;
            ARControl notFoundControl;
            string name = fileNameProperty;
            string nameHolder = holderProperty;
            string nameNotFound = notFoundProperty;

            // The single-space suffix used for the first set has length 1 and so leaves the names
            // unsuffixed; "_1" has length 2 and is appended.
            if (suffix.Length > 1)
            {
                name += suffix;
                nameHolder += suffix;
                nameNotFound += suffix;
            }

            string filename = null;

            image = null;

            // Any exception from the lookup counts as a missing control.
            try
            {
                fileNameControl = detail.Controls[name];
            }

            catch
            {
                return false;
            }

            if (fileNameControl == null)
            {
                return false;
            }

            try
            {
                holderControl = detail.Controls[nameHolder];
            }

            catch
            {
                return false;
            }

            if (holderControl == null)
            {
                return false;
            }

            // The not-found label is optional, so a failed lookup just leaves it null instead of
            // ending the check.
            try
            {
                notFoundControl = detail.Controls[nameNotFound];
            }

            catch
            {
                notFoundControl = null;
            }

            // Compares the exact full type name, so derived types fail; a wrong type shows a
            // warning and returns false, which also stops the caller's suffix loop.
            if (fileNameControl.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.TextBox")
            {
                txt = fileNameControl as TextBox;
                if (txt != null)
                {
                    // The file-name text is hidden and the picture shown before the file is tried.
                    txt.Visible = false;
                }
            }

            else
            {
                _ = MessageBox.Show(SharedResources.MustBeATextBox, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (holderControl.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.Picture")
            {
                picture = holderControl as Picture;
                if (picture != null)
                {
                    picture.Visible = true;
                }
            }

            else
            {
                _ = MessageBox.Show(SharedResources.MustBeAPicture, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (notFoundControl != null)
            {
                if (notFoundControl.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.Label")
                {
                    lblImageNotFound = notFoundControl as Label;
                    if (lblImageNotFound != null)
                    {
                        lblImageNotFound.Visible = true;
                    }
                }

                else
                {
                    // A wrong-typed not-found control only warns; processing continues without a
                    // label.
                    _ = MessageBox.Show(SharedResources.MustBeALabel, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (txt != null && txt.Value != null)
            {
                try
                {
                    string text = txt.Value.ToString();
                    if (text != null)
                    {
                        string file = text.Trim();
                        if (file != null && file.Length >= 1)
                        {
                            // A name without extension gets ".BMP", so "logo" is looked up as
                            // "logo.BMP".
                            if (!Path.HasExtension(file))
                            {
                                file += ".BMP";
                            }

                            if (!File.Exists(file))
                            {
                                // A null search result keeps the original name, which then fails
                                // the existence check below.
                                string newfile = registryUtilities.PleaseFindThisFile(file);
                                if (newfile != null)
                                {
                                    file = newfile;
                                }
                            }

                            if (File.Exists(file))
                            {
                                filename = file;
                            }

                            else
                            {
                                // Shown once per record whose file cannot be found.
                                ShowFileNotFoundMessage(file);
                            }
                        }
                    }
                }

                catch (Exception)
                {
                    // Any failure while reading the value is treated as no file, without a
                    // message.
                    filename = null;
                }
            }

            if (filename != null)
            {
                try
                {
                    image = Image.FromFile(filename);
                }

                catch (Exception)
                {
                    // An unreadable or non-image file falls through to the not-found branch below.
                    image = null;
                }
            }

            if (image != null)
            {
                if (lblImageNotFound != null)
                {
                    lblImageNotFound.Visible = false;
                }

                if (picture != null)
                {
                    picture.Image = (GrapeCity.ActiveReports.Document.Drawing.Image)image;
                }
            }

            else
            {
                // Without an image the label is shown and the picture cleared and hidden, so a
                // stale image from an earlier record is not printed.
                if (lblImageNotFound != null)
                {
                    lblImageNotFound.Visible = true;
                }

                if (picture != null)
                {
                    picture.Image = null;

                    picture.Visible = false;
                }
            }

            // True tells the Format handler that this suffix existed, so it tries the next number.
            return true;
        }

        /// <summary>
        /// Format handler for each detail record: tries the unsuffixed set and stops if it exists;
        /// otherwise tries "_1", "_2", … until the first missing or wrong-typed set. With sets _1
        /// and _2 only, calls run " " false, "_1" true, "_2" true, "_3" false; a missing _1 means
        /// _2 is never checked.
        /// </summary>
        private void CheckForImage(object sender, EventArgs eArgs)
        {
            const string blank = " ";
            Detail detail = (Detail)sender;
            if (CheckForImage(detail, blank))
            {
                return;
            }

            bool more = true;

            int n = 1;

            while (more)
            {
                string suffix = "_" + n.ToString();
                more = CheckForImage(detail, suffix);
                ++n;
            }
        }
        #endregion

        #region Root Level Code
        /// <summary>
        /// Validates one report and, recursively, its sub-reports; prefix is the folder sub-report
        /// files are looked up from. Each failure shows a message and returns false at once.
        /// </summary>
        private bool CheckRpt(string prefix, SectionReport rpt)
        {
            if (rpt.DataSource == null)
            {
                _ = MessageBox.Show(noDatasource, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Only an exact XMLDataSource gets its file resolved; other data source types pass
            // straight to the Detail checks.
            if (rpt.DataSource.GetType() == typeof(XMLDataSource))
            {
                XMLDataSource xml = (XMLDataSource)rpt.DataSource;
                string url = xml.FileURL;
                // First attempt: FileURL combined with the XML directory and an ".xml" extension,
                // then the registry search.
                string filename = Utilities.AddPrefixSuffix(xml.FileURL, registryUtilities.GetXmlDirectory(), ".xml");
                if (!File.Exists(filename))
                {
                    string newfilename = registryUtilities.PleaseFindThisFile(filename);
                    if (newfilename != null)
                    {
                        filename = newfilename;
                    }
                }

                // Second attempt uses only the base name under the XML directory, so a FileURL
                // whose stored folder no longer exists can still resolve.
                if (!File.Exists(filename))
                {
                    string justfilename = Path.GetFileNameWithoutExtension(filename);
                    string newfilename = Utilities.AddPrefixSuffix(justfilename, registryUtilities.GetXmlDirectory(), ".xml");
                    if (!File.Exists(newfilename))
                    {
                        string foundfilename = registryUtilities.PleaseFindThisFile(newfilename);
                        if (foundfilename != null)
                        {
                            newfilename = foundfilename;
                        }
                    }

                    if (File.Exists(newfilename))
                    {
                        filename = newfilename;
                    }

                    else
                    {
                        if (xmlOverride.Length > 1)
                        {
                            // Reused without checking it still exists.
                            filename = xmlOverride;
                        }

                        else
                        {
                            ShowFileNotFoundMessage(url);
                            // A cancelled dialog returns an empty name, which aborts validation.
                            justfilename = ShowOpenXml();
                            if (justfilename.Length < 1)
                            {
                                return false;
                            }

                            newfilename = Utilities.AddPrefixSuffix(justfilename, registryUtilities.GetXmlDirectory(), ".xml");
                            if (File.Exists(newfilename))
                            {
                                if (xmlOverride.Length < 1)
                                {
                                    xmlOverride = newfilename;
                                }
                            }

                            else
                            {
                                ShowFileNotFoundMessage(newfilename);
                                return false;
                            }

                            filename = newfilename;
                        }
                    }
                }

                // Checked only after the file has been resolved.
                if (xml.RecordsetPattern.Length <= 0)
                {
                    _ = MessageBox.Show(noPattern, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // Writes the resolved path back so the run reads the file that was found.
                xml.FileURL = filename;
            }

            // The detail band must keep the name "Detail" to be found here.
            Detail detail = (Detail)rpt.Sections["Detail"];
            if (detail == null)
            {
                _ = MessageBox.Show(renameDetail, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            int detailcontrolcount = detail.Controls.Count;
            if (detailcontrolcount <= 0)
            {
                _ = MessageBox.Show(noControls, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Attached for this report and, through the recursion below, for each sub-report's own
            // Detail, so images are handled in every record.
            detail.Format += new EventHandler(CheckForImage);

            for (var index = 0; index < detailcontrolcount; ++index)
            {
                ARControl control = detail.Controls[index];
                // Sub-reports are recognised by exact type name, like the image controls.
                if (control.GetType().ToString() == "GrapeCity.ActiveReports.SectionReportModel.SubReport")
                {
                    SubReport subrpt = (SubReport)control;

                    // A sub-report with no name only warns; the loop moves on to the next control.
                    if (subrpt.ReportName == null)
                    {
                        _ = MessageBox.Show(ActiveReports_Common.SharedResources.RpxWarning, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    else
                    {
                        string subReportName = Path.GetFileNameWithoutExtension(subrpt.ReportName);
                        // Names not starting with '-' only warn: "orders.rpx" gives "orders" and a
                        // warning, "-orders" passes.
                        if (subReportName.Length > 0 && subReportName[0] != '-')
                        {
                            _ = MessageBox.Show(string.Format(ActiveReports_Common.SharedResources.BadSubReportFileName, subReportName), warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        string filename = subrpt.ReportName;
                        filename = Utilities.AddPrefixSuffix(filename, string.Empty, ".rpx");
                        // An empty result means not found; the message then names the expected
                        // path in the reports directory.
                        string layoutPath = registryUtilities.ReportFileExists(filename, prefix);
                        if (layoutPath.Length < 1)
                        {
                            filename = Utilities.AddPrefixSuffix(filename, registryUtilities.GetReportsDirectory(), ".rpx");
                            ShowFileNotFoundMessage(filename);
                            return false;
                        }

                        try
                        {
                            // The nested check looks up from this sub-report's folder; later
                            // sibling sub-reports in this loop keep this report's prefix.
                            string subprefix = Path.GetDirectoryName(layoutPath);
                            // The layout is loaded into a new report, given script references and
                            // assigned to the sub-report control before its own check runs.
                            var subReportLayout = new SectionReport();
                            using (var reader = XmlReader.Create(layoutPath))
                            {
                                subReportLayout.LoadLayout(reader);
                            }

                            ActiveReportsScripting.AddScriptReference(subReportLayout);
                            subrpt.Report = subReportLayout;
                            // A failure anywhere deeper in the tree ends this check too.
                            if (!CheckRpt(subprefix, subReportLayout))
                            {
                                return false;
                            }
                        }

                        catch (ReportException exc)
                        {
                            // Layout errors are shown but the loop continues with the next
                            // control; other exceptions are captured as warnings and fail the
                            // check.
                            _ = MessageBox.Show(exc.ToString());
                        }

                        catch (Exception exc)
                        {
                            exceptionDispatchService.Capture(exc, Severity.Warn);
                            return false;
                        }
                    }
                }
            }

            // Reached only when every sub-report resolved and passed its own check.
            return true;
        }
        #endregion
    }
}
