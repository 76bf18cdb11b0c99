/*
 * Hosts the category selector for the LstThumbnail list. Each of four category buttons has a
 * Checked handler that resets the display checkboxes for its category, reloads the list through
 * LoadThumbnail and raises CategoryChanged. The checkbox handlers and Refresh reload using
 * ContentsManager.Contents.CurrentCategory, which this control reads but never sets. Refresh
 * either checks the matching category button, letting its Checked handler reload, or reloads
 * directly with the current checkbox states. Dropped files are loaded into ContentsManager and the
 * view switches to the Non category.
 */
using JalsaLia;
using System;
using System.Windows;
using System.Windows.Controls;
using FennoTo.Classes;

namespace FennoTo.Controls
{
    /// <summary>
    /// カテゴリーボックスを処理します
    /// </summary>
    public partial class CategoryBox : UserControl
    {
        /// <summary>
        /// カテゴリーボックスが変更されるときに発生するイベントです
        /// </summary>
        public event EventHandler<EventArgs> CategoryChanged;

        // カスタムイベントの定義
        [System.ComponentModel.Description("カテゴリーボックスが変更されるときに発生するイベントです")]
        [System.ComponentModel.Browsable(true)]
        protected virtual void OnCategoryChanged(EventArgs e)
        {

            // Skipping the call when nothing is subscribed avoids a NullReferenceException. The
            // category handlers pass null as e, so subscribers get no event data.
            if (CategoryChanged != null)
            {
                CategoryChanged(this, e);
            }
        }

        /// <summary>
        /// ドラッギングエレメントの起点
        /// </summary>
        private bool _DragSourceIsInnerItem;

        /// <summary>
        /// カテゴリーボックスのデフォルト コンストラクタです
        /// </summary>
        public CategoryBox()
        {
            InitializeComponent();

            InitCheckBox(Category.Non);
        }

