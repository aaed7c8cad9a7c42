/*
 * Holds one book's alternative names and converts them to and from the single delimited string
 * stored per book.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Source.BibleBookNamesData
{
    public class NameVersionList : Collection<string>
    {
        public int BookNumber { get; private set; }

        public string VersionListString
        {
            get { return string.Join(";", this); }
            set { ParseVersionList(value); }
        }

        public NameVersionList(int bookId, string versions)
        {
            BookNumber = bookId;
            ParseVersionList(versions);
        }

        private void ParseVersionList(string versions)
        {
            // Splits before trimming, so "Gen, Genesis;;Gn" gives Gen, Genesis and Gn, which are
            // rejoined as "Gen;Genesis;Gn". A blank piece such as " " survives as an empty name.
            string[] vs = versions.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            Clear();
            foreach (var v in vs)
            {
                Add(v.Trim());
            }
        }
    }
}
