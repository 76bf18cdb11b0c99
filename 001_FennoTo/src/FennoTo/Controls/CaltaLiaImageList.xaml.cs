/*
 * A collapsible thumbnail picker that downloads an image list, shows it five items per page and
 * reports the chosen thumbnail through ThumbnailSelected. ShowImageList shows only the header and
 * calls CaltaLiaUtils.DownloadImageList. On success it builds a CaltaLiaThumbnail for each id,
 * computes the page count and binds the first page's slice as the DataContext of the ListBox. On
 * failure, while the control is visible, a dialog offers a retry, which starts _Timer so
 * ShowImageList runs again 100 ms later; any other choice hides the list. _CurrentPage and
 * _TotalPage are shared by the paging buttons and SetThumbnailImage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;

namespace FennoTo.Controls
{
    /// <summary>
    /// CaltaLiaImageList.xaml の相互作用ロジック
    /// </summary>
    public partial class CaltaLiaImageList : UserControl, INotifyPropertyChanged
    {
        #region イベント定義
        public event EventHandler<CaltaLiaThumbnail> ThumbnailSelected;

        [Description("サムネイル画像が選択されたときに発生するイベントです")]
        [System.ComponentModel.Browsable(true)]
        protected virtual void OnThumbnailSelected(CaltaLiaThumbnail e)
        {
            ThumbnailSelected?.Invoke(this, e);
        }
        #endregion

        private const int MAX_PAGE_ITEMCOUNT = 5;

        private int _TotalPage = 0;
        private int _CurrentPage = 0;
        private List<CaltaLiaThumbnail> _ThumbnailList = new List<CaltaLiaThumbnail>();
        private DispatcherTimer _Timer = new DispatcherTimer();

        private string _Caption = "◂　一覧から選択...";
        public CaltaLiaImageList()
        {
            InitializeComponent();
            // The control starts collapsed until ShowImageList opens it.
            Visibility = Visibility.Collapsed;
            _Timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _Timer.Tick += _Timer_Tick;
        }

        #region プロパティ
        /// <summary>
        /// 主としてボタン上部のキャプションを変更するときに使用。
        /// </summary>
        public string Caption 
        {
            get => _Caption;
            set
            {
                _Caption = value;
                // Raising PropertyChanged lets a binding on Caption pick up the ◂ or ▸ change.
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// INotifyPropertyChanged 実装
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        /// <summary>
        /// キャプション指定により表示を閉じた状態に変更する。
        /// </summary>
        public void HideImageList()
        {
            this.Caption = "◂　一覧から選択...";
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// キャプション指定により表示を開いた状態に変更する。
        /// </summary>
        public void ShowImageList()
        {
            this.Caption = "▸　一覧から選択...";

            // 読み込みが終わるまでは見出しのみを表示する。
            SetDisplay(false);

            this.Visibility = Visibility.Visible;

            // A fresh list is started on every call, so a retry does not append to the thumbnails
            // from an earlier attempt.
            _ThumbnailList = new List<CaltaLiaThumbnail>();
            CaltaLiaUtils.DownloadImageList(fileIds =>
            {
                foreach (string fileId in fileIds)
                {
                    CaltaLiaThumbnail thumbnail = new CaltaLiaThumbnail(fileId);
                    _ThumbnailList.Add(thumbnail);
                }

                _CurrentPage = 1;
                // For example, 12 ids give ceil(12 / 5) = 3 pages. With no ids _TotalPage is
                // 0, and SetThumbnailImage(1) returns at once, so the thumbnails and page of an
                // earlier load are cleared here first.
                DataContext = _ThumbnailList;
                LblPage.Content = string.Empty;
                _TotalPage = (int)Math.Ceiling(_ThumbnailList.Count / (double)MAX_PAGE_ITEMCOUNT);
                SetThumbnailImage(1);
                SetDisplay(true);
            }, () =>
            {
                // Once the control is no longer visible, a failure is dropped: there is no dialog
                // and no retry, and the header stays shown.
                if (this.IsVisible)
                {
                    DlgConnectingFailed dlg = new DlgConnectingFailed();
                    dlg.ShowDialog(Application.Current.MainWindow);
                    if (dlg.ResultAction == DlgConnectingFailed.Action.Retry )
                    {
                        _Timer.Start();
                    }
                    else
                    {
                        HideImageList();
                    }
                }
            });
        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that each failure leads to exactly one new attempt.
            _Timer.Stop();
            ShowImageList();
        }

        /// <summary>
        /// 画像一覧の表示を設定する。
        /// </summary>
        /// <param name="isLoaded"></param>
        private void SetDisplay(bool isLoaded)
        {
            if (isLoaded)
            {
                LblHeader.Visibility = Visibility.Collapsed;
                DocPaging.Visibility = Visibility.Visible;
                LstThumbnail.Visibility = Visibility.Visible; 
            }
            else
            {
                LblHeader.Visibility = Visibility.Visible;
                DocPaging.Visibility = Visibility.Collapsed;
                LstThumbnail.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 指定したページでのサムネイル画像。
        /// </summary>
        /// <param name="pageNo"></param>
        private void SetThumbnailImage(int pageNo)
        {
            if (pageNo < 1 || pageNo > _TotalPage) { return; }

            LblPage.Content = string.Format("{0}／{1}", pageNo, _TotalPage);
            // This counts the items left from the page's start, capped at five. For 12 thumbnails,
            // page 3 has 12 - 10 = 2, and GetRange(10, 2) takes them; below five the modulo leaves
            // the count unchanged.
            int itemCount = _ThumbnailList.Count - (pageNo - 1) * MAX_PAGE_ITEMCOUNT;
            itemCount = (itemCount >= MAX_PAGE_ITEMCOUNT) ? MAX_PAGE_ITEMCOUNT : itemCount % MAX_PAGE_ITEMCOUNT;
            DataContext = _ThumbnailList.GetRange((pageNo - 1) * MAX_PAGE_ITEMCOUNT, itemCount);
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage >= _TotalPage) { return; }
            // The pre-increment moves _CurrentPage and shows that page in one step, and the guard
            // above keeps it between 1 and _TotalPage.
            SetThumbnailImage(++_CurrentPage );
        }

        private void BtnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage <= 1) { return; }
            SetThumbnailImage(--_CurrentPage);
        }

        /// <summary>
        /// ListBox 選択時に選択された CaltaLiaThumbnail オブジェクトを通知する
        /// </summary>
        private void LstThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is reported, cast with as, so an item that is not a
                // thumbnail arrives as null. Removals alone raise nothing, such as when a new page
                // replaces the list.
                OnThumbnailSelected(e.AddedItems[0] as CaltaLiaThumbnail);
            }
        }
    }
}
