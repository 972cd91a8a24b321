/*
 * Checks how admin records are read from BigDB documents. It covers a cheat record's fields and
 * its fallbacks when type or description are absent, and a push message's parsed type, default
 * language and one-line text. It also checks which id a push keeps as its device, and how the
 * serialization binder resolves a type name whatever the assembly version.
 */
using System;
using PlayerIOClient;
using Xunit;

public class AdminRecordsTests
{
	[Fact]
	public void CheaterRecordReadFromItsDocument() {
		var dbo = new DatabaseObject();
		dbo.Set("userId", "u1").Set("type", 3).Set("description", "gold x10").Set("date", new DateTime(2016, 5, 1)).Set("sessionId", "s9");
		var cheat = new Cheat(dbo);
		Assert.Equal(("u1", 3, "gold x10", new DateTime(2016, 5, 1), "s9"), (cheat.userId, cheat.cheatType, cheat.description, cheat.date, cheat.sessionId));

		// No type or description is stored, so the next assertion checks the values the
		// constructor falls back on.
		var bare = new Cheat(new DatabaseObject().Set("userId", "u2").Set("date", DateTime.MinValue).Set("sessionId", "s1"));
		Assert.Equal((-1, string.Empty), (bare.cheatType, bare.description));
	}

	[Fact]
	public void PushMessageReadFromItsDocumentAndItsLine() {
		var dbo = new DatabaseObject();
		dbo.Set("userId", "u1").Set("deviceId", "d1").Set("userOs", "Android").Set("date", new DateTime(2016, 5, 1, 14, 5, 0))
			.Set("type", "friendGift").Set("data", "x");
		var push = new PushMessages(dbo);
		Assert.Equal(PushMessages.pushMessageTypes.friendGift, push.type);
		Assert.Equal("EN", push.userLanguage);
		// The text is the short time, then the type, then user, device, OS and language joined by
		// " : " and " - ".
		Assert.Equal(new DateTime(2016, 5, 1, 14, 5, 0).ToShortTimeString() + " : friendGift : u1 - d1 - Android - EN", push.ToString());

		dbo.Set("type", "unknown");
		// A type string that names no member of pushMessageTypes makes the constructor throw.
		Assert.Throws<ArgumentException>(() => new PushMessages(dbo));
	}

	[Fact]
	public void PushMessageOnIosTakesTheUserAsDevice() {
		var push = new PushMessages("u1", "d1", "iOs", DateTime.UtcNow, DateTime.UtcNow, PushMessages.pushMessageTypes.mailReceived, "", "FR");
		Assert.Equal("u1", push.deviceId);
		// With "iOs" the user id becomes deviceId; with lower-case "ios" the device id passed in
		// stays.
		Assert.Equal("d1", new PushMessages("u1", "d1", "ios", DateTime.UtcNow, DateTime.UtcNow, PushMessages.pushMessageTypes.mailReceived, "", "FR").deviceId);
	}

	[Fact]
	public void SerializedTypeBoundToThisAssemblyWhateverItsVersion() {
		var binder = new VersionDeserializationBinder();
		Assert.Equal(typeof(Cheat), binder.BindToType("Game, Version=0.9.0.0, Culture=neutral, PublicKeyToken=null", "Cheat"));
		// The version inside the assembly name does not matter for the lookup; an empty assembly
		// name binds to no type.
		Assert.Null(binder.BindToType("", "Cheat"));
	}
}
