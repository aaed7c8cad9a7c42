using System;

using Source.CommentaryData;
using Component.CommentaryTools.Properties;

namespace Component.CommentaryTools.Import
{
    public partial class LegacyImportProcessor
    {
        /// <summary>
        /// Reads the decoded body after the header: each line longer than 10 characters is
        /// "location=text", where location is a BBBCCCVVV code and text starts with the verse
        /// spec read by ParseLocation. Every line becomes one comment.
        /// </summary>
        private void ImportTextFile(CommentaryInfo commentary, string source, bool grouppedNumbering)
        {
            // The "\r\n" produced by decoding is reduced to "\n" before splitting.
            source = source.Replace("\r", "");

            string[] lines = source.Split('\n');
            int linesCount = lines.Length;

            for (int i = 0; i < linesCount; i++)
            {
                if (lines[i].Length > 10)
                {
                    string[] lineParts = lines[i].Split(new char[] { '=' }, 2);
                    // The text is set before ParseLocation, which leaves it unset when the line
                    // has no verse spec.
                    Comment comment = new Comment { CommentText = lineParts.Length > 1 ? lineParts[1] : null };
                    try
                    {
                        ParseLocation(lineParts[0], comment.CommentText, comment, grouppedNumbering);
                    }
                    catch (Exception ex)
                    {
                        string eMessage = string.Format(Resources.LineProcessingLocationParsingError, i, lines[i]);
                        if (ImportStep != null)
                        {
                            ImportStep(this, new ImportStepEventArgs(eMessage, (i * 100) / linesCount, true));
                        }
                        throw new ApplicationException(eMessage, ex);
                    }

                    commentary.AddComment(comment);
                }

                // Progress is reported only every 50 lines, to limit UI updates.
                if (i % 50 == 0 && ImportStep != null)
                {
                    ImportStep(this, new ImportStepEventArgs(null, (i * 100) / linesCount, false));
                }
            }
        }
    }
}
