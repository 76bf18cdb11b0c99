/*
 * Filters the shared ContentsManager item collection into the thumbnail list, opens image previews
 * or an inline group preview, and lets the user drag selected items out as a file drop or reorder
 * one item within the list. LoadThumbnail builds a deferred LINQ query from the current place,
 * kind, tag and keyword selections, narrows it by category and the display flags, and materializes
 * it only when assigning DataContext. Selection changes are written back onto each item and
 * reported to ContentsManager, whose SelectedItems and SingleSelectedItem then drive the drag
 * handlers. Protected items and groups are gated through Utils.DoAfterCheckPassword before they
 * are shown. The mouse handlers share startddpoint, and the drag-over handlers share
 * InsertTargetItem, whose brush marks the insertion target.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalsaLia;
using System.Windows.Input;
using FennoTo.Classes;
using System.Collections.Generic;
using GroupItem = FennoTo.Classes.GroupItem;

namespace FennoTo.Controls
{
    /// <summary>
    /// ItemListView.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemListView : UserControl
    {
        //開始地点
        private Point? startddpoint;

        //ドラッグ対象
        private SCSItem InsertTargetItem;
        //グループプレビューを開く
        public event System.EventHandler<EventArgs> GroupPreviewOpen;

        //グループプレビューを閉じる
        public event System.EventHandler<EventArgs> GroupPreviewHide;

        //グループプレビューを開くイベント
        [System.ComponentModel.Description("グループプレビューが表示されたときに発生するイベントです")]
        [System.ComponentModel.Browsable(true)]
        protected virtual void OnGroupPreviewOpen(EventArgs e)
        {
            // Every call site in this class passes null, so handlers must not rely on the event
            // args.
            GroupPreviewOpen?.Invoke(this, e);
        }

        //グループプレビューを閉じるイベント
        [System.ComponentModel.Description("グループプレビューが閉じたときに発生するイベントです")]
        [System.ComponentModel.Browsable(true)]
        protected virtual void OnGroupPreviewHide(EventArgs e)
        {
            GroupPreviewHide?.Invoke(this, e);
        }

        //コンストラクタ
        public ItemListView()
        {
            InitializeComponent();
        }

        //カテゴリを設定して画像一覧表示
        public void LoadThumbnail(Category category, bool? dispAllforCategoryNon = false, bool? dispGroupMember = false, bool? dispModifySource = false, bool reload = false)
        {
            // CurrentCategory is updated before filtering, even when reload is true.
            ContentsManager.Contents.CurrentCategory = category;

            // The predicate ANDs the four shared selections, where an empty place, kind or tag set
            // and an empty keyword each accept everything; deleted items are always excluded, and
            // the query stays deferred until ToList below.
            var list = ContentsManager.Contents.AllItems.Where(item =>
            {
                if (!item.Deleted)
                {

                    if (ContentsManager.Contents.SelectedPlaces.Count == 0 || ContentsManager.Contents.SelectedPlaces.Contains(item.InfoPlace))
                    {
                        if (ContentsManager.Contents.SelectedKinds.Count == 0 || ContentsManager.Contents.SelectedKinds.Contains(item.InfoKind))
                        {
                            // Tags pass when the item shares at least one tag with the selection,
                            // not all of them.
                            if (ContentsManager.Contents.SelectedTags.Count == 0 || item.InfoTags.Intersect(ContentsManager.Contents.SelectedTags).Count() > 0)
                            {
                                // The keyword test is a case-sensitive substring match; tags are
                                // joined with commas first, so keyword "sea" matches tags "beach"
                                // and "sea" via "beach,sea", and so does "h,s" across the join.
                                return ContentsManager.Contents.SelectedKeyword == "" ||
                                    item.Title.Contains(ContentsManager.Contents.SelectedKeyword) ||
                                    item.InfoDatetime.Contains(ContentsManager.Contents.SelectedKeyword) ||
                                    item.InfoComment.Contains(ContentsManager.Contents.SelectedKeyword) ||
                                    item.InfoPlace.Contains(ContentsManager.Contents.SelectedKeyword) ||
                                    item.InfoKind.Contains(ContentsManager.Contents.SelectedKeyword) ||
                                    string.Join(",", item.InfoTags.ToArray()).Contains(ContentsManager.Contents.SelectedKeyword);
                            }
                        }
                    }

                }
                return false;
            });

            // Set only inside the password callback, so it reads true below only if
            // DoAfterCheckPassword ran the callback before returning.
            var UnProtected = false;
            if (category == Category.Non)
            {
                // With this flag Non applies no StorageBox filter, so image items from every
                // category are shown while the groups themselves are left out.
                if (dispAllforCategoryNon == true)
                {
                    // ToList fixes the protected groups now; only groups that passed the filters
                    // above count, and the flag passed on tells DoAfterCheckPassword whether a
                    // password is needed at all.
                    var protectedGroupList = list.Where(x => x is GroupItem && x.Protected).ToList();
                    bool hasProtectedGroup = protectedGroupList.Any();

                    Utils.DoAfterCheckPassword(hasProtectedGroup, () =>
                    {
                        UnProtected = true;
                    });

                    if (UnProtected)
                    {
                        list = list.Where(x => x is ImageItem);
                    }
                    else
                    {
                        // Without the password, images whose GroupId matches any protected group
                        // are hidden; with protected group G1, an image in G1 is dropped while one
                        // in G2 stays.
                        list = list.Where(x => x is ImageItem && !protectedGroupList.Where(y => y.GroupId == x.GroupId).Any());
                    }

                }
                else
                {
                    // Otherwise Non shows only items stored under Non, groups included.
                    list = list.Where(x => x.StorageBox == Category.Non);
                }

            }
            else
            {
                list = list.Where(x => x.StorageBox == category);

                // dispGroupMember swaps the view from groups to their member images within this
                // category, using the same password gate as the Non branch.
                if (dispGroupMember == true)
                {
                    var protectedGroupList = list.Where(x => x is GroupItem && x.Protected).ToList();
                    bool hasProtectedGroup = protectedGroupList.Any();

                    Utils.DoAfterCheckPassword(hasProtectedGroup, () =>
                    {
                        UnProtected = true;
                    });

                    if (UnProtected)
                    {
                        list = list.Where(x => x is ImageItem);
                    }
                    else
                    {
                        list = list.Where(x => x is ImageItem && !protectedGroupList.Where(y => y.GroupId == x.GroupId).Any());
                                             }
                }
                else
                {
                    // Default view: groups plus images that belong to no group, so members appear
                    // only through their group.
                    list = list.Where(x => x is GroupItem || !x.IsGroupMember);
                }

                // Unless dispModifySource is true, images flagged ModifySource are hidden; groups
                // always pass this filter.
                if (dispModifySource != true)
                {
                    list = list.Where(x => x is GroupItem || !(x as ImageItem).ModifySource);
                }
            }
            // The bindings receive a fixed List, so later changes to AllItems show only after
            // LoadThumbnail runs again.
            this.DataContext = list.ToList();

            // A reload keeps the scroll position and any open group preview; otherwise the list
            // scrolls to the top and the preview is closed.
            if (!reload)
            {
                InitThumbnail();
                GrdGroupPreview.Visibility = Visibility.Collapsed;
            }
        }

        public void SelectAll()
        {
            LstThumbnail.SelectAll();
        }

        public void ShowPreview(SCSItem item)
        {
            // Images open a separate WndPreview window; any other item is treated as a group and
            // shown in the inline panel, each only after the password check when the item is
            // protected.
            if (item is ImageItem)
            {
                Utils.DoAfterCheckPassword(item.Protected, () =>
                {
                    var wndPreview = new WndPreview();
                    wndPreview.ShowPreview(item as ImageItem);
                });
            }
            else
            {
                Utils.DoAfterCheckPassword(item.Protected, () =>
                {
                    OnGroupPreviewOpen(null);
                    // Members are read from AllItems rather than from the filtered thumbnail list,
                    // so the current place, kind, tag and keyword filters do not hide them here.
                    LstGroupPreview.ItemsSource = ContentsManager.Contents.AllItems.Where(x => x is ImageItem && x.GroupId == item.GroupId && !x.Deleted);
                    GrdGroupPreview.Visibility = Visibility.Visible;
                });
            }
        }

        private void InitThumbnail()
        {
            // Walks the ListBox template (Border, then ScrollViewer) to scroll to the top; if the
            // template is not applied yet or has another shape, scrolling is skipped.
            if (VisualTreeHelper.GetChildrenCount(LstThumbnail) > 0)
            {
                var outerBorder = VisualTreeHelper.GetChild(LstThumbnail, 0) as Border;
                if (outerBorder != null)
                {
                    var scrollviewer = outerBorder.Child as ScrollViewer;
                    if (scrollviewer != null)
                    {
                        scrollviewer.ScrollToTop();
                    }

                }
            }
            // Raised even when no preview was open.
            OnGroupPreviewHide(null);
        }

        private void LstThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Selected flags are updated before SelectedItemChanged runs, so ContentsManager
            // sees the new selection.
            foreach (SCSItem item in e.AddedItems)
            {
                item.Selected = true;
            }

            foreach (SCSItem item in e.RemovedItems)
            {
                item.Selected = false;
            }

            ContentsManager.Contents.SelectedItemChanged();
        }

        private void GrdTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the click from reaching the list item beneath; the
            // TxtTitle editor is found in the same template, shown, focused and fully selected.
            e.Handled = true;
            var txtTitle = (sender as Grid).FindName("TxtTitle") as TextBox;
            txtTitle.Visibility = Visibility.Visible;
            txtTitle.Focus();
            txtTitle.SelectAll();

        }

        private void TxtTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Visibility = Visibility.Collapsed;
            ((((sender as TextBox).Parent as Grid).FindName("TbkTitle")) as TextBlock).Text = (sender as TextBox).Text;
        }

        private void TxtTitle_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter only hides the box; copying its text to TbkTitle happens in
            // TxtTitle_LostFocus.
            if (e.Key == Key.Enter)
            {
                (sender as TextBox).Visibility = Visibility.Collapsed;
            }
        }

        private void LstThumbnailListItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Goes through ShowPreview, so a group opens the inline panel instead of a window.
            var item = (sender as ListBoxItem).Content as SCSItem;
            ShowPreview(item);
        }

        private void PreviewListItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as ListBoxItem).Content as SCSItem;
            // In the group preview only images react; other entries are ignored.
            if (item is ImageItem)
            {
                Utils.DoAfterCheckPassword(item.Protected, () =>
                {
                    var wndPreview = new WndPreview();
                    wndPreview.ShowPreview(item as ImageItem);
                });


            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            GrdGroupPreview.Visibility = Visibility.Collapsed;
            // Clearing ItemsSource drops the member query built in ShowPreview before the hide
            // event is raised.
            LstGroupPreview.ItemsSource = null;
            OnGroupPreviewHide(null);
        }

        //ドラッグ開始
        private void LstThumbnailListItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reset first so a press outside a ListBoxItem cannot start a drag from a stale point.
            startddpoint = null;
            if (sender is ListBoxItem)
            {
                // Stored in screen coordinates so MouseMove compares points in the same space.
                startddpoint = this.PointToScreen(e.GetPosition(this)); //画面上の座標
            }
        }

        //ドラッグ終了
        private void LstThumbnailListItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            startddpoint = null;
        }

        //ドラッグ中
        private void LstThumbnailListItem_MouseMove(object sender, MouseEventArgs e)
        {
            var nowPos = this.PointToScreen(e.GetPosition(this));
            // A drag starts only with the left button held, after a press recorded on a list item,
            // once the pointer has moved more than 3 units; a move from (100,100) to (102,102) is
            // about 2.83 and does not start it.
            if (e.LeftButton == MouseButtonState.Pressed && startddpoint != null && Utils.Distance(nowPos, startddpoint.Value) > 3)
            {
                // Protected selections are skipped whole; for groups, protected members are
                // skipped one by one.
                var selectedItems = ContentsManager.Contents.SelectedItems
                    .Where(x => !x.Protected).ToList();
                var dragData = new List<string>();
                // An empty first entry keeps the array non-empty; it is removed once any path was
                // added, so with no paths the drop data is a single empty string.
                dragData.Add("");
                foreach (var item in selectedItems)
                {
                    if (item is ImageItem)
                    {
                        dragData.Add((item as ImageItem).FilePath);
                    }
                    else
                    {
                        var members = ContentsManager.Contents.GetGroupMember(item.GroupId);
                        foreach (var member in members)
                        {
                            if (!member.Protected)
                            {
                                dragData.Add((member as ImageItem).FilePath);
                            }
                        }
                    }
                }
                if (dragData.Count > 1)
                {
                    dragData.RemoveAt(0);
                }
                var data = new DataObject(DataFormats.FileDrop, dragData.ToArray());
                // DoDragDrop blocks until the drop completes or is cancelled, so the reset and
                // highlight clearing below run after the drag ends.
                DragDrop.DoDragDrop(LstThumbnail, data, DragDropEffects.Copy);
                startddpoint = null;
                ClearInsertionAdorner();

            }
        }

        //ドラッグ判定
        private void LstThumbnailListItem_DragEnter(object sender, DragEventArgs e)
        {
            // The highlight is drawn only when a single item is selected, matching the reorder
            // done in Drop.
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                if (ContentsManager.Contents.SingleSelectedItem != null)
                {
                    CreateInsertionAdorner(sender as FrameworkElement);

                }
            }
        }

        //ドラッグキャンセル
        private void LstThumbnailListItem_DragLeave(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                ClearInsertionAdorner();
            }
        }

        //ドロップ
        private void LstThumbnailListItem_Drop(object sender, DragEventArgs e)
        {
            if (!e.Effects.Equals(DragDropEffects.Copy))
            {
                return;
            }

            // The dragged item is removed and reinserted at the target's index, landing just
            // before it: moving A onto C in [A,B,C] gives [B,C], C is at 1, result [B,A,C].
            var fromItem = ContentsManager.Contents.SingleSelectedItem;
            if (fromItem == null)
            {
                return;
            }

            var toItem = (SCSItem)(sender as ListViewItem).Content;
            if (toItem == null)
            {
                return;
            }
            if (fromItem.Equals(toItem))
            {
                return;
            }

            ContentsManager.Contents.AllItems.Remove(fromItem);
            var insertIndex = ContentsManager.Contents.AllItems.IndexOf(toItem);
            // If the target is no longer in AllItems, the item goes to the front.
            if (insertIndex < 0)
            {
                insertIndex = 0;
            }
            // This reorders AllItems only; the thumbnail DataContext is a separate List built by
            // LoadThumbnail.
            ContentsManager.Contents.AllItems.Insert(insertIndex, fromItem);
            return;

        }

        //ドラッグ相手設定
        private void CreateInsertionAdorner(FrameworkElement item)
        {
            // The insertion mark is the item's own InsertLineBrushe; the item is remembered so
            // ClearInsertionAdorner can reset it.
            InsertTargetItem = (item as ListViewItem).Content as SCSItem;
            InsertTargetItem.InsertLineBrushe = Brushes.Black;

        }

        //ドラッグ相手解除
        private void ClearInsertionAdorner()
        {
            // Only the last remembered target is reset, and the reference is kept afterwards.
            if (InsertTargetItem != null)
            {
                InsertTargetItem.InsertLineBrushe = Brushes.Transparent;
            }
        }

        private void LstThumbnailListItem_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

        }

        private void LstThumbnail_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Submenu entries append the parent header, so child "Copy" under "Edit" gives
            // "Copy-Edit".
            string itemName = (sender as MenuItem).Header.ToString();
            if ((sender as MenuItem).Parent is MenuItem)
            {
                itemName = itemName + "-" + ((sender as MenuItem).Parent as MenuItem).Header.ToString();
            }

            // Events are sent only when Common.GetLabelAttr returns a non-empty label for this
            // control; that label is passed as both the first and last argument.
            string label = Common.GetLabelAttr(this);
            if (label != "")
            {
                GoogleAnalyticsApi.TrackEvent(label, "コンテキストメニュー", itemName, label);
            }
        }
    }
}
