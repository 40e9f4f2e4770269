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
		/// <summary>
		/// Whether the device answered when this record was read.
		/// </summary>
		public DeviceState State { get; private set; }
		public DateTime GetTime { get; private set; }

		public DeviceInfo(byte[] ethernetAddress, string ipAddress, LanderexTagSysInfoMac infoMac, uint properties,
			LanderexDefines.SpecialFunction function, DeviceState state, DateTime getTime)
		{
			this.State = state;
			this.EthernetAddress = ethernetAddress;
			this.IpAddress = ipAddress;
			this.InfoMac = infoMac;
			this.Properties = properties;
			this.Function = function;
			this.GetTime = getTime;
		}

		/// <summary>
		/// The same device read again, at time and in state.
		/// </summary>
		public DeviceInfo At(DateTime time, DeviceState state)
		{
			return new DeviceInfo(EthernetAddress, IpAddress, InfoMac, Properties, Function, state, time);
		}
	}

	/// <summary>
	/// Whether a device answered the service.
	/// </summary>
	public enum DeviceState
	{
		Found,
		Lost,
		Error,
	}
}
