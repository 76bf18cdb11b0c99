/*
 * Collects photos, either pushed or downloaded from the phone camera app (scan mode) or taken from
 * the album items the user selected (edit mode), into an ImageEditor that tracks a current item,
 * and shows that item as the canvas background. The user outlines paper areas as ExtractObject
 * shapes, drawn by mouse or produced by recognition, and each shape carries its own paper size.
 * Confirming crops every shape through ImageEditor at the chosen DPI, adds the results to the
 * album and advances to the next item. When no item is left, setting DialogResult closes the
 * window. Shared state is _ExtractObjects plus _TargetObject, the shape captured between mouse
 * down and mouse up. Every selection change goes through OnDrowObjectSelecteChanged so the bound
 * button states and the preview stay in step.
 */
using JalsaLia;
using OpenCvSharp.Extensions;
using FennoTo.Classes;
using ParamPaperSize = FennoTo.Classes.ParameterManager.ParamPaperSize;
using ParamDpi = FennoTo.Classes.ParameterManager.ParamDpi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JalsaLia.Draw;
using JalsaLia.WPF;
using FennoTo.Controls;

namespace FennoTo
{
    /// <summary>
    /// 抽出した画像を編集する画面
    /// </summary>
    [Label("スキャン・補正画面")]
    public partial class WndImageEditor : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>画像エディタ</summary>
        private ImageEditor _ImageEditor;
        /// <summary>RENMENOCom連携モードかどうか</summary>
        private bool _ForScan = false;
        /// <summary>キャプチェ図形の一覧</summary>
        private List<ExtractObject> _ExtractObjects = new List<ExtractObject>();
        /// <summary>操作中の図形</summary>
        private ExtractObject _TargetObject = null;
        /// <summary>カメラへの接続が可能かどうか</summary>
        private bool _CameraConnectable = true;
        /// <summary>AR機能による取り込み時にカメラへの接続を自動で実施する。その遅延時間のためのタイマー</summary>
        private DispatcherTimer _Timer = new DispatcherTimer();

        /// <summary>プロパティ変更イベント</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            // The delete, preview, OK-caption and camera buttons are bound to properties of this
            // window, which has no dependency properties, so they only re-read their values when
            // this event is raised by name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WndImageEditor()
        {
            // InitializeComponent must come first because every statement below touches named
            // controls, and _ImageEditor must exist before InitImageEditor and the BtnOKCaption
            // binding read it.
            InitializeComponent();
            _ImageEditor = new ImageEditor();
            // Path-only bindings such as "PaperSize" and "Dpi" resolve against
            // ParameterManager.Params through this DataContext, while the selected-index bindings
            // below name Properties.Settings.Default as an explicit Source.
            this.DataContext = ParameterManager.Params;

            //編集ツール
            Binding editToolBinding = new Binding("DefaultEditTool");
            editToolBinding.Source = Properties.Settings.Default;
            // OneWay means the edit tool combo follows the stored default but a user choice is
            // never written back to the settings.
            editToolBinding.Mode = BindingMode.OneWay;
            CmbEditTool.SetBinding(ComboBox.SelectedIndexProperty, editToolBinding);

            //用紙サイズ
            CmbPaperSize.SetBinding(ComboBox.ItemsSourceProperty, "PaperSize");
            CmbPaperSize.DisplayMemberPath = "Caption";
            Binding paperSizeBinding = new Binding("DefaultPaperSize");
            paperSizeBinding.Source = Properties.Settings.Default;
            // No mode is given, so the default two-way binding of SelectedIndex writes the user's
            // paper size choice back into the settings, and Window_Closed_1 saves it.
            CmbPaperSize.SetBinding(ComboBox.SelectedIndexProperty, paperSizeBinding);

            //出力解像度
            CmbOutputDip.SetBinding(ComboBox.ItemsSourceProperty, "Dpi");
            CmbOutputDip.DisplayMemberPath = "Caption";
            Binding dpiBinding = new Binding("DefaultDpi");
            dpiBinding.Source = Properties.Settings.Default;
            CmbOutputDip.SetBinding(ComboBox.SelectedIndexProperty, dpiBinding);

            //任意サイズ: PaperSize_TextChanged reads both boxes, so they start from the stored size
            TxtHeight.Text = Properties.Settings.Default.CustomPaperHeight.ToString();
            TxtWidth.Text = Properties.Settings.Default.CustomPaperWidth.ToString();

            //ボタンの状態
            Binding selectedBinding = new Binding("DrawObjectSelected");
            // Source = this makes these bindings read the CLR properties below, so they change
            // only when OnPropertyChanged is called with the matching name.
            selectedBinding.Source = this;
            BtnDeleteObject.SetBinding(UIElement.IsEnabledProperty, selectedBinding);
            Binding singleSelectedBinding = new Binding("SingleDrawObjectSelected");
            singleSelectedBinding.Source = this;
            BtnPreview.SetBinding(UIElement.IsEnabledProperty, singleSelectedBinding);
            Binding captionBinding = new Binding("BtnOKCaption");
            captionBinding.Source = this;
            BtnOK.SetBinding(ContentControl.ContentProperty, captionBinding);
            Binding listCaptionBinding = new Binding("Caption");
            // The image-list button's caption follows the Caption property of the thumbnail list
            // control instead of a fixed text.
            listCaptionBinding.Source = LstCaltaLiaImageList;
            BtnImageList.SetBinding(ContentControl.ContentProperty, listCaptionBinding);

            //カメラ接続可否
            Binding connectableBinding = new Binding("CameraConnectable");
            connectableBinding.Source = this;
            BtnConnect.SetBinding(UIElement.IsEnabledProperty, connectableBinding);
            // All four camera buttons share one binding, so setting CameraConnectable to false
            // during a connection request disables them together and prevents a second overlapping
            // request.
            BtnAction.SetBinding(UIElement.IsEnabledProperty, connectableBinding);
            BtnGetImage.SetBinding(UIElement.IsEnabledProperty, connectableBinding);
            BtnImageList.SetBinding(UIElement.IsEnabledProperty, connectableBinding);

            // Passing false keeps the parameter panel disabled until ShowDialogForScan or
            // ShowDialogForImageEdit enables it.
            InitImageEditor(false);
            // A one-shot 100 ms delay used to retry the camera connection after the failure
            // dialog, see _Timer_Tick.
            _Timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _Timer.Tick += _Timer_Tick;
        }

