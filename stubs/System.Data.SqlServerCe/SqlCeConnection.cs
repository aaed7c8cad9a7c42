// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Transactions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// A connection to one database file. It never creates the file (SqlCeEngine does). Opened
	/// inside a TransactionScope it shares one SQLite connection and transaction per scope and
	/// file, committed or rolled back with the scope; Close inside a scope only detaches.
	/// </summary>
	public class SqlCeConnection : IDisposable
	{
		readonly string _path;
		EnlistedConnection _enlisted;

		public SqlCeConnection( string connectionString )
		{
			_path = DataSourceOf( connectionString );
		}

		internal SqliteConnection Inner { get; private set; }

		internal SqliteTransaction InnerTransaction
		{
			get { return _enlisted != null ? _enlisted.Transaction : null; }
		}

		public void Open()
		{
			try
			{
				if( Transaction.Current != null )
				{
					_enlisted = EnlistedConnection.For( Transaction.Current, _path );
					Inner = _enlisted.Connection;
				}
				else
				{
					Inner = OpenSqlite( _path, SqliteOpenMode.ReadWrite );
				}
			}
			catch( SqliteException ex )
			{
				throw SqlCeException.From( ex );
			}
		}

		public void Close()
		{
			if( _enlisted == null && Inner != null )
			{
				Inner.Dispose();
			}

			_enlisted = null;
			Inner = null;
		}

		public void Dispose()
		{
			Close();
		}

		internal static string DataSourceOf( string connectionString )
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			object dataSource;
			builder.TryGetValue( "Data Source", out dataSource );
			return Path.GetFullPath( Convert.ToString( dataSource ) );
		}

		internal static SqliteConnection OpenSqlite( string path, SqliteOpenMode mode )
		{
			var builder = new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false };
			var connection = new SqliteConnection( builder.ToString() );
			connection.Open();
			connection.CreateFunction<string, string, bool>( "like", Like, true );
			return connection;
		}

		/// <summary>
		/// LIKE as SQL CE compares text: case ignored for every letter, % and _ as wildcards, and a
		/// NULL value never matches.
		/// </summary>
		static bool Like( string pattern, string value )
		{
			if( pattern == null || value == null )
			{
				return false;
			}

			var regex = "^" + Regex.Escape( pattern ).Replace( "%", ".*" ).Replace( "_", "." ) + "$";
			return Regex.IsMatch( value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant );
		}

		/// <summary>
		/// The SQLite connection of one ambient transaction and file, enlisted as a volatile
		/// resource: commits in the prepare phase, rolls back otherwise, then closes.
		/// </summary>
		sealed class EnlistedConnection : IEnlistmentNotification
		{
			static readonly Dictionary<string, EnlistedConnection> Registry = new Dictionary<string, EnlistedConnection>();

			readonly string _key;
			readonly object _sync = new object();

			EnlistedConnection( string key, SqliteConnection connection )
			{
				_key = key;
				Connection = connection;
				Transaction = connection.BeginTransaction();
			}

			public SqliteConnection Connection { get; private set; }

			public SqliteTransaction Transaction { get; private set; }

			public static EnlistedConnection For( Transactions.Transaction ambient, string path )
			{
				var key = ambient.TransactionInformation.LocalIdentifier + "|" + path;
				lock( Registry )
				{
					EnlistedConnection enlisted;
					if( !Registry.TryGetValue( key, out enlisted ) )
					{
						enlisted = new EnlistedConnection( key, OpenSqlite( path, SqliteOpenMode.ReadWrite ) );
						ambient.EnlistVolatile( enlisted, EnlistmentOptions.None );
						Registry.Add( key, enlisted );
					}
					return enlisted;
				}
			}

			public void Prepare( PreparingEnlistment preparingEnlistment )
			{
				try
				{
					lock( _sync )
					{
						Transaction.Commit();
						Transaction = null;
					}
					preparingEnlistment.Prepared();
				}
				catch( SqliteException ex )
				{
					End();
					preparingEnlistment.ForceRollback( SqlCeException.From( ex ) );
				}
			}

			public void Commit( Enlistment enlistment )
			{
				End();
				enlistment.Done();
			}

			public void Rollback( Enlistment enlistment )
			{
				End();
				enlistment.Done();
			}

			public void InDoubt( Enlistment enlistment )
			{
				End();
				enlistment.Done();
			}

			void End()
			{
				lock( Registry )
				{
					Registry.Remove( _key );
				}

				lock( _sync )
				{
					if( Transaction != null )
					{
						Transaction.Rollback();
						Transaction = null;
					}
					Connection.Dispose();
				}
			}
		}
	}
}
