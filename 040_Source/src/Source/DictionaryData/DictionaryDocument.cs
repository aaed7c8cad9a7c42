#region Imported Files

using System;
using System.Linq;

#endregion

namespace Source.DictionaryData
{
	/// <summary>
	/// This classes holds the document for a dictionary source
	/// </summary>
	public class DictionaryDocument
	{
		#region construction and destruction

		/// <summary>
		/// Both fields may be null. DictionaryName falls back to the Code of the info when no short
		/// name was set.
		/// </summary>
		private DictionaryInfo _disctionary;
		public String _dictionaryShortName;

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the name of the entry.
		/// </summary>
		/// <value>The name of the entry.</value>
		public String EntryName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the dictionary.
		/// </summary>
		/// <value>The name of the dictionary.</value>
		public String DictionaryName
		{
			get
			{
				// An empty short name is replaced by the Code on the first read and stored, so
				// later reads skip the lookup.
				if (String.IsNullOrEmpty(_dictionaryShortName) && _disctionary != null)
				{
					_dictionaryShortName = _disctionary.Code;
				}
				return _dictionaryShortName;
			}
			set { _dictionaryShortName = value; }
		}

		#endregion

		#region construction and destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryDocument"/> class.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		public DictionaryDocument(String entryName)
			: base()
		{
			this.EntryName = entryName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryDocument"/> class.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <param name="disctionaryName">Name of the disctionary.</param>
		public DictionaryDocument(String entryName, string disctionaryName)
			: base()
		{
			this.EntryName = entryName;
			this.DictionaryName = disctionaryName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryDocument"/> class.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		public DictionaryDocument(String entryName, DictionaryInfo disctionary)
			: base()
		{
			this.EntryName = entryName;
			this._disctionary = disctionary;
			// disctionary must not be null here, because its Code is read right away.
			this.DictionaryName = disctionary.Code;
		}
		#endregion

		#region ToString

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override String ToString()
		{
			// The info is resolved lazily by Code from the cached list, comparing
			// case-sensitively. When no dictionary has that code, only the entry name is returned;
			// otherwise the result is the title, a space, then the entry.
			if (!String.IsNullOrEmpty(DictionaryName) && _disctionary == null)
			{
				_disctionary = DictionaryInfo.FindAvailableDictionaries().FirstOrDefault(d => d.Code.Equals(DictionaryName));
			}

			if (_disctionary != null)
			{
				return String.Format("{0} {1}", _disctionary.Title, EntryName);
			}
			else
			{
				return EntryName;
			}
		}

		#endregion
	}
}
