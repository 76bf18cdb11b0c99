/*
 * Lists the bare file names of the given paths and lets the user continue, skip or cancel, storing
 * the choice in ResultAction.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System;
using System.IO;
using JalsaLia;

namespace FennoTo
{
	public partial class DlgIgnorFile : Window
	{
		//--------------------------------------------


		#region<<<列挙型定義>>>
		public enum Action {
			Continue,
			Skip,
			Cancel
		}
		#endregion

		#region <<<プロパティ>>>
		/// <summary>
		/// Holds Continue, the enum's zero value, when the window is closed without any button
		/// being pressed.
		/// </summary>
		public Action ResultAction { get; set; }
		#endregion

		public DlgIgnorFile(string [] files) {
			InitializeComponent();

			//重複ファイルを表示する
			var filenames = new List<string>();
			foreach (var file in files)
			{
				// GetFileName drops the directory, so two paths that share a file name appear
				// twice in the list.
				filenames.Add(Path.GetFileName(file));
			}
			ListIgnoreFile.ItemsSource = filenames.ToArray();
		}

		#region <<<イベントハンドラ>>>

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Cancel;
			//ダウンロードを中止する
			this.DialogResult = false;
		}

		private void BtnSkip_Click(object sender, RoutedEventArgs e)
		{
			// Skip and Continue both close with true, so callers must read ResultAction to tell
			// them apart.
			ResultAction = Action.Skip;
			//ダウンロード続行
			this.DialogResult = true;
		}

		private void BtnContinue_Click(object sender, RoutedEventArgs e)
		{
			ResultAction = Action.Continue;
			//ダウンロードを続行する
			this.DialogResult = true;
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
		#endregion
	}
}
