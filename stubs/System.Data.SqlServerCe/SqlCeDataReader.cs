// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// Forward-only rows of a query. Only ordinal readers exist: the column-name readers are the
	/// extension methods of Bible.Common.Data.SqlCeDataManagerSupport.
	/// </summary>
	public class SqlCeDataReader : IDisposable
	{
		readonly SqliteDataReader _reader;

		internal SqlCeDataReader( SqliteDataReader reader )
		{
			_reader = reader;
		}

		public int Depth
		{
			get { return 0; }
		}

		public bool Read()
		{
			try
			{
				return _reader.Read();
			}
			catch( SqliteException ex )
			{
				throw SqlCeException.From( ex );
			}
		}

		public int GetOrdinal( string name )
		{
			return _reader.GetOrdinal( name );
		}

		public bool IsDBNull( int ordinal )
		{
			return _reader.IsDBNull( ordinal );
		}

		public Guid GetGuid( int ordinal )
		{
			return _reader.GetGuid( ordinal );
		}

		public short GetInt16( int ordinal )
		{
			return _reader.GetInt16( ordinal );
		}

		public int GetInt32( int ordinal )
		{
			return _reader.GetInt32( ordinal );
		}

		public string GetString( int ordinal )
		{
			return _reader.GetString( ordinal );
		}

		public object GetValue( int ordinal )
		{
			return _reader.GetValue( ordinal );
		}

		public void Dispose()
		{
			_reader.Dispose();
		}
	}
}
