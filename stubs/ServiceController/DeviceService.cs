// Stand-in for the device service, which runs apart from the program on the host: it finds the devices
// on the network, polls the ones registered with it and keeps their history. This stand-in keeps that in
// process: the devices are the ones put into it through its control surface (PutDevice, RemoveDevice,
// Record, Reset), a scan reports them, a poll or a one-shot read answers from them, and every poll and
// read is kept as a timestamped record. Its licence answer always refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// The device service's state, shared by every client in the process.
	/// </summary>
	public static class DeviceService
	{
		private static readonly object _lock = new object();
		/// <summary>
		/// The devices on the network now, by MAC text.
		/// </summary>
		private static readonly Dictionary<string, DeviceReading> _devices = new Dictionary<string, DeviceReading>();
		/// <summary>
		/// The last reading of every device ever seen, by MAC text: a poll of a device that is gone
		/// records it as lost.
		/// </summary>
		private static readonly Dictionary<string, DeviceReading> _known = new Dictionary<string, DeviceReading>();
		private static readonly Dictionary<string, List<DeviceReading>> _history = new Dictionary<string, List<DeviceReading>>();
		/// <summary>
		/// The poll timer of every registered device.
		/// </summary>
		private static readonly Dictionary<string, Timer> _registrations = new Dictionary<string, Timer>();
		/// <summary>
		/// Devices reconfigured by the program: their info is reported again at their next reading.
		/// </summary>
		private static readonly HashSet<string> _configured = new HashSet<string>();
		private static readonly List<ServiceControllerClient> _clients = new List<ServiceControllerClient>();

		/// <summary>
		/// Whether the service runs; when it does not, every call of a client fails.
		/// </summary>
		public static bool IsRunning { get; set; } = true;

		#region Control surface
		/// <summary>
		/// Puts a device on the network, or replaces what it holds, as reading shows (its times are
		/// replaced by the time of each reading).
		/// </summary>
		public static void PutDevice(DeviceReading reading)
		{
			lock (_lock)
			{
				var key = reading.Info.EthernetAddress.ToMacAddressString();
				_devices[key] = reading;
				_known[key] = reading;
			}
		}

		/// <summary>
		/// Takes a device off the network: scans no longer report it and its polls record it lost.
		/// </summary>
		public static void RemoveDevice(byte[] ethernetAddress)
		{
			lock (_lock)
			{
				_devices.Remove(ethernetAddress.ToMacAddressString());
			}
		}

		/// <summary>
		/// Adds a reading, with its own time, to the device's history.
		/// </summary>
		public static void Record(DeviceReading reading)
		{
			lock (_lock)
			{
				AddHistory(reading.Info.EthernetAddress.ToMacAddressString(), reading);
			}
		}

		/// <summary>
		/// Stops every poll, forgets every device, registration and record, and runs again.
		/// </summary>
		public static void Reset()
		{
			lock (_lock)
			{
				foreach (var timer in _registrations.Values)
				{
					timer.Dispose();
				}
				_registrations.Clear();
				_devices.Clear();
				_known.Clear();
				_history.Clear();
				_configured.Clear();
				IsRunning = true;
			}
		}
		#endregion

		#region Service
		internal static void Attach(ServiceControllerClient client)
		{
			lock (_lock)
			{
				if (!_clients.Contains(client))
				{
					_clients.Add(client);
				}
			}
		}

		internal static LicenseInfo GetLicense()
		{
			return new LicenseInfo(false, null, null, null, null, null, false);
		}

		/// <summary>
		/// Reports every device on the network through DeviceFound, on another thread.
		/// </summary>
		internal static bool Search()
		{
			List<DeviceReading> found;
			lock (_lock)
			{
				var now = DateTime.Now;
				found = _devices.Values.Select(reading => reading.At(now)).ToList();
			}
			Task.Run(() => found.ForEach(reading => Raise(reading, true)));
			return true;
		}

		/// <summary>
		/// Polls the device every intervalSeconds from now on (a new registration replaces the old);
		/// false for a device the service has never seen or of the other kind, or a bad interval.
		/// </summary>
		internal static bool Register(byte[] ethernetAddress, bool isAmc, int intervalSeconds)
		{
			var key = ethernetAddress.ToMacAddressString();
			lock (_lock)
			{
				if (intervalSeconds <= 0 || !_known.TryGetValue(key, out var reading) || (reading is AmcMeshReading) != isAmc)
				{
					return false;
				}
				if (_registrations.TryGetValue(key, out var old))
				{
					old.Dispose();
				}
				var period = TimeSpan.FromSeconds(intervalSeconds);
				_registrations[key] = new Timer(state => Read(key), null, period, period);
				return true;
			}
		}

		/// <summary>
		/// Reads a device once, as a poll does, reporting it through StatusReceived on another
		/// thread; false for a device the service has never seen or of the other kind.
		/// </summary>
		internal static bool Request(byte[] ethernetAddress, bool isAmc)
		{
			var key = ethernetAddress.ToMacAddressString();
			lock (_lock)
			{
				if (!_known.TryGetValue(key, out var reading) || (reading is AmcMeshReading) != isAmc)
				{
					return false;
				}
			}
			Task.Run(() => Read(key));
			return true;
		}

		internal static bool NotifyConfigured(byte[] ethernetAddress)
		{
			var key = ethernetAddress.ToMacAddressString();
			lock (_lock)
			{
				if (!_known.ContainsKey(key))
				{
					return false;
				}
				_configured.Add(key);
				return true;
			}
		}

		/// <summary>
		/// The device's records from from to to, oldest first.
		/// </summary>
		internal static IList<T> History<T>(byte[] ethernetAddress, DateTime from, DateTime to) where T : DeviceReading
		{
			lock (_lock)
			{
				if (!_history.TryGetValue(ethernetAddress.ToMacAddressString(), out var records))
				{
					return new List<T>();
				}
				return records.OfType<T>().Where(r => r.Info.GetTime >= from && r.Info.GetTime <= to).ToList();
			}
		}

		/// <summary>
		/// One reading of a device: what it holds now, or a lost record when it is gone; kept in its
		/// history and reported.
		/// </summary>
		private static void Read(string key)
		{
			DeviceReading reading;
			bool reportInfo;
			lock (_lock)
			{
				var now = DateTime.Now;
				if (_devices.TryGetValue(key, out var current))
				{
					reading = current.At(now);
				}
				else if (_known.TryGetValue(key, out var last))
				{
					reading = last.Unanswered(now, DeviceState.Lost);
				}
				else
				{
					return;
				}
				AddHistory(key, reading);
				reportInfo = reading.Info.State == DeviceState.Found && _configured.Remove(key);
			}
			if (reportInfo)
			{
				Raise(reading, true);
			}
			Raise(reading, false);
		}

		private static void AddHistory(string key, DeviceReading reading)
		{
			if (!_history.TryGetValue(key, out var records))
			{
				_history[key] = records = new List<DeviceReading>();
			}
			records.Add(reading);
			records.Sort((a, b) => a.Info.GetTime.CompareTo(b.Info.GetTime));
		}

		/// <summary>
		/// Reports a reading to every client: as a found device, or as a status.
		/// </summary>
		private static void Raise(DeviceReading reading, bool asFound)
		{
			List<ServiceControllerClient> clients;
			lock (_lock)
			{
				clients = _clients.ToList();
			}
			foreach (var client in clients)
			{
				if (asFound)
				{
					client.OnDeviceFound(reading);
				}
				else
				{
					client.OnStatusReceived(reading);
				}
			}
		}
		#endregion
	}
}
