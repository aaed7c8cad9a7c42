// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// File-level operations. CreateDatabase makes a new empty database file (never over an
	/// existing one, never its folder); Shrink and Upgrade have nothing to do for SQLite.
	/// </summary>
	public class SqlCeEngine : IDisposable
	{
		const int SqliteCantOpen = 14;

		readonly string _path;

		public SqlCeEngine( string connectionString )
		{
			_path = SqlCeConnection.DataSourceOf( connectionString );
		}

		public void CreateDatabase()
		{
			if( File.Exists( _path ) )
			{
				throw new SqlCeException( "The database file already exists: " + _path, null, SqliteCantOpen );
			}

			try
			{
				SqlCeConnection.OpenSqlite( _path, SqliteOpenMode.ReadWriteCreate ).Dispose();
			}
			catch( SqliteException ex )
			{
				throw SqlCeException.From( ex );
			}
		}

		public void Shrink()
		{
		}

		public void Upgrade()
		{
		}

		public void Dispose()
		{
		}
	}
}
