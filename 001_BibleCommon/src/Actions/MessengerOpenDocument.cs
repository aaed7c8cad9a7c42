/*
 * Lets any part of the program ask for a document to be opened by raising the static OpenDocument
 * event; the listeners decide how to show it. Subscription changes use the same compare-and-swap
 * retry as the other messengers. Open calls the handlers synchronously on the caller's thread.
 */
namespace Bible.Common.Actions
{
    static public class MessengerOpenDocument
    {
        static private OpenDocumentEventHandler _openDocumentHandler;


        static public event OpenDocumentEventHandler OpenDocument
        {
            add
            {
                OpenDocumentEventHandler h2;
                OpenDocumentEventHandler h3 = _openDocumentHandler;
                do
                {
                    h2 = h3;
                    OpenDocumentEventHandler h4 = (OpenDocumentEventHandler)System.Delegate.Combine(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<OpenDocumentEventHandler>(ref _openDocumentHandler, h4, h2);
                } while (h3 != h2);
            }

            remove
            {
                OpenDocumentEventHandler h2;
                OpenDocumentEventHandler h3 = _openDocumentHandler;
                do
                {
                    h2 = h3;
                    OpenDocumentEventHandler h4 = (OpenDocumentEventHandler)System.Delegate.Remove(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<OpenDocumentEventHandler>(ref _openDocumentHandler, h4, h2);
                } while (h3 != h2);
            }
        }


        /// <summary>
        /// True while at least one handler is subscribed.
        /// </summary>
        static public bool MessageReceiverExist
        {
            get { return _openDocumentHandler != null; }
        }


        /// <summary>
        /// Drops the request without notice when no listener is subscribed.
        /// </summary>
        static public void Open(object sender, OpenDocumentEventArgs e)
        {
            if (_openDocumentHandler != null)
                _openDocumentHandler(sender, e);
        }
    }
}
