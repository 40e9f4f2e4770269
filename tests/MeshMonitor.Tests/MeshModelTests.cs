/*
 * Builds small meshes in memory, filling MeshDevice and WdsDevice properties directly with no
 * service. The tests check LineCreater: which connection lines are drawn and which survive
 * filtering, route tracing with loop reporting, RSSI labels and filter icons. They also check how
 * device type, route features and wireless mode follow the read tags, and when a WDS history
 * counts as disabled.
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
	/// A small mesh: mesh devices A, B, C (A-B and B-C linked, A reaches C via B) and an AMC root R
	/// with a repeater P on 5 GHz.
	/// </summary>
	public class MeshModelTests
	{
		/// <summary>
		/// Both helpers put the given last byte on a fixed prefix. Links and routes name peers by
		/// WLAN address, so a peer byte must equal the other device's Mac byte for the two to be
		/// joined.
		/// </summary>
		static byte[] Mac(byte last) { return new byte[] { 0x00, 0x1A, 0x00, 0x00, 0x00, last }; }
		static byte[] Wlan(byte last) { return new byte[] { 0x02, 0x1A, 0x00, 0x00, 0x00, last }; }

		static WirelessModuleInfo Hal(byte last, LanderexDefines.IEEE80211ModeType mode, LanderexDefines.ChannelWidthType width, DateTime? time = null)
		{
			return new WirelessModuleInfo(new LanderexTagIfHalInfo(new LanderexTagsId(0x200201, 1), null, Wlan(last), mode, width), WirelessBand.Band24, time);
		}

		static LanderexMeshConnection Link(byte peer, uint metrics, sbyte rssi, bool filtered = false)
		{
			return new LanderexMeshConnection(Wlan(peer), rssi, metrics, filtered, null, null, null, null);
		}

		/// <summary>
		/// Routes are (target, via) pairs of last bytes, all with the same metric and hop values.
		/// Every device gets g|n HT20 (so NGB_HT20) and DeviceFound, since a lost device draws no
		/// lines.
		/// </summary>
		internal static MeshDevice Mesh(byte last, LanderexMeshConnection[] links, params (byte target, byte via)[] routes)
		{
			var device = new MeshDevice(Mac(last).ToMacAddressString());
			device.WlanModuleInfo = Hal(last, LanderexDefines.IEEE80211ModeType.IEEE80211g | LanderexDefines.IEEE80211ModeType.IEEE80211n, LanderexDefines.ChannelWidthType.HT20);
			device.MeshConnect = new LanderexTagNetMeshConnect(new LanderexTagsId(0x30A202, 3), null, links.ToList());
			device.MeshRoute = new LanderexTagNetMeshRoute(new LanderexTagsId(0x30A203, 3), null,
				routes.Select(r => new LanderexMeshRouteInfo(Wlan(r.target), Wlan(r.via), 100, 1)).ToList());
			device.DeviceStatus = DeviceStatus.DeviceFound;
			return device;
		}

		static LanderexTagIfVapInfo Vap(byte last, byte ifIndex, LanderexDefines.WirelessModeType mode)
		{
			return new LanderexTagIfVapInfo(new LanderexTagsId(0x200301, ifIndex), null, Wlan(last), mode);
		}

		static List<Node> SmallMesh()
		{
			// A's links and route entries all go through B.
			var a = Mesh(1, new[] { Link(2, 300, -60) }, (3, 2), (2, 2));
			// B reports A with a better metric than A reports B.
			var b = Mesh(2, new[] { Link(1, 100, -50), Link(3, 200, -55) }, (3, 3), (1, 1));
			// C links only to B and reaches A through B.
			var c = Mesh(3, new[] { Link(2, 200, -55) }, (1, 2), (2, 2));

			// The root's 5 GHz AP VAP ends in 0x11, the peer of the repeater's AMC connection. Its
			// children list names the repeater's station 0x21.
			var root = new WdsDevice(Mac(10).ToMacAddressString());
			root.AmcMeshInfo = new LanderexTagNetMeshAmcInfo(new LanderexTagsId(0x30B201, 0), null, "amc", true);
			root.APInfo_5 = Vap(11, 6, LanderexDefines.WirelessModeType.AccessPoint);
			var repeater = new WdsDevice(Mac(20).ToMacAddressString());
			repeater.StationInfo_5 = Vap(21, 7, LanderexDefines.WirelessModeType.Station);
			repeater.AMCMeshConnect_5 = new LanderexTagNetMeshAmcConnection(new LanderexTagsId(0x30B203, 7), null, Wlan(11), -65, null, null, null, null, DateTime.Now);
			root.AmcMeshChildren_5 = new LanderexTagNetMeshAmcChildren(new LanderexTagsId(0x30B204, 6), null,
				new List<LanderexAmcMeshChildConnection> { new LanderexAmcMeshChildConnection(Wlan(21), -65, null, null, null, null) });
			root.DeviceStatus = DeviceStatus.DeviceFound;
			repeater.DeviceStatus = DeviceStatus.DeviceFound;

			// The order is fixed: nodes[0..2] are A, B, C, nodes[3] is the root and nodes[4] the
			// repeater, and every test indexes by it.
			return new Device[] { a, b, c, root, repeater }.Select(d => new Node(d)).ToList();
		}

		static bool Joins(LineInfo line, Node x, Node y)
		{
			return line.CompareDevice(x, y);
		}

		[Fact]
		public void ConnectLinesJoinMutualMeshLinksAndWdsChildrenKeepingTheWorseLine()
		{
			var nodes = SmallMesh();
			// The five lines are A→B, B→A, B→C, C→B and the one WDS line.
			var lines = LineCreater.CreateAllConnectLines(nodes);

			// Each side of a mesh link adds its own line; the WDS link comes from the repeater only.
			Assert.Equal(5, lines.Count);
			var wds = Assert.Single(lines.OfType<WDSLine>());
			Assert.True(Joins(wds, nodes[3], nodes[4]));
			Assert.Equal((sbyte)-65, wds.Rssi);

			// One line per mesh pair plus the WDS line gives 3. For A–B, A reports 300 and B 100,
			// and the kept line has 300.
			var kept = LineCreater.FilteringConnectLines(lines);
			Assert.Equal(3, kept.Count);
			var ab = kept.OfType<MeshLine>().Single(l => Joins(l, nodes[0], nodes[1]));
			Assert.Equal(300u, ab.Metrics);
			Assert.Equal(DeviceWirelessMode.NGB_HT20, ab.WirelessMode);
		}

		[Fact]
		public void ALinkOnlyOneSideReportsOrToALostDeviceDrawsNoLine()
		{
			var nodes = SmallMesh();
			// With C lost, neither B→C nor C→B is drawn.
			nodes[2].Device.DeviceStatus = DeviceStatus.DeviceLost;
			var lines = LineCreater.CreateAllConnectLines(nodes);
			Assert.DoesNotContain(lines, l => Joins(l, nodes[1], nodes[2]));

			// Device 9 claims a link to A, but A does not list 9, so the one-sided link draws
			// nothing.
			var lone = Mesh(9, new[] { Link(1, 100, -40) });
			var withLone = SmallMesh().Concat(new[] { new Node(lone) }).ToList();
			Assert.DoesNotContain(LineCreater.CreateAllConnectLines(withLone), l => l.SourceNode.Device == lone);
		}

		[Fact]
		public void RouteToAnEndpointRunsThroughTheIntermediateNode()
		{
			var nodes = SmallMesh();
			var connect = LineCreater.CreateAllConnectLines(nodes);

			// The trace follows A's entry for C (via B), then B's entry for C (direct): two lines.
			var route = LineCreater.CreateRouteLines(nodes, connect, nodes[0], nodes[2]);

			Assert.Equal(2, route.Count);
			Assert.All(route, l => Assert.Equal(LineMode.TargetLine, l.Mode));
			Assert.True(Joins(route[0], nodes[0], nodes[1]));
			Assert.True(Joins(route[1], nodes[1], nodes[2]));
		}

		[Fact]
		public void RouteTracingReportsTheNodesOfARoutingLoop()
		{
			// A reaches D via B, B via C, and C back via B: the trace from A loops between B and C.
			var a = Mesh(1, new[] { Link(2, 100, -50) }, (4, 2), (2, 2));
			// B sends D through C, and C sends D back through B.
			var b = Mesh(2, new[] { Link(1, 100, -50), Link(3, 100, -50) }, (4, 3), (3, 3), (1, 1));
			var c = Mesh(3, new[] { Link(2, 100, -50) }, (4, 2), (2, 2));
			var d = Mesh(4, new LanderexMeshConnection[0]);
			var nodes = new Device[] { a, b, c, d }.Select(n => new Node(n)).ToList();
			var loop = new Dictionary<string, Node>();

			// The loop map is filled keyed by WLAN address, with the node as value. The trace
			// returns the two lines A→B and B→C before it stops.
			var route = LineCreater.CreateRouteLines(nodes, LineCreater.CreateAllConnectLines(nodes), nodes[0], nodes[3], loop);

			Assert.Equal(2, route.Count);
			Assert.Equal(new[] { b.WlanAddress, c.WlanAddress }, loop.Keys.OrderBy(k => k).ToArray());
			Assert.Same(nodes[2], loop[c.WlanAddress]);

			var noLoop = new Dictionary<string, Node>();
			var small = SmallMesh();
			LineCreater.CreateRouteLines(small, LineCreater.CreateAllConnectLines(small), small[0], small[2], noLoop);
			Assert.Empty(noLoop);
		}

		[Fact]
		public void RssiLabelsFollowTheSelectedNodesLinksAndTheEndpoint()
		{
			var nodes = SmallMesh();

			// With no endpoint, B gets one label per link it reports, in order: -50 to A and -55
			// to C.
			var all = LineCreater.CreateRssiList(nodes, nodes[1], null);
			Assert.Equal(new sbyte?[] { -50, -55 }, all.Select(r => r.RSSI).ToArray());

			// With C as the endpoint, only the B–C label is left.
			var toEndpoint = Assert.Single(LineCreater.CreateRssiList(nodes, nodes[1], nodes[2]));
			Assert.True(toEndpoint.CompareDevice(nodes[2], nodes[1]));

			// The repeater's label is its AMC connection's RSSI of -65.
			var wds = Assert.Single(LineCreater.CreateRssiList(nodes, nodes[4], null));
			Assert.Equal((sbyte)-65, wds.RSSI);
		}

		[Fact]
		public void FilteredLinkMakesAFilterIconAndKeepsTheFilteringMode()
		{
			// Only A's side is filtered, and B's line has the higher metric. The single kept line
			// is still FilteringLine, and one filter icon is made.
			var a = Mesh(1, new[] { Link(2, 300, -60, filtered: true) });
			var b = Mesh(2, new[] { Link(1, 500, -50) });
			var nodes = new List<Node> { new Node(a), new Node(b) };
			var lines = LineCreater.CreateAllConnectLines(nodes);

			var kept = (MeshLine)Assert.Single(LineCreater.FilteringConnectLines(lines));
			Assert.Equal(LineMode.FilteringLine, kept.Mode);
			Assert.True(Assert.Single(LineCreater.CreateFilterInfoList(nodes, lines)).IsFiltered);
		}

		[Fact]
		public void DeviceTypeAndRouteFeaturesFollowTheDeviceInfo()
		{
			var info = new DeviceInfo(Mac(1), "192.168.0.10", null, 0, LanderexDefines.SpecialFunction.Mesh, DeviceState.Found, DateTime.Now);
			var mesh = new MeshDevice(Mac(1).ToMacAddressString());
			mesh.MeshInfo = new LanderexTagNetMeshInfo(new LanderexTagsId(0x30A201, 3), null, "mesh", true, false);
			// MeshInfo alone gives MeshPoint, and adding DeviceInfo with the Mesh function gives
			// MeshAccessPoint.
			Assert.Equal(DeviceModeType.MeshPoint, mesh.Type);

			mesh.DeviceInfo = info;
			Assert.Equal(DeviceModeType.MeshAccessPoint, mesh.Type);
			// Value 0 gives no route features, and 0x0400 gives filter only.
			Assert.False(mesh.CanRouteFilter || mesh.CanRouteRefresh);
			mesh.DeviceInfo = new DeviceInfo(Mac(1), null, null, 0x0400, LanderexDefines.SpecialFunction.Mesh, DeviceState.Found, DateTime.Now);
			Assert.True(mesh.CanRouteFilter && !mesh.CanRouteRefresh);

			// The last MeshInfo flag switches to the Emb types, and a station VAP then makes the
			// device EmbStation.
			mesh.MeshInfo = new LanderexTagNetMeshInfo(new LanderexTagsId(0x30A201, 3), null, "mesh", true, true);
			Assert.Equal(DeviceModeType.EmbMeshPoint, mesh.Type);
			mesh.StationInfo = Vap(1, 4, LanderexDefines.WirelessModeType.Station);
			Assert.Equal(DeviceModeType.EmbStation, mesh.Type);

			var wds = new WdsDevice(Mac(2).ToMacAddressString());
			Assert.Equal(DeviceModeType.Repeater, wds.Type);
			var changed = new List<string>();
			wds.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
			// Setting null raises PropertyChanged even when the value was already null, in the
			// order of the assignments.
			wds.AMCMeshConnect_24 = null;
			wds.AMCMeshConnect_5 = null;
			Assert.Equal(new[] { nameof(WdsDevice.AMCMeshConnect_24), nameof(WdsDevice.AMCMeshConnect_5) }, changed);
			wds.AmcMeshInfo = new LanderexTagNetMeshAmcInfo(new LanderexTagsId(0x30B201, 0), null, "amc", true);
			Assert.Equal(DeviceModeType.RootAP, wds.Type);
		}

		[Fact]
		public void WirelessModeComesFromTheRadioStandardAndWidth()
		{
			var device = new MeshDevice(Mac(1).ToMacAddressString());
			device.WlanModuleInfo = Hal(1, LanderexDefines.IEEE80211ModeType.IEEE80211a | LanderexDefines.IEEE80211ModeType.IEEE80211n, LanderexDefines.ChannelWidthType.HT40);
			// The a|n standard with HT40 gives NA_HT40, and WlanAddress comes from the HAL.
			Assert.Equal(DeviceWirelessMode.NA_HT40, device.WirelessMode);
			Assert.Equal("02:1A:00:00:00:01", device.WlanAddress);

			device.WlanModuleInfo = Hal(1, LanderexDefines.IEEE80211ModeType.IEEE80211ac, LanderexDefines.ChannelWidthType.HT20);
			Assert.Equal(DeviceWirelessMode.AC_HT20, device.WirelessMode);
			device.WlanModuleInfo = Hal(1, LanderexDefines.IEEE80211ModeType.IEEE80211b, LanderexDefines.ChannelWidthType.Legacy);
			Assert.Equal(DeviceWirelessMode.Legacy, device.WirelessMode);
			device.WlanModuleInfo = Hal(1, LanderexDefines.IEEE80211ModeType.Unknown, LanderexDefines.ChannelWidthType.Legacy);
			Assert.Equal(DeviceWirelessMode.Unknown, device.WirelessMode);
		}

		[Fact]
		public void WdsHistoryIsDisabledUnlessAVapWasReadInTheModulesPoll()
		{
			var poll = new DateTime(2026, 12, 1, 10, 0, 0);
			var device = new WdsDevice(Mac(20).ToMacAddressString());
			var module = Hal(21, LanderexDefines.IEEE80211ModeType.IEEE80211a, LanderexDefines.ChannelWidthType.HT20, poll);
			WirelessLanInfo Sta(DateTime time) { return new WirelessLanInfo(Vap(21, 7, LanderexDefines.WirelessModeType.Station), null, WirelessBand.Band5, time); }

			WDSDeviceHistory History(WirelessModuleInfo m5, WirelessLanInfo sta5)
			{
				return new WDSDeviceHistory(device, null, null, null, null, null, null, new List<WirelessLanInfo>(), null, m5, null, null, null, sta5);
			}

			// The history counts as enabled only when the 5 GHz station's time equals the module's
			// poll time. A station read 30 s earlier, or a missing module, disables it.
			Assert.False(History(module, Sta(poll)).IsDisabled);
			Assert.True(History(module, Sta(poll.AddSeconds(-30))).IsDisabled);
			Assert.True(History(null, Sta(poll)).IsDisabled);
		}
	}
}
