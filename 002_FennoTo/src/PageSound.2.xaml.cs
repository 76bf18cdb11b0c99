namespace FennoTo
{
    using FennoTo.Classes;
    using FennoTo.DataItem;
    using FennoTo.Windows;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// ページ要素を保持するクラス
    /// </summary>
    public partial class PageSound : Page
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageSound()
        {
            this.InitializeComponent();
            ContentManager.Content.LoadSoundInfo(this.ThumbnailList);
        }

        /// <summary>
        /// リストボックスでダブルクリックされた時の挙動を行います
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        private void ThumbnailList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as ListBox).SelectedItem == null) { return; }
            MediaPlayer player = new MediaPlayer();
            player.Width = 400;
            player.Height = 150;
            var item = ((sender as ListBox).SelectedItem as Controls.ThumbnailRenderer).Item;
            ContentManager.Content.LoadMediaData(player.MetPlayer, player.PrgProgress, item, () => player == null);
            player.Show();
        }
    }
}
