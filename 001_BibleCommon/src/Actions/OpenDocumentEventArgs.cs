/*
 * Immutable description of a document to open, sent through MessengerOpenDocument. It holds the
 * document object, its kind, a display name and image, and options for history and text
 * highlighting.
 */
using System;
using System.Windows.Media.Imaging;

namespace Bible.Common.Actions
{
    public class OpenDocumentEventArgs
    {
        public BitmapImage ItemImage { get; private set; }

        public object Tag { get; private set; }
        public DocumentType Type { get; private set; }
        public object Document { get; private set; }
        public string CallerName { get; private set; }
        public string Name { get; private set; }
        public bool ShowInHistory { get; private set; }
        public string RegExTextSelection { get; private set; }


        public OpenDocumentEventArgs()
        {
        }


        /// <summary>
        /// Only the document, caller name, type, name and image are required; tag and the highlight
        /// pattern default to null, and showInHistory defaults to true.
        /// </summary>
        public OpenDocumentEventArgs(object document, string callerName, DocumentType documentType, string name,
                                     BitmapImage itemImage, object tag = null, bool showInHistory = true, string regExTextSelection = null)
        {
            Name = name;
            Document = document;
            CallerName = callerName;
            Type = documentType;
            Tag = tag;
            ItemImage = itemImage;
            ShowInHistory = true;
            ShowInHistory = showInHistory;
            RegExTextSelection = regExTextSelection;
        }
    }
}
