/*
 * Collects messages passed to AddMessage, stores each with its sender and arrival time, and
 * renders it as a coloured paragraph in the rich text box. Storing and showing are split:
 * DisplayMessage records the message at once, but it queues the paragraph on the dispatcher, and
 * there the error, warning and info toggle buttons decide whether the message is shown. Clicking
 * any filter button calls RedisplayMessages, which empties the document and both lists and then
 * feeds every stored message back through DisplayMessage, reusing its original time through
 * _replayTime. Clear drops the stored messages and the text, while Save writes the box's plain
 * text to a file chosen in a dialog.
 */
using System;
using System.Collections.Generic;
using Bible.Module.Common.Plugin;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Bible.Common.Actions;
using System.Collections.ObjectModel;
using Component.OutputPanel.Data;
using Component.OutputPanel.Properties;

namespace Component.OutputPanel.DockPanel
{
    /// <summary>
    /// The output panel GUI control
    /// </summary>
    public partial class OutputControl : UserControl
    {
        /// <summary>
        /// Every message accepted by DisplayMessage, in arrival order, kept parallel to
        /// _tmpMessageTimes, so any add or clear must touch both lists.
        /// </summary>
        private Collection<MessageStorage> _tmpMessageStorage;

        /// <summary>
        /// Arrival time of each entry in <see cref="_tmpMessageStorage"/>, in the same order.
        /// </summary>
        private Collection<DateTime> _tmpMessageTimes;

        /// <summary>
        /// Arrival time to reuse while a stored message is shown again.
        /// </summary>
        private DateTime? _replayTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputControl"/> class.
        /// </summary>
        public OutputControl()
        {
            InitializeComponent();

            this._tmpMessageStorage = new Collection<MessageStorage>();
            this._tmpMessageTimes = new Collection<DateTime>();
        }

        /// <summary>
        /// Both lists are cleared together to keep them aligned, and after this a filter click has
        /// nothing to redisplay.
        /// </summary>
        private void _btnClear_Click(object sender, RoutedEventArgs e)
        {
            _tmpMessageStorage.Clear();
            _tmpMessageTimes.Clear();
            _txtOutputPanel.Document.Blocks.Clear();
        }

        /// <summary>
        /// Each filter toggle rebuilds the whole view, because paragraphs hidden earlier were never
        /// added to the document and must be recreated from storage.
        /// </summary>
        private void _btnErrors_Click(object sender, RoutedEventArgs e)
        {
            RedisplayMessages();
        }

        private void _btnWarning_Click(object sender, RoutedEventArgs e)
        {
            RedisplayMessages();
        }

        private void _btnInfo_Click(object sender, RoutedEventArgs e)
        {
            RedisplayMessages();
        }

