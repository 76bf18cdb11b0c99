/*
 * Lets the user upload files, dropped onto the window or picked in a file dialog, and shows upload
 * progress. The window takes ContentManager.Content as its DataContext and binds both progress
 * bars to it; an idle-time handler redraws the text counters from the same values. DoUpload sorts
 * out unsupported files with the user, swaps the drop area for the progress area and starts the
 * shared upload. Closing the window unhooks the idle handler and aborts the upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FennoTo.Classes;
using System.Windows.Interop;
using System.IO;
using Microsoft.Win32;
using System.Windows.Input;
using System.ComponentModel;

namespace FennoTo
{
    /// <summary>
    /// DlgUploader.xaml の相互作用ロジック
    /// </summary>
    public partial class DlgUploader : Window
    {

        /// <summary>
        /// アップロード画面。
        /// </summary>
        public DlgUploader()
        {
            InitializeComponent();

            // ThreadIdle is a static event, so it keeps this window reachable until Window_Closing
            // removes the handler.
            ComponentDispatcher.ThreadIdle += new EventHandler(ComponentDispatcher_ThreadIdle);

            // Progress values are reset before they are bound, so the bars do not show leftovers
            // from an earlier upload.
            ContentManager.Content.InitProgressValues();

            DataContext = ContentManager.Content;

            TxtCurrentConnection.Text = String.Format("{0}：{1}", Properties.Resources.接続先, ConnectionManager.Connection.CurrentConnection.Name);

            // These bindings name their paths as strings and resolve against the DataContext set
            // above; a renamed property on the content object only breaks them silently at
            // runtime.
            PrgTotal.SetBinding(ProgressBar.MinimumProperty, new System.Windows.Data.Binding("Minimum_PrgTotal"));
            PrgTotal.SetBinding(ProgressBar.MaximumProperty, new System.Windows.Data.Binding("Maximum_PrgTotal"));
            PrgTotal.SetBinding(ProgressBar.ValueProperty, new System.Windows.Data.Binding("Value_PrgTotal"));

            PrgFile.SetBinding(ProgressBar.MinimumProperty, new System.Windows.Data.Binding("Minimum_PrgFile"));
            PrgFile.SetBinding(ProgressBar.MaximumProperty, new System.Windows.Data.Binding("Maximum_PrgFile"));
            PrgFile.SetBinding(ProgressBar.ValueProperty, new System.Windows.Data.Binding("Value_PrgFile"));

            WindowUtils.StartBlink(TxtMessage);

        }

        /// <summary>
        /// アイドル時に進捗表示を更新します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComponentDispatcher_ThreadIdle(object sender, EventArgs e)
        {
            // The idle handler is what refreshes these labels, since they are not bound. Byte
            // counts are shown in kB: a Value_PrgFile of 5120 appears as "5kB".
            LblTotal.Content = String.Format("{0}{2} / {1}{2}", ContentManager.Content.Value_PrgTotal, ContentManager.Content.Maximum_PrgTotal, Properties.Resources.点);
            LblFile.Content = String.Format("{0:n0}kB / {1:n0}kB", ContentManager.Content.Value_PrgFile / 1024d, ContentManager.Content.Maximum_PrgFile / 1024d);
        }


        public void DoUpload(String[] inFiles)
        {

            // A drag without file data arrives here as null from Border_Drop.
            if (inFiles == null)
            {
                return;
            }
            String[] sendTargetFiles = inFiles;

            // Files whose content kind is Non are collected first; when there are none, the whole
            // input goes straight to upload.
            var ngFiles = GetIgnoreUploadFiles(inFiles);
            if (ngFiles.Length > 0)
            {
                var dlg = new DlgIgnorFile(ngFiles);
                dlg.Owner = this;
                dlg.ShowDialog();
                // If the dialog is dismissed without a result, dropping is allowed again so the
                // user can try other files.
                if (dlg.DialogResult == false)
                {
                    DropArea.AllowDrop = true;
                    return;
                }

                if (dlg.ResultAction == DlgIgnorFile.Action.Continue)
                {
                    sendTargetFiles = inFiles;
                }
                else if (dlg.ResultAction == DlgIgnorFile.Action.Skip)
                {
                    // Skip sends only the supported files. If every file was unsupported, an empty
                    // array is still passed on.
                    sendTargetFiles = GetIgnoreUploadFiles(inFiles, true);
                }
                else
                {
                    return;
                }
            }

            // Dropping is turned off for the rest of the upload, so a second drop cannot start
            // another upload.
            DropArea.AllowDrop = false;
            GrdDropItem.Visibility = System.Windows.Visibility.Hidden;
            GrdProgressItem.Visibility = System.Windows.Visibility.Visible;

            // アップロードする。
            ContentManager.Content.DoUpload(sendTargetFiles, () =>
            {
                // 終了時処理
                MessageBox.Show(Properties.Resources.アップロードが完了しました, Properties.Resources.アップロード);
                Close();
            }, 0);
        }

        /// <summary>
        /// Splits files on ContentManager.GetContentKind. For {a, b} where only b is Non, the
        /// default call returns {b}, and notIgnore = true returns {a}.
        /// </summary>
        private String[] GetIgnoreUploadFiles(String[] files, bool notIgnore = false)
        {
            List<String> notAllowedFiles = new List<string>();
            List<String> allowedFiles = new List<string>();
            
            foreach (String file in files)
            {
                var kind = ContentManager.GetContentKind(file);

                if (kind == ContentManager.ContentKind.Non)
                {
                    notAllowedFiles.Add(file);
                }
                else
                {
                    allowedFiles.Add(file);
                }

            }

            if (notIgnore) return allowedFiles.ToArray();
            else return notAllowedFiles.ToArray();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal.
            ComponentDispatcher.ThreadIdle -= new EventHandler(ComponentDispatcher_ThreadIdle);
            // Runs on every close, including the close made by the completion callback.
            ContentManager.Content.AbortUpload();
        }


        private void Border_Drop(object sender, DragEventArgs e)
        {
            String[] inFiles = e.Data.GetData(DataFormats.FileDrop) as String[];

            DoUpload(inFiles);
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DropArea_DragOver(object sender, DragEventArgs e)
        {
            // The `as` cast yields null for drags that carry no file list.
            String[] inFiles = e.Data.GetData(DataFormats.FileDrop) as String[];

            if (inFiles == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            foreach (String inFile in inFiles)
            {
                // File.Exists is false for directories, so dragging a folder shows the no-drop
                // cursor.
                if (!File.Exists(inFile))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }
            }

            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        private void BtnFileSelect_Click(object sender, RoutedEventArgs e)
        {
            // Dropping stays off while the dialog is open. DoUpload decides whether it comes back
            // on after a file is chosen.
            DropArea.AllowDrop = false;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "";
            if (dialog.ShowDialog() == true)
            {
                DoUpload(dialog.FileNames);
                
            }
            else
            {
                DropArea.AllowDrop = true;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                // The help file is looked up next to the executable, with the same name: app.exe
                // becomes app.chm.
                string helpFile = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, helpFile);
            }
        }
    }
}
