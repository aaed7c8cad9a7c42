using System;
using System.Collections.Generic;

using Bible.Controls;
using Bible.Common;
using Source.DictionaryData;

namespace Component.Dictionary.Data
{
    /// <summary>
    /// Represents the method that handles the result of an entry search
    /// </summary>
    internal delegate void EntrySearchResultHandler(object sender, EntrySearchResultEventArgs e);

    /// <summary>
    /// This class contains event arguments for the 
    /// <see cref="EntrySearchResultHandler"/> method
    /// </summary>
    internal class EntrySearchResultEventArgs : EventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the dictionary document.
        /// </summary>
        /// <value>The dictionary document.</value>
        internal DictionaryDocument DictionaryDoc { get; set; }

        /// <summary>
        /// Gets a value indicating if entry was found in dictionary.
        /// </summary>
        /// <value><c>true</c> if entry was found; otherwise, <c>false</c>.</value>
        internal bool EntryFound { get; private set; }

        /// <summary>
        /// Gets a value indicating if an event to open dictionary should be sent.
        /// </summary>
        /// <value><c>true</c> if event to open dictionary should be sent; otherwise, <c>false</c>.</value>
        internal bool SendOpenEvent { get; private set; }
        #endregion // Public Properties

        #region Constructor
        /// <summary>
        /// Always builds a new DictionaryDocument from the two names. The panel passes the Code
        /// of its selected dictionary here, which is what DictionaryDocument matches on.
        /// </summary>
        internal EntrySearchResultEventArgs(string dictionaryName, string entryName, bool entryFound, bool sendOpenEvent)
        {
            DictionaryDoc = new DictionaryDocument(entryName, dictionaryName);
            // EntryFound and SendOpenEvent are fixed once constructed. DictionaryDoc can still be
            // replaced by a handler.
            EntryFound = entryFound;
            SendOpenEvent = sendOpenEvent;
        }
        #endregion // Constructor
    }
}
