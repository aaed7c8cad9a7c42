using System;
using System.Windows.Controls;
using Component.BookView.Objects;
using Component.BookView.ViewPlugin;

namespace Component.BookView.Controls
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

                return (((Grid)base.Content).Children[0]).GetType();
            }
            set
            {
                ReplaceOldDisplayViewWithNewOne(value);
            }
        }

        /// <summary>
        /// The child is cast to BookViewBase, so any type given to CurrentViewType must derive
        /// from it.
        /// </summary>
        public BookViewBase CurrentView
        {
            get
            {
                if (((Grid)base.Content).Children.Count == 0)
                    return null;

                return (BookViewBase)((Grid)base.Content).Children[0];
            }
        }

		public ViewDocument ParentViewDocument { get; private set; }

		public ViewContainer(ViewDocument document)
		{
			this.ParentViewDocument = document;
			this.InitializeComponent();
		}

        /// <summary>
        /// The type needs a public parameterless constructor. The instance is created before the
        /// old one is removed, so a failing constructor leaves the old view in place.
        /// </summary>
        internal void ReplaceOldDisplayViewWithNewOne(Type viewType)
        {
            var newView = (Control)Activator.CreateInstance(viewType);

            ((Grid)this.Content).Children.Clear();

            // Width and height NaN size the view to the container.
            newView.Width = Double.NaN;
            newView.Height = Double.NaN;

            ((Grid)this.Content).Children.Add(newView);
        }
    }
}
