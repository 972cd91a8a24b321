// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the entry point, with the sign-in and the in-memory BigDB that every client shares.
using System;

namespace PlayerIOClient
{
	/// <summary>
	/// Entry point. QuickConnect signs in (always accepted). SharedBigDB is the one in-memory store
	/// behind every Client's BigDB: a host or test seeds it with Put before or after sign-in, or
	/// replaces it with a new BigDB to start from an empty store.
	/// </summary>
	public static class PlayerIO
	{
		static readonly QuickConnect quickConnect = new QuickConnect();

		public static QuickConnect QuickConnect
		{
			get { return quickConnect; }
		}

		/// <summary>The store that clients created from now on use. Not part of the real SDK: for a host or test.</summary>
		public static BigDB SharedBigDB = new BigDB();
	}
}
