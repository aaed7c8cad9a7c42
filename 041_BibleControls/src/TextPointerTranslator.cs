using System.Windows.Documents;

namespace Bible.Controls
{
    /// <summary>
    /// Maps a character offset in the plain text of a document (the text that
    /// BibleRichTextBox.GetText returns) to a position in that document. The text is read when
    /// the translator is made, so make a new one after the document has changed.
    /// </summary>
    public class TextPointerTranslator
    {
        private readonly DocumentText _documentText;

        public TextPointerTranslator(FlowDocument document)
        {
            _documentText = new DocumentText(document);
        }

        /// <summary>
        /// Returns the position of the character at charOffset, or null when the offset lies
        /// outside the text. An offset between two runs is the start of the following run;
        /// atEndOfPrecedingRun makes it the end of the preceding run instead, which suits the end
        /// of a range.
        /// </summary>
        public TextPointer GetTextPointer(int charOffset, bool atEndOfPrecedingRun)
        {
            return _documentText.GetPointer(charOffset, atEndOfPrecedingRun, false);
        }
    }
}
