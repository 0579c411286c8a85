// Stand-in for the report library's designer control: it shows the layout's sections and controls,
// hands the chosen one to the property grid, loads and saves layouts through SectionReport, and
// offers the menu and file strips that the designer program relabels. It draws no report.
namespace GrapeCity.ActiveReports.Design
{
    using System;
    using System.Drawing.Design;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using GrapeCity.ActiveReports.SectionReportModel;

    public enum DesignerReportType
    {
        Section,
    }

    public enum DesignerAction
    {
        ReportSettings,
    }

    public enum LayoutChangeType
    {
        ReportLoad,
        ReportClear,
    }

    public class LayoutChangedArgs : EventArgs
    {
        public LayoutChangedArgs(LayoutChangeType type)
        {
            Type = type;
        }

        public LayoutChangeType Type { get; }
    }

    public static class NamedUserInterfaceElementNames
    {
        public const string MenuStrip = "MenuStrip";
        public const string FileToolStrip = "FileToolStrip";
    }

    public class Designer : UserControl
    {
        private readonly FlowLayoutPanel surface = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly MenuStrip menuStrip = new MenuStrip();
        private readonly ToolStrip fileStrip = new ToolStrip();
        private PropertyGrid propertyGrid;

        public Designer()
        {
            Controls.Add(surface);
            menuStrip.Items.Add(Menu("&File", "&New", "&Open", "&Save"));
            menuStrip.Items.Add(Menu("&Edit", "&Undo", "&Redo", "Cu&t", "&Copy", "&Paste", "&Delete", "Select &All"));
            ToolStripMenuItem report = Menu("&Report", "Report &Parameters...", "Embedded &Images...", "Report P&roperties...", "Stylesheet Editor...", "Set &Master Report...");
            report.DropDownItems.Add(Menu("&View", "Designer", "Script", "Preview"));
            report.DropDownItems.Add("Page &Header");
            report.DropDownItems.Add("Page &Footer");
            menuStrip.Items.Add(report);
            fileStrip.Items.Add(new ToolStripButton("&New"));
            fileStrip.Items.Add(new ToolStripButton("&Open"));
            fileStrip.Items.Add(new ToolStripButton("&Save"));

            // Mono sizes a tool strip panel to one row: keep room for the two rows these strips take.
            fileStrip.ParentChanged += (s, e) =>
            {
                if (fileStrip.Parent != null)
                {
                    fileStrip.Parent.MinimumSize = new System.Drawing.Size(0, menuStrip.Height + fileStrip.Height);
                }
            };
            NewReport();
        }

        public event EventHandler<LayoutChangedArgs> LayoutChanged;

        public SectionReport Report { get; private set; }

        public DesignerReportType ReportType => DesignerReportType.Section;

        public bool IsDirty { get; set; }

        /// <summary>
        /// These settings are only stored in this stub, whereas the library's designer acts on
        /// them, for example by turning preview on or off or by locking controls.
        /// </summary>
        public bool EnablePreview { get; set; }

        public bool LaunchDataSourceWizard { get; set; }

        public bool LockControls { get; set; }

        public int PreviewPages { get; set; }

        public bool PromptUser { get; set; }

        public string ReportPartsDirectory { get; set; }

        public bool ReportTabsPanelVisible { get; set; }

        public bool ReportTabsVisible { get; set; }

        public bool ShowDataSourceIcon { get; set; }

        public IToolboxService Toolbox { get; set; }

        public ToolboxItem ToolBoxItem { get; set; }

        /// <summary>
        /// Shows the section or control chosen in the designer; an edit there marks the layout changed.
        /// </summary>
        public PropertyGrid PropertyGrid
        {
            get => propertyGrid;
            set
            {
                propertyGrid = value;
                if (value != null)
                {
                    value.PropertyValueChanged += (s, e) =>
                    {
                        IsDirty = true;
                        ShowReport();
                    };
                }
            }
        }

        public ToolStrip GetNamedToolStrip(string name)
        {
            return name == NamedUserInterfaceElementNames.MenuStrip ? menuStrip : name == NamedUserInterfaceElementNames.FileToolStrip ? fileStrip : null;
        }

        public void NewReport()
        {
            ShowReport(new SectionReport(), LayoutChangeType.ReportClear);
        }

        public void LoadReport(FileInfo file)
        {
            var report = new SectionReport();
            using (XmlReader reader = XmlReader.Create(file.FullName))
            {
                report.LoadLayout(reader);
            }

            ShowReport(report, LayoutChangeType.ReportLoad);
        }

        public void SaveReport(FileInfo file)
        {
            using (XmlWriter writer = XmlWriter.Create(file.FullName, new XmlWriterSettings { Indent = true }))
            {
                Report.SaveLayout(writer);
            }
        }

        /// <summary>
        /// ReportSettings opens a dialog on the report's own properties, its data source among them.
        /// </summary>
        public void ExecuteAction(DesignerAction action)
        {
            using (var dialog = new Form { Text = "Report Settings", Width = 420, Height = 360, StartPosition = FormStartPosition.CenterParent })
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = Report };
                grid.PropertyValueChanged += (s, e) => IsDirty = true;
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Controls.Add(grid);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = dialog.CancelButton = ok;
                dialog.ShowDialog(this);
            }
        }

        internal void Select(object item)
        {
            if (propertyGrid != null)
            {
                propertyGrid.SelectedObject = item;
            }
        }

        private static ToolStripMenuItem Menu(string text, params string[] items)
        {
            var menu = new ToolStripMenuItem(text);
            foreach (string item in items)
            {
                menu.DropDownItems.Add(item);
            }

            return menu;
        }

        private void ShowReport(SectionReport report, LayoutChangeType change)
        {
            Report = report;
            Select(null);
            ShowReport();
            LayoutChanged?.Invoke(this, new LayoutChangedArgs(change));
        }

        private void ShowReport()
        {
            surface.Controls.Clear();
            foreach (Section section in Report.Sections)
            {
                var band = new FlowLayoutPanel { AutoSize = true, MinimumSize = new System.Drawing.Size(400, 40), BorderStyle = BorderStyle.FixedSingle };
                band.Controls.Add(SelectButton(section.Name, section));
                foreach (ARControl control in section.Controls)
                {
                    band.Controls.Add(SelectButton(control.ToString(), control));
                }

                surface.Controls.Add(band);
            }
        }

        private Button SelectButton(string text, object item)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => Select(item);
            return button;
        }
    }

    /// <summary>
    /// The layout's layers; a section report has one.
    /// </summary>
    public class LayerList : ListBox
    {
        public LayerList()
        {
            Items.Add("Default");
        }

        public Designer ReportDesigner { get; set; }
    }
}
