/*
 * Lets the user pick the number of search result panels in a combo box. The zero-based selected
 * index maps to the one-based count stored under the shared settings key "SearchResultPanelCount".
 */
namespace Component.SearchResults.Controls
{
	using Bible.Common;
	using Bible.Common.Data;
	using Bible.Module.Common.Plugin.Configuration;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Interaction logic for SearchPanelConfig.xaml
	/// </summary>
	public partial class SearchPanelConfig : UserControl, IConfigurationPage
	{
		public SearchPanelConfig()
		{
			InitializeComponent();
			// A stored count of 3 selects index 2. The cast needs the key to already hold an int;
			// ComponentProxy.Initialize stores one from the saved configuration.
			this._cmbPanelCount.SelectedIndex = (int)SettingsBucket.DataBucket["SearchResultPanelCount"] - 1;
		}

		public string ConfigurationTitle
		{
			get { return Properties.Resources.SearchResultConfigTitle; }
		}

		public string ShortcutButtonName
		{
			get { return Properties.Resources.SearchResultConfigButtonName; }
		}

		public string HelpInformation
		{
			get { return Properties.Resources.SearchResultConfigHelpText; }
		}

		public ImageSource HelpImage
		{
            get { return CommonFunctions.GetImage(Properties.Resources.Search_Folder16); }
		}

		/// <summary>
		/// Cancelling leaves the settings bucket untouched, while Accept and Apply both write it.
		/// </summary>
		public void ConfigurationCancelled()
		{
			// nothing to do here
		}

		public void ConfigurationAccept()
		{
			SaveConfiguration();
		}

		public void ConfigurationApply()
		{
			SaveConfiguration();
		}

		private void SaveConfiguration()
		{
			// This reverses the constructor's mapping. ComponentProxy listens for changes to this
			// key and passes the new count to the result panel.
			SettingsBucket.DataBucket["SearchResultPanelCount"] = this._cmbPanelCount.SelectedIndex + 1;
		}
	}
}
