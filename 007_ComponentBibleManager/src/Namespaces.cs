// Named in a using of BibleBooksExplorer.xaml.cs; nothing in it is used, so it stays empty.
namespace Component.BibleManager.Commands
{
}
