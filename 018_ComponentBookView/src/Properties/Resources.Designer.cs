namespace Component.BookView.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Component.BookView.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Book View configuration.
        /// </summary>
        internal static string BookViewConfigurationDialogTitle {
            get {
                return ResourceManager.GetString("BookViewConfigurationDialogTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration for displaying book text. You can choose the font and font size of each kind of text..
        /// </summary>
        internal static string BookViewConfigurationHelpText {
            get {
                return ResourceManager.GetString("BookViewConfigurationHelpText");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BookView Configuration.
        /// </summary>
        internal static string BookViewConfigurationHelpTitle {
            get {
                return ResourceManager.GetString("BookViewConfigurationHelpTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Book View.
        /// </summary>
        internal static string BookViewToolsName {
            get {
                return ResourceManager.GetString("BookViewToolsName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Book View.
        /// </summary>
        internal static string ButtonHeaderNewBookView {
            get {
                return ResourceManager.GetString("ButtonHeaderNewBookView");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shortcut to opening a Book View.
        /// </summary>
        internal static string ButtonHeaderNewBookViewToolTip {
            get {
                return ResourceManager.GetString("ButtonHeaderNewBookViewToolTip");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load configuration for BookView. Default values will be used..
        /// </summary>
        internal static string FailedToReadConfigMessageText {
            get {
                return ResourceManager.GetString("FailedToReadConfigMessageText");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save configuration for BookView..
        /// </summary>
        internal static string FailedToSaveConfigMessageText {
            get {
                return ResourceManager.GetString("FailedToSaveConfigMessageText");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This ViewContainer does not belong to the current ViewDocument..
        /// </summary>
        internal static string IncorrectContainerError {
            get {
                return ResourceManager.GetString("IncorrectContainerError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component - Book View.
        /// </summary>
        internal static string ModuleAuthor {
            get {
                return ResourceManager.GetString("ModuleAuthor");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shows the chapters of the installed books..
        /// </summary>
        internal static string ModuleDescription {
            get {
                return ResourceManager.GetString("ModuleDescription");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Book Viewing.
        /// </summary>
        internal static string ModuleName {
            get {
                return ResourceManager.GetString("ModuleName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New view.
        /// </summary>
        internal static string NewViewToolGroupName {
            get {
                return ResourceManager.GetString("NewViewToolGroupName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opening:.
        /// </summary>
        internal static string OpenMessageText {
            get {
                return ResourceManager.GetString("OpenMessageText");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Book Views.
        /// </summary>
        internal static string TabName {
            get {
                return ResourceManager.GetString("TabName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queried object is not of type TextStylisation.
        /// </summary>
        internal static string UnknownTypeTextError {
            get {
                return ResourceManager.GetString("UnknownTypeTextError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap View16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("View16")));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap View32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("View32")));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fonts and colours of the book text..
        /// </summary>
        internal static string ViewConfigurationHelpInformation {
            get {
                return ResourceManager.GetString("ViewConfigurationHelpInformation");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View configuration.
        /// </summary>
        internal static string ViewConfigurationShortcutButtonName {
            get {
                return ResourceManager.GetString("ViewConfigurationShortcutButtonName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjust view settings.
        /// </summary>
        internal static string ViewConfigurationTitle {
            get {
                return ResourceManager.GetString("ViewConfigurationTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Viewing.
        /// </summary>
        internal static string ViewManagementToolGroup {
            get {
                return ResourceManager.GetString("ViewManagementToolGroup");
            }
        }
    }
}
