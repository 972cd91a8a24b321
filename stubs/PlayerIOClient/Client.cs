// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a signed-in client with its BigDB and Multiplayer.
using System;

namespace PlayerIOClient
{
	/// <summary>A signed-in user. BigDB is the store shared by all clients (PlayerIO.SharedBigDB when signed in).</summary>
	public class Client
	{
		public string GameId { get; private set; }
		public string ConnectUserId { get; private set; }
		public BigDB BigDB { get; private set; }
		public Multiplayer Multiplayer { get; private set; }

		public Client(string gameId, string connectUserId, BigDB bigDB)
		{
			GameId = gameId;
			ConnectUserId = connectUserId;
			BigDB = bigDB;
			Multiplayer = new Multiplayer();
		}
	}
}
