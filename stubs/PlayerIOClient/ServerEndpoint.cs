// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a development server address, held and never connected to.
using System;

namespace PlayerIOClient
{
	/// <summary>Address and port of a development server. Nothing connects to it.</summary>
	public class ServerEndpoint
	{
		public string Address { get; private set; }
		public int Port { get; private set; }

		public ServerEndpoint(string address, int port)
		{
			Address = address;
			Port = port;
		}

		public override string ToString()
		{
			return Address + ":" + Port;
		}
	}
}
