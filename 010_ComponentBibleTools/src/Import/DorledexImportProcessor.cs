/*
 * Reads an XML Bible into a BibleInfo. It checks the root's type attribute, builds the header from
 * the INFORMATION element, and saves it once before the books and once after them. Each BIBLEBOOK
 * becomes a BibleBook, and every child element of each of its CHAPTER elements becomes one
 * VerseText. A book's verses are added in one batch once the book is done. ImportStep reports the
 * header text first, then each book name with a percentage.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using Bible.Common;

using Component.BibleTools.Properties;

using Source.BibleData;
using Source.BibleData.Verses;

namespace Component.BibleTools.Import
{
    /// <summary>
    /// Imports a Dorledex XML file. The root must carry type="x-bible" and contain an INFORMATION
    /// element and BIBLEBOOK elements. Every failure ends in ImportFinished with IsError set.
    /// </summary>
    public class DorledexImportProcessor: IImportProcessor
    {
        #region IImportProcessor Members

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        public void ProcessFile(string filePath)
        {
            try
            {
                XElement xmlDoc;
                var readerSettings = new XmlReaderSettings();
                // DTDs are parsed, but with no XmlResolver set, external DTDs and entities are not
                // fetched.
                readerSettings.DtdProcessing = DtdProcessing.Parse;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(filePath, readerSettings))
                {
                    xmlDoc = XElement.Load(reader);
                }

                // xmlDoc is the root element. A missing INFORMATION element makes the Parent
                // access below throw, which ends the import as an error.
                var bibleInformationNode = xmlDoc.Element("INFORMATION");
                var bibleTypeAttribute = bibleInformationNode.Parent.Attribute("type");
                if (bibleTypeAttribute == null)
                {
                    throw new ArgumentException("Unknown source type");
                }

                if (!bibleTypeAttribute.Value.Equals("x-bible"))
                {
                    throw new ArgumentException("The source file does not contain Bible text");
                }

                BibleInfo newBible = ReadBibleInformation(bibleInformationNode);
                // The header is saved before any book is added. It is saved again after all verses
                // are in.
                newBible.SaveBibleInformation();

                if (ImportStep != null)
                {
                    ImportStep(this, new ImportStepEventArgs(newBible.BibleInfoText, 0, false));
                }

                var bibleBooks = from book in bibleInformationNode.Parent.Elements("BIBLEBOOK")
                                 select book;

                // Progress example: with 4 books, the reports are 0, 25, 50 and 75. The value is
                // computed before bookNumber is incremented, and 100 is set only by the window on
                // finish. With no books the loop body never runs, so there is no division by zero.
                int bookCount = bibleBooks.Count();
                int bookNumber = 0;
                foreach (XElement group in bibleBooks)
                {
                    var newBook = new BibleBook();

                    var bookNumberText = GetAttributeStringValue(group, "bnumber");
                    if (!string.IsNullOrEmpty(bookNumberText))
                    {
                        // This book number becomes the book part of every verse location built
                        // below.
                        newBook.Code = new VerseNumber(int.Parse(bookNumberText), 0, 0);
                    }

                    var longNameText = GetAttributeStringValue(group, "bname");
                    if (!string.IsNullOrEmpty(longNameText))
                    {
                        newBook.FullName = longNameText;
                    }
                    else
                    {
                        // Without bname or bsname, the names fall back to the bnumber text, which
                        // is null when that attribute is missing too.
                        newBook.FullName = bookNumberText;
                    }

                    var shortNameText = GetAttributeStringValue(group, "bsname");
                    if (!string.IsNullOrEmpty(shortNameText))
                    {
                        newBook.ShortName = shortNameText;
                    }
                    else
                    {
                        newBook.ShortName = bookNumberText;
                    }

                    if (ImportStep != null)
                    {
                        ImportStep(this, new ImportStepEventArgs(newBook.FullName, bookNumber * 100 / bookCount, false));
                    }

                    bookNumber++;

                    var bookChapters = from chapter in @group.Elements("CHAPTER")
                                       select chapter;

                    // The chapter count is the number of CHAPTER elements, not the highest
                    // cnumber.
                    newBook.ChapterCount = bookChapters.Count();

                    newBible.BibleBooks.Add(newBook);

                    var bookVerses = new Collection<VerseText>();

                    foreach (XElement chapter in bookChapters)
                    {
                        // Every child element is treated as a verse. Each must carry a numeric
                        // vnumber, and its chapter a numeric cnumber; otherwise parsing throws and
                        // the whole import fails.
                        var chapterVerses = from element in chapter.Elements()
                                            select element;

                        foreach (XElement verse in chapterVerses)
                        {
                            var chapterVerse = new VerseText();

                            chapterVerse.Location = new VerseNumber(newBook.Code.Book, int.Parse(chapter.Attribute("cnumber").Value),
                                                                    int.Parse(verse.Attribute("vnumber").Value));

                            var versePart = new TextPart();
                            // VERS and any unknown element become plain text; only CAPTION becomes
                            // a heading inside the text.
                            switch (verse.Name.LocalName)
                            {
                                case "VERS":
                                    versePart.TextType = TextPartType.Text;
                                    break;
                                case "CAPTION":
                                    versePart.TextType = TextPartType.MidTextTitle;
                                    break;
                                default:
                                    versePart.TextType = TextPartType.Text;
                                    break;
                            }
                            // The book number decides the Strong's prefix used inside gr elements.
                            versePart.Text = PrepareVersePartText(verse, chapterVerse.Location.Book.Value);

                            chapterVerse.TextParts.Add(versePart);
                            // chapter number attribute cnumber
                            // verse number attribute vnumber

                            bookVerses.Add(chapterVerse);
                        }
                    }

                    newBible.AddBibleVerses(bookVerses);
                }

                newBible.SaveBibleInformation();

                ImportFinished(this, new ImportFinishedEventArgs(string.Format(Resources.ImportedBibleTextFromText, filePath), false));
            }
            catch (Exception)
            {
                ImportFinished(this, new ImportFinishedEventArgs(string.Format(Resources.ImportFailedTextError, filePath), true));
            }
        }

        #endregion

        /// <summary>
        /// Builds the header from INFORMATION's direct children. Present fields are joined as
        /// "name: value" lines, and the trailing line break is trimmed. For example, publisher P
        /// and creator C give "publisher: P\r\ncreator: C". The language and identifier elements
        /// are both required, because TranslateLanguage throws on null.
        /// </summary>
        BibleInfo ReadBibleInformation(XElement informationNode)
        {
            if (informationNode == null)
            {
                throw new ArgumentException("No Bible information available.");
            }

            var newBible = new BibleInfo();

            var publisherNode = GetElementStringValue(informationNode, "publisher");
            if (!string.IsNullOrEmpty(publisherNode))
            {
                newBible.BibleInfoText += "publisher: " + publisherNode + "\r\n";
            }

            var dateNode = GetElementStringValue(informationNode, "date");
            if (!string.IsNullOrEmpty(dateNode))
            {
                newBible.BibleInfoText += "date: " + dateNode + "\r\n";
            }

            var creatorNode = GetElementStringValue(informationNode, "creator");
            if (!string.IsNullOrEmpty(creatorNode))
            {
                newBible.BibleInfoText += "creator: " + creatorNode + "\r\n";
            }

            var contibutorsNode = GetElementStringValue(informationNode, "contributors");
            if (!string.IsNullOrEmpty(contibutorsNode))
            {
                newBible.BibleInfoText += "contributors: " + contibutorsNode + "\r\n";
            }

            var descriptionNode = GetElementStringValue(informationNode, "description");
            if (!string.IsNullOrEmpty(descriptionNode))
            {
                newBible.BibleInfoText += "description: " + descriptionNode + "\r\n";
            }

            var coverageNode = GetElementStringValue(informationNode, "coverage");
            if (!string.IsNullOrEmpty(coverageNode))
            {
                newBible.BibleInfoText += "coverage: " + coverageNode + "\r\n";
            }

            var rightsNode = GetElementStringValue(informationNode, "rights");
            if (!string.IsNullOrEmpty(rightsNode))
            {
                newBible.Copyright += rightsNode + "\r\n";
            }

            if (!string.IsNullOrEmpty(newBible.BibleInfoText))
            {
                newBible.BibleInfoText = newBible.BibleInfoText.Trim();
            }

            if (!string.IsNullOrEmpty(newBible.Copyright))
            {
                newBible.Copyright = newBible.Copyright.Trim();
            }

            newBible.Title = GetElementStringValue(informationNode, "title");
            newBible.Language = TranslateLanguage(GetElementStringValue(informationNode, "language"));
            // The identifier goes through the same mapping, so an identifier of "eng" is stored as
            // "en".
            newBible.Code = TranslateLanguage(GetElementStringValue(informationNode, "identifier"));

            //defaults
            newBible.ApocryphaName = "AP";
            newBible.NewTestamentName = "NT";
            newBible.OldTestamentName = "OT";
            newBible.PsalmName = "PS";
            newBible.ChapterName = "C";
            newBible.VerseName = "V";
            newBible.NumberingType = NumberingType.Arabic;

            var versionAttribute = informationNode.Parent.Attribute("version");
            if (versionAttribute != null)
            {
                // Version requires at least "major.minor". A value such as "2" throws and fails
                // the import. The Bible stores all four parts, so missing ones become 0.
                var version = new Version(versionAttribute.Value);
                // Absent Build and Revision parts read as -1 and are clamped to 0. For example,
                // "1.5" becomes 1.5.0.0.
                newBible.Version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
            }

            return newBible;
        }

        /// <summary>
        /// Flattens a verse element into one line. Without child elements, the raw untrimmed Value
        /// is returned. Otherwise each child node is trimmed and followed by a space, and the
        /// spaces left before punctuation are then removed.
        /// </summary>
        private string PrepareVersePartText(XElement verseNode, int bookNumber)
        {
            StringBuilder versePart = new StringBuilder();

            if (verseNode.HasElements)
            {
                foreach (XNode node in verseNode.Nodes())
                {
                    if (node.GetType() == typeof(XElement))
                    {
                        XElement element = (XElement)node;

                        if (element != null)
                        {
                            switch (element.Name.LocalName.ToLower())
                            {
                                case "gr":
                                    var strongsCode = element.Attribute("str");
                                    if (strongsCode != null)
                                    {
                                        // Books below 40 get H prefixes and books 40 to 66 get G
                                        // prefixes; later books get none. Spaces in str separate
                                        // several codes. For example, word "love" with str "1 2"
                                        // in book 43 gives "love(G1; G2)".
                                        if (bookNumber < 40)
                                        {
                                            versePart.AppendFormat("{0}(H{1})", element.Value.Trim(), strongsCode.Value.Replace(" ", "; H"));
                                        }
                                        else if (bookNumber <= 66)
                                        {
                                            versePart.AppendFormat("{0}(G{1})", element.Value.Trim(), strongsCode.Value.Replace(" ", "; G"));
                                        }
                                        else
                                        {
                                            versePart.AppendFormat("{0}({1})", element.Value.Trim(), strongsCode.Value.Replace(" ", "; "));
                                        }
                                    }
                                    else
                                    {
                                        versePart.Append(element.Value.Trim());
                                    }
                                    break;
                                case "style":
                                    versePart.Append(element.Value.Trim());
                                    break;
                                case "note":
                                    // Notes stay inline, wrapped as "[*text*]".
                                    versePart.AppendFormat("[*{0}*]", element.Value.Trim());
                                    break;
                                case "div":
                                    // Nested div elements are flattened recursively with the same
                                    // book number, so their Strong's prefixes match the enclosing
                                    // verse.
                                    versePart.Append(PrepareVersePartText(element, bookNumber));
                                    break;
                                default:
                                    versePart.Append(element.Value.Trim());
                                    break;
                            }
                        }
                    }
                    else
                    {
                        XText textNode = node as XText;

                        if (textNode != null)
                        {
                            versePart.Append(textNode.Value.Trim());
                        }
                    }

                    // A space follows every node, including nodes that added no text. The trailing
                    // one is removed by the final Trim.
                    versePart.Append(" ");
                }
            }
            else
            {
                return verseNode.Value;
            }

            // Example: "word ," becomes "word," and "x )" becomes "x)".
            versePart.Replace(" .", ".");
            versePart.Replace(" ,", ",");
            versePart.Replace(" ;", ";");
            versePart.Replace(" :", ":");
            versePart.Replace(" )", ")");
            versePart.Replace(" ]", "]");
            versePart.Replace(" >", ">");
            versePart.Replace(" !", "!");
            versePart.Replace(" ?", "?");

            return versePart.ToString().Trim();
        }

        /// <summary>
        /// Maps English, German, Polish and Russian names or three-letter codes to two-letter
        /// codes, ignoring case. Any other value is returned unchanged with its original casing.
        /// Null throws.
        /// </summary>
        string TranslateLanguage(string language)
        {
            switch (language.ToLower())
            {
                case "eng":
                case "english":
                    return "en";
                case "german":
                case "ger":
                    return "de";
                case "polish":
                case "pol":
                    return "pl";
                case "russian":
                case "rus":
                    return "ru";
                default:
                    return language;
            }
        }

        /// <summary>
        /// Returns the text of the first direct child with that name, including the text of its
        /// descendants, or null when there is no such child.
        /// </summary>
        string GetElementStringValue(XElement informationNode, string childNodeName)
        {
            var childNode = informationNode.Element(childNodeName);

            if (childNode != null)
            {
                return childNode.Value;
            }

            return null;
        }

        /// <summary>
        /// Returns the attribute's text, or null when the element lacks the attribute.
        /// </summary>
        string GetAttributeStringValue(XElement informationNode, string attributeName)
        {
            var attribute = informationNode.Attribute(attributeName);
            if (attribute != null)
            {
                return attribute.Value;
            }

            return null;
        }
    }
}
