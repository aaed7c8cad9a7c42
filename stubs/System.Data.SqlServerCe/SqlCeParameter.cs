// Stand-in for System.Data.SqlServerCe, written from this program's callers; hands the work to Microsoft.Data.Sqlite.
using System.Collections.Generic;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// A named value. The type and size are kept but ignored: the value's own type decides how
	/// SQLite stores it, and a null value is sent as SQL NULL.
	/// </summary>
	public class SqlCeParameter
	{
		public SqlCeParameter( string parameterName, SqlDbType dbType, int size )
		{
			ParameterName = parameterName;
		}

		public SqlCeParameter( string parameterName, object value )
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; private set; }

		public object Value { get; set; }

		public DbType DbType { get; set; }
	}

	public class SqlCeParameterCollection
	{
		internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

		public SqlCeParameter AddWithValue( string parameterName, object value )
		{
			var parameter = new SqlCeParameter( parameterName, value );
			Items.Add( parameter );
			return parameter;
		}

		public void AddRange( Array values )
		{
			foreach( SqlCeParameter parameter in values )
			{
				Items.Add( parameter );
			}
		}

		public void Clear()
		{
			Items.Clear();
		}
	}
}
