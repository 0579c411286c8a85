/*
 * Checks the designer's shared helpers inside Env.Run. RegistryUtilities is tested on how it
 * resolves layout and image paths and how it builds temp names under the reports folder.
 * ExceptionDispatchService is tested on how it gathers captured exceptions and reports them in a
 * single message box.
 */
using System;
using System.IO;
using ActiveReports_Common;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ReportFileExistsGivesTheLayoutAsGivenOrInTheFolderElseEmpty() => Env.Run(() =>
        {
            var utilities = new RegistryUtilities();
            string layout = Env.Layout("x.rpx", string.Empty);
            // A layout that exists as given comes back unchanged, even though the folder argument
            // points nowhere.
            Assert.Equal(layout, utilities.ReportFileExists(layout, "/nowhere"));
            // A path that does not exist falls back to its file name in the given folder, joined
            // with a backslash. A name found in neither place gives an empty string.
            Assert.Equal(utilities.GetReportsDirectory() + "\\x.rpx", utilities.ReportFileExists("/nowhere/x.rpx", utilities.GetReportsDirectory()));
            Assert.Equal(string.Empty, utilities.ReportFileExists("y.rpx", utilities.GetReportsDirectory()));
        });

        [Fact]
        public void PleaseFindThisFileLooksInTheKnownFoldersElseNull() => Env.Run(() =>
        {
            var utilities = new RegistryUtilities();
            Env.Write(Env.Xml + "pic.png", string.Empty);
            Env.Write(Env.Shared + "top.png", string.Empty);
            // pic.png exists only under Env.Xml, so the lookup drops the given folder, searches
            // the known folders by file name and returns a full path.
            Assert.Equal(Path.GetFullPath(Env.Xml + "pic.png"), utilities.PleaseFindThisFile("/elsewhere/pic.png"));
            Assert.Equal(Path.GetFullPath(Env.Shared + "top.png"), utilities.PleaseFindThisFile("top.png"));
            // A file found in none of the known folders gives null.
            Assert.Null(utilities.PleaseFindThisFile("none.png"));
        });

        [Fact]
        public void TempNameIsInTheReportsTmpFolderWithTheExtensionAddedWhenMissing() => Env.Run(() =>
        {
            var utilities = new RegistryUtilities();
            // A name without an extension gets the given one. The call also creates the TMP
            // folder, as the next assertion shows.
            Assert.Equal(utilities.GetReportsDirectory() + "\\TMP\\Temp.RPX", utilities.TempName("Temp", ".RPX"));
            Assert.True(Directory.Exists(Env.Reports + "TMP"));
            // A name that already has an extension keeps it, here .xml instead of .RPX.
            Assert.EndsWith("\\TMP\\Temp.xml", utilities.TempName("Temp.xml", ".RPX"));
        });

        [Fact]
        public void DispatchServiceShowsWhatWasCapturedOnceAndTellsWhetherThereWasAny() => Env.Run(() =>
        {
            var service = new ExceptionDispatchService(new MessageBoxService());
            using (var dialogs = new Dialogs(Dialogs.Press("OK")))
            {
                // With nothing captured, Show returns false and no dialog is recorded.
                Assert.False(service.Show("Header\n", "Caption"));
                service.Capture(new InvalidOperationException("one"), Severity.Error);
                service.Capture(new IOException("two"), Severity.Warn);
                // The first Show after captures returns true, and the second returns false, so the
                // captures are used up. The single dialog holds the header, then one "Severity:
                // message" line per capture, in capture order.
                Assert.True(service.Show("Header\n", "Caption"));
                Assert.False(service.Show("Header\n", "Caption"));
                Assert.Equal(new[] { "Caption: Header\nError: one\nWarn: two" }, dialogs.Seen);
            }
        });
    }
}
