/*
 * Extends WebClient with one settable DownloadFor property that holds any object beside the
 * client's downloads.
 */
using System.Net;

namespace Component.ResourceUpdates.Controls
{
    /// <summary>
    /// Wykonuje pobranie pliku asynchronicznie
    /// </summary>
    public class DownloadManager : WebClient
    {
        public object DownloadFor { get; set; }

        public DownloadManager()
            : base()
        {
        }
    }

}
