// Stand-in for the report library's document: the rows that a run recorded, saved as text.
namespace GrapeCity.ActiveReports.Document
{
    using System.Collections.Generic;
    using System.IO;

    public class SectionDocument
    {
        public List<string> Rows { get; } = new List<string>();

        public void Save(string path) => File.WriteAllLines(path, Rows);
    }
}

namespace GrapeCity.ActiveReports.Document.Drawing
{
    /// <summary>
    /// An image held by a picture control.
    /// </summary>
    public sealed class Image
    {
        private Image(System.Drawing.Image source)
        {
            Source = source;
        }

        public System.Drawing.Image Source { get; }

        public static explicit operator Image(System.Drawing.Image image) => image == null ? null : new Image(image);
    }
}
