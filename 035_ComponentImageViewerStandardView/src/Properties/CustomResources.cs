/*
 * Shares one static Resources instance across all CustomResources objects through
 * LocalizedStrings, raising PropertyChanged so that bound listeners read it again.
 */
namespace Component.ImageViewer.StandardView.Properties
{
	using System.ComponentModel;

	public class CustomResources : Resources, INotifyPropertyChanged 
	{
		private static Resources _strings;

		public event PropertyChangedEventHandler PropertyChanged;

		public Resources LocalizedStrings
		{
			get { return CustomResources._strings; }
			// The assigned value is discarded, so setting the property only tells listeners to
			// refresh from the shared instance.
			set
			{
				this.OnPropertyChanged("LocalizedStrings");
			}
		}

		static CustomResources()
		{
			CustomResources._strings = new Resources();
		}

		public CustomResources()
		{
		}

		private void OnPropertyChanged(string propertyName)
		{
			// Copying the handler to a local first keeps the null check and the call on the same
			// delegate.
			PropertyChangedEventHandler pChanged = this.PropertyChanged;
			if (pChanged != null)
			{
				pChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
				return;
			}
		}
	}
}
