using System;
using PlayerIOClient;

/// <summary>
/// A message between two players, as the mailbox lists it (MessageLine). read is set once the
/// recipient opened it. A row of the Mails table.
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

	public Mail()
	{
	}

	public Mail(DatabaseObject dbo)
	{
		key = dbo.Key;
		fromUserId = dbo.GetString("fromUserId");
		fromUserName = dbo.GetString("fromUserName", string.Empty);
		toUserId = dbo.GetString("toUserId");
		toUserName = dbo.GetString("toUserName", string.Empty);
		message = dbo.GetString("message", string.Empty);
		read = dbo.GetBool("read", false);
		dateCreation = dbo.GetDateTime("dateCreation");
	}
}
