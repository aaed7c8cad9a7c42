/*
 * Serializable view settings: a display configuration, created with the default fonts, plus a
 * default view type name kept as a string.
 */
using System;

namespace Component.BookView.Configuration
{
    [Serializable]
    public class ViewConfiguration
    {
        public DisplayConfiguration BookViewDefenition { get; set; }
        public string DefaultViewType { get; set; }

        public ViewConfiguration()
        {
            BookViewDefenition = new DisplayConfiguration();
        }
    }
}
