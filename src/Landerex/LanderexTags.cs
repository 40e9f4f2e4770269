using System;
using System.Collections.Generic;

namespace Garlatix.Landerex
{
	/// <summary>
	/// システム情報 (tag 0x101202).
	/// </summary>
	public class LanderexTagSysInfoMac : LanderexTagBase
	{
		public LanderexDefines.ProductCategory ProductCategory { get; private set; }
		public string ProductName { get; private set; }
		/// <summary>
		/// イメージバージョン, one version part per byte from high to low.
		/// </summary>
		public uint? Version { get; private set; }
		/// <summary>
		/// ファームウェアバージョン.
		/// </summary>
		public string VersionString { get; private set; }
		public string CompanyName { get; private set; }
		public string HostName { get; private set; }
		public string CountryCode { get; private set; }
		public string StatusInfo { get; private set; }
		public string BootVersion { get; private set; }
		public string UrlSuffix { get; private set; }

		public LanderexTagSysInfoMac(LanderexTagsId tagsId, byte[] data, uint? productCategory, string productName,
			uint? version, string firmVersion, string companyName, string hostName,
			string countryCode, string statusInfo, string bootVersion, string urlSuffix)
			: base(tagsId, data)
		{
			this.ProductCategory = productCategory.ToEnumValue(LanderexDefines.ProductCategory.Unknown);
			this.ProductName = productName;
			this.Version = version;
			this.VersionString = firmVersion;
			this.CompanyName = companyName;
			this.HostName = hostName;
			this.CountryCode = countryCode;
			this.StatusInfo = statusInfo;
			this.BootVersion = bootVersion;
			this.UrlSuffix = urlSuffix;
		}
	}

	/// <summary>
	/// DIPスイッチ情報 (tag 0x208401).
	/// </summary>
	public class LanderexTagIfDipswBst : LanderexTagBase
	{
		public byte? BitCount { get; private set; }
		/// <summary>
		/// ビット単位ステータス (最大64ビット=8バイト), null when BitCount is absent.
		/// </summary>
		public byte[] BitValues { get; private set; }

		public LanderexTagIfDipswBst(LanderexTagsId tagsId, byte[] data, byte? bitCount, byte[] bitValues)
			: base(tagsId, data)
		{
			this.BitCount = bitCount;
			this.BitValues = bitValues;
		}
	}

	/// <summary>
	/// メッシュプロファイル情報 (tag 0x30A204).
	/// </summary>
	public class LanderexTagNetMeshProfileInfo : LanderexTagBase
	{
		/// <summary>
		/// 現在管理されている情報一覧, null when the device omits the count.
		/// </summary>
		public IList<byte> IfList { get; private set; }
		/// <summary>
		/// 現在切替中の管理情報番号; 0xFF when the device omits it, which, like 0x00, means no
		/// current profile.
		/// </summary>
		public byte CurrentIfIndex { get; private set; }

		public LanderexTagNetMeshProfileInfo(LanderexTagsId tagsId, byte[] data, List<byte> ifList, byte? currentIndex)
			: base(tagsId, data)
		{
			this.IfList = ifList;
			this.CurrentIfIndex = currentIndex ?? 0xFF;
		}
	}

	/// <summary>
	/// 接続ステータス (tag 0xE02401).
	/// </summary>
	public class LanderexTagMrtConnectStatus : LanderexTagBase
	{
		public byte? HopCount { get; private set; }
		/// <summary>
		/// 親機MACアドレス.
		/// </summary>
		public byte[] ParentAddress { get; private set; }
		/// <summary>
		/// WDSで使用する識別子 (2文字).
		/// </summary>
		public string WdsId { get; private set; }

		public LanderexTagMrtConnectStatus(LanderexTagsId tagsId, byte[] data, byte? hopCount, byte[] parentAddress, string wdsId)
			: base(tagsId, data)
		{
			this.HopCount = hopCount;
			this.ParentAddress = parentAddress;
			this.WdsId = wdsId;
		}
	}

	/// <summary>
	/// MrtStatusコントロール結果 (control tag 0xE02003).
	/// </summary>
	public class LanderexTagMrtTestControlResult : LanderexTagBase
	{
		public uint Capability { get; private set; }
		/// <summary>
		/// Codes the enum does not name are kept as their number.
		/// </summary>
		public LanderexDefines.MrtTestResultCode ResultCode { get; private set; }
		public float Progress { get; private set; }
		public string Message { get; private set; }

		public LanderexTagMrtTestControlResult(LanderexTagsId tagsId, byte[] data, uint capability, ushort resultCode, float progress, string message)
			: base(tagsId, data)
		{
			this.Capability = capability;
			this.ResultCode = (LanderexDefines.MrtTestResultCode)resultCode;
			this.Progress = progress;
			this.Message = message;
		}
	}

