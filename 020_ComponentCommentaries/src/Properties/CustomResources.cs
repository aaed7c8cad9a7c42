/*
 * Exposes one static Resources instance, shared by all instances, through LocalizedStrings for
 * binding; assigning the property discards the value and only raises PropertyChanged, so bound
 * views re-read the strings.
 */
using System.Security.Permissions;
using System.ComponentModel;

namespace Component.Commentaries.Properties
{
	public class CustomResources : Resources, System.ComponentModel.INotifyPropertyChanged
	{
		static Resources _strings = new Resources();

		public global::Component.Commentaries.Properties.Resources LocalizedStrings
		{
			get
			{
				return _strings;
			}
			set
			{
				OnPropertyChanged("LocalizedStrings");
			}
	}
	private void OnPropertyChanged(string propertyName){
		if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	public event PropertyChangedEventHandler PropertyChanged;

	}
}
