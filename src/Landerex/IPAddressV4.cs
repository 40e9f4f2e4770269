using System;
using System.Linq;

namespace Garlatix.Landerex
{
	/// <summary>
	/// IPv4 address in the form the Landerex library takes (the four bytes in network order, as
	/// they stand on the wire).
	/// </summary>
	public class IPAddressV4
	{
		public uint Address { get; private set; }

		private IPAddressV4(uint address)
		{
			this.Address = address;
		}

		/// <summary>
		/// Parses dotted decimal text such as "192.168.0.1": exactly four parts of 0 to 255.
		/// </summary>
		public static IPAddressV4 Parse(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			var parts = text.Split('.');
			if (parts.Length != 4 || parts.Any(part => part.Length == 0 || part.Length > 3 || !part.All(char.IsDigit) || !byte.TryParse(part, out _)))
			{
				throw new FormatException("IPv4 アドレスが異常です。");
			}
			return new IPAddressV4(BitConverter.ToUInt32(parts.Select(byte.Parse).ToArray(), 0));
		}
	}

	public static class LanderexAddressExtensions
	{
		/// <summary>
		/// Six bytes as upper-case hex joined by ':', for example "00:1A:FF:01:02:03"; null gives null.
		/// </summary>
		public static string ToMacAddressString(this byte[] address)
		{
			return (address == null) ? null : string.Join(":", address.Select(b => b.ToString("X2")));
		}
	}
}
