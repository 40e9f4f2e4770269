/*
 * Owns one device's TCP socket. CreateSocket makes an asynchronous socket and replaces any
 * existing one. Connect sends an announce to the device's address over UDP and then connects, and
 * Disconnect shuts down and closes the socket. _socket is set only by CreateSocket, so that call
 * comes before Connect. The timeout and check-interval constants also pace the progress dialog's
 * watch timer.
 */
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor {
  public class TCPManager {

    /// <summary>
    /// SxSMPソケットを取得します。
    /// </summary>
    public LanderexSocket Socket {
      get { return _socket; }
    }

    /// <summary>
    /// デバイスを取得します。
    /// </summary>
    public Device Device {
      get { return _device; }
    }

    /// <summary>
    /// 通信タイムアウト時間（ms）
    /// </summary>
    public const int Timeout = 90 * 1000;

    /// <summary>
    /// 監視する間隔（ms）
    /// </summary>
    public const int CheckInterval = 1000;

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public TCPManager(Device device) {
      _device = device;
    }

    /// <summary>
    /// TCP接続を確立します。
    /// </summary>
    /// <returns>true:成功, false:失敗</returns>
    public bool Connect() {
      var wrapper = LanderexWrapper.InstanceEx;
      if (wrapper == null) {
        return false;
      }

      // デバイスへAnnounceを送信する
      var address = IPAddressV4.Parse(_device.IpAddress);
      using (var client = new LanderexUdpClient()) {
        // The UDP client is disposed right after the announce; only the TCP connection stays open.
        client.SendAnnounce(address.Address);
      }

      // 接続
      if (!wrapper.ConnectSocket(_socket, address.Address)) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// TCP接続を終了します。
    /// </summary>
    public void Disconnect() {
      var wrapper = LanderexWrapper.InstanceEx;
      if (wrapper == null) {
        return;
      }

      if (_socket != null) {
        // Setting _socket to null makes a second Disconnect do nothing. If the wrapper is
        // unavailable, the socket is left as it is.
        wrapper.ShutdownSocket(_socket, true, true);
        wrapper.CloseSocket(_socket);
        _socket = null;
      }
    }

    /// <summary>
    /// ソケットを作成します。
    /// </summary>
    public bool CreateSocket() {
      var wrapper = LanderexWrapper.InstanceEx;
      if (wrapper == null) {
        return false;
      }

      // すでにソケットが存在している場合、切断する
      if (_socket != null) {
        // Any earlier socket is closed first, so at most one is held.
        Disconnect();
      }

      // ソケット作成
      _socket = wrapper.CreateSocket(asyncmode: true);
      if (_socket == null) {
        return false;
      }

      return true;
    }

    // デバイス
    Device _device;

    // SxSMPソケット
    LanderexSocket _socket;
  }
}
