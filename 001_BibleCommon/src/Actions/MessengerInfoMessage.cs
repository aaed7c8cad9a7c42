/*
 * Broadcasts status, warning and error messages from anywhere in the process to the listeners
 * subscribed to the static GlobalInfoMessage event. The handler list is updated with
 * compare-and-swap loops, and every Send method calls the handlers synchronously on the caller's
 * thread. Exception messages are also written to the trace log before the event is raised, so they
 * are recorded even when no listener is subscribed.
 */
namespace Bible.Common.Actions
{
    static public class MessengerInfoMessage
    {
        #region Private fields

        static private InfoMessageEventHandler _infoMessageEventHandler;

        #endregion

        #region Public event

        static public event InfoMessageEventHandler GlobalInfoMessage
        {
            add
            {
                InfoMessageEventHandler h2;
                InfoMessageEventHandler h3 = _infoMessageEventHandler;
                // This is the same compare-and-swap retry as in the other messengers. A failed
                // swap returns the newer list in h3, and the combine is redone on that list.
                do
                {
                    h2 = h3;
                    InfoMessageEventHandler h4 = (InfoMessageEventHandler)System.Delegate.Combine(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<InfoMessageEventHandler>(ref _infoMessageEventHandler, h4, h2);
                } while (h3 != h2);
            }

            remove
            {
                InfoMessageEventHandler h2;
                InfoMessageEventHandler h3 = _infoMessageEventHandler;
                do
                {
                    h2 = h3;
                    InfoMessageEventHandler h4 = (InfoMessageEventHandler)System.Delegate.Remove(h2, value);
                    h3 = System.Threading.Interlocked.CompareExchange<InfoMessageEventHandler>(ref _infoMessageEventHandler, h4, h2);
                } while (h3 != h2);
            }
        }

        #endregion

        #region Public properties

        static public bool MessageReceiverExist
        {
            get { return _infoMessageEventHandler != null; }
        }

        #endregion

        #region Public methods
        static public void SendMessage(object sender, InfoMessageEventArgs e)
        {
            if (_infoMessageEventHandler != null)
                _infoMessageEventHandler(sender, e);
        }


        /// <summary>
        /// Uses info as the severity.
        /// </summary>
        static public void SendMessage(object sender, string message)
        {
            SendMessage(sender, message, MessageType.info);
        }


        static public void SendMessage(object sender, string message, MessageType messageType)
        {
            if (_infoMessageEventHandler != null)
                _infoMessageEventHandler(sender, new InfoMessageEventArgs(message, messageType));
        }


        /// <summary>
        /// The event text is "Exception: ", the exception's message, a Windows line break and then
        /// the full ToString output, which repeats the type, message and stack trace.
        /// </summary>
        static public void SendExceptionMessage(object sender, System.Exception ex)
        {
            System.Diagnostics.Trace.TraceError("B_Messenger: Error message from {0}, Error: {1}", sender, ex);
            if (_infoMessageEventHandler != null)
                _infoMessageEventHandler(sender, new InfoMessageEventArgs(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.ToString()), MessageType.error));
        }


        /// <summary>
        /// Works like the overload above but puts the caller's message on its own first line, ahead
        /// of the exception text.
        /// </summary>
        static public void SendExceptionMessage(object sender, string message, System.Exception ex)
        {
            System.Diagnostics.Trace.TraceError("B_Messenger: Error message from {0}, message {1}, Error: {2}", sender, message, ex);
            if (_infoMessageEventHandler != null)
                _infoMessageEventHandler(sender, new InfoMessageEventArgs(string.Format("{0}\r\nException: {1}\r\n{2}", message, ex.Message, ex.ToString()), MessageType.error));
        }

        #endregion
    }
}
