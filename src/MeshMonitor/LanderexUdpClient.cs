using System;
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// メッセージ通信用 UDP Client
    /// </summary>
    public class LanderexUdpClient : IDisposable
    {
        /// <summary>
        /// UDP socket
        /// </summary>
        private LanderexSocket _socket;

        /// <summary>
        /// SXSMPラッパ　インスタンス
        /// </summary>
        private LanderexWrapper _wrapper;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LanderexUdpClient()
        {
            // The socket belongs to this instance and is closed in Dispose; the wrapper is a
            // shared instance and is not released.
            _wrapper = LanderexWrapper.InstanceEx;
            _socket = _wrapper.CreateSocket(false);
        }

        /// <summary>
        /// ソケットを閉じる
        /// </summary>
        public void Dispose()
        {
            _wrapper.CloseSocket(_socket);
        }

        /// <summary>
        /// ANNOUNCEメッセージを指定のアドレスに送信
        /// </summary>
        /// <param name="ipAddress">送信するアドレス</param>
        /// <returns>処理の成功、失敗</returns>
        public bool SendAnnounce(uint ipAddress)
        {
            // The 900-second value and trailing 0 are passed through to AnnounceCommand as they
            // stand; the call returns false instead of throwing on failure.
            return _wrapper.AnnounceCommand(
                _socket, 
                ipAddress,
                new LanderexDefines.TimeSet(900, LanderexDefines.TimeUnit.Seconds),
                0
            );
        }
    }
}
