/*
 * Kinds of book text, numbered 0 to 7 explicitly so each member's value stays fixed.
 */
namespace Source.BookData
{
    public enum BookTextType
    {
        ParagraphText = 0,
        InfoText = 1,
        ChapterTitle = 2,
        QuotedText = 3,
        ChapterHeader = 4,
        ChapterFooter = 5,
        ParagraphTitleLevel1 = 6,
        ParagraphTitleLevel2 = 7
    }
}
