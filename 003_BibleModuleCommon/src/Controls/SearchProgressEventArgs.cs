namespace Bible.Module.Common.Controls
{
  using System;

  /// <summary>
  /// Carries a text message from a search control to SearchFinished handlers; an empty message is
  /// sent when the background worker completes.
  /// </summary>
  public class SearchProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SearchProgressEventArgs"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public SearchProgressEventArgs(string message)
    {
      this.Message = message;
    }

    /// <summary>
    /// Gets the message.
    /// </summary>
    /// <value>The message.</value>
    public string Message { get; private set; }
  }
}
