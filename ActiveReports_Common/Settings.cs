namespace ActiveReports_Common
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    public static class DorririaFolders
    {
        /// <summary>
        /// The designer's key under HKEY_CURRENT_USER.
        /// </summary>
        public const string DorririaReportRegistryKey = @"Software\Dorriria\ActiveReports_Designer";
    }

    public static class DorririaSettings
    {
        /// <summary>
        /// The SharedFolder setting of the program's config file, ending with a separator. A
        /// relative or empty setting is taken from the program's folder.
        /// </summary>
        public static string SharedFolder
        {
            get
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SharedFolder"] ?? string.Empty);
                return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Applies the Culture setting, when one is set, to the current thread.
        /// </summary>
        public static void SetupRuntimeCulture()
        {
            string culture = ConfigurationManager.AppSettings["Culture"];
            if (!string.IsNullOrEmpty(culture))
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            }
        }
    }

    public static class StringConstants
    {
        public const string TdotRpx = "t.rpx";
        public const string Rpx = "Report layouts (*.rpx)|*.rpx|All files (*.*)|*.*";
        public const string Xml = "XML data (*.xml)|*.xml|All files (*.*)|*.*";
        public const string Docs = "Report documents (*.rdf)|*.rdf|All files (*.*)|*.*";
        public const string TitlePreview = "Preview";
    }
}
