// Stand-in Evernote server for ElriVia's ENConnect and FennoTo's EvernoteAuth, on 127.0.0.1 and the port
// given. It answers the Thrift calls ENConnect makes, at /edam/user (checkVersion, getUser) and at
// /edam/note/<shard> (listNotebooks, createNote), checking the token; it keeps each created note in
// <folder>/<notebook guid>/<note guid>/ (content.enml, note.txt, and each resource as <md5>.<type>); and
// it runs the OAuth 1.0a sign-in (/oauth request and access token, /OAuth.action), checking the
// HMAC-SHA1 signatures (RFC 5849) with the consumer key and secret it is given.
//   mono EvernoteServer.exe --port 8765 --folder <dir> --consumer-key <key> --consumer-secret <secret>
//        --user <username> [--name <display name>] [--shard s1] --default-notebook <name>
//        [--notebook <name> ...] [--token <token> ...]
// Valid tokens are those given and those the access-token step issues (kept in <folder>/tokens.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Evernote;
using Evernote.EDAM.Type;
using Evernote.EDAM.UserStore;
using Thrift.Protocol;
using Thrift.Transport;

namespace EvernoteServer
{
    public class Server
    {
        private const string Usage = "usage: EvernoteServer.exe --port <port> --folder <dir> --consumer-key <key>"
            + " --consumer-secret <secret> --user <username> [--name <name>] [--shard <shard>]"
            + " --default-notebook <name> [--notebook <name> ...] [--token <token> ...]";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder, _consumerKey, _consumerSecret, _username, _name, _shard = "s1";
        private readonly List<Notebook> _notebooks = new List<Notebook>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, RequestToken> _requestTokens = new Dictionary<string, RequestToken>();

        private class RequestToken
        {
            public string Secret, Callback, Verifier;
        }

        public static int Main(string[] args)
        {
            Server server;
            try
            {
                server = new Server(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            server.Start();
            Console.WriteLine("Evernote stand-in on " + server._listener.Prefixes.First() + ", notes in " + server._folder);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public Server(string[] args)
        {
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--folder": _folder = value; break;
                    case "--consumer-key": _consumerKey = value; break;
                    case "--consumer-secret": _consumerSecret = value; break;
                    case "--user": _username = value; break;
                    case "--name": _name = value; break;
                    case "--shard": _shard = value; break;
                    case "--token": _tokens.Add(value); break;
                    case "--notebook":
                    case "--default-notebook":
                        _notebooks.Add(new Notebook { Guid = GuidOf(value), Name = value, DefaultNotebook = args[i] == "--default-notebook" });
                        break;
                    default: throw new ArgumentException("unknown option " + args[i] + "\n" + Usage);
                }
            }
            if (args.Length % 2 != 0 || port == 0 || _folder == null || _consumerKey == null || _consumerSecret == null
                || _username == null || _notebooks.Count(n => n.DefaultNotebook) != 1)
                throw new ArgumentException(Usage);

            Directory.CreateDirectory(_folder);
            string tokens = Path.Combine(_folder, "tokens.txt");
            if (File.Exists(tokens))
                _tokens.UnionWith(File.ReadAllLines(tokens));
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        // One request at a time, so the tokens and notes need no locks.
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    try { SendText(ctx, 500, e.Message); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath, method = ctx.Request.HttpMethod;
            if (method == "POST" && path == "/edam/user")
                Thrift(ctx, false);
            else if (method == "POST" && path == "/edam/note/" + _shard)
                Thrift(ctx, true);
            else if (method == "GET" && path == "/oauth")
                OAuthToken(ctx);
            else if (method == "GET" && path == "/OAuth.action")
                Authorize(ctx);
            else
                SendText(ctx, 404, "Not found: " + path);
        }

        #region Thrift: UserStore and NoteStore

        private void Thrift(HttpListenerContext ctx, bool noteStore)
        {
            MemoryStream input = new MemoryStream(), output = new MemoryStream();
            ctx.Request.InputStream.CopyTo(input);
            input.Position = 0;
            TProtocol p = new TBinaryProtocol(new StreamTransport(input, output));

            string name;
            int seqid;
            if (p.ReadMessageBegin(out name, out seqid) != TMessageType.Call)
                throw new IOException("Not a call.");
            Dictionary<short, object> args = new Dictionary<short, object>();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (t == TType.String) args[id] = p.ReadString();
                else if (t == TType.I16) args[id] = p.ReadI16();
                else if (t == TType.Struct && name == "createNote") args[id] = Note.Read(p);
                else return false;
                return true;
            });

            Action writeResult;
            try
            {
                writeResult = Answer(p, name, noteStore, args);
            }
            catch (InvalidOperationException e)
            {
                // Refused (a wrong token, a bad note): a Thrift exception message carrying the reason.
                p.WriteMessageBegin(name, TMessageType.Exception, seqid);
                Wire.String(p, 1, e.Message);
                p.WriteFieldStop();
                Send(ctx, 200, "application/x-thrift", output.ToArray());
                return;
            }
            p.WriteMessageBegin(name, TMessageType.Reply, seqid);
            writeResult();
            p.WriteFieldStop();
            Send(ctx, 200, "application/x-thrift", output.ToArray());
        }

