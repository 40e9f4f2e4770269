/*
 * Defines the identifiers and payload records used in tag-based requests and replies.
 * LanderexTagsId packs a tag number and an interface index into one UInt32, and LanderexConfId
 * holds a six-byte setting ID. LanderexConfigData pairs a setting ID with a value and serializes
 * the pair, and LanderexSetData joins those serialized settings for each tag. The context-data
 * classes describe the allowed range or form of each setting type, while LanderexGetData and
 * LanderexTagBase carry reply data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace Garlatix.Landerex
{
	public class LanderexTagsId
	{
		private UInt32 _tagsData;
		/// <summary>
		/// タグデータ.
		/// </summary>
		public UInt32 TagsData
		{
			get { return _tagsData; }
		}

		/// <summary>
		/// ifIndex.
		/// </summary>
		public byte TagsIfIndex
		{
			// The low byte is the ifIndex and the upper 24 bits are the tag ID, so 0x00012302
			// yields ifIndex 0x02 and TagsId 0x123.
			get { return (byte)(_tagsData & 0xFF); }
		}

		/// <summary>
		/// タグID.
		/// </summary>
		public UInt32 TagsId
		{
			get { return _tagsData >> 8; }
		}

		public LanderexTagsId(UInt32 tagsData)
		{
			this._tagsData = tagsData;
		}

		public LanderexTagsId(UInt32 tagsId, byte ifIndex)
		{
			// Only the low 24 bits of tagsId survive the shift; tagsId 0x123 with ifIndex 2 packs
			// to 0x12302.
			this._tagsData = tagsId << 8 | ifIndex;
		}

		private LanderexTagsId()
		{
		}
	}

	public class LanderexConfId
	{
		/// <summary>
		/// Six bytes: the option at index 0 and group, item and index at 3 to 5. The field and
		/// UInt32 constructors leave bytes 1 and 2 zero.
		/// </summary>
		private byte[] _confId;

		/// <summary>
		/// 設定ID.
		/// </summary>
		public UInt32 ConfId
		{
			// Reads bytes 2 through 5 as a big-endian Int32, so group 0x01, item 0x02 and index
			// 0x03 (with byte 2 zero) give 0x00010203.
			get { return (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(_confId, 2)); }
		}
		/// <summary>
		/// オプション.
		/// </summary>
		public byte Option
		{
			get { return _confId[0]; }
		}

		public byte[] RawData
		{
			get { return _confId; }
		}

		public LanderexConfId(byte[] confId)
		{
			if (confId == null || confId.Length != 6)
			{
				throw new ArgumentException("confId が異常です。", "confId");
			}
			// The caller's array is kept, not copied, so later writes to it change this ID, and
			// RawData exposes that same array.
			_confId = confId;
		}

		public LanderexConfId(byte option, byte group, byte item, byte idx)
		{
			this._confId = new byte[6];
			this._confId[0] = option;
			this._confId[3] = group;
			this._confId[4] = item;
			this._confId[5] = idx;
		}

		public LanderexConfId(UInt32 confId, byte option = 0)
		{
			this._confId = new byte[6];
			this._confId[0] = option;
			// Writes the low three bytes of confId big-endian into indexes 5, 4 and 3, dropping
			// the top byte, so 0x010203 gives group 0x01, item 0x02 and index 0x03.
			for (int i = 0; i < 3; i++)
			{
				this._confId[5 - i] = (byte)((confId >> (8 * i)) & 0xFF);
			}
		}

		public LanderexConfId()
		{
		}

		public override string ToString()
		{
			return string.Format("0x{0:X2}{1:X2}{2:X2}", _confId[3], _confId[4], _confId[5]);
		}
	}

	/// <summary>
	/// 設定応答クラス.
	/// </summary>
	public class LanderexConfigData
	{
		private byte[] _data;
		/// <summary>
		/// Set only by the int and short constructors. Their BitConverter bytes are in machine
		/// order and are swapped to network order during serialization.
		/// </summary>
		private bool _needConvertByteOrder;

		public LanderexConfId ConfId { get; private set; }

		public UInt16 DataLength
		{
			get { return (UInt16)((_data != null) ? _data.Length : 0); }
		}

		public Byte[] Data { get { return _data; } }

		private LanderexConfigData(LanderexConfId confId, bool needConvertByteOrder)
		{
			this.ConfId = confId;
			this._needConvertByteOrder = needConvertByteOrder;
		}

		public LanderexConfigData(LanderexConfId confId, Byte[] data)
			: this(confId, false)
		{
			this._data = data;
		}

		public LanderexConfigData(LanderexConfId confId, string data)
			: this(confId, false)
		{
			// Stores UTF-8 bytes with no terminator, so "ab" gives a DataLength of 2.
			this._data = Encoding.UTF8.GetBytes(data);
		}

		public LanderexConfigData(LanderexConfId confId, int data)
			: this(confId, true)
		{
			this._data = BitConverter.GetBytes(data);
		}

		public LanderexConfigData(LanderexConfId confId, short data)
			: this(confId, true)
		{
			this._data = BitConverter.GetBytes(data);
		}

		public LanderexConfigData(LanderexConfId confId, Byte data)
			: this(confId, false)
		{
			this._data = new byte[1];
			this._data[0] = data;
		}

		public byte[] GetBinaryBytes()
		{
			// Each record is a 6-byte ID, a 2-byte length and then the data, hence the 8 extra
			// bytes. A null or empty value still yields the 8-byte header with length 0.
			byte[] command = new byte[8 + DataLength];
			int cur = 0;

			// 設定ID.
			Array.Copy(ConfId.RawData, command, 6);
			cur += 6;
			// 設定長(ネットワークバイトオーダで格納).
			Array.Copy(System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)DataLength)), 0, command, cur, sizeof(UInt16));
			cur += sizeof(UInt16);
			// 設定データ.
			if (DataLength > 0)
			{
				if (_needConvertByteOrder)
				{
					// Only 2- and 4-byte values arrive here, from the short and int constructors;
					// an int of 300 goes out as 00 00 01 2C.
					if (_data.Length == 2)
					{
						Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt16(_data, 0))), 0, command, cur, 2);
					}
					else if (_data.Length == 4)
					{
						Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(_data, 0))), 0, command, cur, 4);
					}
				}
				else
				{
					Array.Copy(_data, 0, command, cur, DataLength);
				}
			}

			return command;
		}
	}

	public abstract class LanderexContextData
	{
		public LanderexConfId ConfId { get; private set; }
		public LanderexDefines.ConfigType Type { get; private set; }
		protected LanderexContextData(LanderexConfId confId, LanderexDefines.ConfigType type)
		{
			this.ConfId = confId;
			this.Type = type;
		}

		private LanderexContextData()
		{
		}
	}

	public class LanderexNumberContextData : LanderexContextData
	{
		public int MaxValue { get; private set; }
		public int MinValue { get; private set; }

		public LanderexNumberContextData(LanderexConfId confId, int max, int min)
			: base(confId, LanderexDefines.ConfigType.Number)
		{
			this.MaxValue = max;
			this.MinValue = min;
		}
	}

	public class LanderexStringContextData : LanderexContextData
	{
		public UInt16 MaxLength { get; private set; }
		public UInt16 MinLength { get; private set; }

		public LanderexStringContextData(LanderexConfId confId, UInt16 max, UInt16 min)
			: base(confId, LanderexDefines.ConfigType.String)
		{
			this.MaxLength = max;
			this.MinLength = min;
		}
	}

	public class LanderexPasswordContextData : LanderexStringContextData
	{
		/// <summary>
		/// Goes through the String context constructor, so its Type is ConfigType.String rather
		/// than Password; only the runtime class tells the two apart.
		/// </summary>
		public LanderexPasswordContextData(LanderexConfId confId, UInt16 max, UInt16 min)
			: base(confId, max, min)
		{
		}
	}

	public class LanderexEnumContextData : LanderexContextData
	{
		public UInt64 Bitmask { get; private set; }

		public LanderexEnumContextData(LanderexConfId confId, UInt64 bitMask)
			: base(confId, LanderexDefines.ConfigType.Enum)
		{
			this.Bitmask = bitMask;
		}
	}

	public class LanderexListContextData : LanderexContextData
	{
		private List<string> _listData;
		public List<string> ListData { get { return _listData; } }

		public LanderexListContextData(LanderexConfId confId, string[] list)
			: base(confId, LanderexDefines.ConfigType.List)
		{
			// The array is copied into a new list, and null gives an empty list. ListData returns
			// that live list, so callers can change it.
			this._listData = new List<string>();
			if (list != null)
			{
				_listData.AddRange(list);
			}
		}
	}

	public class LanderexFileContextData : LanderexContextData
	{
		public UInt64 MaxSize { get; private set; }

		public LanderexFileContextData(LanderexConfId confId, UInt64 maxSize)
			: base(confId, LanderexDefines.ConfigType.File)
		{
			this.MaxSize = maxSize;
		}
	}

	public class LanderexIpv4ContextData : LanderexContextData
	{
		public LanderexIpv4ContextData(LanderexConfId confId)
			: base(confId, LanderexDefines.ConfigType.IPv4)
		{ }
	}

	public class LanderexIpv6ContextData : LanderexContextData
	{
		public LanderexIpv6ContextData(LanderexConfId confId)
			: base(confId, LanderexDefines.ConfigType.IPv6)
		{ }
	}

	public class LanderexEthContextData : LanderexContextData
	{
		public LanderexEthContextData(LanderexConfId confId)
			: base(confId, LanderexDefines.ConfigType.EtherAddress)
		{ }
	}

	public class LanderexTagsData
	{
		private byte[] _data;
		public LanderexTagsId TagsId { get; private set; }
		public UInt32 Capability { get; private set; }
		public UInt32 DataSize { get; private set; }

		public byte[] Data { get { return _data; } }

		public LanderexTagsData(LanderexTagsId tagsId, UInt32 capability, UInt32 dataSize, byte[] data)
		{
			this.TagsId = tagsId;
			this.Capability = capability;
			// DataSize is stored as passed and is not checked against the length of data.
			this.DataSize = dataSize;
			this._data = data;
		}

		private LanderexTagsData()
		{
		}
	}

	public class LanderexGetData : LanderexTagsData
	{
		public LanderexTagBase TagData { get; private set; }

		public LanderexGetData(LanderexTagsId tagsId, UInt32 capability, UInt32 dataSize, LanderexTagBase data)
			: base(tagsId, capability, dataSize, data.Data)
		{
			this.TagData = data;
		}

		public LanderexGetData(LanderexTagsId tagsId, UInt32 capability, UInt32 dataSize, Byte[] data)
			: base(tagsId, capability, dataSize, data)
		{
			this.TagData = null;
		}
	}

	/// <summary>
	/// Set request payload of one tag: the wire bytes of its settings, in list order.
	/// </summary>
	public class LanderexSetData : LanderexTagsData
	{
		private List<LanderexConfigData> _configs;

		public IList<LanderexConfigData> ConfigList { get { return _configs; } }

		public LanderexSetData(LanderexTagsId tagsId, IEnumerable<LanderexConfigData> configs)
			: this(tagsId, new List<LanderexConfigData>(configs))
		{
		}

		private LanderexSetData(LanderexTagsId tagsId, List<LanderexConfigData> configs)
			: base(tagsId, 0, (UInt32)configs.Sum(config => 8 + config.DataLength), null)
		{
			this._configs = configs;
		}

		/// <summary>
		/// Each setting as GetBinaryBytes lays it out (6-byte ID, 2-byte big-endian length, data),
		/// joined in list order; its length equals DataSize.
		/// </summary>
		public byte[] GetBinaryData()
		{
			return _configs.SelectMany(config => config.GetBinaryBytes()).ToArray();
		}
	}

	public abstract class LanderexTagBase
	{
		private byte[] _data;
		public LanderexTagsId TagsId { get; private set; }

		public byte[] Data { get { return _data; } }

		protected LanderexTagBase(LanderexTagsId tagsId, byte[] data)
		{
			this.TagsId = tagsId;
			// Keeps the given array itself, which LanderexGetData passes to its base as Data.
			this._data = data;
		}
	}
}
