/*
 * Drives ENConnect's calls against a local Server configured with command-line style arguments,
 * and checks both what the calls return and what the server wrote to disk. The constructor picks
 * the port, starts the server and fixes the base URL. Dispose stops the server and deletes the
 * folder, so each test begins with no notes. Stored notes are read back as one directory per note,
 * under a directory named by the notebook's guid. Each note directory holds the resource file
 * named by its MD5, content.enml, and note.txt of key=value lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using ElriVia;
using EvernoteServer;
using Xunit;

namespace ElriVia.Tests
{
    // ENConnect against the stand-in Evernote server, started for each test on a free port of this
    // machine with its own notes folder, one user and two notebooks of which the second is the default.
    public class ENConnectTests : IDisposable
    {
        /// <summary>
        /// The token the server is given with --token. Connect uses it unless a test passes
        /// another, and "wrong-token" is a value the server was not given.
        /// </summary>
        private const string Token = "token-of-taro";
        /// <summary>
        /// A fresh folder per test instance, so tests never see each other's notes; Sample writes
        /// its input files here too.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "elrivia-" + Guid.NewGuid().ToString("N"));
        private readonly string _baseUrl;
        private readonly Server _server;

        public ENConnectTests()
        {
            // Port 0 lets the system choose a free port, which is read back and released so the
            // server can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // --default-notebook adds Photos as the second notebook, which GetNoteList must list
            // after Travel and report as the default.
            _server = new Server(new[] {
                "--port", port.ToString(), "--folder", _folder, "--consumer-key", "key", "--consumer-secret", "secret",
                "--user", "taro", "--name", "Taro Yamada", "--notebook", "Travel", "--default-notebook", "Photos",
                "--token", Token });
            _server.Start();
            _baseUrl = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A new ENConnect is built on each call, so a test that changes a property, as
        /// VerifyUser_MissingSetting_False does with ConsumerSecret, touches only its own instance.
        /// </summary>
        private ENConnect Connect(string token = Token)
        {
            return new ENConnect
            {
                ClientName = "ElriVia.Tests",
                ConsumerKey = "key",
                ConsumerSecret = "secret",
                AuthenticationToken = token,
                EdamBaseUrl = _baseUrl,
            };
        }

        /// <summary>
        /// The server makes the guids, so they are looked up through ENConnect itself; Single
        /// throws if the name is missing or listed twice.
        /// </summary>
        private string NotebookGuid(string name)
        {
            string defaultGuid;
            return Connect().GetNoteList(out defaultGuid).Single(kv => kv.Value == name).Key;
        }

        /// <summary>
        /// Seeding Random with size makes the same size give the same bytes on every run.
        /// </summary>
        private string Sample(string name, int size)
        {
            byte[] bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            string path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Gives lower-case hex without dashes (bytes 0xAB 0x01 give "ab01"), the form used for
        /// stored resource file names and the en-media hash.
        /// </summary>
        private static string Md5(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// A notebook that has no note yet may have no directory; that counts as no notes rather
        /// than throwing.
        /// </summary>
        private string[] StoredNotes(string notebookGuid)
        {
            string dir = Path.Combine(_folder, notebookGuid);
            return Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0];
        }

        [Fact]
        public void VerifyUser_GoodToken_True()
        {
            Assert.True(Connect().VerifyUser());
        }

        [Fact]
        public void VerifyUser_WrongToken_False()
        {
            Assert.False(Connect("wrong-token").VerifyUser());
        }

        [Fact]
        public void VerifyUser_MissingSetting_False()
        {
            ENConnect con = Connect();
            con.ConsumerSecret = "";

            Assert.False(con.VerifyUser());
        }

        [Fact]
        public void GetUserInfo_GoodToken_GivesTheUserAndShard()
        {
            var user = Connect().GetUserInfo();

            Assert.Equal("taro", user.Username);
            Assert.Equal("Taro Yamada", user.Name);
            Assert.Equal("s1", user.ShardId);
        }

        [Fact]
        public void GetUserInfo_WrongToken_Null()
        {
            Assert.Null(Connect("wrong-token").GetUserInfo());
        }

        [Fact]
        public void GetNoteList_GivesNotebooksAndTheDefault()
        {
            string defaultGuid;
            Dictionary<string, string> books = Connect().GetNoteList(out defaultGuid);

            // Order matters here: the notebooks come back in the order the server was given them,
            // Travel then Photos.
            Assert.Equal(new[] { "Travel", "Photos" }, books.Values.ToArray());
            Assert.Equal("Photos", books[defaultGuid]);
        }

        [Fact]
        public void GetNoteList_WrongToken_Empty()
        {
            string defaultGuid;
            Dictionary<string, string> books = Connect("wrong-token").GetNoteList(out defaultGuid);

            Assert.Empty(books);
            // On a refused token the default guid comes back as the empty string, not null.
            Assert.Equal("", defaultGuid);
        }

        [Fact]
        public void SendNote_StoresTheImageAndItsEnmlInTheChosenNotebook()
        {
            string travel = NotebookGuid("Travel");
            string file = Sample("photo.JPEG", 50000);
            byte[] sent = File.ReadAllBytes(file);
            string hash = Md5(sent);

            // In the ENML expected below, the body's CR LF becomes <br />, the characters &, < and
            // > are escaped, and the media element comes ahead of the text.
            Assert.True(Connect().SendNote(file, "Kyoto", "line 1\r\nA & B <c>", "", "ElriVia.Tests", travel));

            string note = Assert.Single(StoredNotes(travel));
            // The resource file takes the file's extension in lower case: photo.JPEG is stored as
            // <md5>.jpeg with type image/jpeg.
            Assert.Equal(sent, File.ReadAllBytes(Path.Combine(note, hash + ".jpeg")));
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\">"
                + "<en-note><en-media type=\"image/jpeg\" hash=\"" + hash + "\"/><br />line 1<br />A &amp; B &lt;c&gt;</en-note>",
                File.ReadAllText(Path.Combine(note, "content.enml")));
            string[] info = File.ReadAllLines(Path.Combine(note, "note.txt"));
            Assert.Contains("title=Kyoto", info);
            Assert.Contains("sourceApplication=ElriVia.Tests", info);
            Assert.Contains("resource=" + hash + ".jpeg image/jpeg", info);
        }

        [Fact]
        public void SendNote_UnknownNotebook_GoesToTheDefaultOne()
        {
            string file = Sample("scan.pdf", 3000);

            // A notebook guid the server does not know sends the note to the default notebook
            // instead of failing.
            Assert.True(Connect().SendNote(file, "Scan", "", "", "ElriVia.Tests", "no-such-notebook"));

            Assert.Empty(StoredNotes(NotebookGuid("Travel")));
            string note = Assert.Single(StoredNotes(NotebookGuid("Photos")));
            Assert.True(File.Exists(Path.Combine(note, Md5(File.ReadAllBytes(file)) + ".pdf")));
        }

        [Fact]
        public void SendNote_StampsTheNoteWithUtcMilliseconds()
        {
            long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // An empty notebook guid also sends the note to the default notebook, which the lookup
            // below relies on.
            Assert.True(Connect().SendNote(Sample("a.png", 100), "Stamp", "", "", "ElriVia.Tests", ""));
            long after = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            string note = Assert.Single(StoredNotes(NotebookGuid("Photos")));
            // Substring(8) drops "created=", leaving Unix milliseconds in UTC that must fall
            // between the two readings taken around the call.
            long created = long.Parse(File.ReadAllLines(Path.Combine(note, "note.txt")).Single(l => l.StartsWith("created=")).Substring(8));
            Assert.InRange(created, before, after);
        }

        [Fact]
        public void ServerUnreachable_FalseAndEmptyInsteadOfThrowing()
        {
            ENConnect con = Connect();
            // The connection is built before the server stops, so every call below meets a closed
            // port and must report failure through its return value, not an exception.
            _server.Stop();

            Assert.False(con.CanUseAPI());
            string defaultGuid;
            Assert.Empty(con.GetNoteList(out defaultGuid));
            Assert.False(con.SendNote(Sample("photo.png", 1000), "Kyoto", "", "", "ElriVia.Tests", ""));
        }

        [Fact]
        public void SendNote_WrongToken_FalseAndNothingStored()
        {
            string file = Sample("photo.png", 1000);

            // The default notebook is checked because that is where an empty guid would have put
            // the note.
            Assert.False(Connect("wrong-token").SendNote(file, "Kyoto", "", "", "ElriVia.Tests", ""));

            Assert.Empty(StoredNotes(NotebookGuid("Photos")));
        }
    }
}
