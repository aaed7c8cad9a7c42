/*
 * Renders one chapter from several translations side by side in a rich text box, as a header
 * paragraph followed by a three-column table (verse number, translation code, verse text).
 * ShowBibleText queues the whole rebuild on the dispatcher and keeps the arguments so
 * OnRefreshView, the context menu and the save and print callbacks can reuse them. Each verse gets
 * one shared row for headings and extra information, then one row per translation. Verse runs
 * carry their VerseText in Tag, which is how ScrollToverse and the context menu map document
 * positions back to verses. The class also supplies plugin metadata, a toggle button, and Save,
 * SaveAs and Print commands that hand the rich text box to the host.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Resources;

using Bible.Common;
using Bible.Common.Data;
using Bible.Controls;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.CommonCommands;
using Component.BibleView.InterlinearView.Properties;
using Component.BibleView.ViewPlugin;
using Bible.Common.Actions;
using System.Windows.Input;
using Source.BibleData;
using System.Text.RegularExpressions;

namespace Component.BibleView.InterlinearView
{
	/// <summary>
	/// Interaction logic for RowView.xaml
	/// </summary>
	public partial class RowView: BibleViewBase, IPluginInfo, ISupportedCommonCommands
	{
		/// <summary>
		/// Page width used when line wrapping is off, wide enough that verse lines do not wrap.
		/// </summary>
		private const int LINENOWRAPWIDTH = 2000;

		private const string INTERLINEAR_BUTTON_NAME = "btnInterlinearView";

		/// <summary>
		/// Created once by ActivatingButton and returned on every later call.
		/// </summary>
		private CommandToolItem _viewPanelShowHide;
		/// <summary>
		/// Arguments of the last non-null ShowBibleText call; stays null until then, and is read by
		/// the refresh, header, context menu and save/print code.
		/// </summary>
		private Objects.ViewDisplayArguments _chaptersInTranslations;
		/// <summary>
		/// Built lazily by CommonCommands so every caller gets the same command instances.
		/// </summary>
		private Collection<SupportedCommand> _commonCommands;
		#region IPluginInfo Members

		public string ModuleName
		{
			get { return Properties.Resources.ComponentViewName; }
		}

		public string ModuleVersion
		{
			// Reports the version of the assembly that contains this view.
			get { return this.GetType().Assembly.GetName().Version.ToString(); }
		}

		public string Author
		{
			get { return Properties.Resources.ModuleAuthor; }
		}

		public string Description
		{
			get { return Properties.Resources.ModuleDescription; }
		}

		public System.Windows.Media.Imaging.BitmapImage ModuleImage
		{
			get { return CommonFunctions.GetImage(Properties.Resources.RowView16); }
		}

		public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
		{
			get { return CommonFunctions.GetImage(Properties.Resources.RowView32); }
		}

		/// <summary>
		/// Load sequence of bible view. This must be unique! Change this if load order is wrong. Lowest value is loaded first.
		/// </summary>
		public int LoadSequence
		{
			// Fixed load position among bible views; lower values load first.
			get { return 10; }
		}
		/// 
		/// get the button that will be added to the gui for this view
		/// 
		public override CommandToolItem ActivatingButton
		{
			get
			{
				// Lazy creation: the button and both images are built only on first access.
				if (this._viewPanelShowHide == null)
				{
					this._viewPanelShowHide = new CommandToolItem();
					this._viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
					this._viewPanelShowHide.DynamicButtonDescription.Width = 50;
					this._viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
					this._viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.ImageAndText;
					// Toggleable, so the button can show whether the view is active.
					this._viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
					this._viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ButtonViewName;
					this._viewPanelShowHide.ToolTip = Properties.Resources.ButtonViewToolTip;
					this._viewPanelShowHide.DynamicButtonDescription.UniqueName = RowView.INTERLINEAR_BUTTON_NAME;
					this._viewPanelShowHide.DynamicButtonDescription.Image = new Image();
					// Each image source is set between BeginInit and EndInit so the image
					// initialises once with its source.
					this._viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
					this._viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.RowView16);
					this._viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
					this._viewPanelShowHide.DynamicButtonDescription.LargeImage = new Image();
					this._viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
					this._viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.RowView32);
					this._viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
				}
				return this._viewPanelShowHide;
			}
		}

		#endregion


		public RowView()
		{
			InitializeComponent();
		}

		 //ViewBase Members

		public override void OnRefreshView()
		{
			// Rebuilds from the stored arguments; before any chapter has been shown this passes
			// null, which just clears the document.
			ShowBibleText(this._chaptersInTranslations);
		}

		/// <summary>
		/// Scrolls the view so that the given verse is shown in the middle
		/// </summary>
		/// <param name="verse">The verse to scroll to.</param>
		private void ScrollToverse(VerseNumber verse)
		{
			// Start from the top so an unmatched verse leaves the view at the top and the offset
			// used below has a known base.
			this._rtfRowView.ScrollToVerticalOffset(0);

			foreach (Block block in this._rtfRowView.Document.Blocks)
			{
				Table table = block as Table;
				if (table != null && table.Columns.Count > 0)
				{
					// Only the first cell of each row is searched; in this layout it holds the
					// verse-number run, which carries the VerseText tag for the first translation.
					foreach (TableRow row in table.RowGroups[0].Rows)
					{
						foreach (Block cellBlock in row.Cells[0].Blocks)
						{
							Paragraph paragraph = cellBlock as Paragraph;
							if (paragraph != null)
							{
								foreach (Inline inline in paragraph.Inlines)
								{
									Run run = inline as Run;
									if (run != null && run.Tag != null && run.Tag is VerseText)
									{
										VerseText verseText = run.Tag as VerseText;
										// The first run whose verse location matches wins; later
										// translations of the same verse are never reached.
										if (verse == verseText.Location)
										{
											Rect characterRect = run.ElementStart.GetCharacterRect(LogicalDirection.Forward);
											// The character rectangle is relative to the viewport,
											// so the current offset is added to get a document
											// position.
											double offset = characterRect.Top + this._rtfRowView.VerticalOffset;
											// Centres the verse: with the run at 900 and a
											// 400-high view, the new offset is 900 - 200 = 700.
											this._rtfRowView.ScrollToVerticalOffset(offset - this._rtfRowView.ActualHeight / 2);
											return;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public override void ShowBibleText(Objects.ViewDisplayArguments viewDisplayArgs)
		{
			// The rebuild is queued at Background priority on the UI dispatcher, so it runs after
			// pending higher-priority work, and callers return before the document changes.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
				new Action( () =>
			{

				// Null arguments clear the document and keep the previously stored arguments.
				if (viewDisplayArgs == null)
				{
					this._rtfRowView.Document.Blocks.Clear();
					return;
				}

				// Stored only here, inside the queued action, so until it runs the stored
				// arguments are still the previous ones.
				this._chaptersInTranslations = viewDisplayArgs;

				//force bible to point to the real parent list 
				Collection<Chapter> bibleChaptersWithVerses = viewDisplayArgs.ChaptersInTranslations;
				VerseNumber verseNumber = viewDisplayArgs.VerseNumber;

				// Separator between chapter and verse in the number column, read from shared
				// settings.
				string chapterVerseSeparater = (string)SettingsBucket.DataBucket["ChapterVerseSeparator"];

				// The first chapter's book supplies the header name and the fallback font, so the
				// collection needs at least one chapter.
				BibleBook currentBook = bibleChaptersWithVerses[0].BibleBook;

				currentBook.Bible = bibleChaptersWithVerses[0].BibleBook.Bible;

				// Without wrap the page is fixed at 2000; NaN lets the document width follow the
				// control.
				if (!this.LineWrap)
				{
					this._rtfRowView.Document.PageWidth = LINENOWRAPWIDTH;
				}
				else
				{
					this._rtfRowView.Document.PageWidth = Double.NaN;
				}


				this._rtfRowView.Document.Blocks.Clear();
				Paragraph bookHeader = new Paragraph();
				bookHeader.Margin = new Thickness(2, 2, 2, 10);

				string bookChapter = currentBook.FullName;
				string separator = " ";
				// Header text is the book's full name, a space and the chapter number.
				Run runChapter = PrepareRun(bookChapter + separator + _chaptersInTranslations.VerseNumber.Chapter, DisplayConfiguration.HeaderFont,
					currentBook.Bible.AlternativeFontName);
				bookHeader.Inlines.Add(runChapter);
				this._rtfRowView.Document.Blocks.Add(bookHeader);

				Table contentTable = new Table();
				this._rtfRowView.Document.Blocks.Add(contentTable);

				GridLengthConverter converter = new GridLengthConverter();

				contentTable.RowGroups.Add(new TableRowGroup());

				// Multiplier for the number column width; wider for three-digit chapters, widest
				// for chapter 119.
				float partWidth = 3.1f;

				//if number is too large, we need more space
				if (viewDisplayArgs.VerseNumber.Chapter > 100)
				{
					if (viewDisplayArgs.VerseNumber.Chapter == 119)
					{
						partWidth = 4.7f;
					}
					else
					{
						partWidth = 4;
					}
				}

				// Width is numbering font size (12 if unset) times the multiplier: 12 × 3.1 = 37.2
				// px normally, 48 px above chapter 100, 56.4 px for chapter 119.
				contentTable.Columns.Add(new TableColumn() { Name = "colNumbers", Width = new GridLength( (DisplayConfiguration.NumberingFont.FontSize ?? 12 ) * partWidth, GridUnitType.Pixel) });
				
				// Translation code column: font size (12 if unset) × 3.4, so 40.8 px at 12.
				contentTable.Columns.Add(new TableColumn() { Name = "colTranslationName", Width = new GridLength((DisplayConfiguration.TranslationFont.FontSize ?? 12) * 3.4, GridUnitType.Pixel) });

				// No width set, so the verse column takes the remaining space.
				contentTable.Columns.Add(new TableColumn() { Name = "colVerses" });


				// Iterate on the bible to check what is the highest verse number - we will need it for all bibles
				int maxVerseNumber = 0;
				// Translations can have different verse counts; the longest sets the row count,
				// and shorter ones get rows without text cells past their end.
				foreach (Chapter chapter in bibleChaptersWithVerses)
				{
					if (chapter.Verses != null && maxVerseNumber < chapter.Verses.Count)
					{
						maxVerseNumber = chapter.Verses.Count;
					}
				}

				Thickness noPadding = new Thickness(0, 0, 0, 0);

				// Create the number of rows for all bibles - need to have all bibles having the same number of rows (no other way to align lower parts after each others)
				for (int iVerse = 0; iVerse < maxVerseNumber; iVerse++)
				{
					// Shared row with two empty cells and a padding-free text cell whose paragraph
					// 'para' receives headings and extra information that come before any normal
					// text in the first translation.
					TableRow row = new TableRow();

					row.Cells.Add(new TableCell());
					row.Cells.Add(new TableCell());

					var cell = new TableCell();
					cell.Padding = noPadding;
					var para = new Paragraph();
					cell.Blocks.Add(para);

					row.Cells.Add(cell);

					contentTable.RowGroups[0].Rows.Add(row);

					// Counts chapters in enumeration order, including those with no book, so 1
					// always means the first chapter in the collection.
					int lineNr = 0;
					foreach (var currentChapter in bibleChaptersWithVerses)
					{
						
						lineNr++;
						// Chapters without a book produce no row for this verse.
						if (currentChapter.BibleBook != null)
						{
							TableRow tableRow = new TableRow();

							// Rows of even index (verses 1, 3, 5 …) get a translucent light grey
							// stripe.
							if ((iVerse % 2) == 0)
							{
								tableRow.Background = new SolidColorBrush(new Color() { R = 245, G = 245, B = 245, A = 170 });
							}

							contentTable.RowGroups[0].Rows.Add(tableRow);

							// Only the first translation's row shows the verse number; other
							// translations get an empty first cell.
							if (lineNr == 1)
							{
								Paragraph paragraphNumber = new Paragraph();
								// Numbering always uses the first chapter's chapter number, e.g.
								// chapter 3, verse index 15 gives "3:16" with ":" as separator.
								Run runNumber = PrepareRun( MakeNumbering(bibleChaptersWithVerses[0].ChapterNumber, iVerse + 1, chapterVerseSeparater), DisplayConfiguration.NumberingFont, currentBook.Bible.AlternativeFontName);
								paragraphNumber.Inlines.Add(runNumber);

								var tableCellNumber = new TableCell();
								tableCellNumber.Padding = noPadding;
								tableCellNumber.Blocks.Add(paragraphNumber);
								tableRow.Cells.Add(tableCellNumber);

								if (currentChapter.Verses != null && currentChapter.Verses.Count > iVerse)
								{
									// The verse object is tagged on row, run, paragraph and cell
									// so lookups from any of these levels find the verse.
									tableRow.Tag = currentChapter.Verses[iVerse];
									runNumber.Tag = currentChapter.Verses[iVerse];
									paragraphNumber.Tag = currentChapter.Verses[iVerse];
									tableCellNumber.Tag = currentChapter.Verses[iVerse];
								}

							}
							else
							{
								tableRow.Cells.Add(new TableCell());
							}

							string currentBibleLanguageFont = currentChapter.BibleBook.Bible.AlternativeFontName;

							if (currentChapter.Verses != null && currentChapter.Verses.Count > iVerse)
							{
								Paragraph paragraphContent = new Paragraph();
								// The translation code is styled with the translation font and the
								// first book's alternative font, not this translation's font.
								Run runContent = PrepareRun(currentChapter.BibleBook.Bible.Code, DisplayConfiguration.TranslationFont, currentBook.Bible.AlternativeFontName);
								runContent.Tag = currentChapter.Verses[iVerse];
								paragraphContent.Inlines.Add(runContent);

								var tableCellContent1 = new TableCell();
								tableCellContent1.Padding = noPadding;
								tableCellContent1.Blocks.Add(paragraphContent);
								tableRow.Cells.Add(tableCellContent1);

								Paragraph paragraphTextContent = new Paragraph();
								var tableCellContent2 = new TableCell();
								tableCellContent2.Padding = noPadding;
								tableCellContent2.Blocks.Add(paragraphTextContent);
								tableRow.Cells.Add(tableCellContent2);

								paragraphTextContent.Margin = new Thickness(0);
								paragraphTextContent.Padding = new Thickness(0);

								bool isCurrentSelectedVerse = false;
								if (viewDisplayArgs.VersesToSelect != null)
								{
									// A verse counts as selected if any non-null range contains
									// it; null ranges are skipped.
									foreach (VerseRange verseRange in viewDisplayArgs.VersesToSelect)
									{
										if (verseRange != null)
										{
											if (verseRange.IsVerseWithinRange(currentChapter.Verses[iVerse].Location))
											{
												isCurrentSelectedVerse = true;
												break;
											}
										}
									}
								}

								// This includes the current part, so it stays false for a heading
								// until a Text, Quote or JesusWords part has come earlier in the
								// same verse.
								bool isThereNormalText = false;
								foreach (var versePart in currentChapter.Verses[iVerse].TextParts)
								{
									isThereNormalText = isThereNormalText || (versePart.TextType == TextPartType.Text || versePart.TextType == TextPartType.Quote || versePart.TextType == TextPartType.JesusWords);
									Run singleRun = null;
									Paragraph newParagraphTextContent;

									switch (versePart.TextType)
									{

										case TextPartType.MidTextTitle:
										{
											// Headings are shown only for the first translation;
											// other translations drop them.
											if (lineNr == 1)
											{
												if (isThereNormalText)
												{
													// Heading after normal text: the text so far is
													// closed off, the heading follows as its own
													// paragraph, and a fresh paragraph collects the rest
													// of the verse.
													tableCellContent2.Blocks.Add(paragraphTextContent);

													newParagraphTextContent = CreateMidTileParagraph(versePart,
														currentBibleLanguageFont);
													// Vertical margins are half the heading font size,
													// e.g. 6 above and below at size 12.
													newParagraphTextContent.Margin = new Thickness(0,
														(DisplayConfiguration.MidTextTitleFont.FontSize ?? 12) / 2, 0,
														(DisplayConfiguration.MidTextTitleFont.FontSize ?? 12) / 2);
													tableCellContent2.Blocks.Add(newParagraphTextContent);

													paragraphTextContent = new Paragraph();
													paragraphTextContent.Margin = new Thickness(0);
													paragraphTextContent.Padding = new Thickness(0);
												}
												else
												{
													// Heading before any normal text goes into the
													// shared row above the translations, with a top
													// margin equal to the heading font size.
													para.Margin = new Thickness(0,
														(DisplayConfiguration.MidTextTitleFont.FontSize ?? 12), 0, 0);
													para.Inlines.Add(PrepareRun(versePart.Text, DisplayConfiguration.MidTextTitleFont, currentBook.Bible.AlternativeFontName));
												}
											}
											break;
										}

										case TextPartType.ExtraInfoText:
										{
											// Extra information is likewise shown only for the
											// first translation.
											if (lineNr == 1)
											{
												// When the verse has no text of its own, the extra
												// information becomes the verse text run itself.
												if (String.IsNullOrEmpty(currentChapter.Verses[iVerse].Text))
												{
													singleRun = PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, currentBibleLanguageFont);
												}
												else if (isThereNormalText)
												{
													// Extra information after normal text is split into
													// its own paragraph, as with headings above.
													tableCellContent2.Blocks.Add(paragraphTextContent);

													Paragraph extraTextPar = CreateExtraInfoParagraph(versePart,
														currentBibleLanguageFont);
													tableCellContent2.Blocks.Add(extraTextPar);

													paragraphTextContent = new Paragraph();
													paragraphTextContent.Margin = new Thickness(0);
													paragraphTextContent.Padding = new Thickness(0);
												}
												else
												{
													// Extra information before normal text goes into the
													// shared row paragraph.
													para.Inlines.Add(PrepareRun(versePart.Text,
														DisplayConfiguration.ExtraInfoFont, currentBook.Bible.AlternativeFontName));
												}

											}
											break;
										}

										case TextPartType.Quote:
										{
											// Selected verses use the selected-verse font for
											// quotes, replacing the quote font.
											if (isCurrentSelectedVerse)
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, currentBibleLanguageFont);
											}
											else
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.QuoteFont, currentBibleLanguageFont);
											}
											break;
										}

										case TextPartType.JesusWords:
										{
											// Selected verses likewise replace the Jesus-words
											// font with the selected-verse font.
											if (isCurrentSelectedVerse )
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, currentBibleLanguageFont);
											}
											else
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.JesusWordFont, currentBibleLanguageFont);
											}
											break;
										}

										case TextPartType.Text:
										// Plain text and any other part type not handled above are
										// shown with the text font.
										default:
										{
											if (isCurrentSelectedVerse )
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont,
													currentBibleLanguageFont);
											}
											else
											{
												singleRun = PrepareRun(versePart.Text, DisplayConfiguration.TextFont, currentBibleLanguageFont);
											}
											break;

										}
									}

									// Heading and extra-information branches leave singleRun null,
									// so they add nothing to the text paragraph here.
									if (singleRun != null)
									{
										// Every text run is tagged with its verse for the context
										// menu and scrolling.
										singleRun.Tag = currentChapter.Verses[iVerse];
										paragraphTextContent.Inlines.Add(singleRun);
									}

									tableCellContent2.Blocks.Add(paragraphTextContent);
								}
							}
						}
					}
				}

				// Post-processing runs on the finished document: Strong's links, then regex
				// highlighting, then scrolling.
				_rtfRowView.ApplyStrongsNumbersReferenceLinks( );

                ApplyTextSelection(this._rtfRowView, viewDisplayArgs.RegExTextSelection, viewDisplayArgs.RegExSelectionCaseSensitive);

				if (viewDisplayArgs.VersesToSelect != null && viewDisplayArgs.VersesToSelect.Count > 0)
				{
					// Scrolling targets the start of the first selected range, or otherwise the
					// requested verse if it names a single verse.
					ScrollToverse(viewDisplayArgs.VersesToSelect[0].VerseFrom);
				}
				else if (viewDisplayArgs.VerseNumber.IsVerse())
				{
					ScrollToverse(viewDisplayArgs.VerseNumber);
				}



			}));
		}

		/// <summary>
		/// Apply text selection regex to RTF control 
		/// </summary>
		/// <param name="control"></param>
		/// <param name="regExString"></param>
		/// <param name="selCaseSensitive"></param>
        private void ApplyTextSelection(BibleRichTextBox control, string regExString, bool selCaseSensitive )
		{
			// Nothing is highlighted for an empty pattern or a missing control.
			if (!string.IsNullOrEmpty(regExString) && control != null)
			{
				// Matching is case-insensitive unless case sensitivity is requested.
				RegexOptions ro = RegexOptions.Compiled;
				if (!selCaseSensitive)
				{
					ro |= RegexOptions.IgnoreCase;
				}

				Regex str2FindAndReplace = new Regex(regExString, ro);
				Bible.Controls.RTFtools.RtfFindAndReplaceManager rfrm = new Bible.Controls.RTFtools.RtfFindAndReplaceManager(control.Document);

				// Each match is found with FindNext over the control's document, and the loop ends
				// when no further match is returned.
				TextRange found = rfrm.FindNext(str2FindAndReplace);

				// Loop over text for all matches until end of string.
				while (found != null)
				{
					if (DisplayConfiguration.QuoteFont != null)
					{
						var col = DisplayConfiguration.SelectionColour;
						// Highlighting only sets the background colour; the text itself is not
						// changed.
						found.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.SelectionColour));
					}

					found = rfrm.FindNext(str2FindAndReplace);
				}
			}
		}

		/// <summary>
		/// Adds leading heading and extra-information paragraphs for a verse into a cell, stopping
		/// at the first part whose type is not in the given set.
		/// </summary>
		private void ShowPreliminaryInformationText(TextPartType[] specialTextTypes, VerseText verse, TableCell tableCell, BibleInfo currentBibleInfo)
		{
			if (verse != null)
			{
				for (int i = 0; i < verse.TextParts.Count; i++)
				{
					if (specialTextTypes.Contains(verse.TextParts[i].TextType))
					{
						// Extra information is added only when the verse also has its own text;
						// headings are always added.
						if (verse.TextParts[i].TextType == TextPartType.ExtraInfoText && !String.IsNullOrEmpty(verse.Text))
						{
							Paragraph p = CreateExtraInfoParagraph(verse.TextParts[i],
																   currentBibleInfo.AlternativeFontName);
							tableCell.Blocks.Add(p);
						}
						if (verse.TextParts[i].TextType == TextPartType.MidTextTitle)
						{
							Paragraph p = CreateMidTileParagraph(verse.TextParts[i], currentBibleInfo.AlternativeFontName);
							tableCell.Blocks.Add(p);
						}
					}
					else
						break;
				}
			}
		}

		/// <summary>
		/// Formats the extra information paragraph in the row view
		/// </summary>
		/// <param name="versePart">The Versepart containing the extra information.</param>
		/// <param name="alternativeFontName">The name of the alternative font.</param>
		/// <returns></returns>
		private Paragraph CreateExtraInfoParagraph(TextPart versePart, string alternativeFontName)
		{
			// Bottom padding is half the extra-info font size, truncated: the size is cast to int
			// before dividing, so 13.5 gives 13 / 2 = 6; 7 is used when no size is set.
			int paddingUnder = 7;//Provide default value

			if (DisplayConfiguration.ExtraInfoFont.FontSize != null)
			{
				paddingUnder = (int)DisplayConfiguration.ExtraInfoFont.FontSize.Value / 2;
			}

			Paragraph par = new Paragraph()
			{
				Padding = new Thickness(0, 0, 0, paddingUnder),
				Margin = new Thickness(0),
				Inlines = { PrepareRun("\t" + versePart.Text, DisplayConfiguration.ExtraInfoFont, alternativeFontName) }
			};
			return par;
		}

		/// <summary>
		/// Formats the vers mid paragraph text in the verse view
		/// </summary>
		/// <param name="versePart">The Versepart containing the normal text.</param>
		/// <param name="alternativeFontName">The name of the alternative font.</param>
		/// <returns></returns>
		private Paragraph CreateMidTileParagraph(TextPart versePart, string alternativeFontName)
		{
			// Same spacing rule as extra information, using the heading font size.
			int paddingUnder = 7;//Provide default value

			if (DisplayConfiguration.MidTextTitleFont.FontSize != null)
			{
				paddingUnder = (int)DisplayConfiguration.MidTextTitleFont.FontSize.Value / 2;
			}

			Paragraph par = new Paragraph()
			{
				Padding = new Thickness(0, 0, 0, paddingUnder),
				Margin = new Thickness(0),
				Inlines = { PrepareRun(versePart.Text, DisplayConfiguration.MidTextTitleFont, alternativeFontName) }
			};
			return par;
		}


		/// <summary>
		/// Prepares the Run element containging the text and font information
		/// </summary>
		/// <param name="text"></param>
		/// <param name="fontDef"></param>
		/// <returns></returns>
		private Run PrepareRun(string text, ExFont fontDef, string alternativeFontName)
		{
			Run resultRun = new Run(text);
			// The alternative font takes priority; if creating it throws, the definition's own
			// font name is used instead.
			if (!String.IsNullOrEmpty(alternativeFontName))
			{
				try
				{
					resultRun.FontFamily = new FontFamily(alternativeFontName); ;
				}
				catch
				{
					if (fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
					{
						resultRun.FontFamily = new FontFamily(fontDef.FontName);
					}
				}
			}
			else if (fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
			{
				resultRun.FontFamily = new FontFamily(fontDef.FontName);
			}
			// Each optional font property is applied only when set, leaving the inherited value
			// otherwise.
			if (fontDef != null && fontDef.BacgroundColour != null)
			{
				resultRun.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
			}
			if (fontDef != null && fontDef.FontColour != null)
			{
				resultRun.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
			}
			if (fontDef != null && fontDef.FontSize != null)
			{
				resultRun.FontSize = fontDef.FontSize.Value;
			}
			if (fontDef != null && fontDef.FontWeightValue != null)
			{
				resultRun.FontWeight = fontDef.FontWeightValue.Value;
			}
			if (fontDef != null && fontDef.FontStyle != null)
			{
				resultRun.FontStyle = fontDef.FontStyle.Value;
			}
			return resultRun;
		}

		private string MakeNumbering(int chapter, int verse, string separator)
		{
			// Joins chapter, separator and verse, e.g. 3, ":", 16 gives "3:16".
			return string.Format("{0}{1}{2}", chapter, separator, verse);
		}

		private void _rtfRowView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Only selections shorter than 100 characters are opened as a phrase document, using
			// the selection text both as title and content.
			if (this._rtfRowView.Selection.Text.Length < 100)
			{
				MessengerOpenDocument.Open(
					this,
					new OpenDocumentEventArgs(
						this._rtfRowView.Selection.Text,
						this.ModuleName,
						DocumentType.Phrase,
						this._rtfRowView.Selection.Text,
						this.ModuleImage));
			}
		}


		// Setting the extension commands
		private void _rtfRowView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// First remove all added extentions
			while (this._rtfRowView.ContextMenu.Items.Count > 3)
			{
				// Items past the first three are extensions added on an earlier opening; removing
				// them first stops them piling up.
				this._rtfRowView.ContextMenu.Items.RemoveAt(this._rtfRowView.ContextMenu.Items.Count - 1);
			}

			string reference = null;
			string text = null;
			string language = string.Empty;
			BibleInfo bible = null;
			VerseRange verses = null;
			DocumentType doctype = DocumentType.Bible;

			TextSelection sel = this._rtfRowView.Selection;

			// The verse comes from the Tag of the element at the caret, or from the selection's
			// start and end elements when text is selected.
			if (this._rtfRowView.CaretPosition.Parent != null)
			{
				TextElement startElem =
					this._rtfRowView.CaretPosition.Parent as Run;
				TextElement endElem = null;

				if (!String.IsNullOrEmpty(sel.Text))
				{
					startElem = this._rtfRowView.Selection.Start.Parent as TextElement;
					endElem = this._rtfRowView.Selection.End.Parent as TextElement;
				}

				if (startElem != null)
				{
					VerseText startVerse = startElem.Tag as VerseText;
					if (startVerse != null)
					{
						// The range starts at the start verse; language, bible and selected text
						// are taken only when the verse has a bible.
						verses = new VerseRange(startVerse.Location);
						doctype = DocumentType.Bible;

						if (startVerse.Bible != null)
						{
							language = startVerse.Bible.Language;
							bible = startVerse.Bible;
							text = sel.Text;
						}
					}
				}
				if (endElem != null)
				{
					VerseText endVerse = endElem.Tag as VerseText;
					if (endVerse != null)
					{
						// An end verse extends the range, or starts it when no start verse was
						// found.
						if (verses != null)
							verses.VerseTo = endVerse.Location;
						else
							verses = new VerseRange(endVerse.Location);
					}
				}
			}

			if (verses == null)
			{
				if (!string.IsNullOrEmpty(sel.Text))
				{
					doctype = DocumentType.Phrase;
					text = sel.Text;
				}
			}
			else
			{
				// The reference is the range's text form; if that is empty, book name and chapter
				// from the stored arguments are used.
				reference = verses.ToString(false);
			}

			if (verses != null)
			{
				if (String.IsNullOrEmpty(reference))
				{
					reference = this._chaptersInTranslations.ChaptersInTranslations[0].BibleBook.FullName + " " +
						this._chaptersInTranslations.VerseNumber.Chapter.ToString();
				}

				ExtendCommandEventArgs cmdArgs = new ExtendCommandEventArgs(verses, reference, text, doctype, language,
																			bible, CommandToExtendType.Menu);
				// Other modules fill ExtensionCommands on the shared arguments object; each
				// returned group is appended after its own separator.
				MessengerExtendCommand.SendExtendCommand("InterlinearView", cmdArgs);
				if (cmdArgs.ExtensionCommands != null)
				{
					foreach (Collection<object> extentionCollection in cmdArgs.ExtensionCommands)
					{
						Separator separator = new Separator();
						this._rtfRowView.ContextMenu.Items.Add(separator);
						foreach (var item in extentionCollection)
						{
							this._rtfRowView.ContextMenu.Items.Add(item);
						}
					}
				}
			}
		}

        #region ISupportedCommonCommands Members - to export all to Printing and Saving to file

        /// <summary>
        /// Save and SaveAs share one callback; all three commands share one enable check.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                if (_commonCommands == null)
                {
                    this._commonCommands = new Collection<SupportedCommand>();

                    SupportedCommand saveCommand = new SupportedCommand();
                    saveCommand.SupportedCommandType = CommandType.Save;
                    saveCommand.QueryEnableCommmand = QueryEnableCommmand;
                    saveCommand.ExecuteCommand = this.SaveCallbackFunction;
                    _commonCommands.Add(saveCommand);

                    SupportedCommand saveAsCommand = new SupportedCommand();
                    saveAsCommand.SupportedCommandType = CommandType.SaveAs;
                    saveAsCommand.QueryEnableCommmand = QueryEnableCommmand;
                    saveAsCommand.ExecuteCommand = this.SaveCallbackFunction;
                    _commonCommands.Add(saveAsCommand);

                    SupportedCommand printCommand = new SupportedCommand();
                    printCommand.SupportedCommandType = CommandType.Print;
                    printCommand.QueryEnableCommmand = QueryEnableCommmand;
                    printCommand.ExecuteCommand = this.PrintCallbackFunction;
                    _commonCommands.Add(printCommand);
                }

                return _commonCommands;
            }
        }

        private ExecuteCommandResponse SaveCallbackFunction()
        {
            // Hands the rich text box to the host for saving under the verse reference plus
            // ".rtf"; needs a chapter to have been shown.
            return new ExecuteCommandResponse(true, this._rtfRowView, ContentType.RtfControl, this._chaptersInTranslations.VerseNumber.ToString(true) + ".rtf");
        }

        private ExecuteCommandResponse PrintCallbackFunction()
        {
            // Printing uses the control's file name when set, otherwise the verse reference.
            return new ExecuteCommandResponse(true, this._rtfRowView, ContentType.RtfControl, string.IsNullOrEmpty(this._rtfRowView.FileName) ? this._chaptersInTranslations.VerseNumber.ToString(true) : this._rtfRowView.FileName);

        }

        /// <summary>
        /// Save, SaveAs and Print follow the rich text box's enabled state; any other command type,
        /// or no control, is disabled.
        /// </summary>
        private bool QueryEnableCommmand(CommandType type)
        {
            if (this._rtfRowView != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                        return this._rtfRowView.IsEnabled;

                }
            }

            return false;
        }

        #endregion
    }
}
