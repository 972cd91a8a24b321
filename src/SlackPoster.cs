using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Posts messages to a Slack channel through an incoming webhook (a JSON body with the text, the
/// name and emoji shown as the sender, and the channel when one is set).
/// </summary>
public class SlackPoster : MonoBehaviour
{
	static SlackPoster mInst;

	// The incoming webhook's address (a setting).
	public string webhookUrl = "http://localhost/slack/webhook";
	// The channel to post in; empty posts in the webhook's own channel.
	public string channel = string.Empty;

	public static SlackPoster instance {
		get {
			return mInst;
		}
	}

	void Awake()
	{
		if (mInst == null) mInst = this;
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Sends on its own: the caller does not wait. A failed post is only logged.
	/// </summary>
	public void postOnSlack(string userName, string text, string iconEmoji)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["text"] = text;
		payload["username"] = userName;
		payload["icon_emoji"] = iconEmoji;
		if (!string.IsNullOrEmpty(channel))
		{
			payload["channel"] = channel;
		}
		StartCoroutine(post(JsonSerializer.Serialize(payload)));
	}

	IEnumerator post(string json)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		WWW www = new WWW(webhookUrl, Encoding.UTF8.GetBytes(json), headers);
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("Slack post failed : " + www.error);
		}
	}
}