        /// <summary>
        /// チェックボックスを初期化します。
        /// </summary>
        private void InitCheckBox(Category cate)
        {
            // All three checkboxes are cleared on every category switch, so filters never carry
            // over from one category to the next.
            ChkDispAll.IsChecked = false;
            ChkDispGroupMember.IsChecked = false;
            ChkDispModifySource.IsChecked = false;

            // Non shows only ChkDispAll, while Seiri, Omoide and Album show the group-member and
            // modify-source boxes instead. Any other value keeps the previous visibility.
            switch (cate)
            {
                case Category.Non:
                    ChkDispAll.Visibility = Visibility.Visible;
                    ChkDispGroupMember.Visibility = Visibility.Collapsed;
                    ChkDispModifySource.Visibility = Visibility.Collapsed;
                    break;
                case Category.Seiri:
                case Category.Omoide:
                case Category.Album:
                    ChkDispAll.Visibility = Visibility.Collapsed;
                    ChkDispGroupMember.Visibility = Visibility.Visible;
                    ChkDispModifySource.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// お片づけのカテゴリーを指定したときのイベントハンドラです
        /// </summary>
        private void BtnCategoryNon_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the other three category handlers, this one also skips InitCheckBox while
            // LstThumbnail is null. ChkDispAll.IsChecked is false here, because InitCheckBox has
            // just cleared it.
            if (LstThumbnail != null)
            {
                InitCheckBox(Category.Non);
                LstThumbnail.LoadThumbnail(Category.Non, ChkDispAll.IsChecked, false, false, false);
                OnCategoryChanged(null);
            }
        }

        /// <summary>
        /// 整理のカテゴリーを指定したときのイベントハンドラです
        /// </summary>
        private void BtnCategorySeiri_Checked(object sender, RoutedEventArgs e)
        {
            // InitCheckBox runs even before LstThumbnail exists, but the reload and
            // CategoryChanged happen only once it does. All filters are passed as false to match
            // the cleared checkboxes.
            InitCheckBox(Category.Seiri);
            if (LstThumbnail != null)
            {
                LstThumbnail.LoadThumbnail(Category.Seiri, false, false, false, false);
                OnCategoryChanged(null);
            }
        }

        /// <summary>
        /// おもいでのカテゴリーを指定したときのイベントハンドラです
        /// </summary>
        private void BtnCategoryOmoide_Checked(object sender, RoutedEventArgs e)
        {
            InitCheckBox(Category.Omoide);
            if (LstThumbnail != null)
            {
                LstThumbnail.LoadThumbnail(Category.Omoide, false, false, false, false);
                OnCategoryChanged(null);
            }
        }

        /// <summary>
        /// アルバムのカテゴリーを指定したときのイベントハンドラです
        /// </summary>
        private void BtnCategoryAlbum_Checked(object sender, RoutedEventArgs e)
        {
            InitCheckBox(Category.Album);
            if (LstThumbnail != null)
            {
                LstThumbnail.LoadThumbnail(Category.Album, false, false, false, false);
                OnCategoryChanged(null);
            }
        }

        /// <summary>
        /// 「すべて表示」チェックボックスをクリックしたときのイベントハンドラです。
        /// </summary>
        private void ChkDispAll_Click(object sender, RoutedEventArgs e)
        {
            // ChkDispAll acts only in the Non category, the one category where InitCheckBox shows
            // it.
            if (ContentsManager.Contents.CurrentCategory == Category.Non)
            {
                LstThumbnail.LoadThumbnail(Category.Non, ChkDispAll.IsChecked, false, false, false);
            }
        }

        /// <summary>
        /// 「グループの構成員を表示」チェックボックスをクリックしたときのイベントハンドラです
        /// </summary>
        private void ChkDispGroupMember_Click(object sender, RoutedEventArgs e)
        {
            // Both the group-member and modify-source states are sent whichever box was clicked.
            // Clicks are ignored in the Non category.
            if (ContentsManager.Contents.CurrentCategory != Category.Non)
            {
                LstThumbnail.LoadThumbnail(ContentsManager.Contents.CurrentCategory, false, ChkDispGroupMember.IsChecked, ChkDispModifySource.IsChecked, false);
            }
        }


        /// <summary>
        /// 「修正元を表示」チェックボックスをクリックしたときのイベントハンドラです
        /// </summary>
        private void ChkDispModifySource_Click(object sender, RoutedEventArgs e)
        {
            if (ContentsManager.Contents.CurrentCategory != Category.Non)
            {
                LstThumbnail.LoadThumbnail(ContentsManager.Contents.CurrentCategory, false, ChkDispGroupMember.IsChecked, ChkDispModifySource.IsChecked, false);
            }
        }

        /// <summary>
        /// 現在表示しているカテゴリーで画面をリフレッシュします
        /// </summary>
        public void Refresh(bool nonScroll = false)
        {
            if (LstThumbnail != null)
            {
                Refresh(ContentsManager.Contents.CurrentCategory, nonScroll);
            }
        }

        /// <summary>
        /// 指定したカテゴリーで画面をリフレッシュします
        /// </summary>
        public void Refresh(Category category, bool nonScroll = false)
        {
            if (LstThumbnail != null)
            {
                // カテゴリーボタンの表示状態を判断する
                if (category == Category.Non && BtnCategoryNon.IsChecked == false)
                {
                    BtnCategoryNon.IsChecked = true;
                }
                else if (category == Category.Seiri && BtnCategorySeiri.IsChecked == false)
                {
                    BtnCategorySeiri.IsChecked = true;

                }
                else if (category == Category.Omoide && BtnCategoryOmoide.IsChecked == false)
                {
                    BtnCategoryOmoide.IsChecked = true;
                }
                else if (category == Category.Album && BtnCategoryAlbum.IsChecked == false)
                {
                    BtnCategoryAlbum.IsChecked = true;
                }
                else
                {
                    // Reached when the button for category is already checked. The list reloads
                    // ContentsManager.Contents.CurrentCategory with the current checkbox states
                    // and nonScroll.
                    LstThumbnail.LoadThumbnail(ContentsManager.Contents.CurrentCategory, ChkDispAll.IsChecked, ChkDispGroupMember.IsChecked, ChkDispModifySource.IsChecked, nonScroll);
                }
            }
        }

        #region ドラッグ＆ドロップ

        /// <summary>
        /// ドラッグ&ドロップイベントを処理します。（Drop）
        /// </summary>
        private void LstThumbnail_Drop(object sender, DragEventArgs e)
        {
            // With a Copy effect the list is refreshed in place, without scrolling, and only when
            // one item is selected. Any other effect reads FileDrop data and does nothing if there
            // is none.
            if (e.Effects == DragDropEffects.Copy)
            {
                if (ContentsManager.Contents.SingleSelectedItem != null)
                {
                    Refresh(true);
                }
            }
            else
            {
                var data = e.Data.GetData(DataFormats.FileDrop);
                if (data != null)
                {
                    // FileDrop data is an array of dropped paths. After loading them, the view
                    // switches to the Non category with scrolling allowed.
                    ContentsManager.Contents.LoadContetnsData((string[])data);
                    Refresh(Category.Non, false);
                }
            }
        }

        /// <summary>
        /// ドラッグ&ドロップイベントを処理します。（DragEnter）
        /// </summary>
        private void LstThumbnail_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// ドラッグ&ドロップイベントを処理します。（DragOver）
        /// </summary>
        private void LstThumbnail_DragOver(object sender, DragEventArgs e)
        {
        }

        #endregion

        #region イベントハンドラー

        /// <summary>
        /// グループプレビューが開かれたときのイベントハンドラです
        /// </summary>
        private void LstThumbnail_GroupPreviewOpen(object sender, EventArgs e)
        {
            // The filter checkboxes are hidden while a group preview is open and shown again when
            // it closes.
            PnlCheckbox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// グループプレビューが閉じられた時のイベントハンドラです
        /// </summary>
        private void LstThumbnail_GroupPreviewHide(object sender, EventArgs e)
        {
            PnlCheckbox.Visibility = Visibility.Visible;
        }
        #endregion

      
    }
}
