using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace Bible.Controls.RTFtools
{
    /// <summary>
    /// Finds regular expression matches in a FlowDocument one after the other. A match may run
    /// over several runs (for example a quote that holds differently formatted words). The caller
    /// may format each range it gets before asking for the next one.
    /// </summary>
    public class RtfFindAndReplaceManager
    {
        private readonly FlowDocument _document;
        private DocumentText _documentText;
        /// <summary>
        /// Offset in the document text where the next search starts.
        /// </summary>
        private int _nextSearchStart;

        public RtfFindAndReplaceManager(FlowDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Returns the range of the next match after the previous one, or null when there is none.
        /// Empty matches are skipped.
        /// </summary>
        public TextRange FindNext(Regex regex)
        {
            if (_documentText == null)
            {
                // Read once: formatting the found ranges changes no text, and positions are
                // counted from the end of each run, which formatting earlier in the run leaves
                // alone.
                _documentText = new DocumentText(_document);
            }

            while (_nextSearchStart <= _documentText.Text.Length)
            {
                Match match = regex.Match(_documentText.Text, _nextSearchStart);
                if (match.Success == false)
                {
                    break;
                }
                _nextSearchStart = match.Index + (match.Length > 0 ? match.Length : 1);
                if (match.Length == 0)
                {
                    continue;
                }
                TextPointer start = _documentText.GetPointer(match.Index, false, true);
                TextPointer end = _documentText.GetPointer(match.Index + match.Length, true, true);
                if (start != null && end != null)
                {
                    return new TextRange(start, end);
                }
            }
            _nextSearchStart = _documentText.Text.Length + 1;
            return null;
        }
    }
}
