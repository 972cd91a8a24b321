/*
 * Tests for the admin tool. Each one builds its scene with StartAdmin, then moves game time
 * forward with EngineLoop frames or seconds and checks the messages recorded in the connection's
 * Sent list. Server replies are injected with Deliver. AdministrationManager, ServerTasksManager
 * and AdminMainUIManager are each reached through a static instance, so every test has to call
 * StartAdmin before it touches them.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

public class AdminConnectionTests : Scene
{
	// The admin tool as its scene starts it, connected.
	static AdministrationManager StartAdmin() {
		Scenes.Administration();
		// Three frames are enough here for sign-in and the room join to finish. The assertion
		// makes a test fail at this point, rather than later, if the admin never connected.
		EngineLoop.Frames(3);
		Assert.True(AdministrationManager.instance.connected);
		return AdministrationManager.instance;
	}

	static string[] Types(Connection c) {
		return c.Sent.Select(m => m.Type).ToArray();
	}

	[Fact]
	public void StartSignsInJoinsAndStartsTheRoutinesFiveSecondsLater() {
		AdministrationManager admin = StartAdmin();
		Assert.Equal("KoaluWarz", admin.pioconnection.RoomType);
		// 4.5 s and then 5.5 s fall on either side of the five-second delay. Before it nothing has
		// been sent. After it exactly one message has gone out: doNothing, whose first value is
		// 10000.
		EngineLoop.Seconds(4.5f);
		Assert.Empty(admin.pioconnection.Sent);
		EngineLoop.Seconds(1f);
		Message first = admin.pioconnection.Sent.Single();
		Assert.Equal(("doNothing", 10000), (first.Type, first.GetInt(0)));
	}

	[Fact]
	public void ReconnectsTenSecondsAfterADisconnectAndChecksEveryMinute() {
		AdministrationManager admin = StartAdmin();
		Connection old = admin.pioconnection;
		old.Disconnect();
		EngineLoop.Frame();
		Assert.False(admin.connected);
		// The disconnect frame plus 9 s is still short of the ten-second delay, so the admin stays
		// disconnected. The next 1.2 s passes it, and the admin reconnects on a new Connection
		// object.
		EngineLoop.Seconds(9f);
		Assert.False(admin.connected);
		EngineLoop.Seconds(1.2f);
		Assert.True(admin.connected);
		Assert.NotSame(old, admin.pioconnection);

		EngineLoop.Seconds(60f);
		Assert.Contains("adminConnectCheck", Types(admin.pioconnection));
	}

	[Fact]
	public void DisconnectOnPurposeStaysDisconnected() {
		AdministrationManager admin = StartAdmin();
		admin.disconnect();
		// 15 s is well past the ten-second reconnect delay, so the admin staying disconnected
		// shows that a deliberate disconnect schedules no reconnect.
		EngineLoop.Seconds(15f);
		Assert.False(admin.connected);
		Assert.False(admin.pioconnection.Connected);
	}

	[Fact]
	public void JoinRoomJoinsTheGivenRoomOrANewOne() {
		AdministrationManager admin = StartAdmin();
		admin.joinRoom("room42");
		// joinRoom drops the connection at once and joins on the next frame. An empty room id
		// gives a room other than the one joined before.
		Assert.False(admin.connected);
		EngineLoop.Frame();
		Assert.Equal("room42", admin.pioconnection.RoomId);
		admin.joinRoom(string.Empty);
		EngineLoop.Frame();
		Assert.NotEqual("room42", admin.pioconnection.RoomId);
		Assert.True(admin.connected);
	}

	[Fact]
	public void AdminCommandsSendTheirMessages() {
		AdministrationManager admin = StartAdmin();
		admin.sendRessourcesChanged("u1", 100, 50, 7);
		admin.sendSwapShipPosition("u1", "s1", 2, "s2", 5);
		admin.sendSetShowFlag("u1", true);
		admin.addBattlePoints("u1", 3, 12);
		var players = new List<string> { "u1", "u2" };
		admin.SendMessageToPlayers("hello", players);

		List<Message> sent = admin.pioconnection.Sent;
		Assert.Equal(new[] { "changePlayerRessources", "swapShipPositionForPlayer", "setShowFlag", "addBattlePoints", "sendMailToPlayers" }, Types(admin.pioconnection));
		// The value at index 2 (50) is not checked here. Only the user, the first amount and the
		// last value are.
		Assert.Equal(("u1", 100.0, 7.0), (sent[0].GetString(0), sent[0].GetDouble(1), sent[0].GetDouble(3)));
		Assert.Equal(("s2", 5), (sent[1].GetString(3), sent[1].GetInt(4)));
		Assert.Equal(12f, sent[3].GetFloat(2));
		Assert.Equal(new[] { "hello", "u1", "u2" }, Enumerable.Range(0, sent[4].Count).Select(i => sent[4].GetString(i)));
		// The message carries the text followed by each player. The text is also inserted at the
		// front of the caller's own list, so players[0] is "hello" afterwards, and the test
		// expects that.
		Assert.Equal("hello", players[0]);
	}

	[Fact]
	public void SaleIsSentOnlyWithAUserAndAnItem() {
		AdministrationManager admin = StartAdmin();
		var start = new System.DateTime(2016, 3, 1, 12, 0, 0, System.DateTimeKind.Utc);
		admin.sendCreateSale(new Sale { userId = "u1", itemId = "pack1", startDate = start, duration = 3600 }, "k1");
		// Only the first sale leads to a message, because an empty userId sends nothing. The start
		// date goes out as DateTime ticks at index 2 and the key at index 4.
		admin.sendCreateSale(new Sale { userId = "", itemId = "pack1", startDate = start, duration = 3600 }, "k2");
		Message sale = admin.pioconnection.Sent.Single();
		Assert.Equal(("createSale", start.Ticks, "k1"), (sale.Type, sale.GetLong(2), sale.GetString(4)));
	}

	// What the admin tool sent but its keep-alive checks.
	static string[] Routines(Connection c) {
		// Keep-alive checks arrive every minute, so over the long waits below they would otherwise
		// change the message counts.
		return Types(c).Where(t => t != "adminConnectCheck").ToArray();
	}

	[Fact]
	public void RoutinesRunOneAtATimeThroughTheirTiers() {
		AdministrationManager admin = StartAdmin();
		ServerTasksManager tasks = ServerTasksManager.instance;
		// With both ratios at 2, the second high-frequency pass is where the medium and low tiers
		// first join in.
		tasks.MiddleFrequencyToHFRatio = 2;
		tasks.LowFrequencyToMFRatio = 2;
		// The scene's SalesManager adds "cleanSales" at medium frequency.
		EngineLoop.Seconds(5.1f);
		Connection c = admin.pioconnection;
		Assert.Equal(new[] { "doNothing" }, Routines(c));

		// The pass is over: the next high-frequency pass waits until 900 s after this one began.
		c.Deliver("routineOver", "doNothing");
		// The pass began at about 5 s, so the next one is due at about 905 s. 5.1 + 899 = 904.1 s
		// is still before that, and 2 s more (906.1 s) passes it.
		EngineLoop.Seconds(899f);
		Assert.Single(Routines(c));
		EngineLoop.Seconds(2f);
		Assert.Equal(new[] { "doNothing", "doNothing" }, Routines(c));

		// Second pass: a multiple of both ratios, so the medium then the low tier follow.
		foreach (string done in new[] { "doNothing", "cleanSales", "cleanCombats" }) {
			// Each routineOver, followed by one frame, lets the next routine in the pass be sent.
			// The sends follow the order doNothing, cleanSales, cleanCombats, updateAllRankings.
			c.Deliver("routineOver", done);
			EngineLoop.Frame();
		}
		Assert.Equal(new[] { "doNothing", "doNothing", "cleanSales", "cleanCombats", "updateAllRankings" }, Routines(c));
		Assert.False(c.Sent.Last(m => m.Type == "updateAllRankings").GetBoolean(0));

		// The routines are stopped before the last routineOver arrives, so 1000 s passes with
		// nothing new. Restarting sends a third doNothing at once, which makes six routines in
		// total and shows as "3" calls in the UI.
		tasks.startStopRoutines();
		c.Deliver("routineOver", "updateAllRankings");
		EngineLoop.Seconds(1000f);
		Assert.Equal(5, Routines(c).Length);
		tasks.startStopRoutines();
		Assert.Equal(6, Routines(c).Length);
		AdminMainUIManager ui = AdminMainUIManager.instance;
		Assert.Equal(("Routines running", "highFrequency", "doNothing", "3"), (ui.routineStatus.text, ui.routineFrequency.text, ui.lastRoutine.text, ui.routineCallsCount.text));
	}

	[Fact]
	public void StopShowsTheRoutinesStopped() {
		Connection c = StartAdmin().pioconnection;
		EngineLoop.Seconds(5.1f);
		// The next pass is due 900 s after this one began; stopped, it waits for the restart.
		c.Deliver("routineOver", "doNothing");
		EngineLoop.Frame();
		// Stopping only after the pass has ended still holds back the pass due at about 905 s. The
		// restart then sends it at once.
		ServerTasksManager.instance.startStopRoutines();
		Assert.Equal("Routines stopped", AdminMainUIManager.instance.routineStatus.text);
		EngineLoop.Seconds(1000f);
		Assert.Single(Routines(c));
		ServerTasksManager.instance.startStopRoutines();
		Assert.Equal(2, Routines(c).Length);
	}
}
