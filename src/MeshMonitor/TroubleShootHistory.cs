/*
 * Replays the recorded readings of the devices on a map. Load fetches the readings of each
 * distinct device once. It keeps the raw readings by Ethernet address and builds one group per
 * device of parallel lists, one entry per reading. For a given moment, GetHistories picks each
 * device's latest reading at or before it, refills the node's device and returns snapshots;
 * CreateDeviceLogs turns those into the detail tree. CreateErrorMarkers compares each reading with
 * the next to find what was lost. The instance methods read what Load filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using Res = Garlatix.MeshMonitor.Properties.Resources;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// TroubleShoot で再生する、マップの機器の履歴 (デバイスサービスの記録)。
	/// Each device's readings are kept oldest first; the state at a time is its last reading at or
	/// before that time.
	/// </summary>
	public class TroubleShootHistory
	{
		/// <summary>
		/// Shown in place of a missing value, and for zero RSSI, metrics and hop count.
		/// </summary>
		private const string InvalidValueText = "---";

		/// <summary>
		/// 機器ごとの読み取り (EthernetAddress ごと、古い順)
		/// </summary>
		private readonly Dictionary<string, IList<DeviceReading>> _readings = new Dictionary<string, IList<DeviceReading>>();

		/// <summary>
		/// 機器ごとの履歴の一覧 (各一覧の i 番目は i 番目の読み取り)
		/// </summary>
		public List<DeviceHistoryGroup> Groups { get; } = new List<DeviceHistoryGroup>();

		/// <summary>
		/// Loads from the device service the history of each node's device from from to to; null
		/// when the service fails.
		/// </summary>
		public static TroubleShootHistory Load(ServiceControllerClient service, IEnumerable<Node> nodes, DateTime from, DateTime to)
		{
			var history = new TroubleShootHistory();
			// One node per Ethernet address, so a device placed twice is fetched once and its
			// first node decides AMC or mesh.
			foreach (var node in nodes.GroupBy(n => n.EthernetAddress).Select(g => g.First()))
			{
				// An AMC node asks for AMC mesh history and any other node for mesh history. Both
				// results become one list of common readings.
				IList<DeviceReading> readings = node.IsAmcMeshDevice
					? service.GetAmcMeshHistory(node.Device.EthernetAddressBytes, from, to)?.Cast<DeviceReading>().ToList()
					: service.GetMeshHistory(node.Device.EthernetAddressBytes, from, to)?.Cast<DeviceReading>().ToList();
				// One device's failure fails the whole load: the partial history is dropped and
				// the caller gets null.
				if (readings == null)
				{
					return null;
				}
				// The raw readings are kept beside the group, so GetHistories can refill a device
				// from the same index.
				history._readings[node.EthernetAddress] = readings;
				history.Groups.Add(CreateGroup(node.Device, readings));
			}
			return history;
		}

		private static DeviceHistoryGroup CreateGroup(Device device, IList<DeviceReading> readings)
		{
			// Every list built here has one entry per reading in the same order, so one index
			// picks a single moment across all of them.
			var infos = readings.Select(r => r.Info).ToList();
			// The device's type picks the group: a WdsDevice gives the AMC group and any other
			// device gives the mesh group.
			if (device is WdsDevice)
			{
				// Each reading fills a fresh WdsDevice of the same address, so per-band values are
				// read per reading without touching the node's device.
				var devices = readings.Select(r => Filled(new WdsDevice(device.EthernetAddress), r)).Cast<WdsDevice>().ToList();
				// A reading that is not an AMC reading becomes null here, so the lists built from
				// it hold null, or an empty VAP list, at that index.
				var amc = readings.Select(r => r as AmcMeshReading).ToList();
				// The reading's VAP entry whose VapInfo matches the one the filled device holds
				// for a band, or null.
				WirelessLanInfo Lan(int i, LanderexTagIfVapInfo vap) { return amc[i]?.Vaps.FirstOrDefault(v => v.VapInfo == vap); }
				return new WDSDeviceHistoryGroup(device, infos,
					amc.Select(r => r?.Root).ToList(),
					devices.Select(d => d.AMCMeshConnect_24).ToList(),
					devices.Select(d => d.AMCMeshConnect_5).ToList(),
					devices.Select(d => d.AmcMeshChildren_24).ToList(),
					devices.Select(d => d.AmcMeshChildren_5).ToList(),
					amc.Select(r => r?.Vaps.ToList() ?? new List<WirelessLanInfo>()).ToList(),
					devices.Select(d => d.WlanModuleInfo_24).ToList(),
					devices.Select(d => d.WlanModuleInfo_5).ToList(),
					devices.Select((d, i) => Lan(i, d.APInfo_24)).ToList(),
					devices.Select((d, i) => Lan(i, d.APInfo_5)).ToList(),
					devices.Select((d, i) => Lan(i, d.StationInfo_24)).ToList(),
					devices.Select((d, i) => Lan(i, d.StationInfo_5)).ToList());
			}
			// As above, a reading of another type gives null entries at its index.
			var mesh = readings.Select(r => r as MeshReading).ToList();
			return new MeshDeviceHistoryGroup(device, infos,
				mesh.Select(r => r?.Connect).ToList(),
				mesh.Select(r => r?.Route).ToList(),
				mesh.Select(r => r?.Mesh).ToList(),
				mesh.Select(r => r?.Station).ToList(),
				mesh.Select(r => r?.Hal).ToList());
		}

		private static Device Filled(Device device, DeviceReading reading)
		{
			// Changes the device in place and returns it, so the fill fits inside a Select.
			DataManager.FillDevice(device, reading);
			return device;
		}

		/// <summary>
		/// The last reading of a device at or before time, or -1.
		/// </summary>
		private static int IndexAt(DeviceHistoryGroup group, DateTime time)
		{
			// Readings are oldest first, so the last index at or before time is the state then.
			// Readings at times 0 and 5 give index 0 for time 3 and -1 for time -1.
			return group.DeviceInfoList.FindLastIndex(info => info.GetTime <= time);
		}

		/// <summary>
		/// Sets each node's device to its last reading at or before time (lost when it has none, or
		/// did not answer) and returns the histories of the devices that answered.
		/// </summary>
		public List<DeviceHistory> GetHistories(IEnumerable<Node> nodes, DateTime time)
		{
			var histories = new List<DeviceHistory>();
			foreach (var node in nodes)
			{
				// A node whose address has no group is handled like one with no reading yet.
				var group = Groups.FirstOrDefault(g => g.Device.EthernetAddress == node.EthernetAddress);
				var index = (group == null) ? -1 : IndexAt(group, time);
				if (index < 0)
				{
					// Only the status changes; the device keeps its other values.
					node.Device.DeviceStatus = DeviceStatus.DeviceLost;
					continue;
				}
				// The node's own device is refilled, so the map shows this moment.
				DataManager.FillDevice(node.Device, _readings[node.EthernetAddress][index]);
				// Checked after filling, so a node that is not found at this moment is skipped and
				// gets no history.
				if (node.DeviceStatus != DeviceStatus.DeviceFound)
				{
					continue;
				}
				// The same index reads every list of the group.
				var info = group.DeviceInfoList[index];
				if (group is MeshDeviceHistoryGroup mesh)
				{
					histories.Add(new MeshDeviceHistory(node.Device, info, mesh.ConnectList[index], mesh.RouteList[index],
						mesh.MeshList[index], mesh.WirelessInfoList[index], mesh.HalList[index]));
				}
				else if (group is WDSDeviceHistoryGroup wds)
				{
					histories.Add(new WDSDeviceHistory(node.Device, info, wds.RootAPInfoList[index], wds.ConnectionList_24[index], wds.ConnectionList_5[index],
						wds.ChildrenList_24[index], wds.ChildrenList_5[index], wds.OthersVapList[index], wds.HalList_24[index], wds.HalList_5[index],
						wds.VapApList_24[index], wds.VapApList_5[index], wds.VapStaList_24[index], wds.VapStaList_5[index]));
				}
			}
			return histories;
		}

		/// <summary>
		/// The moments something was lost: a device that stopped answering, a mesh connection, an
		/// AMC parent link or an AMC child that a reading holds and the next one does not; one marker
		/// per moment, in time order.
		/// </summary>
		public List<ErrorMarker> CreateErrorMarkers()
		{
			// Sorted by time and keyed by it, so every loss at one moment lands on one marker.
			var markers = new SortedDictionary<DateTime, ErrorMarker>();
			// Gets or creates the marker for a time, so a marker exists only for a moment with a
			// loss.
			ErrorMarker At(DateTime time)
			{
				if (!markers.TryGetValue(time, out var marker))
				{
					markers.Add(time, marker = new ErrorMarker(time));
				}
				return marker;
			}
			foreach (var group in Groups)
			{
				var address = group.Device.EthernetAddress;
				var infos = group.DeviceInfoList;
				// Starts at 1 because each reading is compared with the one before it; a device
				// with fewer than two readings adds nothing.
				for (int i = 1; i < infos.Count; i++)
				{
					// Only a step out of Found counts; a device already not found loses nothing
					// new.
					if (infos[i - 1].State != DeviceState.Found)
					{
						continue;
					}
					var time = infos[i].GetTime;
					if (infos[i].State != DeviceState.Found)
					{
						// A device that stopped answering gets only the lost-device entry, and its
						// links are not compared at that moment.
						At(time).AddLostDevice(address);
						continue;
					}
					if (group is MeshDeviceHistoryGroup mesh)
					{
						// A missing connect record counts as no connections, so all earlier
						// connections count as lost.
						var before = mesh.ConnectList[i - 1]?.ConnectionList ?? new List<LanderexMeshConnection>();
						var now = mesh.ConnectList[i]?.ConnectionList ?? new List<LanderexMeshConnection>();
						for (int n = 0; n < before.Count; n++)
						{
							// Peers match by MAC text, and n is the position in the earlier list.
							// For example, before [A, B, C] and now [A, C] gives B lost at n = 1.
							if (!now.Any(c => c.Address.ToMacAddressString() == before[n].Address.ToMacAddressString()))
							{
								At(time).AddLostConnection(new ErrorMarker.LostConnectionInfo(address, before[n], n));
							}
						}
					}
					else if (group is WDSDeviceHistoryGroup wds)
					{
						// Per band, the earlier parent link if it is gone or now points to another
						// parent.
						var lost24 = LostLink(wds.ConnectionList_24[i - 1], wds.ConnectionList_24[i]);
						var lost5 = LostLink(wds.ConnectionList_5[i - 1], wds.ConnectionList_5[i]);
						if (lost24 != null || lost5 != null)
						{
							At(time).AddLostAmcConnection(new ErrorMarker.LostAmcMeshConnection(address, lost24, lost5));
						}
						// The marker comes from a factory, so one is made only when a child was
						// actually lost.
						AddLostChildren(() => At(time), AmcMeshBandType.Band24, address, wds.ChildrenList_24[i - 1], wds.ChildrenList_24[i]);
						AddLostChildren(() => At(time), AmcMeshBandType.Band5, address, wds.ChildrenList_5[i - 1], wds.ChildrenList_5[i]);
					}
				}
			}
			return markers.Values.ToList();
		}

		/// <summary>
		/// A link to a parent: an address that is not all zero.
		/// </summary>
		private static bool IsLinked(byte[] address)
		{
			return address != null && address.Any(b => b != 0);
		}

		/// <summary>
		/// The link before, when there is no link to the same parent now.
		/// </summary>
		private static LanderexTagNetMeshAmcConnection LostLink(LanderexTagNetMeshAmcConnection before, LanderexTagNetMeshAmcConnection now)
		{
			// Before linked to P and now linked to P gives null. Now linked to Q, or unlinked,
			// gives the earlier link. An earlier link that was not linked never counts.
			return IsLinked(before?.Address) && !(IsLinked(now?.Address) && now.Address.ToMacAddressString() == before.Address.ToMacAddressString()) ? before : null;
		}

		private static void AddLostChildren(Func<ErrorMarker> marker, AmcMeshBandType band, string address, LanderexTagNetMeshAmcChildren before, LanderexTagNetMeshAmcChildren now)
		{
			var children = before?.Children ?? new List<LanderexAmcMeshChildConnection>();
			for (int n = 0; n < children.Count; n++)
			{
				// A missing current children record counts every earlier child as lost.
				if (now == null || !now.Children.Any(c => c.Address.ToMacAddressString() == children[n].Address.ToMacAddressString()))
				{
					marker().AddLostAmcMeshChildren(new ErrorMarker.LostAmcMeshChildConnection(band, address, children[n], n));
				}
			}
		}

		/// <summary>
		/// The tree of the nodes' state: each device with its mesh peers and route destinations, its
		/// station, or its AMC root, parent links and children.
		/// </summary>
		public static List<DeviceLog> CreateDeviceLogs(List<Node> nodes, List<DeviceHistory> histories)
		{
			// Lookup from MAC text to node, used to turn peer addresses into host names.
			var meshMap = LineCreater.GetMeshMap(nodes, true);
			string HostName(byte[] address)
			{
				var macAddress = address.ToMacAddressString();
				// An address with no text, or not among the nodes, shows the unknown-host text.
				return (macAddress != null && meshMap.ContainsKey(macAddress)) ? meshMap[macAddress].Name : Res.TroubleShoot_UnknownHost;
			}
			var logs = new List<DeviceLog>();
			foreach (var node in nodes)
			{
				var log = new DeviceLog(node);
				// A node with no history at this moment still gets a log, only with no detail
				// rows.
				var history = histories.FirstOrDefault(h => h.Device.EthernetAddress == node.EthernetAddress);
				if (history is MeshDeviceHistory mesh)
				{
					// One target entry per peer address, shared by connection and route rows, so a
					// peer that is both neighbour and destination appears once.
					TargetDeviceInfo Target(byte[] address)
					{
						var macAddress = address.ToMacAddressString();
						var target = log.TargetDeviceLog.FirstOrDefault(t => t.EthernetAddress == macAddress);
						if (target == null)
						{
							log.TargetDeviceLog.Add(target = new TargetDeviceInfo(macAddress, HostName(address)));
						}
						return target;
					}
					foreach (var connection in mesh.Connect?.ConnectionList ?? new List<LanderexMeshConnection>())
					{
						// Five rows per connection under the peer. A metric of 0 or null shows the
						// invalid text, and the filter shows enabled only for true.
						Target(connection.Address).ConnectLog.Children.AddRange(new[]
						{
							Row(DeviceInfoType.Con_Rssi, Res.Connection_RSSI, Rssi(connection.Rssi)),
							Row(DeviceInfoType.Con_Metrics, Res.Connection_Metrics, (connection.Metrics ?? 0) != 0 ? $"{connection.Metrics}" : InvalidValueText),
							Row(DeviceInfoType.Con_Filter, Res.Connection_Filter, connection.IsFiltered == true ? Res.Connection_FilterEnable : Res.Connection_FilterDisable),
							Row(DeviceInfoType.Con_TxRate, Res.Connection_TxRate, Rate(connection.TxRate)),
							Row(DeviceInfoType.Con_RxRate, Res.Connection_RxRate, Rate(connection.RxRate)),
						});
					}
					foreach (var route in mesh.Route?.RouteList ?? new List<LanderexMeshRouteInfo>())
					{
						// A null via address shows as empty, a missing hop count as 0, and a zero
						// metric as the invalid text.
						Target(route.TargetAddress).RouteLog.Children.AddRange(new[]
						{
							Row(DeviceInfoType.Rou_ViaAddr, Res.Route_ViaAddress, route.ViaAddress.ToMacAddressString() ?? ""),
							Row(DeviceInfoType.Rou_Metrics, Res.Route_Metrics, (route.Metrics ?? 0) != 0 ? $"{route.Metrics}" : InvalidValueText),
							Row(DeviceInfoType.Rou_HopCount, Res.Route_HopCount, $"{route.HopCount ?? 0}"),
						});
					}
					if (mesh.Wlan != null)
					{
						log.StationLog.Children.Add(Row(DeviceInfoType.Sys_WlanAddr, Res.TroubleShoot_StationFormat, mesh.Wlan.VapInfo.EthernetAddress.ToMacAddressString()));
					}
				}
				else if (history is WDSDeviceHistory wds)
				{
					// Root rows are added only when a root address is linked.
					if (IsLinked(wds.RootAPInfo?.RootAddress))
					{
						log.AmcMeshRootLog.Children.Add(Row(DeviceInfoType.Sys_RootAP, Res.System_RootAPInfo, $"{HostName(wds.RootAPInfo.RootAddress)} ({wds.RootAPInfo.RootAddress.ToMacAddressString()})"));
						log.AmcMeshRootLog.Children.Add(Row(DeviceInfoType.Sys_HopCount, Res.System_HopCount, (wds.RootAPInfo.HopCount ?? 0) != 0 ? $"{wds.RootAPInfo.HopCount}" : InvalidValueText));
					}
					// Adds a band's parent-link rows only when that band has a parent.
					void Link(AmcMeshConnectionBandLevel level, LanderexTagNetMeshAmcConnection connection)
					{
						if (IsLinked(connection?.Address))
						{
							level.Children.Add(Row(DeviceInfoType.Con_Address, Res.Connection_Address, $"{HostName(connection.Address)} ({connection.Address.ToMacAddressString()})"));
							level.Children.Add(Row(DeviceInfoType.Con_Rssi, Res.Connection_RSSI, Rssi(connection.Rssi)));
							level.Children.Add(Row(DeviceInfoType.Con_TxRate, Res.Connection_TxRate, Rate(connection.TxRate)));
							level.Children.Add(Row(DeviceInfoType.Con_RxRate, Res.Connection_RxRate, Rate(connection.RxRate)));
						}
					}
					Link(log.AmcMeshConnection24, wds.Connection24);
					Link(log.AmcMeshConnection5, wds.Connection5);
					// One entry per child of a band, each with its signal and rate rows.
					void Children(AmcMeshChildrenBandLevel level, LanderexTagNetMeshAmcChildren children)
					{
						foreach (var child in children?.Children ?? new List<LanderexAmcMeshChildConnection>())
						{
							var info = new AmcMeshChildrenInfo(child.Address.ToMacAddressString(), HostName(child.Address));
							info.Children.Add(Row(DeviceInfoType.Con_Rssi, Res.Connection_RSSI, Rssi(child.Rssi)));
							info.Children.Add(Row(DeviceInfoType.Con_TxRate, Res.Connection_TxRate, Rate(child.TxRate)));
							info.Children.Add(Row(DeviceInfoType.Con_RxRate, Res.Connection_RxRate, Rate(child.RxRate)));
							level.Children.Add(info);
						}
					}
					Children(log.AmcMeshChildren24, wds.Children24);
					Children(log.AmcMeshChildren5, wds.Children5);
				}
				logs.Add(log);
			}
			return logs;
		}

		private static DeviceInfoDetailItem Row(DeviceInfoType type, string name, string value)
		{
			return new DeviceInfoDetailItem(type) { ItemName = name, Value = value };
		}

		private static string Rssi(sbyte? rssi)
		{
			// Zero RSSI counts as no reading, like null. For example, -60 is formatted and 0 shows
			// the invalid text.
			return (rssi ?? 0) != 0 ? string.Format(Res.Connection_RSSI_Format, rssi) : InvalidValueText;
		}

		private static string Rate(uint? rate)
		{
			// Unlike RSSI, a rate of 0 is formatted; only null shows the invalid text.
			return rate.HasValue ? string.Format(Res.Connection_Rate_Format, rate) : InvalidValueText;
		}
	}
}
