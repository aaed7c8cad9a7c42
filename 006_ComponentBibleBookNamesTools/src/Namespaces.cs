// Named in a using of ComponentProxy.cs; nothing in it is used, so it stays empty.
namespace Bible.Common.Tools
{
}
