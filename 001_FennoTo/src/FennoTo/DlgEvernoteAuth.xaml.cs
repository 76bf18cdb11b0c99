/*
 * Shows Evernote's sign-in page for the request token that EvernoteAuth.AuthorizationLinkGet got.
 * When the page sends the browser on to the callback URL, the navigation is stopped, the verifier
 * is traded for the access token and the token is saved in the settings; a callback without a
 * verifier (access refused) closes the dialog with false.
 */
using System;
using System.Web;
using System.Windows.Navigation;
using JalsaLia;

namespace FennoTo
{
    [Label("Evernote認証ダイアログ")]
    public partial class DlgEvernoteAuth : BaseWindow
    {
        public OAuth.EvernoteAuth Auth { get; set; }

        public DlgEvernoteAuth()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 認可ページを開く
        /// </summary>
        public void OpenAuth(string link)
        {
            Browser.Source = new Uri(link);
        }

        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null || !e.Uri.AbsoluteUri.StartsWith(Auth.CallbackUrl))
                return;

            e.Cancel = true;
            string verifier = HttpUtility.ParseQueryString(e.Uri.Query)["oauth_verifier"];
            if (string.IsNullOrEmpty(verifier))
            {
                DialogResult = false;
                return;
            }
            Auth.AccessTokenGet(verifier);
            Properties.Settings.Default.EvernoteToken = Auth.Token;
            Properties.Settings.Default.Save();
            DialogResult = true;
        }
    }
}
