/*
 * WndMain is the application's main window: it declares the routed commands, binds them to
 * handlers, and has those handlers act on the shared ContentsManager.Contents object (items,
 * selection, categories, groups, tag/place/kind filters). After changing that object, most
 * handlers call BoxCategory.Refresh so the thumbnail box shows the new state. Images come in from
 * files, a folder, an external CaltaLia transfer program, a cloud dialog or a WIA scanner, and go
 * out to a folder, a PDF file or the cloud; operations on protected items are gated by
 * Utils.DoAfterCheckPassword. A left-hand accordion of tag, place, kind and keyword lists filters
 * the thumbnails and accepts drag-drops that assign those values to the selected items. On first
 * render the license state is checked. On closing, items marked deleted and temporary files are
 * purged, the tag/place/kind lists are rebuilt and everything is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace FennoTo
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    [JalsaLia.Label("メイン画面")]
    public partial class WndMain : BaseWindow
    {

        #region instance variables
        /// <summary>
        /// Single keyframe animation reused for every accordion open. OpenAccordionItem rewrites
        /// its KeyTime and Value on each call through KeyFrames[0], so the constructor must add
        /// that keyframe before the first call.
        /// </summary>
        private DoubleAnimationUsingKeyFrames OpenAnimation = new DoubleAnimationUsingKeyFrames();
        /// <summary>
        /// Shared by every list being collapsed; its one keyframe keeps the value 0, so each list
        /// it is applied to shrinks to Height 0, which the accordion buttons later read as
        /// "closed".
        /// </summary>
        private DoubleAnimationUsingKeyFrames CloseAnimation = new DoubleAnimationUsingKeyFrames();
        #endregion

        #region RoutedCommands
        /// <summary>
        /// 読み込み種類選択画面を表示
        /// </summary>
        public static RoutedCommand CmdShowImportSelector = new RoutedCommand("CmdShowImportSelector", typeof(WndMain));

        /// <summary>
        /// ファイルから読み込む
        /// </summary>
        public static RoutedCommand CmdImportFiles = new RoutedCommand("CmdImportFiles", typeof(WndMain));

        /// <summary>
        /// フォルダから読み込む
        /// </summary>
        public static RoutedCommand CmdImportFolder = new RoutedCommand("CmdImportFolder", typeof(WndMain));

        /// <summary>
        /// CaltaLia Wi-Fi連携から読み込む
        /// </summary>
        public static RoutedCommand CmdImportCaltaLia = new RoutedCommand("CmdImportCaltaLia", typeof(WndMain));

        /// <summary>
        /// クラウドから読み込む
        /// </summary>
        public static RoutedCommand CmdImportCloud = new RoutedCommand("CmdImportCloud", typeof(WndMain));

        /// <summary>
        /// スキャナから読み込む
        /// </summary>
        public static RoutedCommand CmdImportTWAIN = new RoutedCommand("CmdImportTWAIN", typeof(WndMain));

        /// <summary>
        /// 書き出し
        /// </summary>
        public static RoutedCommand CmdExport = new RoutedCommand("CmdExport", typeof(WndMain));

        /// <summary>
        /// 書き出し種類選択画面
        /// </summary>
        public static RoutedCommand CmdShowExportSelector = new RoutedCommand("CmdShowExportSelector", typeof(WndMain));

        /// <summary>
        /// フォルダへ書き出す
        /// </summary>
        public static RoutedCommand CmdExportFolder = new RoutedCommand("CmdExportFolder", typeof(WndMain));

        /// <summary>
        /// クラウドへ書き出す
        /// </summary>
        public static RoutedCommand CmdExportCloud = new RoutedCommand("CmdExportCloud", typeof(WndMain));

        /// <summary>
        /// 移動先選択画面を表示
        /// </summary>
        public static RoutedCommand CmdShowBoxSelector = new RoutedCommand("CmdShowBoxSelector", typeof(WndMain));

        /// <summary>
        /// 移動
        /// </summary>
        public static RoutedCommand CmdMoveBox = new RoutedCommand("CmdMoveBox", typeof(WndMain));

        /// <summary>
        /// スキャン前編集画面を起動
        /// </summary>
        public static RoutedCommand CmdShowImageEditerForScan = new RoutedCommand("CmdShowImageEditerForScan", typeof(WndMain));

        /// <summary>
        /// 選択画像補正前編集画面を起動
        /// </summary>
        public static RoutedCommand CmdShowImageEditer = new RoutedCommand("CmdShowImageEditer", typeof(WndMain));

        /// <summary>
        /// ひとまとめ
        /// </summary>
        public static RoutedCommand CmdGrouping = new RoutedCommand("CmdGrouping", typeof(WndMain));

        /// <summary>
        /// 保護する／しない
        /// </summary>
        public static RoutedCommand CmdProtected = new RoutedCommand("CmdProtected", typeof(WndMain));

        /// <summary>
        /// 削除
        /// </summary>
        public static RoutedCommand CmdDelete = new RoutedCommand("CmdDelete", typeof(WndMain));

        /// <summary>
        /// すべて選択
        /// </summary>
        public static RoutedCommand CmdSelectAll = new RoutedCommand("CmdSelectAll", typeof(WndMain));

        /// <summary>
        /// 見開き表示
        /// </summary>
        public static RoutedCommand CmdPreview = new RoutedCommand("CmdPreview", typeof(WndMain));

        /// <summary>
        /// 設定
        /// </summary>
        public static RoutedCommand CmdSettings = new RoutedCommand("CmdSettings", typeof(WndMain));

        /// <summary>
        /// 終了
        /// </summary>
        public static RoutedCommand CmdExit = new RoutedCommand("CmdExit", typeof(WndMain));

        /// <summary>
        /// 選択しているBoxを変更する
        /// </summary>
        public static RoutedCommand CmdSelectBox = new RoutedCommand("CmdSelectBox", typeof(WndMain));

        /// <summary>
        /// 画像の回転をする
        /// </summary>
        public static RoutedCommand CmdRotateImage = new RoutedCommand("CmdRotateImage", typeof(WndMain));

        /// <summary>
        /// ヘルプ表示
        /// </summary>
        public static RoutedCommand CmdShowHelp = new RoutedCommand("CmdShowHelp", typeof(WndMain));

        /// <summary>
        /// スマホアプリページを表示
        /// </summary>
        public static RoutedCommand CmdShowSmartphoneHP = new RoutedCommand("CmdShowSmartphoneHP", typeof(WndMain));

        /// <summary>
        /// メーカーページを表示
        /// </summary>
        public static RoutedCommand CmdShowMelvoFenHP = new RoutedCommand("CmdShowMelvoFenHP", typeof(WndMain));

        /// <summary>
        /// ユーザ登録ページを表示
        /// </summary>
        public static RoutedCommand CmdShowUserRegHP = new RoutedCommand("CmdShowUserRegHP", typeof(WndMain));

        /// <summary>
        /// サポート情報ページを表示
        /// </summary>
        public static RoutedCommand CmdShowSupportHP = new RoutedCommand("CmdShowSupportHP", typeof(WndMain));

        /// <summary>
        /// 購入ページを表示
        /// </summary>
        public static RoutedCommand CmdShowBuyHP = new RoutedCommand("CmdShowBuyHP", typeof(WndMain));

        /// <summary>
        /// ライセンス情報を表示
        /// </summary>
        public static RoutedCommand CmdShowLicense = new RoutedCommand("CmdShowLicense", typeof(WndMain));

        /// <summary>
        /// バージョン情報を表示
        /// </summary>
        public static RoutedCommand CmdShowVersion = new RoutedCommand("CmdShowVersion", typeof(WndMain));

        #endregion

        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WndMain()
        {
            // Must run first, because every following line reaches controls created from XAML
            // (ChkGrouping, LstAcc*, BoxCategory).
            InitializeComponent();

            // Registering the bindings on the window means commands raised anywhere in its element
            // tree, including the CmdX.Execute(null, this) calls made by other handlers, reach the
            // handlers in this class.
            InitCommandBindings();

            // The bindings below have no Source, so they resolve against this DataContext, which
            // is the same Contents object the command handlers change.
            this.DataContext = ContentsManager.Contents;
            // ChkGrouping mirrors IsGroup. CmdGrouping_Executed reads this checkbox to choose
            // between making a group and releasing one, and CmdGrouping_CanExecute reads it to
            // enable one of those two actions.
            ChkGrouping.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsGroup"));
            // The three accordion lists display TagList, PlaceList and KindList from Contents;
            // ClearCacheFiles replaces these lists with freshly built ones when the window closes.
            LstAccTag.SetBinding(ListBox.ItemsSourceProperty, "TagList");
            LstAccPlace.SetBinding(ListBox.ItemsSourceProperty, "PlaceList");
            LstAccKind.SetBinding(ListBox.ItemsSourceProperty, "KindList");

            // The initial thumbnail load shows Category.Non, the same category each import handler
            // refreshes to after loading new files.
            BoxCategory.LstThumbnail.LoadThumbnail(Category.Non, false, false, false, false);

            // Both keyframes start at value 0 and 150 ms only so that index 0 exists;
            // OpenAccordionItem overwrites the KeyTime of both and the Value of the open animation
            // before every use.
            OpenAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(150))));
            CloseAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(150))));

            // Called without the animation flag, so the key times are set to 0 ms and the tag list
            // opens instantly as the window starts.
            OpenAccordionItem(LstAccTag);

            // Each selection change in Contents makes the item information panel rebind through
            // Contents_SelecteChanged.
            ContentsManager.Contents.SelecteChanged += new EventHandler(Contents_SelecteChanged);
            // The label passed here comes from GetLabelAttr(this), the same call the CaltaLia
            // import uses when it tracks an event.
            JalsaLia.Common.GAAppStart(JalsaLia.Common.GetLabelAttr(this));
        }

        #endregion

        #region Command Regions
        #region ContentsManager利用
        /// <summary>
        /// CommandBindingからCommandsを取得する処理を書いています
        /// </summary>
        private void InitCommandBindings()
        {
            // Each binding pairs a command with its Executed and CanExecute handlers; WPF
            // re-queries CanExecute and disables the buttons and menu items bound to a command
            // while it returns false.
            this.CommandBindings.Add(new CommandBinding(CmdShowImportSelector, CmdShowImportSelector_Executed, CmdShowImportSelector_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdImportFiles, CmdImportFiles_Executed, CmdImportFiles_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdImportFolder, CmdImportFolder_Executed, CmdImportFolder_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdImportCaltaLia, CmdImportCaltaLia_Executed, CmdImportCaltaLia_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdImportCloud, CmdImportCloud_Executed, CmdImportCloud_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdImportTWAIN, CmdImportTWAIN_Executed, CmdImportTWAIN_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdExport, CmdExport_Executed, CmdExport_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdShowExportSelector, CmdShowExportSelector_Executed, CmdShowExportSelector_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdExportFolder, CmdExportFolder_Executed, CmdExportFolder_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdExportCloud, CmdExportCloud_Executed, CmdExportCloud_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdShowBoxSelector, CmdShowBoxSelector_Executed, CmdShowBoxSelector_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdMoveBox, CmdMoveBox_Executed, CmdMoveBox_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdShowImageEditerForScan, CmdShowImageEditerForScan_Executed, CmdShowImageEditerForScan_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdShowImageEditer, CmdShowImageEditer_Executed, CmdShowImageEditer_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdGrouping, CmdGrouping_Executed, CmdGrouping_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdProtected, CmdProtected_Executed, CmdProtected_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdDelete, CmdDelete_Executed, CmdDelete_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdSelectAll, CmdSelectAll_Executed, CmdSelectAll_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdPreview, CmdPreview_Executed, CmdPreview_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdSettings, CmdSettings_Executed, CmdSettings_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdExit, CmdExit_Executed, CmdExit_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdSelectBox, CmdSelectBox_Executed, CmdSelectBox_CanExecute));
            this.CommandBindings.Add(new CommandBinding(CmdRotateImage, CmdRotateImage_Executed, CmdRotateImage_CanExecute));
            // The help, web page, license and version commands have no CanExecute handler; WPF
            // treats a binding that has an Executed handler but no CanExecute handler as always
            // executable.
            this.CommandBindings.Add(new CommandBinding(CmdShowHelp, CmdShowHelp_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowSmartphoneHP, CmdShowSmartphoneHP_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowMelvoFenHP, CmdShowMelvoFenHP_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowUserRegHP, CmdShowUserRegHP_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowSupportHP, CmdShowSupportHP_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowBuyHP, CmdShowBuyHP_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowLicense, CmdShowLicense_Executed));
            this.CommandBindings.Add(new CommandBinding(CmdShowVersion, CmdShowVersion_Executed));
        }
        #region 読込系
        /// <summary>
        /// Shows the import source picker, then runs the matching import command on this window so
        /// that each import path keeps its code in one handler.
        /// </summary>
        private void CmdShowImportSelector_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            DlgSelectSource dlg = new DlgSelectSource();
            // ShowDialog returns bool?, so comparing with true treats both false and null (cancel
            // or close) as "do nothing".
            if (true == dlg.ShowDialog(this))
            {
                // The picker leaves its choice in Tag as an ImportFrom value; a value matching no
                // case imports nothing.
                switch ((ImportFrom)dlg.Tag)
                {
                    case ImportFrom.Files:
                        CmdImportFiles.Execute(null, this);
                        break;
                    case ImportFrom.Folder:
                        CmdImportFolder.Execute(null, this);
                        break;
                    case ImportFrom.CaltaLia:
                        CmdImportCaltaLia.Execute(null, this);
                        break;
                    case ImportFrom.Cloud:
                        CmdImportCloud.Execute(null, this);
                        break;
                    case ImportFrom.Twain:
                        CmdImportTWAIN.Execute(null, this);
                        break;
                }
            }
        }
        private void CmdShowImportSelector_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Imports one or more image files picked in a WinForms open dialog, starting in the folder
        /// remembered from the last import.
        /// </summary>
        private void CmdImportFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog())
            {
                // 最後に読み込みを行ったパスを復元
                f.InitialDirectory = Properties.Settings.Default.LastImportFolderPath;

                //ファイルの種類を設定
                f.Filter = "画像ファイル(*.jpg;*.jpeg;*png)|*.jpg;*.jpeg;*.png|すべてのファイル(*.*)|*.*";

                //複数選択を可能に
                f.Multiselect = true;

                //ダイアログを表示
                if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    // On cancel nothing changes: the remembered folder is not updated and no items
                    // are loaded.
                    return;
                }

                // FileNames holds full paths and has at least one entry once the dialog returned
                // OK.
                var data = f.FileNames;

                // Remembers the folder of the first selected file; for example D:\scan\a.jpg
                // stores D:\scan, which the file and folder import dialogs both start from next
                // time.
                Properties.Settings.Default.LastImportFolderPath = System.IO.Path.GetDirectoryName(data[0]);
                Properties.Settings.Default.Save();       // ここで設定保存しないとアプリ終了時にサムネイルキャッシュが削除され復元できない

                // Loads the picked paths into Contents, then refreshes the thumbnail box showing
                // Category.Non.
                ContentsManager.Contents.LoadContetnsData(data);
                BoxCategory.Refresh(Category.Non, false);
            }
        }
        private void CmdImportFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Imports every image found under a folder chosen in a WinForms folder dialog, starting
        /// from the last import folder.
        /// </summary>
        private void CmdImportFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog())
            {
                // 最後に読み込みを行ったパスを復元
                f.SelectedPath = Properties.Settings.Default.LastImportFolderPath;

                //ダイアログの説明を設定する
                f.Description = "読み込み先のフォルダを選択してください";

                //ダイアログを表示する
                if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                string path = f.SelectedPath;

                Properties.Settings.Default.LastImportFolderPath = path;
                Properties.Settings.Default.Save();       // ここで設定保存しないとアプリ終了時にサムネイルキャッシュが削除され復元できない

                // File listing and loading both run inside the DlgProgress.Run lambda; the refresh
                // below runs only after Run returns.
                DlgProgress.Run(this, prog =>
                {
                    // The pattern string lists several masks separated by spaces; this folder
                    // import also accepts .bmp, which the file import dialog's image filter does
                    // not list.
                    var data= Utils.GetFiles(path, "*.jpeg *.jpg *.png *.bmp");
                    ContentsManager.Contents.LoadContetnsData(data);
                });

                BoxCategory.Refresh(Category.Non, false);
            }
        }
        private void CmdImportFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Imports images through the external CaltaLia transfer program, which needs the
        /// CaltaLiaURL account setting first.
        /// </summary>
        private void CmdImportCaltaLia_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //まだ、RENMENOComのアカウントが登録されていない
            if (AppInfoManager.Params.CaltaLiaURL == "")
            {
                //設定画面を表示して、アカウント設定を行うのを促す
                var dlg = new DlgSettings();
                // The settings dialog's result is ignored; only whether CaltaLiaURL holds a value
                // after it closes decides whether the import continues.
                dlg.ShowDialog(this);

                //キャンセルが押された
                if (AppInfoManager.Params.CaltaLiaURL == "")
                {
                    // Still no account after the settings dialog, so no helper program is started.
                    return;
                }
            }

            // The helper executable is expected in the application's own executable folder.
            var path = System.IO.Path.Combine(App.ExecutableFolderPath, "CaltaLiaTransferForScan.exe");

            // Passes the cooperative folder as /P:"folder"; the quotes keep a path with spaces as
            // one argument, e.g. C:\Data\coop becomes /P:"C:\Data\coop".
            var args = string.Format("/P:\"{0}\"", ContentsManager.GetCooperativeFolderPath());

            // Any exception from starting or waiting for the helper, loading files, or deleting
            // the folder lands in the catch below and shows the same "cannot start" message, even
            // when the failure happens after the helper ran.
            try
            {
                using (var prc = System.Diagnostics.Process.Start(path, args))
                {
                    //コントロールが生成されるまで待つ
                    while (prc.MainWindowHandle == IntPtr.Zero)
                    {
                        // If the helper quits before creating a window, the loop ends instead of
                        // polling forever.
                        if (prc.HasExited)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1);
                        // Process caches MainWindowHandle; Refresh discards the cached value so
                        // the next loop check sees a newly created window.
                        prc.Refresh();
                    }

                    // WaitForExit blocks this handler, and with it the UI thread, until the helper
                    // program closes.
                    prc.WaitForExit();
                }

                //最新アカウント情報で上書きしなおす
                AppInfoManager.Refresh();

                // Collects whatever image files the helper left in the cooperative folder; an
                // empty array loads nothing but still refreshes the view.
                var data = Utils.GetFiles(ContentsManager.GetCooperativeFolderPath(), "*.jpeg *.jpg *.png *.bmp");

                ContentsManager.Contents.LoadContetnsData(data);
                BoxCategory.Refresh(Category.Non, false);

                //ひとつでも転送された
                if (data.Length > 0)
                {
                    //GA Tracking
                    var attr = JalsaLia.Common.GetLabelAttr(this);
                    // The event is tracked only when at least one file was transferred.
                    GoogleAnalyticsApi.TrackEvent(attr, "スマホから取得", "CaltaLia Wi-Fi写真転送", attr);
                }

                // The cooperative folder is deleted recursively after loading, so the next
                // transfer does not load these files again.
                Directory.Delete(ContentsManager.GetCooperativeFolderPath(), true);
            }
            catch
            {
                MessageBox.Show("連携アプリが起動できません。", "読み込み", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        private void CmdImportCaltaLia_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The cloud dialog does its own loading; the box is refreshed to Category.Non afterwards
        /// however the dialog was closed.
        /// </summary>
        private void CmdImportCloud_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new DlgImportFromCloud();
            dlg.ShowDialog(this);

            // Refreshes even after a cancel, which simply redraws the unchanged items.
            BoxCategory.Refresh(Category.Non, false);
        }
        private void CmdImportCloud_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Scans one image through the WIA common dialog, saves it into the temporary folder and
        /// loads it as an item.
        /// </summary>
        private void CmdImportTWAIN_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WIA.CommonDialog dlg = new WIA.CommonDialog();
                // Unspecified device type lets the user choose the device; color intent with
                // maximum quality. The final false means a cancelled dialog returns null instead
                // of throwing, which the null check below handles.
                var item = dlg.ShowAcquireImage(WIA.WiaDeviceType.UnspecifiedDeviceType, WIA.WiaImageIntent.ColorIntent, WIA.WiaImageBias.MaximizeQuality, "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}", true, true, false);
                //画像を取得できなかった
                if (item == null)
                {
                    // No image: either the user cancelled or the device returned nothing.
                    return;
                }

                //画像の種類によって保存ファイルの拡張子を変更
                var ext = item.FileExtension.ToStrDef("bmp");

                // The scan is saved as TWAIN_<ticks>.<ext> in the temporary folder; files in that
                // folder are deleted by ClearCacheFiles when the window closes.
                var path = Common.ValidFilePath(System.IO.Path.Combine(ContentsManager.GetTemporaryFolderPath(), "TWAIN_" + System.DateTime.Now.Ticks + "." + ext));
                item.SaveFile(path);

                // Loads just the saved scan, wrapped in a one-element array because
                // LoadContetnsData takes a path array.
                ContentsManager.Contents.LoadContetnsData(new[] { path });
                BoxCategory.Refresh(Category.Non, false);

                MessageBox.Show(this, "スキャナからの読み込みが完了しました。", "スキャナからの読み込み");
            }
            catch (Exception ex)
            {
                // The {0} placeholder later receives the HResult in hexadecimal; the replacement
                // text below has no placeholder, so string.Format leaves it unchanged.
                var mes = "スキャナからの読み込みに失敗しました。({0})";

                // HResult is a signed int, so it is cast to uint before comparing with the hex
                // literal; 0x80210015 arrives as the int -2145320939.
                switch ((uint)ex.HResult)
                {
                    case 0x80210015:
                        mes = "TWAIN対応のデバイスが接続されていません。\r\nデバイスが正常に接続されていることをご確認ください。";
                        break;
                    default:

                        break;
                }

                // Convert.ToString(int, 16) prints a negative int in two's complement, so an
                // HResult of -2147467259 is shown as 80004005.
                MessageBox.Show(this, string.Format(mes, System.Convert.ToString(ex.HResult, 16)), "スキャナからの読み込み");
            }
        }
        private void CmdImportTWAIN_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region 書き出し
        /// <summary>
        /// Opens the source Button's context menu as a drop-down; the placement callback puts the
        /// menu's top-left corner at (0, BtnExport.ActualHeight), i.e. directly below the button's
        /// left edge.
        /// </summary>
        private void CmdExport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (e.Source as Button).ContextMenu.IsEnabled = true;
            (e.Source as Button).ContextMenu.PlacementTarget = (e.Source as Button);
            (e.Source as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            (e.Source as Button).ContextMenu.CustomPopupPlacementCallback = new System.Windows.Controls.Primitives.CustomPopupPlacementCallback((popupSize, targetSize, offset) =>
            {
                // With a vertical primary axis, WPF may flip the menu above the button when there
                // is no room below.
                var point1 = new Point(0, BtnExport.ActualHeight);
                var placement = new System.Windows.Controls.Primitives.CustomPopupPlacement(point1, System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);
                return new[] { placement };
            });
            (e.Source as Button).ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// All export commands are enabled only while Contents has selected items.
        /// </summary>
        private void CmdExport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.HasSelectedItems;
        }
        /// <summary>
        /// The ExportFormat in the command parameter goes to the export dialog and is forwarded
        /// unchanged to the folder or cloud command, so the chosen format reaches the final export.
        /// </summary>
        private void CmdShowExportSelector_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DlgExport dlg = new DlgExport((ExportFormat)e.Parameter);
            if (true == dlg.ShowDialog(this))
            {
                switch ((ExportTo)dlg.Tag)
                {
                    case ExportTo.Folder:
                        // The original sender is passed as the target, so the command is routed
                        // from the element that started this export.
                        CmdExportFolder.Execute(e.Parameter, sender as IInputElement);

                        break;
                    case ExportTo.Cloud:
                        CmdExportCloud.Execute(e.Parameter, sender as IInputElement);

                        break;
                }
            }
        }
        private void CmdShowExportSelector_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.HasSelectedItems;
        }
        /// <summary>
        /// Exports the selection as image files into a folder or as a single PDF file, asking for
        /// the password first when any selected item is protected.
        /// </summary>
        private void CmdExportFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            bool exportAbled = false;
            // Protected items require a password check; exportAbled becomes true only if
            // DoAfterCheckPassword invokes the callback.
            if (ContentsManager.Contents.SelectedItemsHasProtected)
            {
                // The flag is read right after this call, so the export can proceed only when the
                // callback runs before DoAfterCheckPassword returns.
                Utils.DoAfterCheckPassword(true, () =>
                {
                    exportAbled = true;
                });

            }
            else
            {
                exportAbled = true;
            }

            // A failed or cancelled password check leaves the flag false and the method ends
            // without showing any dialog.
            if (exportAbled)
            {
                // ExportFormat.Image picks a folder to write files into; any other format goes
                // through the PDF save dialog in the else branch.
                if ((ExportFormat)e.Parameter == ExportFormat.Image)
                {
                    using (System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        // 最後に書き出しを行ったパスを復元
                        f.SelectedPath = Properties.Settings.Default.LastExportFolderPath;

                        //ダイアログの説明を設定する
                        f.Description = "書き出し先のフォルダを選択してください";

                        //ダイアログを表示する
                        if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }

                        string path = f.SelectedPath;

                        // Remembers the chosen folder for the next folder or PDF export.
                        Properties.Settings.Default.LastExportFolderPath = path;
                        Properties.Settings.Default.Save();

                        // The export runs inside DlgProgress.Run; progress bar changes go through
                        // Dispatcher.Invoke because the window's controls are touched from the
                        // lambda.
                        DlgProgress.Run(this, prog =>
                        {
                            Dispatcher.Invoke(new Action(() =>
                             {
                                 // Switches the bar from the marquee style to a real value range
                                 // before the first progress report.
                                 prog.PrgProgressBar.IsIndeterminate = false;
                             }));

                            // Each callback reports (total, currentNo); for example total 12 and
                            // currentNo 5 sets Maximum 12 and Value 5, so the bar is about 42%
                            // full.
                            ContentsManager.Contents.ExportToFolderSelectedItems(path, (ExportFormat)e.Parameter,
                            (total, currentNo) =>
                            {
                                Dispatcher.Invoke(new Action(() =>
                                 {
                                     prog.PrgProgressBar.Maximum = total;
                                     prog.PrgProgressBar.Value = currentNo;
                                 }));
                            });
                        });

                        // Shown only after Run returns, i.e. after the export call has finished.
                        MessageBox.Show("ファイルの書き出しが完了しました。", "書き出し");
                    }
                }
                else
                {
                    using (System.Windows.Forms.SaveFileDialog f = new System.Windows.Forms.SaveFileDialog())
                    {
                        // 最後に書き出しを行ったパスを復元
                        f.InitialDirectory = Properties.Settings.Default.LastExportFolderPath;

                        //ダイアログのタイトルを設定する
                        f.Title = "名前を付けて保存";

                        //ファイルの種類を設定
                        f.Filter = "PDF形式(*.pdf)|*.pdf";

                        //デフォルトの拡張子
                        f.DefaultExt = "pdf";

                        //存在しないファイル名を指定したときに警告するかどうか
                        f.CheckFileExists = false;

                        //ダイアログを表示する
                        if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }

                        // The full PDF file name is passed as the path to the same
                        // ExportToFolderSelectedItems call used for folder export; the format
                        // parameter tells the two cases apart.
                        string path = f.FileName;
                        // Remembers the PDF's directory, so the next export of either kind starts
                        // there.
                        Properties.Settings.Default.LastExportFolderPath = System.IO.Path.GetDirectoryName(path);
                        Properties.Settings.Default.Save();

                        DlgProgress.Run(this, prog =>
                        {
                            Dispatcher.Invoke(new Action(() =>
                             {
                                 prog.PrgProgressBar.IsIndeterminate = false;
                             }));

                            // Same progress handling as the image branch: the bar's Maximum and
                            // Value follow each (total, currentNo) report.
                            ContentsManager.Contents.ExportToFolderSelectedItems(path, (ExportFormat)e.Parameter,
                             (total, currentNo) =>
                             {
                                 Dispatcher.Invoke(new Action(() =>
                                  {
                                      prog.PrgProgressBar.Maximum = total;
                                      prog.PrgProgressBar.Value = currentNo;
                                  }));
                             });
                        });

                        MessageBox.Show("ファイルの書き出しが完了しました。", "書き出し");
                    }
                }
            }
        }
        private void CmdExportFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.HasSelectedItems;
        }
        /// <summary>
        /// Cloud export asks for the password only when the selection contains a protected item;
        /// otherwise DoAfterCheckPassword is given false.
        /// </summary>
        private void CmdExportCloud_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The cloud dialog receives the format and performs the upload itself.
            Utils.DoAfterCheckPassword(ContentsManager.Contents.SelectedItemsHasProtected, () =>
            {
                var dlg = new DlgExportToCloud((ExportFormat)e.Parameter);
                dlg.ShowDialog(this);
            });
        }
        private void CmdExportCloud_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.HasSelectedItems;
        }
        #endregion
        /// <summary>
        /// Moves the selection to a category chosen in a dialog; the selection is checked again
        /// here, not only in CanExecute.
        /// </summary>
        private void CmdShowBoxSelector_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ContentsManager.Contents.HasSelectedItems)
            {
                DlgSelectBox dlg = new DlgSelectBox();
                if (true == dlg.ShowDialog(this))
                {
                    // The dialog returns its chosen Category in Tag.
                    ContentsManager.Contents.MoveSelectedItem((Category)dlg.Tag);
                    BoxCategory.Refresh(false);
                }
            }
        }
        private void CmdShowBoxSelector_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.HasSelectedItems;
        }
        /// <summary>
        /// Moves the selection straight to the Category given as the command parameter.
        /// </summary>
        private void CmdMoveBox_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ContentsManager.Contents.MoveSelectedItem((Category)e.Parameter);
            BoxCategory.Refresh(false);
        }
        private void CmdMoveBox_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving into the category already shown is disabled, so each move button is greyed
            // out for the current category.
            e.CanExecute = ContentsManager.Contents.HasSelectedItems && ((Category)e.Parameter != ContentsManager.Contents.CurrentCategory);
        }
        /// <summary>
        /// Opens the image editor in scan mode; like the CaltaLia import it first requires the
        /// CaltaLiaURL account setting.
        /// </summary>
        private void CmdShowImageEditerForScan_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // With no account, the settings dialog is shown and the editor opens only if the
            // account is filled in afterwards.
            if (AppInfoManager.Params.CaltaLiaURL == "")
            {
                //設定画面を表示して、アカウント設定を行うのを促す
                var dlg = new DlgSettings();
                dlg.ShowDialog(this);

                if (AppInfoManager.Params.CaltaLiaURL == "")
                {
                    return;
                }
            }

            var f = new WndImageEditor() { Owner = this };
            f.ShowDialogForScan();

            // Refreshes after the editor closes whatever its result was.
            BoxCategory.Refresh(false);
        }
        private void CmdShowImageEditerForScan_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Opens the image editor for the selection, asking for the password when any selected item
        /// is protected.
        /// </summary>
        private void CmdShowImageEditer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any() is true as soon as one selected item has Protected set, which is the same test
            // as SelectedItemsHasProtected.
            var chk = ContentsManager.Contents.SelectedItems.Where(x => x.Protected).Any();
            Utils.DoAfterCheckPassword(chk, () =>
            {
                var f = new WndImageEditor();
                f.Owner = this;
                f.ShowDialogForImageEdit();
                // The thumbnails are refreshed only when the editor closes with DialogResult true.
                if (true == f.DialogResult)
                {
                    BoxCategory.Refresh(false);
                }
            });
        }
        private void CmdShowImageEditer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing is disabled while the selection is a group (IsGroup).
            e.CanExecute = ContentsManager.Contents.HasSelectedItems && !ContentsManager.Contents.IsGroup;
        }
        /// <summary>
        /// One command both makes and releases groups; the bound ChkGrouping state (IsGroup)
        /// decides which.
        /// </summary>
        private void CmdGrouping_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Unchecked means the selection is not a group yet, so the selected items are combined
            // into a new group.
            if (false == ChkGrouping.IsChecked)
            {
                ContentsManager.Contents.MakeGroupFromSelectedItems();
            }
            else
            {
                // Releasing works on a single selected group item; with none, the method returns
                // before the refresh.
                SCSItem item = ContentsManager.Contents.SingleSelectedItem;
                if (item == null)
                {
                    return;
                }

                var result = MessageBox.Show("選択したグループを解除してもよろしいですか？\r\nグループに対して設定した名前や詳細情報（日付、コメント、タグ、場所、種類）などは破棄されます。", "グルーピングの解除", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.OK)
                {
                    // Releasing a protected group requires the password; the group's name and
                    // details are discarded, as the prompt warns.
                    Utils.DoAfterCheckPassword(item.Protected, () =>
                    {
                        ContentsManager.Contents.ReleaseGroup();
                    });
                }
            }
            // Runs after either branch, including a cancelled prompt or a failed password check.
            BoxCategory.Refresh(false);
        }
        /// <summary>
        /// Grouping is possible only when Contents.IsGroupable and BoxCategory's group-member
        /// display checkbox is not checked; false and null both count as unchecked.
        /// </summary>
        private void CmdGrouping_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without a parameter the command is enabled by those two conditions alone.
            if (e.Parameter == null)
            {
                e.CanExecute = ContentsManager.Contents.IsGroupable && (BoxCategory.ChkDispGroupMember.IsChecked == false || BoxCategory.ChkDispGroupMember.IsChecked == null);
            }
            else
            {
                // Grouping.Grouping enables only while ChkGrouping is unchecked, any other value
                // only while it is checked, so a "group" control and an "ungroup" control are
                // never enabled together.
                if ((Grouping)e.Parameter == Grouping.Grouping)
                {
                    e.CanExecute = ContentsManager.Contents.IsGroupable && (BoxCategory.ChkDispGroupMember.IsChecked == false || BoxCategory.ChkDispGroupMember.IsChecked == null) && ChkGrouping.IsChecked == false;
                }
                else
                {
                    e.CanExecute = ContentsManager.Contents.IsGroupable && (BoxCategory.ChkDispGroupMember.IsChecked == false || BoxCategory.ChkDispGroupMember.IsChecked == null) && ChkGrouping.IsChecked == true;
                }
            }
        }
        /// <summary>
        /// Toggles protection on the single selected item; removing protection needs the password,
        /// adding it does not.
        /// </summary>
        private void CmdProtected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The current value is captured before the password check so the callback writes the
            // inverse of the state seen at click time.
            var currentProtected = ContentsManager.Contents.SingleSelectedItem.Protected;
            if (currentProtected)
            {
                // Protected now, so the item is unprotected only if the password callback runs.
                Utils.DoAfterCheckPassword(true, () =>
                {
                    ContentsManager.Contents.SingleSelectedItem.Protected = !currentProtected;
                });
            }
            else
            {
                // Adding protection happens immediately without a password.
                ContentsManager.Contents.SingleSelectedItem.Protected = !currentProtected;
            }
        }
        private void CmdProtected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.SingleSelectedItem != null;
        }

        /// <summary>
        /// Deletes the selection after confirmation, plus the password when protected items are
        /// included. Items are only marked Deleted; their files are removed by ClearCacheFiles when
        /// the window closes.
        /// </summary>
        private void CmdDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var deleteAbled = false;

            var message = "";
            if (ContentsManager.Contents.SelectedItemsHasProtected)
            {
                message = "選択したアイテムに保護されたアイテムが含まれています。削除しますか？";
                if (MessageBoxResult.OK == MessageBox.Show(message, "削除", MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    // For protected items the password check follows the OK of the confirmation;
                    // cancelling either step leaves deleteAbled false.
                    Utils.DoAfterCheckPassword(true, () =>
                    {
                        deleteAbled = true;
                    });
                }
            }
            else
            {
                message = "選択したアイテムを削除します。よろしいですか？";
                if (MessageBoxResult.OK == MessageBox.Show(message, "削除", MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    deleteAbled = true;
                }
            }

            if (deleteAbled)
            {
                // Each selected item is flagged rather than removed from AllItems, so no
                // collection is modified while it is being iterated.
                foreach (var x in ContentsManager.Contents.SelectedItems)
                {
                    x.Deleted = true;

                    // A deleted group also flags every member returned by GetGroupMember for its
                    // GroupId, so the members are purged along with the group.
                    if (x is Classes.GroupItem)
                    {
                        ContentsManager.Contents.GetGroupMember(x.GroupId).ForEach(m =>
                        {
                            m.Deleted = true;
                        });
                    }
                }

                // Refreshing after the flags are set hides the deleted items from the thumbnail
                // box.
                BoxCategory.Refresh(false);
            }
        }
        private void CmdDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ContentsManager.Contents.SelectedItems != null;
        }
        /// <summary>
        /// Selecting all is delegated to the thumbnail list, which reports the selection change to
        /// Contents.
        /// </summary>
        private void CmdSelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            BoxCategory.LstThumbnail.SelectAll();
        }
        private void CmdSelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Previews the first selected item; CanExecute only enables this with a single selected
        /// item, so First() finds an item.
        /// </summary>
        private void CmdPreview_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var target = ContentsManager.Contents.SelectedItems.First();

            BoxCategory.LstThumbnail.ShowPreview(target);
        }
        private void CmdPreview_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Also disabled while the group preview grid is visible.
            e.CanExecute = ContentsManager.Contents.SingleSelectedItem != null && BoxCategory.LstThumbnail.GrdGroupPreview.Visibility != System.Windows.Visibility.Visible;
        }
        private void CmdSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new DlgSettings();
            dlg.ShowDialog(this);
        }
        private void CmdSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Close raises Window_Closing, which runs ClearCacheFiles before the window goes away.
        /// </summary>
        private void CmdExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
        private void CmdExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        /// <summary>
        /// Switches the shown category by checking the matching category button in BoxCategory; a
        /// Category value without a case changes nothing.
        /// </summary>
        private void CmdSelectBox_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch ((Category)e.Parameter)
            {
                case Category.Non:
                    BoxCategory.BtnCategoryNon.IsChecked = true;
                    break;
                case Category.Seiri:
                    BoxCategory.BtnCategorySeiri.IsChecked = true;
                    break;
                case Category.Omoide:
                    BoxCategory.BtnCategoryOmoide.IsChecked = true;
                    break;
                case Category.Album:
                    BoxCategory.BtnCategoryAlbum.IsChecked = true;
                    break;
            }
        }

        private void CmdSelectBox_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The parameter must be a Category; the button for the category already shown is
            // disabled.
            e.CanExecute = (Category)e.Parameter != ContentsManager.Contents.CurrentCategory;
        }

        /// <summary>
        /// Rotates the single selected ImageItem by the Rotate value in the parameter, showing a
        /// wait cursor and progress dialog while it runs.
        /// </summary>
        private void CmdRotateImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (ContentsManager.Contents.SingleSelectedItem as ImageItem);

            // The previous cursor is kept so it can be restored after the progress dialog returns.
            var cursorBack = Cursor;
            Cursor = Cursors.Wait;

            // Starts true, so a failure message appears only when RotateImage actually returns
            // false.
            var ret = true;
            DlgProgress.Run(this, prog =>
            {
                ret = item.RotateImage((Rotate)e.Parameter);

            });

            // Restored after Run returns, whether or not the rotation succeeded.
            Cursor = cursorBack;

            if (!ret)
            {
                MessageBox.Show("画像の回転に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CmdRotateImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute =
                ContentsManager.Contents.SingleSelectedItem != null &&
                ContentsManager.Contents.SingleSelectedItem is ImageItem;
        }

        /// <summary>
        /// Opens the compiled help file next to the executable; any exception shows the cannot-open
        /// error.
        /// </summary>
        private void CmdShowHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The help path is the executable path with its extension changed, e.g.
                // C:\App\FennoTo.exe becomes C:\App\FennoTo.chm.
                var path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
            catch
            {
                MessageBox.Show("FennoTo.chmが開けません。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The link commands hand a URL from the resources to Process.Start, which opens it with
        /// the system's default handler.
        /// </summary>
        private void CmdShowSmartphoneHP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URLSmartphoneHP);
        }

        private void CmdShowMelvoFenHP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URLMediaNaviHP);
        }

        private void CmdShowUserRegHP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URLUserRegHP);
        }

        private void CmdShowSupportHP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URLSupportHP);
        }

        private void CmdShowBuyHP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URLBuyHP);
        }

        private void CmdShowLicense_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // License and version forms are WinForms dialogs shown modally and disposed by the
            // using block.
            using (var frm = new License.frmLicense())
            {
                frm.ShowDialog();
            }
        }

        private void CmdShowVersion_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (var frm = new PrVersionForm())
            {
                frm.ShowDialog();
            }
        }
        #endregion

        #region イベント処理で周回

        private void SetupRegistrationStatus()
        { 
            //-- トライアル以外は[ライセンス情報]メニューを無効にする
            MenuLicense.IsEnabled = License.Common.IsTrialMode();
        }

        /// <summary>
        /// The license check runs once the window has first been rendered, so its dialogs appear
        /// over a visible main window.
        /// </summary>
        private void Window_ContentRendered_1(object sender, EventArgs e)
        {
            ShowExpiredDlg();
        }

        /// <summary>
        /// Three cases: an expired license shows the expired form and ends the process unless OK is
        /// chosen; trial mode shows the same form with the remaining days; any other state runs the
        /// update check, which can also end the process.
        /// </summary>
        private void ShowExpiredDlg()
        {
            SetupRegistrationStatus();

            //-- 期限が過ぎているか？
            if (License.Common.IsExpired())
            {
                using (var frm = new License.frmExpired())
                {
                    // Environment.Exit ends the process directly, so Window_Closing and
                    // ClearCacheFiles do not run on that path.
                    if (System.Windows.Forms.DialogResult.OK == frm.ShowDialog())
                    {
                        //-- 「引き続き無償評価を行う」を選択
                        SetupRegistrationStatus();
                    }
                    else
                    {
                        //-- 「直接パッケージ版を購入し、インストールする」を選択
                        //-- 即時に終了する。
                        Environment.Exit(0);
                    }
                }
            }
            else if( License.Common.IsTrialMode() )
            {
                // In trial mode, closing the form with any result other than OK still leaves the
                // application running.
                using (var frm = new License.frmExpired())
                {
                    // The remaining-days text is set on the form before it is shown.
                    var str = License.Common.GetRemainDayStr();
                    frm.SetRemainString(str);
                    if (System.Windows.Forms.DialogResult.OK == frm.ShowDialog())
                    {
                        //-- 「引き続き無償評価を行う」を選択
                        SetupRegistrationStatus();
                    }
                }
            }
            else
            {
                //-- UpdateCheck
                if (License.UpdateChecker.UpdateResult.Invalid == License.UpdateChecker.UpdateCheck(false))
                {
                    //-- 利用できなくなったのでアプリを終了する
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// 一時ファイルを削除する
        /// </summary>
        private void ClearCacheFiles()
        {
            // Purge order matters: the files of deleted items are removed while the items are
            // still in AllItems, and only then are the items dropped; reversing the steps would
            // lose the paths needed to delete the files.
            Common.IgnoreError(() =>
            {
                //DLからのPDFはここで処理しないと影響受けて削除できない可能性がある
                ContentsManager.Contents.AllItems.Where(x => x.Deleted == true && x is ImageItem).ToList().ForEach(x => File.Delete((x as ImageItem).FilePath));

                // Thumbnails are removed for every deleted item, image or not.
                ContentsManager.Contents.AllItems.Where(x => x.Deleted == true).ToList().ForEach(x => File.Delete(x.ThumbnailFilePath));
                // Removes the deleted items from AllItems only after their files and thumbnails
                // were handled above.
                ContentsManager.Contents.AllItems.RemoveAll(x => x.Deleted == true);

                // Clears all files in the temporary folder, including scans saved by the TWAIN
                // import.
                Directory.GetFiles(ContentsManager.GetTemporaryFolderPath()).ToList().ForEach(x => File.Delete(x));
            });

            // The temporary folder is cleared again in its own IgnoreError block, apart from the
            // item purge above.
            Common.IgnoreError(() =>
           {
               Directory.GetFiles(ContentsManager.GetTemporaryFolderPath()).ToList().ForEach(x => File.Delete(x));
           });

            // The filter lists are rebuilt from the items that survived the purge, so values used
            // only by deleted items disappear from the accordion.
            ContentsManager.Contents.TagList = new List<string>();
            ContentsManager.Contents.PlaceList = new List<string>();
            ContentsManager.Contents.KindList = new List<string>();

            // For example items with tags ["trip", " ", "family"] and ["family"] yield the TagList
            // ["trip", "family"] after Distinct below.
            ContentsManager.Contents.AllItems.ForEach(x =>
            {
                x.InfoTags.ForEach(y =>
                {
                    // Blank or whitespace-only values are skipped, but values are stored
                    // untrimmed, so " trip" and "trip" remain two entries.
                    if (y.Trim() != "")
                    {
                        ContentsManager.Contents.TagList.Add(y);
                    }
                });

                // Place and kind contribute at most one value per item.
                if (x.InfoPlace.Trim() != "")
                {
                    ContentsManager.Contents.PlaceList.Add(x.InfoPlace);
                }

                if (x.InfoKind.Trim() != "")
                {
                    ContentsManager.Contents.KindList.Add(x.InfoKind);
                }
            });

            // Distinct uses the default string comparer (case-sensitive) and keeps the first
            // occurrence's order.
            ContentsManager.Contents.TagList = ContentsManager.Contents.TagList.Distinct().ToList();
            ContentsManager.Contents.PlaceList = ContentsManager.Contents.PlaceList.Distinct().ToList();
            ContentsManager.Contents.KindList = ContentsManager.Contents.KindList.Distinct().ToList();

            // Persists the purged items and rebuilt lists.
            ContentsManager.Contents.Save();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closing is never cancelled here; it only runs the purge and save.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ClearCacheFiles();
        }
        #endregion

        /// <summary>
        /// Clicking the header of the open section moves on to the next one (Tag, Place, Kind,
        /// Keyword); clicking a closed section opens it.
        /// </summary>
        private void BtnAccTag_Click(object sender, RoutedEventArgs e)
        {
            // Height above 0 means the list is open, since closed lists are animated to Height 0.
            if (LstAccTag.Height > 0)
            {
                OpenAccordionItem(LstAccPlace, true);
            }
            else
            {
                OpenAccordionItem(LstAccTag, true);
            }
        }

        private void BtnAccPlace_Click(object sender, RoutedEventArgs e)
        {
            if (LstAccPlace.Height > 0)
            {
                OpenAccordionItem(LstAccKind, true);
            }
            else
            {
                OpenAccordionItem(LstAccPlace, true);
            }
        }

        /// <summary>
        /// Kind passes on to the keyword section when it is already open.
        /// </summary>
        private void BtnAccKind_Click(object sender, RoutedEventArgs e)
        {
            if (LstAccKind.Height > 0)
            {
                OpenAccordionItem(LstAccKeyword, true);
            }
            else
            {
                OpenAccordionItem(LstAccKind, true);
            }
        }

        /// <summary>
        /// The keyword header has no next section, so it always opens the keyword list.
        /// </summary>
        private void BtnAccKeyword_Click(object sender, RoutedEventArgs e)
        {
            OpenAccordionItem(LstAccKeyword, true);
        }

        /// <summary>
        /// Last list passed to OpenAccordionItem; DocAccordion_SizeChanged reopens it to fit a new
        /// panel size. It is set by the constructor's first call.
        /// </summary>
        private ListBox currentAccordionItem;
        /// <summary>
        /// Sizes the target list to all the accordion height left after the headers and margins,
        /// collapses every other open list, and clears list selections once the animations are
        /// done. It is async void so the 200 ms wait does not block the UI thread.
        /// </summary>
        private async void OpenAccordionItem(ListBox target, bool withAnimmation = false)
        {
            // A null target (e.g. a size change before any list was opened) does nothing.
            if (target == null)
            {
                return;
            }

            // Animated opening takes 150 ms; without the flag both key times are 0 ms, so startup
            // and resize apply the new sizes instantly.
            if (withAnimmation)
            {
                OpenAnimation.KeyFrames[0].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(150));
                CloseAnimation.KeyFrames[0].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(150));
            }
            else
            {
                OpenAnimation.KeyFrames[0].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
                CloseAnimation.KeyFrames[0].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
            }

            // Remembered before sizing so later size changes reopen the same list.
            currentAccordionItem = target;

            // Before the first layout pass ActualHeight is 0, the result goes negative and is
            // clamped to 0 below; the SizeChanged handler then reopens the list with the real
            // height.
            var height = DocAccordion.ActualHeight;
            // Example: a 500 px panel with four 30 px headers and four lists with a bottom margin
            // of 5 leaves 500 - 120 - 20 = 360 px for the open list.
            foreach (var x in DocAccordion.Children)
            {
                if (x is ListBox)
                {
                    // Every list's bottom margin is subtracted, whether open or closed.
                    height -= (x as ListBox).Margin.Bottom;

                    // Only lists that are neither the target nor already closed are animated shut.
                    if (!x.Equals(target) && (x as ListBox).Height > 0)
                    {
                        (x as ListBox).BeginAnimation(ListBox.HeightProperty, CloseAnimation);
                    }
                }
                else if (x is Button)
                {
                    // Headers keep their fixed Height, so all of it is taken from the space.
                    height -= (x as Button).Height;
                }
            }

            // Negative space is clamped to 0 so the list never gets a negative height.
            OpenAnimation.KeyFrames[0].Value = height > 0 ? height : 0;
            // The target is animated from its current height to the computed value.
            target.BeginAnimation(ListBox.HeightProperty, OpenAnimation);

            // Waits 200 ms off the UI thread, longer than the 150 ms animation; the code after the
            // await continues on the UI thread.
            await Task.Run(new Action(() =>
            {
                System.Threading.Thread.Sleep(200);
            }));

            // Clearing the selections fires the lists' SelectionChanged handlers, which empty the
            // tag, place and kind filters and refresh the thumbnails.
            ClearAccListSelected();
        }

        /// <summary>
        /// A category change also clears the accordion selections and with them the tag, place and
        /// kind filters.
        /// </summary>
        private void BoxCategory_CategoryChanged(object sender, EventArgs e)
        {
            ClearAccListSelected();
        }

        /// <summary>
        /// After a resize the current list is reopened without animation to fill the new height.
        /// </summary>
        private void DocAccordion_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OpenAccordionItem(currentAccordionItem);
        }

        /// <summary>
        /// Rebinds the item information panel to the newly selected items.
        /// </summary>
        private void Contents_SelecteChanged(object sender, EventArgs e)
        {
            InfoItemInfomation.RefreshDataContext();
        }

        /// <summary>
        /// The lists allow several selected values; each change replaces the whole filter list in
        /// Contents and refreshes the thumbnails.
        /// </summary>
        private void LstAccTag_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContentsManager.Contents.SelectedTags = LstAccTag.SelectedItems.Cast<string>().ToList();
            BoxCategory.Refresh(false);
        }

        private void LstAccPlace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContentsManager.Contents.SelectedPlaces = LstAccPlace.SelectedItems.Cast<string>().ToList();
            BoxCategory.Refresh(false);
        }

        private void LstAccKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContentsManager.Contents.SelectedKinds = LstAccKind.SelectedItems.Cast<string>().ToList();
            BoxCategory.Refresh(false);
        }

        /// <summary>
        /// The keyword filter is applied on Enter or when the box loses focus, not on each
        /// keystroke.
        /// </summary>
        private void TxtKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ContentsManager.Contents.SelectedKeyword = TxtKeyword.Text;
                BoxCategory.Refresh(false);
            }
        }

        /// <summary>
        /// Leaving the box applies the text even if Enter was already pressed, which reapplies the
        /// same filter.
        /// </summary>
        private void TxtKeyword_LostFocus(object sender, RoutedEventArgs e)
        {
            ContentsManager.Contents.SelectedKeyword = TxtKeyword.Text;
            BoxCategory.Refresh(false);
        }

        /// <summary>
        /// Selecting all text on focus lets a new keyword replace the old one by typing.
        /// </summary>
        private void TxtKeyword_GotFocus(object sender, RoutedEventArgs e)
        {
            TxtKeyword.SelectAll();
        }

        /// <summary>
        /// Accordion entries accept only drags offering Copy; such an entry is highlighted light
        /// blue until the drag leaves or drops.
        /// </summary>
        private void LstAccListItem_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                (sender as ListBoxItem).Background = Brushes.LightBlue;
            }
            else
            {
                // Any other effect is turned into None, so the cursor shows that the drop is
                // refused.
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The highlight is reset only for Copy drags, the same case in which DragEnter set it.
        /// </summary>
        private void LstAccListItem_DragLeave(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                (sender as ListBoxItem).Background = Brushes.Transparent;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Dropping on a tag entry adds that tag to every selected item that does not have it yet.
        /// </summary>
        private void LstAccTagListItem_Drop(object sender, DragEventArgs e)
        {
            (sender as ListBoxItem).Background = Brushes.Transparent;
            // The highlight is cleared first, even when the drop is refused.
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                // The entry's content is the tag text shown in the list.
                var data = (sender as ListBoxItem).Content.ToString();

                foreach (var x in ContentsManager.Contents.SelectedItems)
                {
                    if (!x.InfoTags.Contains(data))
                    {
                        // The modified list is assigned back through the InfoTags setter, so any
                        // logic in that setter runs even though the same list instance was
                        // changed.
                        var tmp = x.InfoTags;
                        tmp.Add(data);
                        x.InfoTags = tmp;
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Dropping on a place entry overwrites the place of every selected item.
        /// </summary>
        private void LstAccPlaceListItem_Drop(object sender, DragEventArgs e)
        {
            (sender as ListBoxItem).Background = Brushes.Transparent;
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                var data = (sender as ListBoxItem).Content.ToString();

                foreach (var x in ContentsManager.Contents.SelectedItems)
                {
                    // Unlike tags, a place is a single value, so any previous place is replaced.
                    x.InfoPlace = data;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Dropping on a kind entry overwrites the kind of every selected item, like the place
        /// drop.
        /// </summary>
        private void LstAccKindListItem_Drop(object sender, DragEventArgs e)
        {
            (sender as ListBoxItem).Background = Brushes.Transparent;
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                var data = (sender as ListBoxItem).Content.ToString();

                foreach (var x in ContentsManager.Contents.SelectedItems)
                {
                    x.InfoKind = data;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Keeps refusing non-Copy drags while they move over an entry.
        /// </summary>
        private void LstAccListItem_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Effects.Equals(DragDropEffects.Copy))
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Dragging a Copy over a header opens its section so the user can drop on one of its
        /// entries; the header itself always refuses the drop.
        /// </summary>
        private void BtnAccTag_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                OpenAccordionItem(LstAccTag, true);
            }
            // Set to None after the section opens, so only the list entries can receive the drop.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void BtnAccPlace_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                OpenAccordionItem(LstAccPlace, true);
            }
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void BtnAccKind_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Effects.Equals(DragDropEffects.Copy))
            {
                OpenAccordionItem(LstAccKind, true);
            }
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Headers refuse every drop while a drag moves over them.
        /// </summary>
        private void BtnAcc_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// SelectedIndex -1 clears each list's selection and fires its SelectionChanged handler,
        /// emptying that filter.
        /// </summary>
        private void ClearAccListSelected()
        {
            LstAccTag.SelectedIndex = -1;
            LstAccPlace.SelectedIndex = -1;
            LstAccKind.SelectedIndex = -1;
        }

        /// <summary>
        /// In scan mode the window opens the scan image editor as soon as it has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Executed through the command rather than called directly, so the scan editor's
            // account check runs as well.
            if (AppInfoManager.Params.Mode_SCAN)
            {
                CmdShowImageEditerForScan.Execute(null, this);
                return;
            }
        }
    }
}
