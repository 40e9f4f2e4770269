/*
 * Holds the editable state of a device setting dialog for WPF binding: a mobile flag, host name,
 * access point, refresh options, loop avoidance and an update interval range. Each setter raises
 * change notification only when the value actually differs. Nothing here sets the command
 * properties, so they are assigned from outside before the dialog is used.
 */
using System.Windows;
using System.Windows.Input;

namespace Garlatix.MeshMonitor {
  public class DeviceSettingDialogModel:ViewModel {
    #region プロパティ

    #region IsMobile

    private bool _isMobile;
    /// <summary>
    /// Setting IsMobile also notifies both visibility properties, because they are computed from it
    /// and the view would otherwise keep showing the old panel.
    /// </summary>
    public bool IsMobile {
      get { return _isMobile; }
      set {
        if (_isMobile != value) {
          _isMobile = value;
          OnPropertyChanged(nameof(IsMobile));
          OnPropertyChanged(nameof(MobileSettingVisibility));
          OnPropertyChanged(nameof(FixedSettingVisibility));
        }
      }
    }
    #endregion

    /// <summary>
    /// Visible only when IsMobile is true, and FixedSettingVisibility is its exact opposite, so one
    /// of the two panels is always collapsed. With the default false, the fixed panel shows.
    /// </summary>
    public Visibility MobileSettingVisibility {
      get {
        if (IsMobile == false) {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }

    public Visibility FixedSettingVisibility {
      get {
        if (IsMobile) {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }

    #region HostName

    private string _hostName;
    public string HostName {
      get { return _hostName; }
      set {
        if (_hostName != value) {
          _hostName = value;
          OnPropertyChanged(nameof(HostName));
        }
      }
    }
    #endregion

    #region AccessPoint

    private bool _accessPoint;
    public bool AccessPoint {
      get { return _accessPoint; }
      set {
        if (_accessPoint != value) {
          _accessPoint = value;
          OnPropertyChanged(nameof(AccessPoint));
        }
      }
    }
    #endregion

    #region Refresh

    private bool _refresh;
    public bool Refresh {
      get { return _refresh; }
      set {
        if (_refresh != value) {
          _refresh = value;
          OnPropertyChanged(nameof(Refresh));
        }
      }
    }
    #endregion

    #region RefreshInterval

    private int _refreshInterval;
    public int RefreshInterval {
      get { return _refreshInterval; }
      set {
        if (_refreshInterval != value) {
          _refreshInterval = value;
          OnPropertyChanged(nameof(RefreshInterval));
        }
      }
    }
    #endregion

    #region RefreshType

    private int _refreshType;
    public int RefreshType {
      get { return _refreshType; }
      set {
        if (_refreshType != value) {
          _refreshType = value;
          OnPropertyChanged(nameof(RefreshType));
        }
      }
    }
    #endregion

    #region LoopAvoid

    private bool _loopAvoid;
    public bool LoopAvoid {
      get { return _loopAvoid; }
      set {
        if (_loopAvoid != value) {
          _loopAvoid = value;
          OnPropertyChanged(nameof(LoopAvoid));
        }
      }
    }
    #endregion

    #region IntervalMin

    private int _intervalMin;
    /// <summary>
    /// A change here notifies only IntervalText, the text that shows the range; no change is raised
    /// under the name IntervalMin itself.
    /// </summary>
    public int IntervalMin {
      get { return _intervalMin; }
      set {
        if (_intervalMin != value) {
          _intervalMin = value;
          OnPropertyChanged(nameof(IntervalText));
        }
      }
    }
    #endregion

    #region IntervalMax

    private int _intervalMax;
    public int IntervalMax {
      get { return _intervalMax; }
      set {
        if (_intervalMax != value) {
          _intervalMax = value;
          OnPropertyChanged(nameof(IntervalText));
        }
      }
    }
    #endregion

    #region IntervalText

    /// <summary>
    /// Combines the resource label with the current range; for example, min 10 and max 3600 give
    /// the label followed by " (10-3600)". Both bounds are read from the fields, so the text is
    /// rebuilt on every get.
    /// </summary>
    public string IntervalText {
      get { return string.Format("{0} ({1}-{2})", Properties.Resources.DeviceSettingDialog_UpdateInterval, _intervalMin, _intervalMax); }
    }


    #endregion

    #region コマンド

    /// <summary>
    /// 数値入力の上下
    /// </summary>
    public ICommand NumericUpDown { get; set; }
    /// <summary>
    /// OKボタン
    /// </summary>
    public ICommand OKButton { get; set; }
    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public ICommand CancelButton { get; set; }

    #endregion

    #endregion


  }
}
