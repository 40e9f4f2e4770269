// Stand-in for the client library of the device service: one radio module of a device, as a poll read it.
using System;
using Garlatix.Landerex;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// One radio (HAL) of a device.
	/// </summary>
	public class WirelessModuleInfo
	{
		public LanderexTagIfHalInfo HalInfo { get; private set; }
		public WirelessBand Band { get; private set; }
		/// <summary>
		/// The time of the poll that read it.
		/// </summary>
		public DateTime? LastUpdate { get; private set; }

		public WirelessModuleInfo(LanderexTagIfHalInfo halInfo, WirelessBand band, DateTime? lastUpdate)
		{
			this.HalInfo = halInfo;
			this.Band = band;
			this.LastUpdate = lastUpdate;
		}

		public WirelessModuleInfo At(DateTime time)
		{
			return new WirelessModuleInfo(HalInfo, Band, time);
		}
	}

	/// <summary>
	/// The band of a radio and of the interfaces on it.
	/// </summary>
	public enum WirelessBand
	{
		Band24,
		Band5,
	}
}
