/*
 * Hosts a report layout designer in a Windows Forms window and routes its file commands through
 * this form's own handlers, so that opening, saving, recent files and crash recovery are tracked
 * in settings held by RegistryContainer and persisted with WriteData. Main gathers report names
 * from the command line and builds the form. It then offers to recover an autosaved copy, or else
 * loads a single named report, and finally starts a one-minute timer. The constructor docks the
 * designer's tool strips, relabels and rewires its File, Edit and Report menu items from
 * resources, and adds Exit, Settings and Help entries. The file handlers share currentFileName,
 * folder and the designer's dirty flag, and each pushes the opened or saved path into a five-slot
 * recent list. While the layout has unsaved changes, each tick writes it to a temp file and marks
 * recovery pending; Exit deletes that file and clears the mark once any save prompt is passed.
 */
namespace ActiveReports_Designer.Views
{
    using ActiveReports_Common;
    using ActiveReports_Designer.Classes;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Design;
    using GrapeCity.ActiveReports.Design.Toolbox;
    using GrapeCity.ActiveReports.Design.ReportExplorer;
    using System.Collections;
    using ActiveReports_Designer.Properties;
    using System.IO;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.Odbc;
    using System.Data.SqlClient;

    /// <summary>
    /// Main window. The designer control, toolbox, property grid and report explorer are created in
    /// InitializeComponent and wired together in the constructor. Most handlers disable the timer
    /// first and re-enable it at the end, so an autosave tick cannot run while a dialog's message
    /// loop is pumping. A handler that calls another one, such as OnSave calling OnSaveAs or OnOpen
    /// calling OnNew, gets the timer back on when the inner one returns.
    /// </summary>
    public class DesignerForm : Form
    {
        #region Fields

        /// <summary>
        /// Holds the recovery record and the recent-file slots; each change made to them here is
        /// followed by a WriteData call.
        /// </summary>
        private readonly RegistryContainer registryContainer;
        /// <summary>
        /// Supplies the working, reports and temp paths, and checks whether report files exist.
        /// </summary>
        private readonly RegistryUtilities registryUtilities;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerForm"/> class.
        /// </summary>
        /// <param name="registryContainer">Registry data container</param>
        /// <param name="registryUtilities">Registry helper functions</param>
        public DesignerForm(RegistryContainer registryContainer, RegistryUtilities registryUtilities)
        {
            // Must run first, because every control used below, the designer included, is created
            // there.
            InitializeComponent();
            this.registryContainer = registryContainer;
            this.registryUtilities = registryUtilities;
            argList = new ArrayList();
            // This is the designer's own menu strip. The overrides below assume the File, Edit and
            // Report menus sit at items 0, 1 and 2.
            menuStrip = reportDesigner.GetNamedToolStrip(NamedUserInterfaceElementNames.MenuStrip);
            toolStripContainer.TopToolStripPanel.Join(menuStrip, 0);
            fileStrip = reportDesigner.GetNamedToolStrip(NamedUserInterfaceElementNames.FileToolStrip);
            toolStripContainer.TopToolStripPanel.Join(fileStrip, 1);
            // This strip is looked up by name and joined only when found, on row 2 after the menu
            // and file strips, which are joined on rows 0 and 1 without a check.
            mcamStrip = reportDesigner.GetNamedToolStrip("Menus_Commands_Actions_Minus_FileToolStrip");
            if (mcamStrip != null)
            {
                toolStripContainer.TopToolStripPanel.Join(mcamStrip, 2);
            }
            // Set before LoadResources, which copies it into the caption.
            title = Resources.Title;
            LoadResources();
            // Attached here so the designer shows its selections in this grid and takes its tools
            // from this toolbox.
            reportDesigner.Toolbox = reportToolbox;
            reportDesigner.PropertyGrid = reportPropertyGrid;
            // InitializeComponent leaves the layer list unbound and binds only the report
            // explorer, so the layer list is bound here.
            layerList.ReportDesigner = reportDesigner;
            LoadTools(reportToolbox);
            // Loading or clearing a report refreshes the toolbox and switches the explorer between
            // its plain and tabbed layout.
            reportDesigner.LayoutChanged += OnLayoutChanged;
            // These match the designer's items by their built-in English captions, so they must
            // see the items before anything relabels them; each override changes only the items it
            // finds.
            OverrideFileItems();
            OverrideMenuItems();
            OverrideEditMenuItems();
            OverrideReportMenuItems();
            // OnFile puts the recent files in place of the RF1 anchor each time the File menu opens.
            ToolStripDropDownItem fileMenu = (ToolStripDropDownItem)menuStrip.Items[0];
            // Added after OverrideMenuItems, so the RF1 anchor and Exit end the File menu below
            // the rewired New, Open, Save and Save As.
            fileMenu.DropDownItems.Add(new ToolStripSeparator { Name = "RF1" });
            fileMenu.DropDownItems.Add(new ToolStripMenuItem(Resources.mnuExit, null, OnExit) { ToolTipText = Resources.mnuExitToolTip });
            // Subscribed after RF1 exists, so OnFile finds its anchor on the first opening.
            fileMenu.DropDownOpening += OnFile;
            // The image indexes follow the keys set in InitializeComponent: 3 is Settings.ico, 1
            // is Help.ico and 2 is App.ico.
            menuStrip.Items.Add(new ToolStripMenuItem(Resources.mnuSettings, imageList.Images[3], OnSettings) { ToolTipText = Resources.mnuSettingsToolTip });
            ToolStripMenuItem helpMenu = new ToolStripMenuItem(Resources.mnuHelp) { ToolTipText = Resources.mnuHelpToolTip };
            helpMenu.DropDownItems.Add(new ToolStripMenuItem(Resources.mnuHelp, imageList.Images[1], OnHelp) { ToolTipText = Resources.mnuHelpToolTip });
            helpMenu.DropDownItems.Add(new ToolStripMenuItem(Resources.mnuAbout, imageList.Images[2], OnAbout) { ToolTipText = Resources.mnuAboutToolTip });
            menuStrip.Items.Add(helpMenu);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Main method for .NET executable.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The first element is the program path; the loop below drops it by its .exe
            // extension.
            string[] argv = Environment.GetCommandLineArgs();
            RegistryUtilities registryUtilities = new RegistryUtilities();
            RegistryData data = new RegistryData();
            // Built before the arguments are read, so the constructor has already changed the
            // working directory by then.
            DesignerForm form = new DesignerForm(new RegistryContainer(registryUtilities, data), registryUtilities);
            ArrayList list = new ArrayList();
            foreach (string argument in argv)
            {
                list.Add(argument.Trim().Replace('@', ' ').ToLower());
            }

            // Tokens are joined with spaces until one has an extension, which rebuilds a name
            // split across arguments. Trace: [c:\app\designer.exe, my, sales.rpx] first gives
            // .exe, so name is cleared. "my" has no extension and waits. "sales.rpx" completes "my
            // sales.rpx", which goes to argList. Trailing tokens with no extension are dropped.
            string name = string.Empty;

            foreach (object o in list)
            {
                string token = o.ToString().ToLower();
                if (name.Length > 0)
                {
                    name += " ";
                }

                name += token;
                string extension = Path.GetExtension(token).ToLower();
                if (extension.Length != 0)
                {
                    // A program or library path is dropped together with any tokens collected
                    // before it.
                    if (extension == ".exe" || extension == ".dll")
                    {
                        name = string.Empty;
                    }

                    if (name.Length != 0)
                    {
                        form.argList.Add(name);
                        name = string.Empty;
                    }
                }
            }

            list.Clear();

            // A recovered session takes priority; command-line reports load only when no recovery
            // is pending or the user declines it.
            if (!form.CheckForRecovery())
            {
                form.CommandLineReports();
            }

            // Autosave starts only now, after any recovery or command-line load, and fires every
            // 60000 ms, one minute, as set in InitializeComponent.
            form.timer.Enabled = true;
            form.timer.Start();
            Application.Run(form);
        }

