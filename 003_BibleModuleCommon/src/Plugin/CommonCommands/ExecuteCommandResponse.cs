namespace Bible.Module.Common.Plugin.CommonCommands
{
  using System;

  /// <summary>
  /// Result a module returns when a common command runs; by default the host does not handle the
  /// content itself.
  /// </summary>
  public class ExecuteCommandResponse
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecuteCommandResponse"/> class.
    /// </summary>
    public ExecuteCommandResponse()
    {
      this.UseCommonHandler = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecuteCommandResponse"/> class.
    /// </summary>
    /// <param name="useCommonHandler">if set to <c>true</c> [use common handler].</param>
    /// <param name="content">The content.</param>
    /// <param name="objectContentType">Type of the object content.</param>
    /// <param name="name">The name.</param>
    public ExecuteCommandResponse(bool useCommonHandler, object content, ContentType objectContentType, string name)
    {
      // This check reads the properties before they are assigned, so it sees their default values.
      if (this.UseCommonHandler)
      {
        if (content == null || this.ObjectContentType == ContentType.None)
        {
          throw new ArgumentException("If the content should be handled by common routines neither content should be null nor content type set to ContentType.None");
        }
      }

      this.UseCommonHandler = useCommonHandler;
      this.Content = content;
      this.ObjectContentType = objectContentType;
      this.Name = name;
    }

    /// <summary>
    /// Gets or sets the name of the content.
    /// </summary>
    /// <value>The name of the content.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether use the multidocument routine is used.
    /// When this property is set to <c>true</c> the host should, create a new instance of the content and set the content.
    /// </summary>
    /// <value><c>true</c> if [use common handler]; otherwise, <c>false</c>.</value>
    public bool UseCommonHandler { get; set; }

    /// <summary>
    /// Gets or sets the content to be handled.
    /// </summary>
    /// <value>The content.</value>
    public object Content { get; set; }

    /// <summary>
    /// Gets or sets the type of the object content.
    /// </summary>
    /// <value>The type of the object content.</value>
    public ContentType ObjectContentType { get; set; }
  }
}
