// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the error of a failed registration.
using System;

namespace PlayerIOClient
{
	/// <summary>A registration error; UsernameError and EmailError say what was wrong with each field, or are null.</summary>
	public class PlayerIORegistrationError : PlayerIOError
	{
		public string UsernameError { get; private set; }
		public string EmailError { get; private set; }

		public PlayerIORegistrationError(ErrorCode errorCode, string message, string usernameError, string emailError) : base(errorCode, message)
		{
			UsernameError = usernameError;
			EmailError = emailError;
		}

		public override string ToString()
		{
			return "PlayerIORegistrationError[" + ErrorCode + "]: " + Message
				+ (UsernameError != null ? " (username: " + UsernameError + ")" : string.Empty)
				+ (EmailError != null ? " (email: " + EmailError + ")" : string.Empty);
		}
	}
}
