/*
 * Tests CSV and phrase splitting, the name:value| property string, and the SQL CE helpers on a new
 * database in a temporary folder. CreateDatabase builds one Entry table with a primary key on Id
 * and a unique Name column. Row and ReadNames are used around each helper call to write and check
 * rows. The last test checks that work inside a TransactionScope is kept only when the scope is
 * completed.
 */
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;
using Xunit;

namespace Bible.Tests;

/// <summary>Jobs of 002 Bible: phrase splitting, extended properties and the SQL CE helpers.</summary>
public class DataCommonTests
{
	[Fact]
	public void SearchPhraseSplitsOnSpacesAndKeepsQuotedPhrases()
	{
		// Splitting is on spaces, and a quoted group stays one item without its quotes.
		Assert.Equal( new[] { "a", "b c", "d" }, CsvOperation.ParseString( "a \"b c\" d" ) );
		// Inside a quoted field a doubled quote becomes a literal one: """x y""" reads back as "x
		// y" with its quotes.
		Assert.Equal( new[] { "\"x y\"", "z" }, new CsvOperation().fromCSV( "\"\"\"x y\"\"\",z", '"', ',' ) );
		// Only the field that contains a space is quoted on output.
		Assert.Equal( "\"x y\",z", new CsvOperation().toCSV( new[] { "x y", "z" }, '"', ',' ) );
	}

	[Fact]
	public void ExtendedPropertiesRoundTripThroughTheirString()
	{
		var properties = new ExtendedPropertyCollection();
		// Each pair ends with "|". Setting through the indexer replaces the value in place, so the
		// order is kept.
		properties.ParsePropertyString( "Author:Smith|Year:1900|" );
		properties["Year"] = "1901";

		Assert.Equal( "Author:Smith|Year:1901|", properties.GetPropertyStringValue() );
		// Reading a missing name throws rather than returning null.
		Assert.Throws<ArgumentException>( () => properties["Missing"] );
		Assert.True( properties.Remove( "Author" ) );
		Assert.False( properties.Contains( "Author" ) );
	}

	static string CreateDatabase( TempFolder folder )
	{
		var connection = SqlCeDataManagerSupport.CreateConnectionString( folder.File( "data.sdf" ) );
		using( var engine = new SqlCeEngine( connection ) )
		{
			engine.CreateDatabase();
		}
		// The collection overload runs each statement in turn on the same connection string.
		SqlCeDataManagerSupport.RunNonQuerySQL( connection, new Collection<string>
		{
			"CREATE TABLE [Entry] \r\n(\r\n  [Id] uniqueidentifier  NOT NULL  \r\n, [Name] nvarchar(100) NOT NULL  \r\n, [Number] smallint NULL  \r\n, [Text] ntext NULL  \r\n, [Data] image NULL  \r\n);",
			"ALTER TABLE [Entry] ADD CONSTRAINT [PK_Entry] PRIMARY KEY ([Id]);",
			"ALTER TABLE [Entry] ADD CONSTRAINT [UQ__Entry__Name] UNIQUE NONCLUSTERED ([Name]);",
		} );
		return connection;
	}

	static Collection<SqlCeParameter> Row( Guid id, string name, object number )
	{
		// DbType is set explicitly rather than inferred from the value, which for the beta row is
		// null.
		var numberParameter = new SqlCeParameter( "@3", number ) { DbType = System.Data.DbType.Int32 };
		return new Collection<SqlCeParameter> { new SqlCeParameter( "@1", id ), new SqlCeParameter( "@2", name ), numberParameter };
	}

	static List<string> ReadNames( string connection )
	{
		var names = new List<string>();
		using var conn = new SqlCeConnection( connection );
		using var command = new SqlCeCommand( "SELECT * FROM [Entry] ORDER BY [Name]", conn );
		conn.Open();
		using var reader = command.ExecuteReader();
		while( reader.Read() )
		{
			// Each row is written as Name, GetInt16 and GetNullableInt32. A NULL Number shows as 0
			// from the first and "null" from the second, as in "beta:0:null".
			names.Add( reader.GetString( "Name" ) + ":" + reader.GetInt16( "Number" ) + ":" + ( reader.GetNullableInt32( "Number" )?.ToString() ?? "null" ) );
		}
		return names;
	}

