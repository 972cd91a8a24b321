// The in-process web services that stand in for the outside ones the project calls (no internet
// here): each is registered at an address, a setting that the host or a test gives, and answers
// the WWW requests whose address starts with it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WebServices
{
	public class WebRequest
	{
		public readonly string url;
		public readonly byte[] body;
		public readonly Dictionary<string, string> headers;

		public WebRequest(string url, byte[] body, Dictionary<string, string> headers) {
			this.url = url;
			this.body = body;
			this.headers = headers;
		}

		public string bodyText {
			get { return body == null ? string.Empty : Encoding.UTF8.GetString(body); }
		}
	}

	public class WebResponse
	{
		public string text = string.Empty;
		public string error;
	}

	public static class Services
	{
		static readonly List<KeyValuePair<string, Func<WebRequest, WebResponse>>> services = new List<KeyValuePair<string, Func<WebRequest, WebResponse>>>();

		public static void Register(string address, Func<WebRequest, WebResponse> service) {
			services.RemoveAll(s => s.Key == address);
			services.Add(new KeyValuePair<string, Func<WebRequest, WebResponse>>(address, service));
		}

		public static void Clear() {
			services.Clear();
		}

		public static WebResponse Answer(WebRequest request) {
			foreach (KeyValuePair<string, Func<WebRequest, WebResponse>> s in services.OrderByDescending(s => s.Key.Length)) {
				if (request.url.StartsWith(s.Key, StringComparison.Ordinal)) {
					return s.Value(request);
				}
			}
			return new WebResponse { error = "Cannot resolve destination host" };
		}
	}
}
