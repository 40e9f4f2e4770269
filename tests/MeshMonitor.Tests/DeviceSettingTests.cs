using System.Linq;
using System.Text;
using Garlatix.Landerex;
using Xunit;

namespace Garlatix.MeshMonitor.Tests
{
	/// <summary>
	/// The settings the device-setting dialog reads from a device and writes back (DeviceSetting).
	/// </summary>
	public class DeviceSettingTests
	{
		[Fact]
		public void EachSettingIsWrittenUnderTheIdTheDialogReadsItFrom()
		{
			// The ids DeviceSettingDialogPresenter.AnalyzeConfig_* read the same settings from.
			Assert.Equal(0x010101u, DeviceSetting.Get_ConfData_HostName("a").ConfId.ConfId);
			Assert.Equal(0x010101u, DeviceSetting.Get_ConfData_SystemName("a").ConfId.ConfId);
			Assert.Equal(0x010201u, DeviceSetting.Get_ConfData_AccessPoint(0).ConfId.ConfId);
			Assert.Equal(0x030201u, DeviceSetting.Get_ConfData_Refresh(0).ConfId.ConfId);
			Assert.Equal(0x030301u, DeviceSetting.Get_ConfData_RefreshType(0).ConfId.ConfId);
			Assert.Equal(0x030401u, DeviceSetting.Get_ConfData_RefreshInterval(0).ConfId.ConfId);
			Assert.Equal(0x030501u, DeviceSetting.Get_ConfData_LoopAvoid(0).ConfId.ConfId);
			Assert.Equal(0x030201u, DeviceSetting.Get_ConfData_RefreshMobile(0).ConfId.ConfId);
			Assert.Equal(0x030301u, DeviceSetting.Get_ConfData_RefreshTypeMobile(0).ConfId.ConfId);
			Assert.Equal(0x030401u, DeviceSetting.Get_ConfData_RefreshIntervalMobile(0).ConfId.ConfId);
		}

		[Fact]
		public void ValuesGoOnTheWireAsTheDialogDecodesThem()
		{
			// A name is sent with one closing NUL, also when it already has one.
			var name = DeviceSetting.Get_ConfData_HostName("node1").GetBinaryBytes().Skip(8).ToArray();
			Assert.Equal(Encoding.ASCII.GetBytes("node1\0"), name);
			Assert.Equal(name, DeviceSetting.Get_ConfData_HostName("node1\0").GetBinaryBytes().Skip(8).ToArray());
			Assert.Equal("node1", DeviceSetting.ByteArraytoString(name));

			// Numbers are four bytes in network order.
			var interval = DeviceSetting.Get_ConfData_RefreshInterval(300).GetBinaryBytes().Skip(8).ToArray();
			Assert.Equal(new byte[] { 0x00, 0x00, 0x01, 0x2C }, interval);
			Assert.Equal(300, DeviceSetting.ByteArraytoInt(interval));
		}

		[Fact]
		public void ReadAsksForTheSystemTagAndTheMeshTagsOfTheMeshInterface()
		{
			var ids = DeviceSetting.GetRequestData(3).TagsIdList.Select(id => id.TagsData);
			Assert.Equal(new uint[] { 0x103C0100, 0x30AC0103, 0x30AA0103 }, ids);
		}
	}
}
