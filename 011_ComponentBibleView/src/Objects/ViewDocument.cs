/*
 * Keeps the view containers of one open document, tracks which container is current, and remembers
 * the location last opened. ShowBibleText builds ViewDisplayArguments from the selected
 * translations and the verse in the open-document arguments, then asks every view to draw them and
 * sets each parent's Title. CreateViewContainer and SwitchViewForCurrentContainer hand a view the
 * stored line wrap and display configuration. Setting DisplayConfiguration triggers RefreshViews,
 * which replays ShowBibleText with the stored open-document arguments and the translations
 * selected at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bible.Common.Actions;
using Component.BibleView.Configuration;
using Component.BibleView.Controls;
using Component.BibleView.Properties;
using Component.BibleView.ViewPlugin;
using Source.BibleData;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Component.BibleView.Objects
{
	public class ViewDocument
	{
        /// <summary>
        /// Built by ShowBibleText and reset to null when no translation is selected; if the verse's
        /// book is missing from the leading translation, the previous arguments stay in place.
        /// </summary>
        private ViewDisplayArguments _locationDisplayArguments;
        private BibleBook _leadingBibleBookInfo;	
		private VerseNumber _verseCode;
        private Collection<BibleInfo> _selectedBibles;
        /// <summary>
        /// Remembered so that RefreshViews can replay the last open request.
        /// </summary>
        private OpenDocumentEventArgs _openDocArgs;
		private ViewContainer _currentContainer;
        private DisplayConfiguration _displayConfiguration;
        /// <summary>
        /// The document defaults to true while BibleViewBase starts false; each new view receives
        /// this value in CreateViewContainer.
        /// </summary>
        private bool _lineWrap = true;

		public ViewDisplayArguments LocationDisplayArguments
        {
            get { return _locationDisplayArguments; }
        }

		public VerseNumber CurrentVerseLocation
        {
            get { return _verseCode; }
        }

		public DisplayConfiguration DisplayConfiguration
        {
            get { return _displayConfiguration; }
            // Assigning stores the configuration and at once pushes it to every view and redraws
            // them through RefreshViews.
            set
            {
                _displayConfiguration = value;
                RefreshViews();
            }
        }

        internal bool LineWrap
        {
            get { return this._lineWrap; }
            set
            {
                // Each current view gets the new value outside BeginInit and EndInit, so it
                // refreshes itself immediately.
                foreach (ViewContainer container in this.ViewContainers)
                {
                    container.CurrentView.LineWrap = value;
                }
                this._lineWrap = value;
            }
        }

		/// <summary>
		/// Containers are added by CreateViewContainer and removed by RemoveViewContainer; the
		/// order counts, because removing the current container falls back to the last one in the
		/// list.
		/// </summary>
		public Collection<ViewContainer> ViewContainers { get; private set; }

        internal ViewDocument()
        {
			this.ViewContainers = new Collection<ViewContainer>();
		}
		
		
        internal ViewContainer CreateViewContainer(Type useView)
        {
			// The new container becomes the current one at once, before it is added to
			// ViewContainers.
			this._currentContainer = new ViewContainer(this);
			this._currentContainer.CurrentViewType = useView;
            // Setting the properties between BeginInit and EndInit stops the view from calling
            // OnRefreshView for each one; EndInit runs even if a setter throws.
            try
            {
                this._currentContainer.CurrentView.BeginInit();
                this._currentContainer.CurrentView.LineWrap = this._lineWrap;
                this._currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
            }
            finally
            {
                this._currentContainer.CurrentView.EndInit();
            }
            this.ViewContainers.Add(this._currentContainer);
            return _currentContainer;
        }

		/// <summary>
		/// When the current container is removed, the last remaining one becomes current; with
		/// none left it is reset to null.
		/// </summary>
		internal void RemoveViewContainer(ViewContainer contaier)
        {
			ViewContainers.Remove(contaier);
			if (ViewContainers.Count == 0)
            {
				_currentContainer = null;
			}
			else if (_currentContainer == contaier)
			{
				_currentContainer = ViewContainers[ViewContainers.Count - 1];
			}
		}

		internal void SetActiveViewContainer(ViewContainer contaier)
        {
			// Only containers already in ViewContainers may become current; any other raises
			// ArgumentException with the resource message.
			if (ViewContainers.Contains(contaier))
            {
                this._currentContainer = contaier;
			}
			else
            {
				throw new ArgumentException(Resources.IncorrectContainerError);
			}
		}

		/// <summary>
		/// Returns null before any container is created or after all of them are removed.
		/// </summary>
		internal ViewContainer GetCurrent()
        {
			return _currentContainer;
		}
		
        internal void ShowBibleText(Collection<BibleInfo> selectedBibles, OpenDocumentEventArgs openDocArgs)
        {
            // Nothing happens unless the open-document arguments carry a VerseNumber; any other
            // document type leaves the state untouched.
            if (openDocArgs != null)
            {
                VerseNumber verseCode = openDocArgs.Document as VerseNumber;
                // The title is built by ToString(true) on the verse and applied to each
                // container's parent further down.
                string title = verseCode != null ? verseCode.ToString(true) : null;
                if (verseCode != null)
                {
                    // The request is remembered even when no translation is selected, so a later
                    // RefreshViews can replay it.
                    _selectedBibles = selectedBibles;
                    _openDocArgs = openDocArgs;
                    if (selectedBibles != null && selectedBibles.Count() > 0 && verseCode != null)
                    {
                        this._verseCode = verseCode;
                        // The first selected translation leads; for example, with translations A
                        // and B selected and a verse in a book that A lacks, no new arguments are
                        // built.
                        this._leadingBibleBookInfo = selectedBibles[0].BibleBooks.FirstOrDefault((BibleBook b) => b.Code.Book == verseCode.Book);

                        if (this._leadingBibleBookInfo != null)
                        {
                            // Links the found book back to the translation it came from.
                            this._leadingBibleBookInfo.Bible = selectedBibles[0];
                            this._locationDisplayArguments = new ViewDisplayArguments();
                            this._locationDisplayArguments.VerseNumber = verseCode;
                            this._locationDisplayArguments.RegExTextSelection = openDocArgs.RegExTextSelection;
                            // Chapters are added in selection order, so index 0 of
                            // ChaptersInTranslations belongs to the leading translation.
                            foreach (BibleInfo bibleInfo in selectedBibles) // a chapter from each translation
                            {
                                Chapter chapter = bibleInfo.GetChapter(verseCode);
                                this._locationDisplayArguments.ChaptersInTranslations.Add(chapter);
                            }

                        }

                    }
                    else
                    {
                        this._leadingBibleBookInfo = null;
                        this._locationDisplayArguments = null;
                    }

                    // Only OpenBibleDocumentEventArgs can carry verses to select; with plain
                    // OpenDocumentEventArgs, newly built arguments keep the empty collection from
                    // the constructor.
                    var openBibleDocArgs = openDocArgs as OpenBibleDocumentEventArgs;
                    // Update View
                    if (this._locationDisplayArguments !=null)
                    {
                        if (openBibleDocArgs != null && openBibleDocArgs.VersesToSelect != null)
                        {
                            this._locationDisplayArguments.VersesToSelect = openBibleDocArgs.VersesToSelect;
                        }
                        foreach (var viewContainer in this.ViewContainers)
                        {
                            viewContainer.CurrentView.ShowBibleText(this._locationDisplayArguments);
                            // The Title is set through reflection, so any parent type that has a
                            // Title property receives the verse title and other parents are
                            // skipped.
                            Type parentType = viewContainer.Parent.GetType();
                            var titleProperty = parentType.GetProperty("Title");
                            if (titleProperty != null)
                            {
                                titleProperty.SetValue(viewContainer.Parent, title, null);
                            }
                        }
                    }
                }
            }
        }

        internal void SwitchViewForCurrentContainer(Type newViewType)
        {
            // With no current container the call does nothing; otherwise the new view gets the
            // line wrap and configuration, each setter refreshing it since no BeginInit is active,
            // and then redraws the stored location, which may be null.
            if (this._currentContainer != null)
            {
                this._currentContainer.CurrentViewType = newViewType;
                this._currentContainer.CurrentView.LineWrap = this._lineWrap;
                this._currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                this._currentContainer.CurrentView.ShowBibleText(this._locationDisplayArguments);
            }
        }

        /// <summary>
        /// Each view receives the configuration inside BeginInit and EndInit, so the setter does
        /// not trigger its own refresh. ShowBibleText then redraws the text in the translations
        /// selected now: a new selection replaces the collection under "SelectedBibles".
        /// </summary>
        internal void RefreshViews()
        {
            foreach (ViewContainer viewContainer in this.ViewContainers)
            {
                viewContainer.CurrentView.BeginInit();
                viewContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                viewContainer.CurrentView.EndInit();
                // The selection is read again from BibleInfo.GetSelectedBibles on every call
                // rather than taken from the stored _selectedBibles.
                ShowBibleText(BibleInfo.GetSelectedBibles(), this._openDocArgs);
            }
        }
    }
}
