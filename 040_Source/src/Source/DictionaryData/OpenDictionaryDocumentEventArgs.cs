using System.Windows.Media.Imaging;
using Bible.Common.Actions;

namespace Source.DictionaryData
{
	/// <summary>
	/// The open dictionary document event args
	/// </summary>
	public class OpenDictionaryDocumentEventArgs : OpenDocumentEventArgs
	{
		/// <summary>
		/// Gets the document that corresponds with this object.
		/// </summary>
		/// <value></value>
		public new DictionaryDocument Document
		{
			// This hides the base Document with the dictionary type. Code that holds the object as
			// the base event args still sees the untyped document.
			get
			{
				// The result is null when the base document is null or is not a
				// DictionaryDocument. The as-cast alone already gives null in both cases, so no
				// exception is thrown for a document of another type.
				return (base.Document == null ? null : base.Document as DictionaryDocument);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenDictionaryDocumentEventArgs"/> class.
		/// </summary>
		/// <param name="document">This sepcifies an optional document that should be opened</param>
		/// <param name="callerName">This specifies the name of the caller</param>
		/// <param name="name">This specifies the name of this view</param>
		/// <param name="itemImage">This specifies the itemimage of this view</param>
		/// <param name="tag">This specifies an optional tag that could be used to identify processing info</param>
		/// <param name="showInHistory">Indicates whether this document will be shown in the history. If set to <c>true</c> [show in history].</param>
		public OpenDictionaryDocumentEventArgs(DictionaryDocument document, string callerName, string name, BitmapImage itemImage, object tag = null, bool showInHistory = true)
			: base(document, callerName, DocumentType.DictionaryEntry, name, itemImage, tag, showInHistory)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenDictionaryDocumentEventArgs" /> class.
		/// </summary>
		/// <param name="dictionaryName">The name of the dictionary.</param>
		/// <param name="entryName">The name of the entry.</param>
		/// <param name="callerName">The name of the caller</param>
		/// <param name="name">The name of the object</param>
		/// <param name="itemImage">The image of the object</param>
		/// <param name="tag">The tag.</param>
		/// <param name="showInHistory">Indicates whether this document will be shown in the history. If set to <c>true</c> [show in history].</param>
		public OpenDictionaryDocumentEventArgs(string dictionaryName, string entryName, string callerName, string name, BitmapImage itemImage, object tag = null, bool showInHistory = true)
			: base(new DictionaryDocument(entryName, dictionaryName), callerName, DocumentType.DictionaryEntry, name, itemImage, tag, showInHistory)
		{
		}
	}
}
