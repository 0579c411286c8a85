namespace ActiveReports_Common
{
    using System;
    using System.Diagnostics;
    using System.IO;

    public static class HelpBrowser
    {
        /// <summary>
        /// Opens the page, relative to the current folder, with the system's handler for it:
        /// xdg-open where the program runs on Unix.
        /// </summary>
        public static void Show(string relativePath)
        {
            string page = Path.GetFullPath(relativePath);
            Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", "\"" + page + "\"") { UseShellExecute = false }
                : new ProcessStartInfo(page) { UseShellExecute = true });
        }
    }
}
