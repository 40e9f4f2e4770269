using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;

namespace Garlatix.Landerex
{
	/// <summary>
	/// Protocol constants, enums and small value types shared by the request, response and event
	/// classes; enum widths match the field widths they are parsed from.
	/// </summary>
	public static class LanderexDefines
	{
		/// <summary>
		/// ステータス情報IFインデックス.
		/// </summary>
		public const byte IfIndexSystem = 0;
		/// <summary>
		/// 全IFに対する命令.
		/// </summary>
		public const byte IfIndexWildcard = 255;

		/// <summary>
		/// タグIDの名前の文字列最大値.
		/// </summary>
		public const int TagsDataNameMax = 66 - 1;

		/// <summary>
		/// TagsDataのSSID最大値.
		/// </summary>
		public const int TagsDataSsidMax = 32 + 1;

		/// <summary>
		/// TagsDataのMeshID最大値.
		/// </summary>
		public const int TagsDataMeshIdMax = 32 + 1;

		/// <summary>
		/// TagsDataの国情報最大値
		/// </summary>
		public const int TagsDataCodeMax = 2 + 1;

		/// <summary>
		/// TagsDataのInfo最大値
		/// </summary>
		public const int TagsDataInfoSize = 128 + 1;

		/// <summary>
		/// TagDataのVersion最大値
		/// </summary>
		public const int TagsDataBootVerSize = 15 + 1;

		/// <summary>
		/// TagDataのUrlSuffix最大値
		/// </summary>
		public const int TagsDataUrlSuffixSize = 128 + 1;

		/// <summary>
		/// TagDataのCpu最大値
		/// </summary>
		public const int TagsDataCpuMax = 32;

		/// <summary>
		/// Converts a nullable value to enum T: null gives defaultValue, a defined value is
		/// returned as its named member, and an undefined value is kept only if T renders it as a
		/// name, which can happen for a combination of [Flags] members.
		/// </summary>
		public static T ToEnumValue<T, S>(this S? value, T defaultValue)
			where S:struct
		{
			// Enum.IsDefined throws when the value's underlying type differs from T's, so S must
			// match T's underlying type (for example ushort for EventCode).
			if (value.HasValue && Enum.IsDefined(typeof(T), value.Value))
			{
				// Parse by string so the result is typed as T without a compile-time constraint on
				// T.
				return (T)Enum.Parse(typeof(T), value.Value.ToString());
			}
			else if (value.HasValue)
			{
				// dynamic defers the numeric-to-enum conversion to run time, because a generic T
				// cannot be cast from S directly.
				var enumVal = (T)(dynamic)value.Value;
				decimal outVal;
				// An undefined value that ToString renders as digits (for example 99) names no
				// member, so it falls through to defaultValue; a [Flags] combination such as 3
				// renders as "None, WEP64" and is returned.
				if (!decimal.TryParse(enumVal.ToString(), out outVal))
				{
					return enumVal;
				}
			}
			// Reached for null and for undefined numeric values.
			return defaultValue;
		}

		/// <summary>
		/// エラーコード
		/// </summary>
		public enum EventCode : ushort
		{
			/// <summary>
			/// Zero is kept as None so a default-initialised field reads as no event.
			/// </summary>
			None,
			/// <summary>
			/// 進捗表示
			/// </summary>
			Progress,
			/// <summary>
			/// TCP接続完了
			/// </summary>
			TcpConnected,

			/// <summary>
			/// TCP切断完了
			/// </summary>
			TcpDisconnected,

			/// <summary>
			/// 応答タイムアウト
			/// </summary>
			TcpTimeout
		} //!< EventCode
		
		/// <summary>
		/// SxSMPコマンド.
		/// </summary>
		public enum Command : byte
		{
			/// <summary>
			/// Request codes occupy 1 to 6; each response code is its request code plus
			/// ResponseMask, for example Get 3 becomes GetResponse 0x13.
			/// </summary>
			None,
			/// <summary>
			/// 告示.
			/// </summary>
			Announce,
			/// <summary>
			/// 列挙.
			/// </summary>
			Query,
			/// <summary>
			/// 取得.
			/// </summary>
			Get,
			/// <summary>
			/// 設定.
			/// </summary>
			Set,
			/// <summary>
			/// 制御.
			/// </summary>
			Control,
			/// <summary>
			/// 認証.
			/// </summary>
			Auth,
			/// <summary>
			/// 応答マスク.
			/// </summary>
			ResponseMask = 0x10,
			/// <summary>
			/// 告示応答.
			/// </summary>
			AnnounceResponse,
			/// <summary>
			/// 列挙応答.
			/// </summary>
			QueryResponse,
			/// <summary>
			/// 取得応答.
			/// </summary>
			GetResponse,
			/// <summary>
			/// 設定応答.
			/// </summary>
			SetResponse,
			/// <summary>
			/// 制御応答.
			/// </summary>
			ControlResponse,
			/// <summary>
			/// 認証応答.
			/// </summary>
			AuthResponse,

		} //!< Command

