/*
 * Works out the designer's folders and remembers the last used path. Each comes from the config's
 * shared folder, the current user's registry key or, last, the executable's folder. The folder
 * lookups keep a found result in instance fields and reuse it, so a new instance starts over.
 * GetReportsDirectory is the root the other folders build on: the TMP folder for temporary names
 * and the fallback for the last path. The file lookups try a fixed list of folders in order and
 * return the first hit.
 */
namespace ActiveReports_Common
{
    using System;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// The designer's folders and its values under the registry key.
    /// </summary>
    public class RegistryUtilities
    {
        private string AR_REGISTRY_KEY = DorririaFolders.DorririaReportRegistryKey;

        /// <summary>
        /// Starts as the shared folder plus Common\Reports, so GetDorririaReportsFolder reads the
        /// registry Folder value only when this field is null.
        /// </summary>
        string m_dorriria_reports_folder = DorririaSettings.SharedFolder + @"Common\Reports";
        string m_shared_folder = DorririaSettings.SharedFolder;

        /// <summary>
        /// Opens the key under HKEY_CURRENT_USER, creating it if absent, and returns the named
        /// value as text. A missing value makes GetValue return null, the ToString call then
        /// throws, and the catch turns that into a null result. The key is closed in finally either
        /// way.
        /// </summary>
        private string GetRegStr(string name)
        {
            var myKey = Registry.CurrentUser.CreateSubKey(AR_REGISTRY_KEY);
            string retval = null;
            try
            {
                retval = myKey.GetValue(name).ToString();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }

        private string GetDorririaReportsFolder()
        {
            var retval = m_dorriria_reports_folder;
            if (retval == null)
            {
                retval = GetRegStr("Folder");
            }
            m_dorriria_reports_folder = retval;
            return retval;
        }

        string GetSharedDirectory()
        {
            var retval = m_shared_folder;
            if (retval == null)
            {
                retval = GetRegStr("SharedDir");
            }
            m_shared_folder = retval;
            return retval;
        }

        string m_reports_folder;

        /// <summary>
        /// Order: the cached folder, then the reports folder, then the shared folder plus
        /// \COMMON\REPORTS, and last the executable's folder plus \COMMON\REPORTS. Whichever is
        /// found is cached.
        /// </summary>
        public string GetReportsDirectory()
        {
            var retval = m_reports_folder;
            if (retval == null)
            {
                retval = GetDorririaReportsFolder();
                if (retval != null)
                {
                    // Drops one trailing backslash but keeps a lone one: "C:\Data\" becomes
                    // "C:\Data", while "\" has last = 0 and stays as it is.
                    var last = retval.Length - 1;
                    if (last >= 1 && retval[last] == '\\')
                    {
                        retval = retval.Remove(last);
                    }
                }
                else
                {
                    retval = GetSharedDirectory();
                    if (retval != null)
                    {
                        var last = retval.Length - 1;
                        if (last >= 1 && retval[last] == '\\')
                        {
                            retval = retval.Remove(last);
                        }
                    }
                    if (retval != null)
                    {
                        retval = retval + @"\COMMON\REPORTS";
                    }
                }
            }
            if (retval == null)
            {
                retval = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                if (retval != null)
                {
                    retval = retval + @"\COMMON\REPORTS";
                }
            }

            m_reports_folder = retval;
            return (retval);
        }

        string GetTmpDirectory()
        {
            // The TMP subfolder is created on first use; if it still does not exist afterwards,
            // the reports folder itself is used.
            var dir = GetReportsDirectory() + "\\TMP";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (!Directory.Exists(dir))
            {
                dir = GetReportsDirectory();
            }
            return (dir);
        }

        /// <summary>
        /// A bare name lands in the TMP folder and gets Ext only if it has no extension: ("t",
        /// ".rpx") gives &lt;reports&gt;\TMP\t.rpx, while a name that already has a folder keeps
        /// that folder.
        /// </summary>
        public string TempName(string Filename, string Ext)
        {
            string dir = GetTmpDirectory();

            return (Utilities.AddPrefixSuffix(Filename, dir, Ext));
        }

        string m_last_path = null;

        /// <summary>
        /// Order: the cached path, then the registry LastPath value, then the reports folder;
        /// whichever is found is cached.
        /// </summary>
        public string GetLastPath()
        {
            string retval = m_last_path;
            if (m_last_path == null)
            {
                retval = GetRegStr("LastPath");

            }
            if (retval == null)
            {
                retval = GetReportsDirectory();
            }

            m_last_path = retval;
            return (retval);
        }

        /// <summary>
        /// Writes LastPath under the key. Any exception from SetValue, such as for a null value,
        /// yields false instead of propagating.
        /// </summary>
        public bool SetLastPath(String value)
        {
            var myKey = Registry.CurrentUser.CreateSubKey(AR_REGISTRY_KEY);
            bool retval = true;

            try
            {
                myKey.SetValue("LastPath", value);
            }
            catch (Exception)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }

        string m_xml_folder = DorririaSettings.SharedFolder + @"Common\Xml";

        /// <summary>
        /// True when the value exists under the designer's registry key.
        /// </summary>
        public static bool ValidateRunDialogRegistry(string name)
        {
            // Uses a fresh instance, and reading through GetRegStr creates the key if it is
            // absent.
            return new RegistryUtilities().GetRegStr(name) != null;
        }

        /// <summary>
        /// The folder that the program makes current: the shared folder.
        /// </summary>
        public string GetSstDirectory()
        {
            return GetSharedDirectory();
        }

        public string GetXmlDirectory()
        {
            return m_xml_folder;
        }

        /// <summary>
        /// The path of the layout that is found, as given or by its name in the folder; "" when
        /// neither exists.
        /// </summary>
        public string ReportFileExists(string path, string folder)
        {
            if (File.Exists(path))
            {
                return path;
            }

            // Otherwise only the file name is kept and looked up in the folder, with .rpx added
            // when it has no extension: "C:\old\Sales" is looked for as "<folder>\Sales.rpx".
            string inFolder = Utilities.AddPrefixSuffix(Path.GetFileName(path), folder, ".rpx");
            return File.Exists(inFolder) ? inFolder : string.Empty;
        }

        /// <summary>
        /// Looks for the file's name in the XML, reports and shared folders; null when none has it.
        /// </summary>
        public string PleaseFindThisFile(string file)
        {
            // Folders are tried in this order, so a name in the XML folder wins over the same name
            // in the reports or shared folder. The empty suffix leaves the name unchanged.
            foreach (string dir in new[] { GetXmlDirectory(), GetReportsDirectory(), GetSharedDirectory() })
            {
                string candidate = Utilities.AddPrefixSuffix(Path.GetFileName(file), dir, string.Empty);
                if (File.Exists(candidate))
                {
                    return Path.GetFullPath(candidate);
                }
            }

            return null;
        }
    }
}
