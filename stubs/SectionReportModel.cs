// Stand-in for the report library's section and control classes: names, visibility and the values
// that a run shows; no drawing.
namespace GrapeCity.ActiveReports.SectionReportModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Controls looked up by index or by name; a missing name gives null.
    /// </summary>
    public class ControlCollection : List<ARControl>
    {
        public ARControl this[string name] => this.FirstOrDefault(c => c.Name == name);
    }

    public class Section
    {
        public string Name { get; set; }

        [Browsable(false)]
        public ControlCollection Controls { get; } = new ControlCollection();

        public override string ToString() => Name;
    }

    public class Detail : Section
    {
        /// <summary>
        /// Raised for each row of a run, after the bound text boxes take their values.
        /// </summary>
        public event EventHandler Format;

        internal void OnFormat() => Format?.Invoke(this, EventArgs.Empty);
    }

    public abstract class ARControl
    {
        public string Name { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// What a run records of this control in its row.
        /// </summary>
        internal virtual string RowText => null;

        public override string ToString() => GetType().Name + " " + Name;
    }

    public class TextBox : ARControl
    {
        public string DataField { get; set; }

        [Browsable(false)]
        public object Value { get; set; }

        internal override string RowText => Value?.ToString();
    }

    public class Label : ARControl
    {
        public string Text { get; set; }

        internal override string RowText => Text;
    }

    public class Picture : ARControl
    {
        [Browsable(false)]
        public Document.Drawing.Image Image { get; set; }

        internal override string RowText => Image == null ? null : "[" + Name + ": image]";
    }

    public class SubReport : ARControl
    {
        public string ReportName { get; set; }

        [Browsable(false)]
        public SectionReport Report { get; set; }
    }
}