	/// <summary>
	/// コンテキストタグ ((tag &amp; 0xE00) == 0xA00).
	/// </summary>
	public class LanderexTagCommonContext : LanderexTagBase
	{
		public IList<LanderexContextData> ContextList { get; private set; }

		public LanderexTagCommonContext(LanderexTagsId tagsId, byte[] data, List<LanderexContextData> contexts)
			: base(tagsId, data)
		{
			this.ContextList = contexts;
		}
	}

	/// <summary>
	/// コンフィグタグ ((tag &amp; 0xE00) == 0xC00).
	/// </summary>
	public class LanderexTagCommonConfig : LanderexTagBase
	{
		public IList<LanderexConfigData> ConfigList { get; private set; }

		public LanderexTagCommonConfig(LanderexTagsId tagsId, byte[] data, List<LanderexConfigData> configs)
			: base(tagsId, data)
		{
			this.ConfigList = configs;
		}
	}

	/// <summary>
	/// MESH情報: the mesh interface of a device; TagsId.TagsIfIndex is the mesh interface index.
	/// </summary>
	public class LanderexTagNetMeshInfo : LanderexTagBase
	{
		public string MeshId { get; private set; }
		public bool IsAccessPoint { get; private set; }
		/// <summary>
		/// 組込/モバイルのメッシュプロファイルで動作している.
		/// </summary>
		public bool HasProfile { get; private set; }

		public LanderexTagNetMeshInfo(LanderexTagsId tagsId, byte[] data, string meshId, bool isAccessPoint, bool hasProfile)
			: base(tagsId, data)
		{
			this.MeshId = meshId;
			this.IsAccessPoint = isAccessPoint;
			this.HasProfile = hasProfile;
		}
	}

	/// <summary>
	/// MESH接続情報; a null ConnectionList means the device is in another mesh.
	/// </summary>
	public class LanderexTagNetMeshConnect : LanderexTagBase
	{
		public IList<LanderexMeshConnection> ConnectionList { get; private set; }

		public LanderexTagNetMeshConnect(LanderexTagsId tagsId, byte[] data, List<LanderexMeshConnection> connections)
			: base(tagsId, data)
		{
			this.ConnectionList = connections;
		}
	}

	/// <summary>
	/// MESHルート情報; a null RouteList means the device is in another mesh.
	/// </summary>
	public class LanderexTagNetMeshRoute : LanderexTagBase
	{
		public IList<LanderexMeshRouteInfo> RouteList { get; private set; }

		public LanderexTagNetMeshRoute(LanderexTagsId tagsId, byte[] data, List<LanderexMeshRouteInfo> routes)
			: base(tagsId, data)
		{
			this.RouteList = routes;
		}
	}

	/// <summary>
	/// AMCメッシュ情報.
	/// </summary>
	public class LanderexTagNetMeshAmcInfo : LanderexTagBase
	{
		public string MeshId { get; private set; }
		public bool IsRootAP { get; private set; }

		public LanderexTagNetMeshAmcInfo(LanderexTagsId tagsId, byte[] data, string meshId, bool isRootAP)
			: base(tagsId, data)
		{
			this.MeshId = meshId;
			this.IsRootAP = isRootAP;
		}
	}

	/// <summary>
	/// AMCルートAP情報; an all-zero RootAddress means no root AP.
	/// </summary>
	public class LanderexTagNetMeshAmcRoot : LanderexTagBase
	{
		public byte[] RootAddress { get; private set; }
		public byte? HopCount { get; private set; }

		public LanderexTagNetMeshAmcRoot(LanderexTagsId tagsId, byte[] data, byte[] rootAddress, byte? hopCount)
			: base(tagsId, data)
		{
			this.RootAddress = rootAddress;
			this.HopCount = hopCount;
		}
	}

	/// <summary>
	/// AMC親機との接続 (one band, chosen by TagsId.TagsIfIndex); a null or all-zero Address means
	/// no link.
	/// </summary>
	public class LanderexTagNetMeshAmcConnection : LanderexTagBase
	{
		public byte[] Address { get; private set; }
		public sbyte? Rssi { get; private set; }
		public uint? TxRate { get; private set; }
		public uint? TxPacketSize { get; private set; }
		public uint? RxRate { get; private set; }
		public uint? RxPacketSize { get; private set; }
		/// <summary>
		/// 取得時刻.
		/// </summary>
		public DateTime GetTime { get; private set; }

		public LanderexTagNetMeshAmcConnection(LanderexTagsId tagsId, byte[] data, byte[] address, sbyte? rssi,
			uint? txRate, uint? txPacketSize, uint? rxRate, uint? rxPacketSize, DateTime getTime)
			: base(tagsId, data)
		{
			this.Address = address;
			this.Rssi = rssi;
			this.TxRate = txRate;
			this.TxPacketSize = txPacketSize;
			this.RxRate = rxRate;
			this.RxPacketSize = rxPacketSize;
			this.GetTime = getTime;
		}
	}

