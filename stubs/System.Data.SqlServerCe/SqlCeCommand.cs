// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// A statement run on a SqlCeConnection. The SQL CE forms that SQLite does not take are
	/// rewritten here; the callers' SQL stays as written.
	/// </summary>
	public class SqlCeCommand : IDisposable
	{
		static readonly Regex DeleteWithoutFrom = new Regex( @"^\s*DELETE\s+(?!FROM\b)", RegexOptions.IgnoreCase );
		static readonly Regex AddConstraint = new Regex( @"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s+CONSTRAINT\s+(\S+)\s+(?:PRIMARY\s+KEY|UNIQUE(?:\s+NONCLUSTERED)?)\s*(\([^)]*\))", RegexOptions.IgnoreCase );
		static readonly Regex CreateTable = new Regex( @"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase );
		static readonly Regex TextColumnType = new Regex( @"\b(nvarchar\s*\(\s*\d+\s*\)|ntext)", RegexOptions.IgnoreCase );

		readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

		public SqlCeCommand()
		{
		}

		public SqlCeCommand( string commandText, SqlCeConnection connection )
		{
			CommandText = commandText;
			Connection = connection;
		}

		public SqlCeConnection Connection { get; set; }

		public string CommandText { get; set; }

		public SqlCeParameterCollection Parameters
		{
			get { return _parameters; }
		}

		public void Prepare()
		{
			// Prepares a fresh SQLite command that is then dropped, so nothing carries over to
			// later Execute calls, unlike the real SqlCeCommand, where Prepare readies the command
			// for them.
			Run( command => { command.Prepare(); return 0; } );
		}

		public int ExecuteNonQuery()
		{
			return Run( command => command.ExecuteNonQuery() );
		}

		public SqlCeDataReader ExecuteReader()
		{
			return Run( command => new SqlCeDataReader( command.ExecuteReader() ) );
		}

		/// <summary>
		/// Does nothing, unlike the real SqlCeCommand, which frees its resources.
		/// </summary>
		public void Dispose()
		{
		}

		internal static string Translate( string sql )
		{
			if( AddConstraint.IsMatch( sql ) )
			{
				return AddConstraint.Replace( sql, "CREATE UNIQUE INDEX $2 ON $1 $3" );
			}

			if( CreateTable.IsMatch( sql ) )
			{
				return TextColumnType.Replace( sql, "$1 COLLATE NOCASE" );
			}

			return DeleteWithoutFrom.Replace( sql, "DELETE FROM " );
		}

		T Run<T>( Func<SqliteCommand, T> action )
		{
			if( Connection == null || Connection.Inner == null )
			{
				throw new InvalidOperationException( "The connection is not open." );
			}

			var command = Connection.Inner.CreateCommand();
			command.CommandText = Translate( CommandText );
			command.Transaction = Connection.InnerTransaction;
			foreach( var parameter in _parameters.Items )
			{
				command.Parameters.AddWithValue( parameter.ParameterName, parameter.Value ?? DBNull.Value );
			}

			try
			{
				return action( command );
			}
			catch( SqliteException ex )
			{
				throw SqlCeException.From( ex );
			}
		}
	}
}
