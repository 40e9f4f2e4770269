/*
 * Runs DataManager against the in-process DeviceService and the settings and map storage under
 * TestEnvironment.AppData. Scanned() gives most tests the same start: it resets the service, seeds
 * one mesh and one AMC device, and waits until DeviceUpdated has fired for both before any
 * assertion. Polls, one-shot reads, service failure and the licence all go through the client
 * events. The map tests write small image files, save and reload through a second DataManager, and
 * check the history rows in MapDataManager. The settings test reads them back in a fresh
 * AppDomain, which has its own copy of the ProgramSettings statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using Xunit;

namespace Garlatix.MeshMonitor.Tests
{
	public class DataManagerTests
	{
		/// <summary>
		/// MeshMac and MeshAddress are the same address as bytes and as a string, and likewise
		/// AmcMac and AmcAddress. DeviceList is looked up by the string, and the service calls take
		/// the bytes.
		/// </summary>
		static readonly byte[] MeshMac = { 0x00, 0x1A, 0x00, 0x00, 0x00, 0x01 };
		static readonly byte[] AmcMac = { 0x00, 0x1A, 0x00, 0x00, 0x00, 0x20 };
		const string MeshAddress = "00:1A:00:00:00:01";
		const string AmcAddress = "00:1A:00:00:00:20";

		static DeviceInfo Info(byte[] mac, string host, LanderexDefines.SpecialFunction function)
		{
			var sysInfo = new LanderexTagSysInfoMac(new LanderexTagsId(0x101202, 0), null, 1, "Model", 0x01020304, "1.2.3", "Maker", host, "JP", null, null, null);
			return new DeviceInfo(mac, "192.168.0.5", sysInfo, 0x0C00, function, DeviceState.Found, DateTime.Now);
		}

		/// <summary>
		/// Each peer byte becomes one connection to the WLAN address ending in that byte, so
		/// MeshReading(t, 0x02, 0x03) has two connections and MeshReading(t) has none. Every
		/// interface carries the given time.
		/// </summary>
		internal static MeshReading MeshReading(DateTime time, params byte[] peers)
		{
			// This address is the one the scan test expects as WlanAddress, "02:1A:00:00:00:01".
			var wlan = new byte[] { 0x02, 0x1A, 0, 0, 0, 0x01 };
			// Interface index 3 on the VAP and the mesh info is what the scan test reads back as
			// MeshTagsIfIndex.
			var mesh = new WirelessLanInfo(new LanderexTagIfVapInfo(new LanderexTagsId(0x200301, 3), null, wlan, LanderexDefines.WirelessModeType.Mesh),
				new LanderexTagNetMeshInfo(new LanderexTagsId(0x30A201, 3), null, "mesh", true, false), WirelessBand.Band24, time);
			// The g|n standard with HT40 is what makes the scanned device's WirelessMode NGB_HT40.
			var hal = new WirelessModuleInfo(new LanderexTagIfHalInfo(new LanderexTagsId(0x200201, 1), null, wlan,
				LanderexDefines.IEEE80211ModeType.IEEE80211g | LanderexDefines.IEEE80211ModeType.IEEE80211n, LanderexDefines.ChannelWidthType.HT40), WirelessBand.Band24, time);
			var connect = new LanderexTagNetMeshConnect(new LanderexTagsId(0x30A202, 3), null,
				peers.Select(p => new LanderexMeshConnection(new byte[] { 0x02, 0x1A, 0, 0, 0, p }, -50, 100, false, null, null, null, null)).ToList());
			var route = new LanderexTagNetMeshRoute(new LanderexTagsId(0x30A203, 3), null, new List<LanderexMeshRouteInfo>());
			return new MeshReading(Info(MeshMac, "mesh-1", LanderexDefines.SpecialFunction.Mesh).At(time, DeviceState.Found), mesh, connect, route, null, hal);
		}

		/// <summary>
		/// The three VAPs (5 GHz AP 0x21, 5 GHz station 0x22, 2.4 GHz AP 0x23) come back as
		/// VapAp5Address, VapSta5Address and VapAp24Address.
		/// </summary>
		static AmcMeshReading AmcReading()
		{
			LanderexTagIfVapInfo Vap(byte last, byte ifIndex, LanderexDefines.WirelessModeType mode)
			{
				return new LanderexTagIfVapInfo(new LanderexTagsId(0x200301, ifIndex), null, new byte[] { 0x02, 0x1A, 0, 0, 0, last }, mode);
			}
			var now = DateTime.Now;
			var vaps = new List<WirelessLanInfo>
			{
				new WirelessLanInfo(Vap(0x21, 6, LanderexDefines.WirelessModeType.AccessPoint), null, WirelessBand.Band5, now),
				new WirelessLanInfo(Vap(0x22, 7, LanderexDefines.WirelessModeType.Station), null, WirelessBand.Band5, now),
				new WirelessLanInfo(Vap(0x23, 8, LanderexDefines.WirelessModeType.AccessPoint), null, WirelessBand.Band24, now),
			};
			// The connection on interface 6 is empty. The one on interface 7 shares its index with
			// the station VAP and carries RSSI -60, which the scan test expects on
			// AMCMeshConnect_5.
			var connections = new List<LanderexTagNetMeshAmcConnection>
			{
				new LanderexTagNetMeshAmcConnection(new LanderexTagsId(0x30B203, 6), null, new byte[6], null, null, null, null, null, now),
				new LanderexTagNetMeshAmcConnection(new LanderexTagsId(0x30B203, 7), null, new byte[] { 0x02, 0x1A, 0, 0, 0, 0x11 }, -60, 54, 10, 54, 10, now),
			};
			// The false flag in the AMC info leaves the device a Repeater. MeshModelTests shows
			// that true gives RootAP.
			return new AmcMeshReading(Info(AmcMac, "amc-1", LanderexDefines.SpecialFunction.DWDS),
				new LanderexTagNetMeshAmcInfo(new LanderexTagsId(0x30B201, 0), null, "amc", false),
				new LanderexTagNetMeshAmcRoot(new LanderexTagsId(0x30B202, 0), null, new byte[] { 0x00, 0x1A, 0, 0, 0, 0x10 }, 1),
				connections, null, vaps, null);
		}

		/// <summary>
		/// A fresh service holding a mesh and an AMC device, and a DataManager that has scanned them.
		/// </summary>
		static DataManager Scanned()
		{
			TestEnvironment.Use();
			// The reset comes before seeding and before the DataManager exists, so devices and
			// flags left by earlier tests cannot leak into the scan.
			DeviceService.Reset();
			DeviceService.PutDevice(MeshReading(DateTime.Now, 0x02));
			DeviceService.PutDevice(AmcReading());
			var manager = new DataManager();
			var updated = new HashSet<string>();
			// Events arrive on service threads, hence the lock. A set counts distinct addresses,
			// so a repeated update of one device cannot reach the count of 2.
			manager.DeviceUpdated += device => { lock (updated) { updated.Add(device.EthernetAddress); } };
			Assert.True(manager.UpdateDeviceList());
			// UpdateDeviceList only starts the scan, and devices arrive later through DeviceFound.
			// The wait makes sure both are filled before the test looks at them.
			Assert.True(TestEnvironment.WaitFor(() => { lock (updated) { return updated.Count == 2; } }));
			return manager;
		}

		[Fact]
		public void ScanReportsFilledMeshAndWdsDevices()
		{
			var manager = Scanned();

			// The mesh special function yields a MeshDevice and DWDS yields a WdsDevice. The scan
			// alone is enough to set IsRegistered.
			var mesh = Assert.IsType<MeshDevice>(manager.DeviceList[MeshAddress]);
			Assert.Equal(DeviceStatus.DeviceFound, mesh.DeviceStatus);
			Assert.True(mesh.IsRegistered);
			Assert.Equal("mesh-1", mesh.HostName);
			Assert.Equal("192.168.0.5", mesh.IpAddress);
			Assert.Equal(DeviceModeType.MeshAccessPoint, mesh.Type);
			Assert.Equal(3, mesh.MeshTagsIfIndex);
			Assert.Equal("02:1A:00:00:00:01", mesh.WlanAddress);
			Assert.Equal(DeviceWirelessMode.NGB_HT40, mesh.WirelessMode);
			Assert.True(mesh.CanRouteFilter && mesh.CanRouteRefresh);

			var amc = Assert.IsType<WdsDevice>(manager.DeviceList[AmcAddress]);
			Assert.Equal(DeviceModeType.Repeater, amc.Type);
			Assert.Equal("02:1A:00:00:00:21", amc.VapAp5Address);
			Assert.Equal("02:1A:00:00:00:22", amc.VapSta5Address);
			Assert.Equal("02:1A:00:00:00:23", amc.VapAp24Address);
			// The parent link is the connection read on the 5 GHz station interface.
			Assert.Equal((sbyte)-60, amc.AMCMeshConnect_5.Rssi);
			// No connection was read on the 2.4 GHz side, so it stays null.
			Assert.Null(amc.AMCMeshConnect_24);
		}

		[Fact]
		public void RegisteredDevicePollsArriveAsMeshUpdatesAndALostDeviceIsReported()
		{
			var manager = Scanned();
			var polls = 0;
			// MeshUpdated hands over the address bytes, and only polls of the mesh device are
			// counted.
			manager.MeshUpdated += address => { if (address.ToMacAddressString() == MeshAddress) { polls++; } };
			ProgramSettings.OptionIntervalTime = 1;
			// The reading now has two peers instead of the scanned one, so a connection count of 2
			// proves the polls, not the scan, filled the device.
			DeviceService.PutDevice(MeshReading(DateTime.Now, 0x02, 0x03));

			Assert.True(manager.RegistMeshRequest(MeshMac, 3));
			Assert.True(TestEnvironment.WaitFor(() => polls >= 2));
			var mesh = (MeshDevice)manager.DeviceList[MeshAddress];
			Assert.Equal(2, mesh.MeshConnect.ConnectionList.Count);

			// Once the device is gone, the service's polls read it as not answering, and
			// DataManager marks it DeviceLost.
			DeviceService.RemoveDevice(MeshMac);
			Assert.True(TestEnvironment.WaitFor(() => mesh.DeviceStatus == DeviceStatus.DeviceLost));
			Assert.False(manager.RegistAmcMeshRequest(MeshMac, 255));
		}

		[Fact]
		public void OneShotStatusReadUpdatesTheDevice()
		{
			var manager = Scanned();
			// The new reading has no peers, so an empty ConnectionList shows that the one-shot
			// read replaced the scanned data.
			DeviceService.PutDevice(MeshReading(DateTime.Now));
			var updated = false;
			manager.MeshUpdated += address => updated = true;

			Assert.True(manager.UpdateMeshStatus(MeshAddress));
			Assert.True(TestEnvironment.WaitFor(() => updated));
			Assert.Empty(((MeshDevice)manager.DeviceList[MeshAddress]).MeshConnect.ConnectionList);
			// An address the scan never found makes UpdateMeshStatus return false.
			Assert.False(manager.UpdateMeshStatus("00:1A:00:00:00:99"));
		}

		[Fact]
		public void ServiceFailureFailsEveryRequestAndTheLicenceIsRefused()
		{
			var manager = Scanned();
			// The service's licence is never valid, so the check fails even while the service is
			// running.
			Assert.False(manager.ValidateLicense());
			Assert.False(manager.GetLicense().IsValid);

			// With IsRunning false, the client's Available is false, so each client call returns
			// false or null. Each DataManager request must pass that on as false.
			DeviceService.IsRunning = false;
			Assert.False(manager.UpdateDeviceList());
			Assert.False(manager.RegistMeshRequest(MeshMac, 3));
			Assert.False(manager.UpdateAmcMeshStatus(AmcAddress));
			Assert.False(manager.NotifyDeviceConfigured(manager.DeviceList[MeshAddress]));
			Assert.False(manager.ValidateLicense());
			// DeviceService is static and shared, so later tests need the flag back.
			DeviceService.IsRunning = true;
		}

		/// <summary>
		/// The GUID names keep files and map names unique, because saved maps outlive each
		/// DataManager. The last image byte differs per test so the images differ.
		/// </summary>
		static MapInfo NewMap(DataManager manager, string name, byte imageByte)
		{
			var image = Path.Combine(TestEnvironment.AppData, Guid.NewGuid().ToString("N") + ".png");
			File.WriteAllBytes(image, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', imageByte });
			var map = new MapInfo(name, image);
			Assert.True(manager.AddMapInfo(map));
			return map;
		}

		static Node Place(MapInfo map, Device device, int x, int y)
		{
			var node = new Node(device) { PosX = x, PosY = y };
			map.AddNode(node);
			// The test raises RetainCount itself after AddNode, which is what the reloaded count
			// of 1 is checked against.
			device.RetainCount++;
			return node;
		}

		[Fact]
		public void SavedMapComesBackInANewDataManagerWithItsNodes()
		{
			var manager = Scanned();
			var map = NewMap(manager, "Saved " + Guid.NewGuid().ToString("N"), 1);
			map.Scale = 1.5;
			Place(map, manager.DeviceList[MeshAddress], 10, 20);
			Place(map, manager.DeviceList[AmcAddress], 30, 40);
			// A second map with an existing name is refused.
			Assert.False(manager.AddMapInfo(new MapInfo(map.Name, map.FilePath)));
			Assert.True(manager.SaveMap(manager.MapList));

			// A second DataManager loads the maps from storage, so this reads what SaveMap wrote.
			var loaded = new DataManager().MapList[map.Name];

			Assert.Equal(map.MapId, loaded.MapId);
			Assert.Equal(1.5, loaded.Scale);
			Assert.Equal(map.MapImageId, loaded.MapImageId);
			Assert.Equal(new[] { "00:1A:00:00:00:01:10:20:mesh-1", "00:1A:00:00:00:20:30:40:amc-1" },
				loaded.NodeList.Select(n => $"{n.EthernetAddress}:{n.PosX}:{n.PosY}:{n.Name}"));
			Assert.IsType<WdsDevice>(loaded.NodeList[1].Device);
			// The reloaded devices are fresh objects retained by this map's node only. They are
			// DeviceLost because the new DataManager has not scanned.
			Assert.Equal(1, loaded.NodeList[0].Device.RetainCount);
			Assert.Equal(DeviceStatus.DeviceLost, loaded.NodeList[0].DeviceStatus);
		}

		[Fact]
		public void MapRecordDeviceListIsTheSameForTheSameNodesAndGivesTheLayoutBack()
		{
			// No service or DataManager is involved: MapRecord works from the map and its nodes
			// alone.
			var mesh = new MeshDevice(MeshAddress) { HostName = "mesh-1" };
			var amc = new WdsDevice(AmcAddress);
			var map = new MapInfo("Layout", null) { MapId = 7, MapImageId = 3 };
			Assert.Equal("", MapRecord.CreateRecord(map).DevicesString);
			// The nodes go in AMC first and mesh second, and reordered holds them the other way
			// round. The equal strings show that node order does not change DevicesString.
			map.AddNode(new Node(amc) { PosX = 30, PosY = 40 });
			map.AddNode(new Node(mesh) { PosX = 10, PosY = 20 });
			var reordered = new MapInfo("Layout", null);
			reordered.AddNode(map.NodeList[1]);
			reordered.AddNode(map.NodeList[0]);
			Assert.Equal(MapRecord.CreateRecord(map).DevicesString, MapRecord.CreateRecord(reordered).DevicesString);

			// The nodes come back ordered by Ethernet address: mesh ...01 first, then AMC ...20.
			var layout = MapRecord.CreateRecord(map).CreateMapInfo();

			Assert.Equal((7, 3L, "Layout"), (layout.MapId, layout.MapImageId, layout.Name));
			// A node's name is its device's host name (empty for the WdsDevice), and its Parent is
			// the map name.
			Assert.Equal(new[] { "00:1A:00:00:00:01:10:20:mesh-1:Layout", "00:1A:00:00:00:20:30:40::Layout" },
				layout.NodeList.Select(n => $"{n.EthernetAddress}:{n.PosX}:{n.PosY}:{n.Name}:{n.Parent}"));
			Assert.IsType<WdsDevice>(layout.NodeList[1].Device);
			// The device types survive the round trip, but the Device objects are new ones.
			Assert.NotSame(mesh, layout.NodeList[0].Device);
		}

		[Fact]
		public void ExportThenImportGivesTheSameMapUnderANewId()
		{
			var manager = Scanned();
			var map = NewMap(manager, "Export " + Guid.NewGuid().ToString("N"), 2);
			Place(map, manager.DeviceList[AmcAddress], 5, 6);
			var file = Path.Combine(TestEnvironment.AppData, "export.xml");

			Assert.True(manager.Export(map, file));
			// A first run: the data folder, into which the caller moves the image, does not exist yet.
			var firstRun = Path.Combine(TestEnvironment.AppData, "first-run");
			Environment.SetEnvironmentVariable("APPDATA", firstRun);
			MapInfo imported;
			try
			{
				imported = manager.Import(file);
			}
			finally
			{
				// The finally block restores APPDATA even if Import throws, so later tests keep
				// writing under TestEnvironment.AppData.
				Environment.SetEnvironmentVariable("APPDATA", TestEnvironment.AppData);
			}

			Assert.True(Directory.Exists(Path.Combine(firstRun, DataManager.DataDir)));
			Assert.Equal(map.Name, imported.Name);
			// The imported map keeps the name and the image bytes but gets a new MapId.
			Assert.NotEqual(map.MapId, imported.MapId);
			Assert.Equal(File.ReadAllBytes(map.FilePath), File.ReadAllBytes(imported.FilePath));
			var node = Assert.Single(imported.NodeList);
			// The node binds to the device already in this DataManager's DeviceList, not to a
			// copy.
			Assert.Same(manager.DeviceList[AmcAddress], node.Device);
			Assert.Equal((5, 6), (node.PosX, node.PosY));
			// A missing file gives null rather than an exception.
			Assert.Null(manager.Import(Path.Combine(TestEnvironment.AppData, "missing.xml")));
		}

		[Fact]
		public void RenameAndImageChangeAddHistoryRowsAndRemovalDropsTheMap()
		{
			var manager = Scanned();
			var map = NewMap(manager, "History " + Guid.NewGuid().ToString("N"), 3);
			var oldName = map.Name;
			var firstImage = map.MapImageId;

			// The old name in a throwaway MapInfo identifies the map. The stored MapInfo itself is
			// renamed and re-keyed in MapList.
			Assert.True(manager.ResetMapInfoName("Renamed " + oldName, new MapInfo(oldName, null)));
			Assert.Same(map, manager.MapList["Renamed " + oldName]);
			Assert.True(MapDataManager.Instance.UpdateMapInfo(map));
			var image = Path.Combine(TestEnvironment.AppData, "other.png");
			File.WriteAllBytes(image, new byte[] { 4, 5, 6 });
			Assert.True(manager.ResetMapInfoPath(image, map));
			// A new image file gives the map a new MapImageId.
			Assert.NotEqual(firstImage, map.MapImageId);

			// Adding the map, the rename and UpdateMapInfo, and the image change leave three
			// history rows for it.
			Assert.Equal(3, MapDataManager.Instance.GetHistories(map).Count);
			// A time one minute ahead returns the latest saved state.
			var latest = MapDataManager.Instance.GetMapInfo(map, DateTime.Now.AddMinutes(1));
			Assert.Equal(map.Name, latest.Name);
			Assert.Equal(map.MapImageId, latest.MapImageId);
			// The rows were saved within a second or so; the latest is still the last one saved.
			var newest = MapDataManager.Instance.GetLatestMapInfo(map);
			Assert.Equal((map.Name, map.MapImageId), (newest.Name, newest.MapImageId));
			// A MapInfo holding only a name and an id gets its image id from storage.
			var reloaded = new MapInfo(map.Name, null) { MapId = map.MapId };
			Assert.True(MapDataManager.Instance.LoadMapImageId(reloaded));
			Assert.Equal(map.MapImageId, reloaded.MapImageId);

			var index = manager.GetIndex(map);
			Assert.True(manager.RemoveMapInfo(map));
			// After removal GetIndex gives -1, and GetHistories gives null rather than an empty
			// list.
			Assert.Equal(-1, manager.GetIndex(map));
			Assert.False(manager.MapList.ContainsKey(map.Name));
			Assert.Null(MapDataManager.Instance.GetHistories(map));
		}

		[Fact]
		public void SettingsSavedAreLoadedByTheNextRun()
		{
			TestEnvironment.Use();
			ProgramSettings.OptionIntervalTime = 120;
			ProgramSettings.TroubleDialogWidth = 640;
			Assert.True(ProgramSettings.Save());

			var domain = AppDomain.CreateDomain("next run", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				// The callback runs in the new domain, whose ProgramSettings statics start fresh
				// and load from what Save wrote. The values come back through SetData as an int
				// array, which can cross domains.
				domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("read", new[] { ProgramSettings.OptionIntervalTime, (int)ProgramSettings.TroubleDialogWidth }));
				Assert.Equal(new[] { 120, 640 }, (int[])domain.GetData("read"));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}
	}
}
