/*
 * Describes a serializable group of Bible books by a display name and an internal type name, with
 * fixed type names for not-defined, Old Testament, New Testament and Apocrypha groups.
 */
namespace Source.BibleData
{
    [System.Serializable]
    public class BibleBookGroup
    {
        public static string NotDefinedGroupTypeName
        {
            get { return "$NDEFG"; }
        }

        public static string OldTestamentGroupTypeName
        {
            get { return "$OTG"; }
        }

        public static string NewTestamentGroupTypeName
        {
            get { return "$NTG"; }
        }

        public static string ApocryphaGroupTypeName
        {
            get { return "$APCG"; }
        }

        /// <summary>
        /// Name of group as shown to user.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Internal name of group or identification.
        /// </summary>
        public string TypeName { get; private set; }

        /// <summary>
        /// Defaults to the not-defined type name and a placeholder display name.
        /// </summary>
        public BibleBookGroup()
        {
            this.TypeName = NotDefinedGroupTypeName;
            this.Name = "???";
        }

        /// <summary>
        /// TypeName can be set only here, since its setter is private.
        /// </summary>
        public BibleBookGroup(string name, string typeName)
        {
            this.TypeName = typeName;
            this.Name = name;
        }
    }
}
