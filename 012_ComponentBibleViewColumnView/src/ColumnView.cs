using System;
using System.Collections.ObjectModel; 
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Text.RegularExpressions;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Controls;
using Bible.Controls.RTFtools;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

using Source.BibleData;

using Component.BibleView.Objects;
using Component.BibleView.ColumnView.Properties;
using Component.BibleView.ViewPlugin;


namespace Component.BibleView.ColumnView
{
	/// <summary>
	/// Component to show all the chapters in a row
	/// </summary>
	public partial class ColumnView : BibleViewBase, IPluginInfo
	{
		/// <summary>
		/// Page width used when LineWrap is off.
		/// </summary>
		const int LINENOWRAPWIDTH = 2000;
		const string COLUMN_BUTTON_NAME = "btnColumnView";
		private CommandToolItem _viewPanelShowHide;
		private ViewDisplayArguments _chaptersInTranslations;

		/// <summary>
		/// Constructs ColumnView object
		/// </summary>
		public ColumnView()
		{
			InitializeComponent();
		}

		#region IPluginInfo Members
		/// <summary>
		/// Gets the name of the module.
		/// </summary>
		public string ModuleName { get { return Component.BibleView.ColumnView.Properties.Resources.ComponentViewName; } }

		/// <summary>
		/// Gets the module version.
		/// </summary>
		public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }

