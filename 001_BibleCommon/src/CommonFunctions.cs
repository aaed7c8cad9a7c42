/*
 * Static helpers used across the program. They pump the WPF dispatcher, walk element trees,
 * convert a System.Drawing bitmap to a WPF image and locate application and per-user folders. They
 * also read and write entries of the single shared SettingsBucket.DataBucket by key. The per-user
 * folder path is cached after its first computation.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bible.Common.Data;


namespace Bible.Common
{
    static public class CommonFunctions
    {
        static private string _localSettingsPath;

        #region DoEvents
        // Needed for WPF

        delegate void EmptyDelegate();

        /// <summary>
        /// Invokes an empty delegate synchronously at Background priority, so the call returns only
        /// after the dispatcher has handled queued work of higher priority, such as layout and
        /// rendering.
        /// </summary>
        static public void DoEvents()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new EmptyDelegate(delegate { }));
        }
        #endregion

        #region Get WPF Handle
        /// <summary>
        /// Walks up the logical Parent chain, not the visual tree, and returns null when the chain
        /// ends without reaching a Window. The cast requires every parent to be a FrameworkElement.
        /// </summary>
        static public Window FindWindow(this FrameworkElement control)
        {
            if (control != null)
            {
                if (control is Window)
                    return (control as Window);

                if (control.Parent != null)
                    return FindWindow((FrameworkElement)control.Parent);
            }
            return null;
        }


        /// <summary>
        /// Depth-first search through content controls and panels; a panel's children are
        /// searched in order until a match is found.
        /// </summary>
        static public FrameworkElement FindControlOfType<T>(FrameworkElement control)
        {
            // For a ContentControl that is not itself T, only its Content is searched. Content
            // that is not a FrameworkElement ends that branch with null.
            if (control != null)
            {
                if (control is T)
                    return control;

                // Suchen im Content
                ContentControl cc = (control as ContentControl);
                if (cc != null)
                    return FindControlOfType<T>(cc.Content as FrameworkElement);

                // Präsentert Panel?
                Panel p = (control as Panel);
                if (p != null)
                {
                    foreach (var child in p.Children)
                    {
                        FrameworkElement found = FindControlOfType<T>(child as FrameworkElement);
                        if (found != null)
                            return found;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Bitmap to BitmapImage
        /// <summary>
        /// Converts a bitmap to bitmapimage
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        static public BitmapImage GetImage(Bitmap image)
        {
            BitmapImage returnee = new BitmapImage();

            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            // Save leaves the stream position at the end; without rewinding, the image would read
            // no data.
            ms.Seek(0, SeekOrigin.Begin);
            returnee.BeginInit();
            returnee.StreamSource = ms;
            returnee.EndInit();
            return returnee;
        } 
        #endregion

        #region Folders
        static public string GetApplicationRootFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }


        static public string GetUserLocalSettingsFolder()
        {
            // On the first call this builds the path and creates the e-B4x folder under the user's
            // local application data if it is missing. Later calls return the cached path without
            // checking that the folder still exists.
            if (String.IsNullOrEmpty(_localSettingsPath))
            {
                // prepare the path for the user settings
                _localSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "e-B4x");

                // Check if e-B4x dir is missing and create it 
                if (!Directory.Exists(_localSettingsPath))
                    Directory.CreateDirectory(_localSettingsPath);
            }
            return _localSettingsPath;
        }
        #endregion

        // DataBucket
        #region Functions to work with DataBucket

        static public T GetObjectFromSettingsBucket<T>(string bucketTypeName)
        {
            // Returns default(T) for a missing key; a stored value of another type makes the cast
            // throw.
            if (SettingsBucket.DataBucket.ContainsKey(bucketTypeName))
                return (T)SettingsBucket.DataBucket[bucketTypeName];
            
            return default(T);
        }


        static public void SetObjectIntoSettingsBucket(string bucketTypeName, object value)
        {
            // Goes through SettingsBucket members that raise its change event: the indexer reports
            // change and Add reports add.
            if (SettingsBucket.DataBucket.ContainsKey(bucketTypeName))
                SettingsBucket.DataBucket[bucketTypeName] = value;
            else
                SettingsBucket.DataBucket.Add(bucketTypeName, value);
        } 
        #endregion
    }
}
