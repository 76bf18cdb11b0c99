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
using FennoTo.ViewModels;
using FennoTo;

namespace FennoTo
{
    /// <summary>
    /// PageSound.xaml の相互作用ロジック
    /// </summary>
    public partial class PageSound : System.Windows.Controls.Page
    {
        public PageSound()
        {
            InitializeComponent();
            ContentManager.LoadFileName(ThumbnailList, ContentManager.ContentKind.Sound);
        }

        private void ThumbnailList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as ListBox).SelectedItem == null)
                return;

            MediaPlayerAudio viewer = new MediaPlayerAudio();

            ContentItem item = (sender as ListBox).SelectedItem != null ?
                ((sender as ListBox).SelectedItem as 
                FennoTo.Controls.SoundRenderer).Item : null;

            ContentManager.Content.LoadMediaData(viewer.MetPlayer, viewer.PrgProgress, item, () => { return viewer == null; });

            viewer.Show();

        }

        private void ThumbnailList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                String path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
        }
    }
}
