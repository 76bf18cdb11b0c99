/*
 * Runs the three-step OAuth 1.0 exchange with Evernote and builds connection settings from the
 * saved token. StandardENConnect fills an ElriVia.ENConnect with client name, consumer pair, the
 * saved token (decrypted when possible) and the base URL from settings, and SetupEveroteAuth
 * copies those into an EvernoteAuth. AuthToEvernote clears the token pair, calls
 * AuthorizationLinkGet to get a request token and the authorize link, then shows the dialog on the
 * owner's UI thread. AccessTokenGet later trades a verifier for the access token pair. Both
 * requests go through oAuthWebRequest, which signs with the current key, secret, token and token
 * secret and sends through WebRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Web;
using System.Windows;

using CS = JalsaLia;
using SC = FennoTo;

using JalsaLia.WPF;



namespace OAuth
{
    public class EvernoteAuth : OAuthBase
    {
        #region privates

        private const string CryptPassword = "<crypt-password>";

        public EvernoteAuth()
        {
        }

        // REQUEST_TOKEN = "https://sandbox.evernote.com/oauth"
        public string REQUEST_TOKEN
        {
            get
            {
                // Built from EdamBaseUrl on every read, so when SetupEveroteAuth replaces
                // EdamBaseUrl all three endpoints follow; the request-token and access-token
                // endpoints share one path.
                return EdamBaseUrl + "/oauth";
            }
        }
        // AUTHORIZE = "https://sandbox.evernote.com/OAuth.action"
        public string AUTHORIZE
        {
            get
            {
                return EdamBaseUrl + "/OAuth.action";
            }
        }
        // ACCESS_TOKEN = "https://sandbox.evernote.com/oauth"
        public string ACCESS_TOKEN
        {
            get
            {
                return EdamBaseUrl + "/oauth";
            }
        }

        #region Base URI
        /// <summary>
        /// Starts at the sandbox host; SetupEveroteAuth overwrites it with EvernoteURL from
        /// settings.
        /// </summary>
        public string EdamBaseUrl = "https://sandbox.evernote.com";
        #endregion

        #region トークン
        /// <summary>
        /// These four values go into every signature built by oAuthWebRequest; all start as empty
        /// strings.
        /// </summary>
        private string _consumerKey = "";
        private string _consumerSecret = "";
        private string _token = "";
        private string _tokenSecret = "";
        #endregion
        #endregion


        #region publics


        #region static
        /// <summary>
        /// Creates a new object on each call; if decrypting EvernoteToken throws, the raw setting
        /// text becomes the authentication token.
        /// </summary>
        public static ElriVia.ENConnect StandardENConnect()
        {
            ElriVia.ENConnect ret = new ElriVia.ENConnect();
            ret.ClientName = "想イデジタル";
            ret.ConsumerKey = "<evernote-consumer-key>";
            ret.ConsumerSecret = "<evernote-consumer-secret>";
            try
            {
                ret.AuthenticationToken= CS.Common.DecryptString(SC.Properties.Settings.Default.EvernoteToken,CryptPassword);
            }
            catch
            {
                ret.AuthenticationToken = SC.Properties.Settings.Default.EvernoteToken;
            }
            ret.EdamBaseUrl = SC.Properties.Settings.Default.EvernoteURL;

            return ret;
        }

        /// <summary>
        /// Gives the EvernoteAuth the same consumer pair and configured base URL as
        /// StandardENConnect; it also copies the saved token, which AuthToEvernote clears right
        /// afterwards.
        /// </summary>
        internal static void SetupEveroteAuth(OAuth.EvernoteAuth auth)
        {
            ElriVia.ENConnect connect = EvernoteAuth.StandardENConnect();

            auth.ConsumerKey = connect.ConsumerKey;
            auth.ConsumerSecret = connect.ConsumerSecret;
            auth.Token = connect.AuthenticationToken;
            auth.EdamBaseUrl = connect.EdamBaseUrl;
        }

        internal static bool AuthToEvernote(Window owner)
        {
            bool authed = false;
            try
            {
                OAuth.EvernoteAuth auth;

                /// Evernote への認可取得
                auth = new OAuth.EvernoteAuth();
                SetupEveroteAuth(auth);
                // Both must be empty before the request-token call, because oAuthWebRequest signs
                // with whatever Token and TokenSecret currently hold.
                auth.Token = "";
                auth.TokenSecret = "";
                // Runs on the calling thread before the dialog opens; a reply without oauth_token
                // gives null, which is passed to the dialog as it is, and network errors reach the
                // catch below.
                string link = auth.AuthorizationLinkGet();

                Action prc = delegate {
                    SC.DlgEvernoteAuth dlg;
                    dlg = new SC.DlgEvernoteAuth();
                    dlg.Auth = auth;

                    // 認可を依頼する
                    dlg.OpenAuth(link);

                    bool? succeeded = dlg.ShowDialog(owner);

                    if (succeeded??false)
                    {
                        authed = true;
                    }
                };
                // Invoke blocks until the dialog closes, so authed is final when it is returned.
                owner.Dispatcher.Invoke(prc);
            }
            catch (Exception e)
            {
                MessageBox.Show(owner,
                        string.Format("Evernoteへの接続に失敗しました\r\n\r\n{0}", e.Message), "");
            }
            return authed;
        }

        #endregion



        public string ConsumerKey
        {
            get
            {
                return _consumerKey;
            }

            set
            {
                _consumerKey = value;
            }
        }

        public string ConsumerSecret
        {
            get
            {
                return _consumerSecret;
            }

            set
            {
                _consumerSecret = value;
            }
        }

        public string Token
        {
            get
            {
                return _token;
            }

            set
            {
                _token = value;
            }
        }

        public string TokenSecret
        {
            get
            {
                return _tokenSecret;
            }

            set
            {
                _tokenSecret = value;
            }
        }

        public string CallbackUrl
        {
            get
            {
                return "https://www2.vendor.example/oauth/omoid/evernote/callback.html";
            }
        }

        /// <summary>
        /// Sends oauth_callback with the encoded callback URL. Example: a reply of
        /// oauth_token=abc&amp;oauth_token_secret=xyz returns AUTHORIZE + "?oauth_token=abc" and
        /// leaves Token=abc and TokenSecret=xyz for signing the access request. An empty reply, or
        /// one without oauth_token, returns null.
        /// </summary>
        public string AuthorizationLinkGet()
        {
            string ret = null;

            string lcParams = "oauth_callback=" + UrlEncode(CallbackUrl);
            string lcResponse = oAuthWebRequest(Method.GET, REQUEST_TOKEN + "?" + lcParams, string.Empty);
            if (lcResponse.Length > 0)
            {
                System.Collections.Specialized.NameValueCollection loResponse = HttpUtility.ParseQueryString(lcResponse);
                if (loResponse[OAuthTokenKey] != null)
                {
                    ret = AUTHORIZE + "?oauth_token=" + loResponse[OAuthTokenKey];
                    this.Token = loResponse[OAuthTokenKey];
                }
                if (loResponse[OAuthTokenSecretKey] != null)
                {
                    this.TokenSecret = loResponse[OAuthTokenSecretKey];
                }


            }
            return ret;
        }

        /// <summary>
        /// authToken is sent as oauth_verifier and the request is signed with the request-token
        /// pair stored by AuthorizationLinkGet, so both calls must run on the same instance in that
        /// order. Keys missing from the reply leave the earlier Token or TokenSecret in place, with
        /// nothing returned or thrown.
        /// </summary>
        public void AccessTokenGet(string authToken)
        {
            string lcParams = "oauth_callback=" + UrlEncode(CallbackUrl) + "&oauth_verifier=" + UrlEncode(authToken);
            string lcResponse = oAuthWebRequest(Method.GET, ACCESS_TOKEN + "?" + lcParams, string.Empty);
            if (lcResponse.Length > 0)
            {
                System.Collections.Specialized.NameValueCollection loResponse = HttpUtility.ParseQueryString(lcResponse);
                if (loResponse[OAuthTokenKey] != null)
                {
                    this.Token = loResponse[OAuthTokenKey];
                }
                if (loResponse[OAuthTokenSecretKey] != null)
                {
                    this.TokenSecret = loResponse[OAuthTokenSecretKey];
                }
            }
        }
        /// <summary>
        /// The names double as HTTP verbs, because method.ToString() goes into both the signature
        /// and the request.
        /// </summary>
        public enum Method { GET, POST };
        /// <summary>
        /// For POST, the form fields are first appended to the URL so the signature covers them;
        /// after signing, the signed parameter string becomes the body instead.
        /// </summary>
        public string oAuthWebRequest(Method method, string url, string postData)
        {
            string ret = "";
            string outUrl = "";
            string querystring = "";

            //POSTの時はquerystringをURLエンコードする
            if (method == Method.POST && postData.Length>0 )
            {
                System.Collections.Specialized.NameValueCollection qscoll = HttpUtility.ParseQueryString(postData);

                postData = "";
                foreach (string key in qscoll.AllKeys)
                {
                    if (postData.Length > 0)
                    {
                        postData += "&";
                    }
                    // Decoding before encoding keeps values that were already encoded from being
                    // encoded twice.
                    qscoll[key] = HttpUtility.UrlDecode(qscoll[key]);
                    qscoll[key] = UrlEncode(qscoll[key]);
                    postData += key + "=" + qscoll[key];
                }

                // Joins with & when the URL already has a query, otherwise with ?.
                if (url.IndexOf("?") > 0)
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }

                url += postData;
            }

            Uri uri = new Uri(url);

            string nonce = GenerateNonce();
            string timeStamp = GenerateTimeStamp();

            //Generate Signature
            string sig = GenerateSignature(uri,
                ConsumerKey, ConsumerSecret,
                Token, TokenSecret,
                method.ToString(), timeStamp, nonce, out outUrl, out querystring);

            querystring += "&oauth_signature=" + HttpUtility.UrlEncode(sig);

            //POSTの時はメソッドにPOSTを指定し、urlとqsを分けて出力
            if (method == Method.POST)
            {
                // For POST, the signed parameters become the form body and outUrl is sent without
                // a query; for GET they stay in the URL after ?.
                postData = querystring;
                querystring = "";
            }

            if (querystring.Length > 0)
            {
                outUrl += "?";
            }

            ret = WebRequest(method, outUrl + querystring, postData);

            return ret;
        }

        /// <summary>
        /// Web Requestを作成
        /// </summary>
        /// <param name="method"></param>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        public string WebRequest(Method method, string url, string postData)
        {
            HttpWebRequest webRequest = null;
            StreamWriter requestWriter = null;
            string ret = "";

            webRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = method.ToString();
            // Turns off the Expect: 100-continue handshake, so a POST body is sent together with
            // the headers.
            webRequest.ServicePoint.Expect100Continue = false;

            //POST the data.
            if (method == Method.POST)
            {
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // A request stream is opened only for POST; closing the writer in finally flushes
                // the body before the response is requested.
                requestWriter = new StreamWriter(webRequest.GetRequestStream());
                try
                {
                    requestWriter.Write(postData);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    requestWriter.Close();
                    requestWriter = null;
                }
            }

            // HTTP error statuses surface as exceptions from GetResponse and reach the caller.
            ret  = WebResponseGet(webRequest);

            webRequest = null;

            return ret;
        }
        /// <summary>
        /// Reads the whole response as a string; any exception is rethrown after the reader is
        /// closed.
        /// </summary>
        public string WebResponseGet(HttpWebRequest webRequest)
        {
            StreamReader responseReader = null;
            string responseData ="";

            try
            {
                responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream());
                responseData = responseReader.ReadToEnd();
            }
            catch 
            {
                throw;
            }
            finally
            {
                if (responseReader != null)
                {
                    responseReader.Close();
                }

                responseReader = null;
            }

            return responseData;
        }
        #endregion

    }
}
