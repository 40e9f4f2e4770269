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
		/// <summary>
		/// The time of the poll that read it.
		/// </summary>
		public DateTime? LastUpdate { get; private set; }

		public WirelessModuleInfo(LanderexTagIfHalInfo halInfo, DateTime? lastUpdate)
		{
			this.HalInfo = halInfo;
			this.LastUpdate = lastUpdate;
		}
	}
}
