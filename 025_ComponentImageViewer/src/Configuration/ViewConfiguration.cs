/*
 * Settings the module proxy saves as XML: the display configuration, created empty by default, and
 * the full type name of the view plugin to start with.
 */
using System;


namespace Component.ImageViewer.Configuration
{
    [Serializable]
    public class ViewConfiguration
    {
        public DisplayConfiguration ImageViewerDefenition { get; set; }

        public string DefaultViewType { get; set; }

        public ViewConfiguration()
        {
            ImageViewerDefenition = new DisplayConfiguration();
        }
    }
}
