namespace FennoTo.DataItem
{
    using System.Xml.Linq;
    using FennoTo.Classes;

    /// <summary>
    /// 動画データのクラス
    /// </summary>
    internal class MovieItem : ContentItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="content">マニフェスト情報</param>
        public MovieItem(XElement content) : base(content, ContentManager.ContentKind.Movie)
        {
        }
    }
}
