/*
 * Records a history of device readings through DeviceService, loads it with TroubleShootHistory
 * over a window around it, and checks the states, connect lines, RSSI labels, device logs and
 * error markers derived at chosen times. Recorded resets and refills the records and returns new
 * nodes, so each test starts from the same history, and Load must follow it. Mesh and Root build
 * single readings from tag objects, naming peers or children by the last byte of their wireless
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using Xunit;

namespace Garlatix.MeshMonitor.Tests
{
	/// <summary>
	/// A recorded history: mesh devices A and B linked from t0, the link gone at t1, A lost at t2;
	/// an AMC root R whose child P is gone at t1.
	/// </summary>
	public class TroubleShootHistoryTests
	{
		/// <summary>
		/// T1 and T2 fall five and ten minutes after T0, so a time one second before T1 still sees
		/// only the T0 records.
		/// </summary>
		static readonly DateTime T0 = new DateTime(2026, 12, 1, 10, 0, 0);
		static readonly DateTime T1 = T0.AddMinutes(5);
		static readonly DateTime T2 = T0.AddMinutes(10);

		/// <summary>
		/// Mac and Wlan differ only in the first byte, so a device's wired and wireless addresses
		/// share their last byte; for example, Wlan(2) formats as 02:1A:00:00:00:02.
		/// </summary>
		static byte[] Mac(byte last) { return new byte[] { 0x00, 0x1A, 0, 0, 0, last }; }
		static byte[] Wlan(byte last) { return new byte[] { 0x02, 0x1A, 0, 0, 0, last }; }

		/// <summary>
		/// The IP address reuses the same last byte, and the state is Found unless a caller passes
		/// another.
		/// </summary>
		static DeviceInfo Info(byte last, LanderexDefines.SpecialFunction function, DateTime time, DeviceState state = DeviceState.Found)
		{
			return new DeviceInfo(Mac(last), "192.168.0." + last, null, 0, function, state, time);
		}

		/// <summary>
		/// Each peer byte becomes one connection with RSSI -50, which the RSSI assertion expects
		/// back.
		/// </summary>
		static MeshReading Mesh(byte last, DateTime time, params byte[] peers)
		{
			var mesh = new WirelessLanInfo(new LanderexTagIfVapInfo(new LanderexTagsId(0x200301, 3), null, Wlan(last), LanderexDefines.WirelessModeType.Mesh),
				new LanderexTagNetMeshInfo(new LanderexTagsId(0x30A201, 3), null, "mesh", false, false), WirelessBand.Band24, time);
			var hal = new WirelessModuleInfo(new LanderexTagIfHalInfo(new LanderexTagsId(0x200201, 1), null, Wlan(last),
				LanderexDefines.IEEE80211ModeType.IEEE80211g, LanderexDefines.ChannelWidthType.Legacy), WirelessBand.Band24, time);
			var connect = new LanderexTagNetMeshConnect(new LanderexTagsId(0x30A202, 3), null,
				peers.Select(p => new LanderexMeshConnection(Wlan(p), -50, 100, false, null, null, null, null)).ToList());
			return new MeshReading(Info(last, LanderexDefines.SpecialFunction.Mesh, time), mesh, connect,
				new LanderexTagNetMeshRoute(new LanderexTagsId(0x30A203, 3), null, new List<LanderexMeshRouteInfo>()), null, hal);
		}

		/// <summary>
		/// The root always uses last byte 0x30 and reports its children on a Band5 access point
		/// interface, which is why the lost child's marker carries Band5.
		/// </summary>
		static AmcMeshReading Root(DateTime time, params byte[] children)
		{
			var ap = new WirelessLanInfo(new LanderexTagIfVapInfo(new LanderexTagsId(0x200301, 6), null, Wlan(0x30), LanderexDefines.WirelessModeType.AccessPoint), null, WirelessBand.Band5, time);
			var list = new LanderexTagNetMeshAmcChildren(new LanderexTagsId(0x30B204, 6), null,
				children.Select(c => new LanderexAmcMeshChildConnection(Wlan(c), -60, null, null, null, null)).ToList());
			return new AmcMeshReading(Info(0x30, LanderexDefines.SpecialFunction.DWDS, time),
				new LanderexTagNetMeshAmcInfo(new LanderexTagsId(0x30B201, 0), null, "amc", true), null, null,
				new List<LanderexTagNetMeshAmcChildren> { list }, new List<WirelessLanInfo> { ap }, null);
		}

		/// <summary>
		/// Device A links to B at T0, both report no peers at T1, and A goes unanswered and lost at
		/// T2; the root has child 0x41 at T0 and none at T1.
		/// </summary>
		static List<Node> Recorded()
		{
			TestEnvironment.Use();
			DeviceService.Reset();
			DeviceService.Record(Mesh(1, T0, 2));
			DeviceService.Record(Mesh(2, T0, 1));
			DeviceService.Record(Mesh(1, T1));
			DeviceService.Record(Mesh(2, T1));
			DeviceService.Record(Mesh(1, T0, 2).Unanswered(T2, DeviceState.Lost));
			DeviceService.Record(Root(T0, 0x41));
			DeviceService.Record(Root(T1));
			// The map's layout gives the nodes devices of their own.
			return new List<Node>
			{
				new Node(new MeshDevice("00:1A:00:00:00:01")),
				new Node(new MeshDevice("00:1A:00:00:00:02")),
				new Node(new WdsDevice("00:1A:00:00:00:30")),
			};
		}

		[Fact]
		public void StateAtATimeComesFromTheLastRecordsAtOrBeforeIt()
		{
			var nodes = Recorded();
			var history = TroubleShootHistory.Load(new ServiceControllerClient(), nodes, T0.AddHours(-1), T2.AddHours(1));

			// No record lies at or before this time, so there are no histories and node 0 shows
			// DeviceLost.
			Assert.Empty(history.GetHistories(nodes, T0.AddSeconds(-1)));
			Assert.Equal(DeviceStatus.DeviceLost, nodes[0].DeviceStatus);

			// The T0 records apply here, giving three histories and a single mesh line between A
			// and B.
			var linked = history.GetHistories(nodes, T1.AddSeconds(-1));
			Assert.Equal(3, linked.Count);
			Assert.Equal(DeviceStatus.DeviceFound, nodes[0].DeviceStatus);
			Assert.Equal("02:1A:00:00:00:01", nodes[0].WlanEthernetAddress);
			Assert.Equal(DeviceModeType.RootAP, nodes[2].Type);
			Assert.IsType<MeshLine>(Assert.Single(LineCreater.FilteringConnectLines(LineCreater.CreateTroubleshootAllConnectLines(nodes, linked))));
			var log = TroubleShootHistory.CreateDeviceLogs(nodes, linked);
			Assert.Equal("02:1A:00:00:00:02", Assert.Single(log[0].TargetDeviceLog).EthernetAddress);
			Assert.Equal("02:1A:00:00:00:41", Assert.Single(log[2].AmcMeshChildren5.Children).EthernetAddress);
			// A recorded connection without an address gets no RSSI label, as it gets no line.
			((MeshDeviceHistory)linked.First(h => h.Device.EthernetAddress == nodes[0].EthernetAddress)).Connect.ConnectionList
				.Add(new LanderexMeshConnection(null, -40, 100, false, null, null, null, null));
			// Only the -50 connection to B yields a label, not the added one without an address.
			Assert.Equal((sbyte)-50, Assert.Single(LineCreater.CreateTroubleShootRssiList(nodes, nodes[0], null, linked)).RSSI);

			// At exactly T1 the T1 records apply, which list no peers, so there are no lines.
			var apart = history.GetHistories(nodes, T1);
			Assert.Empty(LineCreater.CreateTroubleshootAllConnectLines(nodes, apart));

			Assert.Equal(2, history.GetHistories(nodes, T2).Count);
			Assert.Equal(DeviceStatus.DeviceLost, nodes[0].DeviceStatus);
		}

		[Fact]
		public void LostDeviceConnectionAndAmcChildEachGiveAnErrorMarkerAtTheirTime()
		{
			var nodes = Recorded();
			var history = TroubleShootHistory.Load(new ServiceControllerClient(), nodes, T0.AddHours(-1), T2.AddHours(1));

			var markers = history.CreateErrorMarkers();

			// One marker at T1 for the broken link and lost child, and one at T2 for A being lost;
			// both ends of the link report the lost connection.
			Assert.Equal(new[] { T1, T2 }, markers.Select(m => m.Time));
			Assert.Equal(new[] { "00:1A:00:00:00:01", "00:1A:00:00:00:02" }, markers[0].LostConnections.Keys.OrderBy(k => k));
			Assert.Equal(Wlan(2), markers[0].LostConnections["00:1A:00:00:00:01"].Single().Connection.Address);
			var child = markers[0].LostAmcChildrenMap["00:1A:00:00:00:30"].Single();
			Assert.Equal((AmcMeshBandType.Band5, "02:1A:00:00:00:41"), (child.BandType, child.ChildConnection.Address.ToMacAddressString()));
			Assert.Empty(markers[0].LostDevices);
			Assert.Equal(new[] { "00:1A:00:00:00:01" }, markers[1].LostDevices);
		}

		[Fact]
		public void ServiceFailureLoadsNoHistory()
		{
			var nodes = Recorded();
			// The flag is set back after the assertion because the service state is shared by the
			// tests.
			DeviceService.IsRunning = false;
			Assert.Null(TroubleShootHistory.Load(new ServiceControllerClient(), nodes, T0, T2));
			DeviceService.IsRunning = true;
		}
	}
}
