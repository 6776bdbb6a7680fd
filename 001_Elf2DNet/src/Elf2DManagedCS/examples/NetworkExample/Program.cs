using System;
using System.Threading;
using Elf2D;
using Elf2D.Maths;
using Elf2D.Network;

namespace NetworkExample
{
	/// <summary>
	/// Starts a server on this machine, connects the client to it, sends one message each way and closes.
	/// Usage: NetworkExample [port]
	/// </summary>
	class Program
	{
		private const ushort GreetingId = 1;
		private const ushort AnswerId = 2;

		// The callbacks come on the engine's network threads: these let the main thread wait for them.
		private static AutoResetEvent answered = new AutoResetEvent(false);
		private static AutoResetEvent disconnected = new AutoResetEvent(false);

		static int Main(string[] args)
		{
			ushort port = args.Length > 0 ? ushort.Parse(args[0]) : (ushort)27015;

			Server.SetOnClientConnectCallback(delegate(int clientId) { Console.WriteLine("Server: client " + clientId + " connected"); });
			Server.SetOnClientDisconnectCallback(delegate(int clientId) { Console.WriteLine("Server: client " + clientId + " disconnected"); disconnected.Set(); });
			Server.SetOnReceiveCallback(OnServerReceive);
			Client.SetOnConnectCallback(delegate() { Console.WriteLine("Client: connected"); });
			Client.SetOnReceiveCallback(OnClientReceive);

			// Because of ||, Connect runs only after Start succeeds, and either failure prints the
			// engine's last error and exits with 1.
			if (!Server.Start(port) || !Client.Connect(port, "127.0.0.1"))
			{
				Console.WriteLine("Failed: " + Core.GetLastError());
				return 1;
			}

			// The write order must match the reads in OnServerReceive: float, int, Vector as two
			// floats, then the byte array as a short length followed by its bytes.
			SendMessage message = Client.BeginSend(GreetingId);
			message.Write(1.5f);
			message.Write(42);
			message.Write(new Vector(3f, 4f));
			message.Write(new byte[] { 1, 2, 3 });
			message.Send();
			Console.WriteLine("Client: sent 1.5, 42, (3, 4), [1, 2, 3]");

			// Each wait gives up after 5 seconds. The process exits with 0 only when both the
			// answer and the disconnect arrived in time.
			bool done = answered.WaitOne(5000);
			Client.Disconnect();
			done = disconnected.WaitOne(5000) && done;
			Server.Stop();
			return done ? 0 : 1;
		}

		private static void OnServerReceive(int clientId, ushort messageId, ReceiveMessage message)
		{
			float number = message.ReadFloat();
			int count = message.ReadInt();
			Vector position = message.ReadVector();
			byte[] data = message.ReadBytes();
			Console.WriteLine("Server: read message " + messageId + " from client " + clientId + ": " + number + ", " + count +
				", (" + position.x + ", " + position.y + "), [" + string.Join(", ", data) + "]");

			// Answer that client at once, from the receive callback.
			SendMessage answer = Server.BeginSend(clientId, AnswerId);
			// For example, a greeting of 1.5 and 42 comes back as 3 and 43, in the order the
			// client reads them.
			answer.Write(number * 2f);
			answer.Write(count + 1);
			answer.Send();
		}

		private static void OnClientReceive(ushort messageId, ReceiveMessage message)
		{
			float number = message.ReadFloat();
			int count = message.ReadInt();
			Console.WriteLine("Client: read message " + messageId + ": " + number + ", " + count);
			answered.Set();
		}
	}
}
