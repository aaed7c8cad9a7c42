/*
 * Defines one node in a custom book layout. For a Group item, Value is a folder name or a $OT, $NT
 * or $AP token, and SubItems holds its children. For a BibleBook item, Value is a book code
 * string. Only the two-argument constructor creates SubItems, and the parameterless one leaves it
 * null.
 */
using System.Collections.ObjectModel;

namespace Component.BibleManager.DockPanel
{
    public class Group
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public GroupItemType GroupItemType { get; set; }

        public Collection<Group> SubItems { get; set; }

        public Group() { }
        public Group(string value, GroupItemType itemType)
        {
            Value = value;
            GroupItemType = itemType;
            SubItems = new Collection<Group>();
        }
    }
}
