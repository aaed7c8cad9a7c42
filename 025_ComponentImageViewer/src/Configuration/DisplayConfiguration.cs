/*
 * Serializable display settings, currently empty, handed to every view.
 */
using System;


namespace Component.ImageViewer.Configuration
{
    [Serializable]
    public class DisplayConfiguration
    {
        public DisplayConfiguration()
        {
        }
    }
}
