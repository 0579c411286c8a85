/*
 * Drives the designer window end to end. Each test runs inside Env.Run, starts an App, opens
 * layouts or clicks menus, and answers message boxes and file dialogs with answers queued in
 * Dialogs in the order they appear. The tests then check the title, the loaded controls, the files
 * on disk and the values read back with Env.Registered. They cover start-up, opening from the
 * command line and the menus, the save prompts, the recent-file list, autosave recovery, exit,
 * settings, help and the toolbox and explorer layout.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiveReports_Common;
using ActiveReports_Designer.Classes;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Toolbox;
using Xunit;

namespace ActiveReports_Designer.Tests
{
    public class DesignerFormTests
    {
        /// <summary>
        /// The form's title while no file is open; after a load or a save it becomes this plus " -
        /// " and the full path.
        /// </summary>
        private const string Title = "Dorriria Report Designer";
        /// <summary>
        /// A single text box named and bound to Customer, used as the body of most layouts written
        /// with Env.Layout.
        /// </summary>
        private const string Control = "<TextBox Name=\"Customer\" DataField=\"Customer\" />";

        [Fact]
        public void StartShowsTheDesignerWithRelabelledMenusAndTheDataTools() => Env.Run(() =>
        {
            using (var app = new App())
            {
                Assert.Equal(Title, app.Form.Text);
                // The empty entry in the File menu below is its separator.
                Assert.Equal(new[] { "&File", "&Edit", "&Reports", "S&ettings", "&Help" }, app.Menus.Items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal(new[] { "&New", "&Open", "&Save", "Save &As...", string.Empty, "Exi&t" }, app.Item("&File").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal("Pre&view", app.Item("&Reports", "&View", "Pre&view").Text);
                // The Data category of the toolbox holds eight items straight after start.
                Assert.Equal(8, Env.Find<TreeView>(Env.Find<Toolbox>(app.Form).Single()).Single().Nodes["Data"].Nodes.Count);
                Assert.Same(Env.Find<PropertyGrid>(app.Form).Single(), app.Designer.PropertyGrid);
                // Start switches the working directory to Env.Shared. Env.Shared ends in a
                // separator, as its use as a path prefix shows, so "/" is added before comparing.
                Assert.Equal(Path.GetFullPath(Env.Shared), Directory.GetCurrentDirectory() + "/");
            }
        });

        [Fact]
        public void LayoutNamedOnTheCommandLineOpensFromTheReportsFolder() => Env.Run(() =>
        {
            Env.Layout("sales q1.rpx", Control);
            using (var app = new App())
            using (var dialogs = new Dialogs())
            {
                // A bare name is looked up in the reports folder, and a found layout opens without
                // any dialog.
                app.Open("sales q1.rpx");
                Assert.EndsWith("sales q1.rpx", app.Form.Text);
                Assert.Equal("Customer", app.Designer.Report.Sections["Detail"].Controls[0].Name);
                Assert.Empty(dialogs.Seen);
            }
        });

        [Fact]
        public void MissingLayoutOnTheCommandLineWarnsWithTheNameAsTyped() => Env.Run(() =>
        {
            using (var app = new App())
            using (var dialogs = new Dialogs(Dialogs.Press("OK")))
            {
                app.Open("gone.rpx");
                // The warning shows the name upper-cased rather than the resolved path, and the
                // title stays bare.
                Assert.Equal(new[] { "Warning: GONE.RPX\nFile not found." }, dialogs.Seen);
                Assert.Equal(Title, app.Form.Text);
            }
        });

        [Fact]
        public void NewAsksToSaveAChangedLayoutThenClearsIt() => Env.Run(() =>
        {
            Env.Layout("a.rpx", Control);
            string saved = Env.Reports + "kept.rpx";
            using (var app = new App())
            {
                app.Open("a.rpx");
                // Setting IsDirty directly stands for an edit and makes the next New, Open or Exit
                // ask about saving.
                app.Designer.IsDirty = true;
                using (var dialogs = new Dialogs(Dialogs.Press("Cancel")))
                {
                    app.Click("&File", "&New");
                    // Cancel at the save prompt stops New, so the loaded control is still there
                    // below.
                    Assert.Equal(new[] { "Save: Save changes to SelectedLink?" }, dialogs.Seen);
                }

                Assert.Single(app.Designer.Report.Sections["Detail"].Controls);
                // Yes at the prompt leads to a file dialog, and the old layout is written to the
                // picked path before the blank one replaces it.
                using (new Dialogs(Dialogs.Press("Yes"), Dialogs.Pick(saved)))
                {
                    app.Click("&File", "&New");
                }

                Assert.Contains("Customer", File.ReadAllText(saved));
                Assert.Empty(app.Designer.Report.Sections["Detail"].Controls);
                Assert.Equal(Title, app.Form.Text);
            }
        });

        [Fact]
        public void OpenLoadsThePickedLayoutAndListsItAsRecent() => Env.Run(() =>
        {
            string path = Env.Layout("b.rpx", Control);
            using (var app = new App())
            {
                app.Designer.IsDirty = true;
                // Open shows the file dialog first and the save prompt second, so Cancel after
                // picking leaves the form untouched.
                using (new Dialogs(Dialogs.Pick(path), Dialogs.Press("Cancel")))
                {
                    app.Click("&File", "&Open");
                }

                Assert.Equal(Title, app.Form.Text);
                // No discards the changes and loads the picked file.
                using (new Dialogs(Dialogs.Pick(path), Dialogs.Press("No")))
                {
                    app.Click("&File", "&Open");
                }

                Assert.Equal(Title + " - " + path, app.Form.Text);
                Assert.Equal("Customer", app.Designer.Report.Sections["Detail"].Controls[0].Name);
                // The opened path becomes the first recent entry.
                Assert.Equal(path, Env.Registered("RECENTFILE-1"));
            }
        });

        [Fact]
        public void SaveWritesAChangedLayoutAndGoesThroughSaveAsForANewOrUnchangedOne() => Env.Run(() =>
        {
            string path = Env.Layout("c.rpx", Control);
            string copy = Env.Reports + "copy.rpx";
            string named = Env.Reports + "named.rpx";
            using (var app = new App())
            {
                // A layout that was never saved goes through Save As even when changed, so Save
                // asks for a file name.
                app.Designer.Report.Sections["Detail"].Name = "Fresh";
                app.Designer.IsDirty = true;
                using (new Dialogs(Dialogs.Pick(named)))
                {
                    app.Click("&File", "&Save");
                }

                Assert.Contains("Fresh", File.ReadAllText(named));
                Assert.False(File.Exists(Env.Shared + "t.rpx"));
                app.Open("c.rpx");
                app.Designer.Report.Sections["Detail"].Controls[0].Name = "Renamed";
                app.Designer.IsDirty = true;
                using (var dialogs = new Dialogs())
                {
                    // A changed layout that came from a file is written back in place with no
                    // dialog.
                    app.Click("&File", "&Save");
                    Assert.Empty(dialogs.Seen);
                }

                Assert.Contains("Renamed", File.ReadAllText(path));
                // The same layout, now unchanged after that save, goes through Save As again, and
                // the title follows the new copy.
                using (new Dialogs(Dialogs.Pick(copy)))
                {
                    app.Click("&File", "&Save");
                }

                Assert.Contains("Renamed", File.ReadAllText(copy));
                Assert.Equal(Title + " - " + copy, app.Form.Text);
            }
        });

        [Fact]
        public void RecentFilesAreListedOpenedAndMovedToTheFront() => Env.Run(() =>
        {
            // Five layouts, a.rpx to e.rpx, are registered as RECENTFILE-1 to RECENTFILE-5 before
            // start.
            string[] names = "abcde".Select(c => Env.Layout(c + ".rpx", Control)).ToArray();
            for (int i = 0; i < 5; i++)
            {
                Env.Register("RECENTFILE-" + (i + 1), names[i]);
            }

            using (var app = new App())
            {
                Assert.False(app.Recovered);
                ToolStripMenuItem file = app.Item("&File");
                // The recent entries are filled in when the File menu drops down, so it is shown
                // and hidden before reading. The five entries follow the four file commands.
                file.ShowDropDown();
                file.HideDropDown();
                Assert.Equal(names, file.DropDownItems.Cast<ToolStripItem>().Skip(4).Take(5).Select(i => i.Text));
                app.Designer.IsDirty = true;
                using (new Dialogs(Dialogs.Press("Cancel")))
                {
                    // RF3 is the third recent entry; Cancel at the save prompt leaves the current
                    // layout loaded.
                    file.DropDownItems["RF3"].PerformClick();
                }

                Assert.Equal(Title, app.Form.Text);
                using (new Dialogs(Dialogs.Press("No")))
                {
                    file.DropDownItems["RF3"].PerformClick();
                }

                Assert.Equal(Title + " - " + names[2], app.Form.Text);
                // The opened entry moves to the front while the rest keep their order: c, a, b, d,
                // e.
                Assert.Equal(new[] { names[2], names[0], names[1], names[3], names[4] }, Enumerable.Range(1, 5).Select(i => Env.Registered("RECENTFILE-" + i)));
                string added = Env.Layout("f.rpx", Control);
                using (new Dialogs(Dialogs.Pick(added)))
                {
                    // No save prompt is answered here, so loading the recent file left the layout
                    // unchanged.
                    app.Click("&File", "&Open");
                }

                // A newly opened file goes to the front, and the last entry, e, drops off, keeping
                // five.
                Assert.Equal(new[] { added, names[2], names[0], names[1], names[3] }, Enumerable.Range(1, 5).Select(i => Env.Registered("RECENTFILE-" + i)));
            }
        });

        [Fact]
        public void VanishedRecentFileWarnsAndStaysListed() => Env.Run(() =>
        {
            string path = Env.Layout("gone.rpx", Control);
            Env.Register("RECENTFILE-1", path);
            using (var app = new App())
            {
                ToolStripMenuItem file = app.Item("&File");
                file.ShowDropDown();
                file.HideDropDown();
                // The file is deleted after the menu was built, so the entry still points at it.
                File.Delete(path);
                using (var dialogs = new Dialogs(Dialogs.Press("OK")))
                {
                    file.DropDownItems["RF1"].PerformClick();
                    Assert.Equal(new[] { "Warning: " + path.ToUpper() + "\nFile not found." }, dialogs.Seen);
                }

                file.ShowDropDown();
                file.HideDropDown();
                // After the warning, the vanished path is still listed under RF1.
                Assert.Equal(path, file.DropDownItems["RF1"].Text);
            }
        });

        [Fact]
        public void AutosaveCopiesAChangedLayoutAndTheNextStartRecoversIt() => Env.Run(() =>
        {
            Env.Layout("d.rpx", Control);
            string path;
            using (var app = new App())
            {
                app.Open("d.rpx");
                // Cuts the title down to the path after Title plus " - ".
                path = app.Form.Text.Substring(Title.Length + 3);
                app.Designer.Report.Sections["Detail"].Controls[0].Name = "Unsaved";
                app.Designer.IsDirty = true;
                // Calls the form's TimerTick handler by name to run one autosave without waiting
                // for the timer.
                app.Call("TimerTick", null, EventArgs.Empty);
            }

            // Reading the registry after the first app is gone shows status 1, the original path
            // and a temp copy that still exists.
            var container = new RegistryContainer(new RegistryUtilities(), new RegistryData());
            container.ReadData();
            Assert.Equal(1, container.RegistryData.RecoveryData.Status);
            Assert.Equal(path, container.RegistryData.RecoveryData.RpxName);
            Assert.True(File.Exists(container.RegistryData.RecoveryData.TmpName));
            // Yes accepts the recovery offered at start; Cancel answers the save prompt raised
            // when the form closes later.
            using (var dialogs = new Dialogs(Dialogs.Press("Yes"), Dialogs.Press("Cancel")))
            using (var app = new App())
            {
                Assert.True(app.Recovered);
                Assert.Equal(new[] { Title + ": recovery\n\n" + path.ToUpper() }, dialogs.Seen);
                // The recovered layout keeps its original path in the title and holds the unsaved
                // control name, and the status is reset to 0.
                Assert.Equal(Title + " - " + path, app.Form.Text);
                Assert.Equal("Unsaved", app.Designer.Report.Sections["Detail"].Controls[0].Name);
                Assert.Equal("0", Env.Registered("RECOVERY-STATUS"));
                app.Form.Close();
                Assert.Equal("Save: Save changes to SelectedLink?", dialogs.Seen.Last());
                // Cancel at the closing prompt leaves the temp copy on disk.
                Assert.True(File.Exists(container.RegistryData.RecoveryData.TmpName));
            }
        });

        [Fact]
        public void ExitDeletesTheTempCopyAndClearsTheRecovery() => Env.Run(() =>
        {
            Env.Layout("e.rpx", Control);
            using (var app = new App())
            {
                app.Open("e.rpx");
                app.Designer.IsDirty = true;
                app.Call("TimerTick", null, EventArgs.Empty);
                // The autosave copy lives in the reports TMP folder under this fixed name.
                string temp = new RegistryUtilities().TempName("ActiveReports_Designer_Temp", ".RPX");
                Assert.True(File.Exists(temp));
                using (new Dialogs(Dialogs.Press("Cancel")))
                {
                    app.Form.Close();
                }

                // Cancel at the closing prompt keeps the form open.
                Assert.True(app.Form.Visible);
                using (new Dialogs(Dialogs.Press("No")))
                {
                    // No at the exit prompt closes without saving, deletes the temp copy and
                    // resets the recovery status.
                    app.Click("&File", "Exi&t");
                }

                Assert.True(app.Form.IsDisposed);
                Assert.False(File.Exists(temp));
                Assert.Equal("0", Env.Registered("RECOVERY-STATUS"));
            }
        });

        [Fact]
        public void SettingsOpensTheReportSettingsDialog() => Env.Run(() =>
        {
            using (var app = new App())
            {
                PropertyGrid grid = null;
                // A handler answer receives the dialog form itself; here it takes the settings
                // grid and closes the dialog.
                using (var dialogs = new Dialogs(form =>
                {
                    grid = Env.Find<PropertyGrid>(form).Single();
                    form.Close();
                }))
                {
                    app.Click("S&ettings");
                    Assert.Equal(new[] { "Report Settings: " }, dialogs.Seen);
                }

                // The settings grid edits the designer's current report.
                Assert.Same(app.Designer.Report, grid.SelectedObject);
            }
        });

        [Fact]
        public void HelpOpensTheHelpPageAndAboutShowsTheAboutBox() => Env.Run(() =>
        {
            using (var app = new App())
            {
                app.Click("&Help", "&Help");
                app.Click("&Help", "&About");
                // The About box stays open as a separate form after the click returns.
                Assert.Single(Application.OpenForms.OfType<About>());
            }

            // Opening the help page is not awaited, so the test waits before reading the path
            // recorded in Env.Opened.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(Path.GetFullPath(Env.Shared + "Machine/ActiveReports_Designer.htm"), File.ReadAllText(Env.Opened).Trim());
        });

        [Fact]
        public void LoadingALayoutReordersTheToolboxAndLaysOutTheExplorer() => Env.Run(() =>
        {
            Env.Layout("g.rpx", Control);
            using (var app = new App())
            {
                app.Open("g.rpx");
                TreeView tools = Env.Find<TreeView>(Env.Find<Toolbox>(app.Form).Single()).Single();
                // Loading a section layout adds the Section Report category and moves it ahead of
                // Data.
                Assert.Equal(new[] { "Section Report", "Data" }, tools.Nodes.Cast<TreeNode>().Select(n => n.Text));
                ReportExplorer explorer = Env.Find<ReportExplorer>(app.Form).Single();
                // The explorer sits in a split container panel, and the form has no tab control.
                Assert.IsType<SplitterPanel>(explorer.Parent);
                Assert.Empty(Env.Find<TabControl>(app.Form));
                // Control nodes read like "TextBox Customer", the type name, a space and the name,
                // so the second word is the name.
                Assert.Equal("Customer", explorer.Nodes[0].Nodes[1].Nodes[0].Text.Split(' ')[1]);
            }
        });
    }
}