		/// <summary>
		/// SxSMPレスポンスのオプション.
		/// </summary>
		[FlagsAttribute]
		public enum CommandOption : ushort
		{
			/// <summary>
			/// Null.
			/// </summary>
			None = 0,
			/// <summary>
			/// 暗号化フラグがついている.
			/// </summary>
			Encrypted = 8,
			/// <summary>
			/// 設定データが暗号化.
			/// </summary>
			EncryptRes = 16,
			/// <summary>
			/// レスポンスをブロードキャストで送信、暗号化した場合は失敗する.
			/// </summary>
			BCastRes = 32,
			/// <summary>
			/// ランダムUDP送信.
			/// </summary>
			RandomDelay = 64,
			/// <summary>
			/// 同じレスポンスを三回送信する.
			/// </summary>
			TripleRes = 128,
			/// <summary>
			/// Encrypted演算のパスワードを認証で交換した暗号化キーとする.
			/// </summary>
			EncWithHost = 256,
        } //!< CommandOption

		/// <summary>
		/// SxSMP受信設定値エラーコード.
		/// </summary>
		public enum ConfigErrorCode : ushort
		{
			/// <summary>
			/// 成功.
			/// </summary>
			Success = 0,
			/// <summary>
			/// 不明な設定ID.
			/// </summary>
			UnknownConfId = 257,
			/// <summary>
			/// 再起動による確定必須.
			/// </summary>
			CannotImmediate = 258,
			/// <summary>
			/// 未サポート.
			/// </summary>
			Unsupported = 259,
			/// <summary>
			/// 値異常.
			/// </summary>
			InvalidValue = 513,
			/// <summary>
			/// 値が規定値に満たない.
			/// </summary>
			ValueShortage = 514,
			/// <summary>
			/// 値が規定値オーバー.
			/// </summary>
			ValueExceeded = 515,
			/// <summary>
			/// 設定値の組み合わせ異常.
			/// </summary>
			InvalidCombi = 516,
			/// <summary>
			/// ユーザ設定異常.
			/// </summary>
			InvalidUser = 769,
			/// <summary>
			/// パスワード異常.
			/// </summary>
			InvalidPassword = 770,
			/// <summary>
			/// 本体異常
			/// </summary>
			InternalError = 1025,
		} //!< ConfigErrorCode

		/// <summary>
		/// 設定値の種別.
		/// </summary>
		public enum ConfigType : ushort
		{
			/// <summary>
			/// ---.
			/// </summary>
			Invalid       = 0,
			/// <summary>
			/// 数値.
			/// </summary>
			Number        = 1,
			/// <summary>
			/// 文字列.
			/// </summary>
			String        = 2,
			/// <summary>
			/// パスワード.
			/// </summary>
			Password      = 3,
			/// <summary>
			/// IPv4.
			/// </summary>
			IPv4          = 4,
			/// <summary>
			/// Ethernetアドレス.
			/// </summary>
			EtherAddress  = 5,
			/// <summary>
			/// IPv6.
			/// </summary>
			IPv6          = 6,
			/// <summary>
			/// 列挙.
			/// </summary>
			Enum          = 7,
			/// <summary>
			/// リスト.
			/// </summary>
			List          = 8,
			/// <summary>
			/// ファイル.
			/// </summary>
			File          = 9,
			/// <summary>
			/// マトリックス.
			/// </summary>
			Matrix        = 10,
		} //!< ConfigType

		/// <summary>
		/// 暗号化形式の種類定義.
		/// </summary>
		[Flags]
		public enum EncryptType : ushort
		{
			/// <summary>
			/// 不明.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// なし.
			/// </summary>
			None		= 0x0001,
			/// <summary>
			/// WEP 64bit.
			/// </summary>
			WEP64		= 0x0002,
			/// <summary>
			/// WEP 128bit.
			/// </summary>
			WEP128		= 0x0004,
			/// <summary>
			/// TKIP.
			/// </summary>
			TKIP		= 0x0008,
			/// <summary>
			/// AES.
			/// </summary>
			AES			= 0x0010

		} //!< EncryptType

