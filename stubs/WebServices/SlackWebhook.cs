// Stand-in for a Slack incoming webhook (out of reach here): it records each message posted to its
// address (a JSON body: text, username, icon_emoji, channel) and answers "ok"; a body that is not
// such JSON answers an error.
using System.Collections.Generic;
using System.Text.Json;

namespace WebServices
{
	public class SlackWebhook
	{
		public class Post
		{
			public string text;
			public string username;
			public string iconEmoji;
			public string channel;
		}

		public readonly List<Post> posts = new List<Post>();

		public SlackWebhook Register(string address) {
			Services.Register(address, Answer);
			return this;
		}

		WebResponse Answer(WebRequest request) {
			try {
				using (JsonDocument json = JsonDocument.Parse(request.bodyText)) {
					JsonElement root = json.RootElement;
					posts.Add(new Post { text = Text(root, "text"), username = Text(root, "username"), iconEmoji = Text(root, "icon_emoji"), channel = Text(root, "channel") });
				}
			} catch (JsonException) {
				return new WebResponse { error = "400 Bad Request: invalid_payload" };
			}
			return new WebResponse { text = "ok" };
		}

		static string Text(JsonElement root, string property) {
			JsonElement v;
			return root.ValueKind == JsonValueKind.Object && root.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}
	}
}
