/*
 * Holds one text item of a chapter, either text or binary data with a name and a type. It derives
 * its location from the parent chapter's sequence number and the parent book's code.
 */
using Source.BookData.Data;
using System;

namespace Source.BookData
{
    public class ChapterText : IBookLocalizable
    {
        #region Properties

        public Guid Id { get; internal set; }

        public int SequenceNo { get; internal set; }

        public string Text { get; set; }

        public byte[] Data { get; set; }

        public string DataName { get; set; }

        public BookTextType Type { get; set; }


        private BookLocation _textLocationCode = null;
        public BookLocation ResourceLocation
        {
            get
            {
                if (_textLocationCode == null)
                {
                    // Until ParentChapter and its ParentBook are set, this returns null and tries
                    // again on each access; once built, the location is cached.
                    if (ParentChapter != null && ParentChapter.ParentBook != null)
                    {
                        _textLocationCode = new BookLocation(ParentChapter.ParentBook.Code, ParentChapter.SequenceNo, this.SequenceNo);
                    }
                }
                return _textLocationCode;
            }
        }

        public BookChapter ParentChapter { get; internal set; }
        #endregion


        public ChapterText()
        {

        }

        public ChapterText(Guid id): this()
        {
            this.Id = id;
        }

        public override string ToString()
        {
            // Requires a resolved location; the readable form includes the paragraph number, e.g.
            // "T; C, (3)".
            return this.ResourceLocation.GetReadableLocation(true);
        }
    }
}
