/*
 * Lets the user choose where an image or PDF export goes. The choice comes back in Tag as an
 * ExportTo value, with DialogResult true. For PDF, the rate combo is filled from the PdfRate list
 * and the last used index is restored from settings. Every later valid selection is saved at once.
 */
namespace FennoTo
{
	using JalsaLia;
	using FennoTo.Classes;
	using System.Windows;
	using System.Windows.Controls;

	//	出力先選択ダイアログ
	[Label("出力先選択ダイアログ")]
	public partial class DlgExport : BaseWindow
	{
		public DlgExport(ExportFormat format)
		{
			InitializeComponent();

			switch (format)
			{
				case ExportFormat.Image:
					LblFormat.Content = "イメージファイルで書き出し";
					PnlPdfRate.Visibility = System.Windows.Visibility.Collapsed;
					break;
				case ExportFormat.Pdf:
					CmbPdfRate.ItemsSource = ParameterManager.Params.PdfRate;
					CmbPdfRate.DisplayMemberPath = "Caption";
					LblFormat.Content = "PDFで書き出し";
					PnlPdfRate.Visibility = System.Windows.Visibility.Visible;
					CmbPdfRate.SelectedIndex = Properties.Settings.Default.DefaultPdfRate;
					break;
			}
		}

		private void BtnOK_Click(object sender, RoutedEventArgs e) { }

		private void BtnFolder_Click(object sender, RoutedEventArgs e)
		{
			this.Tag = ExportTo.Folder;
			DialogResult = true;
		}

		private void BtnCloud_Click(object sender, RoutedEventArgs e)
		{
			this.Tag = ExportTo.Cloud;
			DialogResult = true;
		}

		private void CmbPdfRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Index -1 means nothing is selected, so it is never stored as the default.
			if (CmbPdfRate.SelectedIndex >= 0)
			{
				Properties.Settings.Default.DefaultPdfRate = CmbPdfRate.SelectedIndex;
				Properties.Settings.Default.Save();
			}
		}
	}
}
