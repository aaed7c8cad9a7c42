/*
 * Static helpers for a SQL Server Compact database. They build a connection string from a file
 * path, run one or many non-query statements, and upgrade the file. Extension methods read and
 * bind column values on readers and commands. Each runner opens its own connection and closes it
 * before returning, so no connection is shared between calls. Reader getters turn a database NULL
 * into null, zero or Guid.Empty instead of throwing, and the AddSqlParameter overloads turn null
 * or empty input into DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text;
using Bible.Data.Common;

namespace Bible.Common.Data
{
	public static class SqlCeDataManagerSupport
	{
		public static string CreateConnectionString( string sourcePath )
		{
			// Empty paths are rejected as well as null ones, both with ArgumentNullException.
			if( string.IsNullOrEmpty( sourcePath ) )
			{
				throw new ArgumentNullException( "sourcePath" );
			}

			// The path is wrapped in double quotes so a path with spaces stays one value, e.g.
			// C:\a b.sdf gives Data Source="C:\a b.sdf".
			return string.Format( "Data Source=\"{0}\"", sourcePath );
		}

		public static void RunNonQuerySQL( string connectionStr, string sqlCeCommand, System.Collections.ObjectModel.Collection<SqlCeParameter> parameters )
		{
			using( var conn = new SqlCeConnection( connectionStr ) )
			using( var command = new SqlCeCommand( sqlCeCommand, conn ) )
			{
				// Parameters are attached before Open, so a null collection throws here before any
				// connection is opened.
				command.Parameters.AddRange( parameters.ToArray() );
				conn.Open();
				command.ExecuteNonQuery();
				conn.Close();
			}
		}

		public static void RunNonQuerySQLs( string connectionStr, string sqlCommand, Collection<Collection<SqlCeParameter>> allVerseParams )
		{
			using( var conn = new SqlCeConnection( connectionStr ) )
			using( var command = new SqlCeCommand( sqlCommand, conn ) )
			{
				conn.Open();
				// The command is prepared once and reused for every parameter set, so each set
				// must match the placeholders in sqlCommand.
				command.Prepare();

				foreach( var list in allVerseParams )
				{
					// Clearing first stops the previous set's parameters from piling up on the
					// reused command.
					command.Parameters.Clear();
					command.Parameters.AddRange( list.ToArray() );
					command.ExecuteNonQuery();
				}
				conn.Close();
			}

			
			// After all rows are written and the connection is disposed, the database file is
			// shrunk to reclaim free space. This happens on every call, even when allVerseParams
			// is empty.
			using( var engine = new SqlCeEngine( connectionStr ) )
			{
				engine.Shrink();
			}
		}

		public static void RunNonQuerySQL( string connectionStr, System.Collections.ObjectModel.Collection<string> sqlCeCommands )
		{
			using( var conn = new SqlCeConnection( connectionStr ) )
			using( var command = new SqlCeCommand() )
			{
				command.Connection = conn;
				conn.Open();

				// Statements run in list order on one open connection. A failing statement throws
				// and skips the rest, and no transaction undoes those already run.
				for( int ix = 0; ix < sqlCeCommands.Count; ix++ )
				{
					command.CommandText = sqlCeCommands[ix];
					command.ExecuteNonQuery();
				}

				conn.Close();
			}
		}

		public static bool UpgradeDatabase( string sourcePath )
		{
			Bible.Common.Actions.MessengerInfoMessage.SendMessage( Bible.Data.Common.Properties.Resources.ModuleName, string.Format( Bible.Data.Common.Properties.Resources.TryingToUpgradeDataSourceMessage, sourcePath ) );
			var connString = CreateConnectionString( sourcePath );
			try
			{
				SqlCeEngine engine = new SqlCeEngine( connString );
				// Any exception is reported as false rather than thrown, so callers learn only
				// success or failure.
				engine.Upgrade();
			}
			catch( Exception )
			{
				return false;
			}

			return true;
		}

		public static Version GetVersion( this SqlCeDataReader reader, string columnName )
		{
			// The column is read as text and parsed. NULL or unparsable text such as "abc" gives
			// null, while "1.2" gives version 1.2.
			var dataStr = GetString( reader, columnName );

			Version result;

			var success = Version.TryParse( dataStr, out result );

			return success ? result : null;
		}


		public static Guid GetGuid( this SqlCeDataReader reader, string columnName )
		{
			var guidOrdinal = reader.GetOrdinal( columnName );

			return reader.IsDBNull( guidOrdinal ) ? Guid.Empty : reader.GetGuid( guidOrdinal );
		}

		public static short GetInt16( this SqlCeDataReader reader, string columnName )
		{
			var dataOrdinal = reader.GetOrdinal( columnName );
			// NULL reads as 0 and cannot be told apart from a stored zero.
			return reader.IsDBNull( dataOrdinal ) ? default( short ) : reader.GetInt16( dataOrdinal );
		}

		public static int? GetNullableInt32( this SqlCeDataReader reader, string columnName )
		{
			var dataOrdinal = reader.GetOrdinal( columnName );
			// Unlike GetInt32, a NULL column stays distinguishable as null.
			return reader.IsDBNull( dataOrdinal ) ? default( int? ) : reader.GetInt32( dataOrdinal );
		}

		public static int GetInt32( this SqlCeDataReader reader, string columnName )
		{
			var dataOrdinal = reader.GetOrdinal( columnName );
			return reader.IsDBNull( dataOrdinal ) ? default( int ) : reader.GetInt32( dataOrdinal );
		}

		public static string GetString( this SqlCeDataReader reader, string columnName )
		{
			var dataOrdinal = reader.GetOrdinal( columnName );
			return reader.IsDBNull( dataOrdinal ) ? null : reader.GetString( dataOrdinal );
		}

		public static Byte[] GetData( this SqlCeDataReader reader, string columnName )
		{
			var dataOrdinal = reader.GetOrdinal( columnName );
			// The raw value is cast to a byte array, so the column must hold binary data.
			return reader.IsDBNull( dataOrdinal ) ? null : (Byte[])reader.GetValue( dataOrdinal );
		}


		public static void AddSqlParameter( this SqlCeCommand command, string paramName, object value )
		{
			// Null is replaced by DBNull.Value, the value ADO.NET parameters use for a database
			// NULL.
			if( value != null )
			{
				command.Parameters.AddWithValue( paramName, value );
				return;
			}

			command.Parameters.AddWithValue( paramName, DBNull.Value );
		}

		public static void AddSqlParameter( this SqlCeCommand command, string paramName, ExtendedPropertyCollection properties )
		{
			var result = string.Empty;
			// A null or empty collection, and one that serializes to an empty string, are stored
			// as NULL. Otherwise the name:value| text is stored, e.g. a=1 gives "a:1|".
			if( properties != null && properties.Count() > 0 )
			{
				result = properties.GetPropertyStringValue();
			}

			if( !string.IsNullOrEmpty( result ) )
			{
				command.Parameters.AddWithValue( paramName, result );
				return;
			}

			command.Parameters.AddWithValue( paramName, DBNull.Value );
		}

		public static void AddSqlParameter( this SqlCeCommand command, string paramName, Version version )
		{
			if( version != null )
			{
				// Stored as text such as "1.2.3", the form GetVersion parses back.
				command.Parameters.AddWithValue( paramName, version.ToString() );
				return;
			}

			command.Parameters.AddWithValue( paramName, DBNull.Value );
		}
	}
}
