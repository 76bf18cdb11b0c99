/*
 * Stand-in for the phone transfer app that 002 (CaltaLiaTransferForScan) and 001's image editor
 * talk to. It serves and receives the files of one folder and answers only requests that carry
 * its 合言葉 (a wrong one gets 403).
 *   PhoneServer.exe <httpPort> <folder> <合言葉> <udpPort>
 * UDP pairing on <udpPort>: "<合言葉>|<PC's IPv4>" is answered with the base URL
 * http://127.0.0.1:<httpPort> to the sender's address on that port; other texts (the PC's "OK")
 * are ignored.
 * HTTP on 127.0.0.1:<httpPort>, {url}/?action=...&password=<合言葉>:
 *   pinger, pushrequest, pushcancel: OK
 *   getlist&kind=Image|Movie|Sound: <contents><content><id/><date/>(<name/>)</content>...</contents>
 *   getthumbnail&imageid=&kind=: a JPEG of at most 160 pixels
 *   getcontent&kind=&contentid=: the bytes, with Content-Disposition: attachment;filename=<escaped name>
 *   uploadcontents&kind=&filename=: multipart POST, part "file", stored in the folder
 *   getQueueImage: the oldest file of <folder>/queue like getcontent, then removed; empty when none
 * A file's id is its escaped name; its kind comes from its extension.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PhoneServer
{
    /// <summary>
    /// Main checks for four arguments, fixes Folder and Password and creates the queue folder
    /// before starting the background pairing thread, so both threads read these statics already
    /// set. The main thread then serves HTTP requests one at a time: Answer checks the password,
    /// then dispatches on the action. A FileNotFoundException, raised by FilePath for an unknown
    /// id, becomes 404, and any other exception becomes 500 with its message as the body. Lookups
    /// by id or upload name keep only the final path component and resolve it inside Folder. Upload
    /// finds the part named "file" by scanning the raw multipart bytes for the boundary.
    /// </summary>
    static class Program
    {
        static readonly Dictionary<string, string[]> Kinds = new Dictionary<string, string[]>
        {
            { "Image", new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif" } },
            { "Movie", new[] { ".mp4", ".3gp", ".mov", ".avi", ".wmv" } },
            { "Sound", new[] { ".mp3", ".m4a", ".aac", ".wav", ".wma" } },
        };

        static string Folder;
        static string Password;

        static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: PhoneServer.exe <httpPort> <folder> <password> <udpPort>");
                Environment.Exit(2);
            }
            Folder = Path.GetFullPath(args[1]);
            Password = args[2];
            Directory.CreateDirectory(Path.Combine(Folder, "queue"));
            string baseUrl = "http://127.0.0.1:" + int.Parse(args[0]);

            new Thread(() => AnswerPairing(int.Parse(args[3]), baseUrl)) { IsBackground = true }.Start();

            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            Console.WriteLine("PhoneServer: {0}/ serves {1}, pairing on UDP {2}", baseUrl, Folder, args[3]);

            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] body;
                try
                {
                    body = Answer(ctx.Request, ctx.Response);
                }
                catch (FileNotFoundException e)
                {
                    ctx.Response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 500;
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                Console.WriteLine("{0} {1} -> {2}", ctx.Request.HttpMethod, ctx.Request.RawUrl, ctx.Response.StatusCode);
                try
                {
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        static void AnswerPairing(int port, string baseUrl)
        {
            var udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            byte[] reply = Encoding.UTF8.GetBytes(baseUrl);
            while (true)
            {
                IPEndPoint from = null;
                try
                {
                    string[] text = Encoding.UTF8.GetString(udp.Receive(ref from)).Split('|');
                    if (text.Length == 2 && text[0] == Password)
                    {
                        udp.Send(reply, reply.Length, new IPEndPoint(from.Address, port));
                    }
                }
                catch (SocketException e)
                {
                    // e.g. the PC closed its socket before the answer came
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        static byte[] Answer(HttpListenerRequest req, HttpListenerResponse res)
        {
            Dictionary<string, string> q = Query(req.RawUrl);
            if (Get(q, "password") != Password)
            {
                res.StatusCode = 403;
                return Encoding.UTF8.GetBytes("wrong password");
            }
            switch (Get(q, "action"))
            {
                case "pinger":
                case "pushrequest":
                case "pushcancel":
                    return Encoding.UTF8.GetBytes("OK");
                case "getlist":
                    res.ContentType = "text/xml; charset=utf-8";
                    return Encoding.UTF8.GetBytes(List(Get(q, "kind")).ToString());
                case "getthumbnail":
                    res.ContentType = "image/jpeg";
                    return Thumbnail(FilePath(Get(q, "imageid")));
                case "getcontent":
                    return Content(FilePath(Get(q, "contentid")), res);
                case "getQueueImage":
                    FileInfo next = new DirectoryInfo(Path.Combine(Folder, "queue")).GetFiles()
                        .OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name).FirstOrDefault();
                    if (next == null)
                        return new byte[0];
                    byte[] data = Content(next.FullName, res);
                    next.Delete();
                    return data;
                case "uploadcontents":
                    Upload(req, Path.GetFileName(Get(q, "filename")));
                    return Encoding.UTF8.GetBytes("OK");
            }
            res.StatusCode = 400;
            return Encoding.UTF8.GetBytes("unknown action");
        }

        static Dictionary<string, string> Query(string rawUrl)
        {
            var q = new Dictionary<string, string>();
            int i = rawUrl.IndexOf('?');
            if (i < 0)
                return q;
            foreach (string pair in rawUrl.Substring(i + 1).Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                q[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            return q;
        }

        static string Get(Dictionary<string, string> q, string key)
        {
            string v;
            return q.TryGetValue(key, out v) ? v : "";
        }

        static string FilePath(string id)
        {
            string name = Path.GetFileName(id);
            string path = Path.Combine(Folder, name);
            if (name == "" || !File.Exists(path))
                throw new FileNotFoundException("no such file: " + id);
            return path;
        }

        static XElement List(string kind)
        {
            var root = new XElement("contents");
            if (!Kinds.ContainsKey(kind))
            {
                root.Add(new XElement("error", "unknown kind: " + kind));
                return root;
            }
            var files = new DirectoryInfo(Folder).GetFiles()
                .Where(f => Kinds[kind].Contains(f.Extension.ToLowerInvariant()))
                .OrderBy(f => f.LastWriteTime).ThenBy(f => f.Name);
            foreach (FileInfo f in files)
            {
                var content = new XElement("content",
                    new XElement("id", Uri.EscapeDataString(f.Name)),
                    new XElement("date", f.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture)));
                if (kind == "Sound")
                    content.Add(new XElement("name", f.Name));
                root.Add(content);
            }
            return root;
        }

        static byte[] Thumbnail(string path)
        {
            using (Image img = Image.FromFile(path))
            {
                double scale = Math.Min(1.0, 160.0 / Math.Max(img.Width, img.Height));
                using (var thumb = new Bitmap(img, Math.Max(1, (int)(img.Width * scale)), Math.Max(1, (int)(img.Height * scale))))
                using (var ms = new MemoryStream())
                {
                    thumb.Save(ms, ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }

        static byte[] Content(string path, HttpListenerResponse res)
        {
            byte[] data = File.ReadAllBytes(path);
            res.ContentType = "application/octet-stream";
            res.AddHeader("Content-Disposition", "attachment;filename=" + Uri.EscapeDataString(Path.GetFileName(path)));
            return data;
        }

        /// <summary>
        /// Stores the part named "file" of a multipart/form-data body under the given name.
        /// </summary>
        static void Upload(HttpListenerRequest req, string name)
        {
            if (name == "")
                throw new ArgumentException("no filename");
            string boundary = req.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            byte[] delim = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");

            // The body starts with "--boundary": a leading CRLF makes every part start with delim.
            var ms = new MemoryStream();
            ms.Write(new byte[] { 13, 10 }, 0, 2);
            req.InputStream.CopyTo(ms);
            byte[] data = ms.ToArray();

            int pos = IndexOf(data, delim, 0);
            while (pos >= 0)
            {
                int head = pos + delim.Length + 2;
                int dataStart = IndexOf(data, headEnd, head);
                int next = IndexOf(data, delim, head);
                if (dataStart < 0 || next < 0)
                    break;
                dataStart += headEnd.Length;
                if (Encoding.UTF8.GetString(data, head, dataStart - head).Contains(" name=\"file\""))
                {
                    using (FileStream fs = File.Create(Path.Combine(Folder, name)))
                        fs.Write(data, dataStart, next - dataStart);
                    return;
                }
                pos = next;
            }
            throw new InvalidDataException("no part named file");
        }

        static int IndexOf(byte[] data, byte[] what, int from)
        {
            for (int i = from; i <= data.Length - what.Length; i++)
            {
                int j = 0;
                while (j < what.Length && data[i + j] == what[j])
                    j++;
                if (j == what.Length)
                    return i;
            }
            return -1;
        }
    }
}
