using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Input
{
	/// <summary>
	/// The keys, by their Windows virtual-key codes.
	/// </summary>
	public enum Key
	{
		ESCAPE = 0x1B,
		SPACE = 0x20
	}

	/// <summary>
	/// Class used for reading the keyboard.
	/// </summary>
	public static class Keyboard
	{
		#region P/Invoke Functions
		// True while the key is held down.
		[DllImport(Core.DllName, EntryPoint = "elfKeyboard_isKeyDown", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern bool IsKeyDown(Key key);

		// True in the frame the key went down.
		[DllImport(Core.DllName, EntryPoint = "elfKeyboard_isKeyPressed", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern bool IsKeyPressed(Key key);
		#endregion
	}
}
