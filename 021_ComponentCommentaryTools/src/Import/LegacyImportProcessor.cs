/*
 * Imports a legacy commentary file. ProcessFile reads the whole file and uses DeCodeString to map
 * control characters back to digits, "=" and line breaks. It then takes the title, code and
 * language from the first three lines, saves them as a new CommentaryInfo, reports them as one
 * step and hands the remaining text to ImportTextFile. ParseLocation turns the location prefix of
 * one comment into a VerseRangeCollection relative to a starting verse, and splits off the comment
 * text. Any exception is reported through ImportFinished as an error, or rethrown when no handler
 * is attached; success raises ImportFinished with a null message.
 */
using System;
using System.IO;

using Source.BibleData;
using Source.CommentaryData;
using Component.CommentaryTools.Properties;

namespace Component.CommentaryTools.Import
{
    public partial class LegacyImportProcessor : IImportProcessor
    {
        /// <summary>
        /// Set at the start of ProcessFile and read by ParseLocation, so ParseLocation depends on
        /// ProcessFile having set it first.
        /// </summary>
        private string CurrentCommentaryFilePath { get; set; }

        private const string GLOBALDICTIONARYFOLDER = "Cmnt";

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        #region IImportProcessor Members
        public void ProcessFile(string filePath, bool grouppedNumbering)
        {
            try
            {
                CurrentCommentaryFilePath = filePath.Trim();
                string idxFileName = Path.ChangeExtension(CurrentCommentaryFilePath, "idx");
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(idxFileName);

                string fileContents = File.ReadAllText(CurrentCommentaryFilePath);
                // Decoding happens before the header is read, so bell characters have already
                // become the "\r\n" breaks that the header parsing searches for.
                fileContents = DeCodeString(fileContents);

                string tmpStr = fileContents;
                int lineEndPos = tmpStr.IndexOf("\r\n");
                // Each header line is taken up to and including its "\r\n" and trimmed. A fixed
                // count of leading characters is then dropped: 6 for the title, 7 for the code and
                // 9 for the language.
                string tmpLine = tmpStr.Substring(0, lineEndPos + 2);
                string title = tmpLine.Trim().Substring(6);

                tmpStr = tmpStr.Substring(lineEndPos + 2);
                lineEndPos = tmpStr.IndexOf("\r\n");
                tmpLine = tmpStr.Substring(0, lineEndPos + 2);
                string code = tmpLine.Trim().Substring(7);

                tmpStr = tmpStr.Substring(lineEndPos + 2);
                lineEndPos = tmpStr.IndexOf("\r\n");
                tmpLine = tmpStr.Substring(0, lineEndPos + 2);
                string language = tmpLine.Trim().Substring(9);

                CommentaryInfo commentary = new CommentaryInfo();
                commentary.Title = title;
                commentary.Code = code;
                commentary.Language = language;
                // Called before the comment body is processed, so it runs even if the body later
                // fails.
                commentary.SaveCommentaryInfo();

                // Drops the third header line; what remains is the comment body.
                tmpStr = tmpStr.Substring(lineEndPos + 2);

                if (ImportStep != null)
                {
                    string statusMessageTemplate = "{0}\r\n{1}\r\n{2}\r\n";
                    string statusMessage = string.Format(statusMessageTemplate, title, code, language);
                    ImportStep(this, new ImportStepEventArgs(statusMessage, 0, false));
                }

                ImportTextFile(commentary, tmpStr, grouppedNumbering);

                if (ImportFinished != null)
                {
                    ImportFinished(this, new ImportFinishedEventArgs(null, false));
                }
            }
            catch (Exception ex)
            {
                if (ImportFinished != null)
                {
                    ImportFinished(this, new ImportFinishedEventArgs("Import failed, " + ex.Message, true));
                }
                else
                {
                    throw;
                }
            }
        }

        #endregion

        #region Private Methods
        private string DeCodeString(string sStr)
        {
            // 27==00
            // 27==0
            // 21==9
            // 22==8
            // 23==7
            // 24==6
            // 25==5
            // 26==4
            // 8==3
            // 13==2
            // 12==1
            // 7==line delimiter

            char ch27 = (char)27;
            // The two-character ESC+DEL pair must be replaced before the single ESC replacement.
            // Otherwise each ESC would already have become "0" and the DEL would remain. ESC DEL
            // gives "00", and a lone ESC gives "0".
            char chdel = (char)127;
            string delimiter = string.Format("{0}{1}", ch27, chdel);
            sStr = sStr.Replace(delimiter, "00");
            sStr = sStr.Replace((char)27, '0');
            sStr = sStr.Replace((char)21, '9');
            sStr = sStr.Replace((char)22, '8');
            sStr = sStr.Replace((char)23, '7');
            sStr = sStr.Replace((char)24, '6');
            sStr = sStr.Replace((char)25, '5');
            sStr = sStr.Replace((char)26, '4');
            sStr = sStr.Replace((char)8, '3');
            sStr = sStr.Replace((char)13, '2');
            sStr = sStr.Replace((char)12, '1');
            sStr = sStr.Replace("§","=");
            sStr = sStr.Replace("\a","\r\n");

            return sStr;
        }

