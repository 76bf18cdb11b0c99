/*
 * Sends a local file to an Evernote account as a new note with the file attached, and reads back
 * the user and the notebook list, using Thrift binary-over-HTTP clients built fresh for each call.
 * Most public operations first require all five string properties to be set, and GetNoteList and
 * SendNote also confirm the client version through CanUseAPI. The UserStore then returns the user,
 * whose shard id selects the NoteStore endpoint for notebook and note calls. Failures are
 * swallowed, through Common.IgnoreError or a local catch, and show up only as false, null or empty
 * results.
 */
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;
using Evernote.EDAM.UserStore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Thrift.Protocol;
using Thrift.Transport;



namespace ElriVia
{
    public class ENConnect
    {
        /// <summary>
        /// Parallel arrays: the index of a lower-cased extension in gTargetExt picks the MIME type
        /// at the same index in gMime, so both must keep the same length and order; .jpg and .jpeg
        /// both map to image/jpeg.
        /// </summary>
        private static string[] gTargetExt = new [] { ".gif", ".png", ".bmp", ".jpg", ".pdf", ".jpeg" };
        private static string[] gMime = new [] { "image/gif", "image/png", "image/bmp", "image/jpeg", "application/pdf", "image/jpeg" };

        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string ClientName { get; set; }
        public string EdamBaseUrl { get; set; }
        public string AuthenticationToken { get; set; }

        public ENConnect()
        {
            // The base address defaults to the sandbox service; every endpoint URL is built from
            // EdamBaseUrl, so setting it redirects all calls.
            EdamBaseUrl = "https://sandbox.evernote.com";
        }

        /// <summary>認証検証</summary>
        /// <returns></returns>
        public bool VerifyUser()
        {
            bool authed = false;
            if (ValidParameters())
            {
                // authed becomes true only if getUser returns without throwing, so an invalid
                // token, an unreachable host or a malformed base address all yield false.
                Common.IgnoreError(() =>
                {
                    UserStore.Client userStore = this.GetStandardUserStore();
                    userStore.getUser(this.AuthenticationToken);
                    //遠隔サーバとの通信検証を兼ねる


                    authed = true;
                });
            }

            return authed;
        }


        /// <summary>認証ユーザー情報</summary>
        /// <returns></returns>
        public User GetUserInfo()
        {
            User user =null;

            // There is no ValidParameters check here; any failure, including unset properties,
            // leaves user null.
            Common.IgnoreError(() =>
            {
                UserStore.Client userStore = this.GetStandardUserStore();
                user= userStore.getUser(this.AuthenticationToken);
                //遠隔サーバとの通信検証を兼ねる


            } );

            return user;
        }

        /// <summary>API利用可判定</summary>
        public bool CanUseAPI()
        {
            bool canUseAPI = false;

            if (ValidParameters())
            {
                // checkVersion sends ClientName with the library's EDAM major and minor version; a
                // false reply and any exception both leave canUseAPI false.
                Common.IgnoreError(() =>
                {
                    UserStore.Client userStore = this.GetStandardUserStore();
                    //API利用をチェックする
                    canUseAPI = userStore.checkVersion(this.ClientName, Evernote.EDAM.UserStore.Constants.EDAM_VERSION_MAJOR, Evernote.EDAM.UserStore.Constants.EDAM_VERSION_MINOR);
                });
            }

            return canUseAPI;

        }

        private UserStore.Client GetStandardUserStore()
        {
            // Each call builds a new transport and client; nothing is cached or reused between
            // operations.
            string userStoreUrl = this.EdamBaseUrl + "/edam/user";

            //Thrift Protocol準備
            TTransport userStoreTransport = new THttpClient(new Uri(userStoreUrl));
            TProtocol userStoreProtocol = new TBinaryProtocol(userStoreTransport);
            //UserStore Client　
            UserStore.Client userStore = new UserStore.Client(userStoreProtocol);

            return userStore;
        }


