namespace Component.DictionaryTools.Import
{
	/// <summary>
	/// Specifies the parameters for Import step event.
	/// </summary>
	public class ImportStepEventArgs
	{
		/// <summary>
		/// Gets the import step message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Gets the progress percentage
		/// </summary>
		public double ProgressPercentage { get; private set; }

		/// <summary>
		/// Gets the value that specifies whether error was raised or not
		/// </summary>
		public bool IsError { get; private set; }

		/// <summary>
		/// Initializes a new instance of the ImportStepEventArgs class
		/// </summary>
		public ImportStepEventArgs()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ImportStepEventArgs class
		/// </summary>
		/// <param name="message">Information about the step in the import process</param>
		/// <param name="progressPercentage">a number between 0 and 100 that indicates the progress completion</param>
		/// <param name="isError">Indicates whether error occurred or not</param>
		public ImportStepEventArgs(string message, double progressPercentage, bool isError)
		{
			// No range check is applied here. Consumers must ignore values outside 0 to 100
			// themselves, as the import dialog does for values above 100.
			this.Message = message;
			this.ProgressPercentage = progressPercentage;
			this.IsError = isError;
		}
	}
}
