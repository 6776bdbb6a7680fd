namespace Elf2D
{
	#region Callback Delegates
	// The functions the engine calls each frame with the seconds since the last one.
	public delegate void UpdateCallback(float deltaTime);
	public delegate void RenderCallback(float deltaTime);

	// The functions the engine calls when it starts and stops running.
	public delegate void InitializeCallback();
	public delegate void ShutdownCallback();
	#endregion

	/// <summary>
	/// Where the engine writes its log.
	/// </summary>
	public enum LogMode
	{
		File
	}
}
