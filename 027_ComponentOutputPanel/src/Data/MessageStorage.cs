/*
 * Read-only pair of a message's sender and its InfoMessageEventArgs, kept so OutputControl can
 * show the message again later.
 */
using Bible.Common.Actions;

namespace Component.OutputPanel.Data
{
    public class MessageStorage
    {
        private object _sender;
        private InfoMessageEventArgs _infoMessage;

        public object Sender
        {
            get { return _sender; }
        }
        public InfoMessageEventArgs InfoMessage
        {
            get { return _infoMessage; }
        }
        
        public MessageStorage(object sender, InfoMessageEventArgs infoMessage)
        {
            this._sender = sender;
            this._infoMessage = infoMessage;
        }
    }
}
