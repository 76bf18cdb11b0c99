/*
 * Lets the user pick a Dropbox folder, lists its files whose extensions appear in the
 * ImportFileKind setting, and downloads the ticked ones into the temporary folder so
 * ContentsManager can load them. Switching to the Dropbox tab connects and, if needed, authorizes.
 * The folder button then opens the folder picker and fills the file list. Ticking checkboxes
 * enables the receive button, and receiving downloads the files one by one. The shared
 * _DropboxClient must be connected before any folder, list, thumbnail or download call.
 */
using Dropbox.Api;
using Dropbox.Api.Files;
using Dropbox.Api.Users;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;
using ElriVia;
using JalsaLia;
using JalsaLia.WPF;
using NoticeBoard.Type;
using FennoTo.Classes;

namespace FennoTo
{
	/// <summary>
	/// DlgImportFromCloud.xaml の相互作用ロジック
	/// </summary>
	[Label("クラウドから読み込みダイアログ")]
	public partial class DlgImportFromCloud : BaseWindow
	{
		#region 変数

		/// <summary>
		/// Replaced after a fresh authorization. The folder picker, the listing, thumbnails and
		/// downloads all use it.
		/// </summary>
		private DropboxClient _DropboxClient;
		/// <summary>
		/// Null until the first listing finishes. It is also the list bound to LstDropboxFiles, so
		/// ticks on items are read from here.
		/// </summary>
		private List<DropboxFile> _DropboxFiles;
		/// <summary>
		/// True while downloading, so that Window_Closing refuses to close the dialog.
		/// </summary>
		private bool _Sending = false;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DlgImportFromCloud()
		{
			InitializeComponent();
		}

		#region ボタンイベント

		/// <summary>
		/// 読み込み元を選択ボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnFolderSelectDB_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new DlgSelectDBFolder(_DropboxClient);
			dlg.ShowDialog(this);
			// Tag keeps the raw Dropbox path for listing, while Text adds a prefix for display,
			// e.g. "/Docs" shows "Dropbox/Docs".
			LblFolder.Tag = dlg.SelectedFolder;
			LblFolder.Text = "Dropbox" + dlg.SelectedFolder;
			LblFolder.ToolTip = LblFolder.Text;
			LoadDropboxFileList();
		}

		#endregion

		#region その他コントロールイベント

		/// <summary>
		/// Dropboxタブへの切り替え処理
		/// </summary>
		private async void InitDropbox()
		{
			// The receive button stays disabled until a checkbox is ticked; the folder button
			// waits for a confirmed connection.
			BtnReseiveDB.IsEnabled = false;
			BtnFolderSelectDB.IsEnabled = false;

			_DropboxClient = OAuth.DropboxAuth.StandardConnect();
			FullAccount user = null;

			try
			{
				// A failed account query is swallowed, so user stays null and the authorization
				// branch below runs.
				user = await _DropboxClient.Users.GetCurrentAccountAsync();
			}
			catch
			{
			}

			if (user == null)
			{
				MessageBox.Show(this, "Dropboxへのアクセスが許可されていません。\n次の画面の指示に従って、アクセス許可を与えてください。", "クラウドから読み込み");

				if (OAuth.DropboxAuth.DoAuth(this))
				{
					// Authorization reported as done but with no stored token is treated as a
					// refusal.
					if (string.IsNullOrEmpty(Properties.Settings.Default.DropboxToken))
					{
						MessageBox.Show(this, "Dropboxへのアクセスが拒否されました。", "クラウドから読み込み");
						return;
					}
					// Reconnect so the client uses the newly stored token.
					_DropboxClient = OAuth.DropboxAuth.StandardConnect();
				}
				else
				{
					return;
				}
			}

			BtnFolderSelectDB.IsEnabled = true;
		}

		/// <summary>
		/// Dropboxファイルリストを読み込む
		/// </summary>
		private async void LoadDropboxFileList()
		{
			var path = LblFolder.Tag.ToStrDef("");

			DlgProgress.Run(this, async (prog) =>
			{
				// Each setting entry must be lowercase with a leading dot and no spaces, e.g.
				// ".txt" matches "Memo.TXT".
				var exts = Properties.Settings.Default.ImportFileKind.Split(',');
				var list = await _DropboxClient.Files.ListFolderAsync(path,
					false, false, false, false, true, null, null, null);
				_DropboxFiles = new List<DropboxFile>();
				foreach (var entry in list.Entries)
				{
					if (entry.IsFile && exts.Contains(Path.GetExtension(entry.Name.ToLower())))
					{
						_DropboxFiles.Add(new DropboxFile(entry.Name, entry.PathLower));
					}
				}

				// The binding and closing the progress dialog must run on the UI thread; setting
				// prog.DialogResult ends the progress dialog.
				Dispatcher.Invoke(() =>
				{
					LstDropboxFiles.ItemsSource = _DropboxFiles;
					prog.DialogResult = true;
				});
			}, false);
		}

