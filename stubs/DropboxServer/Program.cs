/*
 * Stand-in Dropbox server for the Dropbox.Api stand-in (stubs/Dropbox.Api). It listens on
 * 127.0.0.1 and keeps the account's files in a folder, and serves, in Dropbox's HTTP API shapes:
 * users/get_current_account, files/upload, files/list_folder, files/download and
 * files/get_thumbnail, each checking the bearer token; and the OAuth2 code flow: oauth2/authorize
 * redirects at once to the redirect URI with a code (or shows the code when there is none), and
 * oauth2/token exchanges the code, with the app key and secret, for a new token that it then
 * accepts. Dropbox paths are matched to the folder's names without regard to case. The account
 * is the user running the server.
 *
 *   mono DropboxServer.exe --port 8790 --folder <folder> [--token <token>] [--app-key <key> --app-secret <secret>]
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DropboxServer
{
	internal class ApiError : Exception
	{
		public readonly int Status;

		public ApiError(int status, string summary) : base(summary)
		{
			Status = status;
		}
	}

	internal static class Program
	{
		private static string _Root;
		private static string _AppKey;
		private static string _AppSecret;
		private static readonly HashSet<string> _Tokens = new HashSet<string>();
		/// <summary>Codes handed out by oauth2/authorize, each with the redirect URI it was asked with.</summary>
		private static readonly Dictionary<string, string> _Codes = new Dictionary<string, string>();

		private static int Main(string[] args)
		{
			var opts = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i += 2)
				opts[args[i]] = args[i + 1];
			if (!opts.ContainsKey("--port") || !opts.ContainsKey("--folder"))
			{
				Console.Error.WriteLine("usage: DropboxServer.exe --port <port> --folder <folder> [--token <token>] [--app-key <key> --app-secret <secret>]");
				return 2;
			}
			_Root = Path.GetFullPath(opts["--folder"]);
			Directory.CreateDirectory(_Root);
			if (opts.ContainsKey("--token"))
				_Tokens.Add(opts["--token"]);
			opts.TryGetValue("--app-key", out _AppKey);
			opts.TryGetValue("--app-secret", out _AppSecret);

			var listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", opts["--port"]));
			listener.Start();
			Console.WriteLine("Dropbox stand-in on http://127.0.0.1:{0}/, files in {1}", opts["--port"], _Root);
			while (true)
			{
				var ctx = listener.GetContext();
				try
				{
					try
					{
						Handle(ctx);
					}
					catch (ApiError e)
					{
						var error = new JObject { [".tag"] = e.Message.Split('/')[0] };
						Send(ctx, e.Status, "application/json", JsonConvert.SerializeObject(new { error_summary = e.Message, error }));
					}
					catch (Exception e)
					{
						Send(ctx, 500, "text/plain", e.Message);
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e.Message); // the client went away
				}
			}
		}

		private static void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			switch (req.Url.AbsolutePath)
			{
				case "/oauth2/authorize":
					Authorize(ctx);
					return;
				case "/oauth2/token":
					Token(ctx);
					return;
			}
			var auth = req.Headers["Authorization"] ?? "";
			if (!auth.StartsWith("Bearer ") || !_Tokens.Contains(auth.Substring(7)))
				throw new ApiError(401, "invalid_access_token/");
			var arg = req.Headers["Dropbox-API-Arg"] != null ? JObject.Parse(req.Headers["Dropbox-API-Arg"]) : null;
			switch (req.Url.AbsolutePath)
			{
				case "/2/users/get_current_account":
					var user = Environment.UserName;
					// The account is built from the local user name with only account_id, name and
					// email, where Dropbox's answer also carries fields such as email_verified,
					// country, locale and account_type.
					Send(ctx, 200, "application/json", JsonConvert.SerializeObject(new
					{
						account_id = "dbid:" + user,
						name = new { given_name = user, surname = "", familiar_name = user, display_name = user, abbreviated_name = user.Substring(0, 1) },
						email = user + "@localhost",
					}));
					break;
				case "/2/files/list_folder":
					var body = JObject.Parse(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd());
					var dir = Resolve((string)body["path"]);
					if (!Directory.Exists(dir))
						throw new ApiError(409, File.Exists(dir) ? "path/not_folder/" : "path/not_found/");
					var option = (bool?)body["recursive"] == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
					var entries = Directory.EnumerateFileSystemEntries(dir, "*", option).Select(Entry).ToList();
					// Every entry comes in one answer with has_more false and an empty cursor,
					// where Dropbox pages long listings and hands back a cursor for
					// files/list_folder/continue, which this stub does not serve.
					Send(ctx, 200, "application/json", JsonConvert.SerializeObject(new { entries, cursor = "", has_more = false }));
					break;
				case "/2/files/upload":
					var file = Resolve((string)arg["path"]);
					if (File.Exists(file) && (string)arg["mode"] != "overwrite")
						throw new ApiError(409, "path/conflict/file/");
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					using (var fs = File.Create(file))
						req.InputStream.CopyTo(fs);
					var meta = Entry(file);
					meta.Remove(".tag");
					Send(ctx, 200, "application/json", meta.ToString(Formatting.None));
					break;
				case "/2/files/download":
					SendFile(ctx, Existing((string)arg["path"]), File.ReadAllBytes);
					break;
				case "/2/files/get_thumbnail":
					var size = Regex.Match((string)arg["size"] ?? "w64h64", @"w(\d+)h(\d+)");
					SendFile(ctx, Existing((string)arg["path"]), f => Thumbnail(f, int.Parse(size.Groups[1].Value), int.Parse(size.Groups[2].Value)));
					break;
				default:
					Send(ctx, 404, "text/plain", "Unknown endpoint");
					break;
			}
		}

		private static void Authorize(HttpListenerContext ctx)
		{
			var q = ctx.Request.QueryString;
			if (_AppKey == null || q["client_id"] != _AppKey)
				throw new ApiError(400, "invalid_client/");
			if (q["response_type"] != "code")
				throw new ApiError(400, "unsupported_response_type/");
			var code = Guid.NewGuid().ToString("N");
			// Codes here never expire and stay until they are exchanged, while Dropbox's
			// authorization codes are short-lived.
			_Codes[code] = q["redirect_uri"] ?? "";
			if (q["redirect_uri"] == null)
			{
				Send(ctx, 200, "text/plain", code);
				return;
			}
			var location = q["redirect_uri"] + (q["redirect_uri"].Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code);
			if (q["state"] != null)
				location += "&state=" + Uri.EscapeDataString(q["state"]);
			ctx.Response.Redirect(location);
			ctx.Response.Close();
		}

		private static void Token(HttpListenerContext ctx)
		{
			var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
			if (_AppKey == null || form["client_id"] != _AppKey || form["client_secret"] != _AppSecret)
				throw new ApiError(400, "invalid_client/");
			string redirect;
			if (form["grant_type"] != "authorization_code" || form["code"] == null
				|| !_Codes.TryGetValue(form["code"], out redirect) || redirect != (form["redirect_uri"] ?? ""))
				throw new ApiError(400, "invalid_grant/");
			_Codes.Remove(form["code"]);
			// Shaped as Dropbox's tokens are (not Base64), so the client's DecryptString of a saved
			// token throws and the token is used as it is.
			var token = "sl." + Guid.NewGuid().ToString("N");
			// Tokens live only in this in-memory set, so they never expire, unlike Dropbox's
			// short-lived tokens, and all but the --token one are gone once the server stops.
			_Tokens.Add(token);
			Send(ctx, 200, "application/json", JsonConvert.SerializeObject(new
			{
				access_token = token, token_type = "bearer", account_id = "dbid:" + Environment.UserName, uid = Environment.UserName,
			}));
		}

		/// <summary>The local path of a Dropbox path, taking each existing name that matches without regard to case.</summary>
		private static string Resolve(string path)
		{
			var local = _Root;
			foreach (var part in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var match = Directory.Exists(local)
					? Directory.EnumerateFileSystemEntries(local).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase))
					: null;
				local = match ?? Path.Combine(local, part);
			}
			return local;
		}

		private static string Existing(string path)
		{
			var file = Resolve(path);
			if (!File.Exists(file))
				throw new ApiError(409, "path/not_found/");
			return file;
		}

		private static JObject Entry(string local)
		{
			var display = local.Substring(_Root.Length).Replace(Path.DirectorySeparatorChar, '/');
			// An entry here has only the tag, the name, the two paths and, for files, the size;
			// Dropbox's metadata also carries fields such as id, rev, client_modified,
			// server_modified and content_hash.
			var entry = new JObject
			{
				[".tag"] = Directory.Exists(local) ? "folder" : "file",
				["name"] = Path.GetFileName(local),
				["path_lower"] = display.ToLowerInvariant(),
				["path_display"] = display,
			};
			if (File.Exists(local))
				entry["size"] = new FileInfo(local).Length;
			return entry;
		}

		private static byte[] Thumbnail(string file, int width, int height)
		{
			using (var image = Image.FromFile(file))
			{
				var scale = Math.Min(1.0, Math.Min((double)width / image.Width, (double)height / image.Height));
				using (var thumb = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
				using (var ms = new MemoryStream())
				{
					thumb.Save(ms, ImageFormat.Jpeg);
					return ms.ToArray();
				}
			}
		}

		private static void SendFile(HttpListenerContext ctx, string file, Func<string, byte[]> content)
		{
			var data = content(file);
			var meta = Entry(file);
			meta.Remove(".tag");
			ctx.Response.Headers["Dropbox-API-Result"] = JsonConvert.SerializeObject(meta,
				new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
			Send(ctx, 200, "application/octet-stream", data);
		}

		private static void Send(HttpListenerContext ctx, int status, string contentType, string text)
		{
			Send(ctx, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		private static void Send(HttpListenerContext ctx, int status, string contentType, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}
	}
}
