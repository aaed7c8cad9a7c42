/*
 * Base control for pluggable Bible views. It holds the display configuration and the line-wrap
 * flag and calls OnRefreshView when either one changes, except between BeginInit and EndInit.
 * ShowBibleText and OnRefreshView are empty here, left for derived views to override.
 */
using System.Windows.Controls;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin.Commands;
using Component.BibleView.Configuration;
using Component.BibleView.Objects;
using Component.BibleView.ViewPlugin;
using Component.BibleView.Properties;
using Source.BibleData;

namespace Component.BibleView.ViewPlugin
{
	public class BibleViewBase : UserControl
	{
        private DisplayConfiguration _displayConfiguration;
        private bool _lineWrap = false;
        /// <summary>
        /// True between BeginInit and EndInit; it suppresses OnRefreshView so that several
        /// properties can be set with no redraw.
        /// </summary>
        private bool _isBeingInitialised;

		public virtual Bible.Module.Common.Plugin.Commands.CommandToolItem ActivatingButton { get; private set; }

		/// <summary>
		/// Stylisation of text and font, e.g. size, style, colour, family, char-wrap, vertical alignment.
		/// </summary>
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
            // The flag is not counted, so in nested BeginInit and EndInit pairs the first EndInit
            // clears it. EndInit also does not refresh, so a caller must redraw the view itself,
            // as RefreshViews does through ShowBibleText.
            this._isBeingInitialised = true;
        }

        public override void EndInit()
        {
            base.EndInit();
            this._isBeingInitialised = false;
        }

		public virtual void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
        {
        }

		/// <summary>
		/// Refreshes the view when its display configuration or line wrapping is changed outside initialisation.
		/// </summary>
		public virtual void OnRefreshView()
        {
        }
	}
}
