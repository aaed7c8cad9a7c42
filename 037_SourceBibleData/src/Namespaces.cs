// Named in a using of VerseNumber.cs; nothing in it is used, so it stays empty.
namespace Bible.Data.Common.Resource.XmlResource
{
}