		/// <summary>
		/// IEEE802.11規格の種類定義.
		/// </summary>
		[Flags]
		public enum IEEE80211ModeType : ushort
		{
			/// <summary>
			/// 不明.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// IEEE802.11bの動作モード.
			/// </summary>
			IEEE80211b  = 0x0001,
			/// <summary>
			/// IEEE802.11gの動作モード.
			/// </summary>
			IEEE80211g  = 0x0002,
			/// <summary>
			/// IEEE802.11aの動作モード.
			/// </summary>
			IEEE80211a  = 0x0004,
			/// <summary>
			/// IEEE802.11nの動作モード.
			/// </summary>
			IEEE80211n  = 0x0008,
			/// <summary>
			/// IEEE802.11acの動作モード.
			/// </summary>
			IEEE80211ac  = 0x0010,
		} //!< IEEE80211ModeType

		/// <summary>
		/// IEEE802.11規格の帯域タイプ定義.
		/// </summary>
		[Flags]
		public enum ChannelWidthType : ushort
		{
			/// <summary>
			/// 不明.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// 通常動作.
			/// </summary>
			Legacy		= 0x0001,
			/// <summary>
			/// 20MHz帯域.
			/// </summary>
			HT20		= 0x0002,
			/// <summary>
			/// 40MHz帯域.
			/// </summary>
			HT40		= 0x0004,
			/// <summary>
			/// 20MHz帯域.
			/// </summary>
			VHT20		= 0x0008,
			/// <summary>
			/// 40MHz帯域.
			/// </summary>
			VHT40		= 0x0010,
			/// <summary>
			/// 80MHz帯域.
			/// </summary>
			VHT80		= 0x0020,
			/// <summary>
			/// 160MHz帯域.
			/// </summary>
			VHT160		= 0x0040
		} //!< ChannelWidthType

		/// <summary>
		/// 動作モード定義.
		/// </summary>
		[Flags]
		public enum WirelessModeType : byte
		{ 
			/// <summary>
			/// 不明。Responceのみ.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// アクセスポイント.
			/// </summary>
			AccessPoint	= 0x001,
			/// <summary>
			/// ステーション.
			/// </summary>
			Station		= 0x002,
			/// <summary>
			/// IBSS.
			/// </summary>
			Adhoc		= 0x004,
			/// <summary>
			/// モニタ.
			/// </summary>
			Monitor		= 0x008,
			/// <summary>
			/// メッシュ.
			/// </summary>
			Mesh		= 0x0010,
		} //!< WirelessModeType

		/// <summary>
		/// Authentication methods; bits may be combined in one value.
		/// </summary>
		[Flags]
		public enum AuthType : ushort
		{
			/// <summary>
			/// 不明。Responceのみ.
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 認証なし.
			/// </summary>
			Open = 0x0001,
			/// <summary>
			/// 認証を一部使用.
			/// </summary>
			Shared = 0x0002,
			/// <summary>
			/// IEEE802.X認証.
			/// </summary>
			IEEE802X = 0x0004,
			/// <summary>
			/// WPA-PSK認証.
			/// </summary>
			WPA_PSK = 0x0008,
			/// <summary>
			/// WPA2-PSK認証.
			/// </summary>
			WPA2_PSK = 0x0010,
			/// <summary>
			/// WPA-EAP認証.
			/// </summary>
			WPA_EAP = 0x0020,
			/// <summary>
			/// WPA2-EAP認証.
			/// </summary>
			WPA2_EAP = 0x0040,
			/// <summary>
			/// FT-PSK認証.
			/// </summary>
			FT_PSK = 0x0080,
			/// <summary>
			/// FT-EAP認証.
			/// </summary>
			FT_EAP = 0x0100
		} //!< AuthType

		/// <summary>
		/// 特殊機能定義.
		/// </summary>
		[Flags]
		public enum SpecialFunction : uint
		{
			/// <summary>
			/// 不明.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// NAS.
			/// </summary>
			Nas			= 0x00000001,
			/// <summary>
			/// Mesh.
			/// </summary>
			Mesh		= 0x00000002,
			/// <summary>
			/// DWDS.
			/// </summary>
			DWDS		= 0x00000008,
		} //!< SpecialFunction

