/*
 * One file of a Dropbox folder in the import list: its name and path, whether it is checked for
 * reading, and a thumbnail fetched on demand.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using Dropbox.Api;

namespace NoticeBoard.Type
{
    public class DropboxFile : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private BitmapImage _Thumbnail;

        public DropboxFile(string name, string filePath)
        {
            Name = name;
            FilePath = filePath;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Dropbox 上のパス (小文字)
        /// </summary>
        public string FilePath { get; private set; }

        public bool Selected { get; set; }

        public BitmapImage Thumbnail
        {
            get { return _Thumbnail; }
            private set
            {
                _Thumbnail = value;
                // Raising PropertyChanged for Thumbnail lets a bound image show the picture, since
                // the fetch ends after the item is already on screen.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Thumbnail"));
            }
        }

        /// <summary>
        /// サムネイルを一度だけ取得する。取得できないファイルはサムネイルなし。
        /// </summary>
        public async void LoadThumbnail(DropboxClient client)
        {
            // Only a loaded thumbnail stops a repeat fetch. After a failed fetch the field stays
            // null, so a later call tries again.
            if (_Thumbnail != null)
                return;
            // Any failure ends the load with Thumbnail still null. The caller can neither await
            // nor catch from an async void method.
            try
            {
                using (var response = await client.Files.GetThumbnailAsync(FilePath))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole stream during EndInit, so the image no longer needs
                    // the MemoryStream once the response is disposed.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(await response.GetContentAsByteArrayAsync());
                    image.EndInit();
                    Thumbnail = image;
                }
            }
            catch
            {
            }
        }
    }
}
