/*
 * A window for picking a Bible source file and importing it. Choosing a file enables Import.
 * Import picks a processor by file extension, subscribes to its step and finish events, and calls
 * ProcessFile directly on the UI thread. Step events append messages and move the progress bar.
 * The finish event stops the stopwatch, re-enables the buttons and reports the outcome. The
 * stopwatch field is shared by the Import click and the finish handler, so the finish handler
 * relies on Import having created it first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using Bible.Common;
using Bible.Common.Actions;

using Component.BibleTools.Import;
using Component.BibleTools.Properties;

using Microsoft.Win32;

namespace Component.BibleTools.Controls
{
    /// <summary>
    /// Interaction logic for BibleTextConverter.xaml
    /// </summary>
    public partial class BibleTextConverter: Window
    {
        const string GLOBALBIBLESFOLDER = "Bibles";

        Stopwatch _importStopWatch;

        public BibleTextConverter()
        {
            InitializeComponent();

            this.Title = Properties.Resources.BibleTextConverterTitle;
        }

        private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            var selectFileDialog = new System.Windows.Forms.OpenFileDialog();

            // The Import button stays disabled until a file is confirmed with OK, so Import never
            // runs with an empty path from this dialog.
            selectFileDialog.DefaultExt = "bnf";
            selectFileDialog.Filter = Properties.Resources.OpenBibleInfoFileFilterString;
            selectFileDialog.Title = Properties.Resources.OpenFileHeaderText;

            if (selectFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _txtFilePath.Text = selectFileDialog.FileName;
                _btnImport.IsEnabled = true;
            }
        }

        private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IImportProcessor processor = null;

                // Both buttons are disabled while the import runs; Cancel is re-enabled at the end
                // of this method, and Import only by the finish handler.
                _btnCancel.IsEnabled = false;
                _btnImport.IsEnabled = false;
                _importProgress.Value = 0;

                string fileExtension = Path.GetExtension(_txtFilePath.Text);
                // The match is case-sensitive, so ".BNF" or ".XML" gives no processor. In that
                // case nothing is imported, and the Import button stays disabled until another
                // file is picked.
                switch (fileExtension)
                {
                    case ".bnf":
                        processor = new LegacyImportProcessor();
                        break;
                    case ".xml":
                        processor = new DorledexImportProcessor();
                        break;
                }

                if (processor != null)
                {
                    // A new stopwatch is made for each import, so the elapsed time in the finish
                    // message covers only this run.
                    _importStopWatch = new Stopwatch();
                    _importStopWatch.Start();

                    _txtImportedFile.Text = string.Empty;
                    _txtImportedFile.Text += string.Format(Properties.Resources.ImportStartedText, _txtFilePath.Text);
                    MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.ImportStartedText, _txtFilePath.Text), MessageType.info);
                    // Handlers are attached to a fresh processor on each click, so repeated
                    // imports never stack subscriptions.
                    processor.ImportFinished += importProcessor_ImportFinished;
                    processor.ImportStep += importProcessor_ImportStep;

                    processor.ProcessFile(_txtFilePath.Text.Trim());

                    // Both shown processors raise ImportFinished inside ProcessFile, so the finish
                    // handler has already run when this line fills the bar.
                    _importProgress.Value = _importProgress.Maximum;
                }
            }
            catch (Exception ex)
            {
                // This catches anything thrown outside the processors' own try blocks, such as a
                // failure while building the path or the processor.
                MessengerInfoMessage.SendExceptionMessage(this, string.Format(Properties.Resources.ImportFailedTextError, _txtFilePath.Text.Trim()), ex);
            }

            _btnCancel.IsEnabled = true;
        }

        private void importProcessor_ImportStep(object sender, ImportStepEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                _txtImportedFile.Text += e.Message + "\r\n";
            }

            // Values above 100 are ignored, so the bar never passes its maximum from a step
            // report.
            if (e.ProgressPercentage <= 100)
            {
                _importProgress.Value = e.ProgressPercentage;
            }

            CommonFunctions.DoEvents();
        }

        private void importProcessor_ImportFinished(object sender, ImportFinishedEventArgs e)
        {
            _importStopWatch.Stop();
            _btnCancel.IsEnabled = true;
            _btnImport.IsEnabled = true;

            if (!string.IsNullOrEmpty(e.Message))
            {
                // The elapsed milliseconds are prefixed to the message. For example, 1520 ms gives
                // "1520 - " followed by the processor's message.
                MessengerInfoMessage.SendMessage(this, _importStopWatch.ElapsedMilliseconds.ToString() + " - " + e.Message, e.IsError ? MessageType.error : MessageType.info);
                _txtImportedFile.Text += "\r\n" + e.Message;
            }

            if (!e.IsError)
            {
                _importProgress.Value = 100;

                MessageBox.Show(this, Properties.Resources.ImportFinishedText, Properties.Resources.ImportBoxTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show(this, string.Format(Properties.Resources.ImportFailedTextError, _txtFilePath.Text.Trim()), Properties.Resources.ImportFinishedText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private delegate void ReportProgress(int percentage);
    }
}
