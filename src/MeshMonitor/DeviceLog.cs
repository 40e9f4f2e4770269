/*
 * Builds the TroubleShoot tree for one moment in time. Each DeviceLog copies a device's address,
 * name, type and status from a Node when it is constructed. It also holds one TargetDeviceInfo per
 * target plus header-and-rows groups for stations, the root AP, and the parent and child links of
 * each band. All groups are created empty and get their header in their constructor. Selection and
 * the DeviceLogStatus marking are kept on the tree items themselves.
 */
using System.Collections.Generic;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// ログの選択状態 (地図の選択ノード、エンドポイント)
	/// </summary>
	public enum DeviceLogStatus
	{
		None,
		Selected_DeviceLog,
		Selected_TargetDeviceLog,
	}

	/// <summary>
	/// TroubleShoot のツリーの一台分のログ (その時刻の機器の状態)
	/// </summary>
	public class DeviceLog : ViewModel, ISelectable
	{
		private bool _isSelected;
		private bool _isExpand;
		private DeviceLogStatus _status;

		/// <summary>
		/// These four values have private setters and are assigned only in the constructor, so they
		/// stay as captured.
		/// </summary>
		public string EthernetAddress { get; private set; }
		public string HostName { get; private set; }
		public DeviceModeType Type { get; private set; }
		public DeviceStatus DeviceStatus { get; private set; }

		/// <summary>
		/// 切断中やエラーのときの表示 (それ以外は空)
		/// </summary>
		public string StatusText
		{
			get
			{
				// A found device gives an empty string, so no status text is shown.
				switch (DeviceStatus)
				{
					case DeviceStatus.DeviceLost:
						return Properties.Resources.TroubleShoot_StatusTxt_Disconnected;
					case DeviceStatus.DeviceError:
						return Properties.Resources.TroubleShoot_StatusTxt_NetworkError;
					default:
						return "";
				}
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetValue(ref _isSelected, value); }
		}

		public bool IsExpand
		{
			get { return _isExpand; }
			set { SetValue(ref _isExpand, value); }
		}

		public DeviceLogStatus Status
		{
			get { return _status; }
			set { SetValue(ref _status, value); }
		}

		/// <summary>
		/// メッシュの接続先と経路の宛先 (WLAN アドレスごと)
		/// </summary>
		public List<TargetDeviceInfo> TargetDeviceLog { get; } = new List<TargetDeviceInfo>();

		/// <summary>
		/// Every group exists from construction with its header already set; the band groups come
		/// in pairs, one for 2.4 GHz and one for 5 GHz.
		/// </summary>
		public StationLog StationLog { get; } = new StationLog();
		public AmcMeshRootLog AmcMeshRootLog { get; } = new AmcMeshRootLog();
		public AmcMeshConnectionBandLevel AmcMeshConnection24 { get; } = new AmcMeshConnectionBandLevel(AmcMeshBandType.Band24);
		public AmcMeshConnectionBandLevel AmcMeshConnection5 { get; } = new AmcMeshConnectionBandLevel(AmcMeshBandType.Band5);
		public AmcMeshChildrenBandLevel AmcMeshChildren24 { get; } = new AmcMeshChildrenBandLevel(AmcMeshBandType.Band24);
		public AmcMeshChildrenBandLevel AmcMeshChildren5 { get; } = new AmcMeshChildrenBandLevel(AmcMeshBandType.Band5);

		/// <summary>
		/// The values are read once. Later changes to the node do not reach this log.
		/// </summary>
		public DeviceLog(Node node)
		{
			EthernetAddress = node.EthernetAddress;
			HostName = node.Name;
			Type = node.Type;
			DeviceStatus = node.DeviceStatus;
		}
	}

	/// <summary>
	/// 宛先一台 (接続と経路)
	/// </summary>
	public class TargetDeviceInfo : ViewModel, ISelectable
	{
		private bool _isSelected;
		private DeviceLogStatus _status;

		/// <summary>
		/// 宛先の WLAN アドレス
		/// </summary>
		public string EthernetAddress { get; private set; }
		public string HostName { get; private set; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetValue(ref _isSelected, value); }
		}

		public DeviceLogStatus Status
		{
			get { return _status; }
			set { SetValue(ref _status, value); }
		}

		public ConnectLog ConnectLog { get; } = new ConnectLog();
		public RouteLog RouteLog { get; } = new RouteLog();

		/// <summary>
		/// Starts with empty ConnectLog and RouteLog groups, whose headers are fixed by their own
		/// constructors.
		/// </summary>
		public TargetDeviceInfo(string ethernetAddress, string hostName)
		{
			EthernetAddress = ethernetAddress;
			HostName = hostName;
		}
	}

	/// <summary>
	/// ログの見出しと、その下の行
	/// </summary>
	public abstract class DeviceLogGroup<T> : ViewModel
	{
		/// <summary>
		/// Assigned by each subclass constructor, so a group's header is set once for its lifetime.
		/// </summary>
		public string Header { get; protected set; }
		public List<T> Children { get; } = new List<T>();

		/// <summary>
		/// A title followed by the band, for example "Repeater (5 GHz)".
		/// </summary>
		protected static string BandHeader(string title, AmcMeshBandType bandType)
		{
			// Any band other than Band24 gets the 5 GHz label.
			return string.Format("{0} ({1})", title, bandType == AmcMeshBandType.Band24 ? Properties.Resources.BandWidth_24 : Properties.Resources.BandWidth_5);
		}
	}

	/// <summary>
	/// 接続の値
	/// </summary>
	public class ConnectLog : DeviceLogGroup<DeviceInfoDetailItem>
	{
		public ConnectLog()
		{
			Header = Properties.Resources.DeviceLog_Connect;
		}
	}

	/// <summary>
	/// 経路の値
	/// </summary>
	public class RouteLog : DeviceLogGroup<DeviceInfoDetailItem>
	{
		public RouteLog()
		{
			Header = Properties.Resources.DeviceLog_Route;
		}
	}

	/// <summary>
	/// ステーション (組込機器の STA)
	/// </summary>
	public class StationLog : DeviceLogGroup<DeviceInfoDetailItem>
	{
		public StationLog()
		{
			Header = Properties.Resources.DeviceLog_Stations;
		}
	}

	/// <summary>
	/// ルート AP
	/// </summary>
	public class AmcMeshRootLog : DeviceLogGroup<DeviceInfoDetailItem>
	{
		public AmcMeshRootLog()
		{
			Header = Properties.Resources.System_RootAPInfo;
		}
	}

	/// <summary>
	/// 一つの帯域の親 AP との接続
	/// </summary>
	public class AmcMeshConnectionBandLevel : DeviceLogGroup<DeviceInfoDetailItem>
	{
		public AmcMeshBandType BandType { get; private set; }

		/// <summary>
		/// The band is kept alongside the header so items can be told apart by band, not only by
		/// header text.
		/// </summary>
		public AmcMeshConnectionBandLevel(AmcMeshBandType bandType)
		{
			BandType = bandType;
			Header = BandHeader(Properties.Resources.DeviceLog_Repeater, bandType);
		}
	}

	/// <summary>
	/// 一つの帯域の子機
	/// </summary>
	public class AmcMeshChildrenBandLevel : DeviceLogGroup<AmcMeshChildrenInfo>
	{
		public AmcMeshBandType BandType { get; private set; }

		/// <summary>
		/// Children of this group are AmcMeshChildrenInfo items, each with its own detail rows,
		/// rather than plain detail rows.
		/// </summary>
		public AmcMeshChildrenBandLevel(AmcMeshBandType bandType)
		{
			BandType = bandType;
			Header = BandHeader(Properties.Resources.DeviceLog_Destination, bandType);
		}
	}

	/// <summary>
	/// 子機一台
	/// </summary>
	public class AmcMeshChildrenInfo : ViewModel, ISelectable
	{
		private bool _isSelected;

		/// <summary>
		/// 子機の (STA の) アドレス
		/// </summary>
		public string EthernetAddress { get; private set; }
		public string HostName { get; private set; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetValue(ref _isSelected, value); }
		}

		/// <summary>
		/// Detail rows for this one child device; the list starts empty.
		/// </summary>
		public List<DeviceInfoDetailItem> Children { get; } = new List<DeviceInfoDetailItem>();

		public AmcMeshChildrenInfo(string ethernetAddress, string hostName)
		{
			EthernetAddress = ethernetAddress;
			HostName = hostName;
		}
	}
}
