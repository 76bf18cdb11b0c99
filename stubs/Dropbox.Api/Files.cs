/*
 * Stand-in for the Dropbox .NET SDK's files namespace: upload (add, or overwrite with
 * WriteMode.Overwrite.Instance), list a folder, download, and a file's thumbnail. Of
 * ListFolderAsync's arguments only the path and recursive are sent; the server returns the whole
 * folder in one answer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Stone;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api.Files
{
	public abstract class WriteMode
	{
		internal abstract string Tag { get; }

		public sealed class Overwrite : WriteMode
		{
			public static readonly Overwrite Instance = new Overwrite();

			private Overwrite()
			{
			}

			internal override string Tag => "overwrite";
		}
	}

	public class Metadata
	{
		public string Name { get; private set; }

		public string PathLower { get; private set; }

		public bool IsFile => this is FileMetadata;

		public bool IsFolder => this is FolderMetadata;

		/// <summary>Reads one entry; one without a ".tag" (an upload or download result) is a file.</summary>
		internal static Metadata From(JToken json)
		{
			// Any tag other than folder, deleted included, becomes a FileMetadata in this stub,
			// where the real SDK reads a deleted entry as DeletedMetadata.
			var m = (string)json[".tag"] == "folder" ? (Metadata)new FolderMetadata() : new FileMetadata();
			m.Name = (string)json["name"];
			m.PathLower = (string)json["path_lower"];
			return m;
		}
	}

	public class FileMetadata : Metadata
	{
	}

	public class FolderMetadata : Metadata
	{
	}

	/// <summary>
	/// Only Entries is filled here; the real ListFolderResult also carries Cursor and HasMore for
	/// paging with ListFolderContinueAsync, which this stub lacks.
	/// </summary>
	public class ListFolderResult
	{
		public IList<Metadata> Entries { get; internal set; }
	}
}

namespace Dropbox.Api.Files.Routes
{
	public class FilesUserRoutes
	{
		private readonly DropboxClient _Client;

		internal FilesUserRoutes(DropboxClient client)
		{
			_Client = client;
		}

		public async Task<FileMetadata> UploadAsync(string path, WriteMode mode = null, Stream body = null)
		{
			var arg = new { path, mode = mode == null ? "add" : mode.Tag };
			using (var response = await _Client.ContentAsync("files/upload", arg, body).ConfigureAwait(false))
			{
				return (FileMetadata)Metadata.From(JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
			}
		}

		public async Task<ListFolderResult> ListFolderAsync(string path, bool recursive = false, bool includeMediaInfo = false,
			bool includeDeleted = false, bool includeHasExplicitSharedMembers = false, bool includeMountedFolders = true,
			uint? limit = null, object sharedLink = null, object includePropertyGroups = null)
		{
			var json = await _Client.RpcAsync("files/list_folder", new { path, recursive }).ConfigureAwait(false);
			return new ListFolderResult { Entries = json["entries"].Select(Metadata.From).ToList() };
		}

		public async Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path)
		{
			return new DownloadResponse(await _Client.ContentAsync("files/download", new { path }, null).ConfigureAwait(false));
		}

		/// <summary>A JPEG thumbnail of an image file, at most 64 by 64 pixels, as the real default.</summary>
		public async Task<IDownloadResponse<FileMetadata>> GetThumbnailAsync(string path)
		{
			return new DownloadResponse(await _Client.ContentAsync("files/get_thumbnail", new { path }, null).ConfigureAwait(false));
		}

		private class DownloadResponse : IDownloadResponse<FileMetadata>
		{
			private readonly HttpResponseMessage _Response;

			internal DownloadResponse(HttpResponseMessage response)
			{
				_Response = response;
				Response = (FileMetadata)Metadata.From(JObject.Parse(response.Headers.GetValues("Dropbox-API-Result").First()));
			}

			public FileMetadata Response { get; }

			public Task<byte[]> GetContentAsByteArrayAsync() => _Response.Content.ReadAsByteArrayAsync();

			public Task<Stream> GetContentAsStreamAsync() => _Response.Content.ReadAsStreamAsync();

			public void Dispose() => _Response.Dispose();
		}
	}
}

namespace Dropbox.Api.Stone
{
	public interface IDownloadResponse<TResponse> : System.IDisposable
	{
		TResponse Response { get; }

		Task<byte[]> GetContentAsByteArrayAsync();

		Task<Stream> GetContentAsStreamAsync();
	}
}
