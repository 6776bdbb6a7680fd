/*
 * Exposes the native networking client as static methods. BeginSend opens a native message for an
 * id and returns a SendMessage tagged Client, whose Send ends in Client.EndSend. Received messages
 * reach managed code through a wrapper that native code calls with only the message id; the
 * wrapper adds a ReceiveMessage and calls the user's delegate. Every delegate given to native code
 * is also kept in a static field.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Elf2D.Network
{
    public static class Client
    {
        #region P/Invoke Functions
        [DllImport(Core.DllName, EntryPoint = "elfClient_connect", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern bool Connect(ushort port, [In] string ip);

        [DllImport(Core.DllName, EntryPoint = "elfClient_disconnect", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void Disconnect();

        [DllImport(Core.DllName, EntryPoint = "elfClient_beginSend", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void BeginSendInternal(ushort messageId);

        /// <summary>
        /// Internal so user code closes a message only through SendMessage.Send.
        /// </summary>
        [DllImport(Core.DllName, EntryPoint = "elfClient_endSend", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        internal static extern void EndSend();

        [DllImport(Core.DllName, EntryPoint = "elfClient_setOnConnectCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void SetOnConnectCallbackInternal(OnConnectCallback function);

        [DllImport(Core.DllName, EntryPoint = "elfClient_setOnDisconnectCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void SetOnDisconnectCallbackInternal(OnDisconnectCallback function);

        /// <summary>
        /// Takes the id-only internal delegate type, not the public OnReceiveCallback, which is why
        /// SetOnReceiveCallback registers a wrapper instead of the user's delegate.
        /// </summary>
        [DllImport(Core.DllName, EntryPoint = "elfClient_setOnReceiveCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void SetOnReceiveCallbackInternal(OnReceiveCallbackInternal function);
        #endregion

        #region Members and Wrapper Delegate Methods
        private static OnConnectCallback onConnectCallback;
        private static OnDisconnectCallback onDisconnectCallback;
        /// <summary>
        /// Holds the wrapper delegate that native code actually calls; it is created inside
        /// SetOnReceiveCallback, so without this field nothing managed would reference it.
        /// </summary>
        private static OnReceiveCallbackInternal onReceiveCallbackInternal;
        private static OnReceiveCallback onReceiveCallback;
        #endregion


        /// <summary>
        /// The native begin call runs before the SendMessage exists, so the returned object only
        /// routes the later Send to Client.EndSend.
        /// </summary>
        public static SendMessage BeginSend(ushort messageId)
        {
            // Begin sending a message. The message type also needs to be given.
            BeginSendInternal(messageId);
            return new SendMessage(SendMessage.Sender.Client);
        }

        public static void SetOnConnectCallback(OnConnectCallback function)
        {
            onConnectCallback = function;

            // Register the callback.
            SetOnConnectCallbackInternal(function);
        }

        public static void SetOnDisconnectCallback(OnDisconnectCallback function)
        {
            onDisconnectCallback = function;

            // Register the callback.
            SetOnDisconnectCallbackInternal(function);
        }

        // Wraps our custom delegate method to provide data marshal to the C# delegate.
        private static void OnReceiveCallbackInternalWrapper(ushort messageId)
        {
            // A new ReceiveMessage is built for every received message and handed over together
            // with the id.
            onReceiveCallback(messageId, new ReceiveMessage());
        }

        /// <summary>
        /// Each call replaces the user delegate and registers a fresh wrapper, dropping the field's
        /// reference to the previous one.
        /// </summary>
        public static void SetOnReceiveCallback(OnReceiveCallback function)
        {
            onReceiveCallback = function;

            // Create the wrapper delegate method.
            // Register the callback.
            onReceiveCallbackInternal = new OnReceiveCallbackInternal(OnReceiveCallbackInternalWrapper);
            SetOnReceiveCallbackInternal(onReceiveCallbackInternal);
        }
    }
}