        /// <summary>
        /// startLocation seeds every VerseNumber, and the numbers in the prefix of singleComment
        /// only overwrite verse or chapter fields of those copies. The prefix ends at the first
        /// space or "(". It is split on "-" into a start part, which is not parsed, and one or more
        /// end parts.
        /// </summary>
        private void ParseLocation(string startLocation, string singleComment, Comment comment, bool grouppedNumbering)
        {
            VerseRangeCollection verseRange = new VerseRangeCollection();
            int commentTextStartId = singleComment.IndexOfAny(new char[] { ' ', '('});
            // If no space or "(" is found, or one sits at position 0, the comment gets the single
            // verse startLocation and only its Location is set.
            if (commentTextStartId <= 0)
            {
                verseRange.Add(new VerseRange(new VerseNumber(startLocation)));
                comment.Location = verseRange;
                return;
            }

            string verseLocationString = singleComment.Substring(0, commentTextStartId);
            string[] locationParts = verseLocationString.Split('-');
            if (locationParts.Length == 2)
            {
                // One number sets the end verse: "3-5 text" gives startLocation through verse 5.
                // Two numbers set chapter and verse: "3-4:2" ends at 4:2. More numbers, as in
                // "3-5,7,9", give a range ending at verse 5 plus single verses 7 and 9.
                string[] partTo = locationParts[1].Split(new char[] {',', ':', '.', ';'}, StringSplitOptions.RemoveEmptyEntries);
                verseRange.Add(new VerseRange(new VerseNumber(startLocation), new VerseNumber(startLocation)));
                switch (partTo.Length)
                {
                    case 0:
                        break;
                    case 1:
                        verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[0]);
                        break;
                    case 2:
                        verseRange[verseRange.Count - 1].VerseTo.Chapter = int.Parse(partTo[0]);
                        verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[1]);
                        break;
                    default:
                        {
                            verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[0]);
                            for (int i = 1; i < partTo.Length; i++)
                            {
                                VerseNumber vnumber = new VerseNumber(startLocation);
                                vnumber.Verse = int.Parse(partTo[i]);
                                verseRange.Add(new VerseRange(vnumber));
                            }
                            break;
                        }
                }
            }
            else if (locationParts.Length == 1)
            {
                // With grouped numbering a single-part prefix is ignored and the comment is placed
                // at startLocation.
                if (grouppedNumbering)
                {
                    verseRange.Add(new VerseRange(new VerseNumber(startLocation)));
                }
                else
                {
                    string[] parts = locationParts[0].Split(new char[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var part in parts)
                    {
                        verseRange.Add(new VerseRange(new VerseNumber(startLocation)));
                        int verse;
                        // Each numeric part becomes a one-verse range in the chapter of
                        // startLocation, so "4,6" gives verses 4 and 6. A non-numeric part keeps
                        // its range at startLocation and sets commentTextStartId to 0, so the
                        // whole text, prefix included, becomes the comment text.
                        if (int.TryParse(part, out verse))
                        {
                            verseRange[verseRange.Count - 1].VerseFrom.Verse = verse;
                            verseRange[verseRange.Count - 1].VerseTo.Verse = verse;
                        }
                        else
                        {
                            commentTextStartId = 0;
                        }
                    }
                }
            }
            else
            {
                verseRange.Add(new VerseRange(new VerseNumber(startLocation), new VerseNumber(startLocation)));
                // Handles several dashes. For "1-3,5-7" the part "3,5" ends the first range at 3
                // and opens a new one from 5, then "7" ends it, giving startLocation..3 and 5..7.
                for (int i = 1; i < locationParts.Length; i++)
                {
                    string[] partTo = locationParts[i].Split(new char[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    switch (partTo.Length)
                    {
                        case 0:
                            break;
                        case 1:
                            verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[0]);
                            break;
                        case 2:
                            verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[0]);
                            verseRange.Add(new VerseRange(new VerseNumber(startLocation), new VerseNumber(startLocation)));
                            verseRange[verseRange.Count - 1].VerseFrom.Verse = int.Parse(partTo[1]);
                            break;
                        default:
                            {
                                verseRange[verseRange.Count - 1].VerseTo.Verse = int.Parse(partTo[0]);
                                for (int j = 1; j < partTo.Length; j++)
                                {
                                    VerseNumber vnumber = new VerseNumber(startLocation);
                                    vnumber.Verse = int.Parse(partTo[j]);
                                    verseRange.Add(new VerseRange(vnumber));
                                }
                                break;
                            }
                    }
                }
            }

            // Removes the location prefix, which runs up to commentTextStartId; with 0 nothing is
            // removed.
            singleComment = singleComment.Substring(commentTextStartId).Trim();

            comment.CommentText = singleComment;

            {
                int Pos2 = 0;
                // Applies only to file paths containing "7A" (ignoring case, not at position 0).
                // The text is split at the first " – " or, failing that, " - ". A separator found
                // after position 0 and before position 200 divides title from text, so "Grace –
                // text" gives title "Grace" and text "text". The +3 skips the three-character
                // separator.
                if (CurrentCommentaryFilePath.IndexOf("7A", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    Pos2 = singleComment.IndexOf(" – ");   // en dash
                    if (Pos2 == -1)
                    {
                        Pos2 = singleComment.IndexOf(" - ");
                    }
                    if (Pos2 > 0 && Pos2 < 200)
                    {
                        comment.CommentText = singleComment.Substring(Pos2 + 3).Trim();
                        comment.CommentTitle = singleComment.Substring(0, Pos2).Trim();
                    }
                }

                // Location is assigned on every path that reaches here, after the text fields.
                comment.Location = verseRange;
            }

        }

        #endregion
    }
}
