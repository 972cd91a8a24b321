// Stand-in for the Facebook SDK for Unity (no Facebook here): a login is accepted at once; the
// profile, the friends who play the game and their pictures are only what a host or test gives.
// The invite dialogs show nothing: the requests are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
	// Given by a host or test: the profile a login gets, the friends (Facebook id to name) who
	// play the game, and pictures by Facebook id.
	public static string UserId = string.Empty;
	public static string UserName = string.Empty;
	public static Dictionary<string, string> Friends = new Dictionary<string, string>();
	public static Dictionary<string, Texture2D> Pictures = new Dictionary<string, Texture2D>();

	public static bool IsLoggedIn;
	// The invite dialogs asked, their messages in order.
	public static List<string> AppRequests = new List<string>();

	public static void Login(Action<bool> callback)
	{
		IsLoggedIn = true;
		callback(true);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	/// <summary>
	/// The picture given for that id, or a blank one.
	/// </summary>
	public static void GetPicture(string userId, Action<Texture2D> callback)
	{
		Texture2D picture;
		if (!Pictures.TryGetValue(userId, out picture)) {
			picture = new Texture2D();
			picture.name = userId;
		}
		callback(picture);
	}

	public static void AppRequest(string message)
	{
		AppRequests.Add(message);
	}

	public static void Reset()
	{
		UserId = string.Empty;
		UserName = string.Empty;
		Friends.Clear();
		Pictures.Clear();
		IsLoggedIn = false;
		AppRequests.Clear();
	}
}
