/*
 * Wraps the integer stored in the UserComment table's Type column; each static property builds a
 * new instance with a fixed value, and the data layer compares only TypeValue.
 */
using System.Data.SqlServerCe;

namespace Component.UserComments.Data
{
    public class CommentType
    {
        public static CommentType BibleComment { get { return new CommentType(1); } }
        public static CommentType BookComment { get { return new CommentType(2); } }
        public static CommentType ImageComment { get { return new CommentType(3); } }

        public int TypeValue { get; private set; }

        public CommentType(int typeValue)
        {
            TypeValue = typeValue;
        }
    }
}
