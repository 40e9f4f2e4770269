/*
 * Holds the application's persisted settings as one SettingData instance, which the static
 * constructor loads from an XML file under the APPDATA folder the first time any member is used.
 * The static properties pass straight through to its window, device list and option sections, so
 * reads and writes touch only memory until Save serializes the whole object back to the same path.
 * Loading falls back to built-in defaults on any exception, including a missing file, malformed
 * XML or an unparsable column width list. Inside SettingData, each section has a parameterless
 * constructor for XmlSerializer and a bool constructor that fills in defaults.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// プログラム設定値
    /// </summary>
    public class ProgramSettings
    {
        /// <summary>
        /// 設定値
        /// </summary>
        private static SettingData _instance;

        /// <summary>
        /// メインウインドウ高さ
        /// </summary>
        public static double MainWindowHeight
        {
            // Every accessor reads the section object directly, so it relies on the loaded file
            // having contained that section, or on the defaults having been built.
            get { return _instance.WindowSettings.Height; }
            set { _instance.WindowSettings.Height = value; }
        }

        /// <summary>
        /// メインウインドウ幅
        /// </summary>
        public static double MainWindowWidth
        {
            get { return _instance.WindowSettings.Width; }
            set { _instance.WindowSettings.Width = value; }
        }

        /// <summary>
        /// メインウインドウ位置Ｘ
        /// </summary>
        public static double MainWindowLeft
        {
            get { return _instance.WindowSettings.X; }
            set { _instance.WindowSettings.X = value; }
        }

        /// <summary>
        /// メインウインドウ位置Ｙ
        /// </summary>
        public static double MainWindowTop
        {
            get { return _instance.WindowSettings.Y; }
            set { _instance.WindowSettings.Y = value; }
        }

        /// <summary>
        /// メインウインドウ状態
        /// </summary>
        public static bool IsMainWindowMaximize
        {
            get { return _instance.WindowSettings.IsMaximize; }
            set { _instance.WindowSettings.IsMaximize = value; }
        }

        /// <summary>
        /// メインウインドウ便相表示
        /// </summary>
        public static bool MainWindowShowList
        {
            get { return _instance.WindowSettings.ShowList; }
            set { _instance.WindowSettings.ShowList = value; }
        }

        /// <summary>
        /// メインウインドウ電界強度情報表示
        /// </summary>
        public static bool MainWindowShowRssi
        {
            get { return _instance.WindowSettings.ShowRssi; }
            set { _instance.WindowSettings.ShowRssi = value; }
        }

        public static bool MainWindowShowProperty
        {
            get { return _instance.WindowSettings.ShowProperty; }
            set { _instance.WindowSettings.ShowProperty = value; }
        }

        public static int MainWindowMapIndex
        {
            get { return _instance.WindowSettings.MapIndex; }
            set { _instance.WindowSettings.MapIndex = value; }
        }

        public static double MainWindowFloorListHeight
        {
            get { return _instance.WindowSettings.FloorListHeight; }
            set { _instance.WindowSettings.FloorListHeight = value; }
        }

        public static double MainWindowDeviceInfoHeight
        {
            get { return _instance.WindowSettings.DeviceInfoHeight; }
            set { _instance.WindowSettings.DeviceInfoHeight = value; }
        }

        public static double MainWindowDeviceInfoWidth
        {
            get { return _instance.WindowSettings.DeviceInfoWidth; }
            set { _instance.WindowSettings.DeviceInfoWidth = value; }
        }

        public static double MainWindowDeviceListWidth
        {
            get { return _instance.WindowSettings.DeviceListWidth; }
            set { _instance.WindowSettings.DeviceListWidth = value; }
        }

        public static double MainWindowFloorMapOuterWidth
        {
            get { return _instance.WindowSettings.FloorMapOuterWidth; }
            set { _instance.WindowSettings.FloorMapOuterWidth = value; }
        }

        public static double MainWindowFloorMapWidth
        {
            get { return _instance.WindowSettings.FloorMapWidth; }
            set { _instance.WindowSettings.FloorMapWidth = value; }
        }

        /// <summary>
        /// カレントディレクトリ
        /// </summary>
        public static string MainWindowCurrentDirectory
        {
            // CurrentDirectory defaults to null; XmlSerializer leaves a null string out of the
            // file, and the missing element loads back as null.
            get { return _instance.WindowSettings.CurrentDirectory; }
            set { _instance.WindowSettings.CurrentDirectory = value; }
        }

        public static double TroubleDialogWidth
        {
            get { return _instance.WindowSettings.TroubleWidth; }
            set { _instance.WindowSettings.TroubleWidth = value; }
        }

        public static double TroubleDialogHeight
        {
            get { return _instance.WindowSettings.TroubleHeight; }
            set { _instance.WindowSettings.TroubleHeight = value; }
        }

        public static double TroubleTreeViewWidth
        {
            get { return _instance.WindowSettings.TroubleListWidth; }
            set { _instance.WindowSettings.TroubleListWidth = value; }
        }

        /// <summary>
        /// デバイス一覧ソートカラム
        /// </summary>
        public static int DeviceListSortColumn
        {
            // The default is -1 when settings are built from defaults; no range check happens
            // here.
            get { return _instance.ListSettings.SortColumnId; }
            set { _instance.ListSettings.SortColumnId = value; }
        }

        /// <summary>
        /// デバイス一覧ソート方向
        /// </summary>
        public static ListSortDirection DeviceListSortDirection
        {
            // XmlSerializer writes this enum to the file by member name, for example Ascending.
            get { return _instance.ListSettings.SortDirection; }
            set { _instance.ListSettings.SortDirection = value; }
        }

        /// <summary>
        /// デバイス一覧カラム幅
        /// </summary>
        public static string DeviceListColumnWidth
        {
            // Comma-separated text form of the same widths that DeviceListColumnWidthList exposes
            // as an array; both write one backing field, so setting either replaces the other.
            get { return _instance.ListSettings.ColumnWidth; }
            set { _instance.ListSettings.ColumnWidth = value; }
        }

        public static double[] DeviceListColumnWidthList
        {
            // Returns the stored array itself, so changing its elements changes what the next Save
            // writes.
            get { return _instance.ListSettings.ColumnWidthList; }
            set { _instance.ListSettings.ColumnWidthList = value; }
        }

        /// <summary>
        /// ポーリング間隔
        /// </summary>
        public static int OptionIntervalTime
        {
            // Nothing on this path clamps to OptionSettingData.MIN_INTERVAL or MAX_INTERVAL; any
            // assigned value is stored and later saved.
            get { return _instance.OptionSettings.IntervalTime; }
            set { _instance.OptionSettings.IntervalTime = value; }
        }

        /// <summary>
        /// カラーバーの色を調整するか
        /// </summary>
        public static bool OptionUseBrightness
        {
            get { return _instance.OptionSettings.UseBrightness; }
            set { _instance.OptionSettings.UseBrightness = value; }
        }

        /// <summary>
        /// カラーバーの明るさ
        /// </summary>
        public static int OptionBrightness
        {
            // Stored as given as well; MIN_BRIGHTNESS and MAX_BRIGHTNESS are not applied here.
            get { return _instance.OptionSettings.Brightness; }
            set { _instance.OptionSettings.Brightness = value; }
        }

        /// <summary>
        /// カラーバーを表示するか
        /// </summary>
        public static bool OptionShowColorBar
        {
            get { return _instance.OptionSettings.ShowColorBar; }
            set { _instance.OptionSettings.ShowColorBar = value; }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        private ProgramSettings()
        {
        }

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static ProgramSettings()
        {
            // Runs once, before the first access to any static member; the path is APPDATA, the
            // data directory and the settings file, joined with backslashes.
            string path = string.Format("{0}\\{1}\\{2}", Environment.GetEnvironmentVariable("APPDATA"),
                DataManager.DataDir, DataManager.SettingFile);
            try
            {
                // XmlSerializer builds the objects through their parameterless constructors, so an
                // element missing from the file leaves its property at the type default (0, false
                // or null), not at the needDefault values.
                XmlSerializer serializer = new XmlSerializer(typeof(SettingData));
                using (var reader = new StreamReader(path))
                {
                    _instance = (SettingData)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether the file is missing or unreadable or has XML or number
                // format errors, replaces every setting with defaults; nothing from a partly read
                // file is kept.
                DebugLog.Output("LoadSettings false {0}.", ex.Message);
                _instance = new SettingData(true);
            }
        }

        /// <summary>
        /// 設定値をファイルに保存
        /// </summary>
        /// <returns></returns>
        public static bool Save()
        {
            // The directory is created first because StreamWriter does not create missing folders.
            string dirPath = string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("APPDATA"),
                DataManager.DataDir);
            if (Directory.Exists(dirPath) == false)
            {
                Directory.CreateDirectory(dirPath);
            }

            // This is the same path the static constructor reads, so a saved file is picked up on
            // the next load.
            string path = string.Format("{0}\\{1}\\{2}", Environment.GetEnvironmentVariable("APPDATA"),
                DataManager.DataDir, DataManager.SettingFile);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingData));
                // StreamWriter truncates an existing file, so each Save replaces the whole file
                // with the current in-memory settings.
                using (var writer = new StreamWriter(path))
                {
                    serializer.Serialize(writer, _instance);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Output("Save Setting false {0}.", ex.Message);
                // Serialization and write errors are logged and reported as false; the in-memory
                // settings stay as they were.
                return false;
            }

            return true;
        }

        #region サブクラスの定義

        /// <summary>
        /// The XmlRoot and XmlElement names are the keys in the saved file; renaming one, such as
        /// "miximize", makes a value saved under the old name load as the type default.
        /// </summary>
        [XmlRoot("settings")]
        public class SettingData
        {
            public class WindowSettingData
            {
                /// <summary>
                /// 位置Ｘ座標
                /// </summary>
                [XmlElement("x")]
                public double X { get; set; }

                /// <summary>
                /// 位置Ｙ座標
                /// </summary>
                [XmlElement("y")]
                public double Y { get; set; }

                /// <summary>
                /// 高さ
                /// </summary>
                [XmlElement("height")]
                public double Height { get; set; }

                /// <summary>
                /// 幅
                /// </summary>
                [XmlElement("width")]
                public double Width { get; set; }

                /// <summary>
                /// 最大化するか
                /// </summary>
                [XmlElement("miximize")]
                public bool IsMaximize { get; set; }

                /// <summary>
                /// 便相を表示するか
                /// </summary>
                [XmlElement("showlist")]
                public bool ShowList { get; set; }

                /// <summary>
                /// 電界強度情報を表示するか
                /// </summary>
                [XmlElement("showrssi")]
                public bool ShowRssi { get; set; }

                /// <summary>
                /// プロパティー情報を表示するか
                /// </summary>
                [XmlElement("showprop")]
                public bool ShowProperty { get; set; }

                [XmlElement("mapindex")]
                public int MapIndex { get; set; }

                [XmlElement("deviceinfo_width")]
                public double DeviceInfoWidth { get; set; }

                [XmlElement("deviceinfo_height")]
                public double DeviceInfoHeight { get; set; }

                [XmlElement("devicelist_width")]
                public double DeviceListWidth { get; set; }

                /// <summary>
                /// カレントディレクトリ
                /// </summary>
                [XmlElement("current_directory")]
                public string CurrentDirectory { get; set; }

                [XmlElement("trouble_width")]
                public double TroubleWidth { get; set; }

                [XmlElement("trouble_height")]
                public double TroubleHeight { get; set; }

                [XmlElement("trouble_listwidth")]
                public double TroubleListWidth { get; set; }

                [XmlElement("floorlist_height")]
                public double FloorListHeight { get; set; }

                [XmlElement("floormap_outerwidth")]
                public double FloorMapOuterWidth { get; set; }

                [XmlElement("floormap_width")]
                public double FloorMapWidth { get; set; }

                public WindowSettingData()
                {
                }

                /// <summary>
                /// With needDefault true, position and size start at 0.0 and the three display
                /// flags at true; FloorListHeight, FloorMapOuterWidth and FloorMapWidth are not
                /// assigned and keep 0.0. With false, every member keeps its type default.
                /// </summary>
                public WindowSettingData(bool needDefault)
                {
                    if (needDefault == true)
                    {
                        X = 0.0;
                        Y = 0.0;
                        Height = 0.0;
                        Width = 0.0;
                        IsMaximize = false;
                        ShowList = true;
                        ShowRssi = true;
                        ShowProperty = true;
                        MapIndex = 0;
                        DeviceInfoHeight = 0.0;
                        DeviceInfoWidth = 0.0;
                        DeviceListWidth = 0.0;
                        CurrentDirectory = null;
                        TroubleWidth = 0.0;
                        TroubleHeight = 0.0;
                        TroubleListWidth = 0.0;
                    }
                }
            }

            public class DeviceListSettingData
            {
                /// <summary>
                /// Shared backing store for ColumnWidth and ColumnWidthList; null means no saved
                /// widths.
                /// </summary>
                private double[] _width;

                /// <summary>
                /// ソートカラム
                /// </summary>
                [XmlElement("sortcolumn")]
                public int SortColumnId { get; set; }

                /// <summary>
                /// ソート方向
                /// </summary>
                [XmlElement("sortdir")]
                public ListSortDirection SortDirection { get; set; }

                /// <summary>
                /// カラム幅
                /// </summary>
                [XmlElement("columnwidth")]
                public string ColumnWidth
                {
                    get
                    {
                        // An empty array and null both serialize as an empty string, so an empty
                        // array comes back as null after a round trip.
                        if (_width != null && _width.Length > 0)
                        {
                            // For example, widths {120, 80.5} are stored as "120,80.5", with the
                            // invariant decimal point whatever the culture.
                            return string.Join(",", _width.Select((w) => w.ToString(CultureInfo.InvariantCulture)));
                        }
                        return "";
                    }
                    set
                    {
                        // Split always returns at least one piece, so "120," gives {"120", ""},
                        // and the empty piece fails to parse; when this is assigned through
                        // DeviceListColumnWidth rather than during loading, the FormatException
                        // reaches the caller and the old widths stay, because _width is only
                        // assigned after every piece has parsed.
                        if (string.IsNullOrEmpty(value) == false)
                        {
                            string[] widthArray = value.Split(',');
                            if (widthArray != null && widthArray.Length > 0)
                            {
                                // The widths are read with the invariant culture they are written
                                // in; any parse failure ends up in the loader's catch and resets
                                // all settings.
                                _width = widthArray.Select((w) => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                            }

                        }
                        else
                        {
                            _width = null;
                        }
                    }
                }

                /// <summary>
                /// カラム幅
                /// </summary>
                [XmlIgnore]
                public double[] ColumnWidthList { get { return _width; } set { _width = value; } }

                public DeviceListSettingData()
                {
                }

                public DeviceListSettingData(bool needDefault)
                {
                    if (needDefault == true)
                    {
                        SortColumnId = -1;
                        SortDirection = ListSortDirection.Ascending;
                        _width = null;
                    }
                }
            }

            /// <summary>
            /// Bundles the polling and colour bar options; Clone and Equals let a caller take a
            /// copy and later tell whether any of the four values has changed.
            /// </summary>
            public class OptionSettingData : ICloneable
            {
                /// <summary>
                /// ポーリング間隔の最大値
                /// </summary>
                public const int MAX_INTERVAL = 3600;

                /// <summary>
                /// ポーリング間隔の最小値
                /// </summary>
                public const int MIN_INTERVAL = 30;

                /// <summary>
                /// Bounds for Brightness; like MIN_INTERVAL and MAX_INTERVAL, these are public
                /// constants that nothing in this class enforces.
                /// </summary>
                public const int MAX_BRIGHTNESS = 100;

                public const int MIN_BRIGHTNESS = -100;

                /// <summary>
                /// ポーリング間隔
                /// </summary>
                [XmlElement("interval")]
                public int IntervalTime { get; set; }

                /// <summary>
                /// カラーバーの色を調整（明るさ）するか
                /// </summary>
                [XmlElement("usebrightness")]
                public bool UseBrightness { get; set; }

                /// <summary>
                /// カラーバーの明るさ
                /// </summary>
                [XmlElement("brightness")]
                public int Brightness { get; set; }

                /// <summary>
                /// カラーバーを表示するか
                /// </summary>
                [XmlElement("colorbar")]
                public bool ShowColorBar { get; set; }

                public OptionSettingData()
                {
                }

                public OptionSettingData(bool needDefault)
                {
                    if (needDefault == true)
                    {
                        // The default interval of 300 lies inside the 30 to 3600 range of
                        // MIN_INTERVAL and MAX_INTERVAL, and the default brightness of 0 is the
                        // midpoint of -100 to 100.
                        IntervalTime = 300;
                        UseBrightness = false;
                        Brightness = 0;
                        ShowColorBar = true;
                    }
                }

                public object Clone()
                {
                    // Creates a new instance and copies each value; all four members are value
                    // types, so the copy shares nothing with the original.
                    return new OptionSettingData()
                    {
                        IntervalTime = this.IntervalTime,
                        UseBrightness = this.UseBrightness,
                        Brightness = this.Brightness,
                        ShowColorBar = this.ShowColorBar
                    };
                }

                public override bool Equals(object obj)
                {
                    OptionSettingData other = obj as OptionSettingData;
                    if (other == null)
                    {
                        return false;
                    }

                    // Equality compares the same four members that Clone copies, so a clone equals
                    // its source until one of them changes; a null argument or one of another type
                    // gives false.
                    return (this.IntervalTime == other.IntervalTime) &&
                        (this.UseBrightness == other.UseBrightness) &&
                        (this.Brightness == other.Brightness) &&
                        (this.ShowColorBar == other.ShowColorBar);
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// ウインドウ設定値
            /// </summary>
            [XmlElement("window")]
            public WindowSettingData WindowSettings { get; set; }

            /// <summary>
            /// デバイス一覧設定値
            /// </summary>
            [XmlElement("devlist")]
            public DeviceListSettingData ListSettings { get; set; }

            /// <summary>
            /// オプション設定値
            /// </summary>
            [XmlElement("option")]
            public OptionSettingData OptionSettings { get; set; }

            /// <summary>
            /// Used by XmlSerializer; it leaves all three sections null, and each is set only if
            /// the file contains it.
            /// </summary>
            public SettingData()
            {
            }

            /// <summary>
            /// Used when loading fails: builds all three sections with their defaults.
            /// </summary>
            public SettingData(bool needDefault)
            {
                if (needDefault == true)
                {
                    WindowSettings = new WindowSettingData(true);
                    ListSettings = new DeviceListSettingData(true);
                    OptionSettings = new OptionSettingData(true);
                }
            }
        }

        #endregion
    }
}
