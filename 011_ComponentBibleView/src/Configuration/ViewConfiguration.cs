using System;

namespace Component.BibleView.Configuration
{
    /// <summary>
    /// Configuration properties for the viewer (for BibleView.cs)
    /// </summary>
    [Serializable]
    public class ViewConfiguration
    {
        /// <summary>
        /// Defenition of the Bible Viewer Control
        /// </summary>
        public DisplayConfiguration BibleViewDefenition { get; set; }
        public string DefaultViewType { get; set; }
        public bool LineWrap { get; set; }

        public ViewConfiguration()
        {
            // Line wrapping is on unless a loaded configuration turns it off.
            LineWrap = true;

            // Starts with the default fonts so a new configuration never has a null display
            // definition.
            BibleViewDefenition = new DisplayConfiguration();
        }
    }
}
