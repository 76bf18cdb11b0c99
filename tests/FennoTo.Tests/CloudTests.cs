using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using Dropbox.Api;
using Dropbox.Api.Files;
using ElriVia;
using OAuth;
using Xunit;

namespace FennoTo.Tests
{
    // What the cloud transfers rest on, against the Dropbox and Evernote stand-ins: the saved tokens
    // turned into a Dropbox client (DropboxAuth.StandardConnect) and an Evernote connection
    // (EvernoteAuth.StandardENConnect), and EvernoteAuth's OAuth 1.0a sign-in. The dialogs around them
    // (DlgExportToCloud, DlgImportFromCloud, DlgSelectDBFolder, the sign-in dialogs, DlgSettings) are WPF
    // and ContentsManager needs App (a WPF Application), so none of them runs under Mono; the tests make
    // the calls those dialogs make, in their order. The settings are FennoTo's own (internal) ones.
    internal static class Cloud
    {
        public static ApplicationSettingsBase Settings
        {
            get
            {
                return (ApplicationSettingsBase)typeof(DropboxAuth).Assembly.GetType("FennoTo.Properties.Settings")
                    .GetProperty("Default").GetValue(null);
            }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fennoto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    [Collection("settings")]
    public class DropboxTests : IDisposable
    {
        private const string Token = "db-token-of-taro";
        private readonly string _folder = Cloud.NewFolder();
        private readonly string _oldToken = (string)Cloud.Settings["DropboxToken"];
        private readonly Process _server;

        public DropboxTests()
        {
            int port = Cloud.FreePort();
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DropboxTests).Assembly.CodeBase).LocalPath), "DropboxServer.exe");
            string args = "--port " + port + " --folder \"" + _folder + "\" --token " + Token;
            var psi = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
                : new ProcessStartInfo(exe, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            _server = Process.Start(psi);
            _server.StandardOutput.ReadLine(); // written once it listens
            // The address of FennoTo.exe.config's DropboxBaseUrl; the test host's config has none.
            Environment.SetEnvironmentVariable("DROPBOX_BASE_URL", "http://127.0.0.1:" + port + "/");
        }

        public void Dispose()
        {
            _server.Kill();
            _server.Dispose();
            Environment.SetEnvironmentVariable("DROPBOX_BASE_URL", null);
            Cloud.Settings["DropboxToken"] = _oldToken;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task SavedTokenShowsTheAccountSendsIntoTheChosenFolderAndReadsItBack()
        {
            // The sign-in dialog saves the token as it comes; StandardConnect then uses it as it is.
            Cloud.Settings["DropboxToken"] = Token;
            byte[] photo = new byte[3000];
            new Random(1).NextBytes(photo);

            using (DropboxClient client = DropboxAuth.StandardConnect())
            {
                // DlgSettings' Dropbox tab and the cloud dialogs' check of the sign-in.
                Assert.Equal(Environment.UserName + "@localhost", (await client.Users.GetCurrentAccountAsync()).Email);

                // DlgExportToCloud.SendDropbox: the folder DlgSelectDBFolder gave, "/", the file's name.
                using (var body = new MemoryStream(photo))
                    await client.Files.UploadAsync("/Photos/2024" + "/" + "IMG_0001.JPG", WriteMode.Overwrite.Instance, body: body);
                Assert.Equal(photo, File.ReadAllBytes(Path.Combine(_folder, "Photos", "2024", "IMG_0001.JPG")));

                // DlgImportFromCloud: the folder's files of the kinds in ImportFileKind, read by their path.
                string[] kinds = ((string)Cloud.Settings["ImportFileKind"]).Split(',');
                var list = await client.Files.ListFolderAsync("/Photos/2024", false, false, false, false, true, null, null, null);
                Metadata entry = Assert.Single(list.Entries, e => e.IsFile && kinds.Contains(Path.GetExtension(e.Name.ToLower())));
                using (var download = await client.Files.DownloadAsync(entry.PathLower))
                    Assert.Equal(photo, await download.GetContentAsByteArrayAsync());
            }
        }

        [Fact]
        public async Task WithoutSignInTheAccountCallFails()
        {
            // The cloud dialogs read this failure as "not signed in" and open the sign-in dialog;
            // DlgSettings shows 認証されていません.
            Cloud.Settings["DropboxToken"] = "";

            using (DropboxClient client = DropboxAuth.StandardConnect())
                await Assert.ThrowsAsync<DropboxException>(() => client.Users.GetCurrentAccountAsync());
        }
    }

