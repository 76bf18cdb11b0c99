/*
 * Fills the thumbnail list with image content when the page is built, and opens an image viewer
 * window for a double-clicked thumbnail. A preview mouse press sets a flag on the shared
 * ContentManager.Content, and the double-click handler does nothing while that flag is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FennoTo.Classes;
using FennoTo.Controls;
using FennoTo.DataItem;
using FennoTo;

namespace FennoTo
{
    /// <summary>
    /// PageImage の相互作用ロジック
    /// </summary>
    public partial class PageImage : Page
    {
        //コンストラクタ
        public PageImage()
        {
            InitializeComponent();

            ContentManager.LoadThumnailImage(ThumbnailList, ContentManager.ContentKind.Image, 0); // サムネイル画像の読み込み
        }

        // サムネイルのリストをダブルクリックして、対象画像を表示するウィンドウを生成し表示
        private void ThumbnailList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //未選択、またはダブルクリック無効の場合は何もしない
            if (((sender as ListBox).SelectedItem == null) || ContentManager.Content.DoubleClickInvalid == true)
            {
                return;
            }

            ImageViewer form = new ImageViewer();

            // サムネイルリストで選択されたインデックスのコンテンツを取得
            ContentItem item = ((sender as ListBox).SelectedItem as ThumbnailRenderer).Item;

            // The new viewer's image and progress controls are passed to the loader before the
            // window is shown.
            ContentManager.Content.LoadImage(form.ImgImage, form.PrgProgress, item);

            // コンテンツウィンドウを開く
            form.Show();
        }

        // マウス押下時はダブルクリックを無効とする
        private void ThumbnailList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ContentManager.Content.DoubleClickInvalid = true;
        }
    }
}