        #region プロパティ（View操作用）
        /// <summary>
        /// 図形が1つ以上選択されているか
        /// </summary>
        public bool DrawObjectSelected{
            get{
                return _ExtractObjects.Where(x => x.Selected).Any();
            }
        }

        /// <summary>
        /// 図形が1つ選択されているか
        /// </summary>
        public bool SingleDrawObjectSelected
        {
            get
            {
                // Exactly one shape must be selected: with two selected this is false, so the
                // preview button disables and SetExtractImage clears the preview.
                return _ExtractObjects.Where(x => x.Selected).Count() == 1;
            }
        }

        /// <summary>
        /// 選択している図形（1つ）
        /// </summary>
        public ExtractObject SingleSelectedDrowObject
        {
            get
            {
                ExtractObject obj = null;
                if (SingleDrawObjectSelected)
                {
                    // Only reached when the count is exactly one, so FirstOrDefault always finds
                    // that shape here.
                    obj = _ExtractObjects.Where(x => x.Selected).FirstOrDefault();
                }
                return obj;
            }
        }

        /// <summary>
        /// 保存ボタンのキャプション
        /// </summary>
        public string BtnOKCaption
        {
            get
            {
                string caption = "完了して次へ";
                // The caption switches to the final wording when ImageEditor reports that the
                // current item is the last one in its list.
                if (_ImageEditor.IsLastItem)
                {
                    caption = "完了";
                }
                return caption;
            }
        }

        /// <summary>
        /// 図形追加モードかどうか
        /// </summary>
        private bool AddDrawObject
        {
            get
            {
                // An indeterminate (null) radio state counts as not being in add mode.
                return BtnAddObject.IsChecked.GetValueOrDefault(false);
            }
        }

        #endregion

        #region プロパティ（バインド中）
        /// <summary>
        /// カメラへの接続が可能（通信状態を考慮したボタン用属性）
        /// </summary>
        public bool CameraConnectable
        {
            get
            {
                return _CameraConnectable;
            }

            set
            {
                _CameraConnectable = value;
                // Raising the change notification is what re-enables or disables the four bound
                // camera buttons.
                OnPropertyChanged("CameraConnectable");
            }
        }
        #endregion

        #region 画像処理周辺処理
        /// <summary>
        /// 図形を追加・変更・解除したイベント
        /// </summary>
        private void OnDrowObjectSelecteChanged()
        {
            // Both selection properties are announced before the preview is rebuilt, so the button
            // states and the preview image always reflect the same selection.
            OnPropertyChanged("DrawObjectSelected");
            OnPropertyChanged("SingleDrawObjectSelected");
            
            SetExtractImage();
        }

        /// <summary>
        /// 初回の処理
        /// </summary>
        /// <param name="isEnabled"></param>
        private void InitImageEditor(bool isEnabled)
        {
            // The parameter panel is enabled or disabled as a whole, which covers recognition,
            // editing, paper size and DPI together.
            DocParameter.IsEnabled = isEnabled;
            InitDisplay();
        }

        /// <summary>
        /// 表示に関係する初期化
        /// </summary>
        private void InitDisplay()
        {
            // Shapes belong to the image that is being cleared, so they are removed before the
            // background is reset.
            RemoveAllDrawObject();
            CvsDisplay.Background = null;

            //ボタンの制御
            BtnRecognition.IsEnabled = false;
            BtnOK.IsEnabled = false;
            BtnSkip.IsEnabled = false;
            BtnRotate90.IsEnabled = false;
            BtnRotate270.IsEnabled = false;

            GidInfomation.Visibility = Visibility.Visible;
            // With no URL configured, BtnAction still calls ConnectToCamera, and that method opens
            // the settings dialog instead of connecting, so the same button serves both purposes.
            if (AppInfoManager.Params.CaltaLiaURL == "")
            {
                //スキャンモード・RENMENOComモード共に、URL未設定時は設定画面を促す
                BtnAction.Content = "設定画面を開く";
                LblUrl.Content = "※接続先URLが設定されていません。\r\n　CaltaLia Wi-Fi写真転送のアプリをインストールし、\r\n　設定画面より接続設定をしてください。";
            }
            else
            {
                BtnAction.Content = "カメラに接続する";
                LblUrl.Content = string.Format("接続先URL：{0}", AppInfoManager.Params.CaltaLiaURL);
            }

        }

