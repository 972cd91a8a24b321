// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the error handed to error callbacks and thrown by getters.
using System;

namespace PlayerIOClient
{
	/// <summary>
	/// An error of the service. Error callbacks receive it; DatabaseObject, DatabaseArray and Message
	/// getters throw it when a value is missing or cannot be converted.
	/// </summary>
	public class PlayerIOError : Exception
	{
		public ErrorCode ErrorCode { get; private set; }

		public PlayerIOError(ErrorCode errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public override string ToString()
		{
			return "PlayerIOError[" + ErrorCode + "]: " + Message;
		}
	}
}
