/*
 * Shows a paged print preview of a command's output and prints it. Setting ResponseCommandDetails
 * refreshes the preview: RichTextBox content is copied by XAML package serialization into the
 * viewer's FlowDocument, and the page-count completion handler then returns the viewer to page
 * one. The print button either prints a copy of the preview document or, when the response asks
 * for the common handler, raises PrintClicked for the host to handle.
 */
using BibleWPF.Properties;
using Bible.Module.Common.Plugin;
using CommonCommands = Bible.Module.Common.Plugin.CommonCommands;
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Xps;
using System.Printing;
using System.Windows.Xps.Packaging;


namespace BibleWPF.Controls
{
    public partial class PrintControl : UserControl
    {
        private CommonCommands.ExecuteCommandResponse _responseCommandDetails;
        public event EventHandler<RoutedEventArgs> PrintClicked;
        public Button PrintPreview { get; set; }

        public CommonCommands.ExecuteCommandResponse ResponseCommandDetails
        {
            get
            {
                return _responseCommandDetails;
            }
            set
            {
                // Every assignment rebuilds the preview, even if the same response is set again.
                _responseCommandDetails = value;
                UpdatePreview();
            }
        }

        public PrintControl()
        {
            InitializeComponent();
            PrintPreview = new Button();
            
            // The handler stays valid across refreshes because UpdatePreview replaces the content
            // of this same FlowDocument rather than swapping in a new document.
            DocumentPageViewer.Document.DocumentPaginator.
                ComputePageCountCompleted += new AsyncCompletedEventHandler(DocumentPaginator_ComputePageCountCompleted);
        }

        private void UpdatePreview()
        {
            // Printing is disabled with no response, or when the common handler is requested but
            // there is no content; with UseCommonHandler false and null content the button stays
            // enabled over an empty preview.
            if (_responseCommandDetails == null || (_responseCommandDetails.UseCommonHandler && _responseCommandDetails.Content == null))
            {
                ButtonPrint.IsEnabled = false;
            }
            else
            {
                ButtonPrint.IsEnabled = true;
            }

            if (_responseCommandDetails == null || _responseCommandDetails.Content == null)
            {
                var document = DocumentPageViewer.Document as FlowDocument;
                document.Blocks.Clear();
            }
            else
            {
                // Content of any type other than RichTextBox leaves the preview empty through the
                // else branch below.
                var customContent = _responseCommandDetails.Content as RichTextBox;
                if (customContent != null)
                {
                    var textRange = new TextRange(customContent.Document.ContentStart, customContent.Document.ContentEnd);

                    MemoryStream memoryStream = new MemoryStream();
   
                    // Saving and loading through a XAML package copies the text with its
                    // formatting, so the source RichTextBox keeps its own blocks, since a WPF
                    // block can belong to only one document.
                    textRange.Save(memoryStream, DataFormats.XamlPackage);

                    var document = DocumentPageViewer.Document as FlowDocument;

                    var targetRange = new TextRange(document.ContentStart, document.ContentEnd);
                    // Loading into a range spanning the whole target document replaces whatever
                    // the previous preview held.
                    targetRange.Load(memoryStream, DataFormats.XamlPackage);

                    document.IsOptimalParagraphEnabled = true;
                    document.IsHyphenationEnabled = true;

                    // Sizes here are WPF device-independent units of 1/96 inch.
                    DocumentPageViewer.Document.DocumentPaginator.PageSize = new Size(776.44, 1059.38);

                    document.ColumnWidth = 752;

                    if (DocumentPageViewer.CanGoToPreviousPage) //reset to first page if currently display page > 0
                    {
                        DocumentPageViewer.FirstPage();
                    }
                    else //call this directly when viewer is already at page = 0
                    {
                        DocumentPageViewer.Document.DocumentPaginator.ComputePageCountAsync(); //start async process
                    }
                    
                }
                else
                {
                    var document = DocumentPageViewer.Document as FlowDocument;
                    document.Blocks.Clear();
                }
                
            }
        }

        void DocumentPaginator_ComputePageCountCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Stepping to the last page and back leaves the viewer showing page one once
            // pagination has finished.
            DocumentPageViewer.LastPage();
            DocumentPageViewer.FirstPage();
        }

        /// <summary> 
        /// Sends a copy of the FlowDocument content to the printer. 
        /// </summary> 
        /// <param name="document">source document</param> 
        public void SendContentToPrinter(FlowDocument document)
        {
            //Serialize document
            var textRange = new TextRange(document.ContentStart, document.ContentEnd);

            // Printing works on a copy, so the padding, page size and column width changed below
            // never alter the on-screen preview.
            MemoryStream memoryStream = new MemoryStream();
            textRange.Save(memoryStream, DataFormats.XamlPackage);

            //Create new document from serialized original
            var flowDocument = new FlowDocument();

            var copyRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            copyRange.Load(memoryStream, DataFormats.XamlPackage);

            PrintDocumentImageableArea imgArea = null;

            // This call shows the system print dialog and fills imgArea with the chosen printer's
            // printable area; the null checks skip printing when no writer or area comes back.
            XpsDocumentWriter xpsdw = PrintQueue.CreateXpsDocumentWriter(ref imgArea);

            if (xpsdw != null && imgArea !=null)
            {
                DocumentPaginator paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
                

                // The page is the full media size; the padding below keeps text out of the parts
                // the printer cannot reach.
                paginator.PageSize = new Size(imgArea.MediaSizeWidth, imgArea.MediaSizeHeight);

                Thickness copyMargin = flowDocument.PagePadding;

                // Each side uses the larger of the printer's unprintable margin and the document's
                // own padding; for example, media width 816 with origin 48 and extent 720 gives a
                // right margin of 816 − (48 + 720) = 48, which wins over a padding of 20.
                flowDocument.PagePadding = new Thickness(
                                      Math.Max(imgArea.OriginWidth, copyMargin.Left),
                                      Math.Max(imgArea.OriginHeight, copyMargin.Top),
                                      Math.Max(imgArea.MediaSizeWidth - (imgArea.OriginWidth + imgArea.ExtentWidth), copyMargin.Right),
                                      Math.Max(imgArea.MediaSizeHeight - (imgArea.OriginHeight + imgArea.ExtentHeight), copyMargin.Bottom));

                // An infinite column width makes the text run in one column across the whole page.
                flowDocument.ColumnWidth = Double.PositiveInfinity;

                //Send content to printer.
                xpsdw.Write(paginator);
            }
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseCommandDetails == null) { return; }
          
                // Without the common handler the control prints its own preview; otherwise the
                // host receives the click and does the printing.
                if (!ResponseCommandDetails.UseCommonHandler)
                {
                    var document = DocumentPageViewer.Document as FlowDocument;
                    if (document != null)
                    {
                        SendContentToPrinter(document);
                    }
                }
                else
                {
                    if (PrintClicked != null)
                    {
                        PrintClicked(sender, e);
                    }
                }
           
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-up as handled stops it from bubbling to the control's parents.
            e.Handled = true;
        }
    }
}
