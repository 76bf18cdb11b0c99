/*
 * Shows the failed-connection dialog, listing the host, port and password from the configured
 * server URL and parameters. The caller reads the user's choice from ResultAction and
 * DialogResult: Retry returns true, Close returns false. Edit opens the settings dialog over this
 * one without closing it.
 */
using System;

namespace FennoTo
{
	using Classes;
	using JalsaLia;
	using JalsaLia.WPF;
	using Properties;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Effects;

	[Label("不接続ダイアログ")]
	public partial class DlgConnectingFailed : BaseWindow
	{
		public enum Action
		{
			Retry,
			Edit,
			Close
		}
		public DlgConnectingFailed()
		{
			InitializeComponent();

			// The host and port are read back from the stored URL; with no explicit port, Uri
			// reports the scheme's default port.
			Uri url = new Uri(AppInfoManager.Params.CaltaLiaURL);
			LblConnectionInfo.Text = string.Format(
				"{0}：{1}\n{2}：{3}\n{4}：{5}",
				Properties.Resources.IPアドレス,
				url.Host,
				Properties.Resources.ポート番号,
				url.Port,
				Properties.Resources.合言葉,
				AppInfoManager.Params.CaltaLiaPassword
			);

		}
		/// <summary>
		/// Starts as Retry, the enum's zero value, and only Retry and Close set it.
		/// </summary>
		public Action ResultAction { get; set; }

		private void BtnEdit_Click(object sender, RoutedEventArgs e)
		{
			DlgSettings dlg = new DlgSettings();
			dlg.ShowDialog(this);
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Close;
			DialogResult = false;
		}

		private void BtnRetry_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Retry;
			DialogResult = true;
		}
	}
}
