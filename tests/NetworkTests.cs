/*
 * Runs Server and Client in this process over loopback. Their callbacks add events to blocking
 * collections, and the test thread takes those events in order. The server's receive callback
 * reads every field in the order the client wrote it, then answers the sender and sends one more
 * message to all clients.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Elf2D.Maths;
using Elf2D.Network;
using Xunit;

namespace Tests
{
	public class NetworkTests
	{
		/// <summary>
		/// Port 0 lets the system pick a free port. The listener is stopped before returning, so
		/// nothing listens on that port afterwards.
		/// </summary>
		private static ushort FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		// The callbacks come on the engine's network threads.
		private static object Next(BlockingCollection<object> events)
		{
			object next;
			// Waits at most five seconds, so a callback that never comes fails the test instead of
			// hanging it.
			Assert.True(events.TryTake(out next, 5000), "no callback came");
			return next;
		}

		[Fact]
		public void EachWriteIsReadBackOnTheOtherSide()
		{
			BlockingCollection<object> server = new BlockingCollection<object>();
			BlockingCollection<object> client = new BlockingCollection<object>();
			Server.SetOnClientConnectCallback(delegate(int clientId) { server.Add("connected"); });
			Server.SetOnClientDisconnectCallback(delegate(int clientId) { server.Add("disconnected"); });
			Server.SetOnReceiveCallback(delegate(int clientId, ushort messageId, ReceiveMessage message)
			{
				// ReadBytes() first reads a short length, here 3. ReadBytes(2) reads exactly two
				// bytes with no length before them.
				server.Add(new object[] { messageId, message.ReadFloat(), message.ReadInt(), message.ReadShort(), message.ReadByte(),
					message.ReadVector(), message.ReadBytes(), message.ReadBytes(2) });
				SendMessage answer = Server.BeginSend(clientId, 2);
				answer.Write(clientId);
				answer.Send();
				SendMessage toAll = Server.BeginSendToAll(3);
				toAll.Write(7.5f);
				toAll.Send();
			});
			Client.SetOnConnectCallback(delegate() { client.Add("connected"); });
			Client.SetOnDisconnectCallback(delegate() { client.Add("disconnected"); });
			Client.SetOnReceiveCallback(delegate(ushort messageId, ReceiveMessage message)
			{
				// Message 2 carries the int client id, and message 3 carries the float.
				client.Add(messageId == 2 ? (object)message.ReadInt() : message.ReadFloat());
			});

			ushort port = FreePort();
			Assert.True(Server.Start(port));
			try
			{
				Assert.True(Client.Connect(port, "127.0.0.1"));
				Assert.Equal("connected", Next(client));
				Assert.Equal("connected", Next(server));

				SendMessage message = Client.BeginSend(1);
				message.Write(1.5f);
				message.Write(-42);
				message.Write((short)7);
				message.Write((byte)200);
				message.Write(new Vector(3f, -4f));
				message.Write(new byte[] { 1, 2, 3 });
				message.Write(new byte[] { 9, 8, 7 }, 2);
				message.Send();
				// Assert.Throws needs the exception to be exactly of type Exception, not a
				// subclass.
				Assert.Throws<Exception>(() => message.Send());

				// Arrays are compared element by element, and the byte arrays by content. Write
				// with a count of 2 sent only 9 and 8.
				Assert.Equal(new object[] { (ushort)1, 1.5f, -42, (short)7, (byte)200, new Vector(3f, -4f), new byte[] { 1, 2, 3 }, new byte[] { 9, 8 } }, Next(server));
				int clientId = (int)Next(client);
				Assert.True(clientId >= 0);
				Assert.Equal(7.5f, Next(client));

				Client.Disconnect();
				Assert.Equal("disconnected", Next(server));
				Assert.Equal("disconnected", Next(client));
			}
			finally
			{
				// Stops the server even if an assert failed.
				Server.Stop();
			}
		}

		[Fact]
		public void ConnectingWhereNothingListensFails()
		{
			// The port's listener was already stopped, so the connect is made where nothing
			// listens.
			Assert.False(Client.Connect(FreePort(), "127.0.0.1"));
		}
	}
}
