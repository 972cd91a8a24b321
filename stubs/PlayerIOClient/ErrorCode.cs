// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the error codes callers compare with.
using System;

namespace PlayerIOClient
{
	/// <summary>Error codes of a PlayerIOError. The stand-in itself only raises GeneralError.</summary>
	public enum ErrorCode
	{
		GeneralError,
		UnknownUser,
		InvalidPassword,
		InvalidRegistrationData
	}
}
