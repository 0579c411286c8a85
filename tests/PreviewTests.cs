/*
 * Runs Reports > View > Preview on layouts built with Env.Layout over the XML written by Data.
 * Each test then checks the warnings, the rows listed by the viewer and any saved rows. Preview
 * drives one run: answers are queued in Dialogs in the order the dialogs appear. A null answer
 * becomes one that copies the viewer's list box rows and closes the viewer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class PreviewTests
    {
        private const string Customer = "<TextBox Name=\"Customer\" DataField=\"Customer\" />";
        /// <summary>
        /// {0} numbers one image set: a file-name text box bound to Photo, a holder that shows that
        /// file and a label for a missing file.
        /// </summary>
        private const string ImageSet = "<TextBox Name=\"IMAGE_FILENAME{0}\" DataField=\"Photo\" /><Picture Name=\"IMAGE_HOLDER{0}\" /><Label Name=\"IMAGE_NOT_FOUND{0}\" Text=\"(no photo)\" />";
        private const string Lines = "<DataSource FileURL=\"lines.xml\" RecordsetPattern=\"//Line\" />";

        /// <summary>
        /// Opens the layout, runs Reports > View > Preview with the answers, and gives the rows the
        /// viewer showed (null when none opened) and what the dialogs said.
        /// </summary>
        private static List<string> Preview(string layout, out List<string> seen, params System.Action<Form>[] answers)
        {
            List<string> rows = null;
            // The replacement answer assigns rows through the closure, so rows stays null unless a
            // viewer reached it.
            var all = answers.Select(a => a ?? (viewer =>
            {
                rows = Env.Find<ListBox>(viewer).Single().Items.Cast<string>().ToList();
                viewer.Close();
            })).ToArray();
            using (var app = new App())
            using (var dialogs = new Dialogs(all))
            {
                app.Open(layout);
                app.Click("&Reports", "&View", "Pre&view");
                // The seen list is kept before the Dialogs helper is disposed.
                seen = dialogs.Seen;
            }

            return rows;
        }

        private static void Data()
        {
            // Ada's photo is written below, while Bob's missing.png never exists, so each run gets
            // one loaded picture and one missing one.
            Env.Write(Env.Xml + "orders.xml", "<Orders><Order><Customer>Ada</Customer><Photo>ada.png</Photo></Order><Order><Customer>Bob</Customer><Photo>missing.png</Photo></Order></Orders>");
            Env.Write(Env.Xml + "lines.xml", "<Lines><Line item=\"pen\" /><Line item=\"ink\" /></Lines>");
            using (var image = new Bitmap(4, 4))
            {
                image.Save(Env.Xml + "ada.png");
            }
        }

        [Fact]
        public void PreviewRunsTheLayoutOnItsDataShowsTheRowsAndSavesThem() => Env.Run(() =>
        {
            Data();
            // The first sub-report lies in another folder; its sibling is still found in the reports folder.
            Directory.CreateDirectory(Env.Shared + "Other");
            Env.Layout("../../Other/-lines.rpx", "<TextBox Name=\"Item\" DataField=\"@item\" />", Lines);
            Env.Layout("-names.rpx", Customer);
            // The Lines sub-report is named by full path without extension; the Names sub-report
            // is named by a bare name.
            Env.Layout("orders.rpx", Customer + string.Format(ImageSet, string.Empty) + "<SubReport Name=\"Lines\" ReportName=\"" + Env.Shared + "Other/-lines\" /><SubReport Name=\"Names\" ReportName=\"-names\" />");
            string rdf = Env.Reports + "orders.rdf";
            List<string> rows = null;
            List<string> seen;
            // The answers come in this order: OK for Bob's missing photo, the viewer handler, then
            // the file picked in the viewer's save dialog.
            Preview("orders.rpx", out seen, Dialogs.Press("OK"), viewer =>
            {
                rows = Env.Find<ListBox>(viewer).Single().Items.Cast<string>().ToList();
                ToolStrip strip = Env.Find<ToolStrip>(viewer).Single();
                // Save and Help are clicked through BeginInvoke, so they run after the handler
                // returns, while the viewer is showing.
                viewer.BeginInvoke(new System.Action(() =>
                {
                    strip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Save").PerformClick();
                    strip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Help").PerformClick();
                    viewer.Close();
                }));
            }, Dialogs.Pick(rdf));
            Assert.Equal(new[] { "Warning: MISSING.PNG\nFile not found.", "Preview: ", "Save: " }, seen);
            // Each order gives its own row, then the rows of both sub-reports indented by four
            // spaces. The file-name text box does not appear, and Bob's row shows the not-found
            // label.
            Assert.Equal(new[] { "Ada | [IMAGE_HOLDER: image]", "    pen", "    ink", "    Ada", "    Bob", "Bob | (no photo)", "    pen", "    ink", "    Ada", "    Bob" }, rows);
            // The saved file holds the same rows, one per line.
            Assert.Equal(rows, File.ReadAllLines(rdf));
            System.Threading.Thread.Sleep(500);
            Assert.Equal(Path.GetFullPath(Env.Shared + "Machine/RpxViewer.htm"), File.ReadAllText(Env.Opened).Trim());
        });

        [Fact]
        public void MissingDataFileIsPickedOnceForTheWholePreview() => Env.Run(() =>
        {
            Data();
            // Both layouts name data files that do not exist, yet only the first is warned about
            // and one pick serves the whole run.
            Env.Layout("picked.rpx", Customer + "<SubReport Name=\"Again\" ReportName=\"-again\" />", "<DataSource FileURL=\"nowhere\" RecordsetPattern=\"//Order\" />");
            Env.Layout("-again.rpx", "<TextBox Name=\"Item\" DataField=\"Customer\" />", "<DataSource FileURL=\"elsewhere\" RecordsetPattern=\"//Order\" />");
            List<string> seen;
            List<string> rows = Preview("picked.rpx", out seen, Dialogs.Press("OK"), Dialogs.Pick(Env.Xml + "orders.xml"), null);
            Assert.Equal(new[] { "Warning: NOWHERE\nFile not found.", "Open: ", "Preview: " }, seen);
            // The sub-report reads the picked orders too, so Ada and Bob appear under each order.
            Assert.Equal(new[] { "Ada", "    Ada", "    Bob", "Bob", "    Ada", "    Bob" }, rows);
        });

        [Fact]
        public void NumberedImageSetsAndWarningsThatLetTheRunGoOn() => Env.Run(() =>
        {
            Data();
            // Set _2's holder is a Label, so that set is rejected with a warning while the run
            // goes on.
            string wrongHolder = "<TextBox Name=\"IMAGE_FILENAME_2\" DataField=\"Photo\" /><Label Name=\"IMAGE_HOLDER_2\" />";
            Env.Layout("sets.rpx", Customer + string.Format(ImageSet, "_1") + wrongHolder + "<SubReport Name=\"Plain\" ReportName=\"plain\" />");
            Env.Layout("plain.rpx", "<TextBox Name=\"Item\" DataField=\"@item\" />", Lines);
            List<string> seen;
            List<string> rows = Preview("sets.rpx", out seen, Enumerable.Repeat(Dialogs.Press("OK"), 4).Concat(new System.Action<Form>[] { null }).ToArray());
            string mustBeAPicture = "Warning: The IMAGE_HOLDER control must be a Picture.";
            // The naming warning comes before the run. The holder warning repeats for each of the
            // two orders, with Bob's missing photo warned about between them.
            Assert.Equal(new[] { "Warning: The sub-report layout plain should be named with a leading '-'.", mustBeAPicture, "Warning: MISSING.PNG\nFile not found.", mustBeAPicture, "Preview: " }, seen);
            // Set _2 adds nothing to the rows, and the wrongly named sub-report still runs.
            Assert.Equal(new[] { "Ada | [IMAGE_HOLDER_1: image]", "    pen", "    ink", "Bob | (no photo)", "    pen", "    ink" }, rows);
        });

        [Theory]
        [InlineData("", "Detail", Customer, "The report has no data source.")]
        [InlineData("<DataSource FileURL=\"orders\" />", "Detail", Customer, "The XML data source has no recordset pattern.")]
        [InlineData(null, "Body", Customer, "The report has no section named Detail: rename its detail section to Detail.")]
        [InlineData(null, "Detail", "", "The Detail section has no controls.")]
        [InlineData(null, "Detail", "<SubReport Name=\"Absent\" ReportName=\"-absent\" />", "-ABSENT.RPX\nFile not found.")]
        public void FailingCheckWarnsAndStopsThePreview(string dataSource, string detail, string controls, string warning) => Env.Run(() =>
        {
            Data();
            Env.Layout("bad.rpx", controls, dataSource ?? "<DataSource FileURL=\"orders\" RecordsetPattern=\"//Order\" />", detail);
            List<string> seen;
            // A failing check shows one warning and no viewer opens, so Preview returns null.
            Assert.Null(Preview("bad.rpx", out seen, Dialogs.Press("OK")));
            // EndsWith skips the caption that the Dialogs helper records in front of each message.
            Assert.EndsWith(warning, Assert.Single(seen));
        });
    }
}
