/*
 * Base content entry built from an XML element. The id and date child elements become the
 * read-only FileId and UpdateDate, and the caller fixes the kind. A change to Selected raises
 * notifications for both Selected and the derived SelectStyle, while the other properties are
 * plain storage filled by subclasses or callers.
 */
using System;
using System.ComponentModel;
using JalsaLia;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using FennoTo.Classes;

namespace FennoTo.DataItem
{
    public class ContentItem : INotifyPropertyChanged
    {
        protected string _FileId;
        public string FileId
        {
            get { return _FileId; }
        }
        protected string _UpdateDate; 
        public string UpdateDate
        {
            get { return _UpdateDate; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String name) 
        {
            try
            {
                // Copying the handler into a local keeps the null check and the call on the same
                // delegate. Any exception a subscriber throws is swallowed, so setting Selected
                // never fails because of a listener.
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(name));
            }
            catch
            {
            }
        }

        public ContentItem(XElement content, ContentManager.ContentKind contentKind)
        {
            _ContentKind = contentKind;
            // These fields are set only here; the public properties have no setter, so subclasses
            // change them through the protected fields.
            _FileId = content.Element("id").TryGetValueDef("");
            _UpdateDate = content.Element("date").TryGetValueDef("");
        }

        protected BitmapImage _Thumbnail;
        public BitmapImage Thumbnail
        {
            get { return _Thumbnail; }
            set 
            {
                _Thumbnail = value;
            }
        }
        protected object _ContentData;

        protected bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set 
            {
                _Selected = value;
                OnPropertyChanged("Selected");
                OnPropertyChanged("SelectStyle");
            }
        }
        /// <summary>
        /// Gives 1.0 when unselected and 0.5 when selected, and it is refreshed only by the second
        /// notification in the Selected setter.
        /// </summary>
        public double SelectStyle
        {
            get
            {
                if (!Selected)
                    return 1.0;
                return 0.5;
            }
        }

        protected ContentManager.ContentKind _ContentKind;
        public ContentManager.ContentKind ContentKind
        {
            get { return _ContentKind; }
            set
            {
                _ContentKind = value;
            }
        }
        protected String _CacheFile;
        public string CacheFile
        {
            get { return _CacheFile; }
            set
            {
                _CacheFile = value;
            }
        }
    }
}
