/*
 * Wraps TxtValue as a numeric entry box whose keyboard and mouse-wheel input is held to the
 * MinValue to MaxValue range and to DecimalDigit decimals. Values set on the Text dependency
 * property are pushed into the box while ChangeFromOutside is raised, so only edits made in the
 * box itself fire the outward TextChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalsaLia;

namespace FennoTo.Controls
{
    /// <summary>
    /// PaperSize.xaml の相互作用ロジック
    /// </summary>
    public partial class PaperSize : UserControl
    {
        #region イベント定義
        //外部に発生させるイベント
        public event EventHandler<EventArgs> TextChanged;

        //イベントを発生させるメソッド
        [System.ComponentModel.Browsable(true)]
        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }
        #endregion

        #region 依存プロパティ定義
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// BindsTwoWayByDefault makes bindings on Text two-way without a Mode; the default value is
        /// the string "Text".
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text),
                typeof(string),
                typeof(PaperSize),
                new FrameworkPropertyMetadata(
                    "Text",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnTextChanged
                )
        );

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is PaperSize sender)
            {
                // The flag stays set only while the box is written, so TxtValue_TextChanged skips
                // raising the event for this update.
                sender.ChangeFromOutside = true;
                sender.TxtValue.Text = (string)e.NewValue;
                sender.ChangeFromOutside = false;
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PaperSize()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 外部から依存プロパティを変更したか？（イベント抑止のため）
        /// </summary>
        private bool ChangeFromOutside { get; set; }

        /// <summary>
        /// 最大値
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// 最小値
        /// </summary>
        public int MinValue { get; set; }

        /// <summary>
        /// 小数点以下の桁数
        /// </summary>
        public int DecimalDigit { get; set; }

        /// <summary>
        /// 用途 : マウスホイールによるデータの変更
        /// </summary>
        private void TxtValue_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!TxtValue.IsFocused)
            {
                return;
            }

            double value = TxtValue.Text.ToDoubleDef(0);
            if (e.Delta > 0)
            {
                value++;
            }
            else
            {
                value--;
            }
            TxtValue.Text = ValidateValue(value).ToString();
        }

        /// <summary>
        /// 用途 : キーボード入力による入力値制限[浮動小数点数]
        /// </summary>
        private void TxtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Builds the text as it would read after the input replaces the current selection.
            string newText = TxtValue.Text.Substring(0, TxtValue.SelectionStart);
            newText += e.Text;
            newText += TxtValue.Text.Substring(TxtValue.SelectionStart + TxtValue.SelectionLength);

            // Using MinValue - 1 as the default puts unparsable text below the range, so
            // ValidateValue changes it and the input is refused. With MinValue 0, MaxValue 100 and
            // DecimalDigit 1, typing "4" after "12.3" gives 12.34, which rounds to 12.3, so the
            // keystroke is rejected.
            double value = newText.ToDoubleDef(MinValue - 1);
            e.Handled = (ValidateValue(value) == value) ? false : true;
        }

        private double ValidateValue(double inValue)
        {
            // Checks run in the order max, min, rounding. MaxValue and MinValue default to 0, so
            // unless they are set every value becomes 0. Math.Round rounds midpoints to even, so
            // 2.25 with one digit gives 2.2.
            if (inValue > MaxValue)
            {
                return MaxValue; // > Maximumは Maximum
            }
            else if (inValue < MinValue)
            {
                return MinValue; // < Minimumは Minimum
            }
            else if (inValue != Math.Round(inValue, DecimalDigit))
            {
                return Math.Round(inValue, DecimalDigit); // 小数点以下の桁数
            }
            else
            {
                return inValue;
            }
        }

        private void TxtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!ChangeFromOutside)
            {
                // Subscribers receive null as the event argument, and Text itself is not updated
                // from this handler.
                OnTextChanged(null);
            }
        }
    }
}
