namespace ActiveReports_Common {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SharedResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SharedResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ActiveReports_Common.SharedResources", typeof(SharedResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sub-report layout {0} should be named with a leading '-'..
        /// </summary>
        public static string BadSubReportFileName {
            get {
                return ResourceManager.GetString("BadSubReportFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contents.
        /// </summary>
        public static string contents {
            get {
                return ResourceManager.GetString("contents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Errors were found while running the report:.
        /// </summary>
        public static string ExceptionFound {
            get {
                return ResourceManager.GetString("ExceptionFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found..
        /// </summary>
        public static string file_not_found {
            get {
                return ResourceManager.GetString("file_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAGE_NOT_FOUND control must be a Label..
        /// </summary>
        public static string MustBeALabel {
            get {
                return ResourceManager.GetString("MustBeALabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAGE_HOLDER control must be a Picture..
        /// </summary>
        public static string MustBeAPicture {
            get {
                return ResourceManager.GetString("MustBeAPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAGE_FILENAME control must be a TextBox..
        /// </summary>
        public static string MustBeATextBox {
            get {
                return ResourceManager.GetString("MustBeATextBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Detail section has no controls..
        /// </summary>
        public static string no_controls {
            get {
                return ResourceManager.GetString("no_controls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report has no data source..
        /// </summary>
        public static string no_datasource {
            get {
                return ResourceManager.GetString("no_datasource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The XML data source has no recordset pattern..
        /// </summary>
        public static string no_pattern {
            get {
                return ResourceManager.GetString("no_pattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report has no section named Detail: rename its detail section to Detail..
        /// </summary>
        public static string renameDetail {
            get {
                return ResourceManager.GetString("renameDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A sub-report has no report name..
        /// </summary>
        public static string RpxWarning {
            get {
                return ResourceManager.GetString("RpxWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
    }
}
