/*
 * Builds the drawable items of a mesh/WDS network map from a node list: connection lines, route
 * lines, RSSI labels and filter icons. The plain methods read each node's live device data; the
 * troubleshoot methods read DeviceHistory records, matched to nodes by Ethernet address.
 * GetMeshMap keys nodes by address string, and byte addresses are turned into colon-joined
 * uppercase hex before each lookup. A connection is drawn only when both ends report each other.
 * Connection lines are built first, because the route, filter-icon and selection methods take
 * them, or route lines derived from them, as input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
  /// <summary>
  /// Holds only static builders and no fields, so calls share no data except the lists a caller
  /// passes from one method to the next.
  /// </summary>
  public class LineCreater
  {
    #region ConnectLineCreator

    /// <summary>
    /// LineInfoの型がMeshLineかチェックをする
    /// </summary>
    /// <param name="line">チェックしたいLineInfoのインスタンス</param>
    /// <returns>Trueの場合、MeshLineと同じ型である。</returns>
    private static bool IsMeshLine(LineInfo line)
    {
      // Returns false for a null line, so the result of a Find that matched nothing can be passed
      // in directly.
      return line != null && line is MeshLine;
    }

    /// <summary>
    /// 接続線を作成する。
    /// </summary>
    /// <param name="nodeList">現在表示している装置のリストを指定してください。装置が生きているかを確認しています。</param>
    /// <returns>装置間の接続線のリスト</returns>
    public static List<LineInfo> CreateAllConnectLines(List<Node> nodeList)
    {
      // Both ends of a link each add their own directed line when both are Ok and report each
      // other, so A→B and B→A normally both appear here.
      var lineList = new List<LineInfo>();


      // Null or empty input yields an empty list, never null.
      if (nodeList == null || nodeList.Count == 0)
      {
        return lineList;
      }
      // Only Ok nodes are put in the map, so a reported link to a stopped device is dropped at the
      // lookup in _AddLine.
      var meshMap = GetMeshMap(nodeList);
      //登録用
      void _AddLine(Node node, byte[] dstAddress, bool? isFiltered, uint? metric, sbyte? rssi, DeviceConnectType connectType)
      {
        // _AddLine captures meshMap and lineList; it checks one reported neighbour of node and
        // adds at most one line. A null neighbour address adds nothing.
        if (dstAddress == null)
          return;

        // Each byte becomes two uppercase hex digits joined by colons (byte 10 gives "0A"), the
        // same spelling the map lookup and the reverse-listing comparisons expect.
        string dstAddr = string.Join(":", dstAddress.Select(d => d.ToString("X2")));

        //与えられた接続先アドレスから装置を特定する。
        if (!meshMap.ContainsKey(dstAddr))
          return;

        //接続先の装置
        Node targetNode = meshMap[dstAddr];
        // A mesh line is drawn only if the target is a MeshDevice whose own connection list
        // contains node's WlanEthernetAddress, so a link reported by one side only produces
        // nothing.
        if (connectType == DeviceConnectType.Mesh)
        {
          if (targetNode.Device is MeshDevice meshDevice)
          {
            if (meshDevice?.MeshConnect?.ConnectionList?.ToList()
              .Find(connectInfo => string.Compare(node.WlanEthernetAddress, string.Join(":", connectInfo.Address.Select(t => t.ToString("X2")))) == 0) != null)
            {
              // IsFiltered is a bool?, so null counts as not filtered and gives LineMode.Normal;
              // the metric is passed through as reported.
              LineInfo line = new MeshLine(node, targetNode, metric, isFiltered == true ? LineMode.FilteringLine : LineMode.Normal);
              lineList.Add(line);
              return;
            }
          }
        }
        //WDS,WDS5GHzの場合
        if (connectType == DeviceConnectType.WDS_24GHz || connectType == DeviceConnectType.WDS_5GHz)
        {
          // Both ends must be WdsDevice; for the Mesh connect type this block is not entered, so a
          // failed mesh check simply adds no line.
          if (node?.Device is WdsDevice srcWds)
          {
            if (targetNode?.Device is WdsDevice targetWds)
            {
              // Only a 2.4 GHz line is rejected as a duplicate; each node's 5 GHz info is handled
              // first, so an existing WDSLine for the pair keeps the 5 GHz reading.
              if (connectType == DeviceConnectType.WDS_24GHz && lineList.FirstOrDefault(dp => dp is WDSLine && dp.CompareDevice(node, targetNode)) != null)
              {
                return;
              }

              // The source is matched by its station (VapSta) address for the same band, since
              // that is what is compared with the target's child list below.
              var sourceAddress = connectType == DeviceConnectType.WDS_24GHz ? srcWds.VapSta24Address : srcWds.VapSta5Address;
              // The line is added only if the target's child list for that band contains the
              // source; a null child container yields null here and no line.
              if ((connectType == DeviceConnectType.WDS_24GHz ? targetWds.AmcMeshChildren_24 : targetWds.AmcMeshChildren_5)?.Children.ToList()
                .Find(childInfo =>
                  string.Compare(sourceAddress, string.Join(":", childInfo.Address.Select(y => y.ToString("X2")))) == 0) != null)
              {
                LineInfo line = new WDSLine(node, targetNode, rssi);
                lineList.Add(line);
              }
            }
          }
        }
      }

      // A node that is not Ok adds no lines of its own, and links toward it are dropped because
      // meshMap omits it.
      foreach (var node in nodeList)
      {
        if (node.DeviceStatus == DeviceStatus.Ok)
        {
          if (node.IsMeshDevice)
          {
            // IsMeshDevice chooses the branch, but the cast is still checked, so a node flagged
            // mesh whose Device is not a MeshDevice adds nothing.
            var list = (node?.Device as MeshDevice)?.MeshConnect?.ConnectionList;
            if (list != null)
            {
              foreach (var connect in list)
              {
                _AddLine(node, connect.Address, connect.IsFiltered, connect.Metrics, null, DeviceConnectType.Mesh);
              }
            }
          }
          else
          {
            var wds = node?.Device as WdsDevice;
            // Each band is tried on its own. If 2.4 GHz were handled first, its line would be
            // added and the 5 GHz line added too, because only 2.4 GHz is checked for duplicates.
            var info5 = wds?.AMCMeshConnect_5; if (info5 != null) _AddLine(node, info5.Address, null, null, info5.Rssi, DeviceConnectType.WDS_5GHz);
            var info24 = wds?.AMCMeshConnect_24; if (info24 != null) _AddLine(node, info24.Address, null, null, info24.Rssi, DeviceConnectType.WDS_24GHz);
          }
        }
      }

      // Lines are returned without merging; FilteringConnectLines can reduce them to one per
      // CompareDevice match.
      return lineList;
    }

    /// <summary>
    /// 選択された装置に繋がってる線を作る
    /// </summary> 
    /// <param name="allConnectedLines">装置間の全ての接続線</param>
    /// <param name="routeLines">経路線</param>
    /// <param name="selectedNode">選択されている装置のノード</param>  
    public static List<LineInfo> CreateSelectedConnectLines(List<LineInfo> allConnectedLines, List<LineInfo> routeLines, Node selectedNode, Node endpointNode)
    {
      // Result: lines leaving selectedNode that no route line already covers.
      var selectedConnectLine = new List<LineInfo>();
      var connectedLineList = new List<LineInfo>();
      // No selection means nothing to show; once a node is selected, allConnectedLines must be
      // non-null.
      if (selectedNode == null)
      {
        return selectedConnectLine;
      }

      if (endpointNode != null)
      {
        // With an endpoint only the first line directed from the selection to that endpoint is
        // taken; the reverse-direction line is not considered.
        var endpointLine = allConnectedLines.FirstOrDefault(line => line.SourceNode.Equals(selectedNode) && line.TargetNode.Equals(endpointNode));
        if (endpointLine != null)
        {
          connectedLineList.Add(endpointLine);
        }
      }
      else
      {
        // Without an endpoint every line whose SourceNode equals the selection is taken, which is
        // only its outgoing direction.
        connectedLineList = allConnectedLines.Where(line => line.SourceNode.Equals(selectedNode)).ToList();
      }

      foreach (var line in connectedLineList)
      {
        // A line is dropped when any route line matches it by CompareDevice, so the route line is
        // shown for that pair instead.
        if (routeLines.FirstOrDefault(routeLine => routeLine.CompareDevice(line)) == null)
        {
          selectedConnectLine.Add(line);
        }
      }

      return selectedConnectLine;
    }

    /// <summary>
    /// 最悪ケースの線が残った状態になるようフィルタリングする
    /// </summary>
    /// <param name="allConnectedLines">フィルタリングしたい装置のリスト</param>
    /// <returns></returns>
    public static List<LineInfo> FilteringConnectLines(List<LineInfo> allConnectedLines)
    {
      // The output holds one line per CompareDevice match, in first-seen order, except that a
      // replaced line moves to the end.
      List<LineInfo> filteringLines = new List<LineInfo>();

      foreach (var connectLine in allConnectedLines)
      {
        // A linear search over the output on every input line, so the cost grows with the square
        // of the line count.
        var existLine = filteringLines.FirstOrDefault(line => line.CompareDevice(connectLine));
        if (existLine == null)
        {
          filteringLines.Add(connectLine);
        }
        else
        {
          // Only MeshLine pairs are merged; for any other duplicate, such as a second WDSLine, the
          // first one seen is kept unchanged.
          if (connectLine is MeshLine newLine && existLine is MeshLine oldLine)
          {
            // Filtering state wins: a filtered line keeps its mode and takes the normal line's
            // Metrics. existLine is the object from the input list, so these assignments also
            // change that input line. Example: A→B filtered with metric 10, then B→A normal with
            // metric 5, leaves one filtered line with metric 5.
            if (oldLine.Mode == LineMode.FilteringLine && newLine.Mode == LineMode.Normal)
            {
              //優先順位の高い線の属性にする。
              oldLine.Metrics = newLine.Metrics;
            }
            else if (oldLine.Mode == LineMode.Normal && newLine.Mode == LineMode.FilteringLine)
            {
              //優先順位の高い線の属性にする。
              oldLine.Mode = newLine.Mode;
            }
            else if (newLine.IsWorse(oldLine))
            {
              //既にある線が優先順位が高い場合、削除し入れ替える。
              filteringLines.Remove(existLine);
              // With equal modes, the line that IsWorse reports as worse is kept, so each pair
              // ends up showing its worst case.
              filteringLines.Add(connectLine);
            }
          }
        }
      }

      return filteringLines;
    }

    #endregion

    #region RssiCreator

    /// <summary>
    /// RSSI情報を作成する。
    /// </summary>  
    /// <param name="nodeList">装置のリスト</param>
    /// <param name="selectedNode">選択されたノードインスタンスを用意してください。そのノードから得られるRSSI情報を出力できます。</param> 
    public static List<RSSIInfo> CreateRssiList(List<Node> nodeList, Node selectedNode, Node endPointNode)
    {
      //戻り値リスト
      var rssiList = new List<RSSIInfo>();

      //パラメータチェック
      //選択された装置が生きているかを確認する。
      if (nodeList == null || nodeList.Count == 0 || selectedNode == null || selectedNode.DeviceStatus != DeviceStatus.Ok)
      {
        // No usable selection, or a selection that is not Ok, gives an empty list.
        return rssiList;
      }

      //装置が生きているかを確認し、WLAN MACアドレスをキーに装置を取得できるようにしておく
      var meshMap = GetMeshMap(nodeList);

      //選択された装置がメッシュ装置
      if (selectedNode.Device is MeshDevice srcMesh)
      {
        //選択された装置が持ってるMesh接続RSSI情報がなければ終了
        var list = srcMesh?.MeshConnect?.ConnectionList;
        if (list != null)
        {
          foreach (var connect in list)
          {
            // A mesh source is identified to its neighbours by WlanAddress, the value their
            // connection lists are compared with.
            _AddRssiInfo(srcMesh.WlanAddress, connect.Address, connect.Rssi, DeviceConnectType.Mesh);
          }
        }
      }
      else if (selectedNode.Device is WdsDevice srcWds)
      {
        var info5 = srcWds?.AMCMeshConnect_5;
        if (info5 != null)
        {
          // 5 GHz goes first, so the 2.4 GHz duplicate check in _AddRssiInfo keeps the 5 GHz
          // reading for a pair reached on both bands.
          _AddRssiInfo(srcWds.VapSta5Address, info5.Address, info5.Rssi, DeviceConnectType.WDS_5GHz);
        }
        var info24 = srcWds?.AMCMeshConnect_24;
        if (info24 != null)
        {
          _AddRssiInfo(srcWds.VapSta24Address, info24.Address, info24.Rssi, DeviceConnectType.WDS_24GHz);
        }
      }

      //内部メソッド
      void _AddRssiInfo(string srcAddress, byte[] dstAddress, sbyte? rssi, DeviceConnectType connectType)
      {
        // _AddRssiInfo captures meshMap, rssiList, selectedNode and endPointNode; as in _AddLine,
        // the target must report the source back before a reading is added.
        if (dstAddress == null)
          return;
        string addr = string.Join(":", dstAddress.Select(d => d.ToString("X2")));
        //与えられたアドレスから装置を確定する。
        if (!meshMap.ContainsKey(addr))
          return;
        var targetNode = meshMap[addr];

        //メッシュモードの場合
        if (connectType == DeviceConnectType.Mesh)
        {
          // A mesh reading counts only if the target is a MeshDevice whose own connection list
          // contains srcAddress.
          if (!(targetNode.Device is MeshDevice meshDevice) ||
              meshDevice?.MeshConnect?.ConnectionList?.ToList()
            .Find(connectInfo => string.Compare(srcAddress, string.Join(":", connectInfo.Address.Select(t => t.ToString("X2")))) == 0) == null)
          {
            return;
          }
        }

        //WDSモードの場合
        if (connectType == DeviceConnectType.WDS_24GHz || connectType == DeviceConnectType.WDS_5GHz)
        {
          // A WDS reading needs a WdsDevice target; a second, 2.4 GHz reading for a pair already
          // listed is dropped.
          if (!(targetNode.Device is WdsDevice targetWds))
          {
            return;
          }

          if (connectType == DeviceConnectType.WDS_24GHz && rssiList.FirstOrDefault(r => r.CompareDevice(selectedNode, targetNode)) != null)
          {
            return;
          }

          // The target's child list for the same band must contain the source's station address,
          // or the reading is dropped.
          if ((connectType == DeviceConnectType.WDS_24GHz ? targetWds.AmcMeshChildren_24 : targetWds.AmcMeshChildren_5)?.Children.ToList().Find(childInfo => string.Compare(srcAddress, string.Join(":", childInfo.Address.Select(b => b.ToString("X2")))) == 0) == null)
          {
            return;
          }
        }


        // A null or zero RSSI is treated as no measurement: a reading of -62 is added, 0 is not.
        if (rssi.HasValue && rssi.Value != 0)
        {
          // With an endpoint, only the reading toward that node is kept; without one, every
          // confirmed neighbour's reading is kept.
          if (endPointNode == null || endPointNode.Equals(targetNode))
          {
            rssiList.Add(new RSSIInfo(selectedNode, targetNode, rssi));
          }
        }


      }

      return rssiList;
    }
    #endregion

    #region FilterIconCreator

    /// <summary>
    /// フィルタアイコンの情報を作成する。
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="connectionLines">接続線の情報</param>
    public static List<FilterIconInfo> CreateFilterInfoList(List<Node> nodeList, List<LineInfo> connectionLines)
    {
      // Produces one icon per unordered node pair; a pair's icon is filtered if any of its lines
      // is a FilteringLine.
      var filterList = new List<FilterIconInfo>();
      //枝切りされている装置と、枝切りされていない装置の情報を作成する。
      foreach (var connectInfo in connectionLines)
      {
        var sourceNode = connectInfo.SourceNode;
        var targetNode = connectInfo.TargetNode;
        var info = new FilterIconInfo(sourceNode, targetNode)
        {
          IsFiltered = connectInfo.Mode == LineMode.FilteringLine
        };

        // The pair is matched in both directions, so lines A→B and B→A share one icon, which keeps
        // the first line's orientation.
        var filteredInfo = filterList.Find(registered => (registered.SourceNode.Equals(sourceNode) && registered.TargetNode.Equals(targetNode)) ||
                                                   (registered.SourceNode.Equals(targetNode) && registered.TargetNode.Equals(sourceNode)));
        if (filteredInfo == null)
        {
          filterList.Add(info);
        }
        else
        {
          //既に存在する線が枝切りされていて、今回の線が枝切りされていない場合フィルタ記号を表示する。
          if (!filteredInfo.IsFiltered && info.IsFiltered)
          {
            // The flag only moves from false to true. A normal A→B followed by a filtered B→A
            // gives one filtered icon, and the reverse order gives the same.
            filteredInfo.IsFiltered = info.IsFiltered;
          }
        }
      }

      return filterList;
    }

    /// <summary>
    /// 選択された装置上にのみ、フィルタアイコンを表示する情報を作成する
    /// </summary>
    /// <param name="filterList">表示されているフィルタアイコンのリスト</param>
    /// <param name="routeLines">経路線</param>
    /// <param name="selectedNode">選択されている装置情報</param>
    public static List<FilterIconInfo> CreateSelectedFilterList(List<FilterIconInfo> filterList, List<LineInfo> routeLines, Node selectedNode, Node endpointNode)
    {
      var selectedFilterList = new List<FilterIconInfo>();
      //選択されている装置がなければ全て表示する
      if (selectedNode == null)
      {
        // With no selection the input list itself is returned, not a copy, so changes to the
        // result also change the caller's list.
        selectedFilterList = filterList;
      }
      else
      {
        foreach (var filter in filterList)
        {
          // An icon on any route hop, in either direction, is kept whatever the endpoint.
          if (routeLines.FirstOrDefault(line =>
            (line.SourceNode.Equals(filter.SourceNode) && line.TargetNode.Equals(filter.TargetNode)) ||
            (line.SourceNode.Equals(filter.TargetNode) && line.TargetNode.Equals(filter.SourceNode))) != null)
          {
            selectedFilterList.Add(filter);
          }
          else if (endpointNode != null)
          {
            // Otherwise, with an endpoint, only the icon between the selection and the endpoint
            // (either order) is kept.
            if ((filter.SourceNode.Equals(selectedNode) && filter.TargetNode.Equals(endpointNode)) ||
                (filter.SourceNode.Equals(endpointNode) && filter.TargetNode.Equals(selectedNode)))
            {
              selectedFilterList.Add(filter);
            }
          }
          else if (filter.SourceNode.Equals(selectedNode) || filter.TargetNode.Equals(selectedNode))
          {
            // Without an endpoint, any icon touching the selection is kept.
            selectedFilterList.Add(filter);
          }
        }
      }

      return selectedFilterList;
    }
    #endregion

    #region RouteLineCreator

    /// <summary>
    /// 全経路線情報を返す
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="connectionLines">接続線の情報</param>
    public static List<LineInfo> CreateAllRouteLines(List<Node> nodeList, List<LineInfo> connectionLines)
    {
      var lineList = new List<LineInfo>();
      // Null inputs give an empty list.
      if (nodeList == null || connectionLines == null)
      {
        return lineList;
      }

      var meshMap = GetMeshMap(nodeList);

      foreach (var sourceNode in nodeList)
      {
        //存在しない装置は省く
        if (!(sourceNode.DeviceStatus == DeviceStatus.Ok &&
            sourceNode?.Device is MeshDevice srcMesh) ||
            srcMesh.IsWrongMesh)
          continue;

        // Each route entry contributes only its first hop, from the source to the via node; the
        // final target is not followed here.
        foreach (var entry in srcMesh.MeshRoute.RouteList)
        {
          string viaAddress = string.Join(":", entry.ViaAddress.Select(b => b.ToString("X2")));
          //MACアドレスを装置に変換する。
          Node viaNode;
          // A via address missing from meshMap belongs to an unknown or stopped device, so that
          // hop is skipped.
          if (!meshMap.ContainsKey(viaAddress))
            continue;

          viaNode = meshMap[viaAddress];

          //装置がなければ、線を作らない
          if (viaNode.Device.DeviceStatus != DeviceStatus.Ok)
            continue;

          //メッシュ線を接続線から探す。
          var connectedLine = connectionLines.Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(viaNode));
          //接続線がある場合は線を作る
          if (IsMeshLine(connectedLine))
          {
            // The hop is drawn only if a directed source→via connection line exists and is a
            // MeshLine; its Metrics are copied into a TargetLine.
            MeshLine newLine = new MeshLine(sourceNode, viaNode, (connectedLine as MeshLine).Metrics, LineMode.TargetLine);
            //登録する線が先に登録されている線よりも悪い場合は登録しない。
            if (lineList.FirstOrDefault(line => line.CompareDevice(newLine)) is MeshLine registeredLine)
            {
              // Hops for the same pair are merged by CompareDevice: the new line replaces the
              // registered one unless IsWorse reports the registered one as worse, and a
              // replacement moves to the end.
              if (!registeredLine.IsWorse(newLine))
              {
                lineList.Remove(registeredLine);
                lineList.Add(newLine);
              }
            }
            else
            {
              lineList.Add(newLine);
            }
          }
        }
      }
      return lineList;
    }

    /// <summary>
    /// 経路線情報を返す
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="connectionLines">接続線の情報</param>
    /// <param name="selectedNode">選択されている装置情報</param>
    /// <param name="loopNodes">When given, receives the nodes of every trace that came back to a node it had passed (a routing loop), keyed by WLAN address.</param>
    public static List<LineInfo> CreateRouteLines(List<Node> nodeList, List<LineInfo> connectionLines, Node selectedNode, Node endPointNode, Dictionary<string, Node> loopNodes = null)
    {
      //戻り値用のリスト
      var lineList = new List<LineInfo>();

      //渡された情報に問題ないかをチェックする
      if (!(selectedNode?.Device is MeshDevice srcDevice) || srcDevice.DeviceStatus != DeviceStatus.Ok ||
          srcDevice.WlanAddress == null ||
          srcDevice.MeshRoute?.RouteList == null)
      {
        // Tracing needs an Ok mesh selection with a WLAN address and a route table; otherwise the
        // result is empty.
        return lineList;
      }

      //渡された装置情報から、WLAN MACアドレスをキーに装置を作れるようにする。（複数の装置情報を持つことがあるため）
      //WLAN MACアドレスを今後使用するためアドレスを先に取り出しておく
      var srcAddress = srcDevice.WlanAddress;

      MeshDevice meshDevice = endPointNode?.Device as MeshDevice;
      // An endpoint that is null or not a MeshDevice gives an empty endAddress, and then every
      // route target is traced.
      var endAddress = meshDevice == null ? string.Empty : meshDevice.WlanAddress;


      foreach (var routeInfo in srcDevice.MeshRoute.RouteList)
      {
        // A new loop guard for each target: hops shared by several targets are traced and added
        // once per target, so lineList can hold repeated pairs.
        var workedList = new Dictionary<string, Node>();
        var targetAddress = string.Join(":", routeInfo.TargetAddress.Select(b => b.ToString("X2")));
        // Only the route entry whose formatted TargetAddress equals endAddress is traced when an
        // endpoint is given.
        if (string.IsNullOrEmpty(endAddress) || string.Compare(targetAddress, endAddress) == 0)
        {
          // lineList and workedList are shared by every level of the recursion, and
          // CreateRouteLine appends to lineList directly.
          CreateRouteLine(nodeList, connectionLines, selectedNode, srcAddress, targetAddress, ref lineList, ref workedList, loopNodes);
        }
      }

      return lineList;
    }

    /// <summary>
    /// 経路線を作成するための再帰メソッド
    /// </summary>
    /// <param name="nodeList">装置のリスト</param>
    /// <param name="connectionLines">接続線のリスト</param>
    /// <param name="sourceAddress">変換元アドレス</param>
    /// <param name="targetAddress">変換先アドレス</param>
    /// <param name="lineList">戻り値用のリスト</param>
    /// <param name="workedList">処理済みの装置のリスト</param>
    private static void CreateRouteLine(List<Node> nodeList, List<LineInfo> connectionLines, Node selectedNode, string sourceAddress, string targetAddress, ref List<LineInfo> lineList, ref Dictionary<string, Node> workedList, Dictionary<string, Node> loopNodes)
    {
      //渡された情報をチェック
      if (!(selectedNode?.Device is MeshDevice selectedDevice) ||
          nodeList == null ||
          string.IsNullOrEmpty(sourceAddress) ||
          string.IsNullOrEmpty(targetAddress))
      {
        // selectedNode is only checked to be a MeshDevice; the hop being traced is named by
        // sourceAddress.
        return;
      }

      //渡された装置情報から、WLAN MACアドレスをキーに装置を作れるようにする。（複数の装置情報を持つことがあるため）
      var meshMap = GetMeshMap(nodeList);

      // meshMap is rebuilt on every recursion level, once per hop; both the current source and the
      // target must be mapped, live nodes.
      if (meshMap.Count == 0 || !meshMap.ContainsKey(sourceAddress) || !meshMap.ContainsKey(targetAddress))
      {
        return;
      }

      //Key変換元の装置
      Node sourceNode = meshMap[sourceAddress];
      //Value変換先の装置
      Node targetNode = meshMap[targetAddress];

      // The current hop's own route table is used. A source flagged IsWrongMesh, or a target that
      // is not an Ok MeshDevice, ends the trace without a line.
      if (sourceNode?.Device is MeshDevice srcDevice &&
          !srcDevice.IsWrongMesh &&
          targetNode?.Device is MeshDevice targetDevice &&
          targetDevice.DeviceStatus == DeviceStatus.Ok)
      {
        //不正なメッシュ装置でなく、先の装置が有効かをチェックする。
        //変換先装置
        var route = srcDevice.MeshRoute.RouteList.ToList().Find(info => string.Join(":", info.TargetAddress.Select(b => b.ToString("X2"))) == targetAddress);
        // If this source has no route to the target, the trace stops here.
        if (route != null)
        {
          //変換先装置のWLAN MACアドレスを作成
          var viaAddress = string.Join(":", route.ViaAddress.Select(b => b.ToString("X2")));

          //経由先の装置がマップにない場合、再帰を止める。
          if (!meshMap.ContainsKey(viaAddress))
          {
            return;
          }
          //更新用装置を取得する。
          Node viaNode = meshMap[viaAddress];
          // A via equal to the target means the last hop; it is drawn from the source→target
          // connection line if that line is a MeshLine.
          if (string.Compare(viaAddress, targetAddress) == 0)
          {
            //経由先と変換先のアドレスが同じ＝最終地点
            //最終地点と現在地点の線を探す。
            var connectedLine = connectionLines.ToList().Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(targetNode));
            //線を作成できる場合
            if (IsMeshLine(connectedLine))
            {
              MeshLine newLine = new MeshLine(sourceNode, targetNode, (connectedLine as MeshLine).Metrics, LineMode.TargetLine);
              lineList.Add(newLine);
            }
          }
          else if (srcDevice.MeshRoute.RouteList.ToList().Find(info => string.Join(":", info.TargetAddress.Select(b=>b.ToString("X2"))) == viaAddress) != null)
          {
            //変換先装置まで行く経路であるかをチェックし、そうでなければ線を引かない。
            var connectedLine = connectionLines.ToList().Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(viaNode));
            // The via node must also be a route target of this source, and the directed source→via
            // connection line must exist as a MeshLine, or the trace stops.
            if (connectedLine == null || !(connectedLine is MeshLine))
            {
              return;
            }

            //処理済みとしてマークされている場合はループさせない
            if (workedList.ContainsKey(viaAddress))
            {
              // Coming back to a passed node is a routing loop. The nodes this trace passed are
              // reported: the loop and the hops that led into it.
              if (loopNodes != null)
              {
                // Every node this trace has marked is copied into loopNodes, overwriting entries
                // with the same key. Example: A→B→C→B reports B and C. The start is never marked
                // beforehand, so a loop back to it is caught one hop later, after the hop back has
                // been drawn.
                foreach (var worked in workedList)
                  loopNodes[worked.Key] = worked.Value;
              }
              return;
            }

            //接続先の装置を記録し再帰へ
            workedList.Add(viaAddress, viaNode);
            //線を作成し戻り値用リストに入れる
            MeshLine newLine = new MeshLine(sourceNode, viaNode, (connectedLine as MeshLine).Metrics, LineMode.TargetLine);
            // The line is added before recursing, so a trace that later dead-ends keeps its
            // partial hops in lineList.
            lineList.Add(newLine);
            // Example: A routes to D via B, and B routes to D via D. The first call draws A→B and
            // marks B; the recursive call from B finds via equal to target and draws B→D.
            CreateRouteLine(nodeList, connectionLines, selectedNode, viaAddress, targetAddress, ref lineList, ref workedList, loopNodes);
          }
        }
      }
    }
    #endregion

    #region TroubleShootCreator

    /// <summary>
    /// Resolves a byte address to a mapped node and that node's history record, matched by Ethernet
    /// address. It returns true only when both exist and the recorded device is Ok. targetNode can
    /// stay set when false is returned, so callers must test the result first.
    /// </summary>
    private static bool GetValidateHistory(List<DeviceHistory> historyList, Dictionary<string, Node> meshMap, byte[] targetAddress, out Node targetNode, out DeviceHistory targetHistory)
    {
      targetNode = null;
      targetHistory = null;

      string addr = string.Join(":", targetAddress.Select(b => b.ToString("X2")));
      if (!meshMap.ContainsKey(addr))
      {
        return false;
      }
      targetNode = meshMap[addr];

      //装置情報が存在しているかを確認する。
      var ethernetAddr = targetNode.Device.EthernetAddress;
      // The first history with an equal EthernetAddress is used; none leaves targetHistory null
      // and yields false.
      targetHistory = historyList.Find(history => string.Compare(history.Device.EthernetAddress, ethernetAddr) == 0);
      //装置が停止中なら処理なし
      if (targetHistory?.Device?.DeviceStatus != DeviceStatus.Ok)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 全接続線情報を返す
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="historyList">装置情報（履歴）</param>
    /// <returns>装置間の接続線のリスト</returns>
    public static List<LineInfo> CreateTroubleshootAllConnectLines(List<Node> nodeList, List<DeviceHistory> historyList)
    {
      //返す用のlistを準備
      List<LineInfo> lineList = new List<LineInfo>();

      //WLAN MACアドレスをKeyにNodeを作れるようにする。
      var meshMap = GetMeshMap(nodeList);

      //ネットマップにある装置分繰り返す (a WDS unit is listed under each of its addresses, and is taken once)
      foreach (var node in meshMap.Values.Distinct())
      {
        //装置情報が存在しているかを確認する。
        var srcHistory = historyList.Find(history => string.Compare(history.Device.EthernetAddress, node.Device.EthernetAddress) == 0);
        // Source data comes from the history record, not the live device; a node without history,
        // or with a history of another kind, adds nothing.
        if ((srcHistory is MeshDeviceHistory srcMesh))
        {
          //メッシュ情報を取得する
          var list = srcMesh.Connect?.ConnectionList;
          if (list != null)
          {
            //装置間の線を構築する
            foreach (var connection in list)
            {
              // A null entry or a null address is skipped before any formatting is attempted.
              if(connection?.Address == null)
              {
                continue;
              }

              //メッシュ情報に記録されている相手側メッシュ装置のアドレスを使用して、対象メッシュ情報を探す。
              if (GetValidateHistory(historyList, meshMap, connection.Address, out Node targetNode, out DeviceHistory targetHistory) &&
                    targetHistory is MeshDeviceHistory)
              {
                // The target's recorded connection list must contain this node's
                // WlanEthernetAddress; the wireless mode comes from the source history's Hal.
                if (((targetHistory as MeshDeviceHistory)?.Connect?.ConnectionList)?.ToList()
                    .Find(connectInfo => string.Compare(node.WlanEthernetAddress, string.Join(":", connectInfo.Address.Select(b => b.ToString("X2")))) == 0) != null)
                {
                  //線を作る
                  MeshLine newLine = new MeshLine(node, targetNode, connection.Metrics, GetWirelessMode((srcHistory as MeshDeviceHistory).Hal), connection.IsFiltered == true ? LineMode.FilteringLine : LineMode.Normal);
                  lineList.Add(newLine);
                }
              }
            }
          }
        }
        else if (srcHistory is WDSDeviceHistory srcWDS)
        {
          //線を作る
          if (!(node?.Device is WdsDevice wdsDevice))
            continue;
          //WDSなので片方だけの線を作る。
          var duel24 = srcWDS.Connection24;
          // When both band records exist, only the one with the newer GetTime is used, and equal
          // times keep both. Example: a 2.4 GHz record read later than the 5 GHz one drops the 5
          // GHz record.
          var duel5 = srcWDS.Connection5;
          //duelの時間を比較して新しいものを使用する。
          if (duel24 != null && duel5 != null)
          {
            if (duel24.GetTime.CompareTo(duel5.GetTime) == 0)
            {
              //同時刻GetTimeの場合、基本的にRSSI(IEEE80211_SCANRES_NONBLOCKING防止)と推定しているので、両方残す
            }
            else if (duel24.GetTime.CompareTo(duel5.GetTime) > 0)
            {
              duel5 = null;
            }
            else
            {
              duel24 = null;
            }
          }
          // AddWDS ignores a record whose address is null or all zero bytes. 5 GHz goes first, so
          // a later 2.4 GHz line for a pair already drawn is dropped.
          if (duel5 != null)
          {
            AddWDS(duel5, false);
          }
          if (duel24 != null)
          {
            AddWDS(duel24, true);
          }

          //内部メソッドで WDS 線を追加
          void AddWDS(Garlatix.Landerex.LanderexTagNetMeshAmcConnection amcConnection, bool using24Band)
          {
            //アドレスがちゃんとあるかを確認し、有効なMACアドレスであるかを確認する。
            if (amcConnection?.Address == null || !amcConnection.Address.Any(m => m != 0))
              return;
            //AMCMeshConnectionInfoのアドレスが生きている装置かを確認する。
            //ネットマップにある装置情報を使用して、対象が存在しているか確認する。
            if (!GetValidateHistory(historyList, meshMap, amcConnection.Address, out Node targetNode, out DeviceHistory targetHistory))
            {
              return;
            }

            // When the target's history is WDS history, its child list for the band must contain
            // this device's station address; for any other history kind this check is not made.
            if (targetHistory is WDSDeviceHistory targetWDS)
            {
              //WDSのもう片方の装置をAMCMeshChildren情報を使用して、WLAN MACアドレスから探す
              if ((using24Band ? (targetWDS).Children24 : (targetWDS).Children5)?.Children?.ToList()
              .Find(childInfo =>
                string.Compare(using24Band ? wdsDevice.VapSta24Address : wdsDevice.VapSta5Address, string.Join(":", childInfo.Address.Select(b => b.ToString("X2")))) == 0) == null)
              {
                return;
              }
            }

            //線を作る
            WDSLine newLine = new WDSLine(node, targetNode, amcConnection.Rssi);
            //今作る線が２．４GHzの線であるが、既に線が作成されてる場合はなにもしない。
            if (using24Band &&
              lineList.FirstOrDefault(l => l is WDSLine && l.CompareDevice(newLine)) != null)
            {
              return;
            }

            // The WDSLine is built only from the two nodes and the recorded RSSI.
            lineList.Add(newLine);
          }
        }
      }
      //戻り値用リストにデータを入れる
      return lineList;
    }




    /// <summary>
    /// 経路線情報を返す
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="connectionLines">接続線の情報</param>
    public static List<LineInfo> CreateTroubleshootRouteLines(List<Node> nodeList, List<LineInfo> connectionLines, List<DeviceHistory> historyList, Node selectedNode, Node endPointNode)
    {
      //戻り値用のリスト
      var lineList = new List<LineInfo>();
      //渡された情報に問題ないかをチェックする
      if (!(selectedNode?.Device is MeshDevice srcDevice) || srcDevice.DeviceStatus != DeviceStatus.Ok ||
          srcDevice.WlanAddress == null)
      {
        return lineList;
      }

      //渡された装置情報から、WLAN MACアドレスをキーに装置を作れるようにする。（複数の装置情報を持つことがあるため）
      //WLAN MACアドレスを今後使用するためアドレスを先に取り出しておく
      var srcAddress = srcDevice.WlanAddress;

      MeshDevice meshDevice = endPointNode?.Device as MeshDevice;
      // An endpoint that is null or not a MeshDevice gives an empty endAddress, so every recorded
      // route target is traced.
      var endAddress = meshDevice == null ? string.Empty : meshDevice.WlanAddress;

      //経路情報を履歴情報より抜き取る

      //渡された装置が生きているかを確認する。
      if(historyList.Find(history => string.Compare(history.Device.EthernetAddress, selectedNode.Device.EthernetAddress) == 0) is MeshDeviceHistory srcHistory)
      { 
        //ルート情報から経路情報を抜き取る
        var list = srcHistory.Route?.RouteList;
        // Routes come from the selection's history; without a mesh history or a route list the
        // result is empty.
        if (list != null)
        {
          foreach (var routeInfo in list)
          {
            //線を作るための情報
            var workedList = new Dictionary<string, Node>();
            string targetAddress = string.Join(":", routeInfo.TargetAddress.Select(b => b.ToString("X2")));
            if (string.IsNullOrEmpty(endAddress) || string.Compare(targetAddress, endAddress) == 0)
            {
              // A new loop guard for each target; lines of shared hops are added once per target.
              CreateTroubleshootRouteLine(selectedNode, nodeList, historyList, connectionLines, srcAddress, targetAddress, ref lineList, ref workedList);
            }
          }
        }
      }
      return lineList;
    }

    /// <summary>
    /// 経路線を作成するための再帰メソッド
    /// </summary>
    /// <param name="nodeList">装置のリスト</param>
    /// <param name="connectionLines">接続線のリスト</param>
    /// <param name="sourceAddress">変換元アドレス</param>
    /// <param name="targetAddress">変換先アドレス</param>
    /// <param name="lineList">戻り値用のリスト</param>
    /// <param name="workedList">処理済みの装置のリスト</param>
    private static void CreateTroubleshootRouteLine(Node selectedNode, List<Node> nodeList, List<DeviceHistory> historyList, List<LineInfo> connectLines, string sourceAddress, string targetAddress, ref List<LineInfo> lineList, ref Dictionary<string, Node> workedList)
    {
      //渡された情報をチェック
      if (string.IsNullOrEmpty(sourceAddress) ||
          string.IsNullOrEmpty(targetAddress))
      {
        return;
      }

      //経路情報を履歴情報より抜き取る
      //ルート情報から経路情報を抜き取る

      //渡された装置が生きているかを確認する。
      if (historyList.Find(history => string.Compare(history.Device.EthernetAddress, selectedNode.Device.EthernetAddress) == 0) is MeshDeviceHistory srcHistory)
      {
        //ルート情報から経路情報を抜き取る
        var list = srcHistory.Route?.RouteList;
        if (list == null)
        {
          return;
        }

        //変換先装置
        var route = list.ToList().Find(info => string.Join(":", info.TargetAddress.Select(b => b.ToString("X2"))) == targetAddress);
        // At each level selectedNode is the hop being traced, so that hop's own history route
        // table picks the next via node.
        if (route == null)
        {
          return;
        }
        //変換先装置のWLAN MACアドレスを作成
        var viaAddress = string.Join(":", route.ViaAddress.Select(b => b.ToString("X2")));

        //渡された装置の情報からWLAN MACアドレスをKeyに装置を作れるMapを作る
        var meshMap = GetMeshMap(nodeList);

        // Source, target and via must all map to live nodes; meshMap is rebuilt at every hop.
        if (meshMap.Count == 0 ||
            !meshMap.ContainsKey(sourceAddress) ||
            !meshMap.ContainsKey(targetAddress) ||
            !meshMap.ContainsKey(viaAddress))
        {
          return;
        }

        //変換元の装置を取得
        Node viaNode = meshMap[viaAddress];

        Node sourceNode = meshMap[sourceAddress];
        Node targetNode = meshMap[targetAddress];

        // Target and via devices must also be Ok in the live data, not only in their history.
        if (targetNode.Device.DeviceStatus != DeviceStatus.Ok ||
            viaNode.Device.DeviceStatus != DeviceStatus.Ok)
        {
          return;
        }
        // Last hop: drawn from the source→target connection line if it is a MeshLine, using this
        // hop's history wireless mode.
        if (string.Compare(viaAddress, targetAddress) == 0)
        {
          //変換先と経由先が同じ＝最終地点
          //現在地点と最終地点の線を接続線情報から探す。
          var connectedLine = connectLines.ToList().Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(targetNode));
          //接続線がない場合ここで終わりなのでなにもしない。
          if (connectedLine == null || !(connectedLine is MeshLine))
          {
            return;
          }
          //線を作り出力用リストに入れる
          MeshLine newLine = new MeshLine(sourceNode, targetNode, (connectedLine as MeshLine).Metrics, GetWirelessMode(srcHistory.Hal), LineMode.TargetLine);
          lineList.Add(newLine);
        }
        else
        {
          //現在地点と経由地点の線を探す。
          var connectedLine = connectLines.ToList().Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(viaNode));
          //接続線がない場合、もしくは線がメッシュでないものはありえないのでココで終わりなのでなにもしない。
          if (!IsMeshLine(connectedLine))
          {
            return;
          }

          //ループ制御を行うため、処理済みのアドレス装置をマークする。
          //もし現在マークしている装置の場合は終了
          if (workedList.ContainsKey(viaAddress))
          {
            //ループさせない
            return;
          }
          //まだマークしていない装置の場合はマークする。
          workedList.Add(viaAddress, viaNode);
          //線を作り出力用リストに入れる
          MeshLine newLine = new MeshLine(sourceNode, viaNode, (connectedLine as MeshLine).Metrics, GetWirelessMode(srcHistory.Hal), LineMode.TargetLine);
          // A loop is stopped here but not reported, and the via node need not also appear as a
          // route target of the source.
          lineList.Add(newLine);
          //再帰をする
          CreateTroubleshootRouteLine(viaNode, nodeList, historyList, connectLines, viaAddress, targetAddress, ref lineList, ref workedList);
        }
      }
    }



    /// <summary>
    /// 全経路線情報を返す
    /// </summary>
    /// <param name="nodeList">ノードリスト</param>
    /// <param name="connectionLines">接続線の情報</param>
    public static List<LineInfo> CreateTroubleshootAllRouteLines(List<Node> nodeList, List<LineInfo> connectionLines, List<DeviceHistory> historyList)
    {
      var lineList = new List<LineInfo>();
      if (nodeList == null || connectionLines == null)
      {
        // Null inputs give an empty list.
        return lineList;
      }
      //WLAN MACアドレスをキーに装置を作れるようにする。
      var meshMap = GetMeshMap(nodeList);

      foreach (var sourceNode in nodeList)
      {
        //装置がなければ何もしない
        if (sourceNode.DeviceStatus != DeviceStatus.Ok)
        {
          continue;
        }
        //XMLの履歴情報より、経路情報を探す
        var srcHistory = historyList.Find(history => string.Compare(history.Device.EthernetAddress, sourceNode.Device.EthernetAddress) == 0) as MeshDeviceHistory;
        // Route tables come from history; a history that is not mesh history gives null here and
        // the node is skipped. IsWrongMesh is not consulted.
        var list = srcHistory?.Route?.RouteList;
        if (list == null)
        {
          continue;
        }
        foreach (var routeInfo in list)
        {

          //経由先のWLAN MACアドレスを求め、不正であるかをチェックし、装置が存在していなければ線を作らない
          string viaAddress = string.Join(":", routeInfo.ViaAddress.Select(b => b.ToString("X2")));

          //MACアドレスを装置に変換する。
          Node viaNode;
          if (!meshMap.ContainsKey(viaAddress))
          {
            continue;
          }
          viaNode = meshMap[viaAddress];
          //装置がなければ、線を作らない
          if (viaNode.Device.DeviceStatus != DeviceStatus.Ok)
          {
            continue;
          }

          //メッシュ線を接続線から探す。
          var connectedLine = connectionLines.Find(info => info.SourceNode.Equals(sourceNode) && info.TargetNode.Equals(viaNode));
          //指定した装置がなければ線を作らない
          if (IsMeshLine(connectedLine))
          {
            // The wireless mode comes from the source history's Hal; repeated pairs are merged by
            // the same IsWorse rule as the live all-routes builder.
            MeshLine newLine = new MeshLine(sourceNode, viaNode, (connectedLine as MeshLine).Metrics, GetWirelessMode(srcHistory.Hal), LineMode.TargetLine);
            //登録する線が先に登録されている線よりも悪い場合は登録しない。
            if (lineList.FirstOrDefault(line => line.CompareDevice(newLine)) is MeshLine registeredLine)
            {
              if (!registeredLine.IsWorse(newLine))
              {
                lineList.Remove(registeredLine);
                lineList.Add(newLine);
              }
            }
            else
            {
              lineList.Add(newLine);
            }
          }
        }
      }
      return lineList;
    }
    #endregion

    #region RssiCreator

    /// <summary>
    /// RSSI情報を作成する。
    /// </summary>
    /// <param name="nodeList">渡された装置リストに疎通確認を行い、生きてる装置か確認を行う</param>
    /// <param name="selectedNode">選択されたノードインスタンスを用意してください。そのノードから得られるRSSI情報を出力できます。</param>
    /// <param name="endPointNode">表示したい高データレートの終点</param>
    public static List<RSSIInfo> CreateTroubleShootRssiList(List<Node> nodeList, Node selectedNode, Node endPointNode, List<DeviceHistory> historyList)
    {
      //戻り値リスト
      var rssiList = new List<RSSIInfo>();

      if (nodeList == null || nodeList.Count == 0 || selectedNode == null)
      {
        return rssiList;
      }

      //装置が存在しているかを確認し、WLAN MACアドレスをキーに装置を取得できるようにしておく
      var meshMap = GetMeshMap(nodeList);

      // The live node is found by Ethernet address and must be Ok; its history is then found the
      // same way.
      var node = nodeList.FirstOrDefault(n => n.DeviceStatus == DeviceStatus.Ok && String.Compare(n.EthernetAddress, selectedNode.EthernetAddress) == 0);

      if (node == null)
      {
        return rssiList;
      }
      var srcHistory = historyList.Find(history => string.Compare(history.Device.EthernetAddress, node.Device.EthernetAddress) == 0);

      if ((srcHistory is MeshDeviceHistory))
      {
        //メッシュ情報を取得する
        var list = (srcHistory as MeshDeviceHistory).Connect?.ConnectionList;
        if (list == null)
        {
          return rssiList;
        }
        //装置間の線を構築する
        foreach (var connection in list)
        {
          // An entry without an address is skipped, as the line-building path skips it.
          if (connection?.Address == null)
          {
            continue;
          }

          //履歴情報の有効性のチェック、終点指定があるかないか
          if (GetValidateHistory(historyList, meshMap, connection.Address, out Node targetNode, out DeviceHistory targetHistory) &&
                targetHistory is MeshDeviceHistory && (targetHistory as MeshDeviceHistory)?.Connect?.ConnectionList?.ToList().Find(connectInfo => string.Compare(node.WlanEthernetAddress, string.Join(":", connectInfo.Address.Select(b => b.ToString("X2")))) == 0) != null)
          {
            // Zero or null RSSI is skipped, and with an endpoint only readings toward it are kept.
            // Entries use selectedNode as their source, not the matched node.
            if (connection.Rssi.HasValue && connection.Rssi.Value != 0)
            {
              if (endPointNode == null || endPointNode.Equals(targetNode))
              {
                rssiList.Add(new RSSIInfo(selectedNode, targetNode, connection.Rssi));
              }
            }
          }
        }
      }
      else if (srcHistory is WDSDeviceHistory srcWDS)
      {
        //線を作る
        if (node?.Device is WdsDevice)
        {
          // The newer band record by GetTime wins, and equal times keep both, as in the
          // troubleshoot connection builder.
          var duel24 = srcWDS.Connection24;
          var duel5 = srcWDS.Connection5;
          //duelの時間を比較して新しいものを使用する。
          if (duel24 != null && duel5 != null)
          {
            if (duel24.GetTime.CompareTo(duel5.GetTime) == 0)
            {
              //同時刻GetTimeの場合、基本的にRSSI(IEEE80211_SCANRES_NONBLOCKING防止)と推定しているので、両方残す
            }
            else if (duel24.GetTime.CompareTo(duel5.GetTime) > 0)
            {
              duel5 = null;
            }
            else
            {
              duel24 = null;
            }
          }
          // 5 GHz goes first, so a 2.4 GHz reading for a pair already listed is dropped inside
          // AddWDS.
          if (duel5?.Address != null)
          {
            AddWDS(duel5, false);
          }

          if (duel24?.Address != null)
          {
            AddWDS(duel24, true);
          }
        }
      }

      return rssiList;

      //内部メソッドで WDS 線を追加
      void AddWDS(Garlatix.Landerex.LanderexTagNetMeshAmcConnection amcMeshConnection, bool using24Band)
      {
        // Zero or null RSSI adds nothing. The target must pass GetValidateHistory, and a target
        // with WDS history must list this device's station address for the band.
        if (amcMeshConnection.Rssi.HasValue && amcMeshConnection.Rssi.Value != 0)
        {
          //終点指定とWDSのもう片方が生きているかをチェック
          if (!GetValidateHistory(historyList, meshMap, amcMeshConnection.Address, out Node targetNode, out DeviceHistory targetHistory))
          {
            return;
          }
          //今追加するのが、２．４GHzでかつ追加済みだったら無視する。
          if (using24Band &&
            rssiList.FirstOrDefault(r => r.CompareDevice(node, targetNode)) != null)
          {
            return;
          }
          if (targetHistory is WDSDeviceHistory targetWDS)
          {
            //WDSのもう片方の装置をAMCMeshChildren情報を使用して、WLAN MACアドレスから探す
            if ((using24Band ? (targetWDS).Children24 : (targetWDS).Children5)?.Children?.ToList()
          .Find(childInfo =>
            string.Compare(using24Band ? (node?.Device as WdsDevice).VapSta24Address : (node?.Device as WdsDevice).VapSta5Address, string.Join(":", childInfo.Address.Select(b => b.ToString("X2")))) == 0) == null)
            {
              return;
            }
          }

          rssiList.Add(new RSSIInfo(selectedNode, targetNode, amcMeshConnection.Rssi.Value));
        }
      }
    }

#endregion

    /// <summary>
    /// 無線モードを得る。
    /// </summary>
    /// <param name="halInfo">無線アンテナ情報を用意してください。無線モードの中継点ノードの情報を出力してください。</param>
    /// <returns>得られた無線モードが中継点の情報が含まれ、返されます。</returns>
    private static DeviceWirelessMode GetWirelessMode(WirelessModuleInfo halInfo)
    {
      // The mode flags are tested in the order ac, a, g, b, and the channel width then narrows the
      // result; a null halInfo or no matching flag leaves Unknown.
      var mode = DeviceWirelessMode.Unknown;
      var type = halInfo?.HalInfo.Mode ?? LanderexDefines.IEEE80211ModeType.Unknown;
      var width = halInfo?.HalInfo.ChannelWidth ?? LanderexDefines.ChannelWidthType.Unknown;

      if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211ac))
      {
         // ac defaults to AC_HT20 when no VHT width flag is set; widths are tested 20, 40, 80, 160
         // and the first match wins.
         mode = DeviceWirelessMode.AC_HT20;
        if (width.HasFlag(LanderexDefines.ChannelWidthType.VHT20))
        {
          mode = DeviceWirelessMode.AC_HT20;
        }
        else if (width.HasFlag(LanderexDefines.ChannelWidthType.VHT40))
        {
          mode = DeviceWirelessMode.AC_HT40;
        }
        else if (width.HasFlag(LanderexDefines.ChannelWidthType.VHT80))
        {
          mode = DeviceWirelessMode.AC_HT80;
        }
        else if (width.HasFlag(LanderexDefines.ChannelWidthType.VHT160))
        {
          mode = DeviceWirelessMode.AC_HT160;
        }
        return mode;
      }
      else if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211a))
      {
        // Example: mode flags a|n with width HT40 give NA_HT40, while a without n gives A whatever
        // the width.
        mode = DeviceWirelessMode.A;
        if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211n))
        {
          if (width.HasFlag(LanderexDefines.ChannelWidthType.HT20))
          {
            mode = DeviceWirelessMode.NA_HT20;
          }
          else if (width.HasFlag(LanderexDefines.ChannelWidthType.HT40))
          {
            mode = DeviceWirelessMode.NA_HT40;
          }
        }
        return mode;
      }
      else if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211g))
      {
        // g gives Legacy unless n is also set together with an HT20 or HT40 width.
        mode = DeviceWirelessMode.Legacy;
        if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211n))
        {
          if (width.HasFlag(LanderexDefines.ChannelWidthType.HT20))
          {
            mode = DeviceWirelessMode.NGB_HT20;
          }
          else if (width.HasFlag(LanderexDefines.ChannelWidthType.HT40))
          {
            mode = DeviceWirelessMode.NGB_HT40;
          }
        }
      }
      else if (type.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211b))
      {
        // b alone is also Legacy.
        mode = DeviceWirelessMode.Legacy;
      }
      return mode;
    }

    /// <summary>
    /// 装置のリストより、WLAN MACアドレスをKeyにした装置辞書を作成する。
    /// 停止してる装置も取得したい場合は ignoreDeviceStatus を指定してください。
    /// </summary>
    /// <param name="nodeList">装置リスト</param>
    /// <param name="ignoreDeviceStatus">装置の死活情報を無視する</param>
    /// <returns>装置辞書</returns>
    public static Dictionary<string, Node> GetMeshMap(List<Node> nodeList, bool ignoreDeviceStatus = false)
    {
      // Keys are the address strings as stored on the devices; Dictionary compares them exactly,
      // so lookups must use the same spelling and case.
      var meshMap = new Dictionary<string, Node>();
      foreach (var node in nodeList)
      {
        // Stopped devices are left out unless ignoreDeviceStatus is true, which is how the
        // builders drop links to them.
        if (ignoreDeviceStatus || node.Device.DeviceStatus == DeviceStatus.Ok)
        {
          if (node?.Device is MeshDevice meshDevice)
          {
            // A null WlanAddress is skipped, and on a duplicate address the first node in nodeList
            // keeps the key.
            if (meshDevice.WlanAddress != null && !meshMap.ContainsKey(meshDevice.WlanAddress))
            {
              meshMap.Add(meshDevice.WlanAddress, node);
            }
          }

          //装置がWDSの場合
          else if (node?.Device is WdsDevice wdsDevice)
          {
            // A WDS unit is entered under up to four addresses, AP and station for each band, so
            // one node can appear several times among the values.
            if (!string.IsNullOrEmpty(wdsDevice.VapAp24Address) && !meshMap.ContainsKey(wdsDevice.VapAp24Address))
            {
              meshMap.Add(wdsDevice.VapAp24Address, node);
            }
            if (!string.IsNullOrEmpty(wdsDevice.VapAp5Address) && !meshMap.ContainsKey(wdsDevice.VapAp5Address))
            {
              meshMap.Add(wdsDevice.VapAp5Address, node);
            }
            if (!string.IsNullOrEmpty(wdsDevice.VapSta24Address) && !meshMap.ContainsKey(wdsDevice.VapSta24Address))
            {
              meshMap.Add(wdsDevice.VapSta24Address, node);
            }
            if (!string.IsNullOrEmpty(wdsDevice.VapSta5Address) && !meshMap.ContainsKey(wdsDevice.VapSta5Address))
            {
              meshMap.Add(wdsDevice.VapSta5Address, node);
            }
          }
        }
      }
      return meshMap;
    }

    /// <summary>
    /// Selects which confirmation the local add functions apply; the WDS values also pick the
    /// band's station address and child list.
    /// </summary>
    enum DeviceConnectType
    {
      Mesh,
      WDS_24GHz,
      WDS_5GHz,
    }
  }
}