        /// <summary>
        /// エディタ画面にアスペクト比補正した後の画像を表示する
        /// </summary>
        private void SetExtractImage()
        {
            ExtractObject o = SingleSelectedDrowObject;
            ImageSource bmp = null;
            if (o != null)
            {
                // The call passes height before width, and the dimensions come from the shape's
                // own target size.
                bmp = _ImageEditor.GetPerspectiveDispImage(o, o.TargetHeight, o.TargetWidth);
            }

            // A null source blanks the preview whenever zero or several shapes are selected.
            ImgPreview.Source = bmp;
        }

        /// <summary>
        /// スキャン中の状態で画像編集画面を開く
        /// </summary>
        public void ShowDialogForScan()
        {
            // The flag must be set before the window opens, because Window_Closed_1 and
            // Window_Closing_1 branch on it.
            _ForScan = true;
            InitImageEditor(true);
            // On success the receive loop starts waiting for pushed images. Failure is
            // deliberately ignored here because the user can still connect manually.
            CaltaLiaUtils.SendPushRequest(this, () =>
                {
                    ImageResiveLoop();
                },
                () =>
                {
                });

            // ShowDialog blocks until the window closes, so the push request above is issued
            // before the window is visible.
            this.ShowDialog();
        }

        /// <summary>
        /// 選択済みの画像に対し画像エディタを出す
        /// </summary>
        public void ShowDialogForImageEdit()
        {
            _ForScan = false;
            // Edit mode works only on existing album items, so the camera panel is hidden.
            DocCaltaLia.Visibility = Visibility.Collapsed;

            InitImageEditor(true);
            // Only ImageItem entries of the current selection are edited, and any other kind of
            // selected item is dropped.
            List<SCSItem> selectedItmes = ContentsManager.Contents.SelectedItems.Where(x => x is ImageItem).ToList();
            _ImageEditor.LoadImage(selectedItmes.ConvertAll<ImageItem>(x => x as ImageItem));
            LstReseivedImageRefresh();
            SetDisplayImage(_ImageEditor.GetCurrentDispImage());
            this.ShowDialog();
        }

