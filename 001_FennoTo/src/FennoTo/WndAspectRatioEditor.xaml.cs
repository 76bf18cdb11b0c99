/*
 * Lets the user adjust how one extracted image region is output (aspect ratio, paper size,
 * rotation and effect) while watching a live preview. ShowAspectRatioEditor keeps the caller's
 * ExtractObject, clones it into a candidate, draws the first preview and blocks in ShowDialog.
 * Every control handler changes only the candidate and redraws through SetExtractImage, which asks
 * the ImageEditor for a perspective-corrected image sized by the candidate. Only BtnOK_Click
 * copies the candidate's Ratio, PaperSize, RotateIndex and Effect back, so closing the window any
 * other way leaves the caller's object unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JalsaLia;
using JalsaLia.WPF;
using FennoTo.Classes;
using FennoTo.Properties;

using static FennoTo.Classes.ParameterManager;

namespace FennoTo
{
    /// <summary>
    /// WndAspectRatio.xaml の相互作用ロジック
    /// </summary>
    [Label("選択画像詳細画面")]
    public partial class WndAspectRatioEditor : BaseWindow
    {
        /// <summary>
        /// The caller's object; its properties are written only in BtnOK_Click.
        /// </summary>
        private ExtractObject _ExtractObject = null;

        // WPF上のイメージの候補
        private ExtractObject _ExtractObjectCandidate = null;

        private ImageEditor _ImageEditer = null;

        private int _HeightCandidate = 0;

        // 最終的に選択された比率
        private double _LastRatio = 0;

        public WndAspectRatioEditor()
        {
            InitializeComponent();

            // The combo lists bind to the object returned by Params.Clone(), not to Params itself.
            this.DataContext = ParameterManager.Params.Clone();
            CmbPaperSize.SetBinding(ComboBox.ItemsSourceProperty, "PaperSize");
            CmbPaperSize.DisplayMemberPath = "Caption";

            CmbEffect.SetBinding(ComboBox.ItemsSourceProperty, "Effect");
            CmbEffect.DisplayMemberPath = "Caption";

            // The slider holds the base-10 exponent of the ratio (see
            // SldAspectRatio_ValueChanged), so these bounds are exponents, not ratios.
            SldAspectRatio.Minimum = Settings.Default.AspectRatioMinValue;
            SldAspectRatio.Maximum = Settings.Default.AspectRatioMaxValue;

            // PaperSize_TextChanged reads both boxes, so they start from the stored custom size.
            TxtHeight.Text = Settings.Default.CustomPaperHeight.ToString();
            TxtWidth.Text = Settings.Default.CustomPaperWidth.ToString();
        }

        /// <summary>
        /// ExtractObject は、動的に変わる
        /// </summary>
        /// <param name="editer"></param>
        /// <param name="extractObject"></param>
        public void ShowAspectRatioEditor(ImageEditor editer, ExtractObject extractObject)
        {
            _ExtractObject = extractObject;
            // All edits go to this clone, and the preview always renders the clone.
            _ExtractObjectCandidate = extractObject.Clone();

            _ImageEditer = editer;

            var imageSource = editer.GetPerspectiveDispImage(_ExtractObjectCandidate, _ExtractObjectCandidate.TargetHeight, _ExtractObjectCandidate.TargetWidth);
            var brush = new ImageBrush(imageSource);
            brush.Stretch = Stretch.Uniform;
            CvsDisplay.Background = brush;

            // Setting the selection here, before ShowDialog, can already raise
            // CmbPaperSize_SelectionChanged with the candidate set, which resets the slider and
            // stores the paper size in the candidate.
            CmbPaperSize.SelectedItem = _ExtractObject.PaperSize;
            CmbEffect.SelectedItem = _ExtractObject.Effect;

            ShowDialog();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            _ExtractObject.Ratio = _ExtractObjectCandidate.Ratio;
            _ExtractObject.PaperSize = _ExtractObjectCandidate.PaperSize;
            _ExtractObject.RotateIndex = _ExtractObjectCandidate.RotateIndex;
            _ExtractObject.Effect = _ExtractObjectCandidate.Effect;
            this.DialogResult = true;
        }

        private void SldAspectRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Setting Minimum and Maximum in the constructor can coerce Value and raise this event
            // before any image is loaded.
            if (_ExtractObject == null || _ImageEditer == null)
            {
                return;
            }

            // Changes are compared at two decimals: moving from 0.301 to 0.304 rounds to 0.30 both
            // times, so the second move neither recomputes nor redraws.
            double tempValue = Math.Round(e.NewValue, 2);

            if (_LastRatio == tempValue)
            {
                return;
            }

            _LastRatio = tempValue;

            // The slider value is an exponent: 0 gives ratio 1, 0.3 gives about 1.995 and -0.3
            // about 0.501; the unrounded value is used here.
            double multiValue = Math.Pow(10, e.NewValue);
            _ExtractObjectCandidate.Ratio = multiValue;

            SetExtractImage();

            CmbPaperSize.SelectedItem = _ExtractObjectCandidate.PaperSize;
        }

        /// <summary>
        /// 抽出結果の更新
        /// </summary>
        private void SetExtractImage()
        {
            try
            {
                var imageSource = this._ImageEditer.GetPerspectiveDispImage(_ExtractObjectCandidate, _ExtractObjectCandidate.TargetHeight, _ExtractObjectCandidate.TargetWidth);
                var brush = new ImageBrush(imageSource);
                brush.Stretch = Stretch.Uniform;
                CvsDisplay.Background = brush;
            }
            catch { }//何故かこのタイミングで例外が発生する場合があるため、try文をいれた。
        }

        /// <summary>
        /// 用紙サイズが変わった
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbPaperSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 読み込みの途中でこれが変更される!!
            if (_ExtractObjectCandidate != null)
            {
                // Picking a paper size resets the exponent to 0, that is, ratio 1.
                SldAspectRatio.Value = 0;
                _ExtractObjectCandidate.PaperSize = CmbPaperSize.SelectedItem as ParamPaperSize;
                SetExtractImage();
            }
        }

        /// <summary>
        /// 任意サイズの直接入力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PaperSize_TextChanged(object sender, EventArgs e)
        {
            _ExtractObjectCandidate.PaperSize = new ParamPaperSize();

            // The last entry of the shared paper size list is the one that the typed width and
            // height edit.
            ParamPaperSize lastEditablePaperSize = ParameterManager.Params.PaperSize.Last();
            lastEditablePaperSize.Height = TxtHeight.TxtValue.Text.ToDoubleDef(0);
            lastEditablePaperSize.Width = TxtWidth.TxtValue.Text.ToDoubleDef(0);
            // ParameterManager.Params refills the last entry from the settings on every read (the
            // Ratio setter at OK reads it), so the typed size goes there too.
            Settings.Default.CustomPaperHeight = lastEditablePaperSize.Height;
            Settings.Default.CustomPaperWidth = lastEditablePaperSize.Width;
            _ExtractObjectCandidate.PaperSize = lastEditablePaperSize;
            // Selects the combo's last item, which is expected to match the custom entry edited
            // above.
            CmbPaperSize.SelectedIndex = CmbPaperSize.Items.Count - 1;
            SetExtractImage();
        }

        private void BtnRotate90_Click(object sender, RoutedEventArgs e)
        {
            // Adds one step; the 180 and 270 buttons add two and three steps, and the index is not
            // wrapped here.
            _ExtractObjectCandidate.RotateIndex += 1;
            SetExtractImage();
        }

        private void BtnRotate180_Click(object sender, RoutedEventArgs e)
        {
            _ExtractObjectCandidate.RotateIndex += 2;
            SetExtractImage();
        }

        private void BtnRotate270_Click(object sender, RoutedEventArgs e)
        {
            _ExtractObjectCandidate.RotateIndex += 3;
            SetExtractImage();
        }

        private void CmbEffect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the paper size handler, this one has no null check on the candidate, so it
            // relies on the window having been opened through ShowAspectRatioEditor before the
            // effect changes.
            _ExtractObjectCandidate.Effect = (ParamEffect)CmbEffect.SelectedItem;
            SetExtractImage();
        }

        private void CmbEffect_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Marks the wheel event handled while it tunnels, so it never reaches the combo box
            // and scrolling over it cannot change the effect.
            e.Handled = true;
        }
    }
}
