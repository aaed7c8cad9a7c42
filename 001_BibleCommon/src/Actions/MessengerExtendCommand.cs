/*
 * Provides a process-wide static event through which a sender asks any subscribed listeners to add
 * commands for a document. Subscribing and unsubscribing go through compare-and-swap loops, so
 * concurrent changes to the handler list do not lose each other. Both Send methods call the
 * current handlers synchronously on the calling thread. With the overload that takes an
 * ExtendCommandEventArgs, the caller can read ExtensionCommands afterwards to collect what
 * listeners added.
 */
using System;

namespace Bible.Common.Actions
{
    static public class MessengerExtendCommand
    {
        static private ExtendCommandEventHandler _extendCommandEventHandler;


        static public event ExtendCommandEventHandler Results
        {
            add
            {
                ExtendCommandEventHandler h2;
                ExtendCommandEventHandler h3 = _extendCommandEventHandler;
                // Retries until no other thread replaced the field between the read and the swap:
                // h2 is the snapshot, h4 the combined list, and h3 the value CompareExchange
                // actually found.
                do
                {
                    h2 = h3;
                    ExtendCommandEventHandler h4 = (ExtendCommandEventHandler)Delegate.Combine(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<ExtendCommandEventHandler>(
                        ref _extendCommandEventHandler, h4, h2);
                } while (h3 != h2);
            }

            remove
            {
                ExtendCommandEventHandler h2;
                ExtendCommandEventHandler h3 = _extendCommandEventHandler;
                do
                {
                    h2 = h3;
                    ExtendCommandEventHandler h4 = (ExtendCommandEventHandler)Delegate.Remove(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<ExtendCommandEventHandler>(
                        ref _extendCommandEventHandler, h4, h2);
                } while (h3 != h2);
            }
        }


        static public bool MessageReceiverExist
        {
            get { return _extendCommandEventHandler != null; }
        }


        static public void SendExtendCommand(string senderName, ExtendCommandEventArgs e)
        {
            // Does nothing when no handler is subscribed; MessageReceiverExist lets a caller find
            // this out beforehand.
            if (_extendCommandEventHandler != null)
                _extendCommandEventHandler(senderName, e);
        }


        static public void SendExtendCommand(string senderName, object objectToWorkOn, string documentTitle, string text,
                                                DocumentType documentType, string documentLanguage, object documentSource,
                                                CommandToExtendType commandTypeToExtend)
        {
            // The arguments object is built only when a handler exists and is not handed back, so
            // commands added by listeners are not visible to this caller.
            if (_extendCommandEventHandler != null)
                _extendCommandEventHandler(senderName, new ExtendCommandEventArgs(objectToWorkOn, documentTitle, text,
                                                                                  documentType, documentLanguage,
                                                                                  documentSource, commandTypeToExtend));
        }
    }
}
