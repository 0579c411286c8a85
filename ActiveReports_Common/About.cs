/*
 * Builds the About dialog in code: a fixed-size box centred on its owner and kept out of the
 * taskbar, showing the product name and version that Application reads from the program's
 * assembly.
 */
namespace ActiveReports_Common
{
    using System.Windows.Forms;

    /// <summary>
    /// The About box: the program's name and version.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            Text = "About " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 110);
            var ok = new Button { Text = "OK", Left = 230, Top = 70 };
            ok.Click += (s, e) => Close();
            Controls.Add(new Label { Text = Application.ProductName + "\nVersion " + Application.ProductVersion, Left = 15, Top = 15, Width = 290, Height = 45 });
            Controls.Add(ok);
            // Enter presses OK, but no CancelButton is set, so Escape does not close the box.
            AcceptButton = ok;
        }
    }
}
