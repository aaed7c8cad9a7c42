/*
 * Describes what a view displays: an image location and a description. The two-argument
 * constructor keeps only its first argument, as ImageLocation.
 */
using System.Collections.ObjectModel;

namespace Component.ImageViewer.Objects
{
    public class ViewDisplayArguments
    {
        public string ImageLocation { get; set; }
        public string Description { get; set; }
        public ViewDisplayArguments() { }
        public ViewDisplayArguments(string verseNumber, Collection<string> somethingToSelect)
            : this()
        {
            ImageLocation = verseNumber;
        }
    }
}