        /// <summary>
        /// リストボックスを最新に更新する
        /// </summary>
        private void LstReseivedImageRefresh()
        {
            LstReseivedImage.ItemsSource = _ImageEditor.TargetItems;
            // Assigning the same list instance to ItemsSource raises no change, so an explicit
            // Refresh is needed to show items that were added to it.
            LstReseivedImage.Items.Refresh();
            if (LstReseivedImage.Items.Count > 0)
            {
                //リストあり
                LblPage.Content = String.Format("1枚目/計{0}枚", LstReseivedImage.Items.Count);
                LblPage.Visibility = Visibility.Visible;
            }
            else
            {
                //リストなし
                LblPage.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 画面に対象画像を設定する
        /// </summary>
        /// <param name="bmpsrc"></param>
        private void SetDisplayImage(BitmapSource bmpsrc)
        {
            GidInfomation.Visibility = Visibility.Hidden;
            // Shapes from the previous image are discarded before the new background is shown.
            RemoveAllDrawObject();
            ImageBrush brush = new ImageBrush(bmpsrc);
            // Uniform keeps the photo's aspect ratio inside the canvas, so the image may be
            // letterboxed and shape coordinates do not map one-to-one onto canvas pixels.
            brush.Stretch = Stretch.Uniform;
            CvsDisplay.Background = brush;

            // The shared coordinate object is pointed at this canvas and the new source image
            // before any shape is added below.
            CoordinateManager.Coordinate.DisplayTarget = CvsDisplay;
            CoordinateManager.Coordinate.SourceImage = _ImageEditor.CurrentIplImage;

            //ボタンの制御
            BtnRecognition.IsEnabled = true;
            BtnOK.IsEnabled = true;
            BtnSkip.IsEnabled = true;
            BtnRotate90.IsEnabled = true;
            BtnRotate270.IsEnabled = true;

            // 最後に画像処理した際のパラメータ情報があれば表示する
            int lastIndex = _ImageEditor.LastRecognitionParamIndex;
            bool lastReverseParameter = _ImageEditor.LastReverseParameter;
            // -1 means no recognition setting is remembered. Otherwise recognition is rerun on the
            // new image with the same parameter index and reverse flag, so a batch of similar
            // photos gets shapes without pressing the button again.
            if (lastIndex > -1)
            {
                Classes.RecognizedObject recoObject = _ImageEditor.GetRecognizedObjects(ParameterManager.Params.Recognize[lastIndex], lastReverseParameter);
                _ExtractObjects = recoObject.DrawObjects.ConvertAll<ExtractObject>(x => new ExtractObject(x.Vertexes));
                _ExtractObjects.ForEach(x =>
                {
                    x.AddTo(CvsDisplay);
                    // Recognized shapes start selected and take the current paper size, so
                    // confirming right away crops all of them.
                    x.Selected = true;
                    x.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize;
                });
                OnDrowObjectSelecteChanged();
            }

            //ボタンキャプションの制御
            OnPropertyChanged("BtnOKCaption");
        }
        #endregion

        /// <summary>
        /// スマホ送信から画像を受け取るまで待機する
        /// </summary>
        private void ImageResiveLoop()
        {
            // Three callbacks are passed: completion with the saved file path, failure, and
            // download progress.
            CaltaLiaUtils.GetQueueImage(this, (string savedFilePath)=>
                {
                    // A missing file is silently ignored, but the progress bar is still hidden
                    // below.
                    if (File.Exists(savedFilePath))
                    {
                        LoadReceivedImageFile(savedFilePath);

                        //GA（プッシュ受信）
                        string lblAttr = Common.GetLabelAttr(this);
                        GoogleAnalyticsApi.TrackEvent(lblAttr, "スマホから取得", "プッシュ受信",
                            lblAttr);
                    }
                    DocQueueProgress.Visibility = Visibility.Collapsed;
                },
                () =>
                {
                    DocQueueProgress.Visibility = Visibility.Collapsed;
                },
                (DownloadProgressChangedEventArgs e)=>
                {
                    DocQueueProgress.Visibility = Visibility.Visible;
                    // The bar scales to the byte counts: for example, 500,000 of 2,000,000 bytes
                    // received shows a quarter-filled bar.
                    PrgQueueImage.Maximum = e.TotalBytesToReceive;
                    PrgQueueImage.Value = e.BytesReceived;
                });
        }

        /// <summary>
        /// 保存した受信データを読み込む処理
        /// </summary>
        private void LoadReceivedImageFile(string savedFilePath)
        {
            List<ImageItem> dataModels = ContentsManager.Contents.LoadContetnsData(new string[] { savedFilePath });
            //初回かどうかのチェックはAdd処理の前に行う
            bool isFirst = (_ImageEditor.CurrentItem == null);
            _ImageEditor.AddImage(dataModels);
            LstReseivedImageRefresh();
            if (isFirst)
            {
                //カレントレイアウト＝NULLなので初回
                //初期表示
                SetDisplayImage(_ImageEditor.GetCurrentDispImage());
            }
            else
            {
                //ボタンキャプションの更新を行う
                OnPropertyChanged("BtnOKCaption");
            }
        }
		
        /// <summary>
        /// 指定した図形を削除する
        /// </summary>
        private void RemoveDrawObject(ExtractObject obj)
        {
            // The mouse handlers act on _TargetObject, so a removed shape left captured here would
            // still receive MoveTo and DrawFinish calls.
            _TargetObject = null; // 中途図形バグり回避
            // The shape is taken off the canvas before it is dropped from the list, and each
            // removal raises the selection notifications again.
            obj.RemoveObject();
            _ExtractObjects.Remove(obj);
            OnDrowObjectSelecteChanged();
        }

        /// <summary>
        /// キャプチャー図形の全削除
        /// </summary>
        private void RemoveAllDrawObject()
        {
            // The loop runs backwards because RemoveDrawObject shrinks the list. Removing forwards
            // over three shapes would skip the second one after the first removal.
            for (int i = _ExtractObjects.Count - 1; i >= 0; i--)
            {
                RemoveDrawObject(_ExtractObjects[i]);
            }
        }

        #region Windowイベントハンドラ
        private void Window_Closed_1(object sender, EventArgs e)
        {
            //QueueからPushで受け取った物
            if (_ForScan)
            {
                // Only scan mode started a push request, so only scan mode cancels it.
                CaltaLiaUtils.SendPushCancel(this, null, null);
            }
            // Saving here persists the paper size and DPI indexes written back by the two-way
            // bindings, along with any custom size values.
            Properties.Settings.Default.Save();
        }

        private void Window_Closing_1(object sender, CancelEventArgs e)
        {
            bool isEdited = false;
            if (_ForScan)
            {
                // In scan mode, having any image loaded counts as unsaved work. In edit mode, only
                // drawn or recognized shapes count.
                isEdited = (_ImageEditor.CurrentIplImage != null);
            }
            else
            {
                isEdited = _ExtractObjects.Any();
            }

            // Closing without any current image never asks for confirmation, even in edit mode
            // with shapes.
            if ((isEdited) && (_ImageEditor.CurrentIplImage != null))
            {
                if(MessageBox.Show("閉じますか？", "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region 各種ボタンイベントハンドラ
        /// <summary>
        /// 認識処理を実行するイベントハンドラ
        /// </summary>
        private void BtnRecognition_Click(object sender, RoutedEventArgs e)
        {
            PnlProgress.Visibility = Visibility.Visible;
            // The parameter panel stays disabled until recognition completes, so paper size and
            // DPI cannot change mid-run.
            DocParameter.IsEnabled = false;

            _ImageEditor.DoRecognition(this, _ImageEditor.LastReverseParameter,
                () =>
                {
                    PnlProgress.Visibility = Visibility.Collapsed;
                    DocParameter.IsEnabled = true;
                    WndSelectRecognition selector = new WndSelectRecognition() { Owner = this };
                    // The user picks one recognition result in a dialog. If nothing is returned,
                    // the existing shapes are left untouched.
                    Classes.RecognizedObject recoObject = selector.GetRecognizedObject(_ImageEditor);
                    if (recoObject != null)
                    {
                        // 図形描画
                        RemoveAllDrawObject();
                        // The recognized shapes are rebuilt as editable ExtractObjects from their
                        // vertexes only.
                        _ExtractObjects = recoObject.DrawObjects.ConvertAll<ExtractObject>(x => new ExtractObject(x.Vertexes));
                        _ExtractObjects.ForEach(x =>
                        {
                            x.AddTo(CvsDisplay);
                            x.Selected = true;
                            x.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize;
                        });
                        OnDrowObjectSelecteChanged();
                    }
                },
                (int idx, int total)=>
                {
                    // The progress callback reports the index and total of recognition passes, for
                    // example 2 of 5 shows 40 percent.
                    PrgRecognition.Value = idx;
                    PrgRecognition.Maximum = total;
                });
        }

        /// <summary>
        /// マウスの左クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgDisplay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 右クリックは何もしない
            if (e.RightButton == MouseButtonState.Pressed) { return; }

            // This resets any stale capture so that only a shape hit by this click can become the
            // target.
            _TargetObject = null; // とりあえずNULLにする

            // 図形描画モード
            if (AddDrawObject)
            {
                // Positions are taken relative to CvsDisplay, the panel the shapes live on, and
                // MoveTo and HitTest receive the same kind of point.
                _TargetObject = new ExtractObject();
                _TargetObject.DrawStart(e.GetPosition(CvsDisplay));
                _ExtractObjects.Add(_TargetObject);
                _TargetObject.AddTo(CvsDisplay);
                // The mode falls back to selection, so each press of the add button draws exactly
                // one shape.
                BtnSelectObject.IsChecked = true;
                return;
            }

            //図形検索モード
            for (int i = 0; i < _ExtractObjects.Count; i++)
            {
                ExtractObject o = _ExtractObjects[i];
                // Only the first hit in list order is captured and selected, and every other shape
                // is deselected. With overlapping shapes the earlier one wins, and clicking empty
                // space deselects everything.
                if ((_TargetObject == null) &&
                    (o.HitTest(e.GetPosition(CvsDisplay)))
                    )
                {
                    // 図形を捕捉していない状態で、カーソル上に図形がある
                    o.Selected = true;
                    _TargetObject = o;
                }
                else
                {
                    // 未捕捉 or 捕捉源図形以外
                    o.Selected = false;
                }
            }

            // 選択済み図形の用紙サイズ情報をセレクトボックスに反映する
            if (_TargetObject != null)
            {
                if (_TargetObject.PaperSize != null)
                {
                    // Selecting the shape's paper size fires CmbPaperSize_SelectionChanged, which
                    // writes the size back to the selected shape. The explicit SetExtractImage
                    // covers the case where the combo already held that item and no event fires.
                    CmbPaperSize.SelectedItem = _TargetObject.PaperSize;
                    SetExtractImage();
                }
            }
        }

        /// <summary>
        /// マウス移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            if (_TargetObject != null)
            {
                // 図形移動/描画
                _TargetObject.MoveTo(e.GetPosition(CvsDisplay));                
            }
            else
            {
                // 指定点に図形があるかをチェックする
                bool isHit = false;
                // Without a capture, the cursor only shows whether a shape lies under the pointer.
                foreach (ExtractObject o in _ExtractObjects)
                {
                    if (o.HitTest(e.GetPosition(CvsDisplay)))
                    {
                        isHit = true;
                        break;
                    }
                }
                if (isHit)
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }

            //マウスルーペ
            ImgLoupe.Source = CaptureScreen(CvsDisplay.PointToScreen(e.GetPosition(CvsDisplay)));
        }

        /// <summary>
        /// マウスの左クリック離された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgDisplay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // 図形修正終了
            if ((_TargetObject != null) && (_TargetObject.Invalid))
            {
                // サイズゼロエリアは捨てる
                RemoveDrawObject(_TargetObject);
            }
            if (_TargetObject != null)
            {
                _TargetObject.DrawFinish();
                // A finished shape, whether newly drawn or moved, takes the paper size currently
                // shown in the combo; the fresh size first makes a moved shape recompute its
                // targets, which the setter skips for the same paper.
                _TargetObject.PaperSize = new ParamPaperSize();
                _TargetObject.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize;
            }
            _TargetObject = null; // 図形Fix
            // This always notifies, because a click may have changed the selection even when
            // nothing was captured.
            OnDrowObjectSelecteChanged();
        }

        /// <summary>
        /// マウスカーソルが離れた場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CvsDisplay_MouseLeave(object sender, MouseEventArgs e)
        {
            //ルーペを消す
            ImgLoupe.Source = null;
        }
        /// <summary>
        /// 表示エリアのサイズを変更した場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CvsDisplay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //描画図形の再配置
            _ExtractObjects.ForEach(obj =>
            {
                // Shapes are repositioned because the uniformly stretched image moves and scales
                // when the canvas resizes.
                obj.AdjustDisplayPoint();
            });
        }

        /// <summary>
        /// [図形削除]クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDeleteObject_Click(object sender, RoutedEventArgs e)
        {
            //選択されている図形を削除する
            for (int i = _ExtractObjects.Count - 1; i >= 0; i--)
            {
                if (_ExtractObjects[i].Selected)
                {
                    RemoveDrawObject(_ExtractObjects[i]);
                }
            }
        }

        /// <summary>
        /// [確定]クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            ParamDpi dpi = (ParamDpi)CmbOutputDip.SelectedItem;
            // Switching to actual mode with the chosen paper size must happen before the crop,
            // because GetRecognizedImage then produces one bitmap per shape at the selected DPI.
            _ImageEditor.SwitchActualMode(_ExtractObjects, (ParamPaperSize)CmbPaperSize.SelectedItem);
            List<System.Drawing.Bitmap> images = _ImageEditor.GetRecognizedImage(_ExtractObjects, dpi);

            //計測
            string lblAttr = Common.GetLabelAttr(this);
            var item = (sender as Button).Content.ToString();

            if (images.Count > 0)
            {
                foreach (var obj in _ExtractObjects)
                {
                    // One analytics event per shape records its paper size and effect, and one
                    // more records the DPI, but only when at least one image was produced.
                    GoogleAnalyticsApi.TrackEvent(lblAttr, "設定値：用紙サイズ", obj.PaperSize.Caption,
                        lblAttr);
                    GoogleAnalyticsApi.TrackEvent(lblAttr, "設定値：画像処理", obj.Effect.Caption,
                        lblAttr);
                }

                GoogleAnalyticsApi.TrackEvent(lblAttr, "設定値：画像の最適化", dpi.Caption,
                    lblAttr);
            }

            // The crop count is always recorded, including zero.
            GoogleAnalyticsApi.TrackEvent(lblAttr, "設定値：抽出枚数", images.Count.ToString(),
                lblAttr);

            //アルバムに保存できる形式のファイルを受け取った場合はアルバムに入れる、フィルムに入れる
            if (images.Count > 0)
            {
                // Remove followed by Insert at 0 moves the source item to the front of all items,
                // then it is marked as an album member with modified source.
                ContentsManager.Contents.AllItems.Remove(_ImageEditor.CurrentItem);
                ContentsManager.Contents.AllItems.Insert(0, _ImageEditor.CurrentItem);
                _ImageEditor.CurrentItem.StorageBox = Category.Album;
                _ImageEditor.CurrentItem.GroupId = 0;
                _ImageEditor.CurrentItem.ModifySource = true;

                ContentsManager.Contents.CurrentCategory = Category.Album;
            }
            // The loading call runs even when the list is empty, and the editor then advances to
            // the next item in every case.
            ContentsManager.Contents.LoadContetnsData(images, Category.Album, 1);
            MoveNextItem();
        }

        /// <summary>
        /// [保存しない]クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSkip_Click(object sender, RoutedEventArgs e)
        {
            // This advances without cropping or saving anything for the current item.
            MoveNextItem();


        }

        /// <summary>
        /// 次のアイテムに移動（終了した場合はWindowを閉じる）
        /// </summary>
        private void MoveNextItem()
        {
            // MoveNext returns false after the last item. Setting DialogResult on a window opened
            // with ShowDialog closes it and returns true from that call.
            if (_ImageEditor.MoveNext())
            {
                //改ページ
                SetDisplayImage(_ImageEditor.GetCurrentDispImage());
            }
            else
            {
                if (_ForScan)
                {
                    //RENMENOCom連携は終了時に画像を返す
                    DialogResult = true;
                }
                else
                {
                    //アルバムからの取り込みは終了時にアルバムを開く
                    DialogResult = true;
                }
            }
            // The list is refreshed after both outcomes so that its contents follow the editor's
            // item list.
            LstReseivedImageRefresh();
        }
        #endregion

        #region SizeパラメーターInput関連
        /// <summary>
        /// [すべてに適用]チェックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkApplySize_Checked(object sender, RoutedEventArgs e)
        {
            //手動入力切替の切替チェック
            ParamPaperSize paper = CmbPaperSize.SelectedItem as ParamPaperSize;
            // The last entry of the paper size list takes its dimensions from the two text boxes,
            // and unparsable text becomes 0.
            if (paper.Equals(ParameterManager.Params.PaperSize.Last()))
            {
                paper.Height = TxtHeight.TxtValue.Text.ToDoubleDef(0);
                paper.Width = TxtWidth.TxtValue.Text.ToDoubleDef(0);
            }

            //反映
            _ExtractObjects.ForEach(x => x.PaperSize = paper);
        }

        /// <summary>
        /// [用紙サイズ]セレクトボックス選択済みイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbPaperSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With apply-to-all checked the new size goes to every shape, otherwise only to the
            // selected ones.
            if (ChkApplySize.IsChecked.GetValueOrDefault(false))
            {
                //すべての図形
                _ExtractObjects.ForEach(x => x.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize);
            }
            else
            {
                //選択済み図形のみ更新            
                _ExtractObjects.ForEach(x =>
                {
                    if (x.Selected)
                    {
                        x.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize;
                    }
                }
                );
            }

            // Choosing the first paper size entry forces the first DPI option and locks the DPI
            // combo. Any other entry unlocks it.
            if (CmbPaperSize.SelectedItem.Equals(ParameterManager.Params.PaperSize.FirstOrDefault()))
            {
                CmbOutputDip.SelectedIndex = 0;
                CmbOutputDip.IsEnabled = false;
            }
            else
            {
                CmbOutputDip.IsEnabled = true;
            }

            //表示画像の変更
            SetExtractImage();
        }

