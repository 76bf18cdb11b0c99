/*
 * Page listing sound entries, filled by ContentManager.LoadSoundInfo when the page is built.
 * Double-clicking an entry opens a small MediaPlayer window for it, and F1 pressed while the list
 * has focus opens the help file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using FennoTo.Properties;
using FennoTo.Classes;
using JalsaLia;
using FennoTo.Controls;
using FennoTo.DataItem;
using System.Windows.Resources;
using FennoTo;

namespace FennoTo
{
    /// <summary>
    /// PageSound.xaml の相互作用ロジック
    /// </summary>
    public partial class PageSound : System.Windows.Controls.Page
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
            // A double-click that leaves no selected item opens nothing.
            if ((sender as ListBox).SelectedItem == null) { return; }
            MediaPlayer player = new MediaPlayer();
            // The sound player gets a fixed 400 by 150 size, set before it is shown.
            player.Width = 400;
            player.Height = 150;
            var item = ((sender as ListBox).SelectedItem as Controls.ThumbnailRenderer).Item;
            // The progress bar belongs to the new player, whose ValueChanged handler enables the
            // controls and starts playback once loading completes.
            ContentManager.Content.LoadMediaData(player.MetPlayer, player.PrgProgress, item, () => player == null);
            player.Show();
        }

        private void ThumbnailList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // The help is the chm file beside the executable; only key presses that reach the
                // list are handled here.
                String path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
        }
    }
}
