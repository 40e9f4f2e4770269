using System;

namespace Garlatix.Landerex
{
	/// <summary>
	/// 受信イベントのハンドラ.
	/// </summary>
	public delegate void LanderexReceiveEventHandler(object sender, LanderexReceiveEventArgs e);

	/// <summary>
	/// ライブラリイベントのハンドラ.
	/// </summary>
	public delegate void LanderexLibraryEventHandler(object sender, LanderexLibraryEventArgs e);

	/// <summary>
	/// 受信イベントの引数.
	/// </summary>
	public class LanderexReceiveEventArgs : EventArgs
	{
		public LanderexResponseData Response { get; private set; }

		/// <summary>
		/// The request command that the response answers (ResponseMask removed), for example Get for
		/// a GetResponse.
		/// </summary>
		public LanderexDefines.Command Command
		{
			get { return Response.CommandType; }
		}

		public LanderexReceiveEventArgs(LanderexResponseData response)
		{
			this.Response = response;
		}
	}

	/// <summary>
	/// ライブラリイベントの引数.
	/// </summary>
	public class LanderexLibraryEventArgs : EventArgs
	{
		public LanderexDefines.EventCode EventCode { get; private set; }

		public LanderexEventData EventData { get; private set; }

		public LanderexLibraryEventArgs(LanderexDefines.EventCode code, LanderexEventData eventData)
		{
			this.EventCode = code;
			this.EventData = eventData;
		}
	}
}
