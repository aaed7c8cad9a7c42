/*
 * Imports a Bible stored as several files that share one base name. The .bnf config supplies the
 * header and book list, an optional .tin file replaces the description, and the .trn file holds
 * encoded verse lines. The header is saved, the verses are decoded and added in one batch, and the
 * header is saved again. Any failure ends in ImportFinished with IsError set.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

using Bible.Common;

using Component.BibleTools.Properties;

using Source.BibleData;
using Source.BibleData.Verses;

namespace Component.BibleTools.Import
{
    public class LegacyImportProcessor: IImportProcessor
    {
        #region IImportProcessor Members

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        public void ProcessFile(string filePath)
        {
            try
            {
                var fileContent = File.ReadAllText(filePath);

                string bibleFileName = Path.GetFileNameWithoutExtension(filePath);

                string sourceFile = "";

                var newBible = ParseConfigFile(fileContent, ref sourceFile);

                // The description file is optional; any error while reading it is ignored and the
                // import goes on.
                string textFilePath = Path.ChangeExtension(filePath, "tin");
                if (File.Exists(textFilePath))
                {
                    try
                    {
                        var textFileContent = File.ReadAllText(textFilePath);
                        newBible.BibleInfoText = textFileContent;
                    }
                    catch 
                    {}
                }

                newBible.Version = new Version(1, 10, 0, 0);

                newBible.SaveBibleInformation();
                CommonFunctions.DoEvents();

                this.ImportTextFile(newBible, Path.ChangeExtension(filePath, "trn"));

                newBible.SaveBibleInformation();

            ImportFinished(this, new ImportFinishedEventArgs(String.Format(Resources.ImportedBibleTextFromText, filePath), false));
        }
        catch (Exception)
        {
            ImportFinished(this, new ImportFinishedEventArgs(String.Format(Resources.ImportFailedTextError, filePath), true));
        }
    }

    #endregion

    private void ImportTextFile(BibleInfo bible, string source)
    {
        string fileSource = source;

        var verses = new Collection<VerseText>();
        StreamReader streamReader = null;

        try
        {
            // Verses are read with Encoding.Default, while the config is read by File.ReadAllText
            // with its own encoding detection.
            streamReader = new StreamReader(fileSource, System.Text.Encoding.Default);

            string bibleText = streamReader.ReadToEnd();

            // Decoding must come before splitting, because record breaks only appear once the 0x07
            // characters are turned into line breaks.
            bibleText = DeCodeString(bibleText);

            bibleText.Trim();

            // Decoding has already turned every original 0x0D into '2', so any CR left here came
            // from 0x07. Removing CRs leaves LF as the only separator.
            bibleText = bibleText.Replace("\r", "");

            string[] sStr = bibleText.Split('\n');
            int numOfVerse = sStr.Length;

            for (int i = 0; i < numOfVerse; i++)
            {
                // Lines of 10 characters or fewer, such as blank lines, are skipped. A longer line
                // must contain '=' or indexing [1] throws and fails the import. Text after a
                // second '=' is dropped.
                if (sStr[i].Length > 10)
                {
                    string[] sStr2 = sStr[i].Split('=');
                    // sStr2[0] - VerseNumber {KEY}

                    var newVerse = new VerseText(bible, new VerseNumber(sStr2[0]), sStr2[1]);

                    verses.Add(newVerse);
                }

                // Progress is reported every 50 lines. For example, 1000 lines give 0, 5, 10 and
                // so on up to 95.
                if (i % 50 == 0)
                {
                    if (ImportStep != null)
                    {
                        ImportStep(this, new ImportStepEventArgs(null, (i * 100) / numOfVerse, false));
                    }
                }
            }

            bible.AddBibleVerses(verses);
        }
        finally
        {
            // The reader is closed even when parsing throws. The exception still reaches
            // ProcessFile's catch.
            if (streamReader != null)
            {
                streamReader.Close();
            }
        }
    }

    #region Decoding text function

    private string DeCodeString(string sStr)
    {
        char cMark = (char)0x1B; // ESC
        char cMark2 = (char)0x7f; // DEL
        string bMark = "" + cMark + cMark2;
        // The ESC+DEL pair must be replaced before lone ESC; otherwise the ESC would become '0'
        // first and the pair would never match.
        sStr = sStr.Replace(bMark, "00");
        sStr = sStr.Replace((char)0x1B, '0');
        sStr = sStr.Replace((char)0x15, '9');
        sStr = sStr.Replace((char)0x16, '8');
        sStr = sStr.Replace((char)0x17, '7');
        sStr = sStr.Replace((char)0x18, '6');
        sStr = sStr.Replace((char)0x19, '5');
        sStr = sStr.Replace((char)0x1A, '4');
        sStr = sStr.Replace((char)0x08, '3');
        sStr = sStr.Replace((char)0x0D, '2');
        sStr = sStr.Replace((char)0x0C, '1');
        sStr = sStr.Replace("§", "=");
        sStr = sStr.Replace("\x07", "\r\n");
        return sStr;
    }

    #endregion

    private BibleInfo ParseConfigFile(string fileContent, ref string sourceFile)
    {
        fileContent = fileContent.Replace("\r", "");
        string[] bibleConfigFileLines = fileContent.Split('\n');

        BibleInfo bibleInfo = new BibleInfo();

        bool bBooks = false;
        bool bLangNames = false;
        bool bBiblia = false;
        int nBookCounter = -1;

        foreach (string lineOfConfigFile in bibleConfigFileLines)
        {
            if (lineOfConfigFile.Trim() == "[BOOKS]")
            {
                bBooks = true;
                bLangNames = false;
                bBiblia = false;
            }
            else if (lineOfConfigFile.Trim() == "[LANG_NAMES]")
            {
                bBooks = false;
                bLangNames = true;
                bBiblia = false;
            }
            else if (lineOfConfigFile.Trim() == "[BIBLIA]")
            {
                bBooks = false;
                bLangNames = false;
                bBiblia = true;
            }

            if (bLangNames)
            {
                string[] saBookData = lineOfConfigFile.Split('=');
                switch (saBookData[0])
                {
                    case "LANG_VERSE":
                        bibleInfo.VerseName = saBookData[1];
                        break;
                    case "LANG_CHAPTER":
                        bibleInfo.ChapterName = saBookData[1];
                        break;
                    case "LANG_PSALM":
                        bibleInfo.PsalmName = saBookData[1];
                        break;
                    case "LANG_OLDTEST":
                        bibleInfo.OldTestamentName = saBookData[1];
                        break;
                    case "LANG_NEWTEST":
                        bibleInfo.NewTestamentName = saBookData[1];
                        break;
                    case "LANG_APOCRYPHA":
                        bibleInfo.ApocryphaName = saBookData[1];
                        break;
                    case "LANG_NUMB_TYPE":
                        // Only "0" means Arabic; any other value gives Roman numbering.
                        if (saBookData[1] == "0")
                        {
                            bibleInfo.NumberingType = NumberingType.Arabic;
                        }
                        else
                        {
                            bibleInfo.NumberingType = NumberingType.Roman;
                        }
                        break;
                }
            }

            if (bBiblia)
            {
                string[] saBookData = lineOfConfigFile.Split('=');
                switch (saBookData[0])
                {
                    case "tlumaczenie":
                        bibleInfo.Title = saBookData[1];
                        break;
                    case "skrot":
                        bibleInfo.Code = saBookData[1];
                        break;
                    case "jezyk":
                        bibleInfo.Language = saBookData[1];
                        break;
                    case "plik":
                        sourceFile = saBookData[1];
                        break;
                    case "copyright":
                        if (saBookData.Length > 1)
                        {
                            // A literal backslash-n in the value becomes a real line break.
                            bibleInfo.Copyright = saBookData[1].Replace("\\n", "\r\n");
                        }
                        break;
                }
            }

            if (bBooks)
            {
                // Book lines are split on '=' and ','. For example, "2=Exodus,Ex,a,40" gives full
                // name Exodus, short name Ex and 40 chapters; field [3] is not read.
                if (!lineOfConfigFile.StartsWith("BOOKCOUNT"))
                {
                    string[] saBookData = lineOfConfigFile.Split(new char[] { '=', ',' });
                    if (saBookData[0] == "1")
                    {
                        // A line numbered 1 starts counting. Before it the counter is -1, so no
                        // line matches. After it, books must follow as 2, 3 and so on, and a gap
                        // means no later book is accepted.
                        nBookCounter = 1;
                    }

                    if (saBookData.Length > 0)
                    {
                        if (nBookCounter.ToString() == saBookData[0])
                        {
                            var book = new BibleBook();
                            // Books 1 to 39 are Old Testament, 40 to 66 New Testament, and any
                            // later number Apocrypha.
                            if (nBookCounter <= 39)
                            {
                                book.GroupTypeName = BibleBookGroup.OldTestamentGroupTypeName;
                            }
                            else if (nBookCounter <= 66)
                            {
                                book.GroupTypeName = BibleBookGroup.NewTestamentGroupTypeName;
                            }
                            else
                            {
                                book.GroupTypeName = BibleBookGroup.ApocryphaGroupTypeName;
                            }

                            book.FullName = saBookData[1];
                            book.ShortName = saBookData[2];
                            book.ChapterCount = int.Parse(saBookData[4]);
                            book.Code = new VerseNumber(nBookCounter, 0, 0);

                            bibleInfo.BibleBooks.Add(book);

                            if (ImportStep != null)
                            {
                                // Each accepted book is reported as "number, tab, name" with 0
                                // percent progress.
                                ImportStep(this, new ImportStepEventArgs($"{nBookCounter}\t{book.FullName}", 0, false));
                            }

                            nBookCounter += 1;
                        }
                    }
                }
            }
        }

        return bibleInfo;
    }
}
}
