/*
 * Immutable payload holding a message and its severity; MessengerInfoMessage creates it and passes
 * it to its handlers.
 */
namespace Bible.Common.Actions
{
    public class InfoMessageEventArgs
    {
        #region Private fields

        readonly string _message;
        readonly MessageType _messageType;

        #endregion

        #region Public properties

        public string Message
        {
            get { return _message; }
        }


        public MessageType MessageType
        {
            get { return _messageType; }
        }

        #endregion

        /// <summary>
        /// With this constructor Message is null and MessageType is error, the enum's first value.
        /// </summary>
        public InfoMessageEventArgs()
        {
        }


        public InfoMessageEventArgs(string message, MessageType messageType)
        {
            _message = message;
            _messageType = messageType;
        }
    }
}
