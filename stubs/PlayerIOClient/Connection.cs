// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a room connection that records what is sent and delivers what a host or test hands it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// A room connection with no server behind it. Send records each message in Sent and answers
	/// nothing. Deliver (host or test) queues a message that reaches OnMessage on a later frame, never
	/// inside Send or Deliver. Disconnect closes it and raises OnDisconnect on a later frame.
	/// </summary>
	public class Connection
	{
		public event MessageReceivedEventHandler OnMessage;
		public event DisconnectEventHandler OnDisconnect;

		/// <summary>Every message sent while connected, in order. Not part of the real SDK: for a host or test.</summary>
		public List<Message> Sent = new List<Message>();

		public string RoomId { get; private set; }
		public string RoomType { get; private set; }
		public bool Connected { get; private set; }

		public Connection(string roomId, string roomType)
		{
			RoomId = roomId;
			RoomType = roomType;
			Connected = true;
		}

		public void Send(string type, params object[] args)
		{
			Send(Message.Create(type, args));
		}

		/// <summary>Records the message. A message sent after Disconnect is dropped with a warning.</summary>
		public void Send(Message message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			if (!Connected)
			{
				Debug.LogWarning("PlayerIO stand-in: message " + message.Type + " sent on a closed connection was dropped");
				return;
			}
			Sent.Add(message);
		}

		/// <summary>Marks the connection closed; OnDisconnect is raised on a later frame. A second call does nothing.</summary>
		public void Disconnect()
		{
			if (!Connected)
			{
				return;
			}
			Connected = false;
			EngineLoop.Later(() =>
			{
				DisconnectEventHandler handler = OnDisconnect;
				if (handler != null)
				{
					handler(this, "Connection closed");
				}
			});
		}

		/// <summary>
		/// Queues a message from the "server": it reaches OnMessage on a later frame, if the connection
		/// is still open then. Messages arrive in the order delivered. Not part of the real SDK: for a
		/// host or test.
		/// </summary>
		public void Deliver(Message message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			EngineLoop.Later(() =>
			{
				if (!Connected)
				{
					return;
				}
				MessageReceivedEventHandler handler = OnMessage;
				if (handler != null)
				{
					handler(this, message);
				}
			});
		}

		public void Deliver(string type, params object[] args)
		{
			Deliver(Message.Create(type, args));
		}
	}
}
