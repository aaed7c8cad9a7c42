using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Module.Common.Plugin;
using Component.BibleSearch.Controls;

namespace Component.BibleSearch
{
    /// <summary>
    /// Plug-in entry point the host uses to read module details and get the search panel.
    /// </summary>
    public class ModuleProxy : IPluginModule, ISearchControl
    {
        private Controls.BibleSearchCtrl _searchControl;

        #region IPluginInfo Members

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>The name of the documents.</value>
        public string ModuleName
        {
            get
            {
                return Properties.Resources.ModuleName;
            }
        }

        /// <summary>
        /// Gets the module version.
        /// </summary>
        /// <value>The module version.</value>
        public string ModuleVersion
        {
            get
            {
                // Reports the version of this plug-in assembly rather than the host's.
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets the documents icon.
        /// </summary>
        /// <value>The icon.</value>
        public BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(
                    Properties.Resources.Find16);
            }
        }

        /// <summary>
        /// Gets the module big image.
        /// </summary>
        /// <value>The module big image.</value>
        public BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(
                    Properties.Resources.Find32);
            }
        }

        /// <summary>
        /// Gets the name of the author.
        /// </summary>
        /// <value>The name of the author.</value>
        public string Author
        {
            get
            {
                return Properties.Resources.ModuleAuthor;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return Properties.Resources.ModuleDescription;
            }
        }

        #endregion

        #region ISearchControl Members

        /// <summary>
        /// Gets the load sequence.
        /// </summary>
        /// <value>The load sequence.</value>
        public int LoadSequence
        {
            // Fixed ordering value the host uses when loading plug-ins.
            get
            {
                return 600;
            }
        }

        /// <summary>
        /// Gets the search control.
        /// </summary>
        /// <value>The search control.</value>
        public Bible.Module.Common.Controls.BaseSearchControl SearchControl
        {
            // Built lazily and cached, so the host always gets the same panel instance and its
            // history and settings subscription are created once.
            get
            {
                if (this._searchControl == null)
                {
                    this._searchControl = new BibleSearchCtrl();
                }

                return this._searchControl;
            }
        }

        #endregion

        /// <summary>
        /// Closings this instance.
        /// </summary>
        public void Closing()
        { }

        /// <summary>
        /// Initializes the specified init data.
        /// </summary>
        /// <param name="initData">The init data.</param>
        public void Initialize(PluginInitData initData)
        { }

        /// <summary>
        /// Handle [After Initialize] event.
        /// </summary>
        public void Initialized()
        { }
    }
}
