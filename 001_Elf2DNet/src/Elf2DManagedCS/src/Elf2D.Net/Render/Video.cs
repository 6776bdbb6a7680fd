/*
 * Exposes two engine video calls through P/Invoke: clearing the frame to a colour and turning
 * blending on or off.
 */
using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Render
{
	/// <summary>
	/// Class used for the frame's video state.
	/// </summary>
	public static class Video
	{
		#region P/Invoke Functions
		/// <summary>
		/// The colour goes to the engine unchanged as a single uint.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfVideo_clear", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void Clear(uint colour);

		[DllImport(Core.DllName, EntryPoint = "elfVideo_enableBlending", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void EnableBlending(bool enable);
		#endregion
	}
}