		/// <summary>
		/// 形態種別定義.
		/// </summary>
		[Flags]
		public enum ProductCategory : uint
		{
			/// <summary>
			/// 不明.
			/// </summary>
			Unknown		= 0,
			/// <summary>
			/// プリントサーバ.
			/// </summary>
			PrintServer	= 0x00000001,
			/// <summary>
			/// デバイスサーバ.
			/// </summary>
			DeviceServer= 0x00000002,
			/// <summary>
			/// NetDA.
			/// </summary>
			NetDA		= 0x00000004,
			/// <summary>
			/// APルータ.
			/// </summary>
			AccessPoint	= 0x00000008,
			/// <summary>
			/// 親機.
			/// </summary>
			Bridge		= 0x00000010,
			/// <summary>
			/// 多端末.
			/// </summary>
			MDS			= 0x00000020,
			/// <summary>
			/// 分散型多端末.
			/// </summary>
			Sds			= 0x00000040,
			/// <summary>
			/// サーベイ機能.
			/// </summary>
			Survey		= 0x00000080,
			/// <summary>
			/// SVL.
			/// </summary>
			SVL			= 0x40000000,
			/// <summary>
			/// その他.
			/// </summary>
			Other		= 0x80000000
		} //!< ProductCategory

		/// <summary>
		/// SxSMPクエリターゲット.
		/// </summary>
		public enum QueryTarget : byte
		{
			/// <summary>
			/// ステータスタグリスト.
			/// </summary>
			StatusTagsList = 0,
			/// <summary>
			/// 管理者リスト.
			/// </summary>
			ManagerList,
			/// <summary>
			/// 設定タグリスト.
			/// </summary>
			ConfigTagsList,
			/// <summary>
			/// コマンドリスト.
			/// </summary>
			CommandList,
		} //!< QueryTarget

		/// <summary>
		/// SxSMPレスポンスエラー定義.
		/// </summary>
		public enum ResponseErrorCode : uint
		{
			/// <summary>
			/// 成功.
			/// </summary>
			Success						= 0,
			/// <summary>
			/// コマンド未対応.
			/// </summary>
			UnsupportedCommand			= 0x0101,
			/// <summary>
			/// パラメータ未対応.
			/// </summary>
			UnsupportedParam			= 0x0102,
			/// <summary>
			/// パラメータ異常.
			/// </summary>
			InvalidParam				= 0x0103,
			/// <summary>
			/// データ長異常.
			/// </summary>
			InvalidCheckSum				= 0x0104,
			/// <summary>
			/// Device状態異常.
			/// </summary>
			DeviceBusy					= 0x0201,
			/// <summary>
			/// 復号失敗.
			/// </summary>
			DecodeFailed				= 0x0202,
			/// <summary>
			/// コマンド実行権限なし.
			/// </summary>
			PermissionDenied			= 0x0203,
			/// <summary>
			/// 他コマンドでログイン済み.
			/// </summary>
			OtherLogined				= 0x0204,
			/// <summary>
			/// 本体異常.
			/// </summary>
			InternalError				= 0x0205,
			/// <summary>
			/// 応答が空.
			/// </summary>
			EmptyData					= 0x0301,
			/// <summary>
			/// コマンド失敗.
			/// </summary>
			CommandFialed				= 0x0302
		} //!< ResponseErrorCode

		/// <summary>
		/// 設定変更モード
		/// </summary>
		public enum SetMode : byte
		{
			/// <summary>
			/// 変更.
			/// </summary>
			Change			= 0x0,
			/// <summary>
			/// 変更＋稼動.
			/// </summary>
			Running			= 0x01,
			/// <summary>
			/// RAM変更＋稼動.
			/// </summary>
			RamOnly			= 0x02,
		} //!< SetMode
		
		/// <summary>
		/// タグIDの情報オプション.
		/// </summary>
		public enum OptionInfo : byte
		{
			/// <summary>
			/// デフォルト値はメッシュ端末のみで機能するが、メッシュツリーの親機が暗号化しないモードの場合は暗号化指定でも暗号化せず送信する.
			/// </summary>
			Default		= 0,
			/// <summary>
			/// 暗号化指定の場合、必ずメッシュツリーの親機まで暗号化して送信する.
			/// </summary>
			HostEnc		= 0x20,
		} //!< OptionInfo

