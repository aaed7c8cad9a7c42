/*
 * Reads and writes delimited text with a configurable quote character and delimiter.
 * ParseQuotedStrings walks a line one character at a time, keeps delimiters that fall inside a
 * quoted field, and passes each finished field to extractQuotedStr. extractQuotedStr strips the
 * enclosing quotes and unescapes doubled quotes. Both fromCSV overloads rely on
 * ParseQuotedStrings, while toCSV goes the other way through QuoteStr. Line numbers of failed
 * parses collect in lineErrors for the life of the instance.
 */
namespace Bible.Module.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;

    internal class CsvOperation
    {
        /// <summary>
        /// Default quote character; ParseQuotedStrings uses its QuteChar argument for the
        /// character tests there.
        /// </summary>
        private char QuoteChar = '"';
        
        #region Methodes

        /// <summary>
        /// Extracts the quoted string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="QuoteChar">The quote char.</param>
        /// <returns></returns>
        private string extractQuotedStr(string value, char QuoteChar)
        {
            string tmp = "";
            int foundquote = 0;
            // Empty values and values that do not start with the quote character are returned
            // unchanged.
            if (value == "")
                return value;
            if (value[0] != QuoteChar)
                return value;
            // The loop skips the first and last characters, taken as the enclosing quotes. Inside,
            // quotes are counted and every second one is written out, so the inner text a""b
            // yields a"b.
            for (int i = 1; i < (value.Length - 1); i++)
            {
                if (value[i] == QuoteChar)
                {
                    foundquote++;
                    if (foundquote == 2)
                    {
                        tmp += QuoteChar;
                        foundquote = 0;
                    }
                }
                else
                {
                    tmp += value[i];
                }
            }
            return tmp;
        }

        /// <summary>
        /// Wraps the value in quotes only when it holds a space, a quote or the delimiter, doubling
        /// each inner quote: a"b becomes "a""b".
        /// </summary>
        private string QuoteStr(string value, char QuoteChar, char Delimiter)
        {
            if (value.Contains(" ") || value.Contains(QuoteChar) || value.Contains(Delimiter))
            {
                string tmp = QuoteChar.ToString();
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == QuoteChar)
                        tmp += QuoteChar;
                    tmp += value[i];
                }
                return tmp + QuoteChar;
            }
            return value;
        }

        /// <summary>
        /// Line numbers, as passed to ParseQuotedStrings, of lines whose parsing threw. The
        /// single-string fromCSV records 0, and the stream overload records 1-based numbers.
        /// </summary>
        List<int> lineErrors = new List<int>();

        /// <summary>
        /// Splits one line into fields. Empty fields between delimiters are kept, and the last
        /// field is always added, even when empty, so the result holds at least one item.
        /// </summary>
        public StringCollection ParseQuotedStrings(string toPerse, char QuteChar, char Delimiter, int line)
        {
            char QuoteChar = QuteChar;
            StringCollection result = new StringCollection();
            string currentString = "";
            bool insideQuotedString = false;
            try
            {
                // Example with , and ": for a,"b,c",d the quote after the first comma opens a
                // field, so the next comma is kept. The quote before ,d closes that field, giving
                // the fields a, b,c and d.
                for (int i = 0; i < toPerse.Length; i++)
                {
                    if ((toPerse[i] != QuoteChar) & (toPerse[i] != Delimiter)) currentString += toPerse[i];
                    else if (toPerse[i] == Delimiter)
                    {
                        if (!insideQuotedString)
                        {
                            string stringToAdd = extractQuotedStr(currentString, QuoteChar);
                            result.Add(stringToAdd);
                            currentString = "";
                        }
                        else currentString += toPerse[i];
                    }
                    else
                    {
                        // A quote opens a quoted field only at the start of the line or right
                        // after a delimiter.
                        if ((toPerse[i] == QuoteChar) && (i == 0 || toPerse[i - 1] == Delimiter))
                        {
                            insideQuotedString = true;
                            currentString += toPerse[i];
                        }
                        else
                        {
                            // A quote anywhere else closes the field only when it is the last
                            // character or is followed by the delimiter. Any other quote, such as
                            // one half of a doubled quote, is kept for extractQuotedStr to
                            // unescape.
                            if ((toPerse[i] == QuoteChar) & (i == toPerse.Length - 1)) currentString += toPerse[i];
                            else
                                if ((toPerse[i] == QuoteChar) & (toPerse[i + 1] == Delimiter))
                                {
                                    insideQuotedString = false;
                                    currentString += toPerse[i];
                                }
                                else
                                    if (toPerse[i] == QuoteChar) currentString += toPerse[i];
                                    else
                                        if (toPerse[i] == Delimiter) currentString += toPerse[i];
                        }
                    }
                }
            }
            catch
            {
                // On an exception, such as a null line, the line number is recorded and the fields
                // gathered so far are still returned, plus the final one.
                lineErrors.Add(line);
            }
            // The last field has no trailing delimiter, so it is added after the loop.
            result.Add(extractQuotedStr(currentString, QuoteChar));
            currentString = "";
            return result;
        }

        public string[] fromCSV(string csvList, char QuoteChar, char Delimiter)
        {
            StringCollection strs = new StringCollection();
            // The whole string is parsed as one line, so line breaks stay inside fields.
            strs = ParseQuotedStrings(csvList, QuoteChar, Delimiter, 0);
            string[] strReturn = new string[strs.Count];
            strs.CopyTo(strReturn, 0);
            return strReturn;
        }

        public List<StringCollection> fromCSV(StreamReader CsvStream, char QuoteChar, char Delimiter)
        {
            string strTemp;
            int lines = 0;
            List<StringCollection> result = new List<StringCollection>();
            // Each physical line is parsed on its own, so a quoted field spanning lines is split
            // across records.
            while ((strTemp = CsvStream.ReadLine()) != null)
            {
                lines++;
                result.Add((ParseQuotedStrings(strTemp, QuoteChar, Delimiter, lines)));
            }
            return (result);
        }

        public string toCSV(string[] textlines, char QuoteChar, char Delimiter)
        {
            string strLine = "";
            foreach (string textBlock in textlines)
                strLine += QuoteStr(textBlock, QuoteChar, Delimiter) + Delimiter;
            // Every field is followed by the delimiter, so the final one is removed, and an empty
            // array gives an empty string. Example with , and ": a b and c give "a b",c.
            if (strLine.Length > 0)
                strLine = strLine.Remove(strLine.Length - 1);
            return strLine;
        }

        #endregion Methodes

    }
}
