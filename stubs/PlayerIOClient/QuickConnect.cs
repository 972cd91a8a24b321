// Stand-in for the PlayerIO client SDK (no PlayerIO service here): simple-user sign-in and registration, which always accept.
using System;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// Simple-user sign-in. Every sign-in and registration is accepted: success gets a new Client on a
	/// later frame, whose ConnectUserId is the user name given. The error callback is never called.
	/// </summary>
	public class QuickConnect
	{
		internal QuickConnect()
		{
		}

		public void SimpleConnect(string gameId, string usernameOrEmail, string password, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Accept(usernameOrEmail, successCallback);
		}

		/// <summary>Registration counterpart of SimpleConnect (for the game's ServerManager): accepted like a sign-in.</summary>
		public void SimpleRegister(string gameId, string username, string password, string email, Callback<Client> successCallback, Callback<PlayerIORegistrationError> errorCallback)
		{
			Accept(username, successCallback);
		}

		static void Accept(string userName, Callback<Client> successCallback)
		{
			Client client = new Client(userName, PlayerIO.SharedBigDB);
			if (successCallback != null)
			{
				EngineLoop.Later(() => successCallback(client));
			}
		}
	}
}
