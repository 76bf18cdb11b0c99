/*
 * Asks for a new connection name and closes with true only when the trimmed text is non-empty and
 * no existing connection already uses it; F1 opens the help file.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FennoTo.Classes;
using FennoTo.Properties;

namespace FennoTo {
	public partial class DlgConnectionName : Window
	{
		public DlgConnectionName()
		{
			InitializeComponent();
			TxtConnectionName.Focus();
		}

		#region <<<イベントハンドラ>>>

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void BtnOK_Click(object sender, RoutedEventArgs e)
		{
			var name = TxtConnectionName.Text.Trim();
			if (name == "") return;

			//同じ接続名が存在したら中止
			if (ConnectionManager.Connection.Connections.Where(x => x.Name == name).Any()) {
				MessageBox.Show(Properties.Resources.既に同じ接続名が使用されています);
				return;
			}

			//OK
			this.DialogResult = true;
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			//ヘルプ
			if (e.Key == Key.F1) {
				// The help file path is the executable's path with its extension swapped to chm.
				var name = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
				System.Windows.Forms.Help.ShowHelp(null, name);
			}
		}

		#endregion


	}
}
