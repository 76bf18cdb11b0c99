/*
 * Edits the connection, sign-in, passphrase and analytics options, most of them held in
 * AppInfoManager.Params. The text boxes bind straight to Params, and the reference button's menu,
 * built from the connection nodes, writes the chosen node's URL and keyword into the same
 * properties. Account details for the storage and note services are fetched when their tabs are
 * selected, and each query runs inside DlgProgress. OK validates and saves Params and the
 * analytics flag, while closing the window by any route calls AppInfoManager.Refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml;
using Dropbox.Api;
using Dropbox.Api.Users;
using ElriVia;
using Microsoft.Win32;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;

namespace FennoTo
{
    /// <summary>
    /// オプションダイアログ
    /// </summary>
    [Label("オプションダイアログ")]
    public partial class DlgSettings : BaseWindow
    {
        /// <summary>
        /// 日商171世代URLプルダウンのコンテキストメニュー
        /// </summary>
        private ContextMenu _menu;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DlgSettings()
        {
            InitializeComponent();

            //　日商171世代参照プルダウン初期化
            _menu = new ContextMenu();
            _menu.DisplayMemberPath = "Name";
            // Placement is set when the menu loads rather than here, which attaches placePopup as
            // the custom placement callback.
            _menu.Loaded += new RoutedEventHandler(menu_Loaded);

            // A null node list leaves the menu empty, and BtnCaltaLiaRefer_Click then never opens
            // it.
            XmlNodeList nodes = CaltaLiaUtils.GetConnectionNodes();
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    MenuItem item = new MenuItem();
                    item.Click += new RoutedEventHandler(this.ContextMenuItem_Click);
                    item.Header = CaltaLiaUtils.GetXmlValueDef(node, "Name", "");
                    // Each item keeps its XmlNode in Tag so that the click handler can later read
                    // that node's Url and Password values.
                    item.Tag = node;
                    _menu.Items.Add(item);
                }
            }

            // With Params as DataContext, the two TextBox bindings are two-way by default, so
            // edits land in Params itself rather than in a copy.
            this.DataContext = AppInfoManager.Params;
            this.TxtUrl.SetBinding(TextBox.TextProperty, new Binding("CaltaLiaURL"));
            this.TxtPassword.SetBinding(TextBox.TextProperty, new Binding("CaltaLiaPassword"));
            // The radio pair mirrors GoogleAnalyticsApi.Enabled when the dialog opens; BtnOK_Click
            // compares the choice with the stored GAEnabled setting.
            this.RdoAnalyticsOn.IsChecked = GoogleAnalyticsApi.Enabled;
            this.RdoAnalyticsOff.IsChecked = !GoogleAnalyticsApi.Enabled;

            UpdatePasswordInfo();
        }

        /// <summary>
        /// メニューアイテムクリック（URL入力領域にセット）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the XmlNode set in the constructor, and its values are written to Params,
            // the source of the TxtUrl and TxtPassword bindings.
            XmlNode node = (sender as MenuItem).Tag as XmlNode;
            AppInfoManager.Params.CaltaLiaURL = CaltaLiaUtils.GetXmlValueDef(node, "Url", "");
            AppInfoManager.Params.CaltaLiaPassword = CaltaLiaUtils.GetXmlValueDef(node, "Password", "");
        }

        /// <summary>
        /// メニュー設定指定
        /// </summary>
        /// <param name="popupSize"></param>
        /// <param name="targetSize"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public System.Windows.Controls.Primitives.CustomPopupPlacement[] placePopup(
             Size popupSize, Size targetSize, Point offset)
        {
            // スクリーン座標を取得
            Point menuPos = BtnCaltaLiaRefer.PointToScreen(
                    new Point(0.0, BtnCaltaLiaRefer.ActualHeight));

            // カスタムポップアップ情報を作成
            System.Windows.Controls.Primitives.CustomPopupPlacement placement1 =
                new System.Windows.Controls.Primitives.CustomPopupPlacement(
                       menuPos, System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);

            // カスタムポップアップ情報を返す
            System.Windows.Controls.Primitives.CustomPopupPlacement[] ttplaces =
                   new System.Windows.Controls.Primitives.CustomPopupPlacement[] { placement1 };
            // Returns one placement at the screen position of BtnCaltaLiaRefer's bottom-left corner,
            // found by PointToScreen at (0, ActualHeight), with vertical as the primary axis.
            return ttplaces;
        }

        /// <summary>
        /// 日商171世代参照プルダウンのメニューを開いたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ContextMenu).Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            (sender as ContextMenu).CustomPopupPlacementCallback = new System.Windows.Controls.Primitives.CustomPopupPlacementCallback(placePopup);
        }

        /// <summary>
        /// ＯＫボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //　入力チェック
            try
            {
                // new Uri throws for text that is not an absolute URI, such as "abc" with no
                // scheme; the catch then switches to the first tab so the field is in view.
                Uri uri = new Uri(TxtUrl.Text);
            }
            catch
            {
                TabSetting.SelectedIndex = 0;
                MessageBox.Show(Properties.Resources.正しいURLを入力してください, Properties.Resources.接続先設定);
                return;
            }
            // The pattern needs one to ten characters and allows only ASCII letters or digits, so
            // an empty keyword, "ab-12" or an eleven-character one is rejected.
            if (!System.Text.RegularExpressions.Regex.IsMatch(TxtPassword.Text, @"^[a-zA-Z0-9]{1,10}$"))
            {
                TabSetting.SelectedIndex = 0;
                MessageBox.Show(Properties.Resources.合言葉は10桁以内の英数字で入力してください, Properties.Resources.接続先設定);
                return;
            }

            // Saving happens only after both checks pass; the analytics choice is stored
            // separately in Properties.Settings.
            AppInfoManager.Params.Save();

            // The tracking calls bracket the switch: the "しない" event is sent while GAEnabled is
            // still true, and the "する" event only after it has been set true and saved, so each
            // event goes out while the stored flag is on.
            if (Properties.Settings.Default.GAEnabled != this.RdoAnalyticsOn.IsChecked)
            {
                string pageTitle = JalsaLia.Common.GetLabelAttr(this);
                if (Properties.Settings.Default.GAEnabled)
                    GoogleAnalyticsApi.TrackEvent(pageTitle, "Google Analyticsへ送信", "しない", pageTitle);
                Properties.Settings.Default.GAEnabled = (this.RdoAnalyticsOn.IsChecked == true);
                Properties.Settings.Default.Save();
                GoogleAnalyticsApi.Enabled = Properties.Settings.Default.GAEnabled;
                if (Properties.Settings.Default.GAEnabled)
                    GoogleAnalyticsApi.TrackEvent(pageTitle, "Google Analyticsへ送信", "する", pageTitle);
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// 参照リンククリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI through the shell; marking the event handled ends its
            // routing here.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        /// <summary>
        /// 参照ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCaltaLiaRefer_Click(object sender, RoutedEventArgs e)
        {
            // An empty menu, for example when no connection nodes were found, is not opened.
            if (_menu.Items.Count > 0)
            {
                _menu.IsOpen = true;
            }
        }

        /// <summary>
        /// 「Evernote認証」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAuth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The labels are refreshed only when AuthToEvernote returns true, and an
                // EvernoteToken still empty after that is reported as refused access. Any
                // exception ends the handler without a message.
                if (OAuth.EvernoteAuth.AuthToEvernote(this))
                {
                    UpdateEvernoteAuthInfo();
                    if (string.IsNullOrEmpty(Properties.Settings.Default.EvernoteToken))
                    {
                        MessageBox.Show(this, "Evernoteへのアクセスが拒否されました", "エラー");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evernote認証情報の表示更新
        /// </summary>
        private void UpdateEvernoteAuthInfo()
        {
            bool authed = false;
            Evernote.EDAM.Type.User user = null;

            // The lambda fills the captured authed and user, which are read once Run returns;
            // authed is true only when the connection can use the API and returns a non-null user.
            DlgProgress.Run(this, (prog) =>
            {
                ENConnect con = OAuth.EvernoteAuth.StandardENConnect();
                if (con.CanUseAPI())
                {
                    user = con.GetUserInfo();
                    if (user != null)
                    {
                        authed = true;
                    }
                }
            }, true);

            if (authed)
            {
                LblUserIdEN.Content = user.Username;
                LblUserNameEN.Content = user.Name;
                BtnAuthEN.Content = "再認証...";
            }
            else
            {
                LblUserIdEN.Content = "認証されていません";
                LblUserNameEN.Content = "認証されていません";
                BtnAuthEN.Content = "認証...";
            }
        }

        /// <summary>
        /// 「Dropbox認証」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAuthDB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This follows the same flow as the Evernote handler: refresh after a true DoAuth,
                // then report refusal if DropboxToken is still empty.
                if (OAuth.DropboxAuth.DoAuth(this))
                {
                    UpdateDropboxAuthInfo();
                    if (string.IsNullOrEmpty(Properties.Settings.Default.DropboxToken))
                    {
                        MessageBox.Show(this, "Dropboxへのアクセスが拒否されました", "エラー");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dropbox認証情報の表示更新
        /// </summary>
        private void UpdateDropboxAuthInfo()
        {
            FullAccount account = null;

            // The async lambda ends the progress dialog itself by setting prog.DialogResult
            // through Dispatcher.Invoke, which runs that change on the window's UI thread: true on
            // success, false when the account call throws.
            DlgProgress.Run(this, async (prog) =>
            {
                DropboxClient dbx = OAuth.DropboxAuth.StandardConnect();
                try
                {
                    account = await dbx.Users.GetCurrentAccountAsync();
                    Dispatcher.Invoke(() => { prog.DialogResult = true; });
                }
                catch (Exception)
                {
                    Dispatcher.Invoke(() => { prog.DialogResult = false; });
                }
            }, false);

            // account stays null when the call throws, so any failure shows 認証されていません; otherwise
            // the e-mail address fills the user ID label and the display name fills the user name
            // label.
            if (account == null)
            {
                LblUserIdDB.Content = "認証されていません";
                LblUserNameDB.Content = "認証されていません";
                BtnAuthDB.Content = "認証...";
            }
            else
            {
                LblUserIdDB.Content = account.Email;
                LblUserNameDB.Content = account.Name.DisplayName;
                BtnAuthDB.Content = "再認証...";
            }
        }

        /// <summary>
        /// パスフレーズ情報の表示更新
        /// </summary>
        private void UpdatePasswordInfo()
        {
            // An empty string passing CheckPassword is read as no passphrase registered, the same
            // test DlgPasswordSetup uses to pick its mode.
            if (AppInfoManager.Params.CheckPassword(""))
            {
                LblPassword.Content = "未登録";
            }
            else
                LblPassword.Content = "登録済み";

            // An empty hint shows 未登録 rather than a blank label.
            if (AppInfoManager.Params.PasswordHint == "")
            {
                LblPasswordHint.Content = "未登録";
            }
            else
            {
                LblPasswordHint.Content = AppInfoManager.Params.PasswordHint;
            }
        }

        /// <summary>
        /// パスフレーズ再登録
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnResetPassword_Click(object sender, RoutedEventArgs e)
        {
            DlgPasswordSetup dlg = new DlgPasswordSetup();
            dlg.ShowDialog(this);

            // The labels are refreshed only when the setup dialog saved; cancelling leaves Params
            // and this tab as they were.
            if (dlg.DialogResult == true)
            {
                UpdatePasswordInfo();
            }
        }

        /// <summary>
        /// タブ切り替え
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The indexes follow the XAML tab order, with 1 for Dropbox and 2 for Evernote. Each
            // selection of those tabs queries the account again, and the other tabs need no
            // refresh.
            switch ((sender as TabControl).SelectedIndex)
            {
                case 1:
                    UpdateDropboxAuthInfo();
                    break;
                case 2:
                    UpdateEvernoteAuthInfo();
                    break;
            }
        }

        /// <summary>
        /// ダイアログクローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            // Closed fires for OK and cancel alike, so Refresh runs after every close, including
            // when the bound text boxes have written edits into Params that were never saved.
            AppInfoManager.Refresh();
        }
    }
}
