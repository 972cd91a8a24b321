/*
 * Runs the admin tool's background tasks end to end. Each test seeds the shared database, starts a
 * task from its panel, and then steps frames or simulated seconds until a status text or an
 * in-process service shows the result. The constructor registers the services at the addresses the
 * scene's posters hold and points the table parser at a fresh directory before any frame runs.
 * Helpers read back what the tasks produced: messages sent on the admin connection, decoded
 * session uploads, and the sorted keys of extracted tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PlayerIOClient;
using UnityEngine;
using WebServices;
using Xunit;

// The admin tool's background tasks (extraction, geolocation, purchase notices, pushes) and sales,
// started from their panels as the admin scene holds them, against the in-memory BigDB and the
// in-process geolocation, Slack and push services. Extracted tables go to a temp directory.
public class AdminTasksTests : Scene, IDisposable
{
	const string GeoAddress = "http://geoip.nekudo.com/api/";
	/// <summary>
	/// Field initializers run before the constructor body, so the scene loaded there already sees
	/// this empty database.
	/// </summary>
	readonly BigDB db = PlayerIO.SharedBigDB = new BigDB();
	/// <summary>
	/// A new directory per test instance keeps each test's extracted tables apart from every other
	/// run's.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));
	readonly AdministrationManager admin;
	readonly GeoIpService geo;
	readonly SlackWebhook slack;
	readonly PushApi push;
	/// <summary>
	/// One timestamp serves every seeded date, so "an hour ago" in a test and the windows the tasks
	/// compute agree.
	/// </summary>
	readonly DateTime now = DateTime.UtcNow;

	public AdminTasksTests() {
		Scenes.Administration();
		// The addresses are read from the posters' instances, which exist only once the scene is
		// loaded, and they are registered before the first frame.
		geo = new GeoIpService().Register(GeoAddress);
		slack = new SlackWebhook().Register(SlackPoster.instance.webhookUrl);
		push = new PushApi().Register(PlayhavenPushAPIPoster.instance.pushApiUrl);
		// Set before any frame runs, so the tables the tasks write and read all go under dir.
		AnalyticsEngine.instance.GetComponent<JSONBDDParser>().fileDirectory = dir;
		EngineLoop.Frames(3);
		admin = AdministrationManager.instance;
		// Every test below needs the admin connection, which the three frames must have opened.
		Assert.True(admin.connected);
	}

	/// <summary>
	/// Hides the base Dispose; the scene is torn down first, then the directory is removed if a
	/// task created it.
	/// </summary>
	public new void Dispose() {
		base.Dispose();
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}

	/// <summary>
	/// Checks done before each frame and stops once it holds or the budget runs out, then asserts
	/// it. A task that never finishes fails the test instead of hanging it, and a condition already
	/// true costs no frame.
	/// </summary>
	static void Until(Func<bool> done, int frames = 500) {
		for (int i = 0; i < frames && !done(); i++) {
			EngineLoop.Frame();
		}
		Assert.True(done());
	}

	Message[] SentOfType(string type) {
		return admin.pioconnection.Sent.Where(m => m.Type == type).ToArray();
	}

	// The records of each "sessionLocalisation" upload.
	string[] Uploads() {
		// Each upload carries its records as a UTF-8 byte array in the message's first value.
		return SentOfType("sessionLocalisation").Select(m => Encoding.UTF8.GetString(m.GetByteArray(0))).ToArray();
	}

	void PutSession(string id, string userId, string ip, DateTime date, DateTime endDate, params DatabaseObject[] actions) {
		var array = new DatabaseArray();
		foreach (DatabaseObject a in actions) array.Add(a);
		db.Put("Sessions", id, new DatabaseObject().Set("userId", userId).Set("ipAdress", ip).Set("date", date).Set("endDate", endDate).Set("actions", array));
	}

	static DatabaseObject Bought(string item) {
		// An "ItemBought" action whose first value is the item id that the purchase notices read.
		return new DatabaseObject().Set("action", "ItemBought").Set("actionValues", new DatabaseArray().Add(item).Add("1"));
	}

	string[] Keys(string table) {
		var documents = AnalyticsEngine.instance.GetComponent<JSONBDDParser>().loadTable(table);
		// Null when the parser finds no file for the table; otherwise the keys are sorted so
		// assertions do not depend on file order.
		return documents == null ? null : documents.Keys.OrderBy(k => k).ToArray();
	}

	// ---- extraction at an interval ----

	[Fact]
	public void ExtractionRunsOnceAnIntervalIntoTheTablesAndTellsWhenItFinished() {
		// u1 and s1 fall in the two-hour window before now; u0 and s0, three days back, fall
		// outside it, so only the recent keys are written.
		db.Put("Users", "u1", new DatabaseObject().Set("lastConnection", now.AddHours(-1)));
		db.Put("Users", "u0", new DatabaseObject().Set("lastConnection", now.AddDays(-3)));
		db.Put("Islands", "u1", new DatabaseObject().Set("gold", 10));
		db.Put("Islands", "u0", new DatabaseObject().Set("gold", 20));
		PutSession("s1", "u1", "", now.AddHours(-2), now.AddHours(-1));
		PutSession("s0", "u0", "", now.AddDays(-3), now.AddDays(-3));
		ExtractionUIManager ui = ExtractionUIManager.instance;
		// A one-hour interval between extractions; the restart below comes within it.
		ui.refreshHours.text = "1";
		ui.startDate.Init(now.AddHours(-2));
		// Turns off the boat, combat and campaign tables, so the result line lists only Sessions
		// and Islands.
		ui.task.boatsPompe = ui.task.combatsPompe = ui.task.campainResultsPompe = ui.task.randomCampainLevelsPompe = false;

		ui.startStopExtraction();
		Until(() => ui.extractStatus.text.StartsWith("Last extraction finished in "));
		Assert.Empty(Debug.errors);
		Assert.Equal(new[] { "s1" }, Keys("Sessions"));
		Assert.Equal(new[] { "u1" }, Keys("Islands"));
		// Boats was switched off, so no Boats file exists and Keys returns null.
		Assert.Null(Keys("Boats"));
		Assert.Equal("Sessions : 1, Islands : 1", ui.extractionResult.text);
		// The server is asked once to check the finished extraction.
		Assert.Single(SentOfType("checkExtraction"));
		Assert.False(ui.task.enabled);
		Assert.Equal("Disconnected", ui.connectionStatus.text);
		// The start date moves to the end of the extracted window, at or after now, so the next
		// run continues from there.
		Assert.True(ui.startDate.date >= now);
		Assert.Contains("TaskPompage", LocalTasksManager.instance.lastFinishedTasks);

		// Started again within the hour: no new extraction.
		ui.startStopExtraction();
		// After two toggles the extraction is on again, yet within the hour no second
		// checkExtraction goes out.
		ui.startStopExtraction();
		EngineLoop.Frames(20);
		Assert.Single(SentOfType("checkExtraction"));
		Assert.Equal("Stop extract", ui.extractMessageButtonLabel.text);
	}

	// ---- geolocation of new and archived sessions ----

	[Fact]
	public void NewThenArchivedSessionsAreGeolocatedAndSentToTheServer() {
		geo.Add("1.2.3.4", "FR", "France", "Lyon", "Europe/Paris", 45.75, 4.85);
		PutSession("s1", "u1", "1.2.3.4", now, now);
		PutSession("s2", "u2", "1.2.3.4", now, now);
		PutSession("s3", "u3", "6.6.6.6", now, now);
		// A session from yesterday, outside the live pass; only the archive pass below picks it
		// up.
		PutSession("old", "u1", "1.2.3.4", now.Date.AddDays(-1), now.Date.AddDays(-1).AddHours(1));
		LocalizationUIManager ui = LocalizationUIManager.instance;

		ui.startStopPushMessage();
		Until(() => ui.extractStatus.text.StartsWith("Last loc done in "));
		// A record is the session id, country code, country, city and time zone, then longitude
		// before latitude (the reverse of geo.Add's order), ending with '|'.
		const string lyon = ";FR;France;Lyon;Europe/Paris;4.85;45.75|";
		// Both Lyon sessions share one upload and s3 is absent from it.
		Assert.Equal(new[] { "s1" + lyon + "s2" + lyon }, Uploads());
		Assert.Equal(new[] { "1.2.3.4", "6.6.6.6" }, geo.lookups);
		Assert.Equal(("Connected", "Stop localization"), (ui.connectionStatus.text, ui.extractMessageButtonLabel.text));
		// One more frame lets the countdown to the next pass appear, given in seconds.
		EngineLoop.Frame();
		Assert.EndsWith("s", ui.nextExtract.text);

		ui.startStopPushArchiveMessage();
		Until(() => ui.extractArchiveStatus.text.Contains("Date progression : "));
		// The archive pass makes a second upload holding only the old session.
		Assert.Equal("old" + lyon, Uploads()[1]);
		Assert.Equal("Finished", ui.nextArchiveExtract.text);
		Assert.Empty(Debug.errors);
	}

	// ---- purchases announced on Slack ----

	[Fact]
	public void APurchaseIsAnnouncedWithTheBuyerTheItemTheCountAndThePlace() {
		geo.Add("1.2.3.4", "FR", "France", "Lyon", "Europe/Paris", 45.75, 4.85);
		// connectionTime 5400 gives the 2nd hour (5400 / 3600 = 1.5, counted from 1), and the
		// usedItems quantities 2 + 1 = 3 give the "3rd item".
		db.Put("Users", "u1", new DatabaseObject().Set("userDisplayName", "Bob").Set("connectionTime", 5400.0)
			.Set("usedItems", new DatabaseArray().Add(new DatabaseObject().Set("quantity", 2)).Add(new DatabaseObject().Set("quantity", 1))));
		// The "Connection" action does not make a notice; the purchase does.
		PutSession("s1", "u1", "1.2.3.4", now, now, new DatabaseObject().Set("action", "Connection"), Bought("itemcom.dalvelio.tropicalwars.diamondpack2"));
		SlackCashNotifierManager ui = SlackCashNotifierManager.instance;

		ui.startStopCashNotifierMessage();
		Until(() => slack.posts.Count == 1);
		SlackWebhook.Post post = slack.posts[0];
		Assert.Equal(("TW Shop", ":moneybag:"), (post.username, post.iconEmoji));
		// The item id maps to its description and price, and the country maps to its flag emote.
		Assert.Equal("*Bob* has purchased his 3rd item :\nDiamond pack 2 (6.99) during his 2nd hour in Lyon (France) :flag-fr:", post.text);
		Assert.StartsWith("Last cash check done in ", ui.cashNotifierStatus.text);
		Assert.Equal(("Connected", "Stop cash notifier"), (ui.connectionStatus.text, ui.cashNotifierMessageButtonLabel.text));
		Assert.Empty(Debug.errors);
	}

	// ---- push messages ----

	void PutPush(string key, string userId, string device, string os, DateTime date, string type) {
		db.Put("PushMessages", key, new DatabaseObject().Set("userId", userId).Set("deviceId", device).Set("userOs", os).Set("date", date)
			.Set("type", type).Set("data", "Bob").Set("userLang", "FR"));
	}

	[Fact]
	public void ThePushRoutineSendsThePendingPushesUntilStopped() {
		// Two pending pushes a minute apart; they are sent oldest first.
		PutPush("p1", "u1", "dev1", "Android", now.AddMinutes(-2), "playerAttacked");
		PutPush("p2", "u2", "dev2", "iOs", now.AddMinutes(-1), "mailReceived");
		PushUIManager ui = PushUIManager.instance;

		ui.startStopPushMessage();
		Until(() => push.pushes.Count == 2);
		Assert.Equal(new[] { "dev1", "dev2" }, push.pushes.Select(p => p["device"]));
		// Each push carries the platform, type, language and data read from its stored document.
		Assert.Equal(new[] { "Android|playerAttacked|FR|Bob", "iOs|mailReceived|FR|Bob" }, push.pushes.Select(p => p["platform"] + "|" + p["type"] + "|" + p["language"] + "|" + p["data"]));
		EngineLoop.Frames(3);
		// A few more frames let the console show the count sent out of the count found.
		Assert.StartsWith("2/2 push sent, last : ", ui.pushMessageConsoleStatut.text);
		Assert.Equal(("Running", "Stop push"), (ui.pushMessageServiceStatut.text, ui.pushMessageButtonLabel.text));

		// The next pass, 30 s later, sends what came since: the sent ones were deleted.
		PutPush("p3", "u3", "dev3", "Android", now, "friendGift");
		// 31 seconds passes the 30-second interval once, so exactly one more pass runs and sends
		// only p3.
		EngineLoop.Seconds(31f);
		Assert.Equal(new[] { "dev1", "dev2", "dev3" }, push.pushes.Select(p => p["device"]));
		// The service clock shows the thirty-odd seconds since the routine started.
		Assert.StartsWith("00:3", ui.pushMessageServiceTime.text);

		// The routine is stopped before p4 is stored; 61 seconds would cover two passes, yet the
		// count stays at 3.
		ui.startStopPushMessage();
		PutPush("p4", "u4", "dev4", "Android", now, "friendGift");
		EngineLoop.Seconds(61f);
		Assert.Equal(3, push.pushes.Count);
		Assert.Equal(("Stopped", "Start push"), (ui.pushMessageServiceStatut.text, ui.pushMessageButtonLabel.text));
		Assert.Empty(Debug.errors);
	}

	// ---- sales ----

	[Fact]
	public void SalesAreCleanedAtMediumFrequencyAndPacksMapToTheStoreItemOfTheUsersOS() {
		ServerTasksManager tasks = ServerTasksManager.instance;
		// With the ratio at 1, the first "routineOver" after the five-second wait is enough to
		// send "cleanSales".
		tasks.MiddleFrequencyToHFRatio = 1;
		EngineLoop.Seconds(5.1f);
		admin.pioconnection.Deliver("routineOver", "doNothing");
		EngineLoop.Frames(2);
		Assert.Single(SentOfType("cleanSales"));
		// Releasing the right Control key sends another "cleanSales" outside the routine.
		Input.Release(KeyCode.RightControl);
		EngineLoop.Frame();
		Assert.Equal(2, SentOfType("cleanSales").Length);

		User User(string os) => new User(new DatabaseObject().Set("userOS", os));
		SalesManager sales = SalesManager.instance;
		// Pack ids map by the user's OS: on "iOs" the store id puts "item" before the pack name,
		// while Android and Editor put "item" before the whole id.
		Assert.Equal("com.dalvelio.tropicalwars.itemdiamondpack4", sales.getFinalItemId("diamondPack4(3400)", User("iOs")));
		Assert.Equal("itemcom.dalvelio.tropicalwars.diamondpack3", sales.getFinalItemId("diamondPack3(10000)", User("Android")));
		Assert.Equal("itemcom.dalvelio.tropicalwars.diamondpack2", sales.getFinalItemId("diamondPack2(1000)", User("Editor")));
		// The OS comparison is case-sensitive: "ios" gets no mapping and the pack id comes back
		// unchanged.
		Assert.Equal("diamondPack2(1000)", sales.getFinalItemId("diamondPack2(1000)", User("ios")));
		// Pack 1 has no iOS mapping and is returned as passed.
		Assert.Equal("diamondPack1(500)", sales.getFinalItemId("diamondPack1(500)", User("iOs")));
	}

	// ---- the rules they rest on ----

	[Fact]
	public void SessionsArePagedAndUploadedIn1001Then1000RecordBatches() {
		geo.Add("1.2.3.4", "FR", "France", "Lyon", "Europe/Paris", 45.75, 4.85);
		for (int i = 0; i < 2500; i++) {
			// 2500 sessions on one address, with end dates one second apart.
			PutSession("s" + i, "u1", "1.2.3.4", now, now.AddSeconds(i));
		}
		LocalizationUIManager.instance.startStopPushMessage();
		// A larger frame budget for 2500 sessions.
		Until(() => LocalizationUIManager.instance.extractStatus.text.StartsWith("Last loc done"), 8000);

		string[][] batches = Uploads().Select(u => u.TrimEnd('|').Split('|')).ToArray();
		// The first batch holds 1001 records, the next 1000, and the last the remaining 499 (1001
		// + 1000 + 499 = 2500).
		Assert.Equal(new[] { 1001, 1000, 499 }, batches.Select(b => b.Length));
		// No session id appears in two batches.
		Assert.Equal(2500, batches.SelectMany(b => b).Select(r => r.Split(';')[0]).Distinct().Count());
		// One lookup serves all 2500 sessions, since they share one address.
		Assert.Single(geo.lookups);
	}

	[Fact]
	public void CountsPacksAndFlagsOfTheNotices() {
		TaskSlackCashNotifier task = SlackCashNotifierManager.instance.task;
		Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "11th", "21th", "-1th" }, new[] { 1, 2, 3, 4, 11, 21, -1 }.Select(task.englishCount));
		// Packs 3 and 4 swap places: the descriptions go by price.
		Assert.Equal(new[] { 1, 2, 4, 3, 5, 6, 7, 8, 9, 10, 11, 12, 0 }, new[] { "diamondpack1", "com.x.diamondpack2", "diamondpack3", "diamondpack4", "diamondpack5",
			"bundlepack1a", "bundlepack2", "bundlepack3", "bundlepackpayer1", "bundlepackpayer2", "bundlepackpayer3", "bundlepackrecur1", "goldpack" }.Select(task.getIndex));
		task.countryEmotes.Add(new CountryFlagEmote { country = "France", emote = ":fr:" });
		// The country name matches after trimming and regardless of case.
		Assert.Equal(":fr:", task.findEmote(" FRANCE "));
		// A country with no emote in the list falls back to the globe emote.
		Assert.Equal(":earth_americas:", task.findEmote("Spain"));
	}

	[Fact]
	public void FailedOrPartLookupsStillAnnounceAndNoIpAnnouncesNothing() {
		geo.Add("2.2.2.2", "FR", "France", null, "Europe/Paris", 46, 2);
		geo.Add("3.3.3.3", null, null, "Atlantis", "", 0, 0);
		db.Put("Users", "u1", new DatabaseObject().Set("userDisplayName", "Bob"));
		PutSession("s1", "u1", "6.6.6.6", now, now, Bought("diamondpack5"));
		PutSession("s2", "u1", "2.2.2.2", now, now, Bought("diamondpack5"));
		PutSession("s3", "u1", "3.3.3.3", now, now, Bought("diamondpack5"));
		// A user with no document and an unknown item still get a notice, with placeholders for
		// name, count, hour and place.
		PutSession("s4", "nobody", "6.6.6.6", now, now, Bought("pack"));
		// A session with no address makes no notice, so five sessions give four posts.
		PutSession("s5", "u1", "", now, now, Bought("diamondpack5"));

		SlackCashNotifierManager.instance.startStopCashNotifierMessage();
		Until(() => slack.posts.Count == 4);
		// Twenty more frames confirm that no fifth post arrives.
		EngineLoop.Frames(20);
		// The user document has no usedItems or connectionTime, which gives a count of 0 and the
		// 1st hour.
		const string bob = "*Bob* has purchased his 0th item :\nDiamond pack 5 (99.99) during his 1st hour ";
		// The ordinal sort fixes the order: '?' sorts before 'B', so the unknown buyer comes
		// first; then "in" sorts before "somewhere", and "France" before "the".
		Assert.Equal(new[] { "*???* has purchased his -1th item :\nan unknown item during his -1th hour somewhere in the world :earth_americas:",
			bob + "in Atlantis (Not sure if earthling) :alien:", bob + "somewhere in France :flag-fr:", bob + "somewhere in the world :earth_americas:" },
			slack.posts.Select(p => p.text).OrderBy(t => t, StringComparer.Ordinal));
	}

	[Fact]
	public void APurchaseIsAnnouncedOnceAndAnEmptyFirstRunDoesNotReachBack() {
		db.Put("Users", "u1", new DatabaseObject().Set("userDisplayName", "Bob"));
		// Yesterday's session exists before the first run, which reports no new sessions and posts
		// nothing for it.
		PutSession("yesterday", "u1", "6.6.6.6", now.Date.AddDays(-1), now.Date.AddDays(-1), Bought("diamondpack1"));
		SlackCashNotifierManager ui = SlackCashNotifierManager.instance;
		ui.startStopCashNotifierMessage();
		Until(() => ui.cashNotifierStatus.text.StartsWith("No new sessions"));
		// A full minute passes and still nothing is posted for yesterday's session.
		EngineLoop.Seconds(61f);
		Assert.Empty(slack.posts);

		PutSession("today", "u1", "6.6.6.6", now, now, Bought("diamondpack1"));
		// A session stored today is posted on the next pass; the pass after that does not post it
		// again.
		EngineLoop.Seconds(61f);
		Assert.Single(slack.posts);
		EngineLoop.Seconds(61f);
		Assert.Single(slack.posts);
		Assert.Contains("Diamond pack 1", slack.posts[0].text);
	}

	[Fact]
	public void AFailedLookupIsRetriedForEachLiveSessionButOnceAPageOfArchives() {
		PutSession("s1", "u1", "6.6.6.6", now, now);
		PutSession("s2", "u1", "6.6.6.6", now, now);
		LocalizationUIManager ui = LocalizationUIManager.instance;
		ui.startStopPushMessage();
		Until(() => ui.extractStatus.text.StartsWith("Last loc done"));
		// The failed address is looked up again for the second live session.
		Assert.Equal(new[] { "6.6.6.6", "6.6.6.6" }, geo.lookups);

		// Stops the live routine, so only the archive pass makes lookups from here on.
		ui.startStopPushMessage();
		PutSession("a1", "u1", "7.7.7.7", now.Date.AddDays(-2), now.Date.AddDays(-2));
		PutSession("a2", "u1", "7.7.7.7", now.Date.AddDays(-3), now.Date.AddDays(-3));
		ui.startStopPushArchiveMessage();
		Until(() => ui.extractArchiveStatus.text.Contains("Date progression"));
		// The two archived sessions share one page, so their failed address is looked up once.
		// Nothing resolves, so nothing is uploaded.
		Assert.Equal(new[] { "6.6.6.6", "6.6.6.6", "7.7.7.7" }, geo.lookups);
		Assert.Empty(Uploads());
	}

	[Fact]
	public void ExtractionWindowsAddToTheTablesByKeyAndUploadBringsTheUsersHistory() {
		BDDPompageManager2 pompage = ExtractionUIManager.instance.task.pompageManager;
		// Three boundaries an hour apart: s1 ends at t1, s2 at t2, and s0 a year earlier.
		DateTime t0 = now.AddHours(-3), t1 = now.AddHours(-2), t2 = now.AddHours(-1);
		PutSession("s1", "u1", "", t1.AddMinutes(-30), t1);
		PutSession("s2", "u1", "", t2.AddMinutes(-30), t2);
		PutSession("s0", "u1", "", now.AddYears(-1), now.AddYears(-1));
		db.Put("Users", "u1", new DatabaseObject().Set("lastConnection", t2));
		db.Put("Combats", "c1", new DatabaseObject().Set("attacker", "u1").Set("date", t2));

		// Runs one extraction over the given window. Only sessionsReady is reset, so the other
		// tables count as done and are not read. clearList empties the lists from the previous run
		// before the coroutine runs to its end.
		void Extract(DateTime from, DateTime to, bool upload) {
			pompage.minimumDate = from;
			pompage.maximumDate = to;
			pompage.sessionsReady = false;
			pompage.boatsReady = pompage.islandsReady = pompage.campainResultsReady = pompage.combatsReady = pompage.randomCampainLevelsReady = true;
			pompage.upload = upload;
			pompage.clearList();
			pompage.StartCoroutine(pompage.startPompage(admin.pioclient));
			Until(() => pompage.finished);
		}
		// The first window keeps s1 only.
		Extract(t0, t1, false);
		Assert.Equal(new[] { "s1" }, Keys("Sessions"));
		// The second window adds s2 to the existing Sessions file by key instead of replacing the
		// file.
		Extract(t1, t2, false);
		Assert.Equal(new[] { "s1", "s2" }, Keys("Sessions"));
		// Without upload, neither a Users nor a Combats table is written.
		Assert.Null(Keys("Users"));
		Assert.Null(Keys("Combats"));
		// With upload, the user's history is brought in: s0, a year outside the window, and the
		// Users table.
		Extract(t1, t2, true);
		Assert.Equal(new[] { "s0", "s1", "s2" }, Keys("Sessions"));
		Assert.Equal(new[] { "u1" }, Keys("Users"));

		// The whole database, from the admin connection's context menu.
		BDDPompageManager whole = admin.GetComponentInChildren<BDDPompageManager>();
		// A subdirectory keeps the whole-database dump apart from the window tables.
		whole.fileDirectory = Path.Combine(dir, "whole");
		admin.pompageBase();
		Until(() => File.Exists(Path.Combine(whole.fileDirectory, "Combats.json")));
		Assert.Contains("\"s0\"", File.ReadAllText(Path.Combine(whole.fileDirectory, "Sessions.json")));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AFailedPushStaysPendingAndNothingIsSentWhilePushIsDisabled() {
		PutPush("p1", "u1", "dev1", "Android", now, "playerAttacked");
		// While push is disabled the routine runs but sends nothing.
		admin.pushEnabled = false;
		PushUIManager.instance.startStopPushMessage();
		EngineLoop.Seconds(1f);
		Assert.Equal("Push disabled", PushUIManager.instance.pushMessageConsoleStatut.text);

		// Replaces the push endpoint with one that answers an error, so the next pass fails.
		Services.Register(PlayhavenPushAPIPoster.instance.pushApiUrl, r => new WebResponse { error = "503 Service Unavailable" });
		admin.pushEnabled = true;
		EngineLoop.Seconds(31f);
		// Nothing was sent, and the push stays stored for the next pass.
		Assert.StartsWith("0/1 push sent", PushUIManager.instance.pushMessageConsoleStatut.text);
		// Registering the push service again lets the following pass send the same push.
		push.Register(PlayhavenPushAPIPoster.instance.pushApiUrl);
		EngineLoop.Seconds(31f);
		Assert.Equal(new[] { "dev1" }, push.pushes.Select(p => p["device"]));
	}

	[Fact]
	public void AnExtractionWritesTheSixTablesTheBoardsRead() {
		DateTime hour = now.AddHours(-1);
		db.Put("Users", "u1", new DatabaseObject().Set("lastConnection", hour));
		db.Put("Islands", "u1", new DatabaseObject());
		db.Put("Boats", "u1", new DatabaseObject());
		db.Put("Combats", "c1", new DatabaseObject().Set("attacker", "u1").Set("date", hour));
		db.Put("CampainResults", "r1", new DatabaseObject().Set("date", hour));
		db.Put("RandomCampainLevels", "g1", new DatabaseObject().Set("combatDate", hour));
		PutSession("s1", "u1", "", hour, hour);
		ExtractionUIManager ui = ExtractionUIManager.instance;
		ui.refreshHours.text = "1";
		ui.startDate.Init(now.AddHours(-2));

		ui.startStopExtraction();
		Until(() => ui.extractStatus.text.StartsWith("Last extraction finished in "));
		// Each table holds one key; Islands and Boats are keyed by the user.
		Assert.Equal(new[] { "s1", "u1", "u1", "c1", "r1", "g1" }, new[] { "Sessions", "Islands", "Boats", "Combats", "CampainResults", "RandomCampainLevels" }.Select(t => Keys(t).Single()));
	}
}
