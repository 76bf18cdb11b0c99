/*
 * Lets the user edit the target URL and password stored in AppInfoManager.Params, and offers a
 * drop-down of saved connections read from an XML file in the local application data folder. The
 * constructor builds that menu once, tagging each item with its XML node, and binds the two text
 * boxes to Params. Choosing a menu item copies that node's Url and Password into Params. OK
 * validates the text boxes, saves Params, then copies the values into ConnectionManager's current
 * connection before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using FennoTo.Classes;
using System.IO;

namespace FennoTo
{
    /// <summary>
    /// DlgSettings.xaml の相互作用ロジック
    /// </summary>
    /// 
    public partial class DlgSettings : Window
    {
        /// <summary>
        /// Built once in the constructor and never rebuilt, so the list reflects the file as it was
        /// when the dialog opened.
        /// </summary>
        private ContextMenu _menu;

        /// <summary>
        /// 接続先設定画面。
        /// </summary>
        /// 
        public DlgSettings()
        {
            InitializeComponent();

            //（ボタンのことではなく）ボタンが参照する、コンテキストメニューの作成
            _menu = new ContextMenu();
            _menu.DisplayMemberPath = "Name";
            _menu.Loaded += new System.Windows.RoutedEventHandler(this.menu_Loaded);

            //メニューアイテムに登録
            XmlNodeList nodes = DlgSettings.GetConnectionNodes();
            // Null means the connection file does not exist; the menu then stays empty and the
            // menu button does nothing.
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    MenuItem item = new MenuItem();
                    item.Click += new System.Windows.RoutedEventHandler(this.ContextMenuItem_Click);
                    item.Header = DlgSettings.GetXmlValueDef(node, "Name", "");
                    // Keeping the whole node lets the click handler read Url and Password later
                    // without reloading the file.
                    item.Tag = node;
                    _menu.Items.Add(item);
                }
            }

            //入力項目の設定内容を表示
            DataContext = AppInfoManager.Params;
            // Both bindings resolve against Params through DataContext, so the boxes read and
            // write its CaltaLiaURL and CaltaLiaPassword properties.
            TxtUrl.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("CaltaLiaURL"));
            TxtPassword.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("CaltaLiaPassword"));
        }

        /// <summary>
        /// コンテキストメニューから選んだ時の処理。
        /// </summary>
        private void ContextMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            XmlNode node = (sender as MenuItem).Tag as XmlNode;

            // A node lacking a Url or Password element clears that setting to an empty string
            // rather than leaving the old value.
            AppInfoManager.Params.CaltaLiaURL = GetXmlValueDef(node, "Url", "");
            AppInfoManager.Params.CaltaLiaPassword = GetXmlValueDef(node, "Password", "");
        }

        /// <summary>
        /// 「メニュー」ボタンのクリック処理。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCaltaLiaRefer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty menu is never opened.
            if (_menu.Items.Count > 0)
            {
                _menu.IsOpen = true;
            }
        }

        /// <summary>
        /// Placement is assigned when the menu loads, so placePopup decides its position.
        /// </summary>
        private void menu_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (sender as ContextMenu).Placement = PlacementMode.Custom;
            (sender as ContextMenu).CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopup);
        }

        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            // The popup's top-left goes to the button's bottom-left corner in screen coordinates;
            // for a button 24 high, (0, 24) relative to the button. The popup size and offset
            // arguments are ignored.
            Point point = BtnCaltaLiaRefer.PointToScreen(new Point(0, BtnCaltaLiaRefer.ActualHeight));
            CustomPopupPlacement placement = new CustomPopupPlacement(point, PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement };
        }

        /// <summary>
        /// OKボタンのクリック処理。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // URLのチェック
            try
            {
                // The Uri constructor throws for a relative or malformed address, which the catch
                // turns into a message.
                new Uri(TxtUrl.Text);
            }
            catch
            {
                MessageBox.Show(Properties.Resources.正しいURLを入力してください, Properties.Resources.接続先設定);
                return;
            }

            // 合言葉のチェック
            if (!System.Text.RegularExpressions.Regex.IsMatch(TxtPassword.Text, "^[a-zA-Z0-9]+$"))
            {
                // The pattern needs at least one ASCII letter or digit and nothing else, so an
                // empty password is rejected.
                MessageBox.Show(Properties.Resources.合言葉は10桁以内の英数字で入力してください, Properties.Resources.接続先設定);
                return;
            }

            // 設定を保存する。
            AppInfoManager.Params.Save();

            // URLを反映する。
            ConnectionManager.Connection.CurrentConnection.Name = AppInfoManager.Params.CaltaLiaURL;
            // Name is also given the URL; the current connection takes the Params values after
            // saving, not the raw text box contents.
            ConnectionManager.Connection.CurrentConnection.Url = AppInfoManager.Params.CaltaLiaURL;
            ConnectionManager.Connection.CurrentConnection.Password = AppInfoManager.Params.CaltaLiaPassword;

            // Reached only after both checks pass, so a rejected input is neither saved nor
            // applied.
            DialogResult = true;
        }

        /// <summary>
        /// 「CaltaLiaTransferForPC」で設定されたリンク（接続情報）の取得。
        /// </summary>
        /// <returns>見つからない場合はnull。</returns>
        public static XmlNodeList GetConnectionNodes()
        {
            // 参照設定ファイルの取得。
            String fpath = GetConnectionSettingFile();

            // 参照設定ファイルが存在しなければ何もしない。
            if (!File.Exists(fpath))
            {
                // Callers get null, not an empty list, and must check for it.
                return null;
            }

            // 参照設定ファイルの読込。
            XmlDocument doc = new XmlDocument();
            // A malformed file makes Load throw, and the exception is not caught here.
            doc.Load(fpath);

            // 既存リンクの取得。
            XmlNodeList nodes = doc.SelectNodes("//Connections/Connection[ConnectionKind/text()=\"exist\"]");

            // Only Connection elements under a Connections element whose ConnectionKind text is
            // exactly "exist" are returned.
            return nodes;
        }

        /// <summary>
        /// 自動接続情報ファイルパス取得。
        /// </summary>
        /// <returns></returns>
        private static String GetConnectionSettingFile()
        {
            string fpath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "MelvoFen\\CaltaLiaTransferForPC\\connection.xml");
            return fpath;
        }

        /// <summary>
        /// 指定されたノードの下のノード名の値を取得する。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns>見つからない場合はdefValue。</returns>
        public static string GetXmlValueDef(XmlNode node, string name, string defValue)
        {
            string value = defValue;
            // The name is a relative XPath, so the first matching child of the node supplies the
            // value.
            XmlNode valuenode = node.SelectSingleNode(name);
            if (valuenode != null)
            {
                value = valuenode.InnerText;
            }
            return value;
        }

        /// <summary>
        /// ハイパーリンクのクリック時にブラウザを開く。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Handled stops WPF from also navigating inside the window.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

    }

}
