/*
 * Shows Dropbox's sign-in page (OAuth2 code flow). When the page sends the browser on to the
 * callback URL, the navigation is stopped, the code is exchanged for the access token and the token
 * is saved in the settings; a callback without a code (access refused) closes the dialog with false.
 */
using System;
using System.Web;
using System.Windows.Navigation;
using Dropbox.Api;
using JalsaLia;

namespace FennoTo
{
    [Label("Dropbox認証ダイアログ")]
    public partial class DlgDropboxAuth : BaseWindow
    {
        private string _AppKey;
        private string _AppSecret;

        public OAuth.DropboxAuth Auth { get; set; }

        public DlgDropboxAuth()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 認可ページを開く
        /// </summary>
        public void OpenAuth(string appKey, string appSecret)
        {
            _AppKey = appKey;
            _AppSecret = appSecret;
            Browser.Source = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Code, appKey, Auth.CallbackUrl);
        }

        private async void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null || !e.Uri.AbsoluteUri.StartsWith(Auth.CallbackUrl))
                return;

            e.Cancel = true;
            string code = HttpUtility.ParseQueryString(e.Uri.Query)["code"];
            if (string.IsNullOrEmpty(code))
            {
                DialogResult = false;
                return;
            }
            var response = await DropboxOAuth2Helper.ProcessCodeFlowAsync(code, _AppKey, _AppSecret, Auth.CallbackUrl);
            Auth.Token = response.AccessToken;
            Properties.Settings.Default.DropboxToken = Auth.Token;
            Properties.Settings.Default.Save();
            DialogResult = true;
        }
    }
}
