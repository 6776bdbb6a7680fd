using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Input
{
	/// <summary>
	/// The mouse buttons.
	/// </summary>
	public enum MouseKey
	{
		LEFT = 0
	}

	/// <summary>
	/// Class used for reading the mouse.
	/// </summary>
	public static class Mouse
	{
		#region P/Invoke Functions
		// The mouse position in window pixels.
		[DllImport(Core.DllName, EntryPoint = "elfMouse_getPos", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void GetPos(ref int x, ref int y);

		[DllImport(Core.DllName, EntryPoint = "elfMouse_isButtonDown", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern bool IsButtonDown(MouseKey key);
		#endregion
	}
}
