/*
 * Holds one book's metadata and a link to its owning BibleInfo, and builds chapter objects and
 * reads chapter verses through that link. Only FullName raises PropertyChanged, so bound views see
 * changes to that property alone.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
namespace Source.BibleData
{
	/// <summary>
	/// Convenient hierarchical description of book data.
	/// </summary>
	[Serializable]
	public class BibleBook : INotifyPropertyChanged
	{
		/// <summary>
		/// XmlIgnore leaves this null after XML deserialization, so it must be set again before
		/// either ReadChapterVerses overload runs.
		/// </summary>
		[XmlIgnore]
		public BibleInfo Bible { get; set; }

		#region Data
		
		public Int32 ChapterCount { get; set; }
		public VerseNumber Code { get; set; }
		public String BookInfoText { get; set; }
		public String ShortName { get; set; }
		 
		String _fullName;
		public event PropertyChangedEventHandler PropertyChanged;

		public String FullName
		{
			get
			{
				return _fullName;
			}

			set
			{
				_fullName = value;
				OnPropertyChanged("FullName");
			}
		}

		public String GroupTypeName { get; set; }
		#endregion
		
		/// <summary>
		/// Initializes a new instance of the BibleBook class.
		/// </summary>
		public BibleBook()
		{
		}

		public override String ToString()
		{
			if(string.IsNullOrEmpty(GroupTypeName))
			{
				// Calling ToString has a side effect: an empty group name is replaced with the
				// default before FullName is returned.
				GroupTypeName = BibleBookGroup.NotDefinedGroupTypeName;
			}
			return FullName;
		}

		protected void OnPropertyChanged(String name)
		{
			// Copying to a local keeps the null check and the call on the same delegate.
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Returns chapter book oriented data.
		/// </summary>
		/// <param name="chapterNumber">Chapter number.</param>
		/// <returns>Chapter book</returns>
		public Chapter GetChapter(Int32? chapterNumber)
		{
			// Only the upper bound is checked: with ChapterCount 50, chapter 51 throws, but 0 or
			// negative numbers pass; a null argument fails at Value.
			if(ChapterCount < chapterNumber.Value)
			{
				throw new ArgumentException("chapterNumber");
			}
			
			Chapter chapter = new Chapter(new VerseNumber(Code.Book, chapterNumber, null), this);
			return chapter;
		}

		public Collection<VerseText> ReadChapterVerses(Int32? chapterNumber)
		{            
			if(ChapterCount < chapterNumber.Value)
			{
				throw new ArgumentException("chapterNumber");
			}
            VerseNumber verseNumber = new VerseNumber(Code.Book, chapterNumber, null);
            return Bible.ReadChapterText(verseNumber);
		}

		public Collection<VerseText> ReadChapterVerses(VerseNumber chapterNumber)
		{            
            // This overload has no chapter range check, unlike the Int32 one.
            Collection<VerseText> chapterVerses = Bible.ReadChapterText(chapterNumber);
            return chapterVerses;
		}
	}
}
