/*
 * Stand-in for the Dropbox .NET SDK's OAuth2 helper: the authorize address of the code flow and
 * the exchange of the code for an access token (oauth2/authorize and oauth2/token of the
 * stand-in server, at the same base address as the API calls).
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api
{
	public enum OAuthResponseType
	{
		Code,
	}

	public class OAuth2Response
	{
		public string AccessToken { get; internal set; }
	}

	public static class DropboxOAuth2Helper
	{
		public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri = null, string state = null)
		{
			var query = "oauth2/authorize?response_type=code&client_id=" + Uri.EscapeDataString(clientId);
			if (redirectUri != null)
				query += "&redirect_uri=" + Uri.EscapeDataString(redirectUri);
			if (state != null)
				query += "&state=" + Uri.EscapeDataString(state);
			return new Uri(DropboxClient.BaseUri, query);
		}

		public static async Task<OAuth2Response> ProcessCodeFlowAsync(string code, string appKey, string appSecret, string redirectUri = null)
		{
			var form = new Dictionary<string, string>
			{
				{ "grant_type", "authorization_code" }, { "code", code }, { "client_id", appKey }, { "client_secret", appSecret },
			};
			if (redirectUri != null)
				form.Add("redirect_uri", redirectUri);
			using (var http = new HttpClient())
			using (var response = await http.PostAsync(new Uri(DropboxClient.BaseUri, "oauth2/token"), new FormUrlEncodedContent(form)).ConfigureAwait(false))
			{
				var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					throw new DropboxException(string.Format("{0} oauth2/token: {1}", (int)response.StatusCode, text));
				return new OAuth2Response { AccessToken = (string)JObject.Parse(text)["access_token"] };
			}
		}
	}
}
