using System;

/// <summary>
/// A message between two players, as the mailbox lists it (MessageLine). read is set once the
/// recipient opened it.
/// </summary>
public class Mail
{
	public string key;
	public string fromUserId;
	public string fromUserName;
	public string toUserId;
	public string toUserName;
	public string message;
	public bool read;
	public DateTime dateCreation;
}
