/*
 * xUnit makes a new instance for each test, so each test starts its own Evernote server on a free
 * loopback port over a new temporary folder, and Dispose stops that server and deletes the folder.
 * NewAuth points an EvernoteAuth at the server with the consumer pair the server was started with,
 * or with a different secret.
 */
using System;
using System.IO;
using System.Net;
using OAuth;
using Xunit;

namespace FennoTo.Tests
{
    // EvernoteAuth's OAuth 1.0a requests, signed through OAuthBase, refused by the stand-in Evernote
    // server when the signature or the verifier is wrong (CloudTests signs in through them).
    public class EvernoteAuthTests : IDisposable
    {
        private readonly string _folder = Cloud.NewFolder();
        private readonly string _baseUrl;
        private readonly EvernoteServer.Server _server;

        public EvernoteAuthTests()
        {
            int port = Cloud.FreePort();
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

        [Fact]
        public void WrongSecretOrVerifierIsRefused()
        {
            // With a secret other than "secret" the signature does not match what the server
            // expects, so fetching the request token throws.
            Assert.Throws<WebException>(() => NewAuth("other").AuthorizationLinkGet());

            var auth = NewAuth();
            // AuthorizationLinkGet stores the request token on auth, and AccessTokenGet then
            // exchanges it, so here only the verifier is wrong.
            auth.AuthorizationLinkGet();
            Assert.Throws<WebException>(() => auth.AccessTokenGet("wrong-verifier"));
        }
    }
}
