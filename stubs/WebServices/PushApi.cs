// Stand-in for the push notification API (Playhaven's, out of reach here): it records each push
// posted to its address (a JSON body of text fields: device, platform, language, type, data...) and
// answers "ok"; a body that is not such JSON answers an error.
using System.Collections.Generic;
using System.Text.Json;

namespace WebServices
{
	public class PushApi
	{
		// Each push received, field -> value.
		public readonly List<Dictionary<string, string>> pushes = new List<Dictionary<string, string>>();

		public PushApi Register(string address) {
			Services.Register(address, Answer);
			return this;
		}

		WebResponse Answer(WebRequest request) {
			var push = new Dictionary<string, string>();
			try {
				using (JsonDocument json = JsonDocument.Parse(request.bodyText)) {
					foreach (JsonProperty p in json.RootElement.EnumerateObject()) {
						push[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
					}
				}
			} catch (JsonException) {
				return new WebResponse { error = "400 Bad Request" };
			} catch (System.InvalidOperationException) {
				return new WebResponse { error = "400 Bad Request" };
			}
			pushes.Add(push);
			return new WebResponse { text = "ok" };
		}
	}
}
