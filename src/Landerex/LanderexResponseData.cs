/*
 * Models decoded replies to Get, Query, Control, Set and Auth commands. LanderexResponseData holds
 * the header fields and splits the raw command byte into a command code and option bits. It also
 * keeps one command-specific body derived from LanderexCommandResponseBase and hands it back
 * through a typed accessor only when the decoded command matches. Each body's Size is its entry
 * count, and its Option is the device's response code for Control, Set and Auth bodies and 0 for
 * Get and Query bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garlatix.Landerex
{
	public abstract class LanderexCommandResponseBase
	{
		public uint Size { get; private set; }
		public uint Option { get; private set; }

		protected LanderexCommandResponseBase(uint size, uint option)
		{
			this.Size = size;
			this.Option = option;
		}

		private LanderexCommandResponseBase()
		{
		}
	}

	public class LanderexGetResponse : LanderexCommandResponseBase
	{
		private List<LanderexGetData> _data;

		public IList<LanderexGetData> TagsDataList
		{
			get { return _data; }
		}

		/// <summary>
		/// tagsDatas must not be null because its Count is read in the base call; the list is
		/// stored as given, not copied.
		/// </summary>
		public LanderexGetResponse(List<LanderexGetData> tagsDatas)
			: base((UInt32)(tagsDatas.Count), 0)
		{
			this._data = tagsDatas;
		}
	}

	public class LanderexQueryResponse : LanderexCommandResponseBase
	{
		private List<LanderexTagsId> _tagsList;

		public IList<LanderexTagsId> TagsList
		{
			get { return _tagsList; }
		}

		public LanderexQueryResponse(List<LanderexTagsId> tagsList)
			: base((UInt32)(tagsList.Count), 0)
		{
			this._tagsList = tagsList;
		}
	}

	public class LanderexControlResponseData : LanderexGetData
	{
		public LanderexDefines.TagsErrorCode TagsErrorCode { get; private set; }

		public LanderexControlResponseData(LanderexTagsId tagsId, UInt32 capability, UInt32 dataSize, UInt16 tagsErr, LanderexTagBase tagData)
			: base(tagsId, capability, dataSize, tagData)
		{
			// A tagsErr value not named in TagsErrorCode becomes Success: 0x0302 maps to
			// InvalidCheckSum, while 0x0999 maps to Success. Enum.IsDefined accepts the UInt16
			// because it matches the enum's ushort base type.
			if (Enum.IsDefined(typeof(LanderexDefines.TagsErrorCode), tagsErr))
			{
				this.TagsErrorCode = (LanderexDefines.TagsErrorCode)Enum.Parse(typeof(LanderexDefines.TagsErrorCode), tagsErr.ToString());
			}
			else
			{
				this.TagsErrorCode = LanderexDefines.TagsErrorCode.Success;
			}
		}

		public LanderexControlResponseData(LanderexTagsId tagsId, UInt32 capability, UInt32 dataSize, UInt16 tagsErr, Byte[] tagData)
			: base(tagsId, capability, dataSize, tagData)
		{
			// Uses the same code mapping as the other constructor, but keeps raw bytes without a
			// parsed tag object, so TagData is null.
			if (Enum.IsDefined(typeof(LanderexDefines.TagsErrorCode), tagsErr))
			{
				this.TagsErrorCode = (LanderexDefines.TagsErrorCode)Enum.Parse(typeof(LanderexDefines.TagsErrorCode), tagsErr.ToString());
			}
			else
			{
				this.TagsErrorCode = LanderexDefines.TagsErrorCode.Success;
			}
		}
	}

	public class LanderexControlResponse : LanderexCommandResponseBase
	{
		List<LanderexControlResponseData> _tagsList;

		public LanderexDefines.ResponseErrorCode ResponseCode
		{
			get
			{
				// Option is a uint, which matches ResponseErrorCode's base type as Enum.IsDefined
				// requires. Codes outside the enum read as Success: 0x0202 gives DecodeFailed, but
				// 0x0999 gives Success.
				if (Enum.IsDefined(typeof(LanderexDefines.ResponseErrorCode), Option))
				{
					return (LanderexDefines.ResponseErrorCode)Enum.Parse(typeof(LanderexDefines.ResponseErrorCode), Option.ToString());
				}
				return LanderexDefines.ResponseErrorCode.Success;
			}
		}

		public IList<LanderexControlResponseData> TagsList
		{
			get { return _tagsList; }
		}

		/// <summary>
		/// A null list is accepted; Size then becomes 0 and TagsList returns null.
		/// </summary>
		public LanderexControlResponse(List<LanderexControlResponseData> tagsList, UInt32 responseCode)
			: base((UInt32)(tagsList != null ? tagsList.Count : 0), responseCode)
		{
			this._tagsList = tagsList;
		}
	}

	public class LanderexSetResponseData
	{
		public struct LanderexConfErrorData
		{
			public LanderexConfId confId;
			public LanderexDefines.ConfigErrorCode errCode;
		}

		private List<LanderexConfErrorData> _confData;

		public LanderexTagsId TagsId { get; private set; }
		public LanderexDefines.TagsErrorCode TagsErrorCode { get; private set; }

		public int ConfErrorCount
		{
			get { return _confData.Count; }
		}

		public IList<LanderexConfErrorData> ConfData
		{
			get { return _confData; }
		}

		/// <summary>
		/// errData must not be null, because the List constructor throws ArgumentNullException on
		/// null. It is copied, so later changes to the source do not show here. tagsErr uses the
		/// same unknown-to-Success mapping as the control data.
		/// </summary>
		public LanderexSetResponseData(LanderexTagsId tagsId, UInt16 tagsErr, IEnumerable<LanderexConfErrorData> errData)
		{
			this.TagsId = tagsId;
			if (Enum.IsDefined(typeof(LanderexDefines.TagsErrorCode), tagsErr))
			{
				this.TagsErrorCode = (LanderexDefines.TagsErrorCode)Enum.Parse(typeof(LanderexDefines.TagsErrorCode), tagsErr.ToString());
			}
			else
			{
				this.TagsErrorCode = LanderexDefines.TagsErrorCode.Success;
			}
			_confData = new List<LanderexConfErrorData>(errData);
		}

		private LanderexSetResponseData()
		{
		}
	}

	public class LanderexSetResponse : LanderexCommandResponseBase
	{
		private List<LanderexSetResponseData> _tagsData;
		public LanderexDefines.ResponseErrorCode ResponseCode
		{
			get
			{
				if (Enum.IsDefined(typeof(LanderexDefines.ResponseErrorCode), Option))
				{
					return (LanderexDefines.ResponseErrorCode)Enum.Parse(typeof(LanderexDefines.ResponseErrorCode), Option.ToString());
				}
				return LanderexDefines.ResponseErrorCode.Success;
			}
		}

		public IList<LanderexSetResponseData> TagsSetData
		{
			get { return _tagsData; }
		}

		public LanderexSetResponse(List<LanderexSetResponseData> tagsList, UInt32 responseCode)
			: base((UInt32)(tagsList != null ? tagsList.Count : 0), responseCode)
		{
			this._tagsData = tagsList;
		}
	}

	/// <summary>
	/// Adds nothing to LanderexSetResponse, so an Auth body can be used wherever a
	/// LanderexSetResponse is expected.
	/// </summary>
	public class LanderexAuthResponse : LanderexSetResponse
	{
		public LanderexAuthResponse(List<LanderexSetResponseData> tagsList, UInt32 responseCode)
			: base(tagsList, responseCode)
		{
		}
	}

	public class LanderexResponseData
	{
		private byte[] _hostId = new byte[6];
		private byte[] _cmdParam = new byte[2];
		private LanderexCommandResponseBase _data;

		public LanderexSocket Socket { get; private set; }

		public UInt32 DeviceIp { get; private set; }

		public byte[] HostId { get { return _hostId; } }

		public UInt16 VID { get; private set; }
		public UInt16 Hash { get; private set; }
		public byte Slot { get; private set; }
		public LanderexDefines.Command Command { get; private set; }

		/// <summary>
		/// Any code above ResponseMask (0x10) has 0x10 subtracted, so GetResponse (0x13) becomes
		/// Get (3). ResponseMask itself and request codes pass through unchanged.
		/// </summary>
		public LanderexDefines.Command CommandType { get { return (Command > LanderexDefines.Command.ResponseMask) ? (LanderexDefines.Command)(Command - LanderexDefines.Command.ResponseMask) : Command; } }

		public LanderexDefines.OptionInfo OptionInfo { get; private set; }

		public byte[] CommandParam { get { return _cmdParam; } }

		public LanderexGetResponse GetResponse
		{
			get
			{
				// Each typed accessor returns the body only when CommandType matches and returns
				// null otherwise. If the stored body is of a different class than the command
				// implies, the cast throws InvalidCastException.
				return (CommandType == LanderexDefines.Command.Get) ? (LanderexGetResponse)_data : null;
			}
		}

		public LanderexQueryResponse QueryResponse
		{
			get
			{
				return (CommandType == LanderexDefines.Command.Query) ? (LanderexQueryResponse)_data : null;
			}
		}

		public LanderexControlResponse ControlResponse
		{
			get
			{
				return (CommandType == LanderexDefines.Command.Control) ? (LanderexControlResponse)_data : null;
			}
		}

		public LanderexSetResponse SetResponse
		{
			get
			{
				return (CommandType == LanderexDefines.Command.Set) ? (LanderexSetResponse)_data : null;
			}
		}

		public LanderexAuthResponse AuthResponse
		{
			get
			{
				return (CommandType == LanderexDefines.Command.Auth) ? (LanderexAuthResponse)_data : null;
			}
		}

		public uint Size
		{
			get { return (_data == null) ? 0 : _data.Size; }
		}

		public LanderexResponseData(LanderexSocket sock, UInt32 ip, byte[] hostId, UInt16 vid, UInt16 hash, byte slot, byte cmd, byte[] param, LanderexCommandResponseBase data)
		{
			this.Socket = sock;
			this.DeviceIp = ip;
			// hostId and param are copied into this instance's own 6- and 2-byte arrays, so
			// callers may reuse their buffers. hostId needs at least 6 bytes and param at least 2,
			// or Array.Copy throws.
			Array.Copy(hostId, this._hostId, 6);
			this.VID = vid;
			this.Hash = hash;
			this.Slot = slot;

			// The command byte keeps the command in its low 5 bits and the option flags in its top
			// 3. For example, cmd 0x33 gives code 0x13 (GetResponse) and option bits 0x20
			// (HostEnc).
			byte commandCode = (byte)(cmd & 0x1F);
			byte optionBits = (byte)(cmd & 0xE0);

			if (Enum.IsDefined(typeof(LanderexDefines.Command), commandCode))
			{
				this.Command = (LanderexDefines.Command)(Enum.Parse(typeof(LanderexDefines.Command), commandCode.ToString()));
			}
			else
			{
				// Codes with no Command member, such as 0x07, become None, and then every typed
				// accessor returns null.
				this.Command = LanderexDefines.Command.None;
			}

			if (Enum.IsDefined(typeof(LanderexDefines.OptionInfo), optionBits))
			{
				this.OptionInfo = (LanderexDefines.OptionInfo)(Enum.Parse(typeof(LanderexDefines.OptionInfo), optionBits.ToString()));
			}
			else
			{
				// Option bits other than 0 and 0x20, such as 0x40, are treated as Default.
				this.OptionInfo = LanderexDefines.OptionInfo.Default;
			}

			Array.Copy(param, this._cmdParam, 2);

			this._data = data;
		}

		private LanderexResponseData()
		{
		}

		public override string ToString()
		{
			// The IP is printed as a single hex number, and each host-ID byte as two uppercase hex
			// digits joined by colons.
			return string.Format("Details:\nCommand:\t[{0}]\nIP Add:\t\t[{1:X}]\nSize:\t\t[{2}]\nHost Id:\t[{3}]"
								, CommandType
								, DeviceIp
								, Size
								, string.Join(":", _hostId.Select(b => b.ToString("X02")).ToArray()));
		}
	}
}
