/*
 * Drives the native Landerex.dll through P/Invoke. A single LanderexWrapper instance initializes
 * the library with a six-byte host id and, optionally, the handle of a hidden WPF window. Commands
 * then go out either through the library's built-in socket or through LanderexSocket objects made
 * by CreateSocket. Replies arrive as window messages whose LParam points at native structures;
 * MessageWindow hooks the window procedure, copies those structures into managed response objects,
 * and raises its events on a new thread. The default window's events are relayed through Received
 * and Notificated, while each socket window feeds its own LanderexSocket; get an instance first
 * and end with ReleaseLibrary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Sysinfo = System.Diagnostics;

namespace Garlatix.Landerex
{
    /// <summary>
    /// Sxと接続する処理全体をまとめたラッパークラスです。
    /// </summary>
    public class LanderexWrapper : IDisposable
    {
        #region Defines
        /// <summary>
        /// デバッグログ
        /// </summary>
        [Flags]
        public enum SmpDebugMode : ushort
        {
            /// <summary>
            /// The value 0 asks for no log output; because the enum is marked Flags, it is also
            /// what remains when neither of the other two bits is set.
            /// </summary>
            SmpDebugLogNone = 0,    //!< -# ログ取得を行いません。
            SmpDebugLogMode = 1,	//!< -# ログファイルを生成し、標準ログの出力を行います。
            /// <summary>
            /// The values are bits, so SmpDebugLogMode | SmpDebugOutMode is 3, and SetDebugLog
            /// passes that 3 on to the library unchanged as a ushort.
            /// </summary>
            SmpDebugOutMode = 2		//!< -# OutputDebugStringを用いてログの出力を行います。
        }
        #endregion
        #region LanderexHelper
        /// <summary>
        /// LanderexWrapperの補助処理を行うクラスです。
        /// </summary>
        private static class LanderexHelper
        {
            /// <summary>
            /// ポインタ型の配列を構造体の配列に変換したリストを取得する。
            /// </summary>
            /// <typeparam name="T">構造体の型</typeparam>
            /// <param name="ptr">変換元の配列へのポインタ。</param>
            /// <param name="array">呼び出し元で用意した返却用の配列</param>
            /// <returns>構造体配列</returns>
            public static T[] IntPtrToArray<T>(IntPtr ptr, T[] array)
            {
                // The element stride is Marshal.SizeOf(T), which is the unmanaged size and follows
                // Pack and SizeConst, not the managed size. For example, LanderexCtrlResponseStruct
                // on a 64-bit process is 4+4+4+2+8 = 22 bytes.
                for (int i = 0; i < array.Length; ++i)
                {
                    // Each element is a fresh managed copy of the unmanaged bytes: ByValArray
                    // fields become new arrays, while IntPtr fields are copied as bare addresses,
                    // so whatever they point at must still be readable when a caller later follows
                    // them. An empty array reads nothing, so ptr may then even be IntPtr.Zero.
                    array[i] = (T)Marshal.PtrToStructure(ptr, typeof(T));
                    ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(T)));
                }
                // The caller's array is filled in place and returned, so the reassignments at the
                // call sites keep the same object; its length alone sets how many elements are
                // read from ptr.
                return array;
            }

            /// <summary>
            /// ヌル文字で終わるchar配列をstringに変換します。
            /// </summary>
            /// <param name="array">変換元のデータ</param>
            /// <returns>変換後のstring</returns>
            public static string CharToString(char[] array)
            {
                // A null or zero-length array gives null, and so does an array whose first element
                // is 0xffff; a first element of 0 gives an empty string instead, so callers see
                // null and an empty string as different outcomes.
                if (array == null || array.Length == 0 || array[0] == 0xffff)
                {
                    return null;
                }
                int i = 0;
                // i stops at the first NUL or at the end of the array, so a buffer with no
                // terminator is taken whole. Example: {a, b, NUL, x} gives i = 2 and the string
                // "ab"; {a, b} with no NUL gives "ab" as well.
                while (array.Length > i && array[i] != 0) { ++i; }
                return new string(array, 0, i);
            }
        }
        #endregion
        #region MessageWindow
        /// <summary>
        /// コールバックの結果と、通知された処理名。
        /// </summary>
        private class MessageWindow : Window
        {
            #region 内部構造体
            /// <summary>
            /// ウインドウメッセージの情報を格納する内部構造体です。
            /// </summary>
            private struct Message
            {
                /// <summary>
                /// WPARAM情報
                /// </summary>
                public IntPtr WParam;          //!< -# WPARAM情報

                /// <summary>
                /// LPARAM情報
                /// </summary>
                public IntPtr LParam;          //!< -# LPARAM情報

                /// <summary>
                /// メッセージ
                /// </summary>
                public int msg;                 //!< -# メッセージ

                /// <summary>
                /// LParamの型指定を行いデータを取得します。
                /// </summary>
                /// <param name="type">取得したい型</param>
                /// <returns>指定された型のオブジェクトを返します。</returns>
                public object GetLParam(Type type)
                {
                    // LParam must point at a structure laid out as the given type; the bytes are
                    // read during this call, so GetLParam has to be used while the message is
                    // still being handled and the sender's memory is still in place.
                    return Marshal.PtrToStructure(LParam, type);
                }
            }
            #endregion
            /// <summary>
            /// _parent, _receiveId and _eventId are static, so every MessageWindow shares them and
            /// each constructor call overwrites them; both constructions in this file pass the
            /// current wrapper, ReceiveId and EventId, so the values agree across windows.
            /// </summary>
            private static LanderexWrapper _parent;
            /// <summary>
            /// 受信時のメッセージ番号格納用変数。
            /// </summary>
            private static int _receiveId;

            /// <summary>
            /// イベント通知用のメッセージ番号格納用変数。
            /// </summary>
            private static int _eventId;

            #region event
            // 受信イベント
            /// <summary>
            /// コールバック(受信)時に発生するイベントです。
            /// </summary>
            public event LanderexReceiveEventHandler LanderexReceived;

            // 通知処理イベント
            /// <summary>
            /// コールバック(ライブラリイベント)時に発生するイベントです。
            /// </summary>
            public event LanderexLibraryEventHandler LanderexEvent;
            #endregion

            /// <summary>
            /// MessageWindowクラスの新しいインスタンスを初期化します。
            /// ウインドウメッセージ監視用のフック関数を登録します。
            /// </summary>
            /// <param name="receiveId">受信時ウインドウメッセージ</param>
            /// <param name="eventId">通知処理ウインドウメッセージ</param>
            public MessageWindow(LanderexWrapper parent, int receiveId, int eventId)
            {
                _receiveId = receiveId;
                _eventId = eventId;
                _parent = parent;
                // The hook can only be added once the window has a real HWND. SourceInitialized
                // comes when the HWND is created, by Show or by EnsureHandle for a window that is
                // never shown.
                this.SourceInitialized += (o, e) =>
                {
                    HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                    // From here on WndProc sees each message sent to this HWND, on the thread that
                    // created the window, before WPF's own processing of that message.
                    source.AddHook(new HwndSourceHook(WndProc));
                };
            }

            private MessageWindow() { }


            /// <summary>
            /// 変換済みのデータを元に
            /// コールバックに戻す形式のデータを作成します。
            /// </summary>
            /// <param name="stData">変換済みのレスポンスデータ</param>
            /// <returns>コールバック用に加工したデータ</returns>
            private LanderexCommandResponseBase CreateResponseData(LanderexResponseDataStruct stData)
            {
                // 各データ
                LanderexCommandResponseBase cmdRes = null;
                LanderexDefines.Command cmd;
                // コマンドを変換
                if (Enum.IsDefined(typeof(LanderexDefines.Command), stData.bCmd))
                {
                    // Enum.Parse of the decimal string gives the member whose value equals bCmd,
                    // the same member a cast would give; a value the enum lacks falls to
                    // Command.None below, which matches no case, so CreateResponseData then
                    // returns null and the receiver gets a response with no command data.
                    cmd = (LanderexDefines.Command)Enum.Parse(typeof(LanderexDefines.Command), stData.bCmd.ToString());
                }
                else
                {
                    cmd = LanderexDefines.Command.None;
                }

                // コマンドレスポンス
                switch (cmd)
                {
                    // Each Get element carries a tag id, capability, payload size and payload
                    // pointer; every element becomes one LanderexGetData, typed when
                    // AnalyzeGetResponse recognises the tag and holding raw bytes otherwise.
                    case LanderexDefines.Command.GetResponse:
                    {// Getコマンド応答
                        // For a Get response, dwDataSize counts LanderexTagsDataStruct elements, not
                        // bytes, and pData points at the first element.
                        var stGetArray = new LanderexTagsDataStruct[stData.dwDataSize];
                        // With dwDataSize 3 on a 64-bit process this reads 3 × 20 = 60 bytes from
                        // pData; a dwDataSize of 0 reads nothing and yields an empty list.
                        stGetArray = LanderexHelper.IntPtrToArray(stData.pData, stGetArray);
                        cmdRes = new LanderexGetResponse(stGetArray.Select(stTags =>
                        {
                            // A payload size of 0 leaves bData null and skips the copy; otherwise
                            // the full payload is copied here, apart from the separate copy
                            // AnalyzeGetResponse makes for its typed tag.
                            var bData = stTags.dwTagsDataSize > 0 ? new byte[stTags.dwTagsDataSize] : null;
                            if (bData != null)
                            {
                                Marshal.Copy(stTags.pTagsData, bData, 0, (int) stTags.dwTagsDataSize);
                            }
                            var tagsId = new LanderexTagsId(stTags.stTagsId.dwTagsData);
                            // A null result, from an unknown tag type or a failed native analysis,
                            // selects the raw-bytes constructor below, so each element still
                            // yields exactly one entry in the list.
                            var tag = AnalyzeGetResponse(stTags);
                            if (tag != null)
                            {
                                return new LanderexGetData(tagsId, stTags.dwCapability, stTags.dwTagsDataSize, tag);
                            }
                            else
                            {
                                return new LanderexGetData(tagsId, stTags.dwCapability, stTags.dwTagsDataSize, bData);
                            }
                        }).ToList());
                    }
                        break;
                    // bCmdPrm[0] names what was queried; only StatusTagsList and ConfigTagsList
                    // are converted, and any other value, defined in the enum or not, leaves
                    // cmdRes null. Receivers can still tell the two lists apart through the
                    // bCmdPrm bytes passed to LanderexResponseData.
                    case LanderexDefines.Command.QueryResponse:

                        // bCmdPrm is marshalled as a two-byte array (SizeConst = 2), so index 0
                        // exists whenever the response structure was read.
                        if (Enum.IsDefined(typeof(LanderexDefines.QueryTarget), stData.bCmdPrm[0]))
                        {
                            var opt =
                                (LanderexDefines.QueryTarget) Enum.Parse(typeof(LanderexDefines.QueryTarget), stData.bCmdPrm[0].ToString());
                            switch (opt)
                            {
                                case LanderexDefines.QueryTarget.StatusTagsList:
                                {// クエリコマンド応答(状態タグ)
                                    // Here dwDataSize counts four-byte LanderexTagsIdStruct
                                    // entries: a value of 3 reads 12 bytes and produces three
                                    // LanderexTagsId values in the same order.
                                    var stQueryArray = new LanderexTagsIdStruct[stData.dwDataSize];
                                    stQueryArray = LanderexHelper.IntPtrToArray(stData.pData, stQueryArray);
                                    cmdRes = new LanderexQueryResponse(
                                        new List<LanderexTagsId>(stQueryArray.Select(stId => new LanderexTagsId(stId.dwTagsData)))
                                        );
                                }
                                    break;
                                case LanderexDefines.QueryTarget.ConfigTagsList:
                                {// クエリコマンド応答(設定タグ)
                                    // Same conversion as the status list, and the result type is
                                    // also LanderexQueryResponse; only bCmdPrm distinguishes the
                                    // two.
                                    var stQueryArray = new LanderexTagsIdStruct[stData.dwDataSize];
                                    stQueryArray = LanderexHelper.IntPtrToArray(stData.pData, stQueryArray);
                                    cmdRes = new LanderexQueryResponse(
                                        new List<LanderexTagsId>(stQueryArray.Select(stId => new LanderexTagsId(stId.dwTagsData)))
                                        );
                                }
                                    break;
                            }
                        }
                        break;
                    // Control replies keep both the per-tag error code and the response's
                    // dwOption, which is passed as the second constructor argument.
                    case LanderexDefines.Command.ControlResponse:
                    {// コントロールコマンド応答
                        var stControlArray = new LanderexCtrlResponseStruct[stData.dwDataSize];
                        // With dwDataSize 2 this reads two 22-byte entries on a 64-bit process, 44
                        // bytes in all, starting at pData.
                        stControlArray = LanderexHelper.IntPtrToArray(stData.pData, stControlArray);
                        cmdRes = new LanderexControlResponse(
                            stControlArray.Select(stTags =>
                            {
                                // The raw payload is copied for every entry, including those with
                                // an error code, so error replies still carry their bytes.
                                var bData = stTags.dwTagsDataSize > 0 ? new byte[stTags.dwTagsDataSize] : null;
                                if (bData != null)
                                {
                                    Marshal.Copy(stTags.pData, bData, 0, (int) stTags.dwTagsDataSize);
                                }
                                var tagsId = new LanderexTagsId(stTags.stTagsId.dwTagsData);
                                LanderexTagBase tag = null;
                                // Only error code 0 gets a typed tag; any non-zero wTagsErrCode
                                // keeps tag null, and the entry falls back to the raw-bytes
                                // constructor while still carrying that code.
                                if (stTags.wTagsErrCode == 0)
                                {// エラーなしのときだけ解析する
                                    tag = AnalyzeControlResponse(stTags);
                                }

                                if (tag != null)
                                {
                                    return new LanderexControlResponseData(tagsId, stTags.dwCapability, stTags.dwTagsDataSize,
                                        stTags.wTagsErrCode, tag);
                                }
                                else
                                {
                                    return new LanderexControlResponseData(tagsId, stTags.dwCapability, stTags.dwTagsDataSize,
                                        stTags.wTagsErrCode, bData);
                                }
                            }).ToList(),
                            stData.dwOption
                            );
                    }
                        break;
                    // Set and Auth share one path: at most one LanderexSetResponseStruct is read,
                    // the list stays empty when pData is IntPtr.Zero, and a LanderexAuthResponse
                    // is built in both cases.
                    case LanderexDefines.Command.SetResponse:
                    case LanderexDefines.Command.AuthResponse:
                    {// Set/Auth応答
                        // Setはconst 1, Authはconst 0. 様々なケースに強くするためループにしています
                        var list = new List<LanderexSetResponseData>();
                        if (stData.pData != IntPtr.Zero)
                        {
                            // Setのサイズは可変だがstSetData構造体は一つだけ
                            var st = (LanderexSetResponseStruct)Marshal.PtrToStructure(stData.pData, typeof(LanderexSetResponseStruct));
                            var errConf = new List<LanderexSetResponseData.LanderexConfErrorData>();
                            // wErrCnt counts the LanderexConfResultStruct entries at st.pData. Each
                            // entry is eight bytes: a six-byte id followed by a two-byte code.
                            if (st.wErrCnt > 0)
                            {
                                // Example: wErrCnt 2 reads 16 bytes from st.pData and yields two
                                // error entries in order; a wErrCnt of 0 skips the read and leaves
                                // errConf empty.
                                var stConfData = new LanderexConfResultStruct[st.wErrCnt];
                                stConfData = LanderexHelper.IntPtrToArray(st.pData, stConfData);
                                foreach (var stResult in stConfData)
                                {
                                    // The six bConfId bytes go to LanderexConfId unchanged,
                                    // keeping the full config id.
                                    var stErr = new LanderexSetResponseData.LanderexConfErrorData()
                                    {
                                        confId = new LanderexConfId(stResult.bConfId)
                                    };
                                    // 定義済みエラーコードか？
                                    if (Enum.IsDefined(typeof(LanderexDefines.ConfigErrorCode), stResult.wCfgErrCode))
                                    {
                                        // Parse on the decimal string maps a defined code to its
                                        // member; the else branch keeps the same numeric value for
                                        // codes without a member, so no code is lost.
                                        stErr.errCode =
                                            (LanderexDefines.ConfigErrorCode)
                                                Enum.Parse(typeof(LanderexDefines.ConfigErrorCode), stResult.wCfgErrCode.ToString());
                                    }
                                    else
                                    {
                                        // A configuration error code the enum does not define is
                                        // passed on with its raw value.
                                        stErr.errCode = (LanderexDefines.ConfigErrorCode)stResult.wCfgErrCode;
                                    }
                                    errConf.Add(stErr);
                                }
                            }
                        
                            // wTagsErrCode is passed through as a raw number, not mapped to an
                            // enum, and errConf may be empty when nothing failed.
                            var responseData = new LanderexSetResponseData(new LanderexTagsId(st.stTagsId.dwTagsData), st.wTagsErrCode, errConf);
                            list.Add(responseData);
                        }
                        // Set and Auth responses are both wrapped in LanderexAuthResponse, and
                        // dwOption is passed through unchanged.
                        cmdRes = new LanderexAuthResponse(list, stData.dwOption);
                    }
                        break;
                }
                // コールバック用の情報を構築
                return cmdRes;
            }
            /// <summary>
            /// 受信したメッセージをライブラリ利用者に通知するイベントを発生させます。
            /// </summary>
            /// <param name="message">受信データ</param>
            private void OnReceived(Message message)
            {
                // The null check runs before any conversion, so with no subscriber the LParam is
                // never read and the message is simply dropped.
                if (LanderexReceived != null)
                {
                    // All reading of native memory on this path happens on the window thread
                    // before WndProc returns: this structure, the arrays it points at, and the
                    // payload copies made in CreateResponseData. The thread started below only
                    // touches the managed objects built here.
                    var resData = (LanderexResponseDataStruct)message.GetLParam(typeof(LanderexResponseDataStruct));
                    var cmdRes = CreateResponseData(resData);
                    // The reply is matched to a socket by comparing the native handle with each
                    // key of the parent's _socketMap in turn; sock is null when no socket made by
                    // CreateSocket has this handle.
                    var sock = _parent._socketMap.Keys.FirstOrDefault(s => s.SocketHandle == resData.hSock);
                    // hSock itself is not passed on; receivers get the matching LanderexSocket
                    // object, or null, together with the header fields and the converted command
                    // response.
                    var response = new LanderexResponseData(sock, resData.dwIp, resData.bHostId, resData.wVid,
                        resData.wHash,
                        resData.bSlot, resData.bCmd, resData.bCmdPrm, cmdRes);
                    // Each message gets its own new thread, so handlers never block the window's
                    // message loop, but two replies may reach handlers in either order. These are
                    // foreground threads by default, so a handler still running keeps the process
                    // alive.
                    var thread = new Thread(() =>
                    {
                        // Checked again inside the thread because a handler may have been removed
                        // between the first check and the moment the thread runs.
                        if (LanderexReceived != null)
                        {
                            LanderexReceived(this, new LanderexReceiveEventArgs(response));
                        }
                    });
                    thread.Start();
                }
            }
            // コールバック(プログレス通知)
            /// <summary>
            /// コントロールコマンドの処理状況を通知するイベントを発生させます。
            /// </summary>
            /// <param name="message">受信データ</param>
            private void OnNotificated(Message message)
            {
                // Same pattern as OnReceived: nothing is read from LParam unless someone has
                // subscribed.
                if (LanderexEvent != null)
                {
                    // The structure is 23 bytes on a 64-bit process and carries the socket handle,
                    // source address, six-byte host id, command byte and a float value.
                    var resData = (LanderexEventArgsStruct)message.GetLParam(typeof(LanderexEventArgsStruct));
                    // WParam carries the event code, narrowed to 16 bits before the enum lookup.
                    ushort evCode = (ushort)message.WParam;
                    var sock = _parent._socketMap.Keys.FirstOrDefault(s => s.SocketHandle == resData.hSock);
                    // イベントコードを取得
                    LanderexDefines.EventCode code = LanderexDefines.EventCode.None;
                    // An event code the enum lacks stays EventCode.None, and the event is still
                    // raised with that None code.
                    if (Enum.IsDefined(typeof(LanderexDefines.EventCode), evCode))
                    {
                        code =
                            (LanderexDefines.EventCode)
                                Enum.Parse(typeof(LanderexDefines.EventCode), evCode.ToString());
                    }
                    // コマンド
                    LanderexDefines.Command cmd = LanderexDefines.Command.None;
                    // An unknown command byte becomes Command.None inside the event data; the
                    // event itself is still raised.
                    if (Enum.IsDefined(typeof(LanderexDefines.Command), resData.bCmd))
                    {
                        cmd = (LanderexDefines.Command)Enum.Parse(typeof(LanderexDefines.Command), resData.bCmd.ToString());
                    }

                    // イベント引数
                    LanderexEventData evData = null;
                    // Only Progress events keep fValue as a float. Every other code gets it
                    // truncated to an integer and taken as a UTF-16 char: an fValue of 65.0
                    // becomes (ushort)65, the char 'A', and 3.7 becomes 3.
                    if (code == LanderexDefines.EventCode.Progress)
                    {
                        evData = new LanderexEventData(sock, code, resData.dwIp, resData.bHostId, cmd, resData.fValue);
                    }
                    else
                    {
                        evData = new LanderexEventData(sock, code, resData.dwIp, resData.bHostId, cmd, (char)(ushort)resData.fValue);
                    }

                    // As with receives, each notification runs on a new thread, so progress events
                    // may reach handlers out of order.
                    var thread = new Thread(() =>
                    {
                        if (LanderexEvent != null)
                        {
                            LanderexEvent(this, new LanderexLibraryEventArgs(code, evData));
                        }
                    });
                    thread.Start();
                }
            }

            /// <summary>
            /// Windowのメッセージ送受信を挟みこみます。
            /// </summary>
            /// <param name="hwnd"></param>
            /// <param name="msg"></param>
            /// <param name="wParam"></param>
            /// <param name="lParam"></param>
            /// <param name="handled"></param>
            /// <returns></returns>
            private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                // 受信用メッセージ
                Message message = new Message();
                message.LParam = lParam;    // 送信されてきた構造体へのポインタ
                message.msg = msg;          // メッセージの種類
                message.WParam = wParam;    // 不明
                // Only the two registered message numbers are acted on; every other message passes
                // through untouched. handled is never set, so WPF still runs its normal
                // processing, also for the two messages handled here.
                if (msg == _receiveId)      // メッセージの種類が受信通知
                {
                    OnReceived(message);
                    // While handled stays false, WPF goes on to its own processing and this return
                    // value does not become the message result.
                    return IntPtr.Zero;
                }
                else if (_eventId != 0 && msg == _eventId) // メッセージの種類が通知通知
                {
                    // An _eventId of 0 turns event dispatch off entirely; both constructions in
                    // this file pass EventId, which is non-zero.
                    OnNotificated(message);
                    return IntPtr.Zero;
                }

                return IntPtr.Zero;
            }

            /// <summary>
            /// Getにより受信した、GET応答ペイロードを解析します。
            /// </summary>
            /// <param name="stResponse"></param>
            /// <returns></returns>
            private LanderexTagBase AnalyzeGetData<T>(LanderexTagsDataStruct stResponse, Func<T, LanderexTagBase> creater) where T : new()
            {
                // T is one of the packed tag structures; the native call fills an unmanaged buffer
                // of Marshal.SizeOf(T) bytes, which is then copied back into a managed T. For
                // LanderexSysInfoMac that buffer is 798 bytes.
                T t = new T();      // 解析済みのパラメータを格納します
                LanderexTagBase tagData = null;

                // GetMethod(string) finds only a public method named Init; every tag structure in
                // this file declares one, and a type without it simply skips this step.
                var init = typeof(T).GetMethod("Init");
                if (init != null)
                {
                    init.Invoke(t, null);
                }
                // The buffer belongs to this method: it is allocated here and released with
                // FreeHGlobal at the end whether or not the analysis succeeds.
                var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(t));

                // stResponse is a by-value copy, so passing it by ref lets the library read it
                // without touching the caller's structure. A false result leaves tagData null, and
                // the caller then falls back to raw bytes.
                var res = LanderexAnalyzeGetResponse(ref stResponse, ptr);
                if (res)
                {
                    // C++/CLIとの相性が悪いので返却structは関数に渡さない
                    t = (T)Marshal.PtrToStructure(ptr, typeof(T));
                    tagData = creater(t);
                    LanderexFreeAnalyzedTagData(ptr);//メモリ解放
                }
                Marshal.FreeHGlobal(ptr);
                return tagData;
            }

            /// <summary>
            /// コントロールコマンド応答ペイロードを解析します。
            /// </summary>
            /// <param name="stResponse"></param>
            /// <returns></returns>
            private LanderexTagBase AnalyzeControlData<T>(
                LanderexCtrlResponseStruct stResponse, Func<T, LanderexTagBase> creater) where T : new()
            {
                // Same sequence as AnalyzeGetData, with LanderexAnalyzeCtrlResponse filling the
                // buffer from a control entry; for LanderexMrtTestCtrlSt the buffer is 270 bytes.
                T t = new T();      // 解析済みのパラメータを格納します
                LanderexTagBase tagData = null;

                var init = typeof(T).GetMethod("Init");
                if (init != null)
                {
                    init.Invoke(t, null);
                }
                var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(t));

                var res = LanderexAnalyzeCtrlResponse(ref stResponse, ptr);
                if (res)
                {
                    // C++/CLIとの相性が悪いので返却structは関数に渡さない
                    t = (T)Marshal.PtrToStructure(ptr, typeof(T));
                    tagData = creater(t);
                    LanderexFreeAnalyzedTagData(ptr);//メモリ解放
                }
                Marshal.FreeHGlobal(ptr);
                return tagData;
            }

            /// <summary>
            /// Getにより受信した、GET応答ペイロードを解析します。
            /// </summary>
            /// <param name="stResponse"></param>
            /// <returns></returns>
            private LanderexTagBase AnalyzeGetResponse(LanderexTagsDataStruct stResponse)
            {
                // The low eight bits of the tag id are dropped to get the type. Example:
                // dwTagsData 0x10120201 gives 0x101202, the system-information case; 0x30A20405
                // gives 0x30A204, the mesh-profile case.
                var tagType = stResponse.stTagsId.dwTagsData >> 8;
                // The raw payload is copied again here and stored alongside the typed values in
                // every tag this method builds.
                var bData = stResponse.dwTagsDataSize > 0 ? new byte[stResponse.dwTagsDataSize] : null;
                if (bData != null)
                {
                    Marshal.Copy(stResponse.pTagsData, bData, 0, (int)stResponse.dwTagsDataSize);
                }
                var tagsId = new LanderexTagsId(stResponse.stTagsId.dwTagsData);

                // Four exact types are tried first; only when none matches do the bits under 0xE00
                // decide between the generic context and config layouts.
                switch (tagType)
                {
                    // Each optional number is kept only when its use flag is non-zero, otherwise
                    // null; the fixed-length UTF-16 strings go through CharToString, and the last
                    // two constructor arguments are null in this case.
                    case 0x101202:
                    {// システム情報
                        return AnalyzeGetData<LanderexSysInfoMac>(stResponse, (sysInfo) =>
                            new LanderexTagSysInfoMac(tagsId, bData, sysInfo.dwPrdCtg.use > 0 ? (uint?)sysInfo.dwPrdCtg.value : null,
                        LanderexHelper.CharToString(sysInfo.szProductName),
                        sysInfo.dwVersion.use > 0 ? (uint?)sysInfo.dwVersion.value : null,
                        LanderexHelper.CharToString(sysInfo.szFirmVersion), LanderexHelper.CharToString(sysInfo.szCompanyName),
                        LanderexHelper.CharToString(sysInfo.szHostName),
                        LanderexHelper.CharToString(sysInfo.szCountryCode), LanderexHelper.CharToString(sysInfo.szStatusInfo), null, null));
                    }
                    case 0x208401: // DIPスイッチ情報
                    {
                        // Both the bit count and the eight-byte bit array depend on bBitCnt.use:
                        // with use 0 both are null, even though aBitValue was marshalled.
                        return AnalyzeGetData<LanderexIfDipBst>(stResponse, ifDipSt => new LanderexTagIfDipswBst(tagsId, bData, 
                            ifDipSt.bBitCnt.use > 0 ? (byte?)ifDipSt.bBitCnt.value : null, 
                            ifDipSt.bBitCnt.use > 0 ? ifDipSt.aBitValue : null));
                    }
                    case 0x30A204: // メッシュプロファイル情報
                    {
                        return AnalyzeGetData<LanderexNetMeshProfileInfo>(stResponse, netMeshPro =>
                        {
                            List<byte> ifList = null;
                            // With use 0 ifList stays null, not empty. The loop copies
                            // bIfCnt.value entries capped at the array's 254: a count of 3 copies
                            // aIfList[0] to aIfList[2], and a count of 255 stops at 254.
                            if (netMeshPro.bIfCnt.use > 0)
                            {
                                ifList= new List<byte>();
                                // Sxsmp側で255の後に0はいらないと判断して削られている(Landerex.hを反映済み)
                                for (var i = 0; i < netMeshPro.bIfCnt.value && i < netMeshPro.aIfList.Length; ++ i)
                                {
                                    ifList.Add(netMeshPro.aIfList[i]);
                                }
                            }
                            var bCurrentIdx = netMeshPro.bCurrentIdx.use > 0 ? (byte?)netMeshPro.bCurrentIdx.value : null;
                            return new LanderexTagNetMeshProfileInfo(tagsId, bData, ifList, bCurrentIdx);
                        });
                    }
                    // The parent address is the raw six-byte array when its use flag is set;
                    // szWdsId holds two UTF-16 chars, so the resulting string has at most two
                    // characters.
                    case 0xE02401: // 接続ステータス
                    {
                        return AnalyzeGetData<LanderexMrtConnSt>(stResponse, mrtCn =>
                        {
                            return new LanderexTagMrtConnectStatus(tagsId, bData, 
                                mrtCn.bHopCnt.use > 0 ? (byte?)mrtCn.bHopCnt.value : null, 
                                mrtCn.aParentAddr.use > 0 ? mrtCn.aParentAddr.value : null, 
                                LanderexHelper.CharToString(mrtCn.szWdsId));
                        });
                    }
                    default:
                        // Masking keeps bits 9 to 11 of the type. Example: 0x123A01 & 0xE00 =
                        // 0xA00, a context tag; 0x123C01 gives 0xC00, a config tag; any other
                        // result returns null, which makes the caller keep raw bytes.
                        switch (tagType & 0xE00)
                        {
                            case 0xA00: // コンテキスト
                            {
                                return AnalyzeGetData<LanderexCommonContext>(stResponse, stCtx =>
                                {
                                    var result = new List<LanderexContextData>();
                                    // dwCtxCnt counts LanderexContextDataStruct entries at
                                    // pCtxList; a count of 0 gives an empty list, not null.
                                    if (stCtx.dwCtxCnt > 0)
                                    {
                                        var stCtxData = new LanderexContextDataStruct[stCtx.dwCtxCnt];
                                        stCtxData = LanderexHelper.IntPtrToArray(stCtx.pCtxList, stCtxData);
                                        foreach (var rawData in stCtxData)
                                        {
                                            LanderexContextData data = null;
                                            // The context id is built from bytes 0, 3, 4 and 5 of
                                            // the entry; bytes 1 and 2 are not passed, unlike the
                                            // config path, which hands all six bytes to
                                            // LanderexConfId.
                                            var id = new LanderexConfId(rawData.bConfId0, rawData.bConfId3, rawData.bConfId4,
                                                rawData.bConfId5);
                                            // Entries whose wType the enum does not define are
                                            // skipped, and so are defined types without a case
                                            // below, because data then stays null.
                                            var type = LanderexDefines.ConfigType.Invalid;
                                            // C#の列挙型に存在するか
                                            if (Enum.IsDefined(typeof (LanderexDefines.ConfigType), rawData.wType))
                                            {
                                                type = (LanderexDefines.ConfigType)Enum.Parse(typeof(LanderexDefines.ConfigType), rawData.wType.ToString());
                                                switch (type)
                                                {
                                                    case LanderexDefines.ConfigType.Number:
                                                        // The argument order is maximum first, then minimum.
                                                        // The uint bounds are cast to int, which in the
                                                        // default unchecked context wraps values above
                                                        // int.MaxValue, so 0xFFFFFFFF becomes -1.
                                                        data = new LanderexNumberContextData(id, (int) rawData.stNumRange.dwMaxVal,
                                                            (int) rawData.stNumRange.dwMinVal);
                                                        break;
                                                    case LanderexDefines.ConfigType.String:
                                                        // String and Password entries read the same overlay,
                                                        // each passing maximum length before minimum length.
                                                        data = new LanderexStringContextData(id, rawData.stStrRange.wMaxLen,
                                                            rawData.stStrRange.wMinLen);
                                                        break;
                                                    case LanderexDefines.ConfigType.Password:
                                                        data = new LanderexPasswordContextData(id, rawData.stStrRange.wMaxLen,
                                                            rawData.stStrRange.wMinLen);
                                                        break;
                                                    case LanderexDefines.ConfigType.IPv4:
                                                        data = new LanderexIpv4ContextData(id);
                                                        break;
                                                    case LanderexDefines.ConfigType.EtherAddress:
                                                        data = new LanderexEthContextData(id);
                                                        break;
                                                    case LanderexDefines.ConfigType.IPv6:
                                                        data = new LanderexIpv6ContextData(id);
                                                        break;
                                                    case LanderexDefines.ConfigType.Enum:
                                                        data = new LanderexEnumContextData(id, rawData.stEnumRange.dwlBitmask);
                                                        break;
                                                    case LanderexDefines.ConfigType.List:
                                                        string[] list = null;
                                                        // A list needs at least one entry and a wDataLen of
                                                        // 2 or more; otherwise list stays null. wDataLen
                                                        // minus 2 bytes are copied from pList, so a wDataLen
                                                        // of 8 reads six bytes.
                                                        if (rawData.stListRange.wListCnt > 0 && rawData.wDataLen >= 2)
                                                        {
                                                            list = new string[rawData.stListRange.wListCnt];
                                                            var bytes = new byte[rawData.wDataLen - 2];
                                                            Marshal.Copy(rawData.stListRange.pList, bytes, 0, rawData.wDataLen - 2);
                                                            int begin = 0;
                                                            // The scan stops after wListCnt strings or at the
                                                            // end of the bytes. Example: wListCnt 2 and bytes a
                                                            // b NUL c d NUL give {"ab", "cd"}; if only one NUL
                                                            // is found, list[1] stays null, and text after the
                                                            // last NUL is dropped.
                                                            for (int i = 0, j = 0; i < bytes.Length && rawData.stListRange.wListCnt > j; ++i)
                                                            {
                                                                if (bytes[i] == 0)
                                                                {
                                                                    // Each string is decoded as UTF-8 from begin up to,
                                                                    // but not including, the NUL; two NULs in a row give
                                                                    // an empty string.
                                                                    list[j] = Encoding.UTF8.GetString(bytes, begin, i - begin);
                                                                    begin = i + 1;
                                                                    ++j;
                                                                }
                                                            }
                                                        }
                                                        data = new LanderexListContextData(id, list);
                                                        break;
                                                    case LanderexDefines.ConfigType.File:
                                                        data = new LanderexFileContextData(id, rawData.stFileRange.dwlSize);
                                                        break;
                                                }
                                                if (data != null)
                                                {
                                                    result.Add(data);
                                                }
                                            }
                                        }
                                    }
                                    // The context tag is built even when every entry was skipped,
                                    // then holding an empty list.
                                    return new LanderexTagCommonContext(tagsId, bData, result);
                                });
                            }
                            case 0xC00: // コンフィグ
                            {
                                return AnalyzeGetData<LanderexCommonConfig>(stResponse, stCfg =>
                                {
                                    var configs = new List<LanderexConfigData>();
                                    // dwCfgCnt counts LanderexConfigDataStruct entries, 16 bytes
                                    // each on a 64-bit process, at pCfgList; a count of 0 leaves
                                    // configs empty.
                                    if (stCfg.dwCfgCnt > 0)
                                    {
                                        var stCfgData = new LanderexConfigDataStruct[stCfg.dwCfgCnt];
                                        stCfgData = LanderexHelper.IntPtrToArray(stCfg.pCfgList, stCfgData);

                                        configs.AddRange(stCfgData.Select(cfg =>
                                        {
                                            var id = new LanderexConfId(cfg.bConfId);
                                            // Each config value is copied from its own pointer; a
                                            // wDataLen of 0 produces an empty array and copies
                                            // nothing.
                                            var data = new byte[cfg.wDataLen];
                                            Marshal.Copy(cfg.pData, data, 0, cfg.wDataLen);
                                            return new LanderexConfigData(id, data);
                                        }));
                                    }
                                    return new LanderexTagCommonConfig(tagsId, bData, configs);
                                });
                            }
                            default:
                                return null;
                        }
                }
            }

            /// <summary>
            /// コントロールコマンド応答ペイロードを解析します。
            /// </summary>
            /// <param name="stResponse"></param>
            /// <returns></returns>
            private LanderexTagBase AnalyzeControlResponse(LanderexCtrlResponseStruct stResponse)
            {
                // Only tag type 0xE02003 has a typed control result; every other type returns
                // null, so the entry keeps its raw payload bytes.
                var tagType = stResponse.stTagsId.dwTagsData >> 8;
                var bData = stResponse.dwTagsDataSize > 0 ? new byte[stResponse.dwTagsDataSize] : null;
                if (bData != null)
                {
                    Marshal.Copy(stResponse.pData, bData, 0, (int)stResponse.dwTagsDataSize);
                }
                var tagsId = new LanderexTagsId(stResponse.stTagsId.dwTagsData);
                if (tagType == 0xE02003)
                {
                    return AnalyzeControlData<LanderexMrtTestCtrlSt>(stResponse, 
                        stData => new LanderexTagMrtTestControlResult(tagsId, bData, stData.dwCapability, stData.wResultCode, 
                            stData.fProgress, LanderexHelper.CharToString(stData.szMessage)));
                }
                return null;
            }
        }
        #endregion
        #region 構造体
        #region 全体
        /// <summary>
        /// The Smp wrappers pair a value with a one-byte use flag, packed with no padding; the
        /// analyzers treat a use greater than 0 as present. SmpByte is 2 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpByte
        {
            public byte value;                //<-- sizeof 1
            public byte use;                //<-- sizeof 1
        }

        /// <summary>
        /// SmpChar is 2 bytes: a signed value followed by its use flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpChar
        {
            public sbyte value;              //<-- sizeof 1
            public byte use;              //<-- sizeof 1
        }

        /// <summary>
        /// 5 bytes: a four-byte value directly followed by the flag, so in a packed parent the next
        /// field starts at offset 5 from it, not 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpDword
        {
            public uint value;              //<-- sizeof 4
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 7 bytes: six address bytes then the flag; the connection-status analyzer hands the
        /// six-byte array itself to the tag when the flag is set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpEAddr
        {
            /// <summary>
            /// 6 * 1 Ethルータ MACOct*6数
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] value;              //<-- sizeof 6
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 5 bytes: a signed four-byte value and its flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpLong
        {
            public int value;              //<-- sizeof 4
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 9 bytes: an eight-byte unsigned value and its flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpLongDword
        {
            public ulong value;              //<-- sizeof 8
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 9 bytes: an eight-byte signed value and its flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpLongLong
        {
            public long value;              //<-- sizeof 8
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 3 bytes: a two-byte signed value and its flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpShort
        {
            public short value;              //<-- sizeof 2
            public byte use;              //<-- sizeof 1
        }


        /// <summary>
        /// 3 bytes: a two-byte unsigned value and its flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SmpWord
        {
            public ushort value;         //<-- sizeof 2
            public byte use;              //<-- sizeof 1
        }
        #endregion
        #region コンフィグ
        /// <summary>
        /// 16 bytes on a 64-bit process: tag id, count, and the pointer that IntPtrToArray walks
        /// dwCfgCnt times.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexCommonConfig
        {
            public LanderexTagsIdStruct stTagsId;	//!< -# Config取得タグID<br>
            public uint dwCfgCnt;		    //!< -# Config数
            public IntPtr /* LanderexConfigDataStruct[] */ pCfgList;	//!< -# Config(LanderexConfigDataStruct)へのポインタ
        }

        /// <summary>
        /// Same shape as LanderexCommonConfig: four-byte tag id, four-byte count, then the list
        /// pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexCommonContext
        {
            public LanderexTagsIdStruct stTagsId;	//!< -# Context取得タグID<br>
            /// <summary>
            /// 	 * コンテキスト情報の数<br>
            /// 	 * 正確にはpCtxListが指す構造体の数<br>
            /// 	 * LanderexTagIdに対応するPathの数ではない<br>
            /// </summary>
            public uint dwCtxCnt;		    //!< -# コンテキスト情報の数
                                            //!< -正確にはpCtxListが指す構造体の数
                                            //!< -LanderexTagIdに対応するPathの数ではない
            /// <summary>
            /// コンテキスト情報の配列(LanderexContextDataStruct)
            /// </summary>
            public IntPtr /* LanderexContextDataStruct[] */ pCtxList;	//!< -# configタグのコンテキスト一覧へのポインタ
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexConfResultStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] bConfId;		//!< -# Config数
            public ushort wCfgErrCode;	//!< -# Configエラー番号
        }

        /// <summary>
        /// 16 bytes on a 64-bit process: six-byte id, two-byte length and the data pointer, which
        /// is the stride IntPtrToArray uses for config lists.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexConfigDataStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] bConfId;		//!< -# Config ID ※6バイト

            public ushort wDataLen;		//!< -# Configデータ長
            public IntPtr pData;		//!< -# Configデータへのポインタ
        }

        /// <summary>
        /// Explicit layout: bytes 0 to 5 are the config id, 6 the type, 8 and 9 option and
        /// reserved, 10 the data length, and from 12 five range views overlay the same bytes; wType
        /// decides which view the analyzer reads.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 20, CharSet = CharSet.Unicode)]
        private struct LanderexContextDataStruct
        {
            [FieldOffset(0)]
            public byte bConfId0;		//	-# Config ID 0:デバイス番号
            [FieldOffset(1)]
            public byte bConfId1;		//	-# Config ID 1:Config種別
            [FieldOffset(2)]
            public byte bConfId2;		//	-# Config ID 2:Config型番
            [FieldOffset(3)]
            public byte bConfId3;		//	-# Config ID 3:系統ごとの番号等
            [FieldOffset(4)]
            public byte bConfId4;		//	-# Config ID 4:系統ごとの番号等
            [FieldOffset(5)]
            public byte bConfId5;		//	-# Config ID 5:系統ごとの番号等

            [FieldOffset(6)]
            public ushort wType;
            [FieldOffset(8)]
            public byte fOption;
            [FieldOffset(9)]
            public byte bReserved;

            [FieldOffset(10)]
            public ushort wDataLen;		//!< -# Configコンテキストデータ長

            /// <summary>
            /// Num, Enum and File each occupy the eight bytes from 12 to 20; String uses four of
            /// them.
            /// </summary>
            [FieldOffset(12)]
            public LanderexContextNum stNumRange;
            [FieldOffset(12)]
            public LanderexContextString stStrRange;
            [FieldOffset(12)]
            public LanderexContextEnum stEnumRange;
            [FieldOffset(12)]
            public LanderexContextList stListRange;
            [FieldOffset(12)]
            public LanderexContextFile stFileRange;
        }



        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexContextEnum
        {
            public ulong dwlBitmask;					//!< -# Enum型の場合はValue,List型の場合はList数
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexContextFile
        {
            public ulong dwlSize;					//!< -# Enum型の場合はValue,List型の場合はList数
        }

        /// <summary>
        /// A two-byte count directly followed by the pointer to the NUL-separated UTF-8 list bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexContextList
        {
            public ushort wListCnt;						//!< -# Enum型の場合はValue,List型の場合はList数
            /// <summary>
            ///LanderexEnumValueStruct*64
            /// </summary>
            public IntPtr pList;						//!< -# Enum値列へのポインタ
        }

        /// <summary>
        /// Minimum is stored first and maximum second; the context analyzer passes them to the
        /// constructor in the reverse order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexContextNum
        {
            public uint dwMinVal;						//!< -# 最小値
            public uint dwMaxVal;						//!< -# 最大値
        }

        /// <summary>
        /// As with the number range, the minimum length comes first in memory and is passed second.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexContextString
        {
            public ushort wMinLen;						//!< -# 最小長
            public ushort wMaxLen;						//!< -# 最大長
        }
        #endregion
        #region コントロール
        /// <summary>
        /// 22 bytes on a 64-bit process; unlike LanderexCtrlResponseStruct, wTarget sits between
        /// the capability and the size, so the two layouts are not interchangeable.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexCtrlRequestStruct
        {
            public LanderexTagsIdStruct stTagsId;				//!< -# Control取得タグID<br>
            public uint dwCapability;		//!< -# OP方向パラメータ
            public ushort wTarget;			//!< -# 操作対象
            public uint dwTagsDataSize;		//!< -# Controlパラメータ長
            public IntPtr pCtrlData;           //!< -# Controlパラメータ
        }

        /// <summary>
        /// The field order fixes the 22-byte stride used when a control reply's array is read: id
        /// 4, capability 4, size 4, error code 2, pointer 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexCtrlResponseStruct
        {
            public LanderexTagsIdStruct stTagsId;				//!< -# Control取得タグID<br>
            public uint dwCapability;		//!< -# OP方向パラメータ
            public uint dwTagsDataSize;		//!< -# Controlパラメータ長
            public ushort wTagsErrCode;       //!< -# タグエラー番号<br>
            public IntPtr pData;				//!< -# Controlパラメータ
        }
        #endregion
        #region イベント
        /// <summary>
        /// 23 bytes on a 64-bit process; OnNotificated reads this from LParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexEventArgsStruct
        {
            public IntPtr hSock;
            public uint dwIp;		//!< -# IPアドレス<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] bHostId;	//!< -# デバイスMACアドレス<br>
            public byte bCmd;		//!< -# コマンド種別<br>
            public float fValue;	//!< -# 通知値
        }
        #endregion
        #region GET
        /// <summary>
        /// A single four-byte id, so the Get request array is a packed list of tag ids.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexGetRequestStruct
        {
            public LanderexTagsIdStruct stTagsId;	//!< -# Get要求タグID<br>
        }
        #endregion
        #region クエリ
        /// <summary>
        /// 4 bytes: the queried command byte plus three option bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexQueryCommandResponseStruct
        {
            public byte bCmd;		//!< -# クエリ対象コマンド<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] bCmdOption;		//!< -# クエリ情報
        }

        /// <summary>
        /// 28 bytes on a 64-bit process, with dwTagsCnt giving the number of entries at pTagsList.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexQueryTableResponseStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] bHostId;		//!< -# デバイスMACアドレス
            public ushort wLifetime;		//!< -# 通信周期
            public ushort wInterval;		//!< -# 通知間隔
            public ushort wTimeout;		//!< -# 生存期間
            public byte bCmdOpt;			//!< -# オプション
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] bReserved;		//!< -# 予約
            public uint dwTagsCnt;
            public IntPtr pTagsList;		//!< -# タグID格納数
        }

        /// <summary>
        /// 8 bytes: a tag id and its capability word.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexQueryTagsIdResponseStruct
        {
            public LanderexTagsIdStruct stTagsId;		//!< -# クエリ対象コマンド<br>
            public uint dwCapabilities;		//!< -# クエリ情報
        }
        #endregion
        #region コマンドレスポンス
        /// <summary>
        /// 42 bytes on a 64-bit process; OnReceived reads it from LParam, and CreateResponseData
        /// interprets dwDataSize and pData according to bCmd.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexResponseDataStruct
        {
            public IntPtr hSock;
            public uint dwIp;			//!< 送信元IPv4アドレス
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] bHostId;		//!< 送信元 Host-Id
            public ushort wVid;			//!< ベンダID
            public ushort wHash;		//!< HASH値
            public byte bSlot;			//!< スロット番号
            public byte bCmd;			//!< コマンド
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] bCmdPrm;		//!< コマンドプロパティ
            /// <summary>
            /// Counts elements, not bytes, for Get, Query and Control replies; the Set and Auth
            /// path does not read it.
            /// </summary>
            public uint dwDataSize;		//!< データ長
            public IntPtr pData;		//!< データへのポインタ<br>
            // Set/Auth応答の場合は<br>
            // LanderexSetResponseStruct構造体へのポインタとなります<br>
            // GET応答の場合は<br>
            // LanderexTagsDataStruct構造体へのポインタとなります<br>
            // 	Query応答の場合は<br>
            // LanderexQueryCommandResponseStruct構造体へのポインタとなります<br>
            //	Control応答の場合は<br>
            // LanderexCtrlResponseStruct構造体へのポインタとなります<br>
            public uint dwOption;		//!< オプション
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexSetResponseStruct
        {
            public LanderexTagsIdStruct stTagsId;			//!< -# シリアル受信用タグID
            public ushort wTagsErrCode;						//!< -# Set/Auth処理結果。<br>
                                                            //!<	2で成功、 0x7FFで不正
            public ushort wErrCnt;							//!< -# 設定失敗 Configの数
            public IntPtr pData;							//!< -# 設定失敗 Config情報へのポインタ
        }
        /// <summary>
        /// 20 bytes on a 64-bit process. The same layout is read from Get replies and filled in by
        /// SetCommand for outgoing requests, where pTagsData points at buffers this wrapper
        /// allocates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexTagsDataStruct
        {
            public LanderexTagsIdStruct stTagsId;  //!< Tag ID
            public uint dwCapability;   //!< OP方向パラメータ
            public uint dwTagsDataSize; //!< ペイロードサイズ
            public IntPtr pTagsData;    //!< ペイロードへのポインタ
        }
        #endregion
        #region 各タグレスポンス
        /// <summary>
        /// 798 bytes: with CharSet.Unicode each char is two bytes, so each 65-char string takes 130
        /// bytes, the country code 6 and the status text 258.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexSysInfoMac
        {
            public LanderexTagsIdStruct stTagsId;     // -# システム情報 Tag ID
            public SmpDword dwPrdCtg;             // -# 製品区分<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
            public char[] szProductName;		// -# 製品名
            public SmpDword dwVersion;            // -# イメージバージョン<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
            public char[] szFirmVersion;		// -# ファームウェアバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
            public char[] szCompanyName;		// -# 会社名
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
            public char[] szHostName;			// -# ホスト名
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public char[] szCountryCode;		// -# 国コード
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
            public char[] szStatusInfo;			// -# ステータス
            /// <summary>
            /// Init gives each array its SizeConst length, matching the fixed-size layout the
            /// marshaller uses for these fields.
            /// </summary>
            public void Init()
            {
                stTagsId = new LanderexTagsIdStruct();
                dwPrdCtg = new SmpDword();
                szProductName = new char[65];
                dwVersion = new SmpDword();
                szFirmVersion = new char[65];
                szCompanyName = new char[65];
                szHostName = new char[65];
                szCountryCode = new char[3];
                szStatusInfo = new char[129];
            }
        }
        /// <summary>
        /// 14 bytes: tag id, a two-byte SmpByte and eight status bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexIfDipBst
        {
            public LanderexTagsIdStruct stTagsId;         // -# DIPスイッチ情報 Tag ID<br>
            public SmpByte bBitCnt;                       // -# ビット数<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] aBitValue;                      // -# ビット単位ステータス(最大64ビット=8バイト)<br>
            public void Init()
            {
                stTagsId = new LanderexTagsIdStruct();
                bBitCnt = new SmpByte();
                aBitValue = new byte[8];
            }
        }
        /// <summary>
        /// 262 bytes: tag id 4, count 2, a 254-byte list and the current index 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexNetMeshProfileInfo
        {
            public LanderexTagsIdStruct stTagsId;						//!< -# MuLANet情報 Tag ID<br>
            public SmpByte bIfCnt;									//!< -# リストで使用した数<br>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
            public byte[] aIfList;									//!< -# 現在管理されている情報一覧 (NULLデータ含む)<br>
                                                                    //!<		nullで終端
            public SmpByte bCurrentIdx;								//!< -# 現在切替中の管理情報番号
            public void Init()
            {
                stTagsId = new LanderexTagsIdStruct();
                bIfCnt = new SmpByte();
                aIfList = new byte[254];
                bCurrentIdx = new SmpByte();
            }
        }
        /// <summary>
        /// 17 bytes: tag id 4, hop count 2, parent address 7 and two UTF-16 chars 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexMrtConnSt
        {
            public LanderexTagsIdStruct stTagsId;					//!< -# マルチATターミナル ステータス
            public SmpByte bHopCnt;								//!< -# 00:キャリア増幅、01:リピータ、02:MAタップ、03:ブリッジ、255:遅延考慮<br/>
																//!<	254:未知のデバイス<br>
																//!<	253:GateWay<br>
																//!<	252:DeviceBridge
            public SmpEAddr aParentAddr;						//!< -# 親機MACアドレス<br>
                                                                //!<		親機のMACアドレスを格納する
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public char[] szWdsId;		                        //!< -# WDSで使用する識別子。長さは2文字
            public void Init()
            {
                stTagsId = new LanderexTagsIdStruct();
                bHopCnt = new SmpByte();
                aParentAddr = new SmpEAddr();
                aParentAddr.value = new byte[6];
                szWdsId = new char[2];
            }
        }
        /// <summary>
        /// 270 bytes on any platform: tag id, capability, result code, progress as a float and 128
        /// UTF-16 chars.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexMrtTestCtrlSt
        {
            public LanderexTagsIdStruct stTagsId;    // -# MrtStatusコントロール情報 Tag ID
            public uint dwCapability;            // -# OP方向パラメータ<br>
            public ushort wResultCode;                    // -# 成功時の結果
            public float fProgress;                       // -# 進捗率
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public char[] szMessage;                     // -# 結果メッセージ
            public void Init()
            {
                stTagsId = new LanderexTagsIdStruct();
                dwCapability = 0;
                wResultCode = 0;
                fProgress = 0;
                szMessage = new char[128];
            }
        }
        #endregion
        /// <summary>
        /// One uint, 4 bytes; arrays of it, as in query replies and Get requests, are plain lists
        /// of ids.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct LanderexTagsIdStruct
        {
            public uint dwTagsData;      //!< Tag ID
        }

        #endregion

        #region フィールド
        /// <summary>
        /// シングルトンインスタンス。
        /// </summary>
        private static LanderexWrapper _instance;

        /// <summary>
        /// プロセスのハンドル。
        /// </summary>
        private IntPtr _hInstance;

        /// <summary>
        /// Sxとの通信に使うウインドウハンドル。
        /// </summary>
        private MessageWindow _messageWindow;

        /// <summary>
        /// 受信時ウインドウメッセージ。
        /// </summary>
        private const int ReceiveId = 0x8028;

        /// <summary>
        /// 通知処理ウインドウメッセージ。
        /// </summary>
        private const int EventId = 0x8029;
        #endregion
        #region プロパティ
        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static LanderexWrapper Instance
        {
            get
            {
                // The first of Instance, InstanceEx or CreateInstance that succeeds decides
                // whether the default socket is used. Later calls return that same instance,
                // whatever they pass, until ReleaseLibrary. The check has no lock.
                if (_instance == null)
                {
                    try
                    {
                        // true creates the hidden default window and routes its replies to
                        // Received and Notificated; any exception, including a failed
                        // LanderexInitialize, is swallowed after its stack trace is printed and
                        // the getter returns null, so the next access tries again.
                        _instance = new LanderexWrapper(true, null);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.StackTrace);
                        _instance = null;
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static LanderexWrapper InstanceEx
        {
            get
            {
                if (_instance == null)
                {
                    try
                    {
                        // false creates no default window, so LanderexInitialize gets a zero
                        // handle and nothing in this class raises Received or Notificated; replies
                        // then arrive only through sockets made by CreateSocket.
                        _instance = new LanderexWrapper(false, null);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.StackTrace);
                        _instance = null;
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region Landerex.dll関数
        // ライブラリ情報
        /// <summary>
        /// デバッグ出力ファイル設定取得
        /// </summary>
        /// <returns>取得値</returns>
        /// <remarks> -# デバッグ出力ファイル設定を取得します。 </remarks>
        [DllImport("Landerex.dll")]
        private static extern ushort LanderexGetDebugMode();

        /// <summary>
        /// デバッグ出力ファイル設定
        /// </summary>
        /// <param name="mode">デバッグ出力ファイル設定</param>
        /// <returns>成否</returns>
        /// <remarks> -# デバッグ出力ファイル設定を行います。 </remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetDebugMode(ushort mode);

        /// <summary>
        /// デバッグ出力ファイルパス取得
        /// </summary>
        /// <param name="dwPathMax">パス長</param>
        /// <param name="path">格納先</param>
        /// <returns>true:成功, false:失敗</returns>
        /// <remarks>-# デバッグ出力ファイルパス取得</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexGetDebugPath([MarshalAs(UnmanagedType.LPWStr)]string path, uint length);

        /// <summary>
        /// デバッグ出力ファイルパス設定
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>成否</returns>
        /// <remarks> -# デバッグ出力ファイルパス設定を行います。 </remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetDebugPath([MarshalAs(UnmanagedType.LPWStr)]string path);

        /// <summary>
        /// ライブラリ 初期化
        /// </summary>
        /// <param name="hostId">送信元MACアドレス</param>
        /// <param name="handle">ウインドウハンドル</param>
        /// <param name="receiveId">受信時ウインドウメッセージ</param>
        /// <param name="notifyId">通知</param>
        /// <returns>成否</returns>
        /// <remarks> -#ライブラリのビルトインソケットを使用して通信を行い、レスポンスをウインドウハンドルへメッセージ送信します。<br>
        /// 他のスレッドが未初期化状態で動作の場合は失敗を返し、
        /// ライブラリの状態も変更されません
        /// </remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexInitialize(IntPtr hostId, IntPtr handle, uint receiveId, uint notifyId = 0);

        /// <summary>
        /// ライブラリ-初期化
        /// </summary>
        /// <returns>成否</returns>
        /// <remarks>-# ライブラリの初期化を行います。<br>
        /// 他のスレッドが処理中の場合は処理が完了されるまで待機します。
        /// </remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexUninitialize();

        /// <summary>
        /// ベンダIDの設定
        /// </summary>
        /// <param name="vid"></param>
        /// <returns></returns>
        /// <remarks>-#ベンダIDの設定</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetVid(ushort vid);


        // コマンド
        /// <summary>
        /// ANNOUNCE要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="lifetime">デバイスの管理を要求する生存期間(秒)</param>
        /// <param name="unit">lifetimeの単位</param>
        /// <param name="option">コマンド種別</param>
        /// <returns>成否</returns>
        /// <remarks> -# ANNOUNCE要求を送信します。対象デバイスに対して管理期間、管理単位、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAnnounceCommand(uint ipAddress, ushort lifetime, ushort unit, ushort option);

        /// <summary>
        /// QUERY要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="type">取得情報の種別</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks> -# QUERY要求を送信します。対象デバイスに対して取得情報の種別、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexQueryCommand(uint ipAddress, byte type, ushort option);

        /// <summary>
        /// GET要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="slot">スロット番号</param>
        /// <param name="initTime">初回通知の時間</param>
        /// <param name="initUnit">initTimeの設定単位</param>
        /// <param name="interval">定期通知で使用する時間間隔</param>
        /// <param name="intervalUnit">interval値の設定単位</param>
        /// <param name="option">オプション</param>
        /// <param name="count">送信要求対象TagのID数</param>
        /// <param name="req">送信要求対象TagのID</param>
        /// <returns></returns>
        /// <remarks>-#GET要求を送信します。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexGetCommand(
            uint ipAddress, byte slot, ushort initTime, ushort initUnit, ushort interval, ushort intervalUnit,
            ushort option, uint count,
            [In][Out]LanderexGetRequestStruct[] req);

        /// <summary>
        /// SET要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="hostId">送信元MACアドレス</param>
        /// <param name="mode">タグ単位、モジュール単位の設定</param>
        /// <param name="count">設定タグの数。構造体内に記載されている配列の数と必ず一致すること。</param>
        /// <param name="req">対象デバイスへ設定するタグの情報を記した構造体の配列</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks>SET要求を送信します。対象デバイスに対してタグ単位情報、モジュール単位情報、オプション、タグ情報を指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetCommand(
            uint ipAddress, IntPtr hostId, byte mode, uint count,
            [In][Out]LanderexTagsDataStruct[] req, ushort option);

        /// <summary>
        /// CONTROL要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="req">Control要求パラメータ</param>
        /// <param name="option">コマンド種別</param>
        /// <param name="count">パラメータの数</param>
        /// <returns>成否</returns>
        /// <remarks>CONTROL要求を送信します。対象デバイスに対して制御要求パラメータ、オプション、パラメータの数を指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexControlCommand(
            uint ipAddress, [In][Out]LanderexCtrlRequestStruct[] req, ushort option, uint count = 1);

        /// <summary>
        /// AUTH要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="mode">タグ単位情報、モジュール単位情報<br>
        /// モジュール単位、タグ単位で成否取得が異なる</param>
        /// <param name="req">Auth要求パラメータ</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks>AUTH要求を送信します。対象デバイスに対してタグ単位情報、モジュール単位情報、オプション、Auth要求パラメータを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAuthCommand(
            uint ipAddress, byte mode, [In][Out]LanderexTagsDataStruct[] req, ushort option);

        // ライブラリの仕様に存在しないがSxと通信するにはNETコンポーネントが必要になるので利用することにしました
        /// <summary>
        /// NETコンポーネント用ソケットを作成する
        /// </summary>
        /// <param name="type">ソケットType</param>
        /// <param name="handle">ウインドウハンドル</param>
        /// <param name="messageId">受信時ウインドウメッセージ</param>
        /// <param name="notifyId">通知処理ウインドウメッセージ</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern IntPtr LanderexSocketOpen(byte type, IntPtr handle, uint messageId, uint notifyId = 0);

        /// <summary>
        /// ソケットを対象アドレスにコネットする
        /// </summary>
        /// <param name="sock">LanderexSocketOpen関数呼び出しよって返却された値の格納先</param>
        /// <param name="ipAddress">接続対象のipアドレス</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSocketConnect(IntPtr sock, uint ipAddress);

        /// <summary>
        /// ソケットを終了処理する
        /// </summary>
        /// <param name="sock">LanderexSocketOpen関数呼び出しよって返却された値の格納先</param>
        /// <param name="force">true:強制,false:通常。</param>
        /// <param name="wait">true:シャットダウン処理した後に戻る</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSocketShutDown(IntPtr sock, bool force, bool wait);

        /// <summary>
        /// ソケットをクローズする
        /// </summary>
        /// <param name="sock"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSocketClose(IntPtr sock);




        /// <summary>
        /// ANNOUNCE要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="lifetime">デバイスの管理を要求する生存期間(秒)</param>
        /// <param name="unit">lifetimeの単位</param>
        /// <param name="option">コマンド種別</param>
        /// <returns>成否</returns>
        /// <remarks> -# ANNOUNCE要求を送信します。対象デバイスに対して管理期間、管理単位、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAnnounceCommandEx(IntPtr sock, uint ipAddress, ushort lifetime, ushort unit, ushort option);

        /// <summary>
        /// QUERY要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="type">取得情報の種別</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks> -# QUERY要求を送信します。対象デバイスに対して取得情報の種別、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexQueryCommandEx(IntPtr sock, uint ipAddress, byte type, ushort option);

        /// <summary>
        /// GET要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="slot">スロット番号</param>
        /// <param name="initTime">初回通知の時間</param>
        /// <param name="initUnit">initTimeの設定単位</param>
        /// <param name="interval">定期通知で使用する時間間隔</param>
        /// <param name="intervalUnit">interval値の設定単位</param>
        /// <param name="option">オプション</param>
        /// <param name="count">送信要求対象TagのID数</param>
        /// <param name="req">送信要求対象TagのID</param>
        /// <returns></returns>
        /// <remarks>-#GET要求を送信します。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexGetCommandEx(
            IntPtr sock, uint ipAddress, byte slot, ushort initTime, ushort initUnit, ushort interval, ushort intervalUnit,
            ushort option, uint count,
            [In][Out]LanderexGetRequestStruct[] req);

        /// <summary>
        /// SET要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="hostId">送信元MACアドレス</param>
        /// <param name="mode">タグ単位、モジュール単位の設定</param>
        /// <param name="count">設定タグの数。構造体内に記載されている配列の数と必ず一致すること。</param>
        /// <param name="req">対象デバイスへ設定するタグの情報を記した構造体の配列</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks>SET要求を送信します。対象デバイスに対してタグ単位情報、モジュール単位情報、オプション、タグ情報を指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetCommandEx(
            IntPtr sock, uint ipAddress, IntPtr hostId, byte mode, uint count,
            [In][Out]LanderexTagsDataStruct[] req, ushort option);

        /// <summary>
        /// SET要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="hostId">送信元MACアドレス</param>
        /// <param name="mode">タグ単位、モジュール単位の設定</param>
        /// <param name="path">ファイルパス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks>SET要求を送信します。対象デバイスに対してタグ単位情報、モジュール単位情報、オプション、タグ情報を指定できます。
        /// タグにバイナリを使用します。
        /// </remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexSetCommandWithFile(
            IntPtr sock, uint ipAddress, IntPtr hostId, byte mode, [MarshalAs(UnmanagedType.LPWStr)]string path, ushort option);

        /// <summary>
        /// CONTROL要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="req">Control要求パラメータ</param>
        /// <param name="option">コマンド種別</param>
        /// <param name="count">パラメータの数</param>
        /// <returns>成否</returns>
        /// <remarks>CONTROL要求を送信します。対象デバイスに対して制御要求パラメータ、オプション、パラメータの数を指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexControlCommandEx(
            IntPtr sock, uint ipAddress, [In][Out]LanderexCtrlRequestStruct[] req, ushort option, uint count = 1);

        /// <summary>
        /// AUTH要求送信Ex
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="mode">タグ単位情報、モジュール単位情報<br>
        /// モジュール単位、タグ単位で成否取得が異なる</param>
        /// <param name="req">Auth要求パラメータ</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks>AUTH要求を送信します。対象デバイスに対してタグ単位情報、モジュール単位情報、オプション、Auth要求パラメータを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAuthCommandEx(
            IntPtr sock, uint ipAddress, byte mode, [In][Out]LanderexTagsDataStruct[] req, ushort option);

        /// <summary>
        /// REBOOT要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="delay">セキュリティレベルを下げてから起動するまでの遅延時間</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks> -# REBOOT要求を送信します。対象デバイスに対して起動要求、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexRebootCommand(IntPtr sock, uint ipAddress, ushort delay, ushort option);

        /// <summary>
        /// DEFAULT要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        /// <remarks> -# DEFAULT要求を送信します。対象デバイスに対して出荷時設定への復帰要求、オプションを指定できます。</remarks>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexDefaultCommand(IntPtr sock, uint ipAddress, ushort option);
        /// <summary>
        /// STORE_PARAM要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexStoreParamCommand(IntPtr sock, uint ipAddress, ushort option);

        /// <summary>
        /// SYSLOG要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexGetSyslogCommand(IntPtr sock, uint ipAddress, ushort option);
        /// <summary>
        /// FIRM_UPDATE要求送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="path">ファームファイルパス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexFirmwareUpdate(IntPtr sock, uint ipAddress, [MarshalAs(UnmanagedType.LPWStr)] string path, ushort option);

        // 無線用コマンド
        /// <summary>
        /// 無線アクセスポイント スキャン要求送信 
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexWirelessScanCommand(IntPtr sock, uint ipAddress, byte ifIndex, ushort option);
        /// <summary>
        /// 無線アクセスポイント リセット送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexWirelessRebootCommand(IntPtr sock, uint ipAddress, byte ifIndex, ushort option);
        /// <summary>
        /// 無線メッシュ スキャン要求送信 
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexScanTriggerCommand(IntPtr sock, uint ipAddress, byte ifIndex, ushort option);
        /// <summary>
        /// 無線アクセスポイント リセット送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="delay">ドライバリスタートを実施する時の、本機体をデフォルトネットワーク設定に変更してからドライバリスタートの実施までの待機時間</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexWirelessVapRebootCommand(IntPtr sock, uint ipAddress, byte ifIndex, ushort delay, ushort option);
        /// <summary>
        /// 無線メッシュ リフレッシュ要求送信 
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMeshRefreshCommand(IntPtr sock, uint ipAddress, byte ifIndex, ushort option);
        /// <summary>
        /// メッシュにおける配送経路のフィルタテーブルの操作を行う
        /// </summary>
        /// <param name="ipAddressm">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="mode">未定義</param>
        /// <param name="ethernet">通信フィルタの比較対象のEthアドレス。</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMeshFilterCommand(IntPtr sock, uint ipAddressm, byte ifIndex, byte mode, IntPtr ethernet, ushort option);

        /// <summary>
        /// rootのパスワード認証
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="mode">1でサインイン</param>
        /// <param name="password"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexRootPasswordAuth(IntPtr sock, uint ipAddress, byte mode,[MarshalAs(UnmanagedType.LPWStr)] string password, ushort option);
        /// <summary>
        /// 無線モジュールのLED制御
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="mode"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtLEDControl(IntPtr sock, uint ipAddress, byte mode, ushort option);
        /// <summary>
        /// WDS再構築
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="ifIndex"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtRebuildWDS(IntPtr sock, uint ipAddress, byte ifIndex, ushort option);
        /// <summary>
        /// イーサ負荷試験開始
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="targetEth"></param>
        /// <param name="targetIp"></param>
        /// <param name="port"></param>
        /// <param name="location"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtEthTestStart(IntPtr sock, uint ipAddress, IntPtr targetEth, uint  targetIp, byte port, [MarshalAs(UnmanagedType.LPWStr)] string location, ushort option);
        /// <summary>
        /// シリアルチェックタグ
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtSerialLineCheck(IntPtr sock, uint ipAddress, ushort option);
        /// <summary>
        /// シリアル通信試験要求
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="baudrate"></param>
        /// <param name="charabit"></param>
        /// <param name="parity"></param>
        /// <param name="stopbit"></param>
        /// <param name="flowctrl"></param>
        /// <param name="datasize"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtSerialCommTest(IntPtr sock, uint ipAddress, uint baudrate, byte charabit, byte parity, byte stopbit, byte flowctrl, uint datasize, ushort option);
        /// <summary>
        /// 無線モジュールとのシリアル通信試験統計情報定期通知
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="mode"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtGetSerialStat(IntPtr sock, uint ipAddress, byte mode, ushort option);
        /// <summary>
        /// イーサ負荷試験終了
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtEthTestEnd(IntPtr sock, uint ipAddress, ushort option);
        /// <summary>
        /// UDPコマンド試験
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="targetIp"></param>
        /// <param name="port"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexMrtUdpCmdTest(IntPtr sock, uint ipAddress, uint targetIp, ushort port, ushort option);
        #endregion
        #region データ型変換
        // Getレスポンス値の解析要求
        /// <summary>
        /// Getで受信したデータを解析する要求です。
        /// </summary>
        /// <param name="response">受信データ</param>
        /// <param name="structure">解析データ格納先</param>
        /// <returns>結果</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAnalyzeGetResponse(ref LanderexTagsDataStruct response, IntPtr structure);

        // Controlレスポンス値の解析要求
        /// <summary>
        /// Controlで受信したデータを解析する要求です。
        /// </summary>
        /// <param name="response">受信データ</param>
        /// <param name="structure">解析データ格納先</param>
        /// <returns>結果</returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexAnalyzeCtrlResponse(ref LanderexCtrlResponseStruct response, IntPtr structure);

        // 解析要求値の開放
        /// <summary>
        /// 解析要求値の開放
        /// </summary>
        /// <param name="structure"></param>
        /// <returns></returns>
        [DllImport("Landerex.dll")]
        private static extern bool LanderexFreeAnalyzedTagData(IntPtr structure);
        #endregion

        #region publicメソッド
        /// <summary>
        /// 接続値を保持するソケットの配列
        /// </summary>
        private Dictionary<LanderexSocket, MessageWindow> _socketMap = new Dictionary<LanderexSocket, MessageWindow>();

        /// <summary>
        /// LanderexWrapperクラスの新しいインスタンスを初期化します。
        /// </summary>
        private LanderexWrapper(bool useDefaultSocket, byte[] host)
        {
            IntPtr hwnd = IntPtr.Zero;
            byte[] myHost = new byte[6];
            // A host id that is null or not exactly six bytes is replaced by the first Up
            // adapter's address; if no adapter is Up, myHost keeps the six zero bytes it was
            // allocated with.
            if (host == null || host.Length != 6)
            {
                getMyEthernetAddress(ref myHost);
            }
            else
            {
                // The caller's array is used as is; only its six bytes are copied to unmanaged
                // memory below.
                myHost = host;
            }
            
            // 初期化
            if (useDefaultSocket)
            {
                // The default window's events are routed through this wrapper's Received and
                // Notificated events. A socket window's events are routed to its LanderexSocket
                // instead.
                _messageWindow = new MessageWindow(this, ReceiveId, EventId)
                {
                    Width = 0,
                    Height = 0,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    ShowActivated = false
                };
                // The handle is created with EnsureHandle, without calling Show. This window is
                // created with zero size, no border, no taskbar entry and no activation.
                hwnd = new WindowInteropHelper(_messageWindow).EnsureHandle();
                // Subscribed after the handle exists; MessageWindow raises its events on
                // per-message threads, so Received and Notificated run on those threads too.
                _messageWindow.LanderexReceived += OnReceived;
                _messageWindow.LanderexEvent += OnNotificated;
            }


            // LanderexInitialize takes the host id by pointer, so the six bytes are first copied
            // into an unmanaged block.
            var hostIdPtr = Marshal.AllocHGlobal(6 * sizeof(byte));
            System.Runtime.InteropServices.Marshal.Copy(myHost, 0, hostIdPtr, 6);
            var modules = Assembly.GetEntryAssembly().GetModules();
            _hInstance = Marshal.GetHINSTANCE(modules[0]);
            // The library is given the same ReceiveId and EventId constants that each
            // MessageWindow compares in WndProc, which is how replies and notifications are told
            // apart.
            if (!LanderexInitialize(hostIdPtr,
                hwnd,
                ReceiveId,
                EventId))
            {
                // The exception leaves the constructor, so the callers' catch blocks print its
                // stack trace and keep _instance null.
                throw new ApplicationException("ライブラリの初期化に失敗しました。");
            }
        }
        
        /// <summary>
        /// リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Retries every millisecond until the library reports success, so Dispose blocks for
            // as long as LanderexUninitialize keeps returning false. It neither closes windows nor
            // clears _instance; ReleaseLibrary does both.
            while (!LanderexUninitialize())
            {
                Thread.Sleep(1);
            }
        }


        #region New関数
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <returns>インスタンス</returns>
        /// <remarks>-# インスタンスを生成します。</remarks>
        public static LanderexWrapper CreateInstance(bool useDefaultSocket, byte[] hostId)
        {
            // Returns an existing instance unchanged, whatever useDefaultSocket and hostId say;
            // they only matter for the first successful creation.
            if (_instance == null)
            {
                try
                {
                    _instance = new LanderexWrapper(useDefaultSocket, hostId);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.StackTrace);
                    _instance = null;
                }
            }
            
            return _instance;
        }

        /// <summary>
        /// ライブラリ使用を終了する。
        /// </summary>
        /// <returns>インスタンス</returns>
        /// <remarks>-# ライブラリを解放します。</remarks>
        public static void ReleaseLibrary()
        {
            // どの処理よりも先に呼ばれるのでDLL側の初期化をここで出来るようにしとく
            if (_instance != null)
            {
                // The library is shut down first, then the windows are closed and the singleton
                // cleared.
                _instance.Dispose();
                // The instance's windows are closed and the instance is dropped, so the next
                // getter initializes the library again.
                foreach (var window in _instance._socketMap.Values)
                {
                    window.Close();
                }
                // _messageWindow is null for an instance made without the default socket, hence
                // the null-conditional call.
                _instance._messageWindow?.Close();
                _instance = null;
            }
            else
            {
                // With no instance, a single LanderexUninitialize call is still made, without
                // retries and with its result ignored.
                LanderexUninitialize();
            }
        }
        #endregion

        #region ライブラリメソッド
        /// <summary>
        /// ベンダーIDを設定します。
        /// </summary>
        /// <param name="vid">ベンダーID</param>
        /// <returns>成否</returns>
        /// <remarks>-#本ライブラリのみで有効で、それ以外のベンダーIDには影響はありません。</remarks>
        public bool SetVid(ushort vid)
        {
            return LanderexSetVid(vid);
        }

        #region ソケット(スレッド剥がしたい時に使用)
        // ソケット
        /// <summary>
        /// Sxsp通信に使用するソケットを生成します。
        /// </summary>
        /// <param name="asyncmode">true: TCP (connects asynchronously and reports TcpConnected), false: UDP</param>
        /// <returns>実行結果</returns>
        /// <remarks>-#　使用しなくなったソケットは<see cref="CloseSocket"/>でクローズしてください</remarks>
        public LanderexSocket CreateSocket(bool asyncmode)
        {
            // A WPF Window has to be created on an STA thread, so CreateSocket needs to be called
            // from such a thread, such as the UI thread.
            var window = new MessageWindow(this, ReceiveId, EventId)
            {
                Width = 0,
                Height = 0,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                ShowActivated = false,
                WindowState = WindowState.Minimized,
                Opacity = 0,
                AllowsTransparency = true
            };
            // Unlike the default window, this one is shown: zero size, minimised, fully
            // transparent and kept off the taskbar. Showing it creates the HWND and fires
            // SourceInitialized, which adds the WndProc hook before the handle is read below.
            window.Show();
            // The handle is read after Show, once the HwndSource exists; it is the window handle
            // given to the library for this socket.
            var hwnd = (PresentationSource.FromVisual(window) as HwndSource).Handle;
            // The byte 1 selects TCP and 0 selects UDP. A zero handle means the open failed. The
            // window is closed in that case.
            var sock = LanderexSocketOpen((byte)(asyncmode ? 1 : 0), hwnd, ReceiveId, EventId);
            if (sock == IntPtr.Zero)
            {
                window.Close();
                return null;
            }

            // The socket object is the map key and its window the value; OnReceived and
            // OnNotificated later find the socket by its native handle through these keys.
            var socket = new LanderexSocket(sock);
            window.LanderexReceived += socket.OnReceived;
            window.LanderexEvent += socket.OnNotificated;
            _socketMap.Add(socket, window);

            return socket;

        }
        /// <summary>
        /// 作成済みのソケットを対象のアドレスにつなげる
        /// </summary>
        /// <param name="socket">作成したソケット</param>
        /// <param name="ipAddress">ipアドレス</param>
        /// <returns></returns>
        public bool ConnectSocket(LanderexSocket socket, uint ipAddress)
        {
            // A null socket throws NullReferenceException here; the result is the library's own
            // success flag.
            return LanderexSocketConnect(socket.SocketHandle, ipAddress);
        }
        /// <summary>
        /// 作成済みのソケットをシャットダウンする
        /// </summary>
        /// <param name="socket">作成済みのソケット</param>
        /// <param name="force">強制シャットダウン</param>
        /// <param name="wait">strue:シャットダウン処理を行った後に戻る(終了を待機する)</param>
        /// <returns></returns>
        public bool ShutdownSocket(LanderexSocket socket, bool force, bool wait)
        {
            return LanderexSocketShutDown(socket.SocketHandle, force, wait);
        }

        /// <summary>
        ///　作成したソケットをクローズする
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        public bool CloseSocket(LanderexSocket socket)
        {
            // The window is unhooked, closed and removed only when the native close succeeds and
            // the socket is in the map; on failure both stay, and replies for that handle keep
            // reaching the socket.
            var ret = LanderexSocketClose(socket.SocketHandle);
            if (ret && _socketMap.ContainsKey(socket))
            {
                var window = _socketMap[socket];
                window.LanderexReceived -= socket.OnReceived;
                window.LanderexEvent -= socket.OnNotificated;
                window.Close();
                _socketMap.Remove(socket);
            }
            return ret;
        }
        #endregion

        // コマンド
        #region 旧メソッド
        /// <summary>
        /// ANNOUNCE要求の送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="lifetime">デバイスの管理を要求する生存期間(秒)</param>
        /// <param name="option">コマンド種別</param>
        /// <returns></returns>
        public bool AnnounceCommand(
            uint ipAddress, LanderexDefines.TimeSet lifetime,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Time values from 0 to 0x7FFF are accepted; 0x8000 (32768) or more returns false
            // without calling the library.
            if (lifetime.time >= 0x8000)
            {
                return false;
            }

            // This overload goes through the library's built-in socket, with no socket handle
            // argument.
            return LanderexAnnounceCommand(
                ipAddress,
                lifetime.time,
                (ushort)lifetime.unit,
                (ushort)option);
        }
        /// <summary>
        /// QUERY要求送信
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="target"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool QueryCommand(
            uint ipAddress, LanderexDefines.QueryTarget target,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // No checks here: the target and option enums are narrowed to a byte and a ushort.
            return LanderexQueryCommand(
                ipAddress,
                (byte)target,
                (ushort)option);
        }
        /// <summary>
        /// GET要求の送信
        /// </summary>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="slot">スロット番号</param>
        /// <param name="initTime">初回通知の時間</param>
        /// <param name="interval">定期通知で使用する時間間隔</param>
        /// <param name="request">送信対象のTag</param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool GetCommand(
            uint ipAddress, byte slot, LanderexDefines.TimeSet initTime,
            LanderexDefines.TimeSet interval, LanderexGetRequest request,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Both times share the 0x7FFF limit; a request that is null or has no tags also
            // returns false before any native call.
            if (initTime.time >= 0x8000 || interval.time >= 0x8000)
            {
                return false;
            }

            if (request == null || request.Count <= 0)
            {
                return false;
            }
            // One four-byte entry per tag: three tags send a 12-byte array, and request.Count is
            // passed as the element count, so TagsIdList needs at least that many ids.
            var stGetRequestArray = new LanderexGetRequestStruct[request.Count];
            var tagsList = request.TagsIdList;
            for (int i = 0; i < request.Count; ++i)
            {
                stGetRequestArray[i].stTagsId.dwTagsData = tagsList[i].TagsData;
            }

            return LanderexGetCommand(
                ipAddress, slot, initTime.time, (ushort)initTime.unit, interval.time, (ushort)interval.unit,
                (ushort)option, (uint)request.Count,
                stGetRequestArray);
        }
        #endregion
        #region 新メソッド
        #region ANNOUNCE
        /// <summary>
        /// ANNOUNCE要求の送信
        /// </summary>
        /// <param name="sock">ANNOUNCE要求送信用のソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="lifetime">デバイスの管理を要求する生存期間(秒)</param>
        /// <param name="option">コマンド種別</param>
        /// <returns></returns>
        public bool AnnounceCommand(
            LanderexSocket sock, uint ipAddress, LanderexDefines.TimeSet lifetime,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Unlike the other socket overloads, a null socket here returns false instead of
            // throwing.
            if (sock == null)
            {
                return false;
            }
            if (lifetime.time >= 0x8000)
            {
                return false;
            }

            return LanderexAnnounceCommandEx(
                sock.SocketHandle,
                ipAddress,
                lifetime.time,
                (ushort)lifetime.unit,
                (ushort)option);
        }
        #endregion
        #region QUERY
        /// <summary>
        /// QUERY要求送信
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="target"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool QueryCommand(
            LanderexSocket sock, uint ipAddress, LanderexDefines.QueryTarget target,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // A null sock throws NullReferenceException, since SocketHandle is read without a
            // check.
            return LanderexQueryCommandEx(
                sock.SocketHandle,
                ipAddress,
                (byte)target,
                (ushort)option);
        }
        #endregion
        #region GET
        /// <summary>
        /// GET要求の送信
        /// </summary>
        /// <param name="sock">GET要求送信用のソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="slot">スロット番号</param>
        /// <param name="initTime">初回通知の時間</param>
        /// <param name="interval">定期通知で使用する時間間隔</param>
        /// <param name="request">送信対象のTag</param>
        /// <param name="option">オプション</param>
        /// <returns></returns>
        public bool GetCommand(
            LanderexSocket sock, uint ipAddress, byte slot, LanderexDefines.TimeSet initTime,
            LanderexDefines.TimeSet interval, LanderexGetRequest request,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Validation matches the built-in-socket overload; the socket is read only afterwards,
            // so an invalid request returns false first, while a null sock with a valid request
            // throws.
            if (initTime.time >= 0x8000 || interval.time >= 0x8000)
            {
                return false;
            }

            if (request == null || request.Count <= 0)
            {
                return false;
            }
            var stGetRequestArray = new LanderexGetRequestStruct[request.Count];
            var tagsList = request.TagsIdList;
            for (int i = 0; i < request.Count; ++i)
            {
                stGetRequestArray[i].stTagsId.dwTagsData = tagsList[i].TagsData;
            }

            return LanderexGetCommandEx(
                sock.SocketHandle, ipAddress, slot, initTime.time, (ushort)initTime.unit, interval.time,
                (ushort)interval.unit,
                (ushort)option, (uint)request.Count,
                stGetRequestArray);
        }
        #endregion
        #region SET
        /// <summary>
        /// SET要求送信
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="mode"></param>
        /// <param name="request"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool SetCommand(
            LanderexSocket sock, uint ipAddress, byte[] hostId, LanderexDefines.SetMode mode, LanderexSetRequest request,
            LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // 送信者のHost-Idを読み込む
            if (hostId == null || hostId.Length != 6)
            {
                // hostId must be exactly six bytes and the request non-empty; either failure
                // returns false before anything is allocated.
                return false;
            }

            if (request == null || request.Count == 0)
            {
                return false;
            }

            // Each AllocHGlobal below is paired with a FreeHGlobal after the native call returns.
            var hPtr = Marshal.AllocHGlobal(6);
            Marshal.Copy(hostId, 0, hPtr, 6);

            var datatags = new LanderexWrapper.LanderexTagsDataStruct[request.Count];

            var dataTagsList = request.SetDataList;
            // 配列初期化
            for (int i = 0; i < request.Count; ++i)
            {
                // Capability is sent as 0 for every tag; dwTagsDataSize takes the request's
                // DataSize, while the buffer is sized from the length GetBinaryData returns.
                datatags[i].stTagsId.dwTagsData = dataTagsList[i].TagsId.TagsData;
                datatags[i].dwCapability = 0;
                datatags[i].dwTagsDataSize = dataTagsList[i].DataSize;
                byte[] src = dataTagsList[i].GetBinaryData();
                // Each payload gets its own unmanaged buffer, which pTagsData carries into the
                // native call.
                datatags[i].pTagsData = Marshal.AllocHGlobal(src.Length);
                Marshal.Copy(src, 0, datatags[i].pTagsData, src.Length);
            }
            // 送信
            bool ret = LanderexSetCommandEx(
                sock.SocketHandle,
                ipAddress,
                hPtr,
                (byte)mode,
                (uint)request.SetDataList.Count,
                datatags,
                (ushort)option);

            // メモリの解放処理
            // なぜかfinallyで失敗する(SetUsetag解析値!=送信した値なので送信失敗やメモリリークだと思う)。使用完了後に解放すること
            datatags.All(d =>
            {
                // All stops at the first false, so the lambda returns true to make it visit every
                // element; each tag buffer is freed once, after LanderexSetCommandEx has returned.
                Marshal.FreeHGlobal(d.pTagsData);
                return true;
            });
            Marshal.FreeHGlobal(hPtr);

            return ret;
        }
        #endregion
        #region REBOOT
        /// <summary>
        /// REBOOT要求送信
        /// </summary>
        /// <param name="socket">REBOOT要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="delay">セキュリティレベルを下げてから起動するまでの遅延時間</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool RebootCommand(
            LanderexSocket socket, uint ipAddress, ushort delay, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // A null socket throws NullReferenceException; delay and option go to the library
            // unchanged.
            return LanderexRebootCommand(socket.SocketHandle, ipAddress, delay, (ushort)option);
        }
        #endregion
        #region DEFAULT
        /// <summary>
        /// DEFAULT要求送信
        /// </summary>
        /// <param name="socket">DEFAULT要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool DefaultCommand(
            LanderexSocket socket, uint ipAddress, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Passes the request straight to the library; a null socket throws as with the other
            // socket methods.
            return LanderexDefaultCommand(socket.SocketHandle, ipAddress, (ushort)option);
        }
        #endregion
        #region FIRM_UPDATE
        /// <summary>
        /// FIRM_UPDATE要求送信
        /// </summary>
        /// <param name="socket">FIRM_UPDATE要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="filePath">ファームファイルパス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool FirmwareUpdate(
            LanderexSocket socket, uint ipAddress, string filePath, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // filePath is marshalled as a UTF-16 LPWStr string; a null socket throws before the
            // call.
            return LanderexFirmwareUpdate(socket.SocketHandle, ipAddress, filePath, (ushort)option);
        }
        #endregion
        #region SYSLOG
        /// <summary>
        /// SYSLOG要求送信
        /// </summary>
        /// <param name="socket">SYSTLOG要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool GetSyslog(
            LanderexSocket socket, uint ipAddress, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // The option is narrowed to a ushort and the library's success flag is returned as is.
            return LanderexGetSyslogCommand(socket.SocketHandle, ipAddress, (ushort)option);
        }
        #endregion
        #region WLAN
        // スキャンは構造体が手抜きなので実装してない
        /// <summary>
        /// 無線リセット要求送信
        /// </summary>
        /// <param name="socket">無線リセット要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="delay">ドライバリスタートを実施する時の、本機体をデフォルトネットワーク設定に変更してからドライバリスタートの実施までの待機時間</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool WirelessLanReboot(
            LanderexSocket socket, uint ipAddress, byte ifIndex, ushort delay, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Sends the VAP reboot request with the given interface index and delay; no checks are
            // made here.
            return LanderexWirelessVapRebootCommand(socket.SocketHandle, ipAddress, ifIndex, delay, (ushort)option);
        }

        /// <summary>
        /// リフレッシュ要求送信
        /// </summary>
        /// <param name="socket">リフレッシュ要求送信用ソケット</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool MeshRefresh(
            LanderexSocket socket, uint ipAddress, byte ifIndex, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMeshRefreshCommand(socket.SocketHandle, ipAddress, ifIndex, (ushort)option);
        }

        /// <summary>
        /// 通信フィルタの設定を行います。
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="ifIndex">無線物理IF用のインターフェース番号</param>
        /// <param name="mode">固定の0(xx_IF_ALLOW_LIMITED)に設定する</param>
        /// <param name="targetAddress">通信対象のEthアドレス。00-00-00-00-00-00で解除</param>
        /// <param name="option">オプション</param>
        /// <returns>成否</returns>
        public bool MeshFilterRoute(LanderexSocket socket, uint ipAddress, byte ifIndex, byte mode, byte[] targetAddress, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            IntPtr hTargetAddress = Marshal.AllocHGlobal(6);
            // targetAddress must hold at least six bytes; only the first six are copied, a shorter
            // or null array makes Marshal.Copy throw before the library is called, and the block
            // is freed as soon as the call returns.
            Marshal.Copy(targetAddress, 0, hTargetAddress, 6);
            bool ret = LanderexMeshFilterCommand(socket.SocketHandle, ipAddress, ifIndex, mode, hTargetAddress, (ushort)option);
            Marshal.FreeHGlobal(hTargetAddress);
            return ret;
        }
        #endregion
        #region MRTメソッド
        /// <summary>
        /// ログイン・ログアウトします。
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="isSignin">ログインはtrue</param>
        /// <param name="password"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool RootPasswordAuth(LanderexSocket socket, uint ipAddress, bool isSignin, string password, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // isSignin becomes the mode byte 1 or 0; the password is marshalled as a UTF-16 LPWStr
            // string.
            return LanderexRootPasswordAuth(socket.SocketHandle, ipAddress, (byte)(isSignin ? 1 : 0), password, (ushort)option);
        }
        /// <summary>
        /// 無線のLEDを制御します
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="isOn">trueは光る</param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaLedControl(LanderexSocket socket, uint ipAddress, bool isOn, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // isOn becomes the mode byte 1 or 0.
            return LanderexMrtLEDControl(socket.SocketHandle, ipAddress, (byte)(isOn ? 1 : 0), (ushort)option);
        }
        /// <summary>
        /// WDSの再構築
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="halIndex"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaWDSRebuild(LanderexSocket socket, uint ipAddress, byte halIndex, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMrtRebuildWDS(socket.SocketHandle, ipAddress, halIndex, (ushort)option);
        }
        /// <summary>
        /// イーサ負荷試験の開始
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="targetEth"></param>
        /// <param name="targetIp"></param>
        /// <param name="comPort"></param>
        /// <param name="location"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaEtherTestStart(LanderexSocket socket, uint ipAddress, byte[] targetEth, uint targetIp, byte comPort, string location, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // Same six-byte rule as MeshFilterRoute for targetEth; location is marshalled as a
            // UTF-16 string.
            IntPtr hTargetEth = Marshal.AllocHGlobal(6);
            Marshal.Copy(targetEth, 0, hTargetEth, 6);
            bool ret = LanderexMrtEthTestStart(socket.SocketHandle, ipAddress, hTargetEth, targetIp, comPort, location, (ushort)option);
            Marshal.FreeHGlobal(hTargetEth);
            return ret;
        }
        /// <summary>
        /// シリアルラインチェック
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaSerialLineCheck(LanderexSocket socket, uint ipAddress, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMrtSerialLineCheck(socket.SocketHandle, ipAddress, (ushort)option);
        }
        /// <summary>
        /// シリアル通信試験開始
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="baudrate"></param>
        /// <param name="charabit"></param>
        /// <param name="parity"></param>
        /// <param name="stopbit"></param>
        /// <param name="flowctrl"></param>
        /// <param name="datasize"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaSerialCommTest(LanderexSocket socket, uint ipAddress, uint baudrate, byte charabit, byte parity, byte stopbit, byte flowctrl, uint datasize, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            // All serial parameters go to the library as given, with no range checks here.
            return LanderexMrtSerialCommTest(socket.SocketHandle, ipAddress, baudrate, charabit, parity, stopbit, flowctrl, datasize, (ushort)option);
        }
        /// <summary>
        /// シリアル統計情報要求
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="mode">1:無線ソフトへのコマンド送信統計 ,2:無線モジュールからの無通信時間検出情報</param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaGetSerialStat(LanderexSocket socket, uint ipAddress, byte mode, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMrtGetSerialStat(socket.SocketHandle, ipAddress, mode, (ushort)option);
        }
        /// <summary>
        /// イーサ負荷試験終了
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaEtherTestEnd(LanderexSocket socket, uint ipAddress, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMrtEthTestEnd(socket.SocketHandle, ipAddress, (ushort)option);
        }
        /// <summary>
        /// UDPコマンド試験
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="ipAddress"></param>
        /// <param name="targetIp"></param>
        /// <param name="targetPort"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool BelvoviaUdpCommandTest(LanderexSocket socket, uint ipAddress, uint targetIp, ushort targetPort, LanderexDefines.CommandOption option = LanderexDefines.CommandOption.None)
        {
            return LanderexMrtUdpCmdTest(socket.SocketHandle, ipAddress, targetIp, targetPort, (ushort)option);
        }
        #endregion

        // デバッグ用機能
        /// <summary>
        /// デバッグ内容をファイルに出力する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="mode">SmpDebugLogNone,SmpDebugLogMode,SmpDebugOutMode</param>
        public static void SetDebugLog(string path, SmpDebugMode mode)
        {
            // Static, so it works without an instance. The path is set before the mode, and both
            // results are discarded.
            LanderexSetDebugPath(path);
            LanderexSetDebugMode((ushort)mode);
        }
        #endregion
        #endregion
        #endregion

        #region プライベートメソッド


        /// <summary>
        /// 自PCのネットワークアダプタのMACアドレスを取得します
        /// </summary>
        /// <param name="addr">返却先byte配列参照</param>
        private static void getMyEthernetAddress(ref byte[] addr)
        {
            // Adapters are taken in the order the platform returns them, and only the first one
            // whose status is Up is used. At most six of its address bytes are copied from
            // offset 0; a longer address is cut to its first six bytes.
            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // ネットワークアダプタが使用可能かどうかをチェック
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    // byte配列を取得
                    var addressBytes = ni.GetPhysicalAddress().GetAddressBytes();
                    Array.Copy(addressBytes, addr, Math.Min(addressBytes.Length, addr.Length));
                    // An Up adapter with an empty physical address copies nothing but still ends
                    // the search, leaving addr as it was.
                    return;// ひとつで良し
                }
            }
        }

        /// <summary>
        /// コールバック(受信)
        /// </summary>
        private void OnReceived(object sender, LanderexReceiveEventArgs args)
        {
            // Runs on the per-message thread started by MessageWindow; the sender seen by handlers
            // becomes the wrapper instead of the window.
            if (Received != null)
            {
                Received(this, args);
            }
        }

        // コールバック(プログレス通知)
        /// <summary>
        /// コールバック(プログレス通知)
        /// </summary>
        private void OnNotificated(object sender, LanderexLibraryEventArgs args)
        {
            // Same relay for notifications, also on the per-message thread, with the wrapper as
            // sender.
            if (Notificated != null)
            {
                Notificated(this, args);
            }
        }

        #endregion

        #region イベント

        // 受信イベント
        /// <summary>
        /// コールバック(受信)
        /// </summary>
        public event LanderexReceiveEventHandler Received;

        // 通知処理イベント
        /// <summary>
        /// コールバック(プログレス通知)
        /// </summary>
        public event LanderexLibraryEventHandler Notificated;
        #endregion

    }
}
