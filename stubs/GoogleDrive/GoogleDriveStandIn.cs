// Stand-in for Google's OAuth 2.0 token endpoint and for the few Google Drive v3 calls that
// GoogleDriveUtility makes: an HTTP server on 127.0.0.1. It issues tokens for any authorization
// code and fresh access tokens for a refresh token it issued, finds and creates folders, and keeps
// uploaded files in a folder on disk (a Drive folder is a subfolder there). Drive calls need a
// valid bearer token; an unknown or expired one gets 401, as Drive answers. "GET /" stands in for
// Google's home page, the program's internet check ("internet_check_url").
//
// Usage: mono GoogleDriveStandIn.exe <port> <storage folder> [expires_in seconds, default 3600]
// Point the program's config.json at it:
//   "google_drive_token_url":  "http://127.0.0.1:<port>/token"
//   "google_drive_api_url":    "http://127.0.0.1:<port>/drive/v3"
//   "google_drive_upload_url": "http://127.0.0.1:<port>/upload/drive/v3"
//   "internet_check_url":      "http://127.0.0.1:<port>/"
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleDriveStandIn
{
	public class GoogleDriveServer
	{
		const string _folderMimeType = "application/vnd.google-apps.folder";
		const string _folderIdPrefix = "folder-";

		readonly HttpListener _listener = new HttpListener();
		readonly string _storagePath;
		readonly int _expiresInSeconds;
		readonly object _lock = new object();
		readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
		readonly HashSet<string> _refreshTokens = new HashSet<string>();

		public GoogleDriveServer(int port, string storagePath, int expiresInSeconds = 3600)
		{
			_storagePath = Path.GetFullPath(storagePath);
			_expiresInSeconds = expiresInSeconds;
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Usage: GoogleDriveStandIn.exe <port> <storage folder> [expires_in seconds]");
				Environment.Exit(2);
			}

			var server = new GoogleDriveServer(int.Parse(args[0]), args[1], args.Length > 2 ? int.Parse(args[2]) : 3600);
			server.Start();
			Console.WriteLine("Google Drive stand-in listening on http://127.0.0.1:{0}/, files in {1}", args[0], server._storagePath);
			new ManualResetEvent(false).WaitOne();
		}

		public void Start()
		{
			Directory.CreateDirectory(_storagePath);
			_listener.Start();
			var thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("Google Drive stand-in: {0}", e);
					TryAnswer(context, 500, new JObject { ["error"] = new JObject { ["code"] = 500, ["message"] = e.Message } });
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			string method = request.HttpMethod;
			string path = request.Url.AbsolutePath;
			Console.WriteLine("Google Drive stand-in: {0} {1}", method, path);

			if (method == "POST" && path == "/token")
			{
				HandleToken(context);
				return;
			}

			// Google's home page, which the program fetches to tell whether it is online.
			if (method == "GET" && path == "/")
			{
				Answer(context, 200, new JObject());
				return;
			}

			bool isFiles = path == "/drive/v3/files";
			bool isUpload = path == "/upload/drive/v3/files";
			if (!isFiles && !isUpload)
			{
				Answer(context, 404, Error(404, "Not Found"));
				return;
			}

			if (!IsAuthorized(request))
			{
				context.Response.AddHeader("WWW-Authenticate", "Bearer realm=\"https://accounts.google.com/\", error=\"invalid_token\"");
				Answer(context, 401, Error(401, "Request had invalid authentication credentials."));
				return;
			}

			if (isFiles && method == "GET")
				ListFolders(context);
			else if (isFiles && method == "POST")
				CreateFolder(context);
			else if (isUpload && method == "POST")
				UploadFile(context);
			else
				Answer(context, 405, Error(405, "Method Not Allowed"));
		}

		#region Token endpoint

		void HandleToken(HttpListenerContext context)
		{
			var form = ParseForm(ReadText(context.Request));
			string grantType = form.TryGetValue("grant_type", out var g) ? g : null;
			var answer = new JObject();

			lock (_lock)
			{
				// Any non-empty code is accepted here, and client id, secret and redirect URI are
				// not checked, unlike Google, which rejects a code it did not issue.
				if (grantType == "authorization_code" && form.TryGetValue("code", out var code) && code.Length > 0)
				{
					string refreshToken = "1//refresh-" + Guid.NewGuid().ToString("N");
					_refreshTokens.Add(refreshToken);
					answer["refresh_token"] = refreshToken;
				}
				else if (grantType == "refresh_token" && form.TryGetValue("refresh_token", out var refresh) && _refreshTokens.Contains(refresh))
				{
				}
				else
				{
					string error = grantType == "authorization_code" || grantType == "refresh_token" ? "invalid_grant" : "unsupported_grant_type";
					Answer(context, 400, new JObject { ["error"] = error, ["error_description"] = "Bad Request" });
					return;
				}

				string accessToken = "ya29.access-" + Guid.NewGuid().ToString("N");
				_accessTokens[accessToken] = DateTime.UtcNow.AddSeconds(_expiresInSeconds);
				answer["access_token"] = accessToken;
			}

			answer["expires_in"] = _expiresInSeconds;
			answer["scope"] = "https://www.googleapis.com/auth/drive.file";
			answer["token_type"] = "Bearer";
			Answer(context, 200, answer);
		}

		bool IsAuthorized(HttpListenerRequest request)
		{
			string header = request.Headers["Authorization"] ?? string.Empty;
			if (!header.StartsWith("Bearer "))
				return false;

			lock (_lock)
			{
				return _accessTokens.TryGetValue(header.Substring("Bearer ".Length), out var expires) && expires > DateTime.UtcNow;
			}
		}

		#endregion

		#region Drive calls

		/// <summary>
		/// files.list, for folders only: answers the folders whose name the q parameter asks for.
		/// </summary>
		void ListFolders(HttpListenerContext context)
		{
			string query = context.Request.QueryString["q"] ?? string.Empty;
			// Only the name clause of q is matched here. Other clauses such as mimeType, trashed
			// or parents are ignored, unlike Drive, which applies them all.
			var nameMatch = Regex.Match(query, @"name\s*=\s*'((?:[^'\\]|\\.)*)'");
			var files = new JArray();

			foreach (var folder in Directory.GetDirectories(_storagePath).Select(Path.GetFileName))
			{
				if (!nameMatch.Success || Regex.Unescape(nameMatch.Groups[1].Value) == folder)
					files.Add(new JObject { ["id"] = _folderIdPrefix + folder, ["name"] = folder, ["mimeType"] = _folderMimeType });
			}

			Answer(context, 200, new JObject { ["files"] = files });
		}

		/// <summary>
		/// files.create with metadata only: makes a folder.
		/// </summary>
		void CreateFolder(HttpListenerContext context)
		{
			var metadata = JObject.Parse(ReadText(context.Request));
			// Parents in the metadata are ignored here, so every folder is made at the top. A name
			// already taken gives back the existing folder, whereas Drive makes a second folder
			// with a new id.
			string name = SafeName((string)metadata["name"]);
			if (name == null || (string)metadata["mimeType"] != _folderMimeType)
			{
				Answer(context, 400, Error(400, "Only folders can be created without content."));
				return;
			}

			Directory.CreateDirectory(Path.Combine(_storagePath, name));
			Answer(context, 200, new JObject { ["id"] = _folderIdPrefix + name, ["name"] = name, ["mimeType"] = _folderMimeType });
		}

		/// <summary>
		/// files.create with uploadType=multipart: a JSON metadata part, then the content part.
		/// </summary>
		void UploadFile(HttpListenerContext context)
		{
			var boundaryMatch = Regex.Match(context.Request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)\"?");
			if (context.Request.QueryString["uploadType"] != "multipart" || !boundaryMatch.Success)
			{
				Answer(context, 400, Error(400, "Only uploadType=multipart is served."));
				return;
			}

			var parts = SplitMultipart(ReadBytes(context.Request), boundaryMatch.Groups[1].Value);
			if (parts.Count != 2)
			{
				Answer(context, 400, Error(400, "Expected a metadata part and a media part."));
				return;
			}

			var metadata = JObject.Parse(Encoding.UTF8.GetString(parts[0]));
			string name = SafeName((string)metadata["name"]) ?? "Untitled";
			string folder = _storagePath;
			string parent = (string)metadata["parents"]?.FirstOrDefault();
			if (parent != null)
			{
				string folderName = parent.StartsWith(_folderIdPrefix) ? SafeName(parent.Substring(_folderIdPrefix.Length)) : null;
				folder = folderName == null ? null : Path.Combine(_storagePath, folderName);
				if (folder == null || !Directory.Exists(folder))
				{
					Answer(context, 404, Error(404, "File not found: " + parent + "."));
					return;
				}
			}

			// Drive keeps files of the same name side by side; here a number is added.
			string target = Path.Combine(folder, name);
			for (int i = 1; File.Exists(target); i++)
				target = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name));

			File.WriteAllBytes(target, parts[1]);
			Answer(context, 200, new JObject { ["id"] = "file-" + Guid.NewGuid().ToString("N"), ["name"] = name });
		}

		#endregion

		#region Helpers

		static string SafeName(string name)
		{
			if (string.IsNullOrEmpty(name) || name == "." || name == ".." || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return null;
			return name;
		}

		static JObject Error(int code, string message)
		{
			return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var result = new Dictionary<string, string>();
			foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var keyValue = pair.Split(new[] { '=' }, 2);
				string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
				result[Decode(keyValue[0])] = keyValue.Length > 1 ? Decode(keyValue[1]) : string.Empty;
			}
			return result;
		}

		static List<byte[]> SplitMultipart(byte[] body, string boundary)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			var positions = new List<int>();
			for (int i = IndexOf(body, delimiter, 0); i >= 0; i = IndexOf(body, delimiter, i + delimiter.Length))
				positions.Add(i);

			var parts = new List<byte[]>();
			for (int k = 0; k + 1 < positions.Count; k++)
			{
				int contentStart = IndexOf(body, headerEnd, positions[k]) + headerEnd.Length;
				int contentEnd = positions[k + 1] - 2; // the CRLF before the next delimiter
				if (contentStart < headerEnd.Length || contentEnd < contentStart)
					continue;
				parts.Add(body.Skip(contentStart).Take(contentEnd - contentStart).ToArray());
			}
			return parts;
		}

		static int IndexOf(byte[] data, byte[] pattern, int start)
		{
			for (int i = start; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
					j++;
				if (j == pattern.Length)
					return i;
			}
			return -1;
		}

		static byte[] ReadBytes(HttpListenerRequest request)
		{
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		static string ReadText(HttpListenerRequest request)
		{
			return Encoding.UTF8.GetString(ReadBytes(request));
		}

		static void Answer(HttpListenerContext context, int status, JObject json)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=UTF-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static void TryAnswer(HttpListenerContext context, int status, JObject json)
		{
			try
			{
				Answer(context, status, json);
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
