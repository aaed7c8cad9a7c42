namespace Component.DictionaryTools.Import
{
	/// <summary>
	/// Specifies the parameters for Import finished event.
	/// </summary>
	public class ImportFinishedEventArgs
	{
		/// <summary>
		/// Gets the import finished message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Gets the value that specifies whether error was raised or not
		/// </summary>
		public bool IsError { get; private set; }

		/// <summary>
		/// Initializes a new instance of the ImportFinishedEventArgs class
		/// </summary>
		public ImportFinishedEventArgs()
		{ 
		}

		/// <summary>
		/// Initializes a new instance of the ImportFinishedEventArgs class
		/// </summary>
		/// <param name="message">Information about the step in the import process</param>
		/// <param name="isError">Indicates whether error occurred or not</param>
		public ImportFinishedEventArgs(string message, bool isError)
		{
			// Message and IsError can only be set through this constructor; the parameterless form
			// leaves them null and false.
			this.Message = message;
			this.IsError = isError;
		}
	}
}
