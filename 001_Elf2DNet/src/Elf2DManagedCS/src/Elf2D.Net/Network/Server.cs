/*
 * Exposes the native networking server as static methods: start and stop on a port, forced
 * disconnects of one client or all, and message sending and receiving. BeginSend targets one
 * client id and BeginSendToAll every client; both open the native message first and return a
 * SendMessage tagged Server, so its Send calls Server.EndSend. Incoming messages arrive through a
 * wrapper that gets the sender's client id and message id from native code and adds a new
 * ReceiveMessage before calling the user's delegate. Delegates passed to native code are also kept
 * in static fields.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Network
{
	public static class Server
	{
		#region P/Invoke Functions
		[DllImport(Core.DllName, EntryPoint = "elfServer_start", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern bool Start(ushort port);
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_stop", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void Stop();
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_forceDisconnectClient", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void DisconnectClient(int clientId);
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_forceDisconnectAllClients", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void DisconnectAllClients();
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_beginSendToAll", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void BeginSendToAllInternal(ushort messageId);
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_beginSend", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void BeginSendInternal(int clientId, ushort messageId);
		
		/// <summary>
		/// Internal so only SendMessage.Send closes a server message; it is the same call whether
		/// the message was begun for one client or for all.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfServer_endSend", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void EndSend();
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_setOnClientConnectCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void SetOnClientConnectCallbackInternal(OnClientConnectedCallback function);
		
		[DllImport(Core.DllName, EntryPoint = "elfServer_setOnClientDisconnectCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void SetOnClientDisconnectCallbackInternal(OnClientDisconnectedCallback function);
		
		/// <summary>
		/// Takes the internal delegate type carrying client id and message id only, so
		/// SetOnReceiveCallback registers a wrapper rather than the user's delegate.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfServer_setOnReceiveCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void SetOnReceiveCallbackInternal(OnServerReceiveCallbackInternal function);
		#endregion
		
		#region Members and Wrapper Delegate Methods
		private static OnClientConnectedCallback onClientConnectedCallback;
		private static OnClientDisconnectedCallback onClientDisconnectedCallback;
		private static OnServerReceiveCallback onServerReceiveCallback;
		/// <summary>
		/// Keeps the wrapper delegate built in SetOnReceiveCallback referenced while native code
		/// holds it.
		/// </summary>
		private static OnServerReceiveCallbackInternal onServerReceiveCallbackInternal;
		#endregion


		public static SendMessage BeginSendToAll(ushort messageId)
		{
			// Begin sending a message. The message type also needs to be given.
			BeginSendToAllInternal(messageId);
			return new SendMessage(SendMessage.Sender.Server);
		}
		
		public static SendMessage BeginSend(int clientId, ushort messageId)
		{
			// Begin sending a message. The message type also needs to be given.
			BeginSendInternal(clientId, messageId);
			return new SendMessage(SendMessage.Sender.Server);
		}

		public static void SetOnClientConnectCallback(OnClientConnectedCallback function)
		{
			onClientConnectedCallback = function;

			// Register the callback.
			SetOnClientConnectCallbackInternal(function);
		}
		
		public static void SetOnClientDisconnectCallback(OnClientDisconnectedCallback function)
		{
			onClientDisconnectedCallback = function;

			// Register the callback.
			SetOnClientDisconnectCallbackInternal(function);
		}
		
		// Wraps our custom delegate method to provide data marshal to the C# delegate.
		private static void OnReceiveCallbackInternalWrapper(int clientId, ushort messageId)
		{
			// The client id from native code is passed through unchanged, ahead of the message id
			// and a fresh ReceiveMessage.
			onServerReceiveCallback(clientId, messageId, new ReceiveMessage());
		}
		
		/// <summary>
		/// Each call replaces both the user delegate and the registered wrapper.
		/// </summary>
		public static void SetOnReceiveCallback(OnServerReceiveCallback function)
		{
			onServerReceiveCallback = function;

			// Create the wrapper delegate method.
			// Register the callback.
			onServerReceiveCallbackInternal = new OnServerReceiveCallbackInternal(OnReceiveCallbackInternalWrapper);
			SetOnReceiveCallbackInternal(onServerReceiveCallbackInternal);
		}
	}
}
