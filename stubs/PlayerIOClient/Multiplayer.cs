// Stand-in for the PlayerIO client SDK (no PlayerIO service here): room joining, which hands out local connections that reach no server.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// Joins rooms. Every join succeeds: the success callback gets a new Connection on a later frame.
	/// </summary>
	public class Multiplayer
	{
		static int roomCounter;

		/// <summary>Held only: nothing connects anywhere.</summary>
		public ServerEndpoint DevelopmentServer { get; set; }

		/// <summary>A null roomId makes a new room id ("room1", "room2", ... in order, so runs repeat).</summary>
		public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string id = roomId;
			if (id == null)
			{
				roomCounter++;
				id = "room" + roomCounter;
			}
			EngineLoop.Later(() =>
			{
				Connection connection = new Connection(id, roomType);
				if (successCallback != null)
				{
					successCallback(connection);
				}
			});
		}
	}
}
