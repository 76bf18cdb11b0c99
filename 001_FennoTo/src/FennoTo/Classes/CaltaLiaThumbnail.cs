/*
 * Wraps a file id and, each time ThumbnailImage is read, builds a BitmapImage that loads that
 * file's thumbnail from the configured server URL.
 */
using System;
using System.Windows.Media.Imaging;

namespace FennoTo.Classes
{
    /// <summary>
    /// データ転送PCの転送ファイルサムネイルクラス
    /// </summary>
    public class CaltaLiaThumbnail
    {
        private string _FileId = string.Empty;

        public CaltaLiaThumbnail(string fileId)
        {
            this._FileId = fileId;
        }

        public string FileId
        {
            get { return _FileId; }
        }

        public BitmapImage ThumbnailImage
        {
            // Nothing is cached, so every read starts a new load; the id goes into the query
            // unescaped and the password escaped.
            get { return new BitmapImage(new Uri(string.Format("{0}/?action=getthumbnail&imageid={1}&kind=Image&password={2}", AppInfoManager.Params.CaltaLiaURL, _FileId, Uri.EscapeDataString(AppInfoManager.Params.CaltaLiaPassword)))); }
        }
    }
}
