using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bible.Common;
using Bible.Common.Resource;
using Bible.Data.Common;
using Source.BibleBookNamesData;
using Source.BibleData.Properties;
using Source.BibleData.Resource;

namespace Source.BibleData
{
    /// <summary>
    /// Main class for presenting information about one Bible translation (a .btx file).
    /// </summary>
    public class BibleInfo : IStudyResource
    {
        #region Static

        /// <summary>
        /// Gets fired when available Bibles list is changed
        /// </summary>
        public static event AvailableResourcesChangedEventHandler AvailableResourcesChanged;

        /// <summary>
        /// Global Bible folder
        /// </summary>
        internal const string GLOBALBIBLESFOLDER = "Bibles";

        /// <summary>
        /// Shared by all callers and emptied by every change notification, so the next
        /// FindAvailableBibles call rescans the Bibles folder.
        /// </summary>
        private static Collection<BibleInfo> _cachedBibleList = new Collection<BibleInfo>();

        /// <summary>
        /// Splits one typed reference into the book name and the numbers after it; a leading
        /// digit belongs to the name only when a letter follows ("1 Cor 13:4", "JN5:4").
        /// </summary>
        private static readonly Regex TypedBookRegex = new Regex(@"^\s*(?<book>(\d\s*)?[^\d\s;,:\-][^\d;,:]*?)\s*(?<numbers>\d.*)$");

        /// <summary>
        /// A word or punctuation ahead of the book name that came with a found reference ("e Jn 3:16"
        /// of "see Jn 3:16", ": Jn 3:16"); a leading number is part of the name.
        /// </summary>
        private static readonly Regex LeadingWordRegex = new Regex(@"^\s*[^\s\d]\S*\s+");

        /// <summary>
        /// Get available Bibles from the Bibles folder (and its subfolders); the same list
        /// instance is returned until a change notification clears it.
        /// </summary>
        public static Collection<BibleInfo> FindAvailableBibles()
        {
            if (_cachedBibleList.Count == 0)
            {
                Collection<BibleInfo> bibles = BibleManager.FindAvailableBibles(new Collection<string>
                {
                    Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBIBLESFOLDER)
                });
                if (bibles != null)
                {
                    _cachedBibleList = bibles;
                }
            }

            return _cachedBibleList;
        }

        /// <summary>
        /// The translations chosen by the user, in their order; empty when none is chosen.
        /// </summary>
        public static Collection<BibleInfo> GetSelectedBibles()
        {
            return CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles") ?? new Collection<BibleInfo>();
        }

        /// <summary>
        /// The first selected translation, or null when none is selected.
        /// </summary>
        public static BibleInfo GetLeadingTranslation()
        {
            Collection<BibleInfo> bibles = GetSelectedBibles();
            return bibles.Count > 0 ? bibles[0] : null;
        }

        /// <summary>
        /// Search the Bible given in the parameters.
        /// </summary>
        public static Collection<VerseText> Search(BibleSearchParameters searchParameters)
        {
            if (searchParameters == null || searchParameters.TheBible == null)
            {
                throw new ArgumentException(Resources.NoBibleDefinedToSearchError);
            }

            return BibleManager.Search(searchParameters);
        }

        /// <summary>
        /// Parses typed references such as "Jn 3:16", "1 Cor 13:4-7, 9", "Rev 2:8-3:1; 12" or
        /// "JN5:4". Ranges are separated by ';' and verses by ','; a number standing alone after
        /// ';' or a book name is a chapter. Book names are looked up in the leading translation,
        /// then in the alternative book names; a word or punctuation ahead of an unknown name is
        /// skipped ("see Jn 3:16"). Returns null when the text can't be parsed.
        /// </summary>
        public static VerseRangeCollection ParseTypedVerseText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            VerseRangeCollection ranges = new VerseRangeCollection();
            int? book = null;
            foreach (string segment in text.Split(';'))
            {
                if (segment.Trim().Length == 0)
                {
                    continue;
                }

                string numbers = segment;
                Match bookMatch = TypedBookRegex.Match(segment);
                if (bookMatch.Success)
                {
                    book = FindBookCode(bookMatch.Groups["book"].Value);
                    numbers = bookMatch.Groups["numbers"].Value;
                }

                if (book == null)
                {
                    // The name may stand at the end of a prefix: try again without its first word
                    string afterWord = LeadingWordRegex.Replace(text, "");
                    return afterWord != text ? ParseTypedVerseText(afterWord) : null;
                }

                // Chapter for a bare number; null while a bare number means a chapter.
                int? chapter = null;
                foreach (string item in numbers.Split(','))
                {
                    if (item.Trim().Length == 0)
                    {
                        continue;
                    }

                    string[] ends = item.Split('-');
                    VerseNumber from = ParseTypedNumber(book, chapter, ends[0]);
                    VerseNumber to = from;
                    if (ends.Length == 2 && from != null)
                    {
                        to = ParseTypedNumber(book, from.Verse == null ? null : from.Chapter, ends[1]);
                    }

                    if (to == null || ends.Length > 2)
                    {
                        return null;
                    }

                    ranges.Add(new VerseRange(from, to));
                    chapter = to.Verse == null ? null : to.Chapter;
                }
            }

