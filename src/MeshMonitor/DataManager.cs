using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 機器の状態が更新された
    /// </summary>
    public delegate void DeviceUpdatedEventHandler(Device device);

    /// <summary>
    /// 機器のメッシュ情報が更新された
    /// </summary>
    public delegate void MeshUpdatedEventHandler(byte[] ethernetAddress);

    /// <summary>
    /// 機器とフロアマップを管理する。機器はデバイスサービスから取得し、マップは DataDir に保存する
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// データフォルダ (APPDATA からの相対パス)
        /// </summary>
        public const string DataDir = @"garlatix\AMC Manager\Plugins\Mesh Monitor";

        /// <summary>
        /// 設定ファイル名 (DataDir の中)
        /// </summary>
        public const string SettingFile = "settings.xml";

        /// <summary>
        /// マップ構成ファイル名 (DataDir の中)
        /// </summary>
        private const string MapFile = "maps.xml";

        private const string MeshKind = "Mesh";
        private const string AmcKind = "Amc";

        private static DataManager _instance;

        /// <summary>
        /// プログラムが使う DataManager
        /// </summary>
        public static DataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DataManager();
                }
                return _instance;
            }
        }

        private readonly object _lock = new object();
        private readonly ServiceControllerClient _service;
        private int _nextMapId = 1;

        /// <summary>
        /// 機器が見つかった、または状態が変わった (サービスのスレッドで発生する)
        /// </summary>
        public event DeviceUpdatedEventHandler DeviceUpdated;

        /// <summary>
        /// 機器のメッシュ情報を更新した (サービスのスレッドで発生する)
        /// </summary>
        public event MeshUpdatedEventHandler MeshUpdated;

        /// <summary>
        /// マップを追加、削除、置換した
        /// </summary>
        public event EventHandler MapInfoListUpdated;

        /// <summary>
        /// 既知の機器 (EthernetAddress ごとに一つのインスタンスを一覧とマップで共有する)
        /// </summary>
        public Dictionary<string, Device> DeviceList { get; } = new Dictionary<string, Device>();

        /// <summary>
        /// フロアマップ (ツリーの順)
        /// </summary>
        public List<MapInfo> MapInfoList { get; } = new List<MapInfo>();

        /// <summary>
        /// フロアマップ (名前ごと)
        /// </summary>
        public Dictionary<string, MapInfo> MapList { get; } = new Dictionary<string, MapInfo>();

        private static string DataPath
        {
            get { return string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("APPDATA"), DataDir); }
        }

        /// <summary>
        /// Connects to the device service and loads the saved maps with their devices. Instance is
        /// the one the program uses.
        /// </summary>
        public DataManager()
        {
            _service = new ServiceControllerClient();
            _service.DeviceFound += OnDeviceFound;
            _service.StatusReceived += OnStatusReceived;
            _service.Connect();

            LoadMaps();
        }

        #region Devices

        /// <summary>
        /// 機器の検索を開始する。見つかった機器は DeviceUpdated で通知する
        /// </summary>
        public bool UpdateDeviceList()
        {
            return _service.SearchDevices();
        }

        /// <summary>
        /// メッシュ機器を定期取得に登録する (間隔は ProgramSettings.OptionIntervalTime)
        /// </summary>
        public bool RegistMeshRequest(byte[] ethernetAddress, byte meshTagsIfIndex)
        {
            return _service.RegisterMesh(ethernetAddress, meshTagsIfIndex, ProgramSettings.OptionIntervalTime);
        }

        /// <summary>
        /// AMC 機器を定期取得に登録する (間隔は ProgramSettings.OptionIntervalTime)
        /// </summary>
        public bool RegistAmcMeshRequest(byte[] ethernetAddress, byte ifIndex)
        {
            return _service.RegisterAmcMesh(ethernetAddress, ifIndex, ProgramSettings.OptionIntervalTime);
        }

        /// <summary>
        /// メッシュ機器の状態を一度取得する。結果は MeshUpdated で通知する
        /// </summary>
        public bool UpdateMeshStatus(string ethernetAddress)
        {
            var device = GetDevice(ethernetAddress);
            return device != null && _service.RequestMeshStatus(device.EthernetAddressBytes);
        }

        /// <summary>
        /// AMC 機器の状態を一度取得する。結果は MeshUpdated で通知する
        /// </summary>
        public bool UpdateAmcMeshStatus(string ethernetAddress)
        {
            var device = GetDevice(ethernetAddress);
            return device != null && _service.RequestAmcMeshStatus(device.EthernetAddressBytes);
        }

        /// <summary>
        /// 機器の設定を変更したことをサービスに伝える (再起動後に情報を読み直す)
        /// </summary>
        public bool NotifyDeviceConfigured(Device device)
        {
            return _service.NotifyConfigured(device.EthernetAddressBytes);
        }

        /// <summary>
        /// サービスが持つライセンス。サービスに接続できないときは null
        /// </summary>
        public LicenseInfo GetLicense()
        {
            return _service.GetLicense();
        }

        public bool ValidateLicense()
        {
            return GetLicense()?.IsValid == true;
        }

        private Device GetDevice(string ethernetAddress)
        {
            lock (_lock)
            {
                return DeviceList.TryGetValue(ethernetAddress, out var device) ? device : null;
            }
        }

        /// <summary>
        /// The one Device of this address, created of the given kind when it is new.
        /// </summary>
        private Device GetOrCreateDevice(string ethernetAddress, bool isAmc, string hostName)
        {
            lock (_lock)
            {
                if (!DeviceList.TryGetValue(ethernetAddress, out var device))
                {
                    device = isAmc ? (Device)new WdsDevice(ethernetAddress) : new MeshDevice(ethernetAddress);
                    device.HostName = hostName;
                    DeviceList.Add(ethernetAddress, device);
                }
                return device;
            }
        }

        /// <summary>
        /// A scan found the device, or it came back after a change: it is filled, polled when it
        /// is placed on a map, and reported.
        /// </summary>
        private void OnDeviceFound(object sender, DeviceReadingEventArgs e)
        {
            var info = e.Reading.Info;
            var device = GetOrCreateDevice(info.EthernetAddress.ToMacAddressString(), e.Reading is AmcMeshReading, info.InfoMac?.HostName);
            FillDevice(device, e.Reading);
            device.IsRegistered = true;
            if (device.RetainCount > 0)
            {
                if (device is MeshDevice && device.MeshTagsIfIndex != 0)
                {
                    RegistMeshRequest(device.EthernetAddressBytes, device.MeshTagsIfIndex);
                }
                else if (device is WdsDevice)
                {
                    RegistAmcMeshRequest(device.EthernetAddressBytes, byte.MaxValue);
                }
            }
            DeviceUpdated?.Invoke(device);
        }

        /// <summary>
        /// A poll or one-shot read: a device that did not answer is reported lost, one that did has
        /// its mesh data stored and is reported as a mesh update.
        /// </summary>
        private void OnStatusReceived(object sender, DeviceReadingEventArgs e)
        {
            var address = e.Reading.Info.EthernetAddress;
            var device = GetDevice(address.ToMacAddressString());
            if (device == null)
            {
                return;
            }
            var wasFound = device.DeviceStatus == DeviceStatus.DeviceFound;
            FillDevice(device, e.Reading);
            if (wasFound != (device.DeviceStatus == DeviceStatus.DeviceFound))
            {
                DeviceUpdated?.Invoke(device);
            }
            if (device.DeviceStatus == DeviceStatus.DeviceFound)
            {
                MeshUpdated?.Invoke(address);
            }
        }

        /// <summary>
        /// Sets a device to what a reading of the service holds: its state, and when it answered,
        /// its info and its mesh (MeshDevice) or AMC mesh (WdsDevice) data.
        /// </summary>
        public static void FillDevice(Device device, DeviceReading reading)
        {
            var info = reading.Info;
            switch (info.State)
            {
                case DeviceState.Lost:
                    device.DeviceStatus = DeviceStatus.DeviceLost;
                    return;
                case DeviceState.Error:
                    device.DeviceStatus = DeviceStatus.DeviceError;
                    return;
            }

            device.DeviceInfo = info;
            device.IpAddress = info.IpAddress;
            if (info.InfoMac?.HostName != null)
            {
                device.HostName = info.InfoMac.HostName;
            }

            if (device is MeshDevice mesh && reading is MeshReading meshReading)
            {
                mesh.MeshInfo = meshReading.Mesh?.MeshInfo;
                if (mesh.MeshInfo != null)
                {
                    mesh.MeshTagsIfIndex = mesh.MeshInfo.TagsId.TagsIfIndex;
                }
                if (meshReading.Mesh != null)
                {
                    mesh.VAPTagsIfIndex = meshReading.Mesh.VapInfo.TagsId.TagsIfIndex;
                }
                if (meshReading.Hal != null)
                {
                    mesh.HALTagsIfIndex = meshReading.Hal.HalInfo.TagsId.TagsIfIndex;
                }
                mesh.StationInfo = meshReading.Station?.VapInfo;
                mesh.WlanModuleInfo = meshReading.Hal;
                mesh.MeshConnect = meshReading.Connect;
                mesh.MeshRoute = meshReading.Route;
            }
            else if (device is WdsDevice wds && reading is AmcMeshReading amcReading)
            {
                LanderexTagIfVapInfo Vap(WirelessBand band, LanderexDefines.WirelessModeType mode)
                {
                    return amcReading.Vaps.FirstOrDefault(v => v.Band == band && v.VapInfo.Mode.HasFlag(mode))?.VapInfo;
                }
                wds.AmcMeshInfo = amcReading.AmcInfo;
                wds.RootAPInfo = amcReading.Root;
                wds.APInfo_24 = Vap(WirelessBand.Band24, LanderexDefines.WirelessModeType.AccessPoint);
                wds.APInfo_5 = Vap(WirelessBand.Band5, LanderexDefines.WirelessModeType.AccessPoint);
                wds.StationInfo_24 = Vap(WirelessBand.Band24, LanderexDefines.WirelessModeType.Station);
                wds.StationInfo_5 = Vap(WirelessBand.Band5, LanderexDefines.WirelessModeType.Station);
                var sorted = new[] { wds.APInfo_24, wds.APInfo_5, wds.StationInfo_24, wds.StationInfo_5 };
                wds.OthersIfIndexList = amcReading.Vaps.Where(v => !sorted.Contains(v.VapInfo)).Select(v => v.VapInfo.TagsId.TagsIfIndex).ToList();
                wds.WlanModuleInfo_24 = amcReading.Modules.FirstOrDefault(m => m.Band == WirelessBand.Band24);
                wds.WlanModuleInfo_5 = amcReading.Modules.FirstOrDefault(m => m.Band == WirelessBand.Band5);
                // A band's link to the parent is read on its station interface, its children on its
                // AP interface.
                wds.AMCMeshConnect_24 = amcReading.Connections.FirstOrDefault(c => wds.VapSta24TagsIfIndex != 0 && c.TagsId.TagsIfIndex == wds.VapSta24TagsIfIndex);
                wds.AMCMeshConnect_5 = amcReading.Connections.FirstOrDefault(c => wds.VapSta5TagsIfIndex != 0 && c.TagsId.TagsIfIndex == wds.VapSta5TagsIfIndex);
                wds.AmcMeshChildren_24 = amcReading.Children.FirstOrDefault(c => wds.VapAp24TagsIfIndex != 0 && c.TagsId.TagsIfIndex == wds.VapAp24TagsIfIndex);
                wds.AmcMeshChildren_5 = amcReading.Children.FirstOrDefault(c => wds.VapAp5TagsIfIndex != 0 && c.TagsId.TagsIfIndex == wds.VapAp5TagsIfIndex);
            }
            device.DeviceStatus = DeviceStatus.DeviceFound;
            device.UpdateModeInfo();
        }

        #endregion

        #region Maps

        public int GetIndex(MapInfo map)
        {
            return MapInfoList.IndexOf(map);
        }

        /// <summary>
        /// マップを追加する。名前が空か既にあるときは false
        /// </summary>
        public bool AddMapInfo(MapInfo map)
        {
            if (string.IsNullOrEmpty(map.Name) || MapList.ContainsKey(map.Name))
            {
                return false;
            }
            if (map.MapId <= 0 || MapInfoList.Any(m => m.MapId == map.MapId))
            {
                map.MapId = _nextMapId++;
            }
            map.FilePath = StoreImage(map, map.FilePath);
            foreach (var node in map.NodeList)
            {
                node.Parent = map.Name;
                node.Device.RetainCount++;
            }
            MapInfoList.Add(map);
            MapList.Add(map.Name, map);
            MapDataManager.Instance.AddMapInfo(map);
            MapInfoListUpdated?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// 同じ名前のマップを置き換える (インポートの上書き)。The map keeps the old one's id and
        /// place, so its history goes on.
        /// </summary>
        public bool UpdateMapInfo(MapInfo map)
        {
            if (!MapList.TryGetValue(map.Name, out var old))
            {
                return false;
            }
            map.MapId = old.MapId;
            ReplaceImage(map, old.FilePath, map.FilePath);
            foreach (var node in old.NodeList)
            {
                node.Device.RetainCount--;
            }
            foreach (var node in map.NodeList)
            {
                node.Parent = map.Name;
                node.Device.RetainCount++;
            }
            MapInfoList[MapInfoList.IndexOf(old)] = map;
            MapList[map.Name] = map;
            MapDataManager.Instance.UpdateMapImage(map);
            MapInfoListUpdated?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// マップを削除する (ノードは呼び出し側が先に外す)
        /// </summary>
        public bool RemoveMapInfo(MapInfo map)
        {
            if (!MapInfoList.Remove(map))
            {
                return false;
            }
            MapList.Remove(map.Name);
            MapDataManager.Instance.RemoveMapInfo(map);
            DeleteImage(map.FilePath);
            MapInfoListUpdated?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// oldInfo.Name のマップの名前を変える
        /// </summary>
        public bool ResetMapInfoName(string newName, MapInfo oldInfo)
        {
            if (string.IsNullOrEmpty(newName) || MapList.ContainsKey(newName) || !MapList.TryGetValue(oldInfo.Name, out var map))
            {
                return false;
            }
            MapList.Remove(map.Name);
            map.Name = newName;
            MapList.Add(newName, map);
            foreach (var node in map.NodeList)
            {
                node.Parent = newName;
            }
            return true;
        }

        /// <summary>
        /// マップの画像を変える (履歴に新しい画像を追加する)
        /// </summary>
        public bool ResetMapInfoPath(string newPath, MapInfo map)
        {
            ReplaceImage(map, map.FilePath, newPath);
            return MapDataManager.Instance.UpdateMapImage(map);
        }

        /// <summary>
        /// Copies the image into the data folder as {MapId}{extension}, unless it is that file
        /// already; returns the stored path.
        /// </summary>
        private static string StoreImage(MapInfo map, string path)
        {
            Directory.CreateDirectory(DataPath);
            var stored = string.Format("{0}\\{1}{2}", DataPath, map.MapId, Path.GetExtension(path));
            if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(stored), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(path, stored, true);
            }
            return stored;
        }

        /// <summary>
        /// Stores newPath as the map's image and deletes the image it replaces, unless it is the
        /// same file.
        /// </summary>
        private static void ReplaceImage(MapInfo map, string oldPath, string newPath)
        {
            map.FilePath = StoreImage(map, newPath);
            if (!string.Equals(oldPath, map.FilePath, StringComparison.OrdinalIgnoreCase))
            {
                DeleteImage(oldPath);
            }
        }

        /// <summary>
        /// Deletes an image this manager stored in the data folder.
        /// </summary>
        private static void DeleteImage(string path)
        {
            if (!string.IsNullOrEmpty(path) && string.Equals(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFullPath(DataPath), StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// マップ構成を保存する (順序は MapInfoList の順)
        /// </summary>
        public bool SaveMap(Dictionary<string, MapInfo> maps)
        {
            try
            {
                Directory.CreateDirectory(DataPath);
                new XElement("maps",
                    new XAttribute("nextId", _nextMapId),
                    MapInfoList.Where(map => maps.ContainsKey(map.Name)).Select(ToXml)).Save(string.Format("{0}\\{1}", DataPath, MapFile));
            }
            catch (Exception e)
            {
                DebugLog.Output("SaveMap Error : {0}", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the saved maps in their order, their nodes on the shared devices (not found yet),
        /// each device retained once per placement.
        /// </summary>
        private void LoadMaps()
        {
            XElement root;
            try
            {
                root = XElement.Load(string.Format("{0}\\{1}", DataPath, MapFile));
            }
            catch (Exception e)
            {
                DebugLog.Output("LoadMaps : {0}", e.Message);
                return;
            }
            foreach (var element in root.Elements("map"))
            {
                var map = FromXml(element);
                map.MapId = (int)element.Attribute("id");
                foreach (var node in map.NodeList)
                {
                    node.Device.RetainCount++;
                }
                MapDataManager.Instance.LoadMapImageId(map);
                MapInfoList.Add(map);
                MapList[map.Name] = map;
            }
            _nextMapId = Math.Max((int?)root.Attribute("nextId") ?? 1, MapInfoList.Select(m => m.MapId + 1).DefaultIfEmpty(1).Max());
        }

        /// <summary>
        /// 一つのマップ (ノードと画像を含む) を XML ファイルに書き出す
        /// </summary>
        public bool Export(MapInfo map, string fileName)
        {
            try
            {
                var element = ToXml(map);
                element.Attribute("id").Remove();
                element.Attribute("file").Remove();
                element.Add(new XElement("image",
                    new XAttribute("extension", Path.GetExtension(map.FilePath)),
                    Convert.ToBase64String(File.ReadAllBytes(map.FilePath))));
                element.Save(fileName);
            }
            catch (Exception e)
            {
                DebugLog.Output("Export Error : {0}", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Export した XML ファイルからマップを読む。The image goes to a temporary file that the
        /// caller moves into the data folder, which is made here as SaveMap does, and the map
        /// gets a new id; null when the file cannot be read.
        /// </summary>
        public MapInfo Import(string fileName)
        {
            try
            {
                Directory.CreateDirectory(DataPath);
                var element = XElement.Load(fileName);
                var image = element.Element("image");
                var imagePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (string)image.Attribute("extension"));
                File.WriteAllBytes(imagePath, Convert.FromBase64String(image.Value));
                var map = FromXml(element);
                map.FilePath = imagePath;
                map.MapId = _nextMapId++;
                return map;
            }
            catch (Exception e)
            {
                DebugLog.Output("Import Error : {0}", e.Message);
                return null;
            }
        }

        private static XElement ToXml(MapInfo map)
        {
            return new XElement("map",
                new XAttribute("id", map.MapId),
                new XAttribute("name", map.Name),
                new XAttribute("file", map.FilePath ?? ""),
                new XAttribute("scale", map.Scale),
                map.NodeList.Select(node => new XElement("node",
                    new XAttribute("address", node.EthernetAddress),
                    new XAttribute("kind", node.IsAmcMeshDevice ? AmcKind : MeshKind),
                    new XAttribute("x", node.PosX),
                    new XAttribute("y", node.PosY),
                    new XAttribute("name", node.Name ?? ""))));
        }

        /// <summary>
        /// A map element's map, its nodes on the shared devices (not retained).
        /// </summary>
        private MapInfo FromXml(XElement element)
        {
            var map = new MapInfo((string)element.Attribute("name"), (string)element.Attribute("file"))
            {
                Scale = (double?)element.Attribute("scale") ?? 1.0,
            };
            foreach (var node in element.Elements("node"))
            {
                var name = (string)node.Attribute("name");
                var device = GetOrCreateDevice((string)node.Attribute("address"), (string)node.Attribute("kind") == AmcKind, name.Length > 0 ? name : null);
                map.AddNode(new Node(device)
                {
                    Parent = map.Name,
                    PosX = (int)node.Attribute("x"),
                    PosY = (int)node.Attribute("y"),
                });
            }
            return map;
        }

        #endregion
    }
}