        protected bool ValidParameters()
        {
            bool valid = true;
            //文字列コレクションに確認
            string[] values = {this.AuthenticationToken, this.ConsumerKey, this.ConsumerSecret
                               , this.ClientName, this.EdamBaseUrl};

            // One null or empty property is enough to fail, so each guarded operation returns its
            // false or empty result without any network traffic.
            foreach(string s in values)
            {
                if (Common.IsEmptyString(s))
                {
                    valid = false;
                    break;
                }                
            }

            return valid;
        }

        //ノートブックのList取得
        /// <summary>ノートブックリストを取得する</summary>
        /// <param name="outDefaultGuid">規定名Guidを返す</param>
        /// <returns>ノートブック取得結果</returns>
        public Dictionary<string, string> GetNoteList(out string outDefaultGuid)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // CanUseAPI makes its own checkVersion request, so a full listing costs three round
            // trips: checkVersion, getUser and listNotebooks.
            if(!ValidParameters() || !CanUseAPI())
            {
                outDefaultGuid = string.Empty;
                return result;
            }


            string defaultGuid = string.Empty;

            Common.IgnoreError(() =>
            {
                UserStore.Client userStore = this.GetStandardUserStore();
                User user = userStore.getUser(this.AuthenticationToken);


                //NoteStore作成
                NoteStore.Client noteStoreClient = GetNoteStore(user);
                //Notebooksを取得Listで帰ってくる
                List<Notebook> notebooks = noteStoreClient.listNotebooks(this.AuthenticationToken);
                foreach (Notebook n in notebooks)
                {
                    // Keyed by notebook GUID; if anything throws partway, IgnoreError leaves
                    // whatever entries were already added, and defaultGuid stays empty unless the
                    // default notebook had been reached.
                    result.Add(n.Guid, n.Name);
                    if (n.DefaultNotebook)
                    {
                        defaultGuid = n.Guid;
                    }
                }

            });

            // The out parameter cannot be used inside the lambda, so the local defaultGuid carries
            // the value out and is copied here.
            outDefaultGuid = defaultGuid;

            return result;

        }

        private NoteStore.Client GetNoteStore(User user)
        {
            // The NoteStore endpoint is per shard: the user's ShardId is appended to the base URL,
            // so a User must be fetched before any notebook call.
            string noteStoreUrl = this.EdamBaseUrl + "/edam/note/" + user.ShardId;
            TTransport noteStoreTransport = new THttpClient(new Uri(noteStoreUrl));
            TProtocol noteStoreProtocol = new TBinaryProtocol(noteStoreTransport);
            NoteStore.Client noteStoreClient = new NoteStore.Client(noteStoreProtocol);

            return noteStoreClient;
        }

        private static Notebook GetTargetNotebook(string inNotebookGuid, List<Notebook> notebooks)
        {
            Notebook targetNB = null;
            // notebooks[0] is the fallback when no notebook is flagged default; an empty list
            // throws ArgumentOutOfRangeException here, which SendNote's catch turns into false.
            Notebook defaultNB = notebooks[0];

            foreach (Notebook n in notebooks)
            {
                // GUIDs match ignoring case; a null or unknown inNotebookGuid matches nothing, so
                // the default notebook, or failing that the first one, is used.
                if (n.Guid.Equals(inNotebookGuid, StringComparison.OrdinalIgnoreCase))
                {
                    targetNB = n;
                }

                if (n.DefaultNotebook)
                {
                    defaultNB = n;
                }
            }
         
            //指定NBが見つからないときは、defaultNBを指定する
            if (targetNB == null)
            {
                targetNB = defaultNB;
            }

            return targetNB;
        }


