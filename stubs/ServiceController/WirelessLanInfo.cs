// Stand-in for the client library of the device service: one wireless LAN interface of a device, as a
// poll read it.
using System;
using Garlatix.Landerex;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// One wireless LAN interface (VAP) of a device; MeshInfo is set on the mesh interface only.
	/// </summary>
	public class WirelessLanInfo
	{
		public LanderexTagIfVapInfo VapInfo { get; private set; }
		public LanderexTagNetMeshInfo MeshInfo { get; private set; }
		public WirelessBand Band { get; private set; }
		/// <summary>
		/// The time of the poll that read it.
		/// </summary>
		public DateTime? GetTime { get; private set; }

		public WirelessLanInfo(LanderexTagIfVapInfo vapInfo, LanderexTagNetMeshInfo meshInfo, WirelessBand band, DateTime? getTime)
		{
			this.VapInfo = vapInfo;
			this.MeshInfo = meshInfo;
			this.Band = band;
			this.GetTime = getTime;
		}

		public WirelessLanInfo At(DateTime time)
		{
			return new WirelessLanInfo(VapInfo, MeshInfo, Band, time);
		}
	}
}
