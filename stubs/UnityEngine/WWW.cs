// Stand-in for UnityEngine.WWW (no internet here): a request is answered on a later frame by the
// in-process service registered for the start of its address (WebServices), never by the network.
// An address with no service answers the error "Cannot resolve destination host".
using System;
using System.Collections.Generic;
using WebServices;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null, null) {
		}

		public WWW(string url, byte[] postData) : this(url, postData, null) {
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			var request = new WebRequest(url, postData, headers ?? new Dictionary<string, string>());
			EngineLoop.Later(() => {
				WebResponse response = Services.Answer(request);
				if (response.error != null) {
					error = response.error;
				} else {
					text = response.text;
				}
				isDone = true;
			});
		}

		public override bool keepWaiting {
			get { return !isDone; }
		}
	}
}
