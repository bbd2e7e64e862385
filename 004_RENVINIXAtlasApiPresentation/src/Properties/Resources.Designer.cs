namespace RENVINIX.Atlas.Api.Presentation.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RENVINIX.Atlas.Api.Presentation.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Display.
        /// </summary>
        public static string DefaultTitleText {
            get {
                return ResourceManager.GetString("DefaultTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string DisplayPropertyCategoryGeneral {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The title shown in the display&apos;s title bar..
        /// </summary>
        public static string DisplayPropertyDescriptionTitle {
            get {
                return ResourceManager.GetString("DisplayPropertyDescriptionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string DisplayPropertyNameTitle {
            get {
                return ResourceManager.GetString("DisplayPropertyNameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whether the display&apos;s title bar is shown..
        /// </summary>
        public static string DisplayPropertyTitleBarVisibleDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyTitleBarVisibleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title Bar Visible.
        /// </summary>
        public static string DisplayPropertyTitleBarVisibleName {
            get {
                return ResourceManager.GetString("DisplayPropertyTitleBarVisibleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock.
        /// </summary>
        public static string LockMenuText {
            get {
                return ResourceManager.GetString("LockMenuText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Association.
        /// </summary>
        public static string NoAssociationMenuText {
            get {
                return ResourceManager.GetString("NoAssociationMenuText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SqliteConfigurationView.
        /// </summary>
        public static string SqliteConfigurationView {
            get {
                return ResourceManager.GetString("SqliteConfigurationView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SqlServerConfigurationView.
        /// </summary>
        public static string SqlServerConfigurationView {
            get {
                return ResourceManager.GetString("SqlServerConfigurationView", resourceCulture);
            }
        }
    }
}
