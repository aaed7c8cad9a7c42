/*
 * A WPF window imports a commentary file chosen by the user. The Import click picks an
 * IImportProcessor by file extension, subscribes to its step and finish events, and runs
 * ProcessFile synchronously inside the click handler. The step handler appends messages to the log
 * box and moves the progress bar. The finish handler re-enables both buttons and reports success
 * or failure through the messenger and a message box. Both buttons stay disabled while an import
 * runs.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Bible.Common.Actions;
using Bible.Common;
using Component.CommentaryTools.Import;
using Component.CommentaryTools.Properties;

namespace Component.CommentaryTools.DockPanel
{
    public partial class CommentaryImport : Window
    {
		/// <summary>
		/// Created once in the constructor and reused by every Select File click. The chosen path
		/// is copied into the path text box, which the Import click reads.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog _dlgOpenFileDialog;

		public CommentaryImport()
		{
			this.InitializeComponent();
			this.Title = Properties.Resources.TitleCommentaryImport;
			this.ImportProgress += new ReportProgress(this.BibleTextConverter_ImportProgress);

			this._dlgOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._dlgOpenFileDialog.DefaultExt = "cm";
			this._dlgOpenFileDialog.Filter = Properties.Resources.OpenCommentaryFilterString;
			this._dlgOpenFileDialog.Title = Properties.Resources.OpenFileText;
		}

		/// <summary>
		/// Picks a processor from the file extension, in any case. An unknown extension is reported
		/// once and leaves the dialog ready for another file.
		/// </summary>
		private void _btnImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this._pbImportProgress.Value = 0;
				this._btnCancel.IsEnabled = false;
				this._btnImport.IsEnabled = false;
				this._txtImportedFile.Text = string.Empty;

				IImportProcessor importProcessor = null;

				string fileExt = Path.GetExtension(this._txtFilePath.Text);
				// GetExtension keeps the leading dot, and lowercasing lets "file.TSK" match
				// ".tsk". A path with no extension yields an empty string and falls to the default
				// branch, which reports the failure and re-enables both buttons.
				switch (fileExt.ToLowerInvariant())
				{
					case ".cm":
						importProcessor = new LegacyImportProcessor();
						break;
					case ".tsk":
						importProcessor = new TSKImportProcessor();
						break;
					default:
						string info = string.Format(Properties.Resources.FailedToImportCommentaryMessage, this._txtFilePath.Text.Trim());
						MessengerInfoMessage.SendMessage(this, info, MessageType.error);
						this._btnCancel.IsEnabled = true;
						this._btnImport.IsEnabled = true;
						return;
				}

				// The handlers must be attached before ProcessFile, because the processors raise
				// these events during that call. The processors rethrow a failure only when
				// ImportFinished has no subscriber.
				importProcessor.ImportFinished += new ImportFinishedEventHandler(this.importProcessor_ImportFinished);
				importProcessor.ImportStep += new ImportStepEventHandler(this.importProcessor_ImportStep);

				importProcessor.ProcessFile(this._txtFilePath.Text, this._grouppedNumbering.IsChecked.Value);

				this._pbImportProgress.Value = this._pbImportProgress.Maximum;
			}
			catch (Exception ex)
			{
				string info = string.Format(Properties.Resources.FailedToImportCommentaryMessage, this._txtFilePath.Text.Trim());
				MessengerInfoMessage.SendExceptionMessage(this, info, ex);
				MessageBox.Show(this, info, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Information);
			}

			// Reached after success and after a caught exception. The Import button is re-enabled
			// only by importProcessor_ImportFinished or by the unknown-extension branch.
			this._btnCancel.IsEnabled = true;
		}

		private void importProcessor_ImportStep(object sender, ImportStepEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.Message))
			{
				this._txtImportedFile.Text += e.Message + "\r\n";
			}

			// Values above 100 are skipped rather than clamped, so the bar keeps its last value.
			if (e.ProgressPercentage <= 100)
			{
				this._pbImportProgress.Value = e.ProgressPercentage;
			}

			// Called after each step, because the import runs inside the click handler on the
			// window's thread.
			CommonFunctions.DoEvents();
		}

		private void importProcessor_ImportFinished(object sender, ImportFinishedEventArgs e)
		{
			this._btnCancel.IsEnabled = true;
			this._btnImport.IsEnabled = true;
			MessengerInfoMessage.SendMessage(this, e.Message, e.IsError ? MessageType.error : MessageType.info);
			CommonFunctions.DoEvents();
			// On error the bar stays where the last step put it, and the success message is
			// skipped.
			if (e.IsError)
			{
				string info = string.Format(Properties.Resources.FailedToImportCommentaryMessage, this._txtFilePath.Text.Trim());
				MessengerInfoMessage.SendMessage(this, info, MessageType.error);
				MessageBox.Show(this, info, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			this._pbImportProgress.Value = 100;
			MessengerInfoMessage.SendMessage(this, Properties.Resources.ImportSucceededText, MessageType.info);
			MessageBox.Show(this, Properties.Resources.ImportSucceededText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private delegate void ReportProgress(int percentage);

		private event ReportProgress ImportProgress;

		/// <summary>
		/// Clamps to 100, so 130 shows as a full bar; values up to 100 pass through unchanged.
		/// </summary>
		private void BibleTextConverter_ImportProgress(int percentage)
		{
			if (percentage > 100)
			{
				percentage = 100;
			}

			this._pbImportProgress.Value = percentage;
		}

		private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
		{
			if (this._dlgOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this._txtFilePath.Text = this._dlgOpenFileDialog.FileName;
			}
		}

		private void _btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
    }
}
