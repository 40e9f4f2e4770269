/*
 * Checks the wire-level pieces: the byte layout of a set payload, duplicate handling in a get
 * request, how tag ids are packed, IPv4 parsing and MAC address formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlatix.Landerex;
using Xunit;

namespace Garlatix.MeshMonitor.Tests
{
	public class LanderexTests
	{
		[Fact]
		public void SetPayloadIsEachSettingIdLengthAndDataInOrder()
		{
			var configs = new List<LanderexConfigData>
			{
				new LanderexConfigData(new LanderexConfId(0x010203), "ab"),
				new LanderexConfigData(new LanderexConfId(0x0A0B0C), 0x01020304),
			};
			var set = new LanderexSetData(new LanderexTagsId(0x30AC01, 2), configs);

			// Each setting is four bytes of id (the 24-bit id with a zero top byte), then two
			// bytes of length, then the data. "ab" is two bytes with no NUL, and the int is four
			// bytes, high byte first.
			var expected = new byte[]
			{
				0, 0, 0, 0x01, 0x02, 0x03, 0x00, 0x02, (byte)'a', (byte)'b',
				0, 0, 0, 0x0A, 0x0B, 0x0C, 0x00, 0x04, 0x01, 0x02, 0x03, 0x04,
			};
			Assert.Equal(expected, set.GetBinaryData());
			Assert.Equal((uint)expected.Length, set.DataSize);
			// Tag 0x30AC01 on interface 2 packs as 0x30AC0102.
			Assert.Equal(0x30AC0102u, set.TagsId.TagsData);
		}


		[Fact]
		public void GetRequestDropsARepeatedTagOnTheSameInterfaceOnly()
		{
			// Duplicates match on both tag and interface: the repeat on interface 0 is dropped,
			// the entry on interface 1 is kept, and Remove takes out the interface-0 entry only.
			var request = new LanderexGetRequest(null);
			request.Add(new LanderexTagsId(0x101202, 0));
			request.Add(new LanderexTagsId(0x101202, 0));
			request.Add(new LanderexTagsId(0x101202, 1));
			Assert.Equal(2, request.Count);

			request.Remove(new LanderexTagsId(0x101202, 0));
			Assert.Equal(0x10120201u, request.TagsIdList.Single().TagsData);
		}

		[Fact]
		public void TagIdPacksTheTagAboveTheInterfaceIndex()
		{
			var id = new LanderexTagsId(0x30A204, 0x05);
			Assert.Equal(0x30A20405u, id.TagsData);
			Assert.Equal(0x30A204u, id.TagsId);
			Assert.Equal(0x05, id.TagsIfIndex);
			// Bits above 24 are shifted out.
			Assert.Equal(0x34567801u, new LanderexTagsId(0x12345678, 1).TagsData);
		}

		[Fact]
		public void IPv4AddressIsTheFourBytesInNetworkOrder()
		{
			// BitConverter reads in machine order, so equality means Address holds the bytes 192,
			// 168, 0, 1 in that memory order.
			Assert.Equal(BitConverter.ToUInt32(new byte[] { 192, 168, 0, 1 }, 0), IPAddressV4.Parse("192.168.0.1").Address);
		}

		[Fact]
		public void IPv4ParseRejectsWhatIsNotFourByteParts()
		{
			foreach (var text in new[] { "192.168.0", "192.168.0.256", "192.168..1", "a.b.c.d" })
			{
				Assert.Throws<FormatException>(() => IPAddressV4.Parse(text));
			}
			Assert.Throws<ArgumentNullException>(() => IPAddressV4.Parse(null));
		}

		[Fact]
		public void MacAddressIsUpperCaseHexJoinedByColons()
		{
			Assert.Equal("00:1A:FF:01:02:0B", new byte[] { 0x00, 0x1A, 0xFF, 0x01, 0x02, 0x0B }.ToMacAddressString());
			Assert.Null(((byte[])null).ToMacAddressString());
		}
	}
}
