using System.Runtime.CompilerServices;

// The tests drive the bookmark jobs through the internal members the panel calls.
[assembly: InternalsVisibleTo("Bible.Tests")]
