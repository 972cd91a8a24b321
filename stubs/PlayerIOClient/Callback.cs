// Stand-in for the PlayerIO client SDK (no PlayerIO service here): the delegate types that callers pass and subscribe.
using System;

namespace PlayerIOClient
{
	/// <summary>Called with no value when an operation succeeds (DatabaseObject.Save, BigDB.DeleteKeys).</summary>
	public delegate void Callback();

	/// <summary>Called with the result of an operation, or with the error of a failed one.</summary>
	public delegate void Callback<T>(T value);

	/// <summary>Raised by Connection.OnMessage for each message that reaches the connection.</summary>
	public delegate void MessageReceivedEventHandler(object sender, Message e);

	/// <summary>Raised by Connection.OnDisconnect once the connection is closed.</summary>
	public delegate void DisconnectEventHandler(object sender, string message);
}