        /// <summary>
        /// Disposes the component container, which holds the image list and timer; the controls are
        /// disposed with the form's control tree by the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds eight data component types to the toolbox's Data category. The constructor passes
        /// reportToolbox, which serves as the IToolboxService.
        /// </summary>
        private static void LoadTools(IToolboxService toolbox)
        {
            Type[] deftools = { typeof(DataSet), typeof(DataView), typeof(OleDbConnection), typeof(OleDbDataAdapter), typeof(OdbcConnection), typeof(OdbcDataAdapter), typeof(SqlConnection), typeof(SqlDataAdapter) };
            foreach (Type t in deftools)
            {
                toolbox.AddToolboxItem(new ToolboxItem(t), "Data");
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignerForm));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.mainContainer = new System.Windows.Forms.SplitContainer();
            this.bodyContainer = new System.Windows.Forms.SplitContainer();
            this.reportToolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox();
            this.designerExplorerPropertyGridContainer = new System.Windows.Forms.SplitContainer();
            this.reportDesigner = new GrapeCity.ActiveReports.Design.Designer();
            this.explorerPropertyGridContainer = new System.Windows.Forms.SplitContainer();
            this.reportExplorerTabControl = new System.Windows.Forms.TabControl();
            this.reportExplorerTabPage = new System.Windows.Forms.TabPage();
            this.reportExplorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
            this.layersTabPage = new System.Windows.Forms.TabPage();
            this.layerList = new GrapeCity.ActiveReports.Design.LayerList();
            this.reportPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainContainer)).BeginInit();
            this.mainContainer.Panel1.SuspendLayout();
            this.mainContainer.Panel2.SuspendLayout();
            this.mainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bodyContainer)).BeginInit();
            this.bodyContainer.Panel1.SuspendLayout();
            this.bodyContainer.Panel2.SuspendLayout();
            this.bodyContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reportToolbox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.designerExplorerPropertyGridContainer)).BeginInit();
            this.designerExplorerPropertyGridContainer.Panel1.SuspendLayout();
            this.designerExplorerPropertyGridContainer.Panel2.SuspendLayout();
            this.designerExplorerPropertyGridContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.explorerPropertyGridContainer)).BeginInit();
            this.explorerPropertyGridContainer.Panel1.SuspendLayout();
            this.explorerPropertyGridContainer.Panel2.SuspendLayout();
            this.explorerPropertyGridContainer.SuspendLayout();
            this.reportExplorerTabControl.SuspendLayout();
            this.reportExplorerTabPage.SuspendLayout();
            this.layersTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer.ContentPanel, "toolStripContainer.ContentPanel");
            // 
            // toolStripContainer
            // 
            resources.ApplyResources(this.toolStripContainer, "toolStripContainer");
            this.toolStripContainer.Name = "toolStripContainer";
            // 
            // mainContainer
            // 
            resources.ApplyResources(this.mainContainer, "mainContainer");
            this.mainContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainContainer.Name = "mainContainer";
            // 
            // mainContainer.Panel1
            // 
            this.mainContainer.Panel1.Controls.Add(this.toolStripContainer);
            // 
            // mainContainer.Panel2
            // 
            this.mainContainer.Panel2.Controls.Add(this.bodyContainer);
            // 
            // bodyContainer
            // 
            resources.ApplyResources(this.bodyContainer, "bodyContainer");
            this.bodyContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.bodyContainer.Name = "bodyContainer";
            // 
            // bodyContainer.Panel1
            // 
            this.bodyContainer.Panel1.Controls.Add(this.reportToolbox);
            // 
            // bodyContainer.Panel2
            // 
            this.bodyContainer.Panel2.Controls.Add(this.designerExplorerPropertyGridContainer);
            // 
            // reportToolbox
            // 
            this.reportToolbox.DesignerHost = null;
            resources.ApplyResources(this.reportToolbox, "reportToolbox");
            this.reportToolbox.Name = "reportToolbox";
            // 
            // designerExplorerPropertyGridContainer
            // 
            resources.ApplyResources(this.designerExplorerPropertyGridContainer, "designerExplorerPropertyGridContainer");
            this.designerExplorerPropertyGridContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.designerExplorerPropertyGridContainer.Name = "designerExplorerPropertyGridContainer";
            // 
            // designerExplorerPropertyGridContainer.Panel1
            // 
            this.designerExplorerPropertyGridContainer.Panel1.Controls.Add(this.reportDesigner);
            // 
            // designerExplorerPropertyGridContainer.Panel2
            // 
            this.designerExplorerPropertyGridContainer.Panel2.Controls.Add(this.explorerPropertyGridContainer);
            // 
            // reportDesigner
            // 
            this.reportDesigner.EnablePreview = false;
            this.reportDesigner.IsDirty = false;
            this.reportDesigner.LaunchDataSourceWizard = true;
            this.reportDesigner.LockControls = false;
            resources.ApplyResources(this.reportDesigner, "reportDesigner");
            this.reportDesigner.Name = "reportDesigner";
            this.reportDesigner.PreviewPages = 10;
            this.reportDesigner.PromptUser = true;
            this.reportDesigner.PropertyGrid = null;
            this.reportDesigner.ReportPartsDirectory = "";
            this.reportDesigner.ReportTabsPanelVisible = true;
            this.reportDesigner.ReportTabsVisible = true;
            this.reportDesigner.ShowDataSourceIcon = true;
            this.reportDesigner.Toolbox = null;
            this.reportDesigner.ToolBoxItem = null;
            // 
            // explorerPropertyGridContainer
            // 
            resources.ApplyResources(this.explorerPropertyGridContainer, "explorerPropertyGridContainer");
            this.explorerPropertyGridContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.explorerPropertyGridContainer.Name = "explorerPropertyGridContainer";
            // 
            // explorerPropertyGridContainer.Panel1
            // 
            this.explorerPropertyGridContainer.Panel1.Controls.Add(this.reportExplorerTabControl);
            // 
            // explorerPropertyGridContainer.Panel2
            // 
            this.explorerPropertyGridContainer.Panel2.Controls.Add(this.reportPropertyGrid);
            // 
            // reportExplorerTabControl
            // 
            this.reportExplorerTabControl.Controls.Add(this.reportExplorerTabPage);
            this.reportExplorerTabControl.Controls.Add(this.layersTabPage);
            resources.ApplyResources(this.reportExplorerTabControl, "reportExplorerTabControl");
            this.reportExplorerTabControl.Name = "reportExplorerTabControl";
            this.reportExplorerTabControl.SelectedIndex = 0;
            // 
            // reportExplorerTabPage
            // 
            this.reportExplorerTabPage.Controls.Add(this.reportExplorer);
            resources.ApplyResources(this.reportExplorerTabPage, "reportExplorerTabPage");
            this.reportExplorerTabPage.Name = "reportExplorerTabPage";
            this.reportExplorerTabPage.UseVisualStyleBackColor = true;
            // 
            // reportExplorer
            // 
            this.reportExplorer.ReportDesigner = this.reportDesigner;
            resources.ApplyResources(this.reportExplorer, "reportExplorer");
            this.reportExplorer.Name = "reportExplorer";
            // 
            // layersTabPage
            // 
            this.layersTabPage.Controls.Add(this.layerList);
            resources.ApplyResources(this.layersTabPage, "layersTabPage");
            this.layersTabPage.Name = "layersTabPage";
            this.layersTabPage.UseVisualStyleBackColor = true;
            // 
            // layerList
            // 
            this.layerList.ReportDesigner = null;
            resources.ApplyResources(this.layerList, "layerList");
            this.layerList.Name = "layerList";
            // 
            // reportPropertyGrid
            // 
            resources.ApplyResources(this.reportPropertyGrid, "reportPropertyGrid");
            this.reportPropertyGrid.Name = "reportPropertyGrid";
            // 
            // dlgSaveFile
            // 
            this.dlgSaveFile.DefaultExt = "rpx";
            this.dlgSaveFile.FileName = "t.rpx";
            this.dlgSaveFile.InitialDirectory = "\\";
            // 
            // dlgOpenFile
            // 
            this.dlgOpenFile.DefaultExt = "rpx";
            this.dlgOpenFile.FileName = "t.rpx";
            this.dlgOpenFile.InitialDirectory = "\\";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Preview.ico");
            this.imageList.Images.SetKeyName(1, "Help.ico");
            this.imageList.Images.SetKeyName(2, "App.ico");
            this.imageList.Images.SetKeyName(3, "Settings.ico");
            // 
            // timer
            // 
            this.timer.Interval = 60000;
            this.timer.Tick += new System.EventHandler(this.TimerTick);
            // 
            // DesignerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainContainer);
            this.Name = "DesignerForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.mainContainer.Panel1.ResumeLayout(false);
            this.mainContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainContainer)).EndInit();
            this.mainContainer.ResumeLayout(false);
            this.bodyContainer.Panel1.ResumeLayout(false);
            this.bodyContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bodyContainer)).EndInit();
            this.bodyContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.reportToolbox)).EndInit();
            this.designerExplorerPropertyGridContainer.Panel1.ResumeLayout(false);
            this.designerExplorerPropertyGridContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.designerExplorerPropertyGridContainer)).EndInit();
            this.designerExplorerPropertyGridContainer.ResumeLayout(false);
            this.explorerPropertyGridContainer.Panel1.ResumeLayout(false);
            this.explorerPropertyGridContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.explorerPropertyGridContainer)).EndInit();
            this.explorerPropertyGridContainer.ResumeLayout(false);
            this.reportExplorerTabControl.ResumeLayout(false);
            this.reportExplorerTabPage.ResumeLayout(false);
            this.layersTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets the caption and changes the process working directory to GetSstDirectory, so
        /// relative file paths used later resolve there.
        /// </summary>
        private void LoadResources()
        {
            Text = title;
            Directory.SetCurrentDirectory(registryUtilities.GetSstDirectory());
        }

        /// <summary>
        /// Closing the window goes through Exit for the save prompt and cleanup. A cancelled prompt
        /// makes Exit return false and keeps the window open. Once Exit has set isExiting, the
        /// close raised by Application.Exit passes unchecked.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!isExiting)
            {
                e.Cancel = !Exit();
            }
        }

        /// <summary>
        /// Only ReportLoad and ReportClear are handled; the toolbox refresh here matches
        /// EnableTabs.
        /// </summary>
        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type == LayoutChangeType.ReportLoad || e.Type == LayoutChangeType.ReportClear)
            {
                reportToolbox.Reorder(reportDesigner);
                reportToolbox.EnsureCategories();
                reportToolbox.Refresh();
                CreateReportExplorer();
            }
        }

        /// <summary>
        /// Runs the designer's report settings action with autosave paused.
        /// </summary>
        private void OnSettings(object sender, EventArgs e)
        {
            timer.Enabled = false;
            reportDesigner.ExecuteAction(DesignerAction.ReportSettings);
            timer.Enabled = true;
        }

        /// <summary>
        /// Previews a copy. The layout is written to a temp XML file and read into a new
        /// SectionReport, so the viewer never runs the report held by the designer.
        /// </summary>
        private void OnPreview(object sender, EventArgs e)
        {
            timer.Enabled = false;
            string tempFile = registryUtilities.TempName("ActiveReports_Designer_Temp", ".XML");
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(tempFile);
            ((SectionReport)(reportDesigner.Report)).SaveLayout(writer);
            writer.Close();
            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(tempFile);
            SectionReport report = new SectionReport();
            report.LoadLayout(xmlReader);
            xmlReader.Close();
            // Script references are added to the copy only. The viewer dialog is shown only when
            // PreLoad returns true.
            ActiveReportsScripting.AddScriptReference(report);
            string reportsDirectory = registryUtilities.GetReportsDirectory();
            RpxViewer viewer = new RpxViewer(new ExceptionDispatchService(new MessageBoxService()), registryUtilities, reportsDirectory);
            viewer.Report = report;
            if (viewer.PreLoad())
            {
                viewer.ShowDialog(this);
            }

            timer.Enabled = true;
        }

        /// <summary>
        /// Pauses autosave while the help page is opened.
        /// </summary>
        private void OnHelp(object sender, EventArgs e)
        {
            timer.Enabled = false;
            HelpBrowser.Show(@"Machine/ActiveReports_Designer.htm");
            timer.Enabled = true;
        }

        private void OnAbout(object sender, EventArgs e)
        {
            // Shown modeless with this form as owner, so the designer stays usable while the box
            // is open.
            About aboutBox = new About();
            aboutBox.Show(this);
        }

        /// <summary>
        /// Rebuilds the recent-file entries of the File drop-down, and sender must be a
        /// ToolStripDropDownItem. RecentFiles is used from slot 1 (newest) to slot 5; slot 0 is
        /// never read.
        /// </summary>
        private void OnFile(object sender, EventArgs e)
        {
            ToolStripDropDownItem item = sender as ToolStripDropDownItem;

            // The first pass removes any RF2 to RF5 items left from the previous opening. Each
            // name is removed once, and setting j to 1000 ends the inner loop.
            for (int i = 2; i <= 5; i++)
            {
                string name = "RF" + i.ToString();

                for (int j = 0; j < item.DropDownItems.Count; j++)
                {
                    if (item.DropDownItems[j].Name.CompareTo(name) == 0)
                    {
                        item.DropDownItems.RemoveAt(j);
                        j = 1000;
                    }
                }
            }

            // RF1 is either the separator added in the constructor or the RF1 item that replaced
            // it on an earlier opening. If it is not found, nothing is rebuilt.
            int index = -1;

            for (int i = 0; i < item.DropDownItems.Count; i++)
            {
                if (item.DropDownItems[i].Name.CompareTo("RF1") == 0)
                {
                    index = i;
                    i = 1000;
                }
            }

            if (index < 0)
            {
                return;
            }

            // Each existing file becomes an item named RF1 to RF5, inserted in turn at index, so
            // the items keep slot order. Only slot 1 replaces the RF1 anchor. Trace: with RF1 at 6
            // and files in slots 1 and 2, the RF1 item goes to 6 and RF2 to 7. If slot 1 is
            // missing, the separator stays, and later items are inserted above it.
            for (int i = 1; i <= 5; i++)
            {
                string name = "RF" + i.ToString();
                string filename = registryContainer.RegistryData.RecentFiles[i];

                // Names of length 0 or 1 count as empty slots. Files that no longer exist are
                // skipped without clearing their slot.
                if (filename.Length > 1 && File.Exists(filename))
                {
                    ToolStripMenuItem newItem = new ToolStripMenuItem(filename, null, OnRecentFile, name);

                    if (i == 1)
                    {
                        item.DropDownItems.RemoveAt(index);
                    }

                    item.DropDownItems.Insert(index, newItem);
                    index++;
                }
            }
        }

        /// <summary>
        /// Starts a blank report only after SaveChanges allows it. On a cancelled prompt the old
        /// report stays as it is and is still marked dirty, which OnOpen and OnRecentFile check
        /// for.
        /// </summary>
        private void OnNew(object sender, EventArgs e)
        {
            timer.Enabled = false;
            if (SaveChanges(true))
            {
                reportDesigner.NewReport();
                reportDesigner.IsDirty = false;
                // Returns to the default name, so the next Save goes through Save As.
                currentFileName = StringConstants.TdotRpx;
                Text = title;
            }

            timer.Enabled = true;
            EnableTabs();
        }

        private void OnOpen(object sender, EventArgs e)
        {
            timer.Enabled = false;
            dlgOpenFile.Title = SharedResources.Open;
            dlgOpenFile.FileName = currentFileName;
            dlgOpenFile.Filter = StringConstants.Rpx;
            // GetDirectoryName returns an empty string for a bare name such as the default one.
            // The dialog then falls back to the last used folder, or to the reports directory when
            // no folder has been used yet.
            string directory = Path.GetDirectoryName(currentFileName);
            if (directory != null && (directory.Length > 1 && Directory.Exists(directory)))
            {
                dlgOpenFile.InitialDirectory = directory;
            }
            else
            {
                dlgOpenFile.InitialDirectory = folder == string.Empty ? registryUtilities.GetReportsDirectory() : folder;
            }

            if (dlgOpenFile.ShowDialog(this) == DialogResult.OK)
            {
                // OnNew re-enables the timer, so it runs again even on the early return below.
                OnNew(sender, e);
                // OnNew leaves the report dirty only when its save prompt was cancelled, and then
                // nothing is loaded.
                if (reportDesigner.IsDirty)
                {
                    return;
                }

                reportDesigner.LoadReport(new FileInfo(dlgOpenFile.FileName));
                // folder and currentFileName track the last file opened or saved; the caption and
                // the recent list follow them.
                folder = Path.GetDirectoryName(dlgOpenFile.FileName);
                currentFileName = dlgOpenFile.FileName;
                Text = title + " - " + currentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(currentFileName);
            }

            timer.Enabled = true;
            EnableTabs();
        }

        private void OnSaveAs(object sender, EventArgs e)
        {
            timer.Enabled = false;
            dlgSaveFile.Title = Resources.mnuSaveAs;
            dlgSaveFile.FileName = currentFileName;
            dlgSaveFile.Filter = StringConstants.Rpx;
            string directory = Path.GetDirectoryName(currentFileName);
            if (directory != null && (directory.Length > 1 && Directory.Exists(directory)))
            {
                dlgSaveFile.InitialDirectory = directory;
            }
            else
            {
                // Unlike OnOpen, this has no reports-directory fallback: an empty folder is passed
                // straight to the dialog.
                dlgSaveFile.InitialDirectory = folder;
            }

            if (dlgSaveFile.ShowDialog(this) == DialogResult.OK)
            {
                reportDesigner.SaveReport(new FileInfo(dlgSaveFile.FileName));
                folder = Path.GetDirectoryName(dlgSaveFile.FileName);
                currentFileName = dlgSaveFile.FileName;
                Text = title + " - " + currentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(currentFileName);
            }

            timer.Enabled = true;
            EnableTabs();
        }

        /// <summary>
        /// A report with no unsaved changes, or a new one that still has the default name, goes
        /// through the Save As dialog; a changed one is written straight to the resolved current
        /// name.
        /// </summary>
        private void OnSave(object sender, EventArgs e)
        {
            timer.Enabled = false;
            if (!reportDesigner.IsDirty || currentFileName == StringConstants.TdotRpx)
            {
                OnSaveAs(sender, e);
            }
            else
            {
                // The path is built by Utilities.AddPrefixSuffix from currentFileName, folder and
                // .rpx, and that result becomes the new current name.
                string fullPath = Utilities.AddPrefixSuffix(currentFileName, folder, ".rpx");
                reportDesigner.SaveReport(new FileInfo(fullPath));
                folder = Path.GetDirectoryName(fullPath);
                currentFileName = fullPath;
                Text = title + " - " + currentFileName;
                reportDesigner.IsDirty = false;
                RecentFileSave(currentFileName);
            }

            timer.Enabled = true;
            EnableTabs();
        }

        private void OnRecentFile(object sender, EventArgs e)
        {
            string filename;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Item names RF1 to RF5 map to the recent slots with the same numbers; any other name
            // does nothing.
            if (item.Name.CompareTo("RF1") == 0)
            {
                filename = registryContainer.RegistryData.RecentFiles[1];
            }
            else if (item.Name.CompareTo("RF2") == 0)
            {
                filename = registryContainer.RegistryData.RecentFiles[2];
            }
            else if (item.Name.CompareTo("RF3") == 0)
            {
                filename = registryContainer.RegistryData.RecentFiles[3];
            }
            else if (item.Name.CompareTo("RF4") == 0)
            {
                filename = registryContainer.RegistryData.RecentFiles[4];
            }
            else if (item.Name.CompareTo("RF5") == 0)
            {
                filename = registryContainer.RegistryData.RecentFiles[5];
            }
            else
            {
                return;
            }

            // A missing file only raises a warning, and its slot stays in the recent list.
            if (!File.Exists(filename))
            {
                ShowFileNotFoundMessage(filename);
                return;
            }

            timer.Enabled = false;
            // Goes through OnNew for the save prompt. OnNew turns the timer back on, which also
            // holds after the early return below.
            OnNew(sender, e);
            // As in OnOpen, a cancelled save prompt leaves the report dirty and loads nothing.
            if (reportDesigner.IsDirty)
            {
                return;
            }

            reportDesigner.LoadReport(new FileInfo(filename));
            folder = Path.GetDirectoryName(filename);
            currentFileName = filename;
            Text = title + " - " + currentFileName;
            reportDesigner.IsDirty = false;
            RecentFileSave(currentFileName);
            timer.Enabled = true;
            EnableTabs();
        }

        /// <summary>
        /// The result is ignored here: a cancelled save prompt just leaves the window open.
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// Joins one strip to the given row of the top panel, the same call the constructor makes
        /// directly.
        /// </summary>
        private void AppendToolStrip(int row, ToolStrip strip)
        {
            toolStripContainer.TopToolStripPanel.Join(strip, row);
        }

        /// <summary>
        /// Joins the strips to one row, starting from the last; an empty list joins nothing.
        /// </summary>
        private void AppendToolStrips(int row, IList<ToolStrip> toolStrips)
        {
            ToolStripPanel toolStripPanel = toolStripContainer.TopToolStripPanel;
            int i = toolStrips.Count;

            while (--i >= 0)
            {
                toolStripPanel.Join(toolStrips[i], row);
            }
        }

        /// <summary>
        /// Section reports show the explorer directly in the panel with no tabs, which hides the
        /// Layers page. Other report types get the tab control back, with the explorer on its first
        /// page. The Contains checks make repeated calls for the same type do nothing.
        /// </summary>
        private void CreateReportExplorer()
        {
            if (reportDesigner.ReportType == DesignerReportType.Section)
            {
                if (explorerPropertyGridContainer.Panel1.Controls.Contains(reportExplorerTabControl))
                {
                    reportExplorerTabControl.TabPages[0].SuspendLayout();
                    explorerPropertyGridContainer.Panel1.SuspendLayout();
                    // Adding the explorer to the panel moves it out of the first tab page, since a
                    // control has only one parent.
                    explorerPropertyGridContainer.Panel1.Controls.Remove(reportExplorerTabControl);
                    explorerPropertyGridContainer.Panel1.Controls.Add(reportExplorer);
                    reportExplorerTabControl.TabPages[0].ResumeLayout();
                    explorerPropertyGridContainer.Panel1.ResumeLayout();
                }
            }
            else
            {
                if (!explorerPropertyGridContainer.Panel1.Controls.Contains(reportExplorerTabControl))
                {
                    reportExplorerTabControl.TabPages[0].SuspendLayout();
                    explorerPropertyGridContainer.Panel1.SuspendLayout();
                    explorerPropertyGridContainer.Panel1.Controls.Remove(reportExplorer);
                    // The explorer returns to the first tab page before the tab control is shown
                    // again.
                    reportExplorerTabControl.TabPages[0].Controls.Add(reportExplorer);
                    explorerPropertyGridContainer.Panel1.Controls.Add(reportExplorerTabControl);
                    reportExplorerTabControl.TabPages[0].ResumeLayout();
                    explorerPropertyGridContainer.Panel1.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Same toolbox refresh as in OnLayoutChanged. It is called after every file operation,
        /// even when nothing was loaded.
        /// </summary>
        private void EnableTabs()
        {
            reportToolbox.Reorder(reportDesigner);
            reportToolbox.EnsureCategories();
            reportToolbox.Refresh();
        }

        /// <summary>
        /// Returns the recent slot, 1 to 5, that holds filename, or 0 when it is absent. CompareTo
        /// is culture-sensitive and case-sensitive, so paths that differ only in case count as
        /// different.
        /// </summary>
        private int RecentFileExists(string filename)
        {
            if (registryContainer.RegistryData.RecentFiles[1].CompareTo(filename) == 0)
            {
                return 1;
            }

            if (registryContainer.RegistryData.RecentFiles[2].CompareTo(filename) == 0)
            {
                return 2;
            }

            if (registryContainer.RegistryData.RecentFiles[3].CompareTo(filename) == 0)
            {
                return 3;
            }

            if (registryContainer.RegistryData.RecentFiles[4].CompareTo(filename) == 0)
            {
                return 4;
            }

            if (registryContainer.RegistryData.RecentFiles[5].CompareTo(filename) == 0)
            {
                return 5;
            }

            return 0;
        }

        /// <summary>
        /// Moves filename to slot 1 and shifts each slot above its old place down by one. Trace:
        /// for a name at slot 3, slot 3 takes slot 2, slot 2 takes slot 1, and slot 1 becomes
        /// filename, while slots 4 and 5 are untouched. A name not in the list starts from slot 5,
        /// so the oldest entry drops out.
        /// </summary>
        private void RecentFileSave(string filename)
        {
            timer.Enabled = false;
            int index = RecentFileExists(filename);
            if (index == 0)
            {
                index = 5;
            }

            for (int i = index; i > 1; i--)
            {
                registryContainer.RegistryData.RecentFiles[i] = registryContainer.RegistryData.RecentFiles[i - 1];
            }

            registryContainer.RegistryData.RecentFiles[1] = filename;
            // The list is written back on every change, not only at exit.
            registryContainer.WriteData();
            timer.Enabled = true;
        }

        /// <summary>
        /// Autosave tick. Unsaved work is written to the temp RPX, and recovery is marked pending
        /// with the real name and the temp path. Once nothing is unsaved, a pending mark is
        /// cleared, so the mark stays set only while unsaved work remains.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            if (!(reportDesigner == null) && reportDesigner.IsDirty)
            {
                timer.Enabled = false;
                string tempFile = registryUtilities.TempName("ActiveReports_Designer_Temp", ".RPX");
                reportDesigner.SaveReport(new FileInfo(tempFile));
                // Kept dirty after the temp save, so the user is still asked to save to the real
                // file and the next tick saves again.
                reportDesigner.IsDirty = true;
                registryContainer.RegistryData.RecoveryData.RpxName = currentFileName;
                registryContainer.RegistryData.RecoveryData.TmpName = tempFile;
                registryContainer.RegistryData.RecoveryData.Status = 1;
                registryContainer.WriteData();
                timer.Enabled = true;
            }
            else
            {
                if (registryContainer.RegistryData.RecoveryData.Status == 1)
                {
                    registryContainer.RegistryData.RecoveryData.Status = 0;
                    registryContainer.WriteData();
                }
            }
        }

        /// <summary>
        /// Swaps the designer's New, Open and Save buttons, found by exact ordinal English caption,
        /// for buttons that call this form's handlers, copying the image and display style. Each
        /// replacement sits at the same index, so the item count and the loop stay in step. The old
        /// button is disposed after it is removed.
        /// </summary>
        private void OverrideFileItems()
        {

            for (int i = 0; i < fileStrip.Items.Count; i++)
            {
                if (string.Compare(fileStrip.Items[i].Text, "&New", StringComparison.Ordinal) == 0)
                {
                    ToolStripButton temp = fileStrip.Items[i] as ToolStripButton;
                    ToolStripButton item = new ToolStripButton(temp.Text, temp.Image, OnNew);
                    item.DisplayStyle = temp.DisplayStyle;
                    item.Text = Resources.mnuNew;
                    item.ToolTipText = Resources.mnuNewToolTip;
                    item.Owner = temp.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, item);
                    temp.Dispose();
                }
                else if (string.Compare(fileStrip.Items[i].Text, "&Open", StringComparison.Ordinal) == 0)
                {
                    ToolStripButton temp = fileStrip.Items[i] as ToolStripButton;
                    ToolStripButton item = new ToolStripButton(temp.Text, temp.Image, OnOpen);
                    item.DisplayStyle = temp.DisplayStyle;
                    item.Text = Resources.mnuOpen;
                    item.ToolTipText = Resources.mnuOpenToolTip;
                    item.Owner = temp.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, item);
                    temp.Dispose();
                }
                else if (string.Compare(fileStrip.Items[i].Text, "&Save", StringComparison.Ordinal) == 0)
                {
                    ToolStripButton temp = fileStrip.Items[i] as ToolStripButton;
                    ToolStripButton item = new ToolStripButton(temp.Text, temp.Image, OnSave);
                    item.DisplayStyle = temp.DisplayStyle;
                    item.Text = Resources.mnuSave;
                    item.ToolTipText = Resources.mnuSaveToolTip;
                    item.Owner = temp.Owner;
                    fileStrip.Items.RemoveAt(i);
                    fileStrip.Items.Insert(i, item);
                    temp.Dispose();
                }
            }
        }

        /// <summary>
        /// Does the same for the File menu items, also keeping their shortcut keys, and inserts
        /// Save As just after Save. The inserted item raises the count, so the loop still reaches
        /// every original item.
        /// </summary>
        private void OverrideMenuItems()
        {
            ToolStripDropDownItem items = menuStrip.Items[0] as ToolStripDropDownItem;

            if (items != null)
            {
                items.Text = Resources.mnuFile;

                for (int i = 0; i < items.DropDownItems.Count; i++)
                {
                    if (string.Compare(items.DropDownItems[i].Text, "&New", StringComparison.Ordinal) == 0)
                    {
                        ToolStripMenuItem temp = items.DropDownItems[i] as ToolStripMenuItem;
                        ToolStripMenuItem item = new ToolStripMenuItem(temp.Text, temp.Image, OnNew, temp.ShortcutKeys);
                        item.DisplayStyle = temp.DisplayStyle;
                        item.Text = Resources.mnuNew;
                        item.ToolTipText = Resources.mnuNewToolTip;
                        item.Owner = temp.Owner;
                        items.DropDownItems.RemoveAt(i);
                        items.DropDownItems.Insert(i, item);
                        temp.Dispose();
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Open", StringComparison.Ordinal) == 0)
                    {
                        ToolStripMenuItem temp = items.DropDownItems[i] as ToolStripMenuItem;
                        ToolStripMenuItem item = new ToolStripMenuItem(temp.Text, temp.Image, OnOpen, temp.ShortcutKeys);
                        item.DisplayStyle = temp.DisplayStyle;
                        item.Text = Resources.mnuOpen;
                        item.ToolTipText = Resources.mnuOpenToolTip;
                        item.Owner = temp.Owner;
                        items.DropDownItems.RemoveAt(i);
                        items.DropDownItems.Insert(i, item);
                        temp.Dispose();
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Save", StringComparison.Ordinal) == 0)
                    {
                        ToolStripMenuItem temp = items.DropDownItems[i] as ToolStripMenuItem;
                        ToolStripMenuItem item = new ToolStripMenuItem(temp.Text, temp.Image, OnSave, temp.ShortcutKeys);
                        item.DisplayStyle = temp.DisplayStyle;
                        item.Text = Resources.mnuSave;
                        item.ToolTipText = Resources.mnuSaveToolTip;
                        item.Owner = temp.Owner;
                        items.DropDownItems.RemoveAt(i);
                        items.DropDownItems.Insert(i, item);
                        item = new ToolStripMenuItem(Resources.mnuSaveAs, temp.Image, OnSaveAs);
                        item.Text = Resources.mnuSaveAs;
                        item.ToolTipText = Resources.mnuSaveAsToolTip;
                        item.DisplayStyle = temp.DisplayStyle;
                        item.Owner = temp.Owner;
                        items.DropDownItems.Insert(i + 1, item);
                        temp.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Only relabels matching Edit items in place, so they keep the designer's own click
        /// handlers.
        /// </summary>
        private void OverrideEditMenuItems()
        {
            ToolStripDropDownItem items = menuStrip.Items[1] as ToolStripDropDownItem;

            if (items != null)
            {
                items.Text = Resources.mnuEdit;

                for (int i = 0; i < items.DropDownItems.Count; i++)
                {
                    if (string.Compare(items.DropDownItems[i].Text, "&Undo", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuUndo;
                        items.DropDownItems[i].ToolTipText = Resources.mnuUndoToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Redo", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuRedo;
                        items.DropDownItems[i].ToolTipText = Resources.mnuRedoToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Cu&t", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuCut;
                        items.DropDownItems[i].ToolTipText = Resources.mnuCutToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Copy", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuCopy;
                        items.DropDownItems[i].ToolTipText = Resources.mnuCopyToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Paste", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuPaste;
                        items.DropDownItems[i].ToolTipText = Resources.mnuPasteToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&Delete", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuDelete;
                        items.DropDownItems[i].ToolTipText = Resources.mnuDeleteToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Select &All", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuSelectAll;
                        items.DropDownItems[i].ToolTipText = Resources.mnuSelectAllToolTip;
                    }
                }
            }
        }

        /// <summary>
        /// Relabels the Report menu and its View submenu. The Preview entry keeps its existing
        /// handlers and also runs OnPreview.
        /// </summary>
        private void OverrideReportMenuItems()
        {
            ToolStripDropDownItem items = menuStrip.Items[2] as ToolStripDropDownItem;

            if (items != null)
            {
                items.Text = Resources.mnuReports;

                for (int i = 0; i < items.DropDownItems.Count; i++)
                {
                    if (string.Compare(items.DropDownItems[i].Text, "Report &Parameters...", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuReportParameters;
                        items.DropDownItems[i].ToolTipText = Resources.mnuReportParametersToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Embedded &Images...", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuEmbeddedImages;
                        items.DropDownItems[i].ToolTipText = Resources.mnuEmbeddedImagesToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Report P&roperties...", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuReportProperties;
                        items.DropDownItems[i].ToolTipText = Resources.mnuReportPropertiesToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Stylesheet Editor...", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuStylesheetEditor;
                        items.DropDownItems[i].ToolTipText = Resources.mnuStylesheetEditorToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Set &Master Report...", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuSetMasterReport;
                        items.DropDownItems[i].ToolTipText = Resources.mnuSetMasterReportToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "&View", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuView;
                        items.DropDownItems[i].ToolTipText = Resources.mnuViewToolTip;
                        ToolStripDropDownItem subitems = items.DropDownItems[i] as ToolStripDropDownItem;

                        if (subitems != null)
                        {
                            for (int j = 0; j < subitems.DropDownItems.Count; j++)
                            {
                                if (string.Compare(subitems.DropDownItems[j].Text, "Designer", StringComparison.Ordinal) == 0)
                                {
                                    subitems.DropDownItems[j].Text = Resources.mnuDesigner;
                                    subitems.DropDownItems[j].ToolTipText = Resources.mnuDesignerToolTip;
                                }

                                if (string.Compare(subitems.DropDownItems[j].Text, "Script", StringComparison.Ordinal) == 0)
                                {
                                    subitems.DropDownItems[j].Text = Resources.mnuScript;
                                    subitems.DropDownItems[j].ToolTipText = Resources.mnuScriptToolTip;
                                }

                                if (string.Compare(subitems.DropDownItems[j].Text, "Preview", StringComparison.Ordinal) == 0)
                                {
                                    subitems.DropDownItems[j].Text = Resources.mnuPreview;
                                    subitems.DropDownItems[j].ToolTipText = Resources.mnuPreviewToolTip;
                                    ToolStripDropDownItem previewItem = subitems.DropDownItems[j] as ToolStripDropDownItem;
                                    // Adds OnPreview alongside any handlers the designer already
                                    // attached. The same item is then removed and reinserted at j,
                                    // so its position is unchanged.
                                    previewItem.Click += OnPreview;
                                    subitems.DropDownItems.RemoveAt(j);
                                    subitems.DropDownItems.Insert(j, previewItem);
                                }
                            }
                        }
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Page &Header", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuPageHeader;
                        items.DropDownItems[i].ToolTipText = Resources.mnuPageHeaderToolTip;
                    }
                    else if (string.Compare(items.DropDownItems[i].Text, "Page &Footer", StringComparison.Ordinal) == 0)
                    {
                        items.DropDownItems[i].Text = Resources.mnuPageFooter;
                        items.DropDownItems[i].ToolTipText = Resources.mnuPageFooterToolTip;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the prompt or the save dialog. A No answer, a
        /// report without changes, or a finished save all return true. allow_cancel chooses between
        /// Yes/No/Cancel and Yes/No. Saving always goes through the dialog, even when the report
        /// already has a file name.
        /// </summary>
        private bool SaveChanges(bool allow_cancel)
        {
            timer.Enabled = false;
            if (!(reportDesigner == null) && reportDesigner.IsDirty)
            {
                DialogResult result;

                if (allow_cancel)
                {
                    result = MessageBox.Show(Resources.save_chgs, SharedResources.Save, MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Cancel)
                    {
                        timer.Enabled = true;
                        return false;
                    }
                }
                else
                {
                    result = MessageBox.Show(Resources.save_chgs, SharedResources.Save, MessageBoxButtons.YesNo);
                }

                if (result == DialogResult.Yes)
                {
                    dlgSaveFile.Title = SharedResources.Save;
                    dlgSaveFile.FileName = currentFileName;
                    dlgSaveFile.Filter = StringConstants.Rpx;
                    string directory = Path.GetDirectoryName(currentFileName);
                    if (directory != null && (directory.Length > 1 && Directory.Exists(directory)))
                    {
                        dlgSaveFile.InitialDirectory = directory;
                    }
                    else
                    {
                        dlgSaveFile.InitialDirectory = folder;
                    }

                    result = dlgSaveFile.ShowDialog(this);

                    if (result == DialogResult.Cancel)
                    {
                        timer.Enabled = true;
                        return false;
                    }

                    if (result == DialogResult.OK)
                    {
                        reportDesigner.SaveReport(new FileInfo(dlgSaveFile.FileName));
                        folder = Path.GetDirectoryName(dlgSaveFile.FileName);
                        currentFileName = dlgSaveFile.FileName;
                        Text = title + " - " + currentFileName;
                        reportDesigner.IsDirty = false;
                        RecentFileSave(currentFileName);
                    }
                }
            }

            timer.Enabled = true;
            return true;
        }

        /// <summary>
        /// Shows the name upper-cased above the shared not-found text.
        /// </summary>
        private void ShowFileNotFoundMessage(string filename)
        {
            timer.Enabled = false;
            MessageBox.Show(filename.ToUpper() + "\n" + SharedResources.file_not_found, SharedResources.warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            timer.Enabled = true;
        }

        /// <summary>
        /// Reads the settings and returns true only when a pending recovery was accepted and
        /// loaded.
        /// </summary>
        private bool CheckForRecovery()
        {
            registryContainer.ReadData();
            bool recoveryPending = registryContainer.RegistryData.RecoveryData.Status == 1;
            // The pending mark is cleared and written before the prompt, so it is cleared whether
            // the user accepts or declines.
            registryContainer.RegistryData.RecoveryData.Status = 0;
            registryContainer.WriteData();
            if (recoveryPending)
            {
                // The prompt shows the original report name, upper-cased.
                if (MessageBox.Show(Resources.recovery + "\n\n" + registryContainer.RegistryData.RecoveryData.RpxName.ToUpper(), title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The work is loaded from the temp copy, but the window and the recent list
                    // take the original report name, so the next save goes to the original file.
                    // It stays unsaved, so closing asks to save it before the temp copy is deleted.
                    reportDesigner.LoadReport(new FileInfo(registryContainer.RegistryData.RecoveryData.TmpName));
                    folder = Path.GetDirectoryName(registryContainer.RegistryData.RecoveryData.RpxName);
                    currentFileName = registryContainer.RegistryData.RecoveryData.RpxName;
                    Text = title + " - " + registryContainer.RegistryData.RecoveryData.RpxName;
                    reportDesigner.IsDirty = true;
                    RecentFileSave(currentFileName);
                    EnableTabs();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads a report named on the command line only when exactly one name was collected; the
        /// loop body returns on its first pass. The path comes from AddPrefixSuffix with the
        /// reports directory and .rpx, and an empty string from ReportFileExists counts as not
        /// found.
        /// </summary>
        private void CommandLineReports()
        {
            if (argList.Count == 1)
            {
                foreach (object o in argList)
                {
                    string name = o.ToString();
                    if (name.Length < 1)
                    {
                        return;
                    }

                    string path = Utilities.AddPrefixSuffix(name, registryUtilities.GetReportsDirectory(), ".rpx");

                    if (registryUtilities.ReportFileExists(path, registryUtilities.GetReportsDirectory()).Length < 1)
                    {
                        ShowFileNotFoundMessage(name);
                        return;
                    }

                    // The loaded report is marked clean and pushed to the top of the recent list,
                    // as in OnOpen.
                    reportDesigner.LoadReport(new FileInfo(path));
                    folder = Path.GetDirectoryName(path);
                    currentFileName = path;
                    Text = title + " - " + path;
                    reportDesigner.IsDirty = false;
                    RecentFileSave(currentFileName);
                    EnableTabs();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when the application is shutting down. A second call after isExiting
        /// is set returns false at once.
        /// </summary>
        private bool Exit()
        {
            timer.Stop();

            if (isExiting)
            {
                return false;
            }

            if (!SaveChanges(true))
            {
                return false;
            }

            // TempName is called with the same arguments TimerTick uses, so this deletes the
            // autosave file.
            string tempFile = registryUtilities.TempName("ActiveReports_Designer_Temp", ".RPX");

            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }

            // Clearing the mark tells the next start that nothing needs recovering.
            registryContainer.RegistryData.RecoveryData.Status = 0;
            registryContainer.WriteData();
            // Set before Application.Exit, so the FormClosing it raises does not call Exit again.
            isExiting = true;
            Application.Exit();
            return true;
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Set only by Exit, once shutdown has started.
        /// </summary>
        private bool isExiting;
        private OpenFileDialog dlgOpenFile;
        private SaveFileDialog dlgSaveFile;
        /// <summary>
        /// The default new layout's name until an open, save or recovery sets another.
        /// </summary>
        private string currentFileName = StringConstants.TdotRpx;
        /// <summary>
        /// Directory of the last opened or saved file. It is empty until one exists, and OnOpen
        /// then uses the reports directory.
        /// </summary>
        private string folder = string.Empty;
        private ImageList imageList;
        /// <summary>
        /// Joined to the top panel only when the designer provides it, so it may be null.
        /// </summary>
        private readonly ToolStrip mcamStrip;
        /// <summary>
        /// Report names that Main collects from the command line; CommandLineReports uses them only
        /// when there is exactly one.
        /// </summary>
        private readonly ArrayList argList;
        /// <summary>
        /// Fetched from the designer, not created here; its first three items are the File, Edit
        /// and Report menus that the overrides edit.
        /// </summary>
        private readonly ToolStrip menuStrip;
        private readonly ToolStrip fileStrip;

        #endregion Fields

        /// <summary>
        /// Caption prefix from resources; when a file is loaded, " - " and the path are appended.
        /// </summary>
        private readonly string title;
        /// <summary>
        /// Autosave timer set to one minute in InitializeComponent, with TimerTick as its handler.
        /// </summary>
        private Timer timer;
        private SplitContainer mainContainer;
        private ToolStripContainer toolStripContainer;
        private SplitContainer bodyContainer;
        private Toolbox reportToolbox;
        private SplitContainer designerExplorerPropertyGridContainer;
        /// <summary>
        /// IsDirty on this control is the shared unsaved-changes flag that the save prompt,
        /// autosave and the load handlers read.
        /// </summary>
        private Designer reportDesigner;
        private SplitContainer explorerPropertyGridContainer;
        private PropertyGrid reportPropertyGrid;
        private TabControl reportExplorerTabControl;
        private TabPage reportExplorerTabPage;
        private TabPage layersTabPage;
        private ReportExplorer reportExplorer;
        private LayerList layerList;
        private System.ComponentModel.IContainer components;
    }
}
