using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bible.Controls
{
    /// <summary>
    /// An image (a menu-item icon) that shows a grey copy of its Source while it is disabled, as
    /// the icon of a disabled menu item should look.
    /// </summary>
    public class AutoGreyableImage : Image
    {
        static AutoGreyableImage()
        {
            IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, OnAutoGreyScaleImageIsEnabledPropertyChanged));
            SourceProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(null, OnAutoGreyScaleImageSourcePropertyChanged));
        }

        /// <summary>
        /// The image as it was given, kept while the grey copy is shown.
        /// </summary>
        private ImageSource _colourSource;
        private bool _settingGreySource;

        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ((AutoGreyableImage)source).UpdateImage();
        }

        private static void OnAutoGreyScaleImageSourcePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            AutoGreyableImage image = (AutoGreyableImage)source;
            if (image._settingGreySource == false)
            {
                image._colourSource = args.NewValue as ImageSource;
                image.UpdateImage();
            }
        }

        private void UpdateImage()
        {
            _settingGreySource = true;
            try
            {
                BitmapSource bitmap = _colourSource as BitmapSource;
                if (IsEnabled == false && bitmap != null)
                {
                    // The grey copy loses the alpha channel, so the original keeps the shape
                    // through the opacity mask.
                    Source = new FormatConvertedBitmap(bitmap, PixelFormats.Gray32Float, null, 0);
                    OpacityMask = new ImageBrush(bitmap);
                }
                else
                {
                    Source = _colourSource;
                    OpacityMask = null;
                }
            }
            finally
            {
                _settingGreySource = false;
            }
        }
    }
}
