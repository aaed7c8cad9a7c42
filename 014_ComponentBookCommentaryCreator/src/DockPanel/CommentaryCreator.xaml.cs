/*
 * Dialog that lists the available books with a selection flag and turns the selected ones into a
 * commentary. The import click gathers the chosen books and runs BookCommentaryCreator
 * synchronously on the UI thread. The step and finished events fill the log box and progress bar.
 * The buttons are disabled when a run starts and re-enabled only when the finished event arrives.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using Bible.Common;
using Bible.Common.Actions;
using System.Windows;
using System.Windows.Controls;
using Component.BookCommentary.Creator.Properties;
using Source.BookData;

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
{
public partial class CommentaryCreator
    {
    /// <summary>
    /// Initializes a new instance of the CommentaryCreator class.
    /// </summary>
    public CommentaryCreator()
        {
        this.InitializeComponent();

        // load settings and what needs to be here
        this.Title = Properties.Resources.TitleCommentaryCreator;

        this._txtTitle.Text = Properties.Resources.DefaultCommentaryTitle;
        
        // Each book is wrapped with IsSelected, which starts true, so every book is selected when
        // the dialog opens; the import click reads this same collection back from ItemsSource.
        Collection<ExBookInfo> exBooks = new Collection<ExBookInfo>();
        Collection<BookInfo> books = BookInfo.FindAvailableBooks();
        foreach (BookInfo book in books)
            {
            exBooks.Add(new ExBookInfo(book));
            }
        this.cmbBooks.ItemsSource = exBooks;
        }

    #region Private Functions

    private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
        try
            {
            this._pbImportProgress.Value = 0.0;
            // Both buttons stay disabled until importProcessor_ImportFinished re-enables them.
            this._btnCancel.IsEnabled = false;
            this._btnImport.IsEnabled = false;

            this._txtImportedFile.Text = string.Empty;

            // start our processor
            IImportProcessor importProcessor = new BookCommentaryCreator();
            importProcessor.ImportFinished += this.importProcessor_ImportFinished;
            importProcessor.ImportStep += this.importProcessor_ImportStep;

            Collection<BookInfo> books = new Collection<BookInfo>();
            // The cast works only while ItemsSource is the collection set in the constructor;
            // otherwise exBooks is null and the loop throws into the catch below.
            Collection<ExBookInfo> exBooks = this.cmbBooks.ItemsSource as Collection<ExBookInfo>;
            foreach (var book in exBooks)
                {
                if (book.IsSelected)
                    {
                    books.Add(book.BookInfo);
                    }
                }

            // Returns only after every book is processed; progress shows during the run only
            // because the step handler pumps messages.
            importProcessor.ProcessFile(books, _txtTitle.Text, Properties.Resources.DefaultLanguageCode);

            // Reached on failure too, since the processor reports errors through ImportFinished
            // instead of throwing while a handler is attached.
            this._pbImportProgress.Value = this._pbImportProgress.Maximum;
            }
        catch (Exception ex)
            {
            MessengerInfoMessage.SendExceptionMessage(this, Properties.Resources.FailedToImportBooksFromText, ex);
            }
        }

    private void importProcessor_ImportStep(object sender, ImportStepEventArgs e)
        {
        if (!string.IsNullOrEmpty(e.Message))
            {
            // Each step adds one "book, chapter" line to the log box.
            this._txtImportedFile.Text += e.Message + "\r\n";
            }

        // Only do the first step, don't have the other % amounts
        if (e.ProgressPercentage <= 100.0)
            {
            this._pbImportProgress.Value = e.ProgressPercentage;
            }
        
        // Lets the window repaint the log and bar while the import keeps the UI thread busy.
        CommonFunctions.DoEvents();
        }

    private void importProcessor_ImportFinished(object sender, ImportFinishedEventArgs e)
        {
        this._btnCancel.IsEnabled = true;
        this._btnImport.IsEnabled = true;

        // On success the message is null, because the processor sends none.
        MessengerInfoMessage.SendMessage(this, e.Message, e.IsError ? MessageType.error : MessageType.info);
        CommonFunctions.DoEvents();

        if (e.IsError)
            {
            MessageBox.Show(this, Properties.Resources.ImportFailedText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        else
            {
            this._pbImportProgress.Value = 100.0;
            MessageBox.Show(this, Properties.Resources.ImportSucceededText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

    /// <summary>
    /// Close out form
    /// </summary>
    private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
        this.Close();
        }

    #endregion Private Functions
    }
}
