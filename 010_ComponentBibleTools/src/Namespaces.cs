// Named in a using of both import processors; nothing in it is used, so it stays empty.
namespace Source.BibleData.Verses
{
}
