/*
 * Stores a tool's name and visibility flag as plain properties, without validation or change
 * notification.
 */
namespace BibleWPF.Classes
{
    public class ToolConfig
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        /// <summary>
        /// Defaults to false until assigned.
        /// </summary>
        private bool _IsVisible;
        public bool IsVisible
        {
            get => _IsVisible;
            set => _IsVisible = value;
        }
    }
}
