/*
 * Sets the page's display language when constructed by showing the Japanese grid and collapsing
 * the English one.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoTo
{
    /// <summary>
    /// PageBlank.xaml の相互作用ロジック
    /// </summary>
    public partial class PageBlank : Page
    {
        //コンストラクタ
        public PageBlank()
        {
            //コンポーネントの初期化
            InitializeComponent();

            //日本語を表示
            Grd_ja.Visibility = System.Windows.Visibility.Visible;
            // Collapsed, unlike Hidden, keeps the English grid from taking any layout space.
            Grd_en.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
