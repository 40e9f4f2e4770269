// Stand-in for the client library of the device service: the calls the program makes to the service and
// the events it gets back, answered by the in-process stand-in service (DeviceService).
using System;
using System.Collections.Generic;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// A connection to the device service. Every call returns false (or null) when the service
	/// cannot be reached or refuses; events arrive on service threads.
	/// </summary>
	public class ServiceControllerClient
	{
		/// <summary>
		/// A device found by a scan, or reconfigured and read again.
		/// </summary>
		public event EventHandler<DeviceReadingEventArgs> DeviceFound;

		/// <summary>
		/// A poll or one-shot read of a registered device, including one in which it did not answer.
		/// </summary>
		public event EventHandler<DeviceReadingEventArgs> StatusReceived;

		public bool IsConnected { get; private set; }

		public bool Connect()
		{
			if (!DeviceService.IsRunning)
			{
				return false;
			}
			DeviceService.Attach(this);
			IsConnected = true;
			return true;
		}

		/// <summary>
		/// Connected to a running service, connecting first if need be.
		/// </summary>
		private bool Available
		{
			get { return (IsConnected || Connect()) && DeviceService.IsRunning; }
		}

		public LicenseInfo GetLicense()
		{
			return Available ? DeviceService.GetLicense() : null;
		}

		/// <summary>
		/// Starts a scan; the devices arrive through DeviceFound.
		/// </summary>
		public bool SearchDevices()
		{
			return Available && DeviceService.Search();
		}

		/// <summary>
		/// Has the service poll a mesh device's mesh tags on interface ifIndex every intervalSeconds.
		/// </summary>
		public bool RegisterMesh(byte[] ethernetAddress, byte ifIndex, int intervalSeconds)
		{
			return Available && DeviceService.Register(ethernetAddress, false, intervalSeconds);
		}

		/// <summary>
		/// Has the service poll an AMC device's AMC mesh tags (ifIndex 255: all interfaces) every
		/// intervalSeconds.
		/// </summary>
		public bool RegisterAmcMesh(byte[] ethernetAddress, byte ifIndex, int intervalSeconds)
		{
			return Available && DeviceService.Register(ethernetAddress, true, intervalSeconds);
		}

		/// <summary>
		/// Reads a mesh device once; the reading arrives through StatusReceived.
		/// </summary>
		public bool RequestMeshStatus(byte[] ethernetAddress)
		{
			return Available && DeviceService.Request(ethernetAddress, false);
		}

		public bool RequestAmcMeshStatus(byte[] ethernetAddress)
		{
			return Available && DeviceService.Request(ethernetAddress, true);
		}

		/// <summary>
		/// Tells the service that the device was reconfigured: its info is read again.
		/// </summary>
		public bool NotifyConfigured(byte[] ethernetAddress)
		{
			return Available && DeviceService.NotifyConfigured(ethernetAddress);
		}

		public IList<MeshReading> GetMeshHistory(byte[] ethernetAddress, DateTime from, DateTime to)
		{
			return Available ? DeviceService.History<MeshReading>(ethernetAddress, from, to) : null;
		}

		public IList<AmcMeshReading> GetAmcMeshHistory(byte[] ethernetAddress, DateTime from, DateTime to)
		{
			return Available ? DeviceService.History<AmcMeshReading>(ethernetAddress, from, to) : null;
		}

		internal void OnDeviceFound(DeviceReading reading)
		{
			DeviceFound?.Invoke(this, new DeviceReadingEventArgs(reading));
		}

		internal void OnStatusReceived(DeviceReading reading)
		{
			StatusReceived?.Invoke(this, new DeviceReadingEventArgs(reading));
		}
	}
}
