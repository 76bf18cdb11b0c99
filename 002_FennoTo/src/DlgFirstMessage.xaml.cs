/*
 * Shows a message and closes with true from the edit button or with false from the close button.
 */
using System.Windows;
using FennoTo.Classes;

namespace FennoTo {
	public partial class DlgFirstMessage : Window {
		public DlgFirstMessage()
		{
			InitializeComponent();
		}

		#region <<<イベントハンドラ>>>

		private void BtnClose_Click(object sender, RoutedEventArgs e) {
			DialogResult = false;
		}

		private void BtnEdit_Click(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}

		#endregion
	}
}
