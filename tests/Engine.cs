using System.Runtime.InteropServices;
using Xunit;

// The engine stand-in, the resource tables and the network callbacks are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The engine stand-in's own entry point: applies one input line ("mouse X Y", "down NAME", "up NAME") at once.
	/// </summary>
	internal static class Engine
	{
		/// <summary>
		/// Input takes effect at once and the state is process-wide, so tests must release what
		/// they hold.
		/// </summary>
		[DllImport("Elf2D.dll", EntryPoint = "elfStub_applyInput")]
		internal static extern bool Input(string line);
	}
}