        /// <summary>Does the call and gives what writes its return value (field 0 of the result).</summary>
        private Action Answer(TProtocol p, string name, bool noteStore, Dictionary<short, object> args)
        {
            if (!noteStore && name == "checkVersion")
            {
                bool ok = (short)args[2] == Constants.EDAM_VERSION_MAJOR && (short)args[3] <= Constants.EDAM_VERSION_MINOR;
                return () => Wire.Bool(p, 0, ok);
            }
            if (!noteStore && name == "getUser")
            {
                CheckToken(args);
                // Evernote's User carries more fields, such as its id, email and privilege; only
                // the username, name and shard are set here, so a client reading any other field
                // finds it unset.
                User user = new User { Username = _username, Name = _name ?? _username, ShardId = _shard };
                return () => { p.WriteFieldBegin(TType.Struct, 0); user.Write(p); };
            }
            if (noteStore && name == "listNotebooks")
            {
                CheckToken(args);
                return () =>
                {
                    p.WriteFieldBegin(TType.List, 0);
                    p.WriteListBegin(TType.Struct, _notebooks.Count);
                    foreach (Notebook n in _notebooks) n.Write(p);
                };
            }
            if (noteStore && name == "createNote")
            {
                CheckToken(args);
                object note;
                if (!args.TryGetValue(2, out note))
                    throw new InvalidOperationException("createNote without a note.");
                Note created = Store((Note)note);
                return () => { p.WriteFieldBegin(TType.Struct, 0); created.Write(p); };
            }
            // Evernote's UserStore and NoteStore answer many more calls. Here only these four are
            // answered, each at its own endpoint; any other name, or one of them sent to the other
            // endpoint, is refused with this message.
            throw new InvalidOperationException("Invalid method name: " + name);
        }

        private void CheckToken(Dictionary<short, object> args)
        {
            object token;
            // Evernote refuses a bad token with a declared EDAMUserException carrying an error
            // code. Here the refusal is a Thrift exception message with this text instead, which
            // Wire.Call on the client side throws as an InvalidOperationException.
            if (!args.TryGetValue(1, out token) || !_tokens.Contains((string)token))
                throw new InvalidOperationException("INVALID_AUTH: authenticationToken");
        }

