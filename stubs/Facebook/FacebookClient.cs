// Stand-in for the Facebook SDK for .NET (namespace Facebook), with the members that
// FacebookShareModel and WindowModalFacebookLogin call: the login dialog's address, and Graph
// calls that answer dynamic JSON-shaped objects (ExpandoObject, lists and plain values). The Graph
// service behind it is GraphStandIn, in the same assembly.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Facebook
{
	/// <summary>
	/// A Graph error about the access token; its message reads "(OAuthException - #code) ...".
	/// </summary>
	public class FacebookOAuthException : Exception
	{
		public FacebookOAuthException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A file sent as a Graph call's parameter.
	/// </summary>
	public class FacebookMediaStream
	{
		public string ContentType { get; set; }
		public string FileName { get; set; }
		public Stream Value { get; private set; }

		public FacebookMediaStream SetValue(Stream value)
		{
			Value = value;
			return this;
		}
	}

	public class FacebookClient
	{
		public FacebookClient()
		{
		}

		public FacebookClient(string accessToken)
		{
			AccessToken = accessToken;
		}

		public string AccessToken { get; set; }

		/// <summary>
		/// The login dialog's address with the parameters (an ExpandoObject or an anonymous object)
		/// as its query.
		/// </summary>
		public Uri GetLoginUrl(object parameters)
		{
			var query = Parameters(parameters).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
			return new Uri("https://www.facebook.com/dialog/oauth?" + string.Join("&", query));
		}

		public Task<object> GetTaskAsync(string path)
		{
			return GetTaskAsync(path, null);
		}

		public Task<object> GetTaskAsync(string path, object parameters)
		{
			return Task.Run(() => GraphStandIn.Get(AccessToken, path));
		}

		public Task<object> PostTaskAsync(string path, object parameters)
		{
			return Task.Run(() => GraphStandIn.Post(AccessToken, path, Parameters(parameters)));
		}

		static IDictionary<string, object> Parameters(object parameters)
		{
			if (parameters == null)
				return new Dictionary<string, object>();
			if (parameters is IDictionary<string, object> dictionary)
				return dictionary;
			return parameters.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parameters));
		}
	}
}
