// Stand-in for the client library of the device service: what one reading of a device (a scan, a poll or
// a one-shot status read) holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Garlatix.Landerex;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// One reading of a device; Info.GetTime is its time and Info.State whether the device answered
	/// (when it did not, the other members are null).
	/// </summary>
	public abstract class DeviceReading
	{
		public DeviceInfo Info { get; private set; }

		protected DeviceReading(DeviceInfo info)
		{
			this.Info = info;
		}

		/// <summary>
		/// The same data read again at time, every record stamped with it.
		/// </summary>
		public abstract DeviceReading At(DateTime time);

		/// <summary>
		/// A reading at time in which the device did not answer.
		/// </summary>
		public abstract DeviceReading Unanswered(DateTime time, DeviceState state);
	}

	/// <summary>
	/// A mesh device's mesh tags.
	/// </summary>
	public class MeshReading : DeviceReading
	{
		/// <summary>
		/// The mesh interface, with its MeshInfo.
		/// </summary>
		public WirelessLanInfo Mesh { get; private set; }
		public LanderexTagNetMeshConnect Connect { get; private set; }
		public LanderexTagNetMeshRoute Route { get; private set; }
		/// <summary>
		/// The station interface of an embedded device, or null.
		/// </summary>
		public WirelessLanInfo Station { get; private set; }
		/// <summary>
		/// The radio of the mesh interface.
		/// </summary>
		public WirelessModuleInfo Hal { get; private set; }

		public MeshReading(DeviceInfo info, WirelessLanInfo mesh, LanderexTagNetMeshConnect connect, LanderexTagNetMeshRoute route,
			WirelessLanInfo station, WirelessModuleInfo hal)
			: base(info)
		{
			this.Mesh = mesh;
			this.Connect = connect;
			this.Route = route;
			this.Station = station;
			this.Hal = hal;
		}

		public override DeviceReading At(DateTime time)
		{
			return new MeshReading(Info.At(time, DeviceState.Found), Mesh?.At(time), Connect, Route, Station?.At(time), Hal?.At(time));
		}

		public override DeviceReading Unanswered(DateTime time, DeviceState state)
		{
			return new MeshReading(Info.At(time, state), null, null, null, null, null);
		}
	}

	/// <summary>
	/// An AMC (WDS) device's AMC mesh tags; each connection and children tag belongs to the band of
	/// the interface whose TagsIfIndex it carries.
	/// </summary>
	public class AmcMeshReading : DeviceReading
	{
		public LanderexTagNetMeshAmcInfo AmcInfo { get; private set; }
		public LanderexTagNetMeshAmcRoot Root { get; private set; }
		public IList<LanderexTagNetMeshAmcConnection> Connections { get; private set; }
		public IList<LanderexTagNetMeshAmcChildren> Children { get; private set; }
		/// <summary>
		/// The wireless LAN interfaces (AP and station, of both bands).
		/// </summary>
		public IList<WirelessLanInfo> Vaps { get; private set; }
		public IList<WirelessModuleInfo> Modules { get; private set; }

		public AmcMeshReading(DeviceInfo info, LanderexTagNetMeshAmcInfo amcInfo, LanderexTagNetMeshAmcRoot root,
			IList<LanderexTagNetMeshAmcConnection> connections, IList<LanderexTagNetMeshAmcChildren> children,
			IList<WirelessLanInfo> vaps, IList<WirelessModuleInfo> modules)
			: base(info)
		{
			this.AmcInfo = amcInfo;
			this.Root = root;
			this.Connections = connections ?? new List<LanderexTagNetMeshAmcConnection>();
			this.Children = children ?? new List<LanderexTagNetMeshAmcChildren>();
			this.Vaps = vaps ?? new List<WirelessLanInfo>();
			this.Modules = modules ?? new List<WirelessModuleInfo>();
		}

		public override DeviceReading At(DateTime time)
		{
			return new AmcMeshReading(Info.At(time, DeviceState.Found), AmcInfo, Root,
				Connections.Select(c => new LanderexTagNetMeshAmcConnection(c.TagsId, c.Data, c.Address, c.Rssi, c.TxRate, c.TxPacketSize, c.RxRate, c.RxPacketSize, time)).ToList(),
				Children, Vaps.Select(v => v.At(time)).ToList(), Modules.Select(m => m.At(time)).ToList());
		}

		public override DeviceReading Unanswered(DateTime time, DeviceState state)
		{
			return new AmcMeshReading(Info.At(time, state), null, null, null, null, null, null);
		}
	}

	public class DeviceReadingEventArgs : EventArgs
	{
		public DeviceReading Reading { get; private set; }

		public DeviceReadingEventArgs(DeviceReading reading)
		{
			this.Reading = reading;
		}
	}
}
