/*
 * Stand-in for the Dropbox .NET SDK's users namespace: the current account's e-mail address and
 * display name, read from users/get_current_account.
 */
using System.Threading.Tasks;
using Dropbox.Api.Users;

namespace Dropbox.Api.Users
{
	public class FullAccount
	{
		public string Email { get; internal set; }

		public Name Name { get; internal set; }
	}

	public class Name
	{
		public string DisplayName { get; internal set; }
	}
}

namespace Dropbox.Api.Users.Routes
{
	public class UsersUserRoutes
	{
		private readonly DropboxClient _Client;

		internal UsersUserRoutes(DropboxClient client)
		{
			_Client = client;
		}

		public async Task<FullAccount> GetCurrentAccountAsync()
		{
			var json = await _Client.RpcAsync("users/get_current_account", null).ConfigureAwait(false);
			return new FullAccount
			{
				Email = (string)json["email"],
				Name = new Name { DisplayName = (string)json["name"]["display_name"] },
			};
		}
	}
}
