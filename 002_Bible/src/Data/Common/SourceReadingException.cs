/*
 * Custom exception with empty, message, and message-plus-inner constructors, all forwarding to
 * Exception.
 */
using System;

namespace Bible.Data.Common
{
	public class SourceReadingException : Exception
	{
		public SourceReadingException()
		{
		}

		public SourceReadingException( string message )
			: base( message )
		{
		}

		public SourceReadingException( string message, Exception inner )
			: base( message, inner )
		{
		}
	}
}