        /// <summary>
        /// Creates one note in the chosen notebook, with the file as its single resource followed
        /// by the memo text; it returns true only once createNote returns, and false for unset
        /// properties, a failed version check, an unreadable file or any remote error.
        /// </summary>
        public bool SendNote(string file, string inTitle, string inMemo, string inURL, string inApplication, string inNotebookGuid)
        {
            bool result= false;

            if(!ValidParameters())
            {
                return result;
            }

            if (!CanUseAPI())
            {
                return false;
             }

            UserStore.Client userStore = this.GetStandardUserStore();

            try
            {
                User user = userStore.getUser(this.AuthenticationToken);

               
                //NoteStore作成
                NoteStore.Client noteStoreClient = GetNoteStore(user);
                //Notebooksを取得Listで帰ってくる
                List<Notebook> notebooks = noteStoreClient.listNotebooks(this.AuthenticationToken);
                Notebook targetNB = GetTargetNotebook(inNotebookGuid, notebooks);

                /* 画像処理特有のファイルデータ処理 */
                byte[] bytes;
                // The whole file is read into memory; a missing or locked file throws and ends in
                // the catch with false.
                using (FileStream fs = File.OpenRead(file))
                {
                    bytes = ReadFully(fs);
                }

                //画像ファイルの添付に必要なデータハッシュ値の作成
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(bytes);
                // The digest is written as lowercase hex without dashes because the en-media
                // element in the content refers to the resource by that hex hash, while BodyHash
                // holds the raw bytes.
                string hashHex = BitConverter.ToString(hash).Replace("-", "").ToLower();

                Evernote.EDAM.Type.Data data = new Evernote.EDAM.Type.Data();
                data.Size = bytes.Length;
                data.BodyHash = hash;
                data.Body = bytes;

                //Resource(添付リソース)検査
                Resource resource = new Resource();
                // Unknown extensions keep image/png; the same Mime value is reused in the en-media
                // type attribute so the content and the resource agree.
                resource.Mime = "image/png";
                var ext = Path.GetExtension(file).ToLower();
                var index = Array.IndexOf(gTargetExt, ext);

                if (index != -1)
                {
                    resource.Mime = gMime[index];
                }

                resource.Data = data;

                //Noteに記述するコンテンツをENMLに書式化する
                XmlDocument doc = new XmlDocument();
                XmlNode node = doc.CreateTextNode(inMemo); //XmlNodeはstringをHTMLエンコードしてくれる
                // The text node escapes markup characters such as & and <; CRLF is replaced before
                // bare LF, so "a\r\nb" becomes "a<br />b" with no stray carriage return.
                string body = node.OuterXml.Replace("\r\n", "<br />").Replace("\n", "<br />");
                //改行コードを<br />に置換。改行コード解読ができない受信システムが存在するため

                string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\">" +
                    "<en-note>" +
                    "<en-media type=\"" + resource.Mime + "\" hash=" + "\"" + hashHex + "\"" + "/>" +
                    "<br />" + body +
                    "</en-note>";

                //ノート作成の為の構造体設定
                Note note = new Note();
                note.NotebookGuid = targetNB.Guid;
                note.Title = inTitle;
                note.Content = content;

                //現在時刻をタイムスタンプとして作成者/修正者としてセット
                DateTime baseTime = new DateTime(1970, 1, 1);
                TimeSpan diftime = System.DateTime.UtcNow - baseTime;
                // UtcNow minus the Unix epoch gives milliseconds since the epoch, the form the
                // note timestamps take; Updated copies Created so a new note shows no later edit.
                note.Created = (long)diftime.TotalMilliseconds;
                note.Updated = note.Created;

                //ソースURLやアプリケーション名を設定する
                note.Attributes = new NoteAttributes();
                note.Attributes.SourceURL = inURL;
                note.Attributes.SourceApplication = inApplication;

                //このノートをアクティブにする
                note.Active = true;

                //保存する添付ファイルやリソースは、Note情報に登録を行う
                note.Resources = new List<Resource>();
                note.Resources.Add(resource);

                //Noteを作成する(作成後のNoteが欲しいならば戻りをnote変数に入れること)
                noteStoreClient.createNote(this.AuthenticationToken, note);

                result = true;

            }
            catch (Exception ex)
            {
            }

            return result;

        }

        private static byte[] ReadFully(Stream stream)
        {
            // The 32 KB buffer is reused for every chunk; its size limits only how much is read
            // per call, not the file size.
            byte[] buffer = new byte[32768];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    // Read returning 0 marks end of stream; each pass writes only the count
                    // actually read, since Read may return fewer bytes than requested.
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }



    }
}
