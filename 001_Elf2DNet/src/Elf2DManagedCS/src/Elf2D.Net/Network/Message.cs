/*
 * Declares P/Invoke bindings into the native engine library named by Core.DllName; each method is
 * a direct native call with no managed logic in between.
 */
using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Network
{
	/// <summary>
	/// The engine's message functions: the writes append to the message this thread is sending,
	/// the reads take from the message this thread has received.
	/// </summary>
	internal static class Message
	{
		#region P/Invoke Functions
		/// <summary>
		/// [In] ref passes the value's address rather than the value itself, so the native side
		/// reads it through a pointer; SuppressUnmanagedCodeSecurity skips the security stack walk
		/// on each call.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfMessage_writeFloat", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void WriteFloat([In] ref float value);

		[DllImport(Core.DllName, EntryPoint = "elfMessage_writeInt", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void WriteInt([In] ref int value);

		[DllImport(Core.DllName, EntryPoint = "elfMessage_writeShort", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void WriteShort([In] ref short value);

		/// <summary>
		/// The array is passed as a pointer to its first element, and length is not checked against
		/// it, so callers must keep length within data.Length.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfMessage_writeBytes", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void WriteBytes([In] byte[] data, int length);

		[DllImport(Core.DllName, EntryPoint = "elfMessage_readFloat", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern float ReadFloat();

		[DllImport(Core.DllName, EntryPoint = "elfMessage_readInt", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern int ReadInt();

		[DllImport(Core.DllName, EntryPoint = "elfMessage_readShort", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern short ReadShort();

		[DllImport(Core.DllName, EntryPoint = "elfMessage_readByte", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern byte ReadByte();

		/// <summary>
		/// [Out] marks the array as filled by the native side, so the caller must allocate it with
		/// room for at least length bytes.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfMessage_readBytes", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		internal static extern void ReadBytes([Out] byte[] data, int length);
		#endregion
	}
}
