/*
 * View model for one node in the bible book tree. Each node carries a display name, an image, a
 * verse code and an observable list of children. It raises PropertyChanged when selection,
 * expansion or name change, so a bound tree view can follow. One constructor takes the name and
 * code from a book, the other takes them as arguments. Nodes compare by verse code through
 * CompareTo, so sorting them follows VerseNumber's own ordering rather than the names.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

using Source.BibleData;
using Bible.Common.Actions;
using Component.BibleManager.Data;
using System.Xml.Serialization;
using Component.BibleManager.Events;
using Bible.Common;
using Bible.Module.Common.Plugin;


namespace Component.BibleManager.DockPanel
{
    public class BibleNode : INotifyPropertyChanged, IComparable
    {
        private bool _isSelected;
        private bool _isExpanded;
        private string _name; 

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }
        [XmlIgnore]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Both constructors assign VerseCode, so any later set throws once the code holds
                // a value; only a node built with a null code accepts a new name.
                if (this.VerseCode != null)
                    throw new ArgumentException("Name of the book node can not be changed"); 
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [XmlIgnore]
        public BitmapImage TheImage { get; private set; }
        public VerseNumber VerseCode { get; private set; }

        public ObservableCollection<BibleNode> Children { get; private set; }

        public BibleNode(BibleBook book, BitmapImage image)
        {
            this.TheImage = image;
            this.Children = new ObservableCollection<BibleNode>();

            // Assigns the backing field, not Name, so no PropertyChanged fires during construction
            // and the VerseCode guard is not involved.
            _name = book.FullName; 
            this.VerseCode = book.Code; 
        }



        public BibleNode(VerseNumber verseCode, string name, BitmapImage image)
        {
            _name = name;
            this.Children = new ObservableCollection<BibleNode>();
            this.TheImage = image; 
            this.VerseCode = verseCode;
        }

        private void NotifyPropertyChanged(string propName)
        {
            // With no subscriber attached, the change is stored silently.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            } 
        }

        /// <summary>
        /// Nodes are sorted by their verse code, not by name.
        /// </summary>
        public int CompareTo(object b2)
        {
            // The argument is cast directly, so anything other than a BibleNode throws
            // InvalidCastException, and a null argument fails when its VerseCode is read.
            return this.VerseCode.CompareTo(((BibleNode) b2).VerseCode);

        }
    }
}
