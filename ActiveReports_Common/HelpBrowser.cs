namespace ActiveReports_Common
{
    using System.Diagnostics;
    using System.IO;

    public static class HelpBrowser
    {
        /// <summary>
        /// Opens the page, relative to the current folder, with the system's handler for it.
        /// </summary>
        public static void Show(string relativePath)
        {
            Process.Start(new ProcessStartInfo(Path.GetFullPath(relativePath)) { UseShellExecute = true });
        }
    }
}