        /// <summary>
        /// [プレビュー]クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            //１つのみ有効
            if (! SingleDrawObjectSelected)
            {
                return;
            }

            //ダイアログを表示
            WndAspectRatioEditor dlg = new WndAspectRatioEditor();
            // The dialog edits the selected shape directly, including its paper size.
            dlg.ShowAspectRatioEditor(_ImageEditor, SingleSelectedDrowObject);

            if(dlg.DialogResult.GetValueOrDefault(false))
            {
                // If the shape's paper size still equals the combo's item, only the preview needs
                // rebuilding. Otherwise selecting the new size fires SelectionChanged, which also
                // rebuilds it.
                if (CmbPaperSize.SelectedItem.Equals(SingleSelectedDrowObject.PaperSize))
                {
                    //変更されているか
                    SetExtractImage();
                }
                else
                {
                    //用紙の変更
                    CmbPaperSize.SelectedItem = SingleSelectedDrowObject.PaperSize;
                }

                //すべてに適用のチェックが有れば消す
                ChkApplySize.IsChecked = false;
            }
        }
        #endregion

        /// <summary>
        /// Needed because GetHbitmap creates a GDI bitmap handle that stays allocated until it is
        /// released explicitly.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// マウスが放されている場所をキャプチャーしてBitmapで返す
        /// （ルーペ機能用）
        /// </summary>
        public BitmapSource CaptureScreen(Point point)
        {

            // For example, a pointer at screen point (500, 300) is offset to (485, 285) and
            // captured as a 31 by 31 pixel square, placing the pointer at pixel (15, 15), the
            // center.
            const int TRIM_SIZE = 15;

            //放されているポイントを中心にTRIM_SIZE * 2 + 1 の大きさで切る
            point.Offset(-1 * TRIM_SIZE, -1 * TRIM_SIZE);
            Rect getRect = new Rect(point, new Size((TRIM_SIZE * 2 + 1), (TRIM_SIZE * 2 + 1)));

            using (var screenBmp = new System.Drawing.Bitmap((int)getRect.Width, (int)getRect.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (var bmpGraphics = System.Drawing.Graphics.FromImage(screenBmp))
                {
                    bmpGraphics.CopyFromScreen((int)getRect.X, (int)getRect.Y, 0, 0, screenBmp.Size);
                    IntPtr hBitmap = screenBmp.GetHbitmap();
                    try
                    {
                        // A copy is converted into a WPF BitmapSource, so the GDI handle can be
                        // released in finally even when the conversion throws.
                        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
        }

        /// <summary>
        /// AR機能による取り込み時にカメラへの接続を自動で実施する。遅延実行時のタイマーイベント
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so each Start triggers exactly one connection attempt.
            _Timer.Stop();
            ConnectToCamera();
        }

        /// <summary>
        /// カメラへ接続する（設定が存在しない場合は設定画面を表示する）
        /// </summary>
        private void ConnectToCamera()
        {
            // Without a configured URL, the settings dialog opens, then InitDisplay refreshes the
            // info text and button caption to reflect any newly entered URL.
            if (AppInfoManager.Params.CaltaLiaURL == "")
            {
                //接続先が無い状態で本処理が呼び出された場合は設定画面を開く
                DlgSettings dlgSettings = new DlgSettings();
                dlgSettings.ShowDialog(this);
                InitDisplay();
            }
            else
            {
                //接続先取得
                //取れた場合、接続可否チェック用トークン取得処理が起動する
                CameraConnectable = false;
                CaltaLiaUtils.SendPushRequest(this,
                    ()=>
                    {
                        // After success a second request is sent with empty callbacks, then the
                        // buttons are re-enabled and the window starts waiting for pushed images.
                        CaltaLiaUtils.SendPushRequest(this, () => { }, () => { });
                        CameraConnectable = true;
                        ImageResiveLoop();
                    },
                    ()=>
                    {
                        CameraConnectable = true;
                        DlgConnectingFailed dlgFailure = new DlgConnectingFailed();
                        dlgFailure.ShowDialog(Application.Current.MainWindow);
                        // Choosing retry in the failure dialog schedules another attempt 100 ms
                        // later through the timer, instead of calling ConnectToCamera recursively
                        // from inside the callback.
                        if(dlgFailure.ResultAction == DlgConnectingFailed.Action.Retry)
                        {
                            _Timer.Start();
                        }
                    });
            }
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            ConnectToCamera();
        }

        private void BtnAction_Click(object sender, RoutedEventArgs e)
        {
            ConnectToCamera();
        }

        /// <summary>
        /// [最後の写真取得]ボタンのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetImage_Click(object sender, RoutedEventArgs e)
        {
            var filePath = WndImageDownloader.DownloadFirstImage(this);
            // A path with no existing file, for example after a failed download, loads nothing and
            // records no event.
            if (File.Exists(filePath))
            {
                LoadReceivedImageFile(filePath);

                //GA（オンデマンド受信）
                string lblAttr = Common.GetLabelAttr(this);
                GoogleAnalyticsApi.TrackEvent(lblAttr, "スマホから取得", "最後の一枚",
                    lblAttr);

            }
        }

        /// <summary>
        /// サムネイルイメージリストの表示切替
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnImageList_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the thumbnail list between shown and hidden.
            if (LstCaltaLiaImageList.Visibility == Visibility.Visible)
            {
                LstCaltaLiaImageList.HideImageList();
            }
            else
            {
                LstCaltaLiaImageList.ShowImageList();
            }
        }

        /// <summary>
        /// LstCaltaLiaImageListにてサムネイルがダブルクリックされた場合のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LstCaltaLiaImageList_ThumbnailSelected(object sender, CaltaLiaThumbnail e)
        {
            //一覧を閉じる
            BtnImageList_Click(BtnImageList, null);

            //カメラのコンテンツを1件取得する
            string filePath = WndImageDownloader.DownloadImage(this, e.FileId);
            if (File.Exists(filePath))
            {
                LoadReceivedImageFile(filePath);

                //GA（オンデマンド受信）
                string lblAttr = Common.GetLabelAttr(this);
                GoogleAnalyticsApi.TrackEvent(lblAttr, "スマホから取得", "一覧から取得",
                    lblAttr);
            }
        }

        /// <summary>
        /// [サイズ]任意サイズの変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PaperSize_TextChanged(object sender, EventArgs e)
        {
            //テキストボックスが変更された時は最後のアイテムとして扱う

            //対象図形の用紙サイズを一旦クリアする
            List<ExtractObject> targetObjects = new List<ExtractObject>();
            if (ChkApplySize.IsChecked.GetValueOrDefault(false))
            {
                //すべての図形
                targetObjects = _ExtractObjects;
            }
            else
            {
                //選択済み図形のみ更新            
                targetObjects = _ExtractObjects.Where(x => x.Selected).ToList();
            }
            // Each target shape first gets a fresh ParamPaperSize and then the shared last list
            // entry. That entry is updated in place, so every shape already referencing it also
            // sees the new dimensions.
            targetObjects.ForEach(x => x.PaperSize = new ParamPaperSize());

            //反映
            ParamPaperSize paperSize = ParameterManager.Params.PaperSize.Last();
            paperSize.Height = TxtHeight.TxtValue.Text.ToDoubleDef(0);
            paperSize.Width = TxtWidth.TxtValue.Text.ToDoubleDef(0);
            targetObjects.ForEach(x => x.PaperSize = paperSize);
            // ParameterManager.Params refills the last entry from these settings on every read
            // (the combo switch below reads it), so they take the new size first.
            Properties.Settings.Default.CustomPaperHeight = paperSize.Height;
            Properties.Settings.Default.CustomPaperWidth = paperSize.Width;

            //操作アイテムの切替
            CmbPaperSize.SelectedIndex = CmbPaperSize.Items.Count - 1;

            //画像の切替
            SetExtractImage();

            //変更された直前のデータをセーブ
            Properties.Settings.Default.Save();
        }

        private void BtnRotate90_Click(object sender, RoutedEventArgs e)
        {
            RotateImage(Rotate.Rotate90);
        }

        private void BtnRotate270_Click(object sender, RoutedEventArgs e)
        {
            RotateImage(Rotate.Rotate270);
        }

        /// <summary>
        /// 画像の回転処理
        /// </summary>
        /// <param name="rotate"></param>
        private async void RotateImage(Rotate rotate)
        {
            if(_ExtractObjects.Count > 0)
            {
                // SetDisplayImage clears every shape after rotating, so the user must confirm when
                // shapes exist.
                MessageBoxResult result = MessageBox.Show("図形がクリアされます。よろしいですか？","回転", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if(result != MessageBoxResult.OK)
                {
                    return;  //キャンセル
                }
            }

            //画像処理のキャッシュをクリア
            _ImageEditor.ClearRecognizedObjectCandidates();
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.Wait;

            bool ret = false;
            // The rotation runs under a progress dialog, and the result flag is read only after
            // Run returns.
            DlgProgress.Run(this, prog =>
                {
                    ret = _ImageEditor.RotateImage(rotate);
                }, true);
            // The cursor is restored whether the rotation succeeded or failed.
            this.Cursor = cursor;
            if (ret)
            {
                //画像を再度出力
                SetDisplayImage(_ImageEditor.GetCurrentDispImage());
            }
            else
            {
                MessageBox.Show("画像の回転に失敗しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnHowto_Click(object sender, RoutedEventArgs e)
        {
            // The help page address comes from the settings and opens through the shell's default
            // handler.
            System.Diagnostics.Process.Start(Properties.Settings.Default.HowtoPageURL);
        }

        /// <summary>
        /// ウィンドウのロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppInfoManager.Params.Default_PPRSIZE > 0)
            {
                // Only values above zero are applied, and the setting is reset to 0 so that it
                // affects just this one opening.
                CmbPaperSize.SelectedIndex = AppInfoManager.Params.Default_PPRSIZE;
                AppInfoManager.Params.Default_PPRSIZE = 0; // 一度使用したら0にしておく
            }
            if(AppInfoManager.Params.Default_RPARAM > 0)
            {
                // In edit mode the first image was already displayed before the window loaded, so
                // these recognition settings take effect from the next SetDisplayImage call, for
                // example after OK, Skip or a rotation.
                _ImageEditor.LastRecognitionParamIndex =  AppInfoManager.Params.Default_RPARAM;
            }
            if (AppInfoManager.Params.Mode_REV)
            {
                _ImageEditor.LastReverseParameter = AppInfoManager.Params.Mode_REV;
            }
        }
    }
}