		/// <summary>
		/// タグID応答エラー定義.
		/// </summary>
		public enum TagsErrorCode : ushort
		{
			/// <summary>
			/// 成功.
			/// </summary>
			Success						 = 0,
			/// <summary>
			/// 無効なタグID.
			/// </summary>
			InvalidId					= 0x0101,
			/// <summary>
			/// サポートしない.
			/// </summary>
			Unsupported					= 0x0102,
			/// <summary>
			/// 設定値異常.
			/// </summary>
			InvalidConfig				= 0x0201,
			/// <summary>
			/// ファイルタイプ異常.
			/// </summary>
			InvalidFileType				= 0x0301,
			/// <summary>
			/// ファイルチェックサム異常.
			/// </summary>
			InvalidCheckSum				= 0x0302,
			/// <summary>
			/// ファイルサイズ異常.
			/// </summary>
			InvalidFileSize				= 0x0303,
			/// <summary>
			/// ファイル異常.
			/// </summary>
			InvalidFile					= 0x0304,
			/// <summary>
			/// 製品異常.
			/// </summary>
			InvalidProduct				= 0x0305,
			/// <summary>
			/// 無効設定.
			/// </summary>
			DisabledInterface			= 0x0401,
			/// <summary>
			/// サポートしないImageの転送.
			/// </summary>
			UnsupportSetting			= 0x0402,
			/// <summary>
			/// 指定ターゲットが無い、ターゲットがBusy状態.
			/// </summary>
			UnsupportTarget				= 0x0501,
			/// <summary>
			/// Control TagsIdのデータ異常.
			/// </summary>
			InvalidControlData			= 0x0502
		} //!< TagsErrorCode

		/// <summary>
		/// A duration sent as a 16-bit count plus a unit, where TimeUnit.Minute is the top bit
		/// 0x8000 of the same word.
		/// </summary>
		public struct TimeSet
		{
			public UInt16 time;
			public TimeUnit unit;

			/// <summary>
			/// The count and the unit share one ushort, so time should stay below 0x8000 or it will
			/// overlap the unit bit.
			/// </summary>
			public TimeSet(UInt16 time, TimeUnit unit)
			{
				this.time = time;
				this.unit = unit;
			}
		} //!< TimeSet
		/// <summary>
		/// 時間成分定義
		/// </summary>
		[Flags]
		public enum TimeUnit : ushort
		{
			/// <summary>
			/// 秒.
			/// </summary>
			Seconds = 0x0000,
			/// <summary>
			/// 分.
			/// </summary>
			Minute = 0x8000
		} //!< TimeUnit

		/// <summary>
		/// InProgress is 1 and Success is 0, so a nonzero value does not by itself mean failure;
		/// error codes start at 0x8001 and each following member is one higher.
		/// </summary>
		public enum MrtTestResultCode : ushort
		{
			InProgress = 1,
			Success = 0,
			InvParam = 32768 + 1,
			NoMem,
			Busy,
			ComExist,
			NoDev,
			Network,
			Timeout,
			ComNotOpen,
			SigLine,
			SerialWrite,
			SerialRead,
			DataCompare,
			Cancel,
			NoSuchTarget,
			Abort,
			UdpCmd,
			UnExecuted,
			CommandError
		}
	}

	/// <summary>
	/// Event raised by the library for connection, progress and timeout notifications on one
	/// socket.
	/// </summary>
	public class LanderexEventData
	{
		private byte[] _hostId = new byte[6];

		public LanderexSocket Socket { get; private set; }
		public LanderexDefines.EventCode EventCode { get; private set; }

		public UInt32 IpAddress { get; private set; }
		public byte[] HostId { get { return _hostId; } }

		public LanderexDefines.Command Command { get; private set; }
		public float Progress { get; private set; }
		public int ErrorCode { get; private set; }

		public LanderexEventData(LanderexSocket sock, LanderexDefines.EventCode evCode, UInt32 ipAddress, byte[] hostId, LanderexDefines.Command cmd, float progress)
		{
			this.Socket = sock;
			this.EventCode = evCode;
			this.IpAddress = ipAddress;
			// The caller's array is stored as is, replacing the 6-byte default, so later changes
			// to it are visible here and a null hostId makes HostId null.
			this._hostId = hostId;
			this.Command = cmd;
			this.Progress = progress;
			this.ErrorCode = 0;
		}

		/// <summary>
		/// errNo arrives as a char and is widened to its numeric code for ErrorCode; Progress is
		/// zero on this path.
		/// </summary>
		public LanderexEventData(LanderexSocket sock, LanderexDefines.EventCode evCode, UInt32 ipAddress, byte[] hostId, LanderexDefines.Command cmd, char errNo)
		{
			this.Socket = sock;
			this.EventCode = evCode;
			this.IpAddress = ipAddress;
			this._hostId = hostId;
			this.Command = cmd;
			this.Progress = 0.0f;
			this.ErrorCode = errNo;
		}

		private LanderexEventData()
		{
		}
	}
}
