namespace Elf2D.Network
{
	#region Client Callback Delegates
	public delegate void OnConnectCallback();
	public delegate void OnDisconnectCallback();
	public delegate void OnReceiveCallback(ushort messageId, ReceiveMessage message);

	// The engine's form of the receive callback: the message itself is read through ReceiveMessage.
	public delegate void OnReceiveCallbackInternal(ushort messageId);
	#endregion

	#region Server Callback Delegates
	public delegate void OnClientConnectedCallback(int clientId);
	public delegate void OnClientDisconnectedCallback(int clientId);
	public delegate void OnServerReceiveCallback(int clientId, ushort messageId, ReceiveMessage message);

	// The engine's form of the receive callback: the message itself is read through ReceiveMessage.
	public delegate void OnServerReceiveCallbackInternal(int clientId, ushort messageId);
	#endregion
}