	[Fact]
	public void SqlHelpersCreateInsertReadAndDelete()
	{
		using var folder = new TempFolder();
		var connection = CreateDatabase( folder );
		var id = Guid.NewGuid();
		const string insert = "INSERT INTO [Entry] ([Id], [Name], [Number]) VALUES (@1, @2, @3)";

		SqlCeDataManagerSupport.RunNonQuerySQL( connection, insert, Row( id, "alpha", 7 ) );
		// Runs the one statement once for each parameter set.
		SqlCeDataManagerSupport.RunNonQuerySQLs( connection, insert, new Collection<Collection<SqlCeParameter>> { Row( Guid.NewGuid(), "beta", null ), Row( Guid.NewGuid(), "gamma", 3 ) } );
		Assert.Equal( new[] { "alpha:7:7", "beta:0:null", "gamma:3:3" }, ReadNames( connection ) );

		using( var conn = new SqlCeConnection( connection ) )
		using( var command = new SqlCeCommand( "UPDATE [Entry] SET [Data] = @Data, [Text] = @Text WHERE [Id] = @Id", conn ) )
		{
			// The casts to object pick the general overload. The next line uses the overload for a
			// property collection, and the empty collection reads back as a null Text.
			command.AddSqlParameter( "@Data", (object)new byte[] { 1, 2, 3 } );
			command.AddSqlParameter( "@Text", new ExtendedPropertyCollection() );
			command.AddSqlParameter( "@Id", (object)id );
			conn.Open();
			Assert.Equal( 1, command.ExecuteNonQuery() );
			// 'ALPHA' is expected to find 'alpha', so name comparison ignores case.
			command.CommandText = "SELECT * FROM [Entry] WHERE [Name] = 'ALPHA'";
			using var reader = command.ExecuteReader();
			Assert.True( reader.Read() );
			Assert.Equal( id, reader.GetGuid( "Id" ) );
			Assert.Equal( new byte[] { 1, 2, 3 }, reader.GetData( "Data" ) );
			Assert.Null( reader.GetString( "Text" ) );
		}

		// DELETE is written without FROM.
		SqlCeDataManagerSupport.RunNonQuerySQL( connection, "DELETE Entry WHERE [Name] = @1", new Collection<SqlCeParameter> { new SqlCeParameter( "@1", "beta" ) } );
		Assert.Equal( new[] { "alpha:7:7", "gamma:3:3" }, ReadNames( connection ) );

		// The unique constraint written as ALTER TABLE ... UNIQUE NONCLUSTERED holds.
		Assert.Throws<SqlCeException>( () => SqlCeDataManagerSupport.RunNonQuerySQL( connection, insert, Row( Guid.NewGuid(), "Gamma", 1 ) ) );
	}

	[Fact]
	public void TransactionScopeCommitsWhenCompletedAndRollsBackOtherwise()
	{
		using var folder = new TempFolder();
		var connection = CreateDatabase( folder );
		const string insert = "INSERT INTO [Entry] ([Id], [Name], [Number]) VALUES (@1, @2, @3)";

		// The completed scope commits. The second scope is disposed without Complete, so its
		// delete and insert are both rolled back, leaving only "kept".
		using( var scope = new TransactionScope() )
		{
			SqlCeDataManagerSupport.RunNonQuerySQL( connection, insert, Row( Guid.NewGuid(), "kept", 1 ) );
			scope.Complete();
		}
		using( new TransactionScope() )
		{
			SqlCeDataManagerSupport.RunNonQuerySQL( connection, "DELETE [Entry]", new Collection<SqlCeParameter>() );
			SqlCeDataManagerSupport.RunNonQuerySQL( connection, insert, Row( Guid.NewGuid(), "lost", 2 ) );
		}

		Assert.Equal( new[] { "kept:1:1" }, ReadNames( connection ) );
	}
}