        private Note Store(Note note)
        {
            if (string.IsNullOrEmpty(note.NotebookGuid))
                note.NotebookGuid = _notebooks.First(n => n.DefaultNotebook).Guid;
            if (!_notebooks.Any(n => n.Guid == note.NotebookGuid))
                throw new InvalidOperationException("Note.notebookGuid not found: " + note.NotebookGuid);
            if (string.IsNullOrEmpty(note.Title))
                throw new InvalidOperationException("Note.title is missing.");

            List<Resource> resources = note.Resources ?? new List<Resource>();
            List<string> hashes = new List<string>();
            using (MD5 md5 = MD5.Create())
            {
                foreach (Resource r in resources)
                {
                    if (r.Data == null || r.Data.Body == null || string.IsNullOrEmpty(r.Mime))
                        throw new InvalidOperationException("Resource.data.body or Resource.mime is missing.");
                    string hash = Hex(md5.ComputeHash(r.Data.Body));
                    if (r.Data.Size != r.Data.Body.Length || r.Data.BodyHash == null || Hex(r.Data.BodyHash) != hash)
                        throw new InvalidOperationException("Resource.data.size or bodyHash does not match the body.");
                    hashes.Add(hash);
                }
            }

            // The content must be ENML, whose en-media elements name the note's resources by their MD5.
            XmlDocument enml = new XmlDocument { XmlResolver = null };
            try
            {
                enml.LoadXml(note.Content ?? "");
            }
            catch (XmlException e)
            {
                throw new InvalidOperationException("Note.content is not ENML: " + e.Message);
            }
            // Evernote validates the whole content against the ENML DTD and rejects elements and
            // attributes it does not allow. Here only the en-note root and the en-media hashes are
            // checked, so content that Evernote would refuse can still be stored.
            if (enml.DocumentElement.Name != "en-note")
                throw new InvalidOperationException("Note.content is not ENML: no en-note.");
            foreach (XmlElement media in enml.GetElementsByTagName("en-media"))
            {
                if (!hashes.Contains(media.GetAttribute("hash")))
                    throw new InvalidOperationException("en-media names no resource of the note: " + media.GetAttribute("hash"));
            }

            string dir = Path.Combine(_folder, note.NotebookGuid, Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "content.enml"), note.Content);
            List<string> lines = new List<string>
            {
                "title=" + note.Title,
                "created=" + note.Created,
                "updated=" + note.Updated,
                "active=" + note.Active,
                "sourceURL=" + (note.Attributes == null ? null : note.Attributes.SourceURL),
                "sourceApplication=" + (note.Attributes == null ? null : note.Attributes.SourceApplication),
            };
            for (int i = 0; i < resources.Count; i++)
            {
                string file = hashes[i] + "." + resources[i].Mime.Substring(resources[i].Mime.IndexOf('/') + 1);
                File.WriteAllBytes(Path.Combine(dir, file), resources[i].Data.Body);
                lines.Add("resource=" + file + " " + resources[i].Mime);
                resources[i].Data.Body = null; // the answer gives the note without the bodies
            }
            File.WriteAllLines(Path.Combine(dir, "note.txt"), lines);
            // Evernote answers createNote with the stored note, given its own guid, update
            // sequence number and service timestamps. Here the sent note comes back without any of
            // these; the guid used for its folder above is not put into it.
            return note;
        }

        private class StreamTransport : TTransport
        {
            private readonly Stream _input, _output;

            public StreamTransport(Stream input, Stream output)
            {
                _input = input;
                _output = output;
            }

            public override int Read(byte[] buf, int off, int len) { return _input.Read(buf, off, len); }
            public override void Write(byte[] buf, int off, int len) { _output.Write(buf, off, len); }
            public override void Flush() { }
        }

        #endregion

        #region OAuth 1.0a

        // GET /oauth: without oauth_verifier the request-token step (needs oauth_callback), with it the
        // access-token step for an authorised request token.
        private void OAuthToken(HttpListenerContext ctx)
        {
            List<KeyValuePair<string, string>> query = Query(ctx.Request.RawUrl);
            string token = Get(query, "oauth_token") ?? "", verifier = Get(query, "oauth_verifier");
            RequestToken requestToken = null;
            if (verifier != null && !_requestTokens.TryGetValue(token, out requestToken))
            {
                Refuse(ctx, "token_rejected");
                return;
            }
            if (Get(query, "oauth_consumer_key") != _consumerKey)
            {
                Refuse(ctx, "consumer_key_unknown");
                return;
            }
            if (Get(query, "oauth_signature_method") != "HMAC-SHA1")
            {
                Refuse(ctx, "signature_method_rejected");
                return;
            }
            if (!SignatureValid(ctx.Request, query, requestToken == null ? "" : requestToken.Secret))
            {
                Refuse(ctx, "signature_invalid");
                return;
            }

            if (verifier == null)
            {
                string callback = Get(query, "oauth_callback");
                if (string.IsNullOrEmpty(callback))
                {
                    Refuse(ctx, "parameter_absent&oauth_parameters_absent=oauth_callback");
                    return;
                }
                string newToken = NewSecret();
                requestToken = new RequestToken { Secret = NewSecret(), Callback = callback };
                _requestTokens[newToken] = requestToken;
                SendText(ctx, 200, "oauth_token=" + Enc(newToken) + "&oauth_token_secret=" + Enc(requestToken.Secret)
                    + "&oauth_callback_confirmed=true");
                return;
            }

            if (requestToken.Verifier == null || verifier != requestToken.Verifier)
            {
                Refuse(ctx, "verifier_invalid");
                return;
            }
            _requestTokens.Remove(token);
            // Shaped as Evernote's tokens are (not Base64), so the client's DecryptString of a saved
            // token throws and the token is used as it is.
            string access = "S=" + _shard + ":U=1:A=" + NewSecret();
            _tokens.Add(access);
            File.AppendAllLines(Path.Combine(_folder, "tokens.txt"), new[] { access });
            string noteStoreUrl = "http://" + ctx.Request.Url.Authority + "/edam/note/" + _shard;
            // Evernote's access-token answer also carries edam_userId, edam_expires and
            // edam_webApiUrlPrefix. This answer gives only the token, an empty secret, the shard
            // and the note store URL, so a client that reads those other values gets nothing.
            SendText(ctx, 200, "oauth_token=" + Enc(access) + "&oauth_token_secret=&edam_shard=" + Enc(_shard)
                + "&edam_noteStoreUrl=" + Enc(noteStoreUrl));
        }

