using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using Bible.Common;
using Component.BibleManager.Data;
using Component.BibleManager.DockPanel;
using Source.BibleData;
using Xunit;

namespace Bible.Tests;

/// <summary>
/// 007 Component.BibleManager over Bibles in the test output folder's Bibles\ (each test with its
/// own codes; tests that use that folder or the "SelectedBibles" setting belong in this collection).
/// ManagerProxy overrides members that name WPF types, so CoreCLR can't load it: its configuration
/// is followed through the Configuration it serializes and the code matching it does at start.
/// </summary>
[Collection( "Bible data" )]
public class BibleManagerTests
{
	static readonly string BiblesFolder = Path.Combine( CommonFunctions.GetApplicationRootFolder(), "Bibles" );

	static BibleInfo CreateBible( string code, params BibleBook[] books )
	{
		BibleInfo.DeleteSourceFile( Path.Combine( BiblesFolder, code + ".btx" ) );
		var bible = new BibleInfo { Code = code, Title = code + " title", Language = "en", ChapterName = "Chapter", PsalmName = "Psalm" };
		bible.BibleBookGroups.Add( new BibleBookGroup( "Old Testament", BibleBookGroup.OldTestamentGroupTypeName ) );
		var verses = new Collection<VerseText>();
		foreach( var book in books )
		{
			bible.BibleBooks.Add( book );
			verses.Add( new VerseText( bible, new VerseNumber( book.Code.Book, 1, 1 ), "In the beginning" ) );
			verses.Add( new VerseText( bible, new VerseNumber( book.Code.Book, 2, 1 ), "Thus the heavens" ) );
		}
		bible.SaveBibleInformation();
		bible.AddBibleVerses( verses );
		return bible;
	}

	static void Remove( params string[] codes )
	{
		foreach( var code in codes )
		{
			BibleInfo.DeleteSourceFile( Path.Combine( BiblesFolder, code + ".btx" ) );
		}
		try { Directory.Delete( BiblesFolder ); } catch( IOException ) { }
	}

	[Fact]
	public void ChosenTranslationsAreSavedAsCodesAndMatchedBackToTheBiblesFound()
	{
		using var temp = new TempFolder();
		string configFile = temp.File( "Component.BibleManager.xml" );
		var serializer = new XmlSerializer( typeof( Configuration ) );
		try
		{
			CreateBible( "MGRA" );
			CreateBible( "MGRB" );
			CreateBible( "MGRC" );
			BibleInfo Found( string code ) => BibleInfo.FindAvailableBibles().Single( b => b.Code == code );

			// What ManagerProxy.Closing writes: the codes of the chosen Bibles in the user's order
			// (not the found order, by language and title) and the explorer's custom book layouts.
			var configuration = new Configuration();
			foreach( var bible in new[] { Found( "MGRC" ), Found( "MGRB" ), Found( "MGRA" ) } )
			{
				configuration.SelectedBibles.Add( bible.Code );
			}
			var layout = new CustomGroupInformation { GroupName = "Testaments", LanguageFilter = "en" };
			layout.BibleManagerGroups.Add( new Group( "$OT", GroupItemType.Group ) );
			layout.BibleManagerGroups[0].SubItems.Add( new Group( "001", GroupItemType.BibleBook ) );
			configuration.ExplorerConfiguration.BibleManagerGroups.Add( layout );
			configuration.ExplorerConfiguration.GroupNameToShow = "Testaments";
			using( var writer = new StreamWriter( configFile ) )
			{
				serializer.Serialize( writer, configuration );
			}

			var saved = XDocument.Load( configFile ).Root;
			Assert.Equal( new[] { "MGRC", "MGRB", "MGRA" }, saved.Element( "SelectedBibles" ).Elements( "string" ).Select( e => e.Value ) );
			Assert.Equal( "BibleBook", saved.Descendants( "GroupItemType" ).Last().Value );

			// B's file is gone by the next start. ReadConfiguration matches each stored code, in
			// order, against the Bibles found: B's code finds none and is dropped.
			BibleInfo.DeleteSourceFile( Found( "MGRB" ).SourcePath );
			Configuration read;
			using( var reader = File.OpenRead( configFile ) )
			{
				read = (Configuration)serializer.Deserialize( reader );
			}
			var selected = read.SelectedBibles.SelectMany( code => BibleInfo.FindAvailableBibles().Where( b => b.Code == code ) ).ToList();

			Assert.Equal( new[] { "MGRC", "MGRA" }, selected.Select( b => b.Code ) );
			Assert.Same( Found( "MGRC" ), selected[0] );
			var explorer = read.ExplorerConfiguration;
			Assert.Equal( "Testaments", explorer.GroupNameToShow );
			var group = Assert.Single( Assert.Single( explorer.BibleManagerGroups ).BibleManagerGroups );
			Assert.Equal( ("$OT", GroupItemType.Group), (group.Value, group.GroupItemType) );
			Assert.Equal( ("001", GroupItemType.BibleBook), (group.SubItems[0].Value, group.SubItems[0].GroupItemType) );
		}
		finally
		{
			Remove( "MGRA", "MGRB", "MGRC" );
		}
	}

	/// <summary>
	/// The explorer's default groups list each group's books by GroupTypeName, and a custom layout
	/// finds a book by its code text; the search and editor lists show the same books by ToString.
	/// </summary>
	[Fact]
	public void BooksKeepTheirDefaultGroupAndLayoutCodeAfterTheBookListsShowThem()
	{
		try
		{
			CreateBible( "MGRG",
				new BibleBook { Code = new VerseNumber( 1 ), ShortName = "Gen", FullName = "Genesis", GroupTypeName = BibleBookGroup.OldTestamentGroupTypeName },
				new BibleBook { Code = new VerseNumber( 2 ), ShortName = "Ex", FullName = "Exodus" } );
			var bible = BibleInfo.FindAvailableBibles().Single( b => b.Code == "MGRG" );

			Assert.Equal( new[] { "Genesis", "Exodus" }, bible.BibleBooks.Select( b => b.ToString() ) );
			bible.SaveBibleInformation();
			bible = BibleInfo.FindAvailableBibles().Single( b => b.Code == "MGRG" );

			var oldTestament = bible.BibleBookGroups.Single( g => g.TypeName == BibleBookGroup.OldTestamentGroupTypeName );
			Assert.Equal( new[] { "Genesis" }, bible.BibleBooks.Where( b => b.GroupTypeName == oldTestament.TypeName ).Select( b => b.FullName ) );
			Assert.Equal( new[] { 2, 2 }, bible.BibleBooks.Select( b => b.ChapterCount ) );
			Assert.Equal( "001", bible.BibleBooks[0].Code.ToString() );
		}
		finally
		{
			Remove( "MGRG" );
		}
	}
}
