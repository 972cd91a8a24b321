// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a signed-in client with its BigDB and Multiplayer.
using System;

namespace PlayerIOClient
{
	/// <summary>A signed-in user. BigDB is the store shared by all clients (PlayerIO.SharedBigDB when signed in).</summary>
	public class Client
	{
		public string ConnectUserId { get; private set; }
		public BigDB BigDB { get; private set; }
		public Multiplayer Multiplayer { get; private set; }

		public Client(string connectUserId, BigDB bigDB)
		{
			ConnectUserId = connectUserId;
			BigDB = bigDB;
			Multiplayer = new Multiplayer();
		}
	}
}
