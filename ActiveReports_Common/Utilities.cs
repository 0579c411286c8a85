namespace ActiveReports_Common
{
    public static class Utilities
    {
        /// <summary>
        /// Puts a name without a folder into the prefix folder, and adds the suffix to a name
        /// without an extension.
        /// </summary>
        public static string AddPrefixSuffix(string filename, string prefix, string suffix)
        {
            string full_name;

            if (System.IO.Path.GetDirectoryName(filename).Length == 0
                && prefix.Length > 0)
            {
                full_name = prefix + "\\" + filename;
            }
            else
            {
                full_name = filename;
            }

            if (!System.IO.Path.HasExtension(full_name))
            {
                full_name += suffix;
            }

            return (full_name);
        }

        public static void ViewerHelpClick()
        {
            HelpBrowser.Show(@"Machine/RpxViewer.htm");
        }
    }
}
