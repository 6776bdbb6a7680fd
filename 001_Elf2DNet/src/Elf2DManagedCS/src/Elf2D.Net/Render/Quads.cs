/*
 * Forwards 2D shape drawing and texture-region settings to the engine's native quad functions.
 * Most imports are public and called directly. Where the native function takes floats by
 * reference, SetTextureRectangle, DrawRectangle and DrawRectangleCentered get value overloads that
 * pass their own parameter copies by ref, while the pixel rectangle, rotation and offset imports
 * still need ref arguments from callers.
 */
using Elf2D.Maths;
using System.Security;
using System.Runtime.InteropServices;

namespace Elf2D.Render
{
	/// <summary>
	/// Class used for drawing shapes.
	/// </summary>
	public static class Quads
	{
		#region P/Invoke Functions
		// Functional functions.
		[DllImport(Core.DllName, EntryPoint = "elfQuads_begin", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void Begin();

		[DllImport(Core.DllName, EntryPoint = "elfQuads_end", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void End();

		[DllImport(Core.DllName, EntryPoint = "elfQuads_setColour", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetColour(uint colour);

		/// <summary>
		/// No element count is passed with the array, so its length is not checked on the managed
		/// side; the same holds for the other array-taking imports.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setTextureRegion", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetTextureRegion(float[] coords);
		
		/// <summary>
		/// Private because the value overload below wraps it; both can share the name since one
		/// signature uses ref parameters.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setTextureRectangle", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void SetTextureRectangle([In] ref float x, [In] ref float y, [In] ref float w, [In] ref float h);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setTextureRegionPixels", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetTextureRegionPixels(float[] coords);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setTextureRectanglePixels", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetTextureRectanglePixels([In] ref float x, [In] ref float y, [In] ref float w, [In] ref float h);

		/// <summary>
		/// Binds to the elfQuads_setShapeRotation entry, while the radian version below binds to a
		/// separate native function.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setShapeRotation", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetShapeRotationDeg([In] ref float degrees);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_setShapeRotationRad", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void SetShapeRotationRad([In] ref float radians);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_drawShape", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void DrawShape(float[] coords);
		
		/// <summary>
		/// Second overload bound to the same elfQuads_drawShape entry, taking a Vector array
		/// instead of a float array.
		/// </summary>
		[DllImport(Core.DllName, EntryPoint = "elfQuads_drawShape", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void DrawShape(Vector[] coords);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_drawShapeOffset", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		public static extern void DrawShapeOffset([In] ref float x, [In] ref float y, float[] coords);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_drawRectangle", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void DrawRectangle([In] ref float x, [In] ref float y, [In] ref float w, [In] ref float h);
		
		[DllImport(Core.DllName, EntryPoint = "elfQuads_drawRectangleCentered", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void DrawRectangleCentered([In] ref float x, [In] ref float y, [In] ref float w, [In] ref float h);
		#endregion

		

		/// <summary>
		/// The parameters are locals of this call, so passing them by ref lets callers use plain
		/// values without handing their own variables to native code.
		/// </summary>
		public static void SetTextureRectangle(float x, float y, float w, float h)
		{
			SetTextureRectangle(ref x, ref y, ref w, ref h);
		}

		public static void DrawRectangle(float x, float y, float w, float h)
		{
			DrawRectangle(ref x, ref y, ref w, ref h);
		}

		public static void DrawRectangleCentered(float x, float y, float w, float h)
		{
			DrawRectangleCentered(ref x, ref y, ref w, ref h);
		}
	}
}
