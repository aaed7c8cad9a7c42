/*
 * Declares the enums and handler signatures shared by the messenger classes and event argument
 * types in this namespace: document kinds, message severities and the menu extension kind, plus
 * one delegate for each static messenger.
 */
namespace Bible.Common.Actions
{
    public enum CommandToExtendType
    {
        Menu
    }


    public enum DocumentType
    {
        Bible,
        BibleTextRange,
        Book,
        Image,
        Map,
        ImageMap,
        Text,
        FormatedText,
        TextFile,
        Comment,
        DictionaryEntry,
        SoundFile,
        MovieFile,
        Resource,
        OtherFile,
        FilePath,
        BibleSearchResults,
        BookSearchResults,
        CommentariesSearchResults,
        UserCommentsSearchResults,
        OtherSearchResults,
        FileSearch,
        WebAddress,
        Phrase,
        Other
    }


    public enum MessageType
    {
        error,
        warning,
        info
    }


    /// <summary>
    /// Unlike the other three handlers, this one receives the sender's name as a string rather than
    /// the sender object.
    /// </summary>
    public delegate void ExtendCommandEventHandler(string senderName, ExtendCommandEventArgs e);

    public delegate void InfoMessageEventHandler(object sender, InfoMessageEventArgs e);

    public delegate void OpenDocumentEventHandler(object sender, OpenDocumentEventArgs e);

    public delegate void SearchResultsEventHandler(object sender, SearchResultsEventArgs e);
}
