// Stand-in for Facebook's Graph API, behind the SDK stand-in (FacebookClient). It keeps its state
// in the folder named by the FASTFOTO_FACEBOOK environment variable:
//   user.json               the signed-in user, {"id", "name"} (a default user is written when
//                           there is none)
//   tokens.json             each access token it accepts, with its expiry (UTC)
//   albums/<id>/album.json  an album, with its photos and their comments in upload order
//   albums/<id>/<photo id>_<file name>  an uploaded photo
// The sign-in page is the stand-in web view, which makes up tokens of the form "standin-<hex>"
// and grants them an hour: the first Graph call with such a token records it as issued then. Any
// other token, or one past its expiry, gets Graph's OAuth error #190. Without the folder variable
// the service cannot be reached. Calls served: GET me, GET me/albums, POST me/albums (name),
// POST <album id>/photos (message, source).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Facebook
{
	static class GraphStandIn
	{
		const string _folderVariable = "FASTFOTO_FACEBOOK";
		const string _signInTokenPrefix = "standin-";
		static readonly TimeSpan _signInTokenLifetime = TimeSpan.FromHours(1);
		static readonly object _lock = new object();
		static long _lastId;

		internal static object Get(string token, string path)
		{
			lock (_lock)
			{
				string folder = Authorize(token);
				switch (path.Trim('/'))
				{
					case "me":
						return Answer(User(folder));
					case "me/albums":
						var albums = Albums(folder).Select(x => { x.Remove("photos"); return x; });
						return Answer(new JObject { ["data"] = new JArray(albums) });
				}
				throw Unsupported("GET", path);
			}
		}

		internal static object Post(string token, string path, IDictionary<string, object> parameters)
		{
			lock (_lock)
			{
				string folder = Authorize(token);
				var parts = path.Trim('/').Split('/');
				if (parts.Length == 2 && parts[0] == "me" && parts[1] == "albums")
				{
					string albumId = NewId();
					Directory.CreateDirectory(Path.Combine(folder, "albums", albumId));
					SaveAlbum(folder, new JObject { ["id"] = albumId, ["name"] = (string)parameters["name"], ["can_upload"] = true,
						["type"] = "normal", ["privacy"] = "everyone", ["from"] = User(folder), ["photos"] = new JArray() });
					return Answer(new JObject { ["id"] = albumId });
				}

				var album = parts.Length == 2 && parts[1] == "photos" ? Albums(folder).FirstOrDefault(x => (string)x["id"] == parts[0]) : null;
				if (album != null)
				{
					var source = (FacebookMediaStream)parameters["source"];
					string photoId = NewId();
					string fileName = photoId + "_" + Path.GetFileName(source.FileName);
					using (var file = File.Create(Path.Combine(folder, "albums", parts[0], fileName)))
					using (source.Value)
						source.Value.CopyTo(file);
					object message;
					((JArray)album["photos"]).Add(new JObject { ["id"] = photoId, ["file"] = fileName, ["message"] = parameters.TryGetValue("message", out message) ? message as string : null });
					SaveAlbum(folder, album);
					return Answer(new JObject { ["id"] = photoId, ["post_id"] = (string)User(folder)["id"] + "_" + photoId });
				}
				throw Unsupported("POST", path);
			}
		}

		/// <summary>The store's folder, when the token is one the service issued and has not expired.</summary>
		static string Authorize(string token)
		{
			string folder = Environment.GetEnvironmentVariable(_folderVariable);
			if (string.IsNullOrEmpty(folder))
				throw new WebException("Unable to connect to the remote server");
			Directory.CreateDirectory(folder);

			string tokensFile = Path.Combine(folder, "tokens.json");
			var tokens = File.Exists(tokensFile) ? JObject.Parse(File.ReadAllText(tokensFile)) : new JObject();
			var expires = (DateTime?)tokens[token ?? ""];
			if (expires == null && token != null && token.StartsWith(_signInTokenPrefix))
			{
				tokens[token] = DateTime.UtcNow.Add(_signInTokenLifetime);
				File.WriteAllText(tokensFile, tokens.ToString());
			}
			else if (expires == null)
				throw new FacebookOAuthException("(OAuthException - #190) Invalid OAuth access token.");
			else if (expires.Value.ToUniversalTime() < DateTime.UtcNow)
				throw new FacebookOAuthException("(OAuthException - #190) Error validating access token: Session has expired.");
			return folder;
		}

		static JObject User(string folder)
		{
			string userFile = Path.Combine(folder, "user.json");
			if (!File.Exists(userFile))
				File.WriteAllText(userFile, new JObject { ["id"] = "100000000000001", ["name"] = "FastFoto Tester" }.ToString());
			return JObject.Parse(File.ReadAllText(userFile));
		}

		/// <summary>The albums, oldest first.</summary>
		static IEnumerable<JObject> Albums(string folder)
		{
			string albums = Path.Combine(folder, "albums");
			if (!Directory.Exists(albums))
				return new JObject[0];
			return Directory.GetDirectories(albums).Select(x => Path.Combine(x, "album.json")).Where(File.Exists)
				.Select(x => JObject.Parse(File.ReadAllText(x))).OrderBy(x => (string)x["id"]).ToList();
		}

		static void SaveAlbum(string folder, JObject album)
		{
			File.WriteAllText(Path.Combine(folder, "albums", (string)album["id"], "album.json"), album.ToString());
		}

		/// <summary>Numeric ids, each greater than the one before.</summary>
		static string NewId()
		{
			_lastId = Math.Max(_lastId + 1, DateTime.UtcNow.Ticks);
			return _lastId.ToString();
		}

		static object Answer(JObject json)
		{
			return JsonConvert.DeserializeObject<ExpandoObject>(json.ToString(), new ExpandoObjectConverter());
		}

		static Exception Unsupported(string method, string path)
		{
			return new ArgumentException("(GraphMethodException - #100) Unsupported " + method + " request: " + path);
		}
	}
}