		/// <summary>
		/// Evernoteタブへの切り替え処理
		/// </summary>
		private void InitEvernote()
		{
		}

		/// <summary>
		/// クラウドタブチェンジイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TabCloud_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cursor = Cursor;
			Cursor = Cursors.Wait;
			switch ((TabCloud.SelectedItem as TabItem).Name)
			{
				case "TabDropbox":
					InitDropbox();
					break;
				case "TabEvernote":
					InitEvernote();
					break;
			}
			// A SelectedIndex of -1 (no tab) is never saved, and the settings are written only
			// when the index changes.
			if (Properties.Settings.Default.DefaultExportCloud != TabCloud.SelectedIndex && TabCloud.SelectedIndex >= 0)
			{
				Properties.Settings.Default.DefaultExportCloud = TabCloud.SelectedIndex;
				Properties.Settings.Default.Save();
			}
			Cursor = cursor;
		}

		/// <summary>
		/// Thumbnails are fetched per item as its container loads, not all at listing time.
		/// </summary>
		private void LstDropboxFiles_ItemLoaded(object sender, RoutedEventArgs e)
		{
			var fileInfo = (sender as ListViewItem).Content as DropboxFile;
			fileInfo.LoadThumbnail(_DropboxClient);
		}

		/// <summary>
		/// Hyperlikイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.AbsoluteUri);
			e.Handled = true;
		}

		/// <summary>
		/// 送信モード変更処理
		/// </summary>
		/// <param name="sending">trueにすると送信モードに、falseにすると通常モードになります。</param>
		private void SendingMode(bool sending)
		{
			_Sending = sending;
			if (sending)
			{
				TabCloud.IsEnabled = false;
				ProgressBar1.IsIndeterminate = true;
				PnlProgress.Visibility = Visibility.Visible;
			}
			else
			{
				ProgressBar1.IsIndeterminate = false;
				PnlProgress.Visibility = Visibility.Collapsed;
				TabCloud.IsEnabled = true;
			}
		}

		/// <summary>
		/// Dropbox読み込みボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void BtnReseiveDB_Click(object sender, RoutedEventArgs e)
		{
			SendingMode(true);

			// Only ticked entries are downloaded, sequentially, each awaited before the next.
			foreach (var file in LstDropboxFiles.ItemsSource)
			{
				var f = file as DropboxFile;
				if (!f.Selected)
					continue;
				var filePath = f.FilePath;
				try
				{
					using (var download = await _DropboxClient.Files.DownloadAsync(filePath))
					{
						// Slashes become backslashes so GetFileName takes the last segment, e.g.
						// "/docs/a.txt" gives "a.txt" in the temporary folder; a file with the
						// same name there is overwritten.
						var tempFilePath = Path.Combine(ContentsManager.GetTemporaryFolderPath(), Path.GetFileName(filePath.Replace("/", @"\")));
						byte[] fileData = await download.GetContentAsByteArrayAsync();
						using (var stream = File.Create(tempFilePath, fileData.Length))
						{
							stream.Write(fileData, 0, fileData.Length);
						}
						ContentsManager.Contents.LoadContetnsData(new string[] { tempFilePath });
					}
				}
				catch (Exception ex)
				{
					// A failure is reported for that file and the loop goes on with the rest.
					MessageBox.Show($"ダウンロードに失敗しました。\r\n\r\nファイル名:{filePath}\r\n\r\nエラー内容:\r\n{ex.Message}", "クラウドから読み込み",
						MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			SendingMode(false);
			MessageBox.Show(this, "Dropboxからの読み込みが完了しました。", "クラウドから読み込み");
			// The dialog closes with a true result even if some downloads failed.
			DialogResult = true;
		}

		/// <summary>
		/// EverNote読み込みボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnReseiveEN_Click(object sender, RoutedEventArgs e)
		{
		}

		private void CmbNotebookListEN_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void LstDropboxFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles, so without this the list's selection would reach
			// TabCloud_SelectionChanged and rerun InitDropbox.
			e.Handled = true;
		}

		/// <summary>
		/// ダイアログが閉じられるときのイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			//送信処理中ならキャンセルします。
			if (_Sending)
				e.Cancel = true;
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			// The receive button is enabled only while at least one listed file is ticked.
			BtnReseiveDB.IsEnabled = _DropboxFiles.Where(x => x.Selected).Any();
		}
		#endregion
	}


}
