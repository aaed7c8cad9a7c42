using System.Windows.Controls;
using Bible.Module.Common.Plugin.Commands;
using Component.BookView.Configuration;
using Component.BookView.Objects;

namespace Component.BookView.ViewPlugin
{
	/// <summary>
	/// Base class for the book views hosted in a ViewContainer. Setting DisplayConfiguration or
	/// LineWrap refreshes the view; between BeginInit and EndInit the values are only stored and
	/// EndInit refreshes once.
	/// </summary>
	public class BookViewBase : UserControl
	{
        private DisplayConfiguration _displayConfiguration;
        private bool _lineWrap = false;
        private bool _isBeingInitialised;

		/// <summary>
		/// The toolbar button that switches the current container to this view.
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

        /// <summary>
        /// ViewDocument.RefreshViews sets the configuration between BeginInit and EndInit and
        /// shows nothing after, so the view is refreshed here.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            this._isBeingInitialised = false;
            OnRefreshView();
        }

		/// <summary>
		/// Empty here, and derived views show the chapter. ViewDocument passes null when no book
		/// location has been opened yet.
		/// </summary>
		public virtual void ShowBookText(ViewDisplayArguments viewDisplayArgs)
        {
        }

		public virtual void OnRefreshView()
        {
        }
	}
}
