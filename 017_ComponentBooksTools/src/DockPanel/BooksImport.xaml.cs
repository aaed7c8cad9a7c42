/*
 * Window that imports a book from a file the user picks, using the title and authors typed into
 * the form, through LegacyImportProcessor. The click handler calls ProcessFile and receives
 * progress and messages back through the ImportStep and ImportFinished events.
 * CommonFunctions.DoEvents lets the window update between steps. The Import and Cancel buttons are
 * disabled when an import starts and enabled again in the ImportFinished handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using Component.BooksTools.Import;
using Bible.Common;
using Bible.Common.Actions;
using Component.BooksTools.Properties;


namespace Component.BooksTools.DockPanel
{
    /// <summary>
    /// Interaction logic for BooksImport.xaml
    /// </summary>
    public partial class BooksImport : Window
    {
        #region Private members

        /// <summary>
        /// Created once and reused on every Browse click. The FileName from an earlier pick
        /// therefore stays set on the dialog.
        /// </summary>
        private Forms.OpenFileDialog _dlgOpenFileDialog;

        #endregion


        #region Constructor

        public BooksImport()
        {
            InitializeComponent();

            this.Title = Properties.Resources.TitleBooksImport;
            _dlgOpenFileDialog = new Forms.OpenFileDialog();
            // The dialog appends the "inf" extension when the user types a file name without one.
            _dlgOpenFileDialog.DefaultExt = "inf";
            _dlgOpenFileDialog.Filter = Properties.Resources.BooksSourceFileFilter;
            _dlgOpenFileDialog.Title = Properties.Resources.OpenFileText;
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Clears the log, locks both buttons and runs a new processor with the file path, title
        /// and authors. Failures are reported with the trimmed file path in the message.
        /// </summary>
        private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _btnCancel.IsEnabled = false;
                _btnImport.IsEnabled = false;

                _txtImportedFile.Text = string.Empty;

                IImportProcessor importProcessor = new LegacyImportProcessor();
                importProcessor.ImportFinished += new ImportFinishedEventHandler(importProcessor_ImportFinished);
                importProcessor.ImportStep += new ImportStepEventHandler(importProcessor_ImportStep);

                importProcessor.ProcessFile(_txtFilePath.Text, _txtTitle.Text, _txtAuthors.Text);

                // Once ProcessFile returns, the bar is forced to its maximum whatever the last
                // step reported.
                _pbImportProgress.Value = _pbImportProgress.Maximum;
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, string.Format(Properties.Resources.FailedToImportBooksFromText, _txtFilePath.Text.Trim()), ex);
            }
        }

        /// <summary>
        /// Each non-empty message is appended as its own line. A percentage above 100 is ignored
        /// and leaves the bar where it was.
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

            // Processes pending window messages so the new text and bar value appear while the
            // import is still running.
            CommonFunctions.DoEvents();
        }

        /// <summary>
        /// Enables the buttons again and posts the result message. On error it shows the failure
        /// box. On success it sets the bar to 100 and shows the success box.
        /// </summary>
        private void importProcessor_ImportFinished(object sender, ImportFinishedEventArgs e)
        {
            _btnCancel.IsEnabled = true;
            _btnImport.IsEnabled = true;

            MessengerInfoMessage.SendMessage(this, e.Message, (e.IsError == true) ? MessageType.error : MessageType.info);
            // Flushes pending UI updates before the modal message box opens.
            CommonFunctions.DoEvents();

            if (e.IsError == true)
            {
                MessageBox.Show(this, Properties.Resources.ImportFailedText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                _pbImportProgress.Value = 100;
                MessageBox.Show(this, Properties.Resources.ImportSucceededText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #endregion


        #region Event Handlers

        private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            if (_dlgOpenFileDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                _txtFilePath.Text = _dlgOpenFileDialog.FileName;
            }
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
