// *************************************************************
//  ファイル用途説明
//	
//	制御モジュールⅡ−０を取り扱うためのクラス
//
// *************************************************************

namespace MAWorks.Function.Model
{
  using System;
  using System.Linq;
  using System.Xml.Linq;
  using MAWorks.Data;
  using MAWorks.Function.Common;


  /// <summary>
  /// 制御モジュール２−０を制御するための実クラス
  /// </summary>
  internal partial class CMA100
  {
    #region 公開関数

    /// <summary>
    /// プロジェクトを開く
    /// </summary>
    /// <param name="in_ProjectFile">プロジェクトファイル(xml)</param>
    /// <returns>実行結果</returns>
    /// <remarks>開いた状態のプロジェクトは上書きを破棄して開き直される</remarks>
    public MAWErrorCode OpenProjectFile(string in_ProjectFile)
    {
      // ret starts as OK and is never reassigned in this method, so failures are reported only
      // through the catch block rather than through the return value.
      var ret = MAWErrorCode.OK;
      // The whole project is assembled into this fresh object and handed to CData only at the end
      // of the try block, so an exception part-way through never installs a half-read project.
      var data = new CProjectData();
      try
      {
        // xmlファイルを読み込む
        XElement e;
        // With DtdProcessing set to Prohibit, a file containing a DOCTYPE makes the reader throw
        // an XmlException, which lands in the catch block. With XmlResolver set to null, no
        // external resource is fetched. Ignoring whitespace keeps formatting text nodes out of the
        // tree.
        var settings = new System.Xml.XmlReaderSettings()
        {
          DtdProcessing = System.Xml.DtdProcessing.Prohibit,
          XmlResolver = null,
          IgnoreWhitespace = true,
        };
        // XmlReader.Create takes in_ProjectFile as a path or URI. The using block disposes the
        // reader as soon as the tree is loaded, so the file is not held open while the data is
        // converted.
        using (var reader = System.Xml.XmlReader.Create(in_ProjectFile, settings))
        {
          // e is the root element, and every query below walks from it with Elements, which only
          // looks at direct children.
          e = XElement.Load(reader);
        }

        // FirstOrDefault yields DateTime.MinValue when CreateDate or UpdateDate is absent.
        // DateTime.Parse uses the current culture, and text it cannot read throws FormatException.
        data.CreateDateTime = (from p in e.Elements("CreateDate") select System.DateTime.Parse(p.Value)).FirstOrDefault();
        data.UpdateDateTime = (from p in e.Elements("UpdateDate") select System.DateTime.Parse(p.Value)).FirstOrDefault();

        // 通信関係
        data.CommunicationSetting.ConnectSetting.ConnectHistory =
          (from p1 in e.Elements("ConnectSetting").Elements("Connect").Elements("PreSetting")
           from pc in p1.Elements("PCSide")
           from ma in p1.Elements("MASide")
           select new CConnectionHistory()
           {
             // The two from clauses form a cross product within each PreSetting. For example, one
             // PCSide and one MASide give one history entry, two PCSide and one MASide give two,
             // and a PreSetting missing either side gives none. A string cast of a missing child
             // yields null rather than throwing.
             PC_IPAddress = (string)pc.Element("IPAddress"),
             PC_SubnetMask = (string)pc.Element("SubnetMask"),
             PC_DefaultGateway = (string)pc.Element("DefaultGateway"),
             MA_IPAddress = (string)ma.Element("IPAddress"),
           }).ToList();
        // Each IP re-setting value is the text of the first matching element, or null when the
        // path does not exist.
        data.CommunicationSetting.ConnectSetting.MAChg_IPAddress =
          (from p in e.Elements("ConnectSetting").Elements("Connect").Elements("IPReSetting").Elements("IPAddress") select p.Value).FirstOrDefault();
        data.CommunicationSetting.ConnectSetting.MAChg_SubnetMask =
          (from p in e.Elements("ConnectSetting").Elements("Connect").Elements("IPReSetting").Elements("SubnetMask") select p.Value).FirstOrDefault();
        data.CommunicationSetting.ConnectSetting.MAChg_DefaultGateway =
          (from p in e.Elements("ConnectSetting").Elements("Connect").Elements("IPReSetting").Elements("DefaultGateway") select p.Value).FirstOrDefault();

        // MA-PLC接続定義
        data.CommunicationSetting.MA_PLC_ConnectSetting =
          (from p in e.Elements("ConnectSetting").Elements("PLCConnect").Elements("ConnectionInfo").OrderBy(p => int.Parse(p.Element("No").Value))
           select new CMA_PLC_ConnectSetting()
            {
              // Connection entries are sorted by No through int.Parse, and a missing No fails with
              // NullReferenceException. The explicit int casts throw ArgumentNullException when a
              // child is missing. The enum casts accept any integer without checking that it is a
              // defined member.
              No = (int)p.Element("No"),
              OwnPortNo = (int)p.Element("OwnPortNo"),
              PassiveMode = (PassiveModes)(int)p.Element("PassiveMode"),
              DstIPAddress = (string)p.Element("DstIPAddress"),
              DstPortNo = (int)p.Element("DstPortNo"),
              ConnectionType = (ConnectionTypes)(int)p.Element("ConnectionType"),
              ProtocolType = (ProtocolTypes)(int)p.Element("ProtocolType"),
              Code = (Codes)(int)p.Element("Code"),
              NodeAddress = (int)p.Element("NodeAddress")
            }).ToList();

        // チャート定義
        var cl = from p in e.Elements("ChartDefine").Elements("Setting")
                 select new CChartDef()
                 {
                   // Only a repeat count of 0 selects Forever. Any other value, for example 5,
                   // selects Count, and the same number is also stored as ChartRepeatCount.
                   TimeScale = (TimeScales)(int)(p.Element("TimeScale")),
                   ChartCycleOffset = (decimal)p.Element("ChartCycle"),
                   CommandTimeOut = (decimal)p.Element("CommandTimeOut"),
                   ChartRepeatType = ((uint)p.Element("ChartRepeatCount") != 0) ? ChartRepeatTypes.Count : ChartRepeatTypes.Forever,
                   ChartRepeatCount = (uint)p.Element("ChartRepeatCount"),
                   OverRide = (OverRides)(int)p.Element("OverRide"),
                 };
        // The query is lazy, and the break after the first pass means only the first Setting
        // element is converted and copied. With no Setting element, ChartDef keeps whatever
        // defaults CProjectData gave it.
        foreach (var item in cl)
        {
          data.ChartDef.TimeScale = item.TimeScale;
          data.ChartDef.ChartCycleOffset = item.ChartCycleOffset;
          data.ChartDef.CommandTimeOut = item.CommandTimeOut;
          data.ChartDef.ChartRepeatType = item.ChartRepeatType;
          data.ChartDef.ChartRepeatCount = item.ChartRepeatCount;
          data.ChartDef.OverRide = item.OverRide;
          break;
        }
        // 待ち時間
        data.ChartDef.HoldTimes =
          (from p in e.Elements("ChartDefine").Elements("Setting").Elements("HoldTime").OrderBy(p => (decimal)p)
           select (decimal)p).ToList();

        // 対象軸の情報
        data.ChartDef.TargetAxis =
          (from p in e.Elements("ChartDefine").Elements("Setting").Elements("TargetAxis").OrderBy(p => int.Parse(p.Element("No").Value))
           select new CTargetAxis()
           {
             // Axes are sorted by numeric No. The bool cast of Target accepts XML boolean text
             // such as true, false, 1 or 0 and throws on anything else or when the element is
             // missing.
             No = (int)p.Element("No"),
             IsTarget = (bool)p.Element("Target"),
           }).ToList();

        // Units of all three types share this list, keyed by RowNo, so enumeration later runs in
        // ascending row order whatever the type. The indexer assignments below overwrite on a
        // repeated row, so for equal RowNo a later block (input, then output) replaces the servo
        // unit.
        var dic = new System.Collections.Generic.SortedList<int, CUnitDefBase>();

        {
          // Unit & 行情報
          var UnitRowList =
            (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
             where int.Parse(p.Element("Type").Value) == 1
             orderby int.Parse(p.Element("RowNo").Value)
             select new { UnitNo = (int)p.Element("No"), UnitRowNo = (int)p.Element("RowNo") }).ToDictionary(x => x.UnitNo, x => x.UnitRowNo);

          // UnitDefList
          var s =
            from p in
              (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
               where int.Parse(p.Element("Type").Value) == 1
               orderby int.Parse(p.Element("RowNo").Value)
               select p)
            select new CServoUnitDef()
            {
              // Type 1 entries become servo units. Every scalar here uses a non-nullable cast, so
              // any missing child element aborts the whole load through the catch block.
              UnitNo = (int)p.Element("No"),
              UnitName = (string)p.Element("Name"),
              StationNo = (int)p.Element("StationNo"),
              UnitRowHeight = (decimal)p.Element("Height"),
              MotorType = (MotorTypes)(int)p.Element("MotorType"),
              CommandUnit = (CommandUnits)(int)p.Element("CommandUnit"),
              Pitch = (decimal)p.Element("Pitch"),
              PStroke = (decimal)p.Element("PStroke"),
              NStroke = (decimal)p.Element("NStroke"),
              ReducationNum = (int)p.Element("ReducationNum"),
              ReducationDen = (int)p.Element("ReducationDen"),
              IsUseServoIO = (bool)p.Element("UsingServoIO"),
              OTSetting = (OTSettings)(int)p.Element("OTSetting"),
              OrderSpeed = (decimal)p.Element("BaseCommandSpeed"),
              AVGFilterTime = (decimal)p.Element("AVGFilterTime"),
              AccelerationUnit = (AccelerationUnits)(int)p.Element("AccelerationUnit"),
              AccTime = (decimal)p.Element("AccTime"),
              DecTime = (decimal)p.Element("DecTime"),
              Acceleration = (decimal)p.Element("Acceleration"),
              Deceleration = (decimal)p.Element("Deceleration"),
              PSetWidth = (decimal)p.Element("PSetWidth"),
              StartPosition = (decimal)p.Element("StartPosition"),
              StartSpeed = (decimal)p.Element("StartSpeed"),
              IsShowPosition = (bool)p.Element("ShowPosition"),

              //手動操作パラメーター
              ManualOperationParam =
                (from p1 in p.Descendants("ManualOperationParam")
                 select new ManualOpePrm()
                 {
                   // Descendants searches the unit element at any depth. Only the first
                   // ManualOperationParam is used, and the property is null when none exists.
                   JOGSpeed = (decimal)p1.Element("JOGSpeed"),
                   STEPSpeed = (decimal)p1.Element("STEPSpeed"),
                   STEPDistance_P = (decimal)p1.Element("STEPDistance_P"),
                   STEPDistance_N = (decimal)p1.Element("STEPDistance_N"),
                   HomingType = (MAWorks.Function.Define.HomingType)(int)p1.Element("HomingType"),
                   HomingDirection = (MAWorks.Function.Define.HomingDirection)(int)p1.Element("HomingDirection"),
                   HomingSpeed = (decimal)p1.Element("HomingSpeed"),
                   ApproachSpeed = (decimal)p1.Element("ApproachSpeed"),
                   CreepSpeed = (decimal)p1.Element("CreepSpeed"),
                   HomingDistance = (decimal)p1.Element("HomingDistance"),
                 }).FirstOrDefault(),

              ChartPageList =
                (from p1 in p.Descendants("ChartPageDataList").OrderBy(p1 => int.Parse(p1.Element("PageNo").Value))
                 select new CChartPageData()
                 {
                   // Pages are sorted by PageNo, and each page's drives are sorted by StartTime.
                   // Each command is cast to CDriveDataBase so it fits the same list type that the
                   // input and output units fill with CSignalData.
                   PageNo = (int)p1.Element("PageNo"),
                   DriveList =
                     (from p2 in p1.Descendants("DriveDefList").OrderBy(p2 => (decimal)p2.Element("StartTime"))
                      select (CDriveDataBase)new CCommandData()
                      {
                        //コメント情報
                        CommentTitle = (string)p2.Element("CommentTitle"),
                        CommentDetail = (string)p2.Element("CommentDetail"),
                        StartTime = (decimal)p2.Element("StartTime"),
                        EndTime = (decimal)p2.Element("EndTime"),
                        DecStartTime = (decimal)p2.Element("DecStartTime"),
                        SpeedReference = (decimal)p2.Element("Speed"),
                        CorrectionSpeed = (decimal)p2.Element("SpeedCorrection"),
                        Movement = (decimal)p2.Element("Movement"),
                        AccelerationTime = (decimal)p2.Element("AccTime"),
                        DecelerationTime = (decimal)p2.Element("DecTime"),
                        Acceleration = (decimal)p2.Element("Acceleration"),
                        Deceleration = (decimal)p2.Element("Deceleration"),
                        LinkSrcData =
                          (from p3 in p2.Descendants("LinkSrcDef")
                           select new CLinkCommandData()
                           {
                             // The link fields use nullable casts with ?? 0, so a link element
                             // lacking Type, No or StartTime still loads with zeros instead of
                             // throwing. Only the first LinkSrcDef becomes the source link, and it
                             // is null if there is none.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).FirstOrDefault(),

                        LinkDstDataList =
                          (from p3 in p2.Descendants("LinkDstDefList")
                           select new CLinkCommandData()
                           {
                             // Every LinkDstDefList under the drive becomes a destination, with
                             // the same zero fallback for missing children.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).ToList(),
                      }).ToList(),
                 }).ToList(),
            };

          // Enumerating s is what runs the servo query. Each unit is then placed at its row and
          // gets UpdateCommandTempInfo(0). Only the servo units receive this call.
          foreach (var item in s)
          {
            // UnitRowList and s are filtered on the same Type, so each UnitNo has a row entry. A
            // duplicate No inside one type would already have thrown ArgumentException in
            // ToDictionary.
            dic[UnitRowList[item.UnitNo]] = item;
            item.UpdateCommandTempInfo(0);
          }
        }

        {
          // Unit & 行情報
          var UnitRowList =
            (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
             where int.Parse(p.Element("Type").Value) == 2
             orderby int.Parse(p.Element("RowNo").Value)
             select new { UnitNo = (int)p.Element("No"), UnitRowNo = (int)p.Element("RowNo") }).ToDictionary(x => x.UnitNo, x => x.UnitRowNo);

          // 入力ユニット
          var s =
            from p in
              (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
               where int.Parse(p.Element("Type").Value) == 2
               orderby int.Parse(p.Element("No").Value)
               select p)
            select new CInputUnitDef()
            {
              // Type 2 entries become input units. This query orders by No rather than RowNo, but
              // that order does not matter because placement in dic is by row.
              UnitNo = (int)p.Element("No"),
              UnitName = (string)p.Element("Name"),
              UnitRowHeight = (decimal)p.Element("Height"),
              HiStatusName = (string)p.Element("HiStatusName"),
              LoStatusName = (string)p.Element("LoStatusName"),
              IsUseDirectIOLink = (bool)p.Element("IsUseDirectIOLink"),
              DirectIOLinkUnitNo = (int)p.Element("DirectIOLinkUnitNo"),
              DirectIOLinkType = (DirectIOLinkType)(int)p.Element("DirectIOLinkType"),

              ChartPageList =
                (from p1 in p.Descendants("ChartPageDataList").OrderBy(p1 => int.Parse(p1.Element("PageNo").Value))
                 select new CChartPageData()
                 {
                   // Input pages and drives follow the same ordering as the servo ones. Their
                   // drives are CSignalData carrying only comment, time and link fields.
                   PageNo = (int)p1.Element("PageNo"),
                   DriveList =
                     (from p2 in p1.Descendants("DriveDefList").OrderBy(p2 => (decimal)p2.Element("StartTime"))
                      select (CDriveDataBase)new CSignalData()
                      {
                        //コメント情報
                        CommentTitle = (string)p2.Element("CommentTitle"),
                        CommentDetail = (string)p2.Element("CommentDetail"),
                        StartTime = (decimal)p2.Element("StartTime"),
                        EndTime = (decimal)p2.Element("EndTime"),
                        LinkSrcData =
                          (from p3 in p2.Descendants("LinkSrcDef")
                           select new CLinkCommandData()
                           {
                             // The source link again takes the first LinkSrcDef, with missing
                             // Type, No or StartTime read as 0.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).FirstOrDefault(),
                        LinkDstDataList =
                          (from p3 in p2.Descendants("LinkDstDefList")
                           select new CLinkCommandData()
                           {
                             // Destination links of input drives are read in document order and
                             // are not sorted.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).ToList(),
                      }).ToList(),
                 }).ToList(),
            };
          // This loop forces the input query and merges its results into dic.
          foreach (var item in s)
          {
            // A RowNo already taken by a servo unit is overwritten here by the input unit.
            dic[UnitRowList[item.UnitNo]] = item;
          }

        }

        {
          // Unit & 行情報
          var UnitRowList =
            (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
             where int.Parse(p.Element("Type").Value) == 3
             orderby int.Parse(p.Element("RowNo").Value)
             select new { UnitNo = (int)p.Element("No"), UnitRowNo = (int)p.Element("RowNo") }).ToDictionary(x => x.UnitNo, x => x.UnitRowNo);

          // 出力ユニット
          var s =
            from p in
              (from p in e.Elements("ChartDefine").Elements("Unit").Elements("UnitDefList")
               where int.Parse(p.Element("Type").Value) == 3
               orderby int.Parse(p.Element("No").Value)
               select p)
            select new COutputUnitDef()
            {
              // Type 3 entries become output units. Unlike input units, DirectIOLinkUnitNo and
              // DirectIOLinkType are not read, so those properties keep their defaults.
              UnitNo = (int)p.Element("No"),
              UnitName = (string)p.Element("Name"),
              UnitRowHeight = (decimal)p.Element("Height"),
              HiStatusName = (string)p.Element("HiStatusName"),
              LoStatusName = (string)p.Element("LoStatusName"),
              IsUseDirectIOLink = (bool)p.Element("IsUseDirectIOLink"),
              ChartPageList =
                (from p1 in p.Descendants("ChartPageDataList").OrderBy(p1 => int.Parse(p1.Element("PageNo").Value))
                 select new CChartPageData()
                 {
                   // Output pages are ordered by PageNo and their drives by StartTime, as in the
                   // other unit types.
                   PageNo = (int)p1.Element("PageNo"),
                   DriveList =
                     (from p2 in p1.Descendants("DriveDefList").OrderBy(p2 => (decimal)p2.Element("StartTime"))
                      select (CDriveDataBase)new CSignalData()
                      {
                        //コメント情報
                        CommentTitle = (string)p2.Element("CommentTitle"),
                        CommentDetail = (string)p2.Element("CommentDetail"),
                        StartTime = (decimal)p2.Element("StartTime"),
                        EndTime = (decimal)p2.Element("EndTime"),
                        LinkSrcData =
                          (from p3 in p2.Descendants("LinkSrcDef")
                           select new CLinkCommandData()
                           {
                             // Output drives use the same zero-fallback link parsing as the
                             // others.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).FirstOrDefault(),
                        LinkDstDataList =
                          (from p3 in p2.Descendants("LinkDstDefList")
                           select new CLinkCommandData()
                           {
                             // All destination links of an output drive are kept as a list.
                             UnitType = (UnitTypes)((int?)p3.Element("Type") ?? 0),
                             UnitNo = (int?)p3.Element("No") ?? 0,
                             StartTime = (decimal?)p3.Element("StartTime") ?? 0,
                           }).ToList(),
                      }).ToList(),
                 }).ToList(),
            };

          // This loop forces the output query. Output units are merged last, so they win any RowNo
          // clash.
          foreach (var item in s)
          {
            dic[UnitRowList[item.UnitNo]] = item;
          }

        }

        // Units are added to UnitDefList in ascending RowNo. Within each unit, the pages are
        // refreshed first, then the unit is added, then the unit itself is refreshed, and then its
        // handlers are re-registered.
        foreach (var item in dic)
        {
          foreach (CChartPageData page in item.Value.ChartPageList)
          {
            // Each page's chart cycle is recalculated before the unit-level recalculation that
            // follows.
            page.UpdateChartCycle();
          }
          // UnitDefList order, and therefore display row order, comes from the SortedList keys and
          // not from the order of the XML.
          data.ChartDef.UnitDefList.Add(item.Value);
          // 必要なチャートレイアウトを再計算する
          item.Value.UpdateChartCycle();
          // Handlers are re-registered on each unit after its data is complete and it has been
          // added to the chart definition.
          item.Value.ReregistEventHandler();
        }
        // The chart-wide recalculation comes only after every unit is in UnitDefList, so it sees
        // the full set.
        data.ChartDef.UpdateChartCycle();
        // The chart-level handlers are re-registered after the unit-level ones.
        data.ChartDef.ReregistEventHandler();

        // Linkを外す必要のあるものを,NG
        foreach (CUnitDefBase item in data.ChartDef.UnitDefList)
        {
          // This pass walks every drive of every page of every unit added above.
          foreach (CChartPageData chartPage in item.ChartPageList)
          {
            foreach (CDriveDataBase driveData in chartPage.DriveList)
            {
              // A source link whose UnitType came out as UnitTypes.Unknown is dropped. Destination
              // lists are left untouched.
              if ((driveData.LinkSrcData != null) && (driveData.LinkSrcData.UnitType == UnitTypes.Unknown))
              {
                // Setting the link to null makes the drive behave as if no LinkSrcDef had been
                // present.
                driveData.LinkSrcData = null;
              }
            }
          }
        }

        // Input各チャンネルの信号N関係
        data.ChartDef.InputSignalBindList =
          (from p in e.Elements("ChartDefine").Elements("Bind").Elements("InputList")
           select new CBindInfo()
           {
             // Input bindings keep document order and are not sorted. A missing Type, StationNo or
             // SignalNo throws, while missing string fields become null.
             SignalType = (SignalTypes)(int)p.Element("Type"),
             SignalId = (string)p.Element("ID"),
             SignalSubId = (string)p.Element("SubId"),
             ModuleId = (string)p.Element("IOModuleId"),
             StationNo = (int)p.Element("StationNo"),
             SignalNo = (int)p.Element("SignalNo"),
           }).ToList();
        // Output各チャンネルの信号N関係
        data.ChartDef.OutputSignalBindList =
          (from p in e.Elements("ChartDefine").Elements("Bind").Elements("OutputList")
           select new CBindInfo()
           {
             // Output bindings are read exactly like the input ones, from OutputList elements.
             SignalType = (SignalTypes)(int)p.Element("Type"),
             SignalId = (string)p.Element("ID"),
             SignalSubId = (string)p.Element("SubId"),
             ModuleId = (string)p.Element("IOModuleId"),
             StationNo = (int)p.Element("StationNo"),
             SignalNo = (int)p.Element("SignalNo"),
           }).ToList();


        // モデルにセットする
        CData.GetInstance().SetProjectData(data);
      }
      catch (Exception ex)
      {
        // Every failure from this method, whether opening the file, parsing the XML, converting
        // values or calling the update methods, is passed as the original exception to
        // CMAException.ThrowException, and SetProjectData is skipped.
        CMAException.ThrowException(ex);
      }
      // This line is reached with the OK value set at the top, since no branch changes ret.
      return ret;
    }
    #endregion
  }
}
