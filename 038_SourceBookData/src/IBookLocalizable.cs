namespace Source.BookData
{
    /// <summary>
    /// Implemented by items that can be found in a book and reopened there.
    /// </summary>
    public interface IBookLocalizable
    {
        /// <summary>
        /// example 1000 with level 1 search 
        /// or 1010 with level 2 search
        /// </summary>
        int SequenceNo { get; }
        /// <summary>
        /// All info needed to open the selected item
        /// </summary>
        BookLocation ResourceLocation { get; }
    }
}
