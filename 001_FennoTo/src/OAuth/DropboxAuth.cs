/*
 * Gets Dropbox access for the scanner and turns the saved token into clients. StandardConnect and
 * GetAccount both read DropboxToken from application settings, try CS.Common.DecryptString with
 * CryptPassword, and use the stored text unchanged if that call throws. DoAuth runs the
 * authorization dialog on the owner window's dispatcher thread, giving it a new DropboxAuth with
 * an empty Token plus the app key and secret, and returns true only when the dialog closes with a
 * true result.
 */
using CS = JalsaLia;
using SC = FennoTo;

using Dropbox.Api;
using System;
using Dropbox.Api.Users;
using System.Threading.Tasks;
using System.Windows;
using JalsaLia.WPF;


namespace OAuth
{
    public class DropboxAuth
    {
        #region privates

        private const string Appkey = "<dropbox-app-key>";
        private const string AppSecret = "<dropbox-app-secret>";
        private const string CryptPassword = "<crypt-password>";

        public string CallbackUrl
        {
            get
            {
                return "https://www2.vendor.example/oauth/omoid/dropbox/callback.html";
            }
        }

        public string Token { get; set; }

        public DropboxAuth()
        {

        }

        /// <summary>
        /// Returns a new DropboxClient on every call; the caller owns it and should dispose it, as
        /// GetAccount does with its own client.
        /// </summary>
        public static DropboxClient StandardConnect()
        {
            string token;
            try
            {
                token = CS.Common.DecryptString(SC.Properties.Settings.Default.DropboxToken, CryptPassword);
            }
            catch
            {
                token = SC.Properties.Settings.Default.DropboxToken;
            }

            return new DropboxClient(token);
        }

        /// <summary>
        /// Returns null instead of throwing when the account request fails; the client is disposed
        /// only after the awaited call completes.
        /// </summary>
        private static async Task<FullAccount> GetAccount()
        {
            string token;
            try
            {
                token = CS.Common.DecryptString(SC.Properties.Settings.Default.DropboxToken, CryptPassword);
            }
            catch
            {
                token = SC.Properties.Settings.Default.DropboxToken;
            }

            FullAccount account = null;
            using (var client = new DropboxClient(token))
            {
                try
                {
                    account = await client.Users.GetCurrentAccountAsync();
                }
                catch
                {
                }
            }
            return account;
        }
        
        internal static bool DoAuth(Window owner)
        {
            bool authed = false;

            try
            {
                DropboxAuth auth;
                auth = new DropboxAuth();
                auth.Token = "";

                // The dialog is built and shown inside this delegate so it runs on the owner's UI
                // thread; Dispatcher.Invoke blocks until it closes, so authed is set before DoAuth
                // returns.
                Action prc = delegate
                {
                    SC.DlgDropboxAuth dlg;
                    dlg = new SC.DlgDropboxAuth();
                    dlg.Auth = auth;

                    // 認可を依頼する
                    dlg.OpenAuth(Appkey, AppSecret);

                    bool? succeeded = dlg.ShowDialog(owner);

                    if (succeeded??false)
                    {
                        authed = true;
                    }
                };
                owner.Dispatcher.Invoke(prc);
            }
            catch (Exception e)
            {
                // Errors from creating or showing the dialog are reported to the user, and DoAuth
                // then returns false.
                MessageBox.Show(owner,
                    string.Format("Dropboxへの接続に失敗しました\r\n\r\n{0}", e.Message), "");
            }

            return authed;
        }
        #endregion
    }
}
