using System.Windows.Controls;
using Bible.Module.Common.Plugin.Commands;
using Component.ImageViewer.Configuration;
using Component.ImageViewer.Objects;

namespace Component.ImageViewer.ViewPlugin
{
	/// <summary>
	/// Base class for the image views hosted in a ViewContainer. Setting DisplayConfiguration or
	/// LineWrap refreshes the view, except between BeginInit and EndInit.
	/// </summary>
	public class ImageViewerBase : UserControl
	{
        private DisplayConfiguration _displayConfiguration;
        private bool _lineWrap = false;
        private bool _isBeingInitialised;

		/// <summary>
		/// The toolbar button that switches the current panel to this view.
		/// </summary>
		public virtual CommandToolItem ActivatingButton { get; private set; }

		public virtual DisplayConfiguration DisplayConfiguration
		{
            get { return this._displayConfiguration; }
            set
            {
                this._displayConfiguration = value;
                if (!this._isBeingInitialised)
                {
                    OnRefreshView();
                }
            }
		}

        public virtual bool LineWrap
        {
            get { return this._lineWrap; }
            set
            {
                this._lineWrap = value;
                if (!this._isBeingInitialised)
                {
                    OnRefreshView();
                }
            }
        }

        public override void BeginInit()
        {
            base.BeginInit();
            this._isBeingInitialised = true;
        }

        public override void EndInit()
        {
            base.EndInit();
            this._isBeingInitialised = false;
        }

		/// <summary>
		/// Empty here, and derived views show the image. ViewDocument passes null when no image has
		/// been opened yet.
		/// </summary>
		public virtual void ShowImage(ViewDisplayArguments viewDisplayArgs)
        {
        }

		public virtual void OnRefreshView()
        {
        }
	}
}
