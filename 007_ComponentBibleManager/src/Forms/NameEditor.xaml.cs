/*
 * Modal dialog for entering one name: callers set LabelName as the starting text, call ShowDialog,
 * and use LabelName only when the result is true, which only the OK button sets.
 */
using System.Windows;

namespace Component.BibleManager.Forms
{
    /// <summary>
    /// Interaction logic for NameEditor.xaml
    /// </summary>
    public partial class NameEditor
    {
        public string LabelName
        {
            get { return _txtLabelName.Text; }
            set { _txtLabelName.Text = value; }
        }

        public NameEditor()
        {
            InitializeComponent();
            Title = Properties.Resources.NameEditorWindowTitle;
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
