/*
 * Builds LANDEREX configuration entries and get requests from fixed tag ids, and converts between
 * plain values and the byte forms these messages use. Each config builder pairs one id with index
 * 0x00 and passes the value through. String values first get a trailing NUL from
 * Get_StringWithNull. The get-request builders bundle fixed tag lists, some indexed by the
 * caller's interface index. The array helpers write integers high byte first, and
 * ByteArraytoString and ByteArraytoInt read response bytes back the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// Builds LANDEREX configuration entries and get requests from plain values.
	/// </summary>
	class DeviceSetting
	{
		#region core
		public static LanderexConfigData Get_ConfData_HostName(string hostName)
		{
			// The name is sent NUL-terminated; a name that already ends in NUL is passed on
			// unchanged, so no second terminator is added.
			return new LanderexConfigData(new LanderexConfId(0x00010101, 0x00), DeviceSetting.Get_StringWithNull(hostName));
		}
		public static LanderexConfigData Get_ConfData_SystemName(string systemName)
		{
			return new LanderexConfigData(new LanderexConfId(0x00010101, 0x00), DeviceSetting.Get_StringWithNull(systemName));
		}
		#endregion
		#region deviceparams
		public static LanderexConfigData Get_ConfData_AccessPoint(int accessPoint)
		{
			return new LanderexConfigData(new LanderexConfId(0x00010201, 0x00), accessPoint);
		}
		public static LanderexConfigData Get_ConfData_Refresh(int refresh)
		{
			return new LanderexConfigData(new LanderexConfId(0x00030201, 0x00), refresh);
		}
		public static LanderexConfigData Get_ConfData_RefreshInterval(int interval)
		{
			return new LanderexConfigData(new LanderexConfId(0x00030401, 0x00), interval);
		}
		public static LanderexConfigData Get_ConfData_RefreshType(int refreshType)
		{
			return new LanderexConfigData(new LanderexConfId(0x00030301, 0x00), refreshType);
		}
		public static LanderexConfigData Get_ConfData_LoopAvoid(int loopAvoid)
		{
			return new LanderexConfigData(new LanderexConfId(0x00030501, 0x00), loopAvoid);
		}
        #endregion
        #region mobileparams
        public static LanderexConfigData Get_ConfData_RefreshMobile(int refresh)
        {
            return new LanderexConfigData(new LanderexConfId(0x00030201, 0x00), refresh);
        }
        public static LanderexConfigData Get_ConfData_RefreshIntervalMobile(int interval)
        {
            return new LanderexConfigData(new LanderexConfId(0x00030401, 0x00), interval);
        }
        public static LanderexConfigData Get_ConfData_RefreshTypeMobile(int refreshType)
        {
            return new LanderexConfigData(new LanderexConfId(0x00030301, 0x00), refreshType);
        }
        #endregion

        /// <summary>
        /// BitConverter gives bytes in host order and the array is then reversed, so on a
        /// little-endian host the highest byte comes first: 1 gives {0,0,0,1}.
        /// </summary>
        public static byte[] Get_ArrayFromInt(int value)
		{
			byte[] arr = BitConverter.GetBytes(value);
			Array.Reverse(arr);
			return arr;
		}
		public static byte[] Get_ArrayFromUint(uint value)
		{
			byte[] arr = BitConverter.GetBytes(value);
			Array.Reverse(arr);
			return arr;
		}
		public static byte[] Get_ArrayFromString(string str)
		{
			// One NUL is added, and only when missing, so "ab" becomes the three bytes 'a','b',0;
			// a null string throws here. ASCII encoding turns any character above 0x7F into '?'.
			if(!str.EndsWith("\0"))
			{
				str += "\0";
			}

			return System.Text.Encoding.ASCII.GetBytes(str);
		}
		public static string Get_StringWithNull(string str)
		{
			if(str.EndsWith("\0"))
			{
				return str;
			}

			return str + "\0";
		}

		public static LanderexGetRequest GetRequestData(byte IFIndex)
		{
			// The first tag always uses index 0x00; the other two take the caller's interface
			// index.
			return new LanderexGetRequest(
				new List<LanderexTagsId>
				{
					new LanderexTagsId(0x00103C01, 0x00),
  					new LanderexTagsId(0x0030AC01, IFIndex),
					new LanderexTagsId(0x0030AA01, IFIndex),
				});
		}

        public static LanderexGetRequest GetRequestMobileInfo()
        {
            return new LanderexGetRequest(
                new List<LanderexTagsId>
                {
                    new LanderexTagsId(0x0030A204, 0x00),
                    new LanderexTagsId(0x0030AC02, 0x00),
                    new LanderexTagsId(0x0030AA02, 0x00),
                });
        }

        public static LanderexGetRequest GetRequestMobileData(byte IFIndex)
        {
            // Two tags use index 0x00, two use the fixed index 0xff, and the last two use the
            // given interface index.
            return new LanderexGetRequest(
                new List<LanderexTagsId>
                {
                    new LanderexTagsId(0x00308A01, 0x00),
                    new LanderexTagsId(0x00308C01, 0x00),
                    new LanderexTagsId(0x00202C01, 0xff),
                    new LanderexTagsId(0x00202A01, 0xff),
					new LanderexTagsId(0x0030AC02, IFIndex),
                    new LanderexTagsId(0x0030AA02, IFIndex),
                });
        }

        /// <summary>
        /// Each byte becomes the char of the same code, so 0x41 0x42 0x00 gives "AB". Only one
        /// trailing NUL is dropped, and an empty array gives an empty string.
        /// </summary>
        public static string ByteArraytoString(byte[] data)
		{
			string result = "";
			foreach(byte tmp in data)
			{
				//ascii決め打ち
				result += ((char)tmp).ToString();
			}
			if(result.EndsWith("\0"))
			{
				result = result.Remove(result.Length - 1, 1);
			}
			return result;
		}
		/// <summary>
		/// Reads bytes highest first. An empty array gives 0 and one byte gives 0 to 255 unsigned.
		/// From four bytes up the last four count: {9,0,0,1,2} is reversed to {2,1,0,0,9} and read
		/// as 0x0102 = 258 on a little-endian host.
		/// </summary>
		public static int ByteArraytoInt(byte[] data)
		{
			if(data.Length == 0)
			{
				return 0;
			}
			else
			if(data.Length == 1)
			{
				return data[0];
			}
			else
			{
				byte[] reversed = new byte[data.Length];
				data.CopyTo(reversed, 0);
				Array.Reverse(reversed);
				return BitConverter.ToInt32(reversed, 0);
			}
		}
	}
}
