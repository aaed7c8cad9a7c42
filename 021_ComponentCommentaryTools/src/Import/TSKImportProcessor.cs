/*
 * Imports a tab-separated commentary file under fixed title, code and language values. ProcessFile
 * saves the commentary info, reports it as a step and passes the file text to ImportTextFile,
 * which turns each usable line into a Comment. The first column is parsed as a location. The
 * second is cleaned by PrepareCommentText, which also rewrites inline <u> references through the
 * parsed verse ranges. Progress goes out through ImportStep and the outcome through
 * ImportFinished, with the same rethrow-when-unsubscribed rule as the legacy processor.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

using Source.BibleData;
using Source.CommentaryData;
using Component.CommentaryTools.Properties;

namespace Component.CommentaryTools.Import
{
    public class TSKImportProcessor : IImportProcessor
    {
        #region IImportProcessor Members
        public void ProcessFile(string filePath, bool grouppedNumbering)
        {
            try
            {
                CurrentCommentaryFilePath = filePath.Trim();
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(CurrentCommentaryFilePath);

                string fileContents = File.ReadAllText(CurrentCommentaryFilePath);

                CommentaryInfo commentary = new CommentaryInfo();
                commentary.Title = "Treasury of Scripture Knowledge";
                commentary.Code = "TSK";
                commentary.Language = "en";
                commentary.SaveCommentaryInfo();

                if (ImportStep != null)
                {
                    string statusMessageTemplate = "{0}\r\n{1}\r\n{2}\r\n";
                    string statusMessage = string.Format(statusMessageTemplate, commentary.Title, commentary.Code, commentary.Language);
                    ImportStep(this, new ImportStepEventArgs(statusMessage, 0, false));
                }

                ImportTextFile(commentary, fileContents);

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
        private string CurrentCommentaryFilePath { get; set; }

        private const string GLOBALDICTIONARYFOLDER = "Cmnt";

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        private void ImportTextFile(CommentaryInfo commentary, string source)
        {
            source.Trim();
            source = source.Replace("\r", ""); // Remove extra \r to avoid \r\r\n

            string[] lines = source.Split('\n');
            int linesCount = lines.Length;

            for (int i = 0; i < linesCount; i++)
            {
                string line = lines[i];

                // Lines of 10 characters or fewer, including blank ones, are skipped; only the
                // first two tab-separated columns are used.
                if (lines[i].Length > 10)
                {
                    string[] lineParts = lines[i].Split('\t');
                    #region Process line
                    // Process line
                    if (lineParts.Length > 1)
                    {
                        string commentLocation = lineParts[0];

                        List<string> versionsAvailability = new List<string>();

                        VerseRangeCollection vrc = BibleInfo.ParseTypedVerseText(commentLocation);
                        // With an ImportStep subscriber, a location that fails to parse is
                        // reported as an error step with the line index and text, then thrown.
                        // ProcessFile catches it and raises ImportFinished as a failure, so the
                        // import stops at that line.
                        if (vrc == null)
                        {
                            if (ImportStep != null)
                            {
                                string eMessage = string.Format(Resources.LineProcessingLocationParsingError, i, lineParts[0]);
                                ImportStep(this, new ImportStepEventArgs(eMessage, (i * 100) / linesCount, true));
                                throw new ApplicationException(eMessage);
                            }
                        }

                        commentary.AddComment(new Comment()
                        {
                            Location = vrc,
                            CommentText = PrepareCommentText(lineParts[1], i, linesCount)
                        });
                    }
                    #endregion
                }

                if (i % 50 == 0)
                {
                    if (ImportStep != null)
                    {
                        ImportStep(this, new ImportStepEventArgs(null, (i * 100) / linesCount, false));
                    }
                }
            }
        }

        /// <summary>
        /// Matches an underlined run made only of letters, digits, underscore, hyphen, colon,
        /// comma, semicolon, period and space; one instance serves every call.
        /// </summary>
        Regex bibleTextRegExp = new Regex("<u>[a-zA-Z0-9_\\-:,;. ]*</u>");
        /// <summary>
        /// Strips &lt;i&gt;, &lt;gu&gt; and &lt;hu&gt; tags and turns &lt;br&gt; into "\r\n" before
        /// the references are rewritten; lineId and lineCount only feed the error report.
        /// </summary>
        private string PrepareCommentText(string text, int lineId, int lineCount)
        {
            text = text.Replace("<i>", "");
            text = text.Replace("</i>", "");
            text = text.Replace("<gu>", "");
            text = text.Replace("</gu>", "");
            text = text.Replace("<hu>", "");
            text = text.Replace("</hu>", "");
            text = text.Replace("<br>", "\r\n");

            MatchCollection matches = bibleTextRegExp.Matches(text);
            foreach (Match m in matches)
            {
                string verseLocation = m.Value; // "JN5:4"
                verseLocation = verseLocation.Replace("<u>", "");
                verseLocation = verseLocation.Replace("</u>", "");
                // Underscores become spaces before parsing, so "<u>1_JN5:4</u>" becomes "1 JN5:4".
                verseLocation = verseLocation.Replace("_", " ");
                VerseRangeCollection vrc = BibleInfo.ParseTypedVerseText(verseLocation);
                if (vrc == null)
                {
                    if (ImportStep != null)
                    {
                        string eMessage = string.Format(Resources.LineProcessingLocationParsingError, lineId, verseLocation);
                        ImportStep(this, new ImportStepEventArgs(eMessage, (lineId * 100) / lineCount, true));
                        throw new ApplicationException(eMessage);
                    }
                }
                // string.Replace rewrites every occurrence of the matched text. A reference
                // repeated in one comment is therefore fully replaced on its first match, and
                // later matches find nothing to change.
                text = text.Replace(m.Value, vrc.ToString());
            }

            return text;
        }

        #endregion
    }

    /// <summary>
    /// Carries the result of one import. Both processors pass a null message on success, and
    /// "Import failed, " plus the exception message on error. Properties are set only through the
    /// constructor.
    /// </summary>
    public class ImportFinishedEventArgs
    {
        public string Message { get; private set; }
        public bool IsError { get; private set; }

        public ImportFinishedEventArgs() { }
        public ImportFinishedEventArgs(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }
    }

    /// <summary>
    /// ProgressPercentage is a double, but both processors pass integer percentages. Message is
    /// null for progress-only reports. IsError marks a location parse failure, which the window's
    /// step handler does not read.
    /// </summary>
    public class ImportStepEventArgs
    {
        public string Message { get; private set; }
        public double ProgressPercentage { get; private set; }
        public bool IsError { get; private set; }

        public ImportStepEventArgs() { }
        public ImportStepEventArgs(string message, double progressPercentage, bool isError)
        {
            Message = message;
            ProgressPercentage = progressPercentage;
            IsError = isError;
        }
    }
}