    [Collection("settings")]
    public class EvernoteTests : IDisposable
    {
        // A token as Evernote gives them: not Base64, so StandardENConnect's DecryptString throws and
        // the saved text is used as it is.
        private const string Token = "S=s1:U=1:E=0:C=0:P=1:A=fennoto:H=0";
        private readonly string _folder = Cloud.NewFolder();
        private readonly string _baseUrl = "http://127.0.0.1:" + Cloud.FreePort();
        private readonly string _oldUrl = (string)Cloud.Settings["EvernoteURL"];
        private readonly string _oldToken = (string)Cloud.Settings["EvernoteToken"];
        private readonly EvernoteServer.Server _server;

        public EvernoteTests()
        {
            // The server knows FennoTo's consumer pair as StandardENConnect has it.
            ENConnect app = EvernoteAuth.StandardENConnect();
            _server = new EvernoteServer.Server(new[] {
                "--port", new Uri(_baseUrl).Port.ToString(), "--folder", _folder,
                "--consumer-key", app.ConsumerKey, "--consumer-secret", app.ConsumerSecret,
                "--user", "taro", "--name", "Taro Yamada", "--notebook", "Travel", "--default-notebook", "Photos",
                "--token", Token });
            _server.Start();
            Cloud.Settings["EvernoteURL"] = _baseUrl;
        }

        public void Dispose()
        {
            _server.Stop();
            Cloud.Settings["EvernoteURL"] = _oldUrl;
            Cloud.Settings["EvernoteToken"] = _oldToken;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedTokenSendsThePdfIntoTheChosenNotebook()
        {
            Cloud.Settings["EvernoteToken"] = Token;
            string pdf = Path.Combine(_folder, "IMG_0001.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n");

            // DlgExportToCloud: the notebook list with the default chosen, then SendEvernote's note.
            ENConnect en = EvernoteAuth.StandardENConnect();
            Assert.True(en.CanUseAPI() && en.VerifyUser());
            string defaultGuid;
            Dictionary<string, string> books = en.GetNoteList(out defaultGuid);
            Assert.Equal("Photos", books[defaultGuid]);
            string travel = books.Single(b => b.Value == "Travel").Key;
            Assert.True(en.SendNote(pdf, "Kyoto", "【コメント】\r\nTemple", "", "想イデジタル", travel));

            string note = Assert.Single(Directory.GetDirectories(Path.Combine(_folder, travel)));
            string[] info = File.ReadAllLines(Path.Combine(note, "note.txt"));
            Assert.Contains("title=Kyoto", info);
            string resource = Assert.Single(info, l => l.StartsWith("resource="));
            Assert.EndsWith(".pdf application/pdf", resource);
            Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(Path.Combine(note, resource.Substring(9).Split(' ')[0])));
        }

        [Fact]
        public void SignInGivesATokenThatShowsTheAccount()
        {
            // EvernoteAuth.AuthToEvernote up to its dialog: the settings' consumer pair and address,
            // no token, then the request token and the link the dialog opens.
            var auth = new EvernoteAuth();
            typeof(EvernoteAuth).GetMethod("SetupEveroteAuth", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { auth });
            auth.Token = "";
            auth.TokenSecret = "";
            string link = auth.AuthorizationLinkGet();
            Assert.StartsWith(_baseUrl + "/OAuth.action?oauth_token=", link);

            // The page sends the browser on to the callback; DlgEvernoteAuth stops there and takes the verifier.
            var request = (HttpWebRequest)WebRequest.Create(link);
            request.AllowAutoRedirect = false;
            Uri callback;
            using (var response = request.GetResponse())
                callback = new Uri(response.Headers["Location"]);
            Assert.StartsWith(auth.CallbackUrl, callback.AbsoluteUri);
            string requestToken = auth.Token;
            auth.AccessTokenGet(HttpUtility.ParseQueryString(callback.Query)["oauth_verifier"]);
            Assert.NotEqual(requestToken, auth.Token);

            // DlgEvernoteAuth saves the token; DlgSettings' Evernote tab reads the account with it.
            Cloud.Settings["EvernoteToken"] = auth.Token;
            ENConnect en = EvernoteAuth.StandardENConnect();
            Evernote.EDAM.Type.User user = en.GetUserInfo();
            Assert.Equal("taro", user.Username);
            Assert.Equal("Taro Yamada", user.Name);
        }
    }
}
