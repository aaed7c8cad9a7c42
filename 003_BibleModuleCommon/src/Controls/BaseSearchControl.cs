using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Bible.Module.Common.Controls
{
    /// <summary>
    /// Base for search panels: runs the search on a BackgroundWorker with progress and cancellation
    /// enabled, and reports completion through SearchFinished.
    /// </summary>
    public class BaseSearchControl : UserControl
    {
        public delegate void SearchFinishedHandler(object sender, SearchProgressEventArgs e);
        public event SearchFinishedHandler SearchFinished;

        public delegate int GetSearchResultPanelHandler(object sender, EventArgs e);
        public event GetSearchResultPanelHandler GetSearchResultPanelNumber;

        private BackgroundWorker _backgroundSearchWorker;
        /// <summary>
        /// Defaults to 1, the same value GetSearchResultPanelIndex returns when no handler is
        /// attached.
        /// </summary>
        private int _resultPanel = 1;
        private string _tabText;
        private int _position;

        public BaseSearchControl()
        {
            _backgroundSearchWorker = new BackgroundWorker();
            this._backgroundSearchWorker.WorkerReportsProgress = true;
            this._backgroundSearchWorker.WorkerSupportsCancellation = true;

            // Handlers are the virtual methods, so derived classes override them instead of
            // subscribing.
            this._backgroundSearchWorker.DoWork += this.DoWork;

            this._backgroundSearchWorker.RunWorkerCompleted += this.RunWorkerCompleted;

            this._backgroundSearchWorker.ProgressChanged += this.ProgressChanged;
        }

        /// <summary>
        /// Gets the background search worker.
        /// </summary>
        public BackgroundWorker BackgroundSearchWorker { get { return _backgroundSearchWorker; } }

        /// <summary>
        /// Gets or sets the result panel.
        /// </summary>
        /// <value>The result panel.</value>
        public int ResultPanel { get { return _resultPanel; } set { _resultPanel = value; } }

        /// <summary>
        /// Gets or sets the tab text.
        /// </summary>
        /// <value>The tab text.</value>
        public string TabText { get { return _tabText; } set { _tabText = value; } }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position { get { return _position; } set { _position = value; } }

        /// <summary>
        /// When implemented in a derived class closes this instance.
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// When implemented in a derived class do the actions when the Search command is clicked.
        /// </summary>
        public virtual void SearchClicked()
        {
        }

        /// <summary>
        /// When implemented in a derived class do the actions when the Cancel command is clicked.
        /// </summary>
        public virtual void CancelClicked()
        {
        }

        /// <summary>
        /// What to do when the work is finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        protected virtual void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// When implemented in a derived class the actions when the progress is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// When implemented in a derived class actions to do when the process is finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        protected virtual void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An override that does not call this base method stops SearchFinished being raised on
            // completion.
            if (this.SearchFinished != null)
            {
                this.SearchFinished(this, new SearchProgressEventArgs(""));
            }
        }

        /// <summary>
        /// When implemented in a derived class displays the specified <paramref name="resultMessage"/>.
        /// </summary>
        /// <param name="resultMessage">The result message.</param>
        public void DisplayMessage(string resultMessage)
        {
            if (this.SearchFinished != null)
            {
                this.SearchFinished(this, new SearchProgressEventArgs(resultMessage));
            }
        }

        /// <summary>
        /// For specialized output purpose only. Should be a old class.
        /// </summary>
        /// <returns>index door search panel</returns>
        public int GetSearchResultPanelIndex()
        {
            if (this.GetSearchResultPanelNumber != null)
            {
                // With several handlers attached, only the last one's return value is used.
                return this.GetSearchResultPanelNumber(this, new EventArgs());
            }

            return 1;
        }
    }
}
