/*
 * Provides a dialog that imports a legacy dictionary file chosen with a WinForms file picker.
 * Import runs synchronously on the UI thread through LegacyImportProcessor. The processor's step
 * and finish events update the progress bar and the log text, and CommonFunctions.DoEvents lets
 * the window repaint between steps. Buttons are disabled during the run; the finish handler
 * re-enables both.
 */
namespace Component.DictionaryTools.DockPanel
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
	using Bible.Common;
	using Bible.Common.Actions;
	using Component.DictionaryTools.Import;

	/// <summary>
	/// Interaction logic for DictionaryImport.xaml
	/// </summary>
	public partial class DictionaryImport 
	{
		private const string GLOBALDICTIONARYFOLDER = "Dict";
		/// <summary>
		/// Created once and reused, so later picks keep the same filter and default extension.
		/// </summary>
		private OpenFileDialog _dlgOpenFileDialog;

		public DictionaryImport()
		{
			this.InitializeComponent();
			this.Title = Properties.Resources.TitleDictionaryImport;

			_dlgOpenFileDialog = new OpenFileDialog();

			_dlgOpenFileDialog.DefaultExt = "dct";
			_dlgOpenFileDialog.Filter = Properties.Resources.DictionarySourceFileFilter;
			_dlgOpenFileDialog.Title = Properties.Resources.OpenFileText;
		}
		
		/// <summary>
		/// Subscribing to ImportFinished makes the processor report its own failures through that
		/// event. The catch here only sees exceptions that escape ProcessFile.
		/// </summary>
		private void _btnImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_pbImportProgress.Value = 0;
				_btnCancel.IsEnabled = false;
				_btnImport.IsEnabled = false;
				_txtImportedFile.Text = string.Empty;

				IImportProcessor importProcessor = new LegacyImportProcessor();
				importProcessor.ImportFinished += this.importProcessor_ImportFinished;
				importProcessor.ImportStep += this.importProcessor_ImportStep;

				importProcessor.ProcessFile(_txtFilePath.Text);
				// Runs whenever ProcessFile returns, including after a failure reported through
				// ImportFinished.
				_pbImportProgress.Value = _pbImportProgress.Maximum;
			}
			catch (Exception)
			{
				MessageBox.Show(
					this,
					string.Format(Properties.Resources.FailedToImportDictionaryFromText, _txtFilePath.Text.Trim()),
					Properties.Resources.ImportText,
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk);
			}

			// Only Cancel is re-enabled here; after a caught exception Import stays disabled,
			// because only the finish handler re-enables it.
			_btnCancel.IsEnabled = true;
		}

		private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
		{
			if (_dlgOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				_txtFilePath.Text = _dlgOpenFileDialog.FileName;
			}
		}

		private void _btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Adds each non-empty message as a new log line and ignores percentages above 100; for
		/// example, 42.5 moves the bar to 42.5.
		/// </summary>
		private void importProcessor_ImportStep(object sender, ImportStepEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.Message))
			{
				_txtImportedFile.Text += e.Message + "\r\n";
			}
			if (e.ProgressPercentage <= 100)
			{
				_pbImportProgress.Value = e.ProgressPercentage;
			}

			// Pumps pending UI messages, since the import blocks the UI thread between events.
			CommonFunctions.DoEvents();
		}

		private void importProcessor_ImportFinished(object sender, ImportFinishedEventArgs e)
		{
			_btnCancel.IsEnabled = true;
			_btnImport.IsEnabled = true;

			// Sends the outcome to the host messenger as an error or info message, matching
			// IsError.
			MessengerInfoMessage.SendMessage(this, e.Message, e.IsError ? Bible.Common.Actions.MessageType.error : Bible.Common.Actions.MessageType.info);
			_txtImportedFile.Text += e.Message;
			CommonFunctions.DoEvents();

			if (e.IsError)
			{
				MessageBox.Show(
					this,
					string.Format(Properties.Resources.FailedToImportDictionaryFromText, _txtFilePath.Text.Trim()),
					Properties.Resources.ImportText,
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk);
			}
			else
			{
				_pbImportProgress.Value = 100;
				MessageBox.Show(
					this,
					Properties.Resources.ImportSucceededText,
					Properties.Resources.ImportText,
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk);
			}
		}
	}
}
