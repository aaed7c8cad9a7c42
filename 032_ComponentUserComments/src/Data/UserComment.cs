/*
 * Carries one comment's location key, its rich-text and plain-text forms and its type, and offers
 * internal static shortcuts that pass straight through to UserCommentsManager, which the comments
 * panel calls to load and save.
 */
using System.Collections.ObjectModel;

namespace Component.UserComments.Data
{
    public class UserComment
    {
        public string Location { get; set; }
        public string FormattedText { get; set; }
        public string Text { get; set; }
        public CommentType Type { get; set; }

        internal static UserComment GetCommentFor(string commentLocation)
        {
            return UserCommentsManager.GetCommentFor(commentLocation);
        }

        internal static Collection<UserComment> GetAllComments(CommentType commentType)
        {
            return UserCommentsManager.GetAllComments(commentType);
        }

        internal static void SaveUserComment(UserComment comment)
        {
            UserCommentsManager.SaveUserComment(comment);
        }
    }
}
