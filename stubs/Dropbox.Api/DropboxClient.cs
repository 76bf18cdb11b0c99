/*
 * Stand-in for the Dropbox .NET SDK's DropboxClient: only the members FennoTo calls. Requests
 * use Dropbox's HTTP API shapes (RPC calls with a JSON body; content calls with the argument in
 * the Dropbox-API-Arg header) and go to the base address in the DropboxBaseUrl appSettings value
 * of the program's .config, or the DROPBOX_BASE_URL environment variable: the stand-in server in
 * stubs/DropboxServer. The real SDK's three hosts are one address here. A failed call throws
 * DropboxException with the server's error text.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dropbox.Api.Files.Routes;
using Dropbox.Api.Users.Routes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api
{
	public class DropboxClient : IDisposable
	{
		private readonly HttpClient _Http = new HttpClient();
		private readonly string _Token;

		public DropboxClient(string oauth2AccessToken)
		{
			_Token = oauth2AccessToken;
			Users = new UsersUserRoutes(this);
			Files = new FilesUserRoutes(this);
		}

		public UsersUserRoutes Users { get; }

		public FilesUserRoutes Files { get; }

		public void Dispose()
		{
			_Http.Dispose();
		}

		/// <summary>Read when a call is made, so that a missing setting fails the call, not the constructor.</summary>
		internal static Uri BaseUri
		{
			get
			{
				var url = ConfigurationManager.AppSettings["DropboxBaseUrl"] ?? Environment.GetEnvironmentVariable("DROPBOX_BASE_URL");
				if (string.IsNullOrEmpty(url))
					throw new DropboxException("DropboxBaseUrl is not set.");
				return new Uri(url);
			}
		}

		/// <summary>JSON for a header: Dropbox wants non-ASCII characters escaped there.</summary>
		internal static string HeaderJson(object value)
		{
			return JsonConvert.SerializeObject(value, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
		}

		internal async Task<JObject> RpcAsync(string route, object arg)
		{
			var content = new StringContent(arg == null ? "null" : JsonConvert.SerializeObject(arg), Encoding.UTF8, "application/json");
			using (var response = await SendAsync(route, content).ConfigureAwait(false))
			{
				return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
			}
		}

		/// <summary>A content call; the caller disposes the response.</summary>
		internal Task<HttpResponseMessage> ContentAsync(string route, object arg, Stream body)
		{
			var content = new StreamContent(body ?? Stream.Null);
			content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			content.Headers.Add("Dropbox-API-Arg", HeaderJson(arg));
			return SendAsync(route, content);
		}

		private async Task<HttpResponseMessage> SendAsync(string route, HttpContent content)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, new Uri(BaseUri, "2/" + route)) { Content = content };
			request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _Token);
			var response = await _Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
			{
				var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				response.Dispose();
				throw new DropboxException(string.Format("{0} {1}: {2}", (int)response.StatusCode, route, text));
			}
			return response;
		}
	}

	public class DropboxException : Exception
	{
		public DropboxException(string message) : base(message)
		{
		}
	}
}
