/*
 * Edits the single selected item of ContentsManager.Contents and calls Save as each field loses
 * focus. RefreshDataContext must run whenever the selection changes: it binds the panel to that
 * item and disables the panel when there is none. Tags, places and kinds typed here are also added
 * to the shared TagList, PlaceList and KindList, each followed by InfomationChanged with the
 * list's name. The tag box keeps a trailing '、' while it is being edited and removes it on
 * LostFocus. The hide checkbox changes only through the password handling in its handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JalsaLia;
using FennoTo.Classes;

namespace FennoTo.Controls
{
    /// <summary>
    /// ItemInformation.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemInformation : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ItemInformation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// フォームから DB へ渡すデータを DataContext に格納する
        /// </summary>
        public void RefreshDataContext()
        {
            this.DataContext = ContentsManager.Contents.SingleSelectedItem;
            this.DokInformation.IsEnabled = (this.DataContext != null);
        }

        /// <summary>
        /// タグの削除
        /// </summary>
        private void InfoTags_LostFocus(object sender, RoutedEventArgs e)
        {
            // 末尾に残っている「、」を削除
            if (InfoTags.Text.Length > 0 && InfoTags.Text.Substring(InfoTags.Text.Length - 1, 1) == "、")
            {
                InfoTags.Text = InfoTags.Text.Substring(0, InfoTags.Text.Length - 1);
            }

            // Trace: "a、、b、" loses its trailing separator and becomes "a、、b", which splits into
            // "a", "", "b". The empty entry is dropped and the box is rewritten as "a、b".
            List<string> revisedTagList = InfoTags.Text.Split('、').ToList<string>();
            revisedTagList.RemoveAll(x => x == string.Empty);           //末尾に'、'があることで空白文字列をリストから削除
            InfoTags.Text = string.Join("、", revisedTagList.ToArray());

            // Only tags missing from the master list are merged in with Union, so existing tags
            // are never duplicated; Save runs even when nothing was added.
            List<string> addingTagList = revisedTagList.Except(ContentsManager.Contents.TagList).ToList<string>();
            if (addingTagList.Count > 0)        // マスタに新しいタグが入っているならば更新
            {
                ContentsManager.Contents.TagList = ContentsManager.Contents.TagList.Union(addingTagList).ToList<string>();
                ContentsManager.Contents.InfomationChanged(nameof(ContentsManager.Contents.TagList));
            }

            ContentsManager.Contents.Save();
        }

        private void InfoPlace_LostFocus(object sender, RoutedEventArgs e)
        {
            string place = this.InfoPlace.Text;
            if (place != "" && !ContentsManager.Contents.PlaceList.Contains(place))
            {
                // The master list is replaced by a copy that includes the new place rather than
                // changed in place, so the property setter receives a new list.
                List<string> currentPlaceList = new List<string>(ContentsManager.Contents.PlaceList);
                currentPlaceList.Add(place);
                ContentsManager.Contents.PlaceList = currentPlaceList;
                ContentsManager.Contents.InfomationChanged(nameof(ContentsManager.Contents.PlaceList));
            }

            ContentsManager.Contents.Save();
        }

        private void InfoKind_LostFocus(object sender, RoutedEventArgs e)
        {
            // The text is trimmed before the check, so " box " and "box" count as the same kind.
            string kind = this.InfoKind.Text.Trim();
            if (kind != "" && !ContentsManager.Contents.KindList.Contains(kind))
            {
                List<string> currentKindList = new List<string>(ContentsManager.Contents.KindList);
                currentKindList.Add(kind);
                ContentsManager.Contents.KindList = currentKindList;
                ContentsManager.Contents.InfomationChanged(nameof(ContentsManager.Contents.KindList));
            }

            ContentsManager.Contents.Save();
        }

        /// <summary>
        /// タグの入力対応(区切り文字の自動入力)
        /// </summary>
        private void InfoTags_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // This runs only when the caret is at the end: a '、' is appended and the caret is set
            // just before it, so the typed character lands ahead of the separator. For example,
            // with "a、" and the caret at 2, the text becomes "a、、" with the caret at 2, and typing
            // "b" gives "a、b、".
            if (InfoTags.Text.Length == InfoTags.CaretIndex)
            {
                InfoTags.Text = InfoTags.Text + '、';
                InfoTags.CaretIndex = InfoTags.Text.Length - 1;
            }
        }

        private void InfoTags_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void InfoTags_GotFocus(object sender, RoutedEventArgs e)
        {
            if (InfoTags.Text.Length > 0)
            {
                InfoTags.Text += '、';
            }
        }

        /// <summary>
        /// 「在庫一覧で非表示」のプロパティを入力する
        /// </summary>
        private void ChkLook_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the default toggle, so IsChecked changes only
            // through the branches below.
            e.Handled = true;

            if (this.ChkLook.IsChecked == true)
            {
                // Unchecking goes through Utils.DoAfterCheckPassword; the box clears only if that
                // helper runs the callback.
                Utils.DoAfterCheckPassword(true, () =>
                {
                    this.ChkLook.IsChecked = false;
                });
            }
            else
            {
                // When CheckPassword accepts this argument, a DlgPasswordSetup dialog is shown
                // first and the box is checked only if the dialog closes with true. Otherwise the
                // box is checked with no dialog.
                if (AppInfoManager.Params.CheckPassword(""))
                {
                    // パスワード入力
                    DlgPasswordSetup dlgPass = new DlgPasswordSetup();
                    dlgPass.ShowDialog();
                    if (dlgPass.DialogResult == true)
                    {
                        this.ChkLook.IsChecked = true;
                    }
                }
                else
                {
                    this.ChkLook.IsChecked = true;
                }
            }

            // 這裡加上分析的code
            string labelName = JalsaLia.Common.GetLabelAttr(this);
            // The string is built after the state change, so it carries the new IsChecked value;
            // nothing is tracked when the control has no label name.
            string eventAction = $"{(sender as CheckBox).Content.ToString()}({(sender as CheckBox).IsChecked.ToString()})";
            if (labelName != "")
            {
                GoogleAnalyticsApi.TrackEvent(labelName, "チェックボックス", eventAction, labelName);
            }
        }

        /// <summary>
        /// 「日付」のフォーカスが外れた際に DB に値を格納する
        /// </summary>
        private void InfoDatetime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ContentsManager.Contents.SingleSelectedItem != null)
            {
                // The DatePicker's display text is stored, not a DateTime; nothing is stored or
                // saved when no item is selected.
                ContentsManager.Contents.SingleSelectedItem.InfoDatetime = this.InfoDatetime.Text;
                ContentsManager.Contents.Save();
            }
        }

        /// <summary>
        /// 「メモ」のフォーカスが外れた際に DB に値を格納する
        /// </summary>
        private void InfoComment_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nothing is copied from the box here; it only persists whatever the item already
            // holds.
            ContentsManager.Contents.Save();
        }
    }
}
