// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// A database error. ErrorCode is E_FAIL (-2147467259) only when the file is not a database
	/// (SQLITE_NOTADB); every other fault carries the SQLite result code, so no caller deletes a
	/// data file because it was locked or missing.
	/// </summary>
	public class SqlCeException : DbException
	{
		const int SqliteNotADatabase = 26;
		const int NotADatabaseErrorCode = -2147467259;

		public SqlCeException( string message, Exception innerException, int errorCode )
			: base( message, innerException )
		{
			HResult = errorCode;
		}

		internal static SqlCeException From( SqliteException ex )
		{
			var code = ex.SqliteErrorCode & 0xFF;
			return new SqlCeException( ex.Message, ex, code == SqliteNotADatabase ? NotADatabaseErrorCode : code );
		}
	}

	/// <summary>
	/// Declared for the callers' catch blocks; SQLite has no older file format, so it is never thrown.
	/// </summary>
	public class SqlCeInvalidDatabaseFormatException : SqlCeException
	{
		public SqlCeInvalidDatabaseFormatException( string message, Exception innerException, int errorCode )
			: base( message, innerException, errorCode )
		{
		}
	}
}
