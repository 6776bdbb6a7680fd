namespace Elf2D.Render
{
	/// <summary>
	/// How a texture is sampled outside of its 0..1 coordinates.
	/// </summary>
	public enum WrapMode
	{
		Clamp
	}
}
