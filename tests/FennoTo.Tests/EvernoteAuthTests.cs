using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web;
using OAuth;
using Xunit;

namespace FennoTo.Tests
{
    // EvernoteAuth's OAuth 1.0a sign-in (signed through OAuthBase) against the stand-in Evernote
    // server: request token, the authorize page sending the browser on to the callback, access token.
    public class EvernoteAuthTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evernote-" + Guid.NewGuid().ToString("N"));
        private readonly string _baseUrl;
        private readonly EvernoteServer.Server _server;

        public EvernoteAuthTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new EvernoteServer.Server(new[] {
                "--port", port.ToString(), "--folder", _folder, "--consumer-key", "key", "--consumer-secret", "secret",
                "--user", "taro", "--default-notebook", "Photos" });
            _server.Start();
            _baseUrl = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_folder, true);
        }

        private EvernoteAuth NewAuth(string secret = "secret")
        {
            return new EvernoteAuth { ConsumerKey = "key", ConsumerSecret = secret, EdamBaseUrl = _baseUrl };
        }

        // What the sign-in dialog's browser does: open the authorize link and stop at the callback.
        private static Uri FollowToCallback(string link)
        {
            var req = (HttpWebRequest)WebRequest.Create(link);
            req.AllowAutoRedirect = false;
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                return new Uri(res.Headers["Location"]);
            }
        }

        [Fact]
        public void SignInGivesAnAccessTokenThatTheServiceAccepts()
        {
            var auth = NewAuth();
            string link = auth.AuthorizationLinkGet();
            Assert.StartsWith(_baseUrl + "/OAuth.action?oauth_token=", link);
            string requestToken = auth.Token;
            Assert.NotEmpty(auth.TokenSecret);

            Uri callback = FollowToCallback(link);
            Assert.StartsWith(auth.CallbackUrl, callback.AbsoluteUri);
            string verifier = HttpUtility.ParseQueryString(callback.Query)["oauth_verifier"];

            auth.AccessTokenGet(verifier);
            Assert.NotEqual(requestToken, auth.Token);

            var connect = new ElriVia.ENConnect { ClientName = "FennoTo.Tests", ConsumerKey = "key", ConsumerSecret = "secret", AuthenticationToken = auth.Token, EdamBaseUrl = _baseUrl };
            Assert.True(connect.VerifyUser());
        }

        [Fact]
        public void WrongSecretOrVerifierIsRefused()
        {
            Assert.Throws<WebException>(() => NewAuth("other").AuthorizationLinkGet());

            var auth = NewAuth();
            auth.AuthorizationLinkGet();
            Assert.Throws<WebException>(() => auth.AccessTokenGet("wrong-verifier"));
        }
    }
}
