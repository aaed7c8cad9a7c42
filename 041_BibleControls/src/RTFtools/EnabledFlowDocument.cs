using System.Windows.Documents;

namespace Bible.Controls.RTFtools
{
    /// <summary>
    /// A FlowDocument that stays enabled inside a read-only RichTextBox, so the hyperlinks in it
    /// can be clicked.
    /// </summary>
    public class EnabledFlowDocument : FlowDocument
    {
        protected override bool IsEnabledCore
        {
            get { return true; }
        }
    }
}
