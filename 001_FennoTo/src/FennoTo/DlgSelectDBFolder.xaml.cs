/*
 * Picks a Dropbox folder: lists the subfolders of the current folder, a double-click opens one
 * ("..", the parent), OK takes the current folder. SelectedFolder is "" for the root, else
 * "/a/b", and stays as it was when the dialog is cancelled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dropbox.Api;
using JalsaLia;

namespace FennoTo
{
    [Label("Dropboxフォルダ選択ダイアログ")]
    public partial class DlgSelectDBFolder : BaseWindow
    {
        private const string Parent = "..";
        private readonly DropboxClient _Client;
        private string _Current = "";

        public string SelectedFolder { get; private set; } = "";

        public DlgSelectDBFolder(DropboxClient client)
        {
            InitializeComponent();
            _Client = client;
        }

        private async void ShowFolder(string path)
        {
            try
            {
                var list = await _Client.Files.ListFolderAsync(path);
                _Current = path;
                LblCurrent.Text = "Dropbox" + (path == "" ? "/" : path);
                var names = list.Entries.Where(x => x.IsFolder).Select(x => x.Name).OrderBy(x => x).ToList();
                if (path != "")
                    names.Insert(0, Parent);
                LstFolders.ItemsSource = names;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowFolder(_Current);
        }

        private void LstFolders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var name = LstFolders.SelectedItem as string;
            if (name == null)
                return;
            ShowFolder(name == Parent ? _Current.Substring(0, _Current.LastIndexOf('/')) : _Current + "/" + name);
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            SelectedFolder = _Current;
            DialogResult = true;
        }
    }
}
