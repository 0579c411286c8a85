// Stand-in for the report library's toolbox: tool items listed under their categories. The members
// of IToolboxService that the designer program does not call are not supported.
namespace GrapeCity.ActiveReports.Design.Toolbox
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class Toolbox : UserControl, ISupportInitialize, IToolboxService
    {
        private const string SectionCategory = "Section Report";
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill };

        public Toolbox()
        {
            Controls.Add(tree);
        }

        public IDesignerHost DesignerHost { get; set; }

        CategoryNameCollection IToolboxService.CategoryNames => throw new NotSupportedException();

        string IToolboxService.SelectedCategory { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            TreeNode node = tree.Nodes[category] ?? tree.Nodes.Add(category, category);
            node.Nodes.Add(toolboxItem.DisplayName).Tag = toolboxItem;
            node.Expand();
        }

        /// <summary>
        /// Adds the category of the report controls, first, when it is missing.
        /// </summary>
        public void EnsureCategories()
        {
            if (tree.Nodes[SectionCategory] == null)
            {
                tree.Nodes.Insert(0, SectionCategory, SectionCategory);
                foreach (Type type in new[] { typeof(SectionReportModel.TextBox), typeof(SectionReportModel.Label), typeof(SectionReportModel.Picture), typeof(SectionReportModel.SubReport) })
                {
                    AddToolboxItem(new ToolboxItem { DisplayName = type.Name, TypeName = type.FullName }, SectionCategory);
                }
            }
        }

        /// <summary>
        /// Puts the category of the designer's report type first.
        /// </summary>
        public void Reorder(Designer designer)
        {
            TreeNode node = tree.Nodes[designer.ReportType == DesignerReportType.Section ? SectionCategory : string.Empty];
            if (node != null && node.Index > 0)
            {
                tree.Nodes.Remove(node);
                tree.Nodes.Insert(0, node);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format) => throw new NotSupportedException();

        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) => throw new NotSupportedException();

        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => throw new NotSupportedException();

        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => throw new NotSupportedException();

        void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject) => throw new NotSupportedException();

        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject, IDesignerHost host) => throw new NotSupportedException();

        ToolboxItem IToolboxService.GetSelectedToolboxItem() => throw new NotSupportedException();

        ToolboxItem IToolboxService.GetSelectedToolboxItem(IDesignerHost host) => throw new NotSupportedException();

        ToolboxItemCollection IToolboxService.GetToolboxItems() => throw new NotSupportedException();

        ToolboxItemCollection IToolboxService.GetToolboxItems(IDesignerHost host) => throw new NotSupportedException();

        ToolboxItemCollection IToolboxService.GetToolboxItems(string category) => throw new NotSupportedException();

        ToolboxItemCollection IToolboxService.GetToolboxItems(string category, IDesignerHost host) => throw new NotSupportedException();

        bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host) => throw new NotSupportedException();

        bool IToolboxService.IsSupported(object serializedObject, ICollection filterAttributes) => throw new NotSupportedException();

        bool IToolboxService.IsToolboxItem(object serializedObject) => throw new NotSupportedException();

        bool IToolboxService.IsToolboxItem(object serializedObject, IDesignerHost host) => throw new NotSupportedException();

        void IToolboxService.RemoveCreator(string format) => throw new NotSupportedException();

        void IToolboxService.RemoveCreator(string format, IDesignerHost host) => throw new NotSupportedException();

        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem, string category) => throw new NotSupportedException();

        void IToolboxService.SelectedToolboxItemUsed() => throw new NotSupportedException();

        object IToolboxService.SerializeToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();

        bool IToolboxService.SetCursor() => throw new NotSupportedException();

        void IToolboxService.SetSelectedToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();
    }
}
