// Stand-in for the report library's XML data source: where the data file is and which records a
// run takes.
namespace GrapeCity.ActiveReports.Data
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class XMLDataSource
    {
        public string FileURL { get; set; } = string.Empty;

        /// <summary>
        /// XPath that selects the records.
        /// </summary>
        public string RecordsetPattern { get; set; } = string.Empty;

        public override string ToString() => FileURL;
    }
}
