using System;
using System.Windows.Controls;
using System.Windows;
using Component.ImageViewer.Properties;
using Component.ImageViewer.ViewPlugin;
using Component.ImageViewer.Objects;

namespace Component.ImageViewer.Controls
{
	/// <summary>
	/// Interaction logic for ViewContainer.xaml
	/// </summary>
	public partial class ViewContainer : UserControl
	{
		/// <summary>
		/// The view is the Grid's single child, and the getter returns null when there is no child.
		/// Setting the property always creates a fresh instance of the given type.
		/// </summary>
		public Type CurrentViewType
        {
            get
            {
                if (((Grid)base.Content).Children.Count == 0)
                    return null;

                Type viewType = (((Grid)base.Content).Children[0]).GetType();
                return viewType;
            }
            set
            {
                ReplaceOldDisplayViewWithNewOne(value);
            }
        }

        /// <summary>
        /// The child is cast to ImageViewerBase, so any type given to CurrentViewType must derive
        /// from it, or this getter throws.
        /// </summary>
        public ImageViewerBase CurrentView
        {
            get
            {
                if (((Grid)base.Content).Children.Count == 0)
                    return null;

                return (ImageViewerBase)((Grid)base.Content).Children[0];
            }
        }

		public ViewDocument ParentViewDocument { get; private set; }

		public ViewContainer(ViewDocument document)
		{
			this.ParentViewDocument = document;
			this.InitializeComponent();
		}

        /// <summary>
        /// The type needs a public parameterless constructor and must be a Control. The instance is
        /// created before Clear, so a failing constructor leaves the old view in place.
        /// </summary>
        internal void ReplaceOldDisplayViewWithNewOne(Type viewType)
        {
            // Remove old view and add a new one
            var newView = (Control)Activator.CreateInstance(viewType);

            ((Grid)this.Content).Children.Clear();

            //
            // NOTE: This is an ugly fix to make the user control fit its container.
            // After replacing user control with similar (with one item only), this block of code makes content fit container.
            // setting both height and width to NaN (Not a Number) will give the effect of auto size.
            //
            newView.Width = Double.NaN;
            newView.Height = Double.NaN;


            ((Grid)this.Content).Children.Add(newView);
        }
    }
}
