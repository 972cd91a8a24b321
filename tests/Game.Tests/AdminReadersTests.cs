/*
 * Checks the admin tool's BigDB readers against documents written into a fresh in-memory BigDB for
 * each test. The constructor loads the Administration scene, runs frames, then takes
 * AdministrationManager.instance. Each test puts documents and calls a reader through Wait, which
 * drives EngineLoop frames until the callback fires. The readers are expected to page through
 * large tables without repeats, to match and order text without regard to case, and to skip ids
 * that have no document. The table walkers are expected to end with one null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

// The admin tool's BigDB readers, on documents put in the in-memory BigDB.
public class AdminReadersTests : Scene
{
	/// <summary>
	/// The initializer runs before the constructor body, so the scene loaded there already sees
	/// this empty database as PlayerIO.SharedBigDB. xUnit builds a new instance for each test, so
	/// documents do not carry over from one test to the next.
	/// </summary>
	readonly BigDB db = PlayerIO.SharedBigDB = new BigDB();
	readonly AdministrationManager admin;

	public AdminReadersTests() {
		Scenes.Administration();
		EngineLoop.Frames(3);
		admin = AdministrationManager.instance;
	}

	// Runs frames until the reader has answered.
	static T Wait<T>(Action<Callback<T>> read) {
		// result keeps default(T) until the callback runs. The separate answered flag therefore
		// tells a reader that answered null, as for an unknown name, from one that never answered.
		T result = default(T);
		bool answered = false;
		read(r => { result = r; answered = true; });
		// The loop stops after at most 100 frames, so a reader that never calls back fails the
		// Assert below rather than looping forever.
		for (int i = 0; i < 100 && !answered; i++) {
			EngineLoop.Frame();
		}
		Assert.True(answered);
		return result;
	}

	/// <summary>
	/// Keys and values alternate: Doc("a", 1, "b", "x") sets a to 1 and b to "x". A value that is
	/// not a string, int or DateTime is cast to DatabaseArray. The pairs must come in an even
	/// count, or the last key has no value to index.
	/// </summary>
	static DatabaseObject Doc(params object[] pairs) {
		var dbo = new DatabaseObject();
		for (int i = 0; i < pairs.Length; i += 2) {
			object v = pairs[i + 1];
			if (v is string) dbo.Set((string)pairs[i], (string)v);
			else if (v is int) dbo.Set((string)pairs[i], (int)v);
			else if (v is DateTime) dbo.Set((string)pairs[i], (DateTime)v);
			else dbo.Set((string)pairs[i], (DatabaseArray)v);
		}
		return dbo;
	}

	[Fact]
	public void AllUsersArePagedByLastConnectionOnceEach() {
		var day = new DateTime(2015, 1, 1);
		// Each user is i / 2 hours back from the day. Users 0 and 1 share the day, users 2 and 3
		// are an hour earlier, and the 2300 users fill 1150 distinct dates.
		for (int i = 0; i < 2300; i++) {
			// Pairs of users share a date, so pages meet on shared boundaries.
			db.Put("Users", "u" + i, Doc("userDisplayName", "king" + i, "lastConnection", day.AddHours(-(i / 2))));
		}
		// This user is years older than all the others and has no display name. The count of 2300
		// below expects it not to be returned.
		db.Put("Users", "ancient", Doc("lastConnection", new DateTime(2009, 1, 1)));

		List<User> users = Wait<List<User>>(admin.LoadAllUsers);
		Assert.Equal(2300, users.Count);
		// Distinct ids show that no user is read twice where two pages meet. The second call must
		// return the same count, not add to the first.
		Assert.Equal(2300, users.Select(u => u.userId).Distinct().Count());
		Assert.Equal(2300, Wait<List<User>>(admin.LoadAllUsers).Count);
	}

	[Fact]
	public void UsersFoundByNameIdOrIds() {
		db.Put("Users", "u1", Doc("userDisplayName", "bob", "playerRank", 4));
		db.Put("Users", "u2", Doc("userDisplayName", "ann"));
		Assert.Equal("u1", Wait<User>(cb => admin.loadUserFromUserName("bob", cb)).userId);
		// An unknown name still answers, with null.
		Assert.Null(Wait<User>(cb => admin.loadUserFromUserName("zed", cb)));
		Assert.Equal(4, Wait<User>(cb => admin.loadUserFromUserId("u1", cb)).playerRank);
		// "nobody" has no document and is left out. The rest come back in the order the ids were
		// asked, u2 before u1.
		Assert.Equal(new[] { "u2", "u1" }, Wait<List<User>>(cb => admin.loadUsersFromUserIds(new[] { "u2", "nobody", "u1" }, cb)).Select(u => u.userId));
	}

	[Fact]
	public void PlayerDocumentsReferencesAndAlliances() {
		db.Put("Islands", "u1", Doc("gold", 10));
		db.Put("Boats", "u1", Doc("count", 3));
		db.Put("References", "Shop", Doc("packs", 5));
		db.Put("Researches", "goldmine", Doc("id", "goldmine"));
		db.Put("Researches", "Zeta", Doc("id", "Zeta"));
		db.Put("RefAllianceMission", "m1", Doc("id", "killboats"));
		foreach (string name in new[] { "koalu", "koaluB", "koaly", "pirates" }) {
			db.Put("Alliances", name, Doc("name", name));
		}
		Assert.Equal(10, Wait<DatabaseObject>(cb => admin.loadUserIsland("u1", cb)).GetInt("gold"));
		Assert.Equal(3, Wait<DatabaseObject>(cb => admin.loadPlayerShipsSimple("u1", cb)).GetInt("count"));
		Assert.Equal(5, Wait<DatabaseObject>(cb => admin.loadReferences("Shop", cb)).GetInt("packs"));
		// The order goldmine, Zeta is the order when case is ignored. An ordinal order would put
		// the capital Z first.
		Assert.Equal(new[] { "goldmine", "Zeta" }, Wait<DatabaseObject[]>(admin.loadResearchReferences).Select(r => r.Key));
		Assert.Single(Wait<DatabaseObject[]>(admin.loadMissionsReferences));
		// The prefix Koalu matches koalu and koaluB, but not koaly.
		Assert.Equal(new[] { "koalu", "koaluB" }, Wait<List<Alliance>>(cb => admin.loadAlliancesByName("Koalu", cb)).Select(a => a.name));
		Assert.Equal("pirates", Wait<Alliance>(cb => admin.loadAllianceByName("pirates", cb)).name);

		// loadBuoys is expected not to call back within three frames. It uses its own flag rather
		// than Wait, whose Assert would fail.
		bool answered = false;
		admin.loadBuoys("u1", d => answered = true);
		EngineLoop.Frames(3);
		Assert.False(answered);
	}

	static DatabaseArray Actions(params string[] names) {
		var actions = new DatabaseArray();
		foreach (string n in names) {
			actions.Add(new DatabaseObject().Set("action", n));
		}
		return actions;
	}

	[Fact]
	public void CheatsSeagullKillsAndOnePlayersHistory() {
		var day = new DateTime(2016, 6, 1);
		db.Put("Cheaters", "c1", Doc("userId", "u1", "type", 2, "date", day, "sessionId", "s1"));
		db.Put("Cheaters", "c2", Doc("userId", "u2", "date", day.AddDays(-1), "sessionId", "s2"));
		// With no Administration LastCheatDetection document, the reader answers a fixed default.
		// Once that document is put, it answers the document's date.
		Assert.Equal(new DateTime(2010, 1, 1), Wait<DateTime>(admin.LoadLastCheaterCheck));
		db.Put("Administration", "LastCheatDetection", Doc("date", day));
		db.Put("Sessions", "s1", Doc("userId", "u1", "date", day, "actions", Actions("BirdKill", "ItemBought", "BirdKill")));
		db.Put("Sessions", "s2", Doc("userId", "u2", "date", day.AddDays(-1), "actions", Actions("BirdKill")));
		db.Put("Sessions", "s3", Doc("userId", "u1", "date", day.AddDays(-2), "actions", Actions()));
		db.Put("Combats", "k1", Doc("attacker", "u1", "date", day));
		db.Put("Combats", "k2", Doc("attacker", "u2", "date", day));

		Assert.Equal(new[] { "c1", "c2" }, Wait<List<Cheat>>(admin.loadCheats).Select(c => c.cheatId));
		Assert.Equal(day, Wait<DateTime>(admin.LoadLastCheaterCheck));
		// The count is the BirdKill actions across sessions: two in s1 plus one in s2 make 3, and
		// s3 has none. s4 later adds one, making 4, even though s4 is dated before the stored
		// check date.
		Assert.Equal(3, Wait<int>(admin.ComputeMouetteCount));
		// Only u1's sessions are returned, newest first: s1 on the day, then s3 two days earlier.
		Assert.Equal(new[] { day, day.AddDays(-2) }, Wait<List<Session>>(cb => admin.LoadSessionsForPlayer("u1", cb)).Select(s => s.date));
		// Only combats where u1 is the attacker are returned, which is k1 alone.
		Assert.Equal(new[] { day }, Wait<List<Combat>>(cb => admin.LoadCombatsForPlayer("u1", cb)).Select(c => c.combatDate));

		db.Put("Sessions", "s4", Doc("userId", "u3", "date", day.AddDays(-3), "actions", Actions("BirdKill")));
		Assert.Equal(4, Wait<int>(admin.ComputeMouetteCount));
	}

	[Fact]
	public void WalksEveryObjectOfATableThenNull() {
		// Names are zero-padded, Team0000 to Team1499, so their text order follows the number.
		// Users are a minute apart, all before the start date given below.
		for (int i = 0; i < 1500; i++) {
			db.Put("Alliances", "a" + i, Doc("name", "Team" + i.ToString("0000")));
			db.Put("Users", "u" + i, Doc("lastConnection", new DateTime(2016, 1, 1).AddMinutes(-i)));
		}
		var seen = new List<string>();
		bool ended = false;
		// The callback receives each object once, then null when the walk ends. The test allows
		// twenty frames for the walk over 1500 documents.
		admin.applyMehodOnAllObjectsWithStringIndex("Alliances", "name", dbo => { if (dbo == null) ended = true; else seen.Add(dbo.Key); });
		EngineLoop.Frames(20);
		Assert.True(ended);
		Assert.Equal(1500, seen.Count);
		Assert.Equal(1500, seen.Distinct().Count());

		seen.Clear();
		ended = false;
		admin.applyMehodOnAllObjectsWithDateIndex("Users", "lastConnection", dbo => { if (dbo == null) ended = true; else seen.Add(dbo.Key); }, new DateTime(2017, 1, 1));
		EngineLoop.Frames(20);
		Assert.True(ended);
		Assert.Equal(1500, seen.Distinct().Count());
	}

	[Fact]
	public void UsersCheatsAndSeagullKillsOfYesterdayAreRead() {
		// The documents are dated a day before now rather than on a fixed date, so they are always
		// recent whenever the test runs.
		DateTime yesterday = DateTime.UtcNow.AddDays(-1);
		db.Put("Users", "u1", Doc("lastConnection", yesterday));
		db.Put("Cheaters", "c1", Doc("userId", "u1", "date", yesterday, "sessionId", "s1"));
		db.Put("Sessions", "s1", Doc("userId", "u1", "date", yesterday, "actions", Actions("BirdKill")));
		Assert.Equal("u1", Wait<List<User>>(admin.LoadAllUsers).Single().userId);
		Assert.Equal("c1", Wait<List<Cheat>>(admin.loadCheats).Single().cheatId);
		Assert.Equal(1, Wait<int>(admin.ComputeMouetteCount));
	}

	[Fact]
	public void TextRangesOrderWithoutRegardToCase() {
		foreach (string name in new[] { "sharks", "shadows", "pirates" }) db.Put("Alliances", name, Doc("name", name));
		db.Put("RefAllianceMission", "m1", Doc("id", "killboats"));
		// The prefix Sh matches both sharks and shadows, listed shadows first, and leaves out
		// pirates.
		Assert.Equal(new[] { "shadows", "sharks" }, Wait<List<Alliance>>(cb => admin.loadAlliancesByName("Sh", cb)).Select(a => a.name));
		var seen = new List<string>();
		// null is recorded as the end marker, so the expected list is the single mission followed
		// by null.
		admin.applyMehodOnAllObjectsWithStringIndex("RefAllianceMission", "id", dbo => seen.Add(dbo == null ? null : dbo.Key));
		EngineLoop.Frames(5);
		Assert.Equal(new[] { "m1", null }, seen);
	}
}
