/*
 * Extends the generic open-document arguments for books, adding strings to select, an optional
 * paragraph to scroll to, and a typed view of the document as a BookLocation.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Bible.Common.Actions;

namespace Source.BookData
{
    public class OpenBookDocumentEventArgs : OpenDocumentEventArgs
    {
        public Collection<string> SomethingToSelect { get; private set; }
        /// <summary>
        /// Yields null whenever Document is not a BookLocation, because it uses the as operator.
        /// </summary>
        public BookLocation TheBookChapter { get { return Document as BookLocation; } }
        public int? ScrollToParagraph { get; private set; }

        public OpenBookDocumentEventArgs()
        {
            // Only this constructor creates an empty list; the others store whatever collection
            // the caller passes, including null.
            SomethingToSelect = new Collection<string>();
        }

        /// <summary>
        /// Always passes true for showInHistory, while the next overload lets the caller choose.
        /// Both pass a null string as the last base argument and leave ScrollToParagraph null
        /// unless it is given.
        /// </summary>
        public OpenBookDocumentEventArgs(object document, string callerName,
            DocumentType documentType,
            string name, BitmapImage itemImage,
            object tag, Collection<string> somethingToSelect,
            int? paragraphToScrollTo = default(int?)) :
            base(document, callerName, documentType, name, itemImage, tag, true, (string)null)
        {
            SomethingToSelect = somethingToSelect;
            ScrollToParagraph = paragraphToScrollTo;
        }

        public OpenBookDocumentEventArgs(object document, string callerName,
            DocumentType documentType,
            string name, BitmapImage itemImage,
            object tag, bool showInHistory, Collection<string> somethingToSelect,
            int? paragraphToScrollTo = default(int?)) :
            base(document, callerName, documentType, name, itemImage, tag, showInHistory, (string)null)
        {
            SomethingToSelect = somethingToSelect;
            ScrollToParagraph = paragraphToScrollTo;
        }
    }
}