            return ranges.Count > 0 ? ranges : null;
        }

        /// <summary>
        /// "c:v" (or "c.v") gives a verse; a bare number is a verse of the given chapter, or a
        /// chapter when none is given. Null when a part is not a positive number.
        /// </summary>
        private static VerseNumber ParseTypedNumber(int? book, int? chapter, string text)
        {
            string[] parts = text.Trim().TrimEnd('.').Split(':', '.');
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i].Trim(), out values[i]) || values[i] <= 0)
                {
                    return null;
                }
            }

            if (values.Length == 2)
            {
                return new VerseNumber(book, values[0], values[1]);
            }

            if (values.Length != 1)
            {
                return null;
            }

            return chapter == null ? new VerseNumber(book, values[0]) : new VerseNumber(book, chapter, values[0]);
        }

        /// <summary>
        /// Finds the book code for a typed name, ignoring case, spaces and dots.
        /// </summary>
        private static int? FindBookCode(string name)
        {
            Func<string, string> normalize = n => n == null ? "" : Regex.Replace(n, @"[\s.]", "").ToUpperInvariant();
            string key = normalize(name);

            BibleInfo leading = GetLeadingTranslation();
            if (leading != null && leading.BibleBooks != null)
            {
                BibleBook book = leading.BibleBooks.FirstOrDefault(b => normalize(b.ShortName) == key || normalize(b.FullName) == key);
                if (book != null && book.Code != null)
                {
                    return book.Code.Book;
                }
            }

            try
            {
                Collection<NameVersionList> nameVersions = new BookNameVersions().NameVersions;
                NameVersionList names = nameVersions == null ? null : nameVersions.FirstOrDefault(l => l.Any(n => normalize(n) == key));
                if (names != null)
                {
                    return names.BookNumber;
                }
            }
            catch (SourceReadingException)
            {
                // No alternative book names stored.
            }

            return null;
        }

        /// <summary>
        /// Delete source file
        /// </summary>
        public static void DeleteSourceFile(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // A rooted name is matched against the full SourcePath; otherwise only file names
                // are compared.
                if (Path.IsPathRooted(name))
                {
                    BibleInfo theBible = _cachedBibleList.FirstOrDefault(b => b.SourcePath.Equals(name, StringComparison.CurrentCultureIgnoreCase));
                    BibleManager.DeleteSourceFile(null, name);
                    if (theBible != null)
                    {
                        _cachedBibleList.Remove(theBible);
                    }
                    NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, theBible);
                }
                else
                {
                    BibleInfo theBible = _cachedBibleList.FirstOrDefault(b =>
                                Path.GetFileName(name).Equals(Path.GetFileName(b.SourcePath), StringComparison.CurrentCultureIgnoreCase));
                    if (theBible != null)
                    {
                        BibleManager.DeleteSourceFile(null, theBible.SourcePath);
                        _cachedBibleList.Remove(theBible);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, theBible);
                    }
                    else
                    {
                        // The manager appends ".btx" and searches the Bibles folder and its
                        // subfolders.
                        BibleManager.DeleteSourceFile(new Collection<string>
                        {
                            Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBIBLESFOLDER)
                        }, name);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, null);
                    }
                }
            }
        }

        /// <summary>
        /// Send notification about change
        /// </summary>
        internal static void NotifyNumberOfAvailableResourcesChanged(ResourceChangeType changeType, IStudyResource affecteeObject)
        {
            // Cleared before listeners run, so a listener that calls FindAvailableBibles gets a
            // fresh scan.
            _cachedBibleList.Clear();
            if (AvailableResourcesChanged != null)
            {
                AvailableResourcesChanged(new ResourcesChangedEventArgs(changeType, affecteeObject));
            }
        }

        #endregion

        public string Title { get; set; }
        public string Code { get; set; }
        public string Language { get; set; }
        public Version Version { get; set; }
        public string Type { get; set; }
        public string SourcePath { get; private set; }
        public string Copyright { get; set; }
        public string BibleInfoText { get; set; }
        public string VerseName { get; set; }
        public string ChapterName { get; set; }
        public string PsalmName { get; set; }
        public string AlternativeFontName { get; set; }
        public NumberingType NumberingType { get; set; }
        public Collection<BibleBook> BibleBooks { get; set; }
        public Collection<BibleBookGroup> BibleBookGroups { get; set; }
        public ExtendedPropertyCollection ExtendedProperties { get; private set; }

        /// <summary>
        /// The testament names have no column of their own; they are kept in the extended
        /// properties, so they are saved and read with the Bible.
        /// </summary>
        public string OldTestamentName
        {
            get { return GetExtendedProperty("OldTestamentName"); }
            set { SetExtendedProperty("OldTestamentName", value); }
        }

        public string NewTestamentName
        {
            get { return GetExtendedProperty("NewTestamentName"); }
            set { SetExtendedProperty("NewTestamentName", value); }
        }

        public string ApocryphaName
        {
            get { return GetExtendedProperty("ApocryphaName"); }
            set { SetExtendedProperty("ApocryphaName", value); }
        }

        public BibleInfo()
        {
            Type = "Bible";
            Version = new Version(1, 0, 0, 0);
            ExtendedProperties = new ExtendedPropertyCollection();
            BibleBooks = new Collection<BibleBook>();
            BibleBookGroups = new Collection<BibleBookGroup>();
        }

        public BibleInfo(string sourcePath) : this()
        {
            SourcePath = sourcePath;
        }

        private string GetExtendedProperty(string name)
        {
            return ExtendedProperties.Contains(name) ? ExtendedProperties[name] : null;
        }

        private void SetExtendedProperty(string name, string value)
        {
            if (ExtendedProperties.Contains(name))
            {
                ExtendedProperties[name] = value;
            }
            else
            {
                ExtendedProperties.Add(name, value);
            }
        }

        /// <summary>
        /// Saves the details, books and book groups. A new Bible (no SourcePath yet) gets the file
        /// root\Bibles\Code.btx, which must not exist yet: the verses of a file are never
        /// replaced by a save.
        /// </summary>
        public void SaveBibleInformation()
        {
            bool addNew = false;
            if (string.IsNullOrEmpty(SourcePath))
            {
                string sourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBIBLESFOLDER, Code + ".btx");
                if (File.Exists(sourcePath))
                {
                    throw new IOException(string.Format(Resources.BibleFileExistsException, sourcePath));
                }
                SourcePath = sourcePath;
                addNew = true;
            }

            BibleManager.SaveBibleInformation(this);
            NotifyNumberOfAvailableResourcesChanged(addNew ? ResourceChangeType.ResourceAdded : ResourceChangeType.ResourceChanged, this);
        }

        public void AddBibleVerses(Collection<VerseText> verses)
        {
            BibleManager.AddBibleVerses(SourcePath, verses);
        }

        public void UpdateVerse(VerseText verse)
        {
            BibleManager.UpdateBibleVerse(SourcePath, verse);
        }

        public void DeleteVerse(VerseNumber verseNumber)
        {
            BibleManager.DeleteVerse(SourcePath, verseNumber);
        }

        /// <summary>
        /// Verses of one chapter in order; null on a read error.
        /// </summary>
        public Collection<VerseText> ReadChapterText(VerseNumber chapterNumber)
        {
            return BibleManager.ReadChapter(this, chapterNumber);
        }

        public VerseText ReadBibleText(VerseNumber verseNumber)
        {
            return BibleManager.ReadVerse(this, verseNumber);
        }

        public Collection<VerseText> ReadBibleText(VerseRange verseRange)
        {
            return BibleManager.ReadVerseRange(this, verseRange);
        }

        /// <summary>
        /// Joins the verses of every range in order; a range giving null adds nothing.
        /// </summary>
        public Collection<VerseText> ReadBibleText(VerseRangeCollection verseRanges)
        {
            Collection<VerseText> result = new Collection<VerseText>();
            if (verseRanges != null)
            {
                foreach (VerseRange range in verseRanges)
                {
                    Collection<VerseText> rangeVerses = BibleManager.ReadVerseRange(this, range);
                    if (rangeVerses != null)
                    {
                        foreach (VerseText verse in rangeVerses)
                        {
                            result.Add(verse);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Never null: when this translation lacks the book or the chapter, the chapter has no
        /// book and no verses.
        /// </summary>
        public Chapter GetChapter(VerseNumber chapterNumber)
        {
            BibleBook book = BibleBooks == null ? null : BibleBooks.FirstOrDefault(b => b.Code != null && b.Code.Book == chapterNumber.Book);
            if (book == null)
            {
                return new Chapter(new VerseNumber(chapterNumber.Book, chapterNumber.Chapter, null), null);
            }

            book.Bible = this;
            if (book.ChapterCount < chapterNumber.Chapter)
            {
                // Past the book's last chapter: the book, which the views need, with no verses
                return new Chapter(new Collection<VerseText>(), new VerseNumber(chapterNumber.Book, chapterNumber.Chapter, null), book);
            }

            return book.GetChapter(chapterNumber.Chapter);
        }

        public Collection<VerseText> GetTextPartsByType(TextPartType textPartType)
        {
            return BibleManager.GetTextPartsByType(this, textPartType);
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
