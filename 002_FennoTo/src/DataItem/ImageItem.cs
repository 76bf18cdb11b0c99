namespace FennoTo.DataItem
{
    using System.Xml.Linq;
    using FennoTo.Classes;

    /// <summary>
    /// 静止画データのクラス
    /// </summary>
    internal class ImageItem : ContentItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="content">マニフェスト情報</param>
        public ImageItem(XElement content) : base(content, ContentManager.ContentKind.Image)
        {
        }
    }
}
