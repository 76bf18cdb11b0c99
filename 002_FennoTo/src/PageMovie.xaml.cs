/*
 * Page listing movie thumbnails, which ContentManager loads when the page is built.
 * Double-clicking an entry opens a new MediaPlayer window and hands its MediaElement and progress
 * bar, with the chosen item, to ContentManager.LoadMediaData. The player is shown without waiting
 * for it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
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
    /// PageMovie.xaml の相互作用ロジック
    /// </summary>
    public partial class PageMovie : System.Windows.Controls.Page
    {
        public PageMovie()
        {
            InitializeComponent();
            ContentManager.LoadThumnailImage(ThumbnailList, ContentManager.ContentKind.Movie, 0);
        }

        private void ThumbnailList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click on empty space leaves no selection, so nothing opens.
            if ((sender as ListBox).SelectedItem == null)
                return;

            MediaPlayer viewer = new MediaPlayer();

            ContentItem item = ((sender as ListBox).SelectedItem as ThumbnailRenderer).Item;

            // The player's own progress handler starts playback once the load reports completion.
            ContentManager.Content.LoadMediaData(viewer.MetPlayer, viewer.PrgProgress, item, () => { return viewer == null; });

            viewer.Show();

        }
    }
}
