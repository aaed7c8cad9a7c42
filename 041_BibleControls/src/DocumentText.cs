using System.Collections.Generic;
using System.Text;
using System.Windows.Documents;

namespace Bible.Controls
{
    /// <summary>
    /// The plain text of a FlowDocument together with the positions its characters come from.
    /// Text runs are taken as they are; each paragraph end and each line break adds "\r\n".
    /// GetText, TextPointerTranslator and RtfFindAndReplaceManager all read the text through this
    /// class, so an offset in one is the same character in the others.
    /// </summary>
    internal class DocumentText
    {
        /// <summary>
        /// One piece of the text: a text run of the document, or a "\r\n" that stands for a break.
        /// </summary>
        private class Segment
        {
            public int Start;
            public int Length;
            public bool IsText;
            /// <summary>
            /// Before the first character (for a break: the position where the break is).
            /// </summary>
            public TextPointer StartPointer;
            /// <summary>
            /// After the last character; it sticks to that character when the document changes.
            /// </summary>
            public TextPointer EndPointer;
        }

        private readonly List<Segment> _segments = new List<Segment>();
        private readonly TextPointer _contentEnd;

        public string Text { get; private set; }

        public DocumentText(FlowDocument document)
        {
            _contentEnd = document.ContentEnd;
            StringBuilder text = new StringBuilder();
            TextPointer position = document.ContentStart;

            while (position != null)
            {
                switch (position.GetPointerContext(LogicalDirection.Forward))
                {
                    case TextPointerContext.None:
                        position = null;
                        continue;

                    case TextPointerContext.Text:
                        string run = position.GetTextInRun(LogicalDirection.Forward);
                        Segment segment = new Segment
                        {
                            Start = text.Length,
                            Length = run.Length,
                            IsText = true,
                            StartPointer = position.GetPositionAtOffset(0, LogicalDirection.Forward),
                            EndPointer = position.GetPositionAtOffset(run.Length, LogicalDirection.Backward)
                        };
                        _segments.Add(segment);
                        text.Append(run);
                        position = segment.EndPointer;
                        continue;

                    case TextPointerContext.ElementStart:
                        if (position.GetAdjacentElement(LogicalDirection.Forward) is LineBreak)
                        {
                            AddBreak(text, position);
                        }
                        break;

                    case TextPointerContext.ElementEnd:
                        if (position.GetAdjacentElement(LogicalDirection.Forward) is Paragraph)
                        {
                            AddBreak(text, position);
                        }
                        break;
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
            Text = text.ToString();
        }

        private void AddBreak(StringBuilder text, TextPointer position)
        {
            _segments.Add(new Segment { Start = text.Length, Length = 2, IsText = false, StartPointer = position, EndPointer = position });
            text.Append("\r\n");
        }

        /// <summary>
        /// Maps an offset in Text to a position in the document, or null when it is out of range.
        /// An offset between two pieces of text is the start of the following text, unless
        /// atEndOfPrecedingText asks for the end of the preceding one. countFromEnd counts within
        /// a run from its end, which stays right when the document was changed before the offset
        /// (counting from the start stays right when it was changed after the offset).
        /// </summary>
        public TextPointer GetPointer(int offset, bool atEndOfPrecedingText, bool countFromEnd)
        {
            if (offset < 0 || offset > Text.Length)
            {
                return null;
            }
            // The text that ends exactly at the offset, if any.
            Segment preceding = null;
            foreach (Segment segment in _segments)
            {
                if (segment.Start > offset)
                {
                    break;
                }
                int segmentEnd = segment.Start + segment.Length;
                if (segment.IsText)
                {
                    if (offset < segmentEnd)
                    {
                        return countFromEnd
                            ? segment.EndPointer.GetPositionAtOffset(offset - segmentEnd, LogicalDirection.Forward)
                            : segment.StartPointer.GetPositionAtOffset(offset - segment.Start, LogicalDirection.Forward);
                    }
                    preceding = (offset == segmentEnd) ? segment : null;
                    if (preceding != null && atEndOfPrecedingText)
                    {
                        break;
                    }
                }
                else
                {
                    if (offset == segment.Start)
                    {
                        return preceding != null ? GetEndPointer(preceding, countFromEnd) : segment.StartPointer;
                    }
                    if (offset < segmentEnd)
                    {
                        // Between the two characters of a break: the break's own position.
                        return segment.StartPointer;
                    }
                    preceding = null;
                }
            }
            if (preceding != null)
            {
                return GetEndPointer(preceding, countFromEnd);
            }
            return offset == Text.Length ? _contentEnd : null;
        }

        private static TextPointer GetEndPointer(Segment segment, bool countFromEnd)
        {
            return countFromEnd ? segment.EndPointer : segment.StartPointer.GetPositionAtOffset(segment.Length, LogicalDirection.Backward);
        }
    }
}
