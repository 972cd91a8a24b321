/*
 * Drives the admin scene through its connection. One frame has to pass after a delivery before any
 * panel, event or list reflects it. Nine replies are delivered in one batch and checked together
 * after that frame. A "ServerAdminMessage" then clears the pending-save flags, and a "routineOver"
 * is recorded by the server task manager.
 */
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;
using Xunit;

// Server replies, queued by OnMessage and handled on a later FixedUpdate, reach the admin panels.
public class AdminRepliesTests : Scene
{
	[Fact]
	public void EachReplyReachesItsPanel() {
		Scenes.Administration();
		// Three frames run the scene's start-up before AdministrationManager.instance is read.
		EngineLoop.Frames(3);
		AdministrationManager admin = AdministrationManager.instance;
		var joined = new List<string>();
		Events.instance.UserConnected += (name, date) => joined.Add(name);
		admin.adminUserManagerUI.SavePending(true);
		admin.referenceUI.SavePending(true);
		admin.cheaterUI.cheats.Add(new Cheat(new DatabaseObject().Set("userId", "u1").Set("date", System.DateTime.MinValue).Set("sessionId", "s")));
		// The id is set after construction so that the "CheatDeleted" reply for "c7" finds this
		// record and removes it.
		admin.cheaterUI.cheats[0].cheatId = "c7";

		Connection c = admin.pioconnection;
		c.Deliver("PlayerJoined", "bob");
		c.Deliver("saleCreated", "sale9");
		// Gold and diamonds come from the first and third values; the panel shows them without
		// decimals, as "100" and "3".
		c.Deliver("ressourceChanged", 100.0, 20.0, 3.0);
		c.Deliver("shipCreated", "s5", "sniper", 4);
		c.Deliver("peasantCreated", "p1");
		c.Deliver("setCanCount", "p1", 6);
		c.Deliver("accountDeleted", "bob");
		c.Deliver("CheatDeleted", "c7");
		c.Deliver("cheatersCheckingFinished");
		// Nothing has been handled yet, so the join handler has not run.
		Assert.Empty(joined);
		EngineLoop.Frame();

		AdminUserManagementUI user = admin.adminUserManagerUI;
		Assert.Equal(new[] { "bob" }, joined);
		Assert.Equal("sale9", admin.adminSalesUI.lastSaleKey);
		Assert.Equal(("100", "3"), (user.gold.text, user.diamonds.text));
		Assert.Equal(("sniper", 4), (user.shipTypes["s5"], user.shipPositions["s5"]));
		Assert.Equal(6, user.peasantCans["p1"]);
		Assert.Equal("Account deleted : bob", admin.adminSupressUserUI.resultLabel.text);
		Assert.Empty(admin.cheaterUI.cheats);
		Assert.Equal("Cheaters check finished", admin.cheaterUI.statusLabel.text);

		// Both panels were marked pending above; a single server acknowledgement clears both
		// flags.
		Assert.True(admin.referenceUI.savePending);
		c.Deliver("ServerAdminMessage", "saved");
		EngineLoop.Frame();
		Assert.False(admin.referenceUI.savePending);
		Assert.False(user.savePending);

		// The routine name passed here is the one the server task manager lists as treated.
		c.Deliver("routineOver", "doNothing");
		EngineLoop.Frame();
		Assert.Equal(new[] { "doNothing" }, ServerTasksManager.instance.currentRoutineTreated);
	}
}
