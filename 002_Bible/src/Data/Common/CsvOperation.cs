using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Bible.Data.Common
{
	/// <summary>
	/// Splits quoted, delimited text into fields and builds such text back; line numbers of rows
	/// that fail to parse are kept in lineErrors.
	/// </summary>
	public class CsvOperation
	{
		private char QuoteChar =	'\"';
		private List<int> lineErrors = new List<int>();
		/// <summary>
		/// Strips the outer quote and turns each doubled quote into one; a value not starting with
		/// the quote comes back unchanged. The last character is assumed to be the closing quote,
		/// so "a""b" gives a"b.
		/// </summary>
		private string extractQuotedStr( string value, char QuoteChar )
		{
			string Result = "";
			int Count = 0;
			if( value == "" || value[0] != QuoteChar )
				return value;
			for( int i = 1; i < value.Length-1; i++ )
			{
				if( value[i] == QuoteChar )
				{
					Count++;
					if( Count == 2 )
					{
						Result += QuoteChar;
						Count = 0;
					}
				}
				else
				{
					Result += value[i];
				}
			}
			return Result;
		}
		private string QuoteStr( string value, char QuoteChar, char Delimiter )
		{
			// Only values holding a space, a quote or the delimiter get wrapped, and every inner
			// quote is doubled, so a"b becomes "a""b".
			if( value.Contains( " " ) || value.Contains( QuoteChar ) || value.Contains( Delimiter ) )
			{
				string Result = QuoteChar.ToString();
				for( int i = 0; i < value.Length; i++ )
				{
					if( value[i] == QuoteChar )
						Result += QuoteChar;
					Result += value[i];
				}
				return Result + QuoteChar;
			}
			else return value;
		}

		/// <summary>
		/// Quote handling uses the QuteChar argument.
		/// </summary>
		public StringCollection ParseQuotedStrings( string toPerse, char QuteChar, char Delimiter, int line )
		{
			char QuoteChar = QuteChar;
			StringCollection result = new StringCollection();
			string currentString = "";
			bool inDelimiter = false;
			try
			{
				for( int i = 0; i < toPerse.Length; i++ )
				{

					// If character is not a Quote or a delimter
					// Just add to the string.
					if( toPerse[i] != QuoteChar && toPerse[i] != Delimiter )
					{
						currentString += toPerse[i];
					}

					// If character is a Delimiter Char
					else if( toPerse[i] == Delimiter )
					{
						// If we are not working within a quote, add to array collection
						if( !inDelimiter )
						{
							string value = extractQuotedStr( currentString, QuoteChar );
							if( !String.IsNullOrEmpty( value ) )
							{
								result.Add( value );
							}
							currentString = "";
						}
						else
						{
							currentString += toPerse[i];
						}
					}
					else
					{
						//if it is the first character in the quoted text
						//then set inDelimiter to true
						if( toPerse[i] == QuoteChar && ( i == 0 || toPerse[i - 1] == Delimiter ) )
						{
							inDelimiter = true;
							currentString += toPerse[i];
						}
							//if it is the last character in the string then it is the line terminator
						else if( toPerse[i] == QuoteChar && i == toPerse.Length - 1 )
						{
							currentString += toPerse[i];
						}
							//if it is the last character in the quoted text
						else if( toPerse[i] == QuoteChar && toPerse[i + 1] == Delimiter )
						{
							inDelimiter = false;
							currentString += toPerse[i];
						}
						else if( toPerse[i] == QuoteChar )
						{
							currentString += toPerse[i];
						}
						else if( toPerse[i] == Delimiter )
						{
							currentString += toPerse[i];
						}
					}
				}
			}
			catch
			{
				// Any exception while scanning records the line number and keeps the fields parsed
				// so far.
				lineErrors.Add( line );
			}

			// The last field is always added, even when empty, so an empty input gives one empty
			// string.
			result.Add( extractQuotedStr( currentString, QuoteChar ) );
			currentString = "";
			return result;
		}

		public string[] fromCSV( string csvList, char QuoteChar, char Delimiter )
		{
			StringCollection Result = new StringCollection();
			Result = ParseQuotedStrings( csvList, QuoteChar, Delimiter, 0 );
			string[] toReturn = new string[Result.Count];
			Result.CopyTo( toReturn, 0 );
			return toReturn;
		}

		public List<StringCollection> fromCSV( StreamReader CsvStream, char QuoteChar, char Delimiter )
		{
			int count = 0;
			string Line;
			List<StringCollection> Result = new List<StringCollection>();

			// Lines are numbered from 1 for error reporting; each line becomes its own row.
			while( ( Line = CsvStream.ReadLine() ) != null )
			{
				count++;
				Result.Add( ParseQuotedStrings( Line, QuoteChar, Delimiter, count ) );
			}
			return Result;
		}

		public string toCSV( string[] textlines, char QuoteChar, char Delimiter )
		{
			string Result = "";

			foreach( string s in textlines )
			{
				Result += QuoteStr( s, QuoteChar, Delimiter ) + Delimiter;
			}
			if( Result.Length > 0 )
			{
				// Drops the trailing delimiter; an empty array gives an empty string.
				Result = Result.Remove( Result.Length - 1 );
			}

			return Result;
		}

		public static string[] ParseString( string searchString )
		{
			// A leading space is added; a quote opens a quoted phrase at the start or after a
			// delimiter; "a \"b c\"" gives a and b c.
			searchString = " " + searchString;
			CsvOperation perseClass = new CsvOperation();
			string[] result = perseClass.fromCSV( searchString, '\"', ' ' );
			return result;
		}
	}
}