        /// <summary>
        /// Saves only what is currently displayed, so messages hidden by the filters are not
        /// written.
        /// </summary>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog()
                    {
                        DefaultExt = "txt",
                        FileName = "Output.txt",
                        Filter = Properties.Resources.SaveOutputFileFilter,
                        Title = Properties.Resources.SaveDialogHeader
                    };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The whole document range is written as plain text, and WriteAllText creates the
                // file or overwrites an existing one.
                System.IO.File.WriteAllText(dlg.FileName, new TextRange(_txtOutputPanel.Document.ContentStart, _txtOutputPanel.Document.ContentEnd).Text);
            }
        }

        internal void AddMessage(object sender, InfoMessageEventArgs ima)
        {
            // Live messages and replayed messages take the same path, so both are stored and
            // rendered the same way.
            DisplayMessage(sender, ima);
        }

        /// <summary>
        /// Displays the message.
        /// </summary>
        private void DisplayMessage(object sender, InfoMessageEventArgs ima)
        {
            // A null argument or an empty message is dropped entirely: it is not stored, so it
            // never reappears on redisplay.
            if (ima != null && !String.IsNullOrEmpty(ima.Message))
            {
                // During RedisplayMessages, _replayTime holds the stored time, so a replayed line
                // keeps its first timestamp; otherwise the current local time is used.
                DateTime arrivalTime = _replayTime ?? DateTime.Now;
                // The message is stored before any filter check, so a message hidden now is still
                // kept and can appear once its filter is turned on.
                _tmpMessageStorage.Add(new MessageStorage(sender, ima));
                _tmpMessageTimes.Add(arrivalTime);

                // The paragraph is built later, at Background priority on the control's
                // dispatcher. The filter states are read when that runs, not when the message
                // arrived; the timestamp is the arrival time.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(
                    delegate
                    {
                        // Sender prefix: the module name for plugins, the control's Name for a
                        // UserControl, the text itself for a string, and nothing for null or any
                        // other type; a string sender "Search" gives "Search: ".
                        string senderName = "";
                        if (sender is IPluginModule)
                        {
                            senderName = String.Format("{0}: ", ((IPluginModule)sender).ModuleName);
                        }
                        else if (sender is UserControl)
                        {
                            senderName = String.Format("{0}: ", ((UserControl)sender).Name);
                        }
                        else if (sender is string)
                        {
                            senderName = String.Format("{0}: ", sender);
                        }

                        // Year-first, 24-hour pattern; '/' and ':' in a custom format are replaced
                        // by the culture's date and time separators.
                        string format = "yyyy/MM/dd HH:mm:ss";
                        Paragraph Para;
                        switch (ima.MessageType)
                        {
                            case MessageType.error:
                                // Errors and warnings read IsChecked.Value, which throws if the
                                // toggle is in the null (indeterminate) state, while info uses ==
                                // true, which treats null as off.
                                if (_btnErrors.IsChecked.Value)
                                {
                                    // Line layout: time, tab, type label, colon, tab, then the
                                    // sender prefix and trimmed message, followed by a trailing
                                    // space.
                                    Para = new Paragraph(new Run(String.Format("{0}\t{1}:\t{2} ",
                                            arrivalTime.ToString(format), Properties.Resources.ErrorText, senderName + ima.Message.Trim())));
                                    Para.ToolTip = Properties.Resources.ErrorText;
                                    Para.Foreground = Brushes.Red;
                                    Para.Margin = new Thickness(0, 2, 2, 2);
                                }
                                else
                                {
                                    // A null paragraph means the message stays stored but nothing
                                    // is added to the document.
                                    Para = null;
                                }
                                break;
                            case MessageType.info:
                                if (_btnInfo.IsChecked == true)
                                {
                                    Para = new Paragraph(new Run(String.Format("{0}\t{1}:\t{2} ",
                                        arrivalTime.ToString(format), Properties.Resources.InfoItext, senderName + ima.Message.Trim())));
                                    Para.ToolTip = Properties.Resources.InfoItext;
                                    Para.Foreground = Brushes.Black;
                                    Para.Margin = new Thickness(0, 2, 2, 2);
                                }
                                else
                                {
                                    Para = null;
                                }
                                break;
                            case MessageType.warning:
                                if (_btnWarnings.IsChecked.Value)
                                {
                                    Para = new Paragraph(new Run(String.Format("{0}\t{1}:\t{2} ",
                                            arrivalTime.ToString(format), Properties.Resources.WarningText, senderName + ima.Message.Trim())));
                                    Para.ToolTip = Properties.Resources.WarningText;
                                    Para.Foreground = Brushes.Blue;
                                    Para.Margin = new Thickness(0, 2, 2, 2);
                                }
                                else
                                {
                                    Para = null;
                                }
                                break;
                            // Any other message type skips the filters and is always shown,
                            // untrimmed and without a type label, with the info tooltip.
                            default:
                                Para = new Paragraph(new Run(String.Format("{0}\t{1}",
                                            arrivalTime.ToString(format), senderName + ima.Message)));
                                Para.ToolTip = Properties.Resources.InfoItext;
                                Para.Foreground = Brushes.Black;
                                Para.Margin = new Thickness(0, 2, 2, 2);
                                break;
                        }

                        if (Para != null)
                        {
                            _txtOutputPanel.Document.Blocks.Add(Para);
                            // Keeps the newest visible line in view.
                            _txtOutputPanel.ScrollToEnd();
                        }
                    }));
            }
        }

        /// <summary>
        /// Snapshots both lists and clears them first, because DisplayMessage appends to them
        /// again; looping over the live collections would make them grow during the loop.
        /// </summary>
        private void RedisplayMessages()
        {
            _txtOutputPanel.Document.Blocks.Clear();

            List<MessageStorage> messages = new List<MessageStorage>(_tmpMessageStorage);
            _tmpMessageStorage.Clear();
            List<DateTime> times = new List<DateTime>(_tmpMessageTimes);
            _tmpMessageTimes.Clear();

            int msgCnt = messages.Count;
            for (int i = 0; i < msgCnt; i++)
            {
                // Each stored message is re-added in order with its own stored time, so three
                // stored messages come back with their three original timestamps.
                _replayTime = times[i];
                DisplayMessage(messages[i].Sender, messages[i].InfoMessage);
            }
            // Reset so that later live messages use DateTime.Now again.
            _replayTime = null;
        }
    }
}
