/*
 * Sound entry: besides the base id and date, it reads the name element into FileName and always
 * uses the same bundled sound icon, from a relative resource path, as its thumbnail.
 */
using System;
using System.Windows;
using JalsaLia;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using FennoTo.Classes;

namespace FennoTo.DataItem
{
    public class SoundItem : ContentItem
    {
        public SoundItem(XElement content)
            : base(content, ContentManager.ContentKind.Sound)
        {
            _FileName = content.Element("name").TryGetValueDef("");
            _Thumbnail = new BitmapImage(new Uri(@"../Resources/Sound.png", UriKind.Relative));
        }

        private String _FileName;
        public string FileName 
        {
            get { return _FileName; }
        }
    }
}
