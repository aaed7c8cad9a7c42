using System;

using Bible.Common;
using Bible.Common.Data;
using Source.BibleData;

namespace Component.WelcomeView.Data
    {
    /// <summary>
    /// Configuration items for the Welcome Screen Module
    /// </summary>
    [Serializable]
    public class WelcomeConfiguration
        {
        public bool ShowAtStartup { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the WelcomeConfiguration class.
        /// </summary>
        public WelcomeConfiguration()
            {
            // Defaults to true, so the panel shows at startup whenever no saved configuration
            // could be read.
            ShowAtStartup = true;
            }
        }
    }