		/// <summary>
		/// Image in the Modules List
		/// </summary>
		public System.Windows.Media.Imaging.BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Component.BibleView.ColumnView.Properties.Resources.ColumnView16); } }

		/// <summary>
		/// Big image 
		/// </summary>
		public System.Windows.Media.Imaging.BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Component.BibleView.ColumnView.Properties.Resources.ColumnView32); } }

		/// <summary>
		/// Gets the author.
		/// </summary>
		public string Author { get { return Component.BibleView.ColumnView.Properties.Resources.ModuleAuthor; } }

		/// <summary>
		/// Gets the description.
		/// </summary>
		public string Description { get { return Component.BibleView.ColumnView.Properties.Resources.ModuleDescription; } }

		/// <summary>
		/// Gets the load sequence of the module.
		/// </summary>
		public int LoadSequence { get { return 20; } }

		#endregion
		/// <summary>
		/// Button to be integrated in the toolbar as a toggle
		/// </summary>
		public override CommandToolItem ActivatingButton
		{
			get
			{
				// Created once and reused, so every request returns the same toolbar item.
				if (_viewPanelShowHide == null)
				{
					_viewPanelShowHide = new CommandToolItem();

					_viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
					_viewPanelShowHide.DynamicButtonDescription.Width = 50;
					_viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
					_viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
					_viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
					_viewPanelShowHide.DynamicButtonDescription.Header = Component.BibleView.ColumnView.Properties.Resources.ButtonViewName;
					_viewPanelShowHide.ToolTip = Component.BibleView.ColumnView.Properties.Resources.ButtonViewToolTip;
					_viewPanelShowHide.DynamicButtonDescription.UniqueName = COLUMN_BUTTON_NAME;

					_viewPanelShowHide.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
					_viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
					_viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.BibleView.ColumnView.Properties.Resources.ColumnView16);
					_viewPanelShowHide.DynamicButtonDescription.Image.EndInit();

					_viewPanelShowHide.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
					_viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
					_viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.BibleView.ColumnView.Properties.Resources.ColumnView32);
					_viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();

				}
				return _viewPanelShowHide;
			}
		}

			
		/// <summary>
		/// Intercepts messages about refreshing the view.
		/// </summary>
		public override void OnRefreshView()
		{
			// Before the first ShowBibleText this passes null, which only empties the grid.
			ShowBibleText(_chaptersInTranslations);
		}

		/// <summary>
		/// Show the contents of a row
		/// </summary>
		/// <param name="viewDisplayArgs"></param>
		public override void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
		{
			// All building is deferred to the dispatcher at Background priority, so this method
			// returns before any text exists. Each queued call clears and rebuilds the grid in the
			// order the calls were queued.
			Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new Action(
				delegate
				{
					// A null argument empties the view but leaves _chaptersInTranslations
					// unchanged, so OnRefreshView redraws the last non-null arguments.
					if (viewDisplayArgs == null)
					{
						_layoutGrid.ColumnDefinitions.Clear();
						_layoutGrid.Children.Clear();
						return; // early exit
					}

					TextPartType[] specialTextTypes = new TextPartType[] { TextPartType.MidTextTitle, TextPartType.ExtraInfoText };

					_chaptersInTranslations = viewDisplayArgs;

					Collection<Source.BibleData.Chapter> chapters = viewDisplayArgs.ChaptersInTranslations;
					// Needs at least one chapter, because First() throws InvalidOperationException
					// on an empty collection.
					string languageCode = chapters.First().TranslationCode;

					int numberOfColumns = chapters.Count();

					string interVerseSeparator = (string)SettingsBucket.DataBucket["ChapterVerseSeparator"];

					BibleBook bibleBook = chapters.First().BibleBook;
					bibleBook.Bible = chapters.First().BibleBook.Bible;

					// Spacing between the various rows of text
					int gridSplitterSize = 5;

					#region Make grid columns
					// Update the amount of columns
					_layoutGrid.BeginInit();

					// Re-Define the collumn amount
					if (numberOfColumns != _layoutGrid.ColumnDefinitions.Count)
					{
						_layoutGrid.ColumnDefinitions.Clear();
					}

					// Removes every child, including the box declared in the XAML, so only the
					// generated boxes and splitters remain.
					_layoutGrid.Children.Clear();
					#endregion

					#region Make columns for iteration
					Collection<BibleRichTextBox> richTextBoxes = new Collection<BibleRichTextBox>();
					// Always equal to i.
					int columnIndex = -1;

					for (int i = 0; i < numberOfColumns; i++)
					{
						columnIndex++;

						// Create new columns
						if (numberOfColumns != _layoutGrid.ColumnDefinitions.Count)
						{
							ColumnDefinition colNum = new ColumnDefinition();
							colNum.Width = new GridLength(1, GridUnitType.Star);

							_layoutGrid.ColumnDefinitions.Add(colNum);
						}

						// Each column after the first gets a splitter on its left edge. The
						// gridSplitterSize margin on the text box below keeps the text clear of
						// it.
						if (i >= 1)
						{
							GridSplitter gridSplitter = new GridSplitter();
							gridSplitter.HorizontalAlignment = HorizontalAlignment.Center;

							gridSplitter.ShowsPreview = false;
							gridSplitter.Width = gridSplitterSize;
							gridSplitter.VerticalAlignment = VerticalAlignment.Stretch;
							gridSplitter.HorizontalAlignment = HorizontalAlignment.Left;
							gridSplitter.BorderThickness = new Thickness(0);
							gridSplitter.BorderBrush = Brushes.White;
							gridSplitter.VerticalAlignment = VerticalAlignment.Stretch;

							_layoutGrid.Children.Add(gridSplitter);
							Grid.SetColumn(gridSplitter, i);
						}

						BibleRichTextBox currentRichTextBox = new BibleRichTextBox();
						currentRichTextBox.BeginInit();
						currentRichTextBox.Name = "richTextBox" + i.ToString();
						currentRichTextBox.ContextMenuOpening += new ContextMenuEventHandler(richTextBox_ContextMenuOpening);
						currentRichTextBox.HorizontalAlignment = HorizontalAlignment.Left;
						currentRichTextBox.MouseDoubleClick += new MouseButtonEventHandler(richTextBox_MouseDoubleClick);
						currentRichTextBox.IsReadOnly = true;
						currentRichTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
						currentRichTextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
						currentRichTextBox.BorderThickness = new Thickness(1, 1, 1, 1);
						currentRichTextBox.BorderBrush = Brushes.Blue;
						currentRichTextBox.Document.Blocks.Clear();

						// For all columns but the first, push them
						// right, to allow for the splitter.
						if (i >= 1)
						{
							currentRichTextBox.Margin = new Thickness(gridSplitterSize, 0, 0, 0);
						}
						else
						{
							currentRichTextBox.Margin = new Thickness(0);
						}

						_layoutGrid.Children.Add(currentRichTextBox);

						Grid.SetColumn(currentRichTextBox, i);
						Grid.SetRow(currentRichTextBox, 0);
						Grid.SetRowSpan(currentRichTextBox, 1);
						Grid.SetIsSharedSizeScope(currentRichTextBox, false);
						System.Windows.FrameworkElement.SetFlowDirection(currentRichTextBox, System.Windows.FlowDirection.LeftToRight);
						Grid.SetColumnSpan(currentRichTextBox, 1);
						currentRichTextBox.EndInit();



						richTextBoxes.Add(currentRichTextBox);
						#endregion

						// A chapter without a book still gets an empty column, but with no Tag,
						// header or text.
						if (chapters[columnIndex].BibleBook != null)
						{
							#region Set infobox values

							BibleInfo bibleInfo = chapters[columnIndex].BibleBook.Bible;

							// This BibleInfo supplies the language and Bible details to the
							// context-menu extension commands.
							currentRichTextBox.Tag = bibleInfo;

							// Without line wrap, the page is fixed at 2000 device-independent
							// units wide, and longer lines scroll horizontally.
							if (LineWrap == false)
							{
								currentRichTextBox.Document.PageWidth = LINENOWRAPWIDTH;
							}

							// Header box for chapter and numerus
							Paragraph infoparagraph = new Paragraph(
								PrepareRun(string.Format("{0} {1} - {2}", chapters[columnIndex].BibleBook.FullName, chapters[columnIndex].ChapterNumber, chapters[columnIndex].BibleBook.Bible.Title),
								DisplayConfiguration.HeaderFont, bibleInfo.AlternativeFontName));
							infoparagraph.Padding = new Thickness(2, 0, 2, 5);
							infoparagraph.Margin = new Thickness(0);
							currentRichTextBox.Document.Blocks.Add(infoparagraph);

							#endregion

							#region Write the actual text
							Collection<VerseText> thesechapterText = chapters[columnIndex].Verses ?? new Collection<VerseText>();

							Paragraph currentParagraph;
							Run currentSupNumber;
							bool isSelected;
							Run currentRun;
							bool IsInSameParagraph;

							foreach (VerseText thisVerse in thesechapterText)
							{
								// Writes only the titles and extra information at the start of the
								// verse, above the verse paragraph, and stops at the first part of
								// any other type. Extra information of a verse without its own
								// text is left to the loop below, which shows it inline.
								ShowPreliminaryInformationText(specialTextTypes, thisVerse, currentRichTextBox, bibleInfo);


								currentParagraph = new Paragraph();
								currentParagraph.Margin = new Thickness(2, 8, 2, 8);
								// The first paragraph of a verse is tagged with the verse number,
								// while continuation paragraphs below carry the VerseText instead.
								currentParagraph.Tag = thisVerse.Location.Verse;

								currentSupNumber = PrepareRun(thisVerse.Location.Verse.ToString() + ". ",
									DisplayConfiguration.NumberingFont, null);
								// The verse number run also carries the VerseText and is the first
								// run in its paragraph. ScrollToverse therefore stops on it, and
								// the verse begins at the scroll position.
								currentSupNumber.Tag = thisVerse;
								currentParagraph.Inlines.Add(currentSupNumber);

								#region Determine selection
								isSelected = false;


								if (viewDisplayArgs.VersesToSelect != null)
								{
									foreach (VerseRange selectionRange in viewDisplayArgs.VersesToSelect)
									{
										if (selectionRange != null)
										{
											if (selectionRange.IsVerseWithinRange(thisVerse.Location))
											{
												isSelected = true;
												break;
											}
										}
									}
								}

								#endregion

								// This stays false through the leading titles and extra
								// information, which ShowPreliminaryInformationText has already
								// written, so they are not written twice. Once a body part
								// (normal, quote or Jesus words) is seen it stays true, and any
								// later title or extra information splits the verse into several
								// paragraphs.
								IsInSameParagraph = false;


								// For regular paragraph verse text only.

								foreach (TextPart versePart in thisVerse.TextParts)
								{
									// Check to see if this is a paragraph
									IsInSameParagraph = IsInSameParagraph ||
										(versePart.TextType == TextPartType.Text) ||
										(versePart.TextType == TextPartType.Quote) ||
										(versePart.TextType == TextPartType.JesusWords);

									currentRun = null;

									switch (versePart.TextType)
									{
										case TextPartType.MidTextTitle:
											if (IsInSameParagraph)
											{
												currentRichTextBox.Document.Blocks.Add(currentParagraph);
												currentParagraph = null;
												Paragraph middle = CreateMidTileParagraph(versePart, bibleInfo.AlternativeFontName);
												currentRichTextBox.Document.Blocks.Add(middle);

												// Start a new paragraph
												if (thisVerse.TextParts.Last() != versePart)
												{
													currentParagraph = new Paragraph();
													currentParagraph.Margin = new Thickness(2, 8, 2, 8);
													currentParagraph.Tag = thisVerse;
												}
											}
											break;

										case TextPartType.ExtraInfoText:
											if (string.IsNullOrEmpty(thisVerse.Text))
											{
												// If the verse is just extra information, then show
												// it in line.
												currentRun = PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, bibleInfo.AlternativeFontName);
											}
											else
											{
												if (IsInSameParagraph)
												{
													currentRichTextBox.Document.Blocks.Add(currentParagraph);
													currentParagraph = null;
													Paragraph extraRichTextBox = CreateExtraInfoParagraph(versePart, bibleInfo.AlternativeFontName);
													currentRichTextBox.Document.Blocks.Add(extraRichTextBox);

													if (thisVerse.TextParts.Last() != versePart)
													{
														// Start a new paragraph
														currentParagraph = new Paragraph();
														currentParagraph.Tag = thisVerse;
														string SPACED_NUMBER = "";
														// Continuation paragraphs after an extra-information
														// block start with blanks instead of the number.
														// PadLeft on an empty string gives verse + 1 spaces,
														// so verse 12 gets 13 spaces. This run is tagged
														// with the location, while the scroll and
														// context-menu lookups look for a VerseText tag.
														currentSupNumber = PrepareRun(SPACED_NUMBER.PadLeft(thisVerse.Location.Verse.Value + 1, ' '), DisplayConfiguration.NumberingFont, null);
														currentSupNumber.Tag = thisVerse.Location;
														currentParagraph.Inlines.Add(currentSupNumber);
													}
												}
											}
											break;

										case TextPartType.JesusWords:
											currentRun = PrepareRun(versePart.Text, DisplayConfiguration.JesusWordFont, bibleInfo.AlternativeFontName);
											break;

										case TextPartType.Quote:
											// Only quote and normal text switch to the
											// selected-verse font. Jesus words keep their own font
											// in a selected verse.
											if (isSelected)
											{
												currentRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, bibleInfo.AlternativeFontName);
											}
											else
											{
												currentRun = PrepareRun(versePart.Text, DisplayConfiguration.QuoteFont, bibleInfo.AlternativeFontName);
											}
											break;

										case TextPartType.Text:
										default:
											if (isSelected)
											{
												currentRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, bibleInfo.AlternativeFontName);
											}
											else
											{
												currentRun = PrepareRun(versePart.Text, DisplayConfiguration.TextFont, bibleInfo.AlternativeFontName);
											}
											break;
									}

									if (currentRun != null)
									{
										// Every text run is tagged with its VerseText. The context
										// menu maps the caret or selection to verses through this
										// tag.
										currentRun.Tag = thisVerse;
										currentParagraph.Inlines.Add(currentRun);
									}
								}

								if (currentParagraph != null)
								{
									currentRichTextBox.Document.Blocks.Add(currentParagraph);
								}
							}
							#endregion

							// Put in the strongs numbers
							currentRichTextBox.ApplyStrongsNumbersReferenceLinks();

							// Create a find and replace manager for this document
							ApplyTextSelection
								(currentRichTextBox, viewDisplayArgs.RegExTextSelection, viewDisplayArgs.RegExSelectionCaseSensitive);
						}
					}

					_layoutGrid.EndInit();

					// Force a refresh of the view.  The other functions (see above)
					// only refresh the control and force a re-arranging of the controls
					InvalidateArrange();

					// Scroll to the wanted verse.  This is all a bit delicate, and the layout has to happen
					// long before the scroll occurs.  Otherwise, it doesn't work.  The control has to actually
					// arrange itself, otherwise the offset will not take into account the control's actual length

					foreach (BibleRichTextBox currentRichTextBox in richTextBoxes)
					{
						// Update the multi verse selection
						if (viewDisplayArgs.VersesToSelect != null && viewDisplayArgs.VersesToSelect.Count > 0)
							ScrollToverse(currentRichTextBox, viewDisplayArgs.VersesToSelect[0].VerseFrom);
						else if (viewDisplayArgs.VerseNumber.IsVerse())
							ScrollToverse(currentRichTextBox, viewDisplayArgs.VerseNumber);
					}
				}));
		}

		#region ApplyTextSelection 

		/// <summary>
		/// Orchestrates all highlighting
		/// </summary>
		/// <param name="control">The rich text box to highlight in</param>
		/// <param name="regExString">The regular expression string</param>
		/// <param name="selCaseSensitive">Is it case sensitive, or not?</param>
		void ApplyTextSelection(BibleRichTextBox control, string regExString, bool selCaseSensitive)
		{
			if (string.IsNullOrEmpty(regExString) == false)
			{
				// Brings layout up to date before searching the document. This runs once per box,
				// and only when a pattern is given.
				UpdateLayout();

				RegexOptions options = RegexOptions.Compiled;
				if (selCaseSensitive == false)
				{
					options = options | RegexOptions.IgnoreCase;
				}

				// An invalid pattern makes this constructor throw ArgumentException inside the
				// dispatcher callback. Case sensitivity is the only option the caller controls.
				Regex regex = new Regex(regExString, options);
				RtfFindAndReplaceManager findReplaceManager = new RtfFindAndReplaceManager(control.Document);
				TextRange textRange = findReplaceManager.FindNext(regex);

				while (textRange != null)
				{
					if (DisplayConfiguration.QuoteFont != null)
					{
						System.Windows.Media.Color bgColour = DisplayConfiguration.SelectionColour;
						textRange.ApplyPropertyValue(Run.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.SelectionColour));
					}
					textRange = findReplaceManager.FindNext(regex);
				}
			}
		}
		#endregion

		private void ShowPreliminaryInformationText(TextPartType[] specialTextTypes, VerseText verse, RichTextBox richTextBox, BibleInfo currentBibleInfo)
		{
			for (int i = 0; i < verse.TextParts.Count; i++)
			{
				if (specialTextTypes.Contains(verse.TextParts[i].TextType))
				{
					if (verse.TextParts[i].TextType == TextPartType.ExtraInfoText &&
						!String.IsNullOrEmpty(verse.Text))
					{
						Paragraph extraRichTextBox = CreateExtraInfoParagraph(verse.TextParts[i], currentBibleInfo.AlternativeFontName);
						richTextBox.Document.Blocks.Add(extraRichTextBox);
					}

					if (verse.TextParts[i].TextType == TextPartType.MidTextTitle)
					{
						Paragraph middle = CreateMidTileParagraph(verse.TextParts[i], currentBibleInfo.AlternativeFontName);
						richTextBox.Document.Blocks.Add(middle);
					}
				}
				else
				{
					return;
				}
			}
		}

		#region VerseScrollTo (for use with the bookmarks)

		/// <summary>
		/// Scrolls to the requested verse
		/// </summary>
		/// <param name="verse">The verse to display</param>
		private void ScrollToverse(RichTextBox rtfView, VerseNumber verse)
		{
			// Deferred again at Background priority so the scroll runs after the boxes have been
			// arranged. Before arrangement, character positions do not reflect the document's
			// length.
			rtfView.Dispatcher.BeginInvoke
				(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
				{
					rtfView.ScrollToVerticalOffset(0);

					int i = 0;
					foreach (Block b in rtfView.Document.Blocks)
					{
						i++;
						var paragraph = b as Paragraph;

						if (paragraph != null)
						{
							foreach (Inline inline in (paragraph).Inlines)
							{
								var run = inline as Run;
								if (run != null && run.Tag != null && run.Tag is VerseText)
								{
									var vs = run.Tag as VerseText;
									// The first matching run is the verse number, since it is
									// added before the text runs.
									if (verse == vs.Location)
									{
										// Do the scroll - consider adding some offset - but as long
										// as it is text, we need not worry too much.
										var rect = run.ElementStart.GetCharacterRect(LogicalDirection.Backward);
										// rect.Top is measured from the visible top of the box, so
										// adding VerticalOffset gives the position in the
										// document. Subtracting half the height then centres the
										// verse. For example, top 40, offset 300 and height 600
										// give 340 - 300 = 40.
										double beginTextAtVerticalPoint = rect.Top + rtfView.VerticalOffset;

										// Center to middle
										rtfView.ScrollToVerticalOffset(beginTextAtVerticalPoint - (rtfView.ActualHeight / 2));

										return null; // Early exit
									}
								}
							}
						}
					}
					return null;
				}), null);
		}

		#endregion

		#region CreateMidTileParagraph() and CreateExtraInfoParagraph()

		/// <summary>
		/// Creates a paragraph containing the middle section.
		/// </summary>
		/// <param name="versePart">The verse</param>
		/// <returns>A paragraph</returns>
		private Paragraph CreateMidTileParagraph(TextPart versePart, string alternativeFontName)
		{
			int topBottomPadding = 7;
			if (DisplayConfiguration.MidTextTitleFont.FontSize != null)
			{
				// Half the title font size, truncated by the integer cast, so 16 gives 8 and 15
				// gives 7. Seven is used when no size is set.
				topBottomPadding = (int)DisplayConfiguration.MidTextTitleFont.FontSize.Value / 2;
			}

			return new Paragraph()
			{
				Padding = new Thickness(20, topBottomPadding, 2, 0),
				Margin = new Thickness(0),
				Inlines = {
								PrepareRun(versePart.Text, DisplayConfiguration.MidTextTitleFont, alternativeFontName)
							}
			};
		}

		/// <summary>
		/// Creates a paragraph containing the extra information.
		/// </summary>
		/// <param name="versePart">The verse</param>
		/// <returns>A paragraph</returns>
		private Paragraph CreateExtraInfoParagraph(TextPart versePart, string alternativeFontName)
		{
			int topBottomPadding = 7;
			if (DisplayConfiguration.ExtraInfoFont.FontSize != null)
			{
				// Same rule as for titles: half the extra-information font size, or 7 when no size
				// is set.
				topBottomPadding = (int)DisplayConfiguration.ExtraInfoFont.FontSize.Value / 2;
			}

			return new Paragraph()
			{
				Padding = new Thickness(13, topBottomPadding, 0, 0),
				Margin = new Thickness(0),
				Inlines = {
								PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, alternativeFontName)
							}
			};
		}


		#endregion


		#region PrepareRun()

		/// <summary>
		/// A method to prepare runs (verse text, chapters, etc) and to apply the correct styles
		/// and colour combinations to those runs.
		/// </summary>
		/// <remarks>This is necessary in this View, as RichTextBoxes are used.</remarks>
		/// <param name="text">The text of the run</param>
		/// <param name="fontDef">The font definition to apply</param>
		/// <param name="alternativeFontName">The font requested by the bible, if any</param>
		/// <returns>A Run (Control) that is ready to be added to the RichTextBox</returns>
		private Run PrepareRun(string text, ExFont fontDef, string alternativeFontName)
		{
			Run currentRun = new Run(text);

			if (string.IsNullOrEmpty(alternativeFontName) == false)
			{
				// The Bible's own font takes precedence over fontDef.FontName. The latter is used
				// only when there is no alternative name or building that FontFamily throws.
				try
				{
					currentRun.FontFamily = new FontFamily(alternativeFontName);
				}
				catch
				{
					if (fontDef != null &&
							string.IsNullOrEmpty(fontDef.FontName) == false)
					{
						currentRun.FontFamily = new FontFamily(fontDef.FontName);
					}
				}
			}
			else if (fontDef != null &&
				string.IsNullOrEmpty(fontDef.FontName) == false)
			{
				currentRun.FontFamily = new FontFamily(fontDef.FontName);
			}


			// Each property is set only when the definition has it, so unset ones inherit from the
			// document.
			if (fontDef != null && 
				fontDef.BacgroundColour != null)
			{
				currentRun.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
			}


			if (fontDef != null &&
				fontDef.FontColour != null)
			{
				currentRun.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
			}


			if (fontDef != null && fontDef.FontSize != null)
			{
				currentRun.FontSize = fontDef.FontSize.Value;
			}


			if (fontDef != null &&
				fontDef.FontWeightValue != null)
			{
				currentRun.FontWeight = fontDef.FontWeightValue.Value;
			}


			if (fontDef != null && fontDef.FontStyle != null)
			{
				currentRun.FontStyle = fontDef.FontStyle.Value;
			}

			return currentRun;
		}

		#endregion


		/// <summary>
		/// Opens the selected text as a document when a line is double-clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void richTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			BibleRichTextBox richTextBox = sender as BibleRichTextBox;

			// Only selections shorter than 100 characters are opened, and an empty selection also
			// passes this test.
			if (richTextBox.Selection.Text.Length < 100)
			{
				MessengerOpenDocument.Open(this,
						new OpenDocumentEventArgs(richTextBox.Selection.Text,
																			this.ModuleName,
																			DocumentType.Phrase,
																			richTextBox.Selection.Text,
																			ModuleImage, null, false, null));
			}
		}

		/// <summary>
		/// Manages the rich text box context
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void richTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			BibleRichTextBox richTextBox = sender as BibleRichTextBox;
			if (richTextBox == null) return;

			// Remove all the non-normal/copy/'What to do' parts of the menu
			while (richTextBox.ContextMenu.Items.Count > 3)
			{
				richTextBox.ContextMenu.Items.RemoveAt(richTextBox.ContextMenu.Items.Count - 1);
			}

			string locationString = null;

			string languageCode = "";
			// Support for the Greek / Hebrew classes
			BibleInfo bibleInfo = richTextBox.Tag as BibleInfo;
			if (bibleInfo != null)
				languageCode = bibleInfo.Language;

			string selectionText = "";
			VerseRange docRange = null;
			DocumentType docType = DocumentType.Bible;

			// SEARCH FOR THE CURRENT TEXT
			TextSelection selection = richTextBox.Selection;
			if (richTextBox.CaretPosition.Parent != null)
			{
				Run currentRun = richTextBox.CaretPosition.Parent as Run;
				Run endRun = null;
				// With a selection, the range runs from the run at its start to the run at its
				// end. Without one, the run at the caret gives a single verse.
				if (string.IsNullOrEmpty(selection.Text) == false)
				{
					currentRun = richTextBox.Selection.Start.Parent as Run;
					endRun = richTextBox.Selection.End.Parent as Run;
				}

				// Verse text
				if (currentRun != null)
				{
					VerseText tag = currentRun.Tag as VerseText;
					if (tag != null && tag.Location != null)
					{
						docRange = new VerseRange(tag.Location);
						docType = DocumentType.Bible;
						selectionText = selection.Text;
					}
				}

				if (endRun != null && docRange != null)
				{
					VerseText tag = endRun.Tag as VerseText;
					if (tag != null && tag.Location != null)
					{
						docRange.VerseTo = tag.Location;
					}
				}
			}

			// SELECTED MORE THAN JUST A LINE
			if (docRange == null)
			{
				if (string.IsNullOrEmpty(selection.Text) == false)
				{
					docType = DocumentType.Text;
					selectionText = selection.Text;
				}
			}
			else
			{
				// Support for 'two way' locations.
				locationString = docRange.ToString(true);
			}

			// Add to the if... to add new commands...
			if (docRange != null)
			{
				// Used when the range prints as empty: the first column's book name plus the
				// chapter from the stored arguments.
				if (string.IsNullOrEmpty(locationString)) locationString = _chaptersInTranslations.ChaptersInTranslations[0].BibleBook.FullName + " " + _chaptersInTranslations.VerseNumber.Chapter;

				var extendCommandEventArgs = new ExtendCommandEventArgs(docRange, locationString, selectionText, docType, languageCode, bibleInfo, CommandToExtendType.Menu);

				// The Interlinear module...
				MessengerExtendCommand.SendExtendCommand("InterlinearView", extendCommandEventArgs);


				if (extendCommandEventArgs.ExtensionCommands != null)
				{
					foreach (Collection<object> listOfExtendCommands in extendCommandEventArgs.ExtensionCommands)
					{
						// Each command group gets a separator in front of it.
						Separator sep = new Separator();
						richTextBox.ContextMenu.Items.Add(sep);

						foreach (object extendCommand in listOfExtendCommands)
						{
							richTextBox.ContextMenu.Items.Add(extendCommand);
						}
					}
				}
			}
			// End of the additional module context stuff
		}
	}
}
