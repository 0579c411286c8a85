// Stand-in for the report library's viewer control: a tool strip and the rows of the document that
// a run recorded. It renders no pages.
namespace GrapeCity.Viewer.Common.Model
{
    public enum ViewType
    {
        Continuous,
    }
}

namespace GrapeCity.ActiveReports.Viewer.Win
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.Viewer.Common.Model;

    public class ViewerToolbar
    {
        public ToolStrip ToolStrip { get; } = new ToolStrip();
    }

    public class ViewerSidebar : Panel
    {
        public Panel ParametersPanel { get; } = new Panel();

        public Panel SearchPanel { get; } = new Panel();

        public Panel ThumbnailsPanel { get; } = new Panel();

        public Label TocPanel { get; } = new Label { Dock = DockStyle.Top };
    }

    public class Viewer : UserControl
    {
        private readonly ListBox rows = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private SectionDocument document;

        public Viewer()
        {
            Sidebar.Controls.Add(Sidebar.TocPanel);
            Controls.Add(rows);
            Controls.Add(Sidebar);
            Controls.Add(Toolbar.ToolStrip);
            Sidebar.Dock = DockStyle.Left;
        }

        public ViewerToolbar Toolbar { get; } = new ViewerToolbar();

        public ViewerSidebar Sidebar { get; } = new ViewerSidebar();

        public Control TableOfContents => Sidebar.TocPanel;

        public bool AnnotationDropDownVisible { get; set; }

        /// <summary>
        /// CurrentPage only stores a number in this stub; the library's viewer turns to that page
        /// when it is set.
        /// </summary>
        public int CurrentPage { get; set; }

        public int PreviewPages { get; set; }

        public ViewType ViewType { get; set; }

        public SectionDocument Document
        {
            get => document;
            set
            {
                document = value;
                rows.Items.Clear();
                rows.Items.AddRange(value.Rows.ToArray());
            }
        }
    }
}
