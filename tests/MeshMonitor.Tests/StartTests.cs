using System.IO;
using Xunit;

namespace Garlatix.MeshMonitor.Tests
{
	public class StartTests
	{
		/// <summary>
		/// -DLOG starts the debug log in a file, to which the start writes its arguments.
		/// </summary>
		[Fact]
		public void DebugLogAppendsEachOutputLineToItsFile()
		{
			var folder = Path.Combine(TestEnvironment.AppData, "log");
			Assert.True(DebugLog.Start(DebugLog.DebugMode.File, folder, "MeshMonitor.txt"));
			DebugLog.Output("args:{0}", "-Shost -DLOG");

			using (var reader = new StreamReader(new FileStream(folder + "\\MeshMonitor.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				Assert.EndsWith(":args:-Shost -DLOG", reader.ReadToEnd().TrimEnd());
			}
			Assert.False(DebugLog.Start(DebugLog.DebugMode.None, folder, "MeshMonitor.txt"));
		}
	}
}