	/// <summary>
	/// AMC子機一覧 (one band, chosen by TagsId.TagsIfIndex).
	/// </summary>
	public class LanderexTagNetMeshAmcChildren : LanderexTagBase
	{
		/// <summary>
		/// Never null: no children give an empty list.
		/// </summary>
		public IList<LanderexAmcMeshChildConnection> Children { get; private set; }

		public LanderexTagNetMeshAmcChildren(LanderexTagsId tagsId, byte[] data, List<LanderexAmcMeshChildConnection> children)
			: base(tagsId, data)
		{
			this.Children = children ?? new List<LanderexAmcMeshChildConnection>();
		}
	}

	/// <summary>
	/// VAP情報: one wireless LAN interface.
	/// </summary>
	public class LanderexTagIfVapInfo : LanderexTagBase
	{
		public byte[] EthernetAddress { get; private set; }
		/// <summary>
		/// 動作モード (AccessPoint or Station).
		/// </summary>
		public LanderexDefines.WirelessModeType Mode { get; private set; }

		public LanderexTagIfVapInfo(LanderexTagsId tagsId, byte[] data, byte[] ethernetAddress, LanderexDefines.WirelessModeType mode)
			: base(tagsId, data)
		{
			if (ethernetAddress == null)
			{
				throw new ArgumentNullException("ethernetAddress");
			}
			this.EthernetAddress = ethernetAddress;
			this.Mode = mode;
		}
	}

	/// <summary>
	/// HAL情報: one radio module.
	/// </summary>
	public class LanderexTagIfHalInfo : LanderexTagBase
	{
		public byte[] EthernetAddress { get; private set; }
		public LanderexDefines.IEEE80211ModeType Mode { get; private set; }
		public LanderexDefines.ChannelWidthType ChannelWidth { get; private set; }

		public LanderexTagIfHalInfo(LanderexTagsId tagsId, byte[] data, byte[] ethernetAddress,
			LanderexDefines.IEEE80211ModeType mode, LanderexDefines.ChannelWidthType channelWidth)
			: base(tagsId, data)
		{
			this.EthernetAddress = ethernetAddress;
			this.Mode = mode;
			this.ChannelWidth = channelWidth;
		}
	}

	/// <summary>
	/// MESH接続情報の一行: one neighbour.
	/// </summary>
	public class LanderexMeshConnection
	{
		public byte[] Address { get; private set; }
		public sbyte? Rssi { get; private set; }
		public uint? Metrics { get; private set; }
		public bool? IsFiltered { get; private set; }
		public uint? TxRate { get; private set; }
		public uint? TxPacketSize { get; private set; }
		public uint? RxRate { get; private set; }
		public uint? RxPacketSize { get; private set; }

		public LanderexMeshConnection(byte[] address, sbyte? rssi, uint? metrics, bool? isFiltered,
			uint? txRate, uint? txPacketSize, uint? rxRate, uint? rxPacketSize)
		{
			this.Address = address;
			this.Rssi = rssi;
			this.Metrics = metrics;
			this.IsFiltered = isFiltered;
			this.TxRate = txRate;
			this.TxPacketSize = txPacketSize;
			this.RxRate = rxRate;
			this.RxPacketSize = rxPacketSize;
		}
	}

	/// <summary>
	/// MESHルート情報の一行: the next hop (ViaAddress) toward TargetAddress.
	/// </summary>
	public class LanderexMeshRouteInfo
	{
		public byte[] TargetAddress { get; private set; }
		public byte[] ViaAddress { get; private set; }
		public uint? Metrics { get; private set; }
		public byte? HopCount { get; private set; }

		public LanderexMeshRouteInfo(byte[] targetAddress, byte[] viaAddress, uint? metrics, byte? hopCount)
		{
			this.TargetAddress = targetAddress;
			this.ViaAddress = viaAddress;
			this.Metrics = metrics;
			this.HopCount = hopCount;
		}
	}

	/// <summary>
	/// AMC子機一覧の一行: one child's link.
	/// </summary>
	public class LanderexAmcMeshChildConnection
	{
		public byte[] Address { get; private set; }
		public sbyte? Rssi { get; private set; }
		public uint? TxRate { get; private set; }
		public uint? TxPacketSize { get; private set; }
		public uint? RxRate { get; private set; }
		public uint? RxPacketSize { get; private set; }

		public LanderexAmcMeshChildConnection(byte[] address, sbyte? rssi, uint? txRate, uint? txPacketSize, uint? rxRate, uint? rxPacketSize)
		{
			this.Address = address;
			this.Rssi = rssi;
			this.TxRate = txRate;
			this.TxPacketSize = txPacketSize;
			this.RxRate = rxRate;
			this.RxPacketSize = rxPacketSize;
		}
	}
}
