// Stand-in for the report library's section-report model: a layout read from and written to a
// plain XML form defined here, and a run over XML data that records each detail row as text.
namespace GrapeCity.ActiveReports
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using GrapeCity.ActiveReports.Data;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// Thrown for a layout that cannot be read.
    /// </summary>
    public class ReportException : Exception
    {
        public ReportException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Sections looked up by name; a missing name gives null.
    /// </summary>
    public class SectionCollection : List<Section>
    {
        public Section this[string name] => this.FirstOrDefault(s => s.Name == name);
    }

    /// <summary>
    /// A section report. Layout form:
    /// &lt;SectionReport&gt;&lt;DataSource FileURL=".." RecordsetPattern=".."/&gt;
    /// &lt;Section Type="Detail" Name="Detail"&gt;&lt;TextBox Name=".." DataField=".."/&gt;...&lt;/Section&gt;&lt;/SectionReport&gt;.
    /// Control elements are named after their types, and their attributes after their properties.
    /// </summary>
    public class SectionReport
    {
        /// <summary>
        /// Only these four control types load in this stub. A layout naming any other control, such
        /// as a line or shape that the library offers, throws ReportException.
        /// </summary>
        private static readonly Type[] ControlTypes = { typeof(TextBox), typeof(Label), typeof(Picture), typeof(SubReport) };

        public SectionReport()
        {
            Sections.Add(new Section { Name = "PageHeader" });
            Sections.Add(new Detail { Name = "Detail" });
            Sections.Add(new Section { Name = "PageFooter" });
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public object DataSource { get; set; }

        [Browsable(false)]
        public SectionCollection Sections { get; } = new SectionCollection();

        [Browsable(false)]
        public Document.SectionDocument Document { get; private set; } = new Document.SectionDocument();

        /// <summary>
        /// Assemblies that the layout's script may use.
        /// </summary>
        [Browsable(false)]
        public List<string> ScriptReferences { get; } = new List<string>();

        public void LoadLayout(XmlReader reader)
        {
            var xml = new XmlDocument();
            try
            {
                xml.Load(reader);
            }
            catch (XmlException e)
            {
                throw new ReportException("The layout is not valid XML: " + e.Message, e);
            }

            if (xml.DocumentElement?.Name != "SectionReport")
            {
                throw new ReportException("The file holds no section report layout.");
            }

            DataSource = null;
            Sections.Clear();
            foreach (XmlElement element in xml.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name == "DataSource")
                {
                    DataSource = ReadProperties(new XMLDataSource(), element);
                    continue;
                }

                Section section = element.GetAttribute("Type") == "Detail" ? new Detail() : new Section();
                ReadProperties(section, element);
                foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                {
                    Type type = ControlTypes.FirstOrDefault(t => t.Name == child.Name)
                        ?? throw new ReportException("Unknown control type: " + child.Name);
                    section.Controls.Add(ReadProperties((ARControl)Activator.CreateInstance(type), child));
                }

                Sections.Add(section);
            }
        }

        public void SaveLayout(XmlWriter writer)
        {
            writer.WriteStartElement("SectionReport");
            if (DataSource != null)
            {
                WriteProperties(writer, "DataSource", DataSource);
                writer.WriteEndElement();
            }

            foreach (Section section in Sections)
            {
                WriteProperties(writer, "Section", section);
                writer.WriteAttributeString("Type", section is Detail ? "Detail" : "Section");
                foreach (ARControl control in section.Controls)
                {
                    WriteProperties(writer, control.GetType().Name, control);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Runs the report on its XML data: for each record the bound text boxes take their values,
        /// the detail's Format event is raised and the row is recorded in the Document.
        /// </summary>
        public void Run()
        {
            Document = new Document.SectionDocument();
            Run(Document, string.Empty);
        }

        private void Run(Document.SectionDocument document, string indent)
        {
            var source = DataSource as XMLDataSource;
            var detail = Sections.OfType<Detail>().FirstOrDefault();
            if (source == null || detail == null)
            {
                return;
            }

            var data = new XmlDocument();
            data.Load(source.FileURL);
            foreach (XmlNode record in data.SelectNodes(source.RecordsetPattern))
            {
                foreach (TextBox box in detail.Controls.OfType<TextBox>().Where(t => !string.IsNullOrEmpty(t.DataField)))
                {
                    box.Value = record.SelectSingleNode(box.DataField)?.InnerText;
                }

                detail.OnFormat();
                var parts = detail.Controls.Where(c => c.Visible).Select(c => c.RowText).Where(t => !string.IsNullOrEmpty(t));
                document.Rows.Add(indent + string.Join(" | ", parts));
                foreach (SubReport sub in detail.Controls.OfType<SubReport>().Where(s => s.Report != null))
                {
                    sub.Report.Run(document, indent + "    ");
                }
            }
        }

        private static T ReadProperties<T>(T target, XmlElement element)
        {
            foreach (XmlAttribute attribute in element.Attributes)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(target)[attribute.Name];
                property?.SetValue(target, property.Converter.ConvertFromInvariantString(attribute.Value));
            }

            return target;
        }

        private static void WriteProperties(XmlWriter writer, string name, object source)
        {
            writer.WriteStartElement(name);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
            {
                object value = property.GetValue(source);
                if (property.IsBrowsable && !property.IsReadOnly && value != null)
                {
                    writer.WriteAttributeString(property.Name, property.Converter.ConvertToInvariantString(value));
                }
            }
        }
    }
}
