namespace ActiveReports_Common
{
    using GrapeCity.ActiveReports;

    public static class ActiveReportsScripting
    {
        /// <summary>
        /// Lets the layout's script use this library.
        /// </summary>
        public static void AddScriptReference(SectionReport report)
        {
            report.ScriptReferences.Add(typeof(ActiveReportsScripting).Assembly.Location);
        }
    }
}
