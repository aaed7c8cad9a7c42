/*
 * Extends the open-document event arguments with Bible details: verse ranges to select after
 * opening, and the opened document read as a verse number.
 */
using Bible.Common.Actions;
using System.Windows.Media.Imaging;

namespace Source.BibleData
{
    public class OpenBibleDocumentEventArgs : OpenDocumentEventArgs
    {

        #region Public Members

        /// <summary>
        /// Gets verses or verse ranges to select.
        /// </summary>
        public VerseRangeCollection VersesToSelect { get; private set; }
        /// <summary>
        /// Yields null when Document is not a VerseNumber, because the as-cast returns null instead
        /// of throwing.
        /// </summary>
        public VerseNumber CurrentCode
        {
            get
            {
                return this.Document as VerseNumber;
            }
        }
        #endregion
        #region Constructors

        #region Inherited
        public OpenBibleDocumentEventArgs()
        {
            // Only this constructor creates an empty collection; the others keep whatever
            // versesToSelect was passed, which may be null.
            this.VersesToSelect = new VerseRangeCollection();

        }
        /// <summary>
        /// Always passes true to the base as the showInHistory flag, whereas the other overload
        /// lets the caller choose.
        /// </summary>
        public OpenBibleDocumentEventArgs(object document, string callerName, DocumentType documentType, string name,
            BitmapImage itemImage, object tag = null, VerseRangeCollection versesToSelect = null, string regExToSelect = null)
            :
            base(document, callerName, documentType, name, itemImage, tag, true, regExToSelect)

        {
            this.VersesToSelect = versesToSelect;
        }

        public OpenBibleDocumentEventArgs(object document, string callerName, DocumentType documentType, string name,
            BitmapImage itemImage, object tag, bool showInHistory, VerseRangeCollection versesToSelect, string regExToSelect = null)
            :
            base(document, callerName, documentType, name, itemImage, tag, showInHistory, regExToSelect)

        {
            this.VersesToSelect = versesToSelect;
        }
        #endregion

        #endregion
    }
}
