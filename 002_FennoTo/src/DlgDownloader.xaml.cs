/*
 * Runs a download for the current connection and content kind while two progress bars track the
 * overall count and the current file. The constructor resets the progress values, pumps the
 * dispatcher once, and then binds the bars to ContentManager.Content. The download starts only
 * after the window first renders, and its callback closes the window with true. An idle-time
 * handler refreshes the text labels, and closing the window by any route aborts the download.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using FennoTo.Classes;
using FennoTo.Properties;

namespace FennoTo
{
	/// <summary>
	/// DlgDownloader.xaml の相互作用ロジック
	/// </summary>
	public partial class DlgDownloader : Window {
		public DlgDownloader()
		{
			InitializeComponent();
			ComponentDispatcher.ThreadIdle += this.ComponentDispatcher_ThreadIdle;

			//-----------------------

			//現在の接続情報
			TxtCurrentConnection.Text = string.Format("{0}：{1}：{2}", Properties.Resources.接続先, ConnectionManager.Connection.CurrentConnection.Url, ContentManager.GetContentKindString(ContentManager.Content.CurrentKind));

			ContentManager.Content.InitProgressValues();
			// Runs queued dispatcher work down to Background priority before continuing.
			DoEvents();

			//---------------
			this.DataContext = ContentManager.Content;

			//バインド
			PrgTotal.SetBinding(RangeBase.MinimumProperty, new Binding("Minimum_PrgTotal"));
			PrgTotal.SetBinding(RangeBase.MaximumProperty, new Binding("Maximum_PrgTotal"));
			PrgTotal.SetBinding(RangeBase.ValueProperty, new Binding("Value_PrgTotal"));

			PrgFile.SetBinding(RangeBase.MinimumProperty, new Binding("Minimum_PrgFile"));
			PrgFile.SetBinding(RangeBase.MaximumProperty, new Binding("Maximum_PrgFile"));
			PrgFile.SetBinding(RangeBase.ValueProperty, new Binding("Value_PrgFile"));
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			//ダウンロード開始
			ContentManager.Content.DoDownload(() => {
				if (!CooperativeManager.Target.Available)
				{
					MessageBox.Show(Properties.Resources.ダウンロードが完了しました, Properties.Resources.ダウンロード);
				}
				// Setting DialogResult closes the window, which also fires Window_Closed and its
				// AbortDownload call.
				DialogResult = true;
			}, 0);
		}

		private void ComponentDispatcher_ThreadIdle(object sender, EventArgs e)
		{
			LblTotal.Content = string.Format("{0}{2} / {1}{2}", ContentManager.Content.Value_PrgTotal, ContentManager.Content.Maximum_PrgTotal, Properties.Resources.点);
			// File sizes are shown in kilobytes: 1536000 bytes becomes 1,500kB with the n0
			// thousands separator.
			LblFile.Content = string.Format("{0:n0}kB / {1:n0}kB", ContentManager.Content.Value_PrgFile / 1024d, ContentManager.Content.Maximum_PrgFile / 1024d);
		}

		public void DoEvents()
		{
			var frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(this.ExitFrames), frame);
			// PushFrame runs a nested message loop until ExitFrames, queued at Background
			// priority, clears Continue, so higher-priority items queued earlier run first.
			Dispatcher.PushFrame(frame);
		}

		public object ExitFrames(object frames)
		{
			((DispatcherFrame)frames).Continue = false;
			return null;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// ThreadIdle is a static event, so without this the handler would keep the closed
			// window referenced and keep updating its labels.
			ComponentDispatcher.ThreadIdle -= this.ComponentDispatcher_ThreadIdle;

			//ダウンロードを中止する
			ContentManager.Content.AbortDownload(false);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Properties.Resources.ダウンロードをキャンセルします, Properties.Resources.ダウンロード, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				// Closing with false fires Window_Closed, which aborts the download.
				this.DialogResult = false;
			}
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			//ヘルプ
			if (e.Key == Key.F1)
			{
				var name = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
				System.Windows.Forms.Help.ShowHelp(null, name);
			}
		}
	}
}
