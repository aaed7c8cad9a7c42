namespace Component.BookView.StandardView.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Component.BookView.StandardView.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap BookView16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BookView16")));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap BookView32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BookView32")));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard View.
        /// </summary>
        internal static string ButtonViewName {
            get {
                return ResourceManager.GetString("ButtonViewName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show the book chapter in the standard view.
        /// </summary>
        internal static string ButtonViewTooltip {
            get {
                return ResourceManager.GetString("ButtonViewTooltip");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard View.
        /// </summary>
        internal static string ComponentViewName {
            get {
                return ResourceManager.GetString("ComponentViewName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component - Book View Standard View.
        /// </summary>
        internal static string ModuleAuthor {
            get {
                return ResourceManager.GetString("ModuleAuthor");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displays a book chapter with its titles, quotes and highlighted search words.
        /// </summary>
        internal static string ModuleDescription {
            get {
                return ResourceManager.GetString("ModuleDescription");
            }
        }
    }
}
