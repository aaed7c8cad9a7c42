using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Bible.Common;
using Bible.Common.Actions;
using Source.BibleData;

namespace Bible.Controls
{
    /// <summary>
    /// The rich text box of every view and panel: RTF and plain text in and out, and links for
    /// Strong's numbers and Bible references that open the dictionary entry or the Bible view.
    /// It is editable unless the user of it makes it read-only.
    /// </summary>
    public class BibleRichTextBox : RichTextBox
    {
        /// <summary>
        /// Caller name of the open requests the links send.
        /// </summary>
        private const string CallerName = "Bible.Controls";

        /// <summary>
        /// A Strong's number as the Bible texts carry it, "H430" (Hebrew) or "G5" (Greek).
        /// </summary>
        private static readonly Regex _strongsNumberRegEx = new Regex(@"\b[HG]\d+\b", RegexOptions.Compiled);

        public BibleRichTextBox()
        {
            // The views trim the menu back to these three items before they add their own.
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Cut });
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Copy });
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Paste });
        }

        /// <summary>
        /// The file the content was saved to or loaded from; null until a user of the box sets it.
        /// </summary>
        public string FileName { get; set; }

        #region Text and RTF
        /// <summary>
        /// Replaces the document with the RTF given; null or empty clears it.
        /// </summary>
        public void SetRtf(string rtf)
        {
            TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
            if (string.IsNullOrEmpty(rtf))
            {
                range.Text = string.Empty;
                return;
            }
            using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(rtf)))
            {
                range.Load(stream, DataFormats.Rtf);
            }
        }

        /// <summary>
        /// The whole document as RTF, as SetRtf reads it back.
        /// </summary>
        public string GetRtf()
        {
            TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
            using (MemoryStream stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Rtf);
                return Encoding.Default.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Replaces the document with plain text; each line becomes a paragraph.
        /// </summary>
        public void SetText(string text)
        {
            new TextRange(Document.ContentStart, Document.ContentEnd).Text = text ?? string.Empty;
        }

        /// <summary>
        /// The plain text of the document: the text of the runs, with "\r\n" after each paragraph
        /// and for each line break. TextPointerTranslator maps offsets in it back to the document.
        /// </summary>
        public string GetText()
        {
            return new DocumentText(Document).Text;
        }
        #endregion

        #region Links
        /// <summary>
        /// Turns each Strong's number in the document into a link that opens its dictionary entry.
        /// </summary>
        public void ApplyStrongsNumbersReferenceLinks()
        {
            ApplyLinks(_strongsNumberRegEx, match =>
            {
                string number = match.Value;
                return new OpenDocumentEventArgs(number, CallerName, DocumentType.Phrase, number, null);
            });
        }

        /// <summary>
        /// Turns each readable Bible reference into a link that opens the Bible view there. The
        /// references are those that VerseNumber and VerseRange write: "&lt;book&gt; 3", "&lt;book&gt; 3:16",
        /// "&lt;book&gt; 3:16 - 18", "&lt;book&gt; 3:16 - 4:2" or "&lt;book&gt; 3:16 - &lt;book&gt; 4:2", with the full or
        /// short book names of the leading translation and the "ChapterVerseSeparator" setting
        /// (":" when it is not set). Without a selected Bible nothing changes.
        /// </summary>
        public void ApplyBibleReferenceLinks()
        {
            Collection<BibleInfo> bibles = CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
            if (bibles == null || bibles.Count == 0 || bibles[0] == null || bibles[0].BibleBooks == null)
            {
                return;
            }
            Collection<BibleBook> books = bibles[0].BibleBooks;
            string separator = CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");
            if (string.IsNullOrEmpty(separator))
            {
                separator = ":";
            }

            // Book number (1-based, as VerseNumber reads books[Book - 1]) by full and short name.
            Dictionary<string, int> bookNumbers = new Dictionary<string, int>();
            for (int i = 0; i < books.Count; i++)
            {
                if (books[i] == null)
                {
                    continue;
                }
                foreach (string name in new[] { books[i].FullName, books[i].ShortName })
                {
                    if (string.IsNullOrWhiteSpace(name) == false && bookNumbers.ContainsKey(name.Trim()) == false)
                    {
                        bookNumbers.Add(name.Trim(), i + 1);
                    }
                }
            }
            if (bookNumbers.Count == 0)
            {
                return;
            }

            // Longer names first, so "1 John" is not read as "John".
            string names = string.Join("|", bookNumbers.Keys.OrderByDescending(n => n.Length).Select(n => Regex.Escape(n)));
            string sep = Regex.Escape(separator);
            Regex referenceRegEx = new Regex(
                @"(?<!\w)(?<book>" + names + @")[ \u00A0]+(?<chapter>\d{1,3})(?:" + sep + @"(?<verse>\d{1,3}))?" +
                @"(?:[ \u00A0]*-[ \u00A0]*(?:(?<book2>" + names + @")[ \u00A0]+)?(?<chapter2>\d{1,3})(?:" + sep + @"(?<verse2>\d{1,3}))?)?(?!\d)");

            ApplyLinks(referenceRegEx, match =>
            {
                int book = bookNumbers[match.Groups["book"].Value];
                int chapter = int.Parse(match.Groups["chapter"].Value);
                int? verse = match.Groups["verse"].Success ? int.Parse(match.Groups["verse"].Value) : (int?)null;
                if (chapter == 0 || (books[book - 1].ChapterCount > 0 && chapter > books[book - 1].ChapterCount))
                {
                    return null;
                }
                VerseNumber from = new VerseNumber(book, chapter, verse);
                VerseNumber to = from;
                if (match.Groups["chapter2"].Success)
                {
                    int number = int.Parse(match.Groups["chapter2"].Value);
                    int? verse2 = match.Groups["verse2"].Success ? int.Parse(match.Groups["verse2"].Value) : (int?)null;
                    if (match.Groups["book2"].Success)
                    {
                        to = new VerseNumber(bookNumbers[match.Groups["book2"].Value], number, verse2);
                    }
                    else if (verse2 != null)
                    {
                        to = new VerseNumber(book, number, verse2);
                    }
                    else if (verse != null)
                    {
                        // "3:16 - 18": the end is a verse of the same chapter.
                        to = new VerseNumber(book, chapter, number);
                    }
                    else
                    {
                        to = new VerseNumber(book, number, null);
                    }
                }
                // A verse reference selects its verses; a chapter reference selects none.
                VerseRangeCollection versesToSelect = new VerseRangeCollection();
                if (verse != null)
                {
                    versesToSelect.Add(new VerseRange(from, to));
                }
                return new OpenBibleDocumentEventArgs(from, CallerName, DocumentType.Bible, match.Value, null, null, versesToSelect);
            });
        }

        /// <summary>
        /// Makes a link of each match of the regex for which createRequest gives an open request;
        /// a click sends that request. Text inside a link stays as it is.
        /// </summary>
        private void ApplyLinks(Regex regex, Func<Match, OpenDocumentEventArgs> createRequest)
        {
            // Without this the links of a read-only box could not be clicked.
            IsDocumentEnabled = true;

            DocumentText documentText = new DocumentText(Document);
            List<Match> matches = new List<Match>();
            foreach (Match match in regex.Matches(documentText.Text))
            {
                matches.Add(match);
            }
            // From the last match back, so each link changes the document only after the
            // positions still to be read, which are counted from the start of their runs.
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Match match = matches[i];
                TextPointer start = documentText.GetPointer(match.Index, false, false);
                TextPointer end = documentText.GetPointer(match.Index + match.Length, true, false);
                if (start == null || end == null || IsInsideHyperlink(start) || IsInsideHyperlink(end))
                {
                    continue;
                }
                OpenDocumentEventArgs request = createRequest(match);
                if (request == null)
                {
                    continue;
                }
                try
                {
                    Hyperlink link = new Hyperlink(start, end);
                    link.Tag = request;
                    link.ToolTip = request.Name;
                    link.Click += new RoutedEventHandler(this.Link_Click);
                }
                catch (Exception)
                {
                    // A match that does not lie within one paragraph stays plain text.
                }
            }
        }

        private static bool IsInsideHyperlink(TextPointer position)
        {
            for (DependencyObject element = position.Parent; element is TextElement; element = ((TextElement)element).Parent)
            {
                if (element is Hyperlink)
                {
                    return true;
                }
            }
            return false;
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            OpenDocumentEventArgs request = (link != null) ? link.Tag as OpenDocumentEventArgs : null;
            if (request != null)
            {
                MessengerOpenDocument.Open(this, request);
            }
        }
        #endregion
    }
}
