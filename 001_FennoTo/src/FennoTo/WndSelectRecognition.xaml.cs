/*
 * Lets the user pick one of the ImageEditor's automatic recognition candidates from a thumbnail
 * list. GetRecognizedObject binds the candidate list and blocks in ShowDialog. On OK or a
 * double-click it returns the selected candidate and stores its index and the reverse flag on the
 * editor; otherwise it returns null. Each thumbnail panel draws its candidate's DrawObjects when
 * loaded, and those drawings are removed before recognition runs again and when the window closes.
 * Toggling the reverse check box clears the candidates and reruns recognition, rebinding the list
 * when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;
using FennoTo.Properties;
using JalsaLia.Draw;


namespace FennoTo
{
    /// <summary>
    /// WndSelectRecognition.xaml の相互作用ロジック
    /// </summary>
    [Label("自動検出画面")]
    public partial class WndSelectRecognition : BaseWindow
    {

        /// <summary>
        /// 編集中のEditorを保持しておく場所
        /// </summary>
        private ImageEditor _ImageEditor = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public WndSelectRecognition() 
        {
            InitializeComponent();

            // No item is selected yet, so OK starts disabled; LstThumbnail_SelectionChanged keeps
            // it in step with the selection.
            BtnOK.IsEnabled = HasSelectedItem;
        }

        private bool HasSelectedItem
        {
            get
            {
                return this.LstThumbnail.SelectedIndex >= 0;
            }
        }

        /// <summary>
        /// 選択された画像基準枠を取得
        /// </summary>
        /// <returns></returns>
        public RecognizedObject GetRecognizedObject(ImageEditor editer)
        {
            _ImageEditor = editer;
            ChkHanten.IsChecked = _ImageEditor.LastReverseParameter;
            this.DataContext = editer.RecognizedObjectCandidates;
            ShowDialog();

            RecognizedObject recognizedObject = null;
            // A window closed without OK leaves DialogResult null, which counts as cancel.
            if ((DialogResult ?? false) == true)
            {
                recognizedObject = (RecognizedObject)this.LstThumbnail.SelectedItem;
                // The editor keeps the chosen index and reverse setting only when the dialog is
                // accepted.
                _ImageEditor.LastRecognitionParamIndex = LstThumbnail.SelectedIndex;
                _ImageEditor.LastReverseParameter = ChkHanten.IsChecked ?? false;
            }
            return recognizedObject;
        }

        /// <summary>
        /// 一枚も選択されていないとき、何も処理しない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (HasSelectedItem)
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// 任意の位置の自動検出結果が選択変更された場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LstThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 自動検出結果が選択されていない場合はOKボタンを無効化
            BtnOK.IsEnabled = HasSelectedItem;
        }

        private void LstThumbnailItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ends the dialog as accepted; GetRecognizedObject then takes whatever
            // LstThumbnail.SelectedItem is at that moment.
            DialogResult = true;
        }

        private void DockPanel_Loaded_1(object sender, RoutedEventArgs e)
        {
            var panel = sender as Panel;

            // The panel's Tag carries the candidate it shows, and each drawing is scaled against
            // the original image's height and width.
            var recognizedObject = panel.Tag as RecognizedObject;

            // 原稿の四隅に番号を表示する
            foreach (var drawObject in recognizedObject.DrawObjects)
            {
                drawObject.Display(recognizedObject.OriginalImageHeight, recognizedObject.OriginalImageWidth, panel);
            }
        }

        /// <summary>
        /// Called before recognition reruns and on close, so the drawings added in
        /// DockPanel_Loaded_1 are removed from their panels.
        /// </summary>
        private void RemoveRecognizedObjects()
        {
            var list = this.DataContext as List<RecognizedObject>;

            foreach (var item in list)
            {
                item.DrawObjects.ForEach(x => x.RemoveObject());
            }
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            RemoveRecognizedObjects();
        }

        private void ChkHanten_Click(object sender, RoutedEventArgs e)
        {
            RemoveRecognizedObjects();
            // 裏表を反転した場合は、自動認識処理を再度行う。

            _ImageEditor.ClearRecognizedObjectCandidates(); //一度、このイメージの検出結果をクリア

            //認識中のプログレスバー表示
            PnlProgress.Visibility = Visibility.Visible;

            // Uses the new check box state; the first callback runs when recognition completes,
            // and the second reports progress as an index and a total.
            _ImageEditor.DoRecognition(this,
                ChkHanten.IsChecked ?? false,
                () =>
                {
                    //認識中のプログレスバー非表示
                    PnlProgress.Visibility = Visibility.Collapsed;

                    //改めて一覧を表示しなおす
                    DataContext = _ImageEditor.RecognizedObjectCandidates;
                },
                (idx, total)=>
                {
                    PrgRecognition.Value = idx;
                    PrgRecognition.Maximum = total;
                });
        }
    }
}
