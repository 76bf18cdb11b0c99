/*
 * Reports a failed connection by showing the device name with the host and port from its URL and
 * its password, and records the button the user chose in ResultAction.
 */
using System;
using System.Windows;
using FennoTo.Classes;
using FennoTo.Properties;

namespace FennoTo {
	public partial class DlgConnectingFailed : Window
	{
		private Connection _connection = null;

		public DlgConnectingFailed(Connection connection)
		{
			InitializeComponent();

			// Throws UriFormatException if the stored Url is not an absolute URI.
			var uri = new Uri(connection.Url);

			LblDeviceName.Text = connection.Name;
			LblConnectionInfo.Text = string.Format("{0}：{1}\n{2}：{3}\n{4}：{5}", Properties.Resources.IPアドレス, uri.Host, Properties.Resources.ポート番号, uri.Port, Properties.Resources.合言葉, connection.Password);

			_connection = connection;
		}

		#region<<<列挙型定義>>>

		public enum Action
		{
			Retry,
			Edit,
			Close
		}

		#endregion

		#region <<<プロパティ>>>
		/// <summary>
		/// Retry is the enum's zero value, so callers read Retry if the window closes without any
		/// button being pressed.
		/// </summary>
		public Action ResultAction { get; set; }
		#endregion

		private void BtnEdit_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Edit;
			var dlg = new DlgSettings();
			dlg.Owner = this;
			dlg.ShowDialog();
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Close;
			this.DialogResult = false;
		}

		private void BtnRetry_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Retry;
			this.DialogResult = true;
		}
	}
}