        // GET /OAuth.action?oauth_token=: the user (the one this server has) authorises at once, and the
        // browser goes on to the callback with the token and its verifier.
        private void Authorize(HttpListenerContext ctx)
        {
            string token = Get(Query(ctx.Request.RawUrl), "oauth_token");
            RequestToken requestToken;
            if (token == null || !_requestTokens.TryGetValue(token, out requestToken))
            {
                SendText(ctx, 400, "Unknown oauth_token.");
                return;
            }
            requestToken.Verifier = NewSecret();
            string callback = requestToken.Callback + (requestToken.Callback.Contains("?") ? "&" : "?");
            ctx.Response.Redirect(callback + "oauth_token=" + Enc(token) + "&oauth_verifier=" + Enc(requestToken.Verifier));
            ctx.Response.Close();
        }

        private bool SignatureValid(HttpListenerRequest request, List<KeyValuePair<string, string>> query, string tokenSecret)
        {
            string signature = Get(query, "oauth_signature");
            if (signature == null)
                return false;
            // RFC 5849 3.4.1: the parameters encoded, sorted by name then value, joined; the base URI
            // without query and without a default port.
            string parameters = string.Join("&", query.Where(kv => kv.Key != "oauth_signature")
                .Select(kv => new[] { Enc(kv.Key), Enc(kv.Value) })
                .OrderBy(kv => kv[0], StringComparer.Ordinal).ThenBy(kv => kv[1], StringComparer.Ordinal)
                .Select(kv => kv[0] + "=" + kv[1]));
            Uri url = request.Url;
            string baseUri = url.Scheme.ToLowerInvariant() + "://" + url.Host.ToLowerInvariant()
                + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            string baseString = request.HttpMethod.ToUpperInvariant() + "&" + Enc(baseUri) + "&" + Enc(parameters);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Enc(_consumerSecret) + "&" + Enc(tokenSecret))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == signature;
            }
        }

        private static List<KeyValuePair<string, string>> Query(string rawUrl)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            int start = rawUrl.IndexOf('?');
            if (start < 0)
                return pairs;
            foreach (string part in rawUrl.Substring(start + 1).Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq), value = eq < 0 ? "" : part.Substring(eq + 1);
                pairs.Add(new KeyValuePair<string, string>(Dec(name), Dec(value)));
            }
            return pairs;
        }

        private static string Get(List<KeyValuePair<string, string>> query, string name)
        {
            return query.Where(kv => kv.Key == name).Select(kv => kv.Value).FirstOrDefault();
        }

        private static string Dec(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>RFC 3986 percent-encoding of the UTF-8 bytes, as RFC 5849 3.6 asks.</summary>
        private static string Enc(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || "-._~".IndexOf(c) >= 0)
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static void Refuse(HttpListenerContext ctx, string problem)
        {
            SendText(ctx, 401, "oauth_problem=" + problem);
        }

        #endregion

        private static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>A notebook's guid, the same on every start for the same name.</summary>
        private static string GuidOf(string notebookName)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(notebookName))).ToString();
            }
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        private static void SendText(HttpListenerContext ctx, int status, string text)
        {
            Send(ctx, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerContext ctx, int status, string contentType, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
