/*
 * Holds one verse of one bible: its location, its bible, and its text split into typed parts.
 * Three read-only views join the parts of chosen types with single spaces. These are titles, extra
 * information, and the main text made of plain text, quotes and Jesus' words; Note parts appear in
 * none of them. The views, Score and Tag are marked XmlIgnore, so XML serialization covers Bible,
 * TextParts and Location. Instances are ordered by comparing the string forms of their locations.
 */
#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Serialization;

namespace Source.BibleData
{
    [Serializable]
    public class VerseText : IComparable
    {
        public BibleInfo Bible { get; set; }

        public Collection<TextPart> TextParts { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor; otherwise it stays 0.
        /// </summary>
        [XmlIgnore]
        public float Score { get; private set; }

        [XmlIgnore]
        public string TextTitle
        {
            get
            {
                if (TextParts != null)
                {
                    // Joins every MidTextTitle part, in order, with a space after each.
                    var builder = new StringBuilder();
                    foreach (var p in TextParts)
                    {
                        if (p.TextType == TextPartType.MidTextTitle)
                        {
                            builder.Append(p.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        // Cuts the trailing space. If no part matched, the builder is empty and ""
                        // is returned instead.
                        builder.Length--;
                        return builder.ToString();
                    }
                }

                return "";
            }
        }

        [XmlIgnore]
        public string TextExtraInformation
        {
            get
            {
                if (TextParts != null)
                {
                    // Works like TextTitle, but collects ExtraInfoText parts.
                    var builder = new StringBuilder();
                    foreach (var p in TextParts)
                    {
                        if (p.TextType == TextPartType.ExtraInfoText)
                        {
                            builder.Append(p.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        builder.Length--;
                        return builder.ToString();
                    }
                }

                return "";
            }
        }

        [XmlIgnore]
        public string Text
        {
            get
            {
                if (TextParts != null)
                {
                    var builder = new StringBuilder();
                    foreach (var p in TextParts)
                    {
                        // Example: parts Text "a", Note "n", Quote "b" and JesusWords "c" give "a
                        // b c"; the Note is skipped.
                        if (p.TextType == TextPartType.Text || p.TextType == TextPartType.Quote || p.TextType == TextPartType.JesusWords)
                        {
                            builder.Append(p.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        builder.Length--;
                        return builder.ToString();
                    } 
                }
                return "";
            }
        }

        public VerseNumber Location { get; set; }

        [XmlIgnore]
        public object Tag { get; private set; }

        public VerseText()
        {
            // TextParts starts as an empty collection so the constructors below can add to it. The
            // views still guard against it being set to null afterwards.
            TextParts = new Collection<TextPart>();
        }

        public VerseText(BibleInfo bible, VerseNumber verseNumber, string verseText, float score)
            : this()
        {
            Bible = bible;
            Location = verseNumber;
            // The given text becomes a single plain Text part.
            TextParts.Add(new TextPart(verseText, TextPartType.Text));
            Score = score;
        }

        public VerseText(BibleInfo bible, VerseNumber verseNumber, string verseText)
            : this()
        {
            Bible = bible;
            Location = verseNumber;
            TextParts.Add(new TextPart(verseText, TextPartType.Text));
        }

        public VerseText(BibleInfo bible, VerseNumber verseNumber)
            : this()
        {
            Bible = bible;
            // Leaves TextParts empty, so all three views return "" until parts are added.
            Location = verseNumber;
        }

        public int CompareTo(object obj)
        {
            // Throws if obj is not a VerseText or if either Location is null.
            return Location.ToString().CompareTo(((VerseText)obj).Location.ToString());
        }

        public string GetLocationTitle(bool shortName)
        {
            // Uses the book list of this verse's own bible, so Bible must be set before this is
            // called.
            return Location.ToString(Bible.BibleBooks, shortName);
        }
    }
}
