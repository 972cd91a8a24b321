// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the BigDB index configuration of the game's backend, as a plain table.
using System;
using System.Collections.Generic;

namespace PlayerIOClient
{
	/// <summary>
	/// Which properties each BigDB index sorts on, and in which order. The key is "Table/indexName".
	/// Read off the LoadRange/LoadSingle calls in src: an index path value fixes the leading
	/// properties; start and stop bound the next one. A range that goes from a later date down to an
	/// earlier one means that property sorts descending. A host or test may add entries.
	/// </summary>
	public static class BigDBIndexes
	{
		public static readonly Dictionary<string, (string Property, bool Descending)[]> Table = new Dictionary<string, (string Property, bool Descending)[]>(StringComparer.Ordinal)
		{
			// AdministrationManager.LoadAllUsers: LoadRange("Users", "byLastConnection", null, lastDateTime (UtcNow), userLiveMinimumDate (2010-01-01), 1000); the cursor moves to each page's last lastConnection.
			{ "Users/byLastConnection", new[] { Descending("lastConnection") } },
			// AdministrationManager.loadUserFromUserName: LoadSingle("Users", "userDisplayNames", [name]); TaskSlackCashNotifier reads "userDisplayName" from Users.
			{ "Users/userDisplayNames", new[] { Ascending("userDisplayName") } },
			// AdministrationManager.loadResearchReferences: LoadRange("Researches", "id", null, "aaaaaaaa", "zzzzzzz", 1000).
			{ "Researches/id", new[] { Ascending("id") } },
			// AdministrationManager.loadMissionsReferences: LoadRange("RefAllianceMission", "byId", null, "aaaaaaaa", "zzzzzzz", 1000).
			{ "RefAllianceMission/byId", new[] { Ascending("id") } },
			// AdministrationManager.loadAlliancesByName: LoadRange("Alliances", "byName", null, name.ToLower(), name.ToLower() + "ZZZZZZZZZZZZZZ", 20);
			// AdministrationManager.loadAllianceByName: LoadSingle("Alliances", "byName", [name]).
			{ "Alliances/byName", new[] { Ascending("name") } },
			// AdministrationManager.loadCheats: LoadRange("Cheaters", "byDate", null, lastCheatsDateTime (UtcNow), cheatsLiveMinimumDate (2010-01-01), 1000); Cheat reads "date".
			{ "Cheaters/byDate", new[] { Descending("date") } },
			// AdministrationManager.ComputeMouetteCount: LoadRange("Sessions", "byDate", null, lastMouetteSessionDateTime (UtcNow), 2010-01-01, 1000);
			// TaskRetroLocalisation.getEverySession: LoadRange("Sessions", "byDate", null, currentDateMax (today), null, 1000), next page from row 999's date.
			{ "Sessions/byDate", new[] { Descending("date") } },
			// AdministrationManager.LoadSessionsForPlayer: LoadRange("Sessions", "byUserIdbyDate", [playerId], lastSessionDateTime (UtcNow), sessionLiveMinimumDate (2010-01-01), 1000).
			{ "Sessions/byUserIdbyDate", new[] { Ascending("userId"), Descending("date") } },
			// TaskLocalisation.getEverySession and TaskSlackCashNotifier.getEverySession: LoadRange("Sessions", "byEndDate", null, currentDateMax, dateLastSession, 1000);
			// the first row is the newest session and the next page starts at row 999's endDate.
			{ "Sessions/byEndDate", new[] { Descending("endDate") } },
			// AdministrationManager.LoadCombatsForPlayer: LoadRange("Combats", "byAttackerDate", [playerId], lastCombatDateTime (UtcNow), combatLiveMinimumDate (2010-01-01), 1000).
			// Property names follow Combat's fields (attacker, and the CSV export's "date" column for combatDate).
			{ "Combats/byAttackerDate", new[] { Ascending("attacker"), Descending("date") } },
			// ServerManager's friends, gifts and factions loads.
			{ "Friendships/byPlayerId", new[] { Ascending("playerId"), Ascending("friendDisplayName") } },
			{ "Friendships/byFriendId", new[] { Ascending("friendId") } },
			{ "BoatGifts/byReciever", new[] { Ascending("recieverUserId"), Descending("giftDate") } },
			{ "BoatGifts/byGiver", new[] { Ascending("giverUserId"), Descending("giftDate") } },
			{ "Factions/byFactionId", new[] { Ascending("factionId") } },
			// The PvP league table.
			{ "PlayerRankings/byLeagueKey", new[] { Ascending("leagueKey"), Descending("totalScore") } },
			// The admin tool's push routine and extraction.
			{ "PushMessages/byDate", new[] { Ascending("date") } },
			{ "CampainResults/byDate", new[] { Descending("date") } },
			{ "RandomCampainLevels/byCombatDate", new[] { Descending("combatDate") } },
			// ServerManager's alliance page and notification board: the defences of a player (or of an alliance's members), the mails received and sent, the invitations and the notifications.
			{ "Combats/byDefenderDate", new[] { Ascending("defender"), Descending("date") } },
			{ "Mails/byToUserId", new[] { Ascending("toUserId"), Descending("dateCreation") } },
			{ "Mails/byFromUserId", new[] { Ascending("fromUserId"), Descending("dateCreation") } },
			{ "AllianceInvites/byUserId", new[] { Ascending("userId") } },
			{ "Notifications/byUserId", new[] { Ascending("userId") } },
		};

		public static (string Property, bool Descending) Ascending(string property)
		{
			return (property, false);
		}

		public static (string Property, bool Descending) Descending(string property)
		{
			return (property, true);
		}
	}
}
