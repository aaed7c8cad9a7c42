using System;

using Source.BibleData;

namespace Component.WelcomeView.Data
    {
    /// <summary>
    /// A welcome text entry referring to a range of verses.
    /// </summary>
    public class WelcomeText
        {
        /// <summary>
        /// Guid.Empty means not yet stored. AddWelcomeText then assigns a new Guid.
        /// </summary>
        public Guid WelcomeTextId { get; set; }

        public VerseRangeCollection TextRange { get; set; }

        public WelcomeText()
            {
            }
        }
    }
