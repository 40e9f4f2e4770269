using System;
using System.IO;
using System.Threading;
using Xunit;

// The device-service stand-in, DataManager and ProgramSettings keep process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garlatix.MeshMonitor.Tests
{
	/// <summary>
	/// A temporary APPDATA for the program's data folder, set before the program first reads it.
	/// </summary>
	internal static class TestEnvironment
	{
		public static readonly string AppData = Path.Combine(Path.GetTempPath(), "MeshMonitorTests-" + Guid.NewGuid().ToString("N"));

		static TestEnvironment()
		{
			Directory.CreateDirectory(AppData);
			Environment.SetEnvironmentVariable("APPDATA", AppData);
		}

		public static void Use()
		{
		}

		/// <summary>
		/// Waits up to ten seconds for a condition that events on other threads make true.
		/// </summary>
		public static bool WaitFor(Func<bool> condition)
		{
			return SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10));
		}
	}
}
