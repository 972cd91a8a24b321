// The host's part: what the Unity player does with a scene. `start admin` or `start game` creates
// the root objects that program's scene held, then runs the frame loop, paced on the wall clock,
// until stopped or for the number of seconds given after the name.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

static class Program
{
	static int Main(string[] args) {
		if (args.Length == 0 || (args[0] != "admin" && args[0] != "game")) {
			Console.Error.WriteLine("usage: start admin|game [seconds]");
			return 2;
		}
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : float.PositiveInfinity;
		Scenes.RegisterLevels();
		if (args[0] == "admin") {
			Application.loadedLevelName = "Administration";
			Scenes.Administration();
			// The outside services the admin tasks call, in-process at the addresses the tool
			// uses: geolocation (no location known), the Slack webhook and the push API.
			new WebServices.GeoIpService().Register("http://geoip.nekudo.com/api/");
			new WebServices.SlackWebhook().Register(SlackPoster.instance.webhookUrl);
			new WebServices.PushApi().Register(PlayhavenPushAPIPoster.instance.pushApiUrl);
		} else {
			Scenes.SeedPlayer(PlayerIOClient.PlayerIO.SharedBigDB, "player1", "secret");
			Scenes.Game();
		}
		DateTime begun = DateTime.UtcNow;
		while (Time.time < seconds && !Application.quitting) {
			EngineLoop.Frame();
			TimeSpan ahead = TimeSpan.FromSeconds(Time.realtimeSinceStartup) - (DateTime.UtcNow - begun);
			if (ahead > TimeSpan.Zero) {
				Thread.Sleep(ahead);
			}
		}
		return 0;
	}
}
