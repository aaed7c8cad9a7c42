/*
 * Acts as the plugin entry point for the book search module. It reports the module's name, author,
 * description and icons from resources, and its version from the assembly metadata. It creates one
 * BookSearchCtrl on the first SearchControl access and returns that same instance afterwards. The
 * lifecycle methods Closing, Initialize and Initialized do nothing.
 */
using System;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Module.Common.Controls;
using Bible.Module.Common.Plugin;
using Component.BookSearch.Controls;
using Component.BookSearch.Properties;

namespace Component.BookSearch
{
    public class ModuleProxy : IPluginModule, IPluginInfo, ISearchControl
    {
        private BookSearchCtrl _searchControl;

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            // Reads the version from the assembly that contains this class, so it follows the
            // assembly's own version number.
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Find16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Find32); }
        }

        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        public int LoadSequence
        {
            get { return 700; }
        }

        public BaseSearchControl SearchControl
        {
            get
            {
                // Creates the control on first access only, so every caller shares one panel and
                // its search history.
                if (_searchControl == null)
                    _searchControl = new BookSearchCtrl();

                return _searchControl;
            }
        }

        public void Closing()
        {
        }

        public void Initialize(PluginInitData initData)
        {
        }

        public void Initialized()
        {
        }
    }
}
