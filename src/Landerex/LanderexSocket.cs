/*
 * Wraps a native socket handle and re-raises receive and library notifications as .NET events,
 * with this wrapper as the sender.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Garlatix.Landerex
{
	public class LanderexSocket
	{
		public IntPtr SocketHandle { get; private set; }
		public event LanderexReceiveEventHandler Received;
		public event LanderexLibraryEventHandler Notificated;

		public LanderexSocket(IntPtr sock)
		{
			this.SocketHandle = sock;
		}

		private LanderexSocket()
		{
		}

		/// <summary>
		/// The incoming sender is ignored, and the call does nothing when there are no subscribers.
		/// </summary>
		public void OnReceived(object sender, LanderexReceiveEventArgs args)
		{
			if (Received != null)
			{
				Received(this, args);
			}
		}

		public void OnNotificated(object sender, LanderexLibraryEventArgs args)
		{
			if (Notificated != null)
			{
				Notificated(this, args);
			}
		}
	}
}
