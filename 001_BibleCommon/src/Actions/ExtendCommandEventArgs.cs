/*
 * Carries a document and its description to whoever handles an extend-command event, and collects
 * the command groups those handlers hand back. All properties are set only by the full
 * constructor. ExtensionCommands stays null until the first AddCommands call, so readers must
 * check for null before enumerating it.
 */
using System.Collections.ObjectModel;


namespace Bible.Common.Actions
{
    public class ExtendCommandEventArgs
    {
        #region Public properties

        public object DocumentSource { get; private set; }
        public object Document { get; private set; }
        public string Text { get; private set; }
        public string DocumentLanguage { get; private set; }
        public string DocumentTitle { get; private set; }
        public DocumentType DocumentType { get; private set; }
        public CommandToExtendType CommandTypeToExtend { get; private set; }
        /// <summary>
        /// Holds one inner collection per AddCommands call; what the inner collections contain is
        /// up to the callers.
        /// </summary>
        public Collection<Collection<object>> ExtensionCommands { get; private set; }

        #endregion

        public ExtendCommandEventArgs()
        {
        }


        public ExtendCommandEventArgs(object document, string documentTitle, string text, DocumentType documentType,
                                      string documentLanguage, object documentSource,
                                      CommandToExtendType commandTypeToExtend)
        {
            Document = document;
            DocumentTitle = documentTitle;
            DocumentType = documentType;
            CommandTypeToExtend = commandTypeToExtend;
            DocumentLanguage = documentLanguage;
            DocumentSource = documentSource;
            Text = text;
        }


        /// <summary>
        /// Appends the group as a whole, so several handlers of one event can each add their own
        /// group to the same instance.
        /// </summary>
        public void AddCommands(Collection<object> commandsToAdd)
        {
            if (ExtensionCommands == null)
                ExtensionCommands = new Collection<Collection<object>>();

            ExtensionCommands.Add(commandsToAdd);
        }
    }
}
