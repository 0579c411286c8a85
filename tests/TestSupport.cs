/*
 * Sets up and drives the report designer for tests. Env wipes and rebuilds the shared folder tree,
 * the note of opened pages and the designer's registry key, then runs each test body on its own
 * STA thread and rethrows anything it raised. App builds a DesignerForm, reaches its private steps
 * and fields by reflection, and clicks its menu items. Dialogs answers each new modal form from a
 * queue of actions and records its title and message. Dialogs must be created on the thread that
 * shows the dialogs, because its Windows Forms timer ticks only while that thread pumps messages,
 * as a modal dialog does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ActiveReports_Common;
using ActiveReports_Designer.Classes;
using ActiveReports_Designer.Views;
using GrapeCity.ActiveReports.Design;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActiveReports_Designer.Tests
{
    /// <summary>
    /// A clean shared folder and registry key for each test, run on a UI thread of its own.
    /// </summary>
    internal static class Env
    {
        /// <summary>
        /// Reports and Xml are joined by plain concatenation, so SharedFolder must end with a path
        /// separator; both lie under Shared, which Run deletes and rebuilds.
        /// </summary>
        public static readonly string Shared = DorririaSettings.SharedFolder;
        public static readonly string Reports = Shared + "Common/Reports/";
        public static readonly string Xml = Shared + "Common/Xml/";
        /// <summary>
        /// Each line of this file is one page handed to the script written below; Run deletes the
        /// file so a test sees only its own pages.
        /// </summary>
        public static readonly string Opened = Path.Combine(Path.GetTempPath(), "ard-tests-opened.txt");

        static Env()
        {
            // The system's handler for help pages: a script that notes the page it was given.
            string bin = Path.Combine(Path.GetTempPath(), "ard-tests-bin");
            Directory.CreateDirectory(bin);
            // The script appends its first argument to Opened; its folder goes ahead of the
            // existing PATH so it is found before any system xdg-open.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + Opened + "\n");
            // The wait makes the script executable before any test can launch it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "+x " + bin + "/xdg-open") { UseShellExecute = false }).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public static void Run(Action test)
        {
            // The recursive delete means no report, Xml file or page from an earlier test
            // survives.
            if (Directory.Exists(Shared))
            {
                Directory.Delete(Shared, true);
            }

            Directory.CreateDirectory(Reports);
            Directory.CreateDirectory(Xml);
            Directory.CreateDirectory(Shared + "Machine");
            // Copies the Machine pages shipped beside the test assembly; File.Copy throws on an
            // existing name, which cannot occur after the wipe.
            foreach (string page in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Machine")))
            {
                File.Copy(page, Shared + "Machine/" + Path.GetFileName(page));
            }

            File.Delete(Opened);
            // The false argument makes a missing key no error, so a run's first test also works.
            Registry.CurrentUser.DeleteSubKeyTree(DorririaFolders.DorririaReportRegistryKey, false);
            Exception error = null;
            // The exception is caught on the thread rather than left unhandled, where it would end
            // the process instead of failing the test.
            var thread = new Thread(() =>
            {
                try
                {
                    test();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // Windows Forms controls and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A test stuck on an unanswered dialog fails after two minutes instead of blocking the
            // run; the thread itself is not stopped.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the test hung");
            if (error != null)
            {
                // ExceptionDispatchInfo keeps the stack trace from the test thread.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static string Write(string path, string text)
        {
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A layout in the reports folder: a data source, and a Detail section with the controls.
        /// </summary>
        public static string Layout(string name, string controls, string dataSource = "<DataSource FileURL=\"orders\" RecordsetPattern=\"//Order\" />", string detail = "Detail")
        {
            // For example Layout("a", "") writes the default orders data source and an empty
            // section named Detail; a different detail changes only the Name attribute, while Type
            // stays Detail.
            return Write(Reports + name, "<SectionReport>" + dataSource + "<Section Name=\"" + detail + "\" Type=\"Detail\">" + controls + "</Section></SectionReport>");
        }

        public static string Registered(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DorririaFolders.DorririaReportRegistryKey))
            {
                // Null when the key or the value is missing, otherwise the value as text.
                return key?.GetValue(name)?.ToString();
            }
        }

        public static void Register(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DorririaFolders.DorririaReportRegistryKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Depth first: a match is yielded before its descendants, and the parent itself is never
        /// tested.
        /// </summary>
        public static IEnumerable<T> Find<T>(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T match)
                {
                    yield return match;
                }

                foreach (T inner in Find<T>(child))
                {
                    yield return inner;
                }
            }
        }
    }

    /// <summary>
    /// The designer window as Main builds it, driven through its menus.
    /// </summary>
    internal sealed class App : IDisposable
    {
        public App()
        {
            var registryUtilities = new RegistryUtilities();
            Form = new DesignerForm(new RegistryContainer(registryUtilities, new RegistryData()), registryUtilities);
            // Recovery is checked before the form is shown, and the result is kept for tests.
            Recovered = (bool)Call("CheckForRecovery");
            Form.Show();
            // Lets the messages from Show be handled before the test goes on.
            Application.DoEvents();
        }

        public DesignerForm Form { get; }

        public bool Recovered { get; }

        /// <summary>
        /// Single throws unless exactly one Designer is in the form's control tree.
        /// </summary>
        public Designer Designer => Env.Find<Designer>(Form).Single();

        public MenuStrip Menus => Env.Find<MenuStrip>(Form).Single();

        public ToolStripMenuItem Item(params string[] path)
        {
            ToolStripItemCollection items = Menus.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                // Each step matches the exact Text, ampersands included, and Single throws on a
                // missing or repeated item; an empty path returns null.
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }

            return item;
        }

        public void Click(params string[] path)
        {
            Item(path).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Calls one of the form's own start-up steps, as Main does.
        /// </summary>
        public object Call(string method, params object[] args)
        {
            return typeof(DesignerForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        /// <summary>
        /// Opens a layout named as on the command line.
        /// </summary>
        public void Open(string name)
        {
            ((System.Collections.ArrayList)Field("argList")).Add(name);
            // CommandLineReports reads argList, so the name must be added first.
            Call("CommandLineReports");
        }

        public object Field(string name)
        {
            return typeof(DesignerForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                // A form already disposed is skipped; otherwise isExiting is set to true before
                // Close.
                typeof(DesignerForm).GetField("isExiting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, true);
                Form.Close();
            }
        }
    }

    /// <summary>
    /// Answers the modal dialogs that open, in order, and notes what each said. A dialog that
    /// comes when no answer is left is closed and noted as unexpected.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> answers;
        private readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// Polls for dialogs every 50 ms on the thread that created it.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        public List<string> Seen { get; } = new List<string>();

        /// <summary>
        /// Ampersands are removed before comparing, so "&amp;Yes" matches "Yes"; First throws if no
        /// button matches.
        /// </summary>
        public static Action<Form> Press(string button) => form => Env.Find<Button>(form).First(b => b.Text.Replace("&", string.Empty) == button).PerformClick();

        public static Action<Form> Pick(string path) => form =>
        {
            // Takes the first editable combo box of exactly the ComboBox type, then presses the
            // first button labelled Open or Save.
            Env.Find<ComboBox>(form).First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = path;
            Env.Find<Button>(form).First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        };

        public static void Close(Form form) => form.Close();

        public void Dispose()
        {
            timer.Dispose();
        }

        private void Answer()
        {
            // Takes the most recent visible modal form not yet handled; the answered set stops a
            // closing dialog from being handled again on a later tick.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (form == null)
            {
                return;
            }

            answered.Add(form);
            // The message is read only if the form has a msgbox_text field; for other forms the
            // part after the colon stays empty.
            string text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
            Seen.Add(form.Text + ": " + text);
            if (answers.Count > 0)
            {
                // Answers are used strictly in order, one per dialog, whatever that dialog is.
                answers.Dequeue()(form);
            }
            else
            {
                Seen.Add("unexpected");
                form.Close();
            }
        }
    }
}
