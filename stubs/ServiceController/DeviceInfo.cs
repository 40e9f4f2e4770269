// Stand-in for the client library of the device service: the record the service keeps for a device it
// has found, as the program reads it.
using System;
using Garlatix.Landerex;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// One device as the service found it, at one time.
	/// </summary>
	public class DeviceInfo
	{
		public byte[] EthernetAddress { get; private set; }
		/// <summary>
		/// Dotted IPv4 text.
		/// </summary>
		public string IpAddress { get; private set; }
		public LanderexTagSysInfoMac InfoMac { get; private set; }
		/// <summary>
		/// Feature bits: 0x0010 host encryption, 0x0400 route filter, 0x0800 route refresh.
		/// </summary>
		public uint Properties { get; private set; }
		/// <summary>
		/// Mesh for a mesh device, DWDS for an AMC (WDS) device.
		/// </summary>
		public LanderexDefines.SpecialFunction Function { get; private set; }
		public DateTime GetTime { get; private set; }

		public DeviceInfo(byte[] ethernetAddress, string ipAddress, LanderexTagSysInfoMac infoMac, uint properties,
			LanderexDefines.SpecialFunction function, DateTime getTime)
		{
			this.EthernetAddress = ethernetAddress;
			this.IpAddress = ipAddress;
			this.InfoMac = infoMac;
			this.Properties = properties;
			this.Function = function;
			this.GetTime = getTime;
		}
	}
}
