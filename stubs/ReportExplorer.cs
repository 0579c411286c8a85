// Stand-in for the report library's report explorer: the designer's report as a tree of its data
// source, sections and controls; choosing a node shows it in the designer's property grid.
namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.SectionReportModel;

    public class ReportExplorer : TreeView
    {
        private Designer reportDesigner;

        public Designer ReportDesigner
        {
            get => reportDesigner;
            set
            {
                reportDesigner = value;
                value.LayoutChanged += (s, e) => ShowReport();
                ShowReport();
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            reportDesigner?.Select(e.Node.Tag);
        }

        private void ShowReport()
        {
            Nodes.Clear();
            SectionReport report = reportDesigner.Report;
            TreeNode root = Nodes.Add("Report");
            root.Tag = report;
            if (report.DataSource != null)
            {
                root.Nodes.Add("Data source: " + report.DataSource).Tag = report.DataSource;
            }

            foreach (Section section in report.Sections)
            {
                TreeNode node = root.Nodes.Add(section.Name);
                node.Tag = section;
                foreach (ARControl control in section.Controls)
                {
                    node.Nodes.Add(control.ToString()).Tag = control;
                }
            }

            root.ExpandAll();
        }
    }
}
