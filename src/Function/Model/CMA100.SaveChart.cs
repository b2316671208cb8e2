/*
 * Builds the chart part of a project, in two directions. One method appends the chart definition
 * held by the CData singleton to an XML project document. It writes a "ChartDefine" element with
 * three children: "Setting" for chart-wide values, "Unit" for each servo, input and output unit
 * with its pages and drive entries, and "Bind" for the signal bindings. The other method asks
 * ExportChartData_GetWorkTable for a DataTable and sorts its rows by RowNo, PageNo and StartTime.
 * It builds tab-separated header and data text for each unit row and hands each finished group to
 * ExportChartData_Export, which writes it to the target file.
 */
using System;
using System.Linq;
using System.Text;
using MAWorks.Function;
using System.Xml.Linq;
using MAWorks.Function.Common;
using System.Data;
using System.IO;
using MAWorks.Resources;
using MAWorks.Function.Model;
using MAWorks.Data;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// MAWorks用のデータ管理クラスです。
    /// </summary>
    internal partial class CMA100
    {
        #region プロジェクトファイル操作

        /// <summary>
        /// グラフ、定義情報を保存します
        /// </summary>
        /// <param name="in_xRoot">保存対象のXML</param>
        /// <returns>エラーコード</returns>
        private MAWErrorCode SaveProjectFile_ChartDefing(XDocument in_xRoot)
        {
            // errRet is never changed after this point. The method returns OK both on a normal
            // finish and on the early return below; exceptions go to CMAException.ThrowException
            // instead of becoming an error code.
            MAWErrorCode errRet = MAWErrorCode.OK;
            try
            {
                // When there is no document or no chart definition, nothing is added and the
                // result is still OK, so a caller cannot tell a skipped save from a written one.
                if (in_xRoot == null || CData.GetInstance().ProjectData.ChartDef == null)
                {
                    return errRet;
                }

                //要素の格納
                XElement xelem;

                //グラフ、定義データノード追加
                XElement xElement;
                xElement = new XElement("ChartDefine");
                // Add appends and never replaces, so each call puts one more ChartDefine element
                // under the root. in_xRoot.Root must already exist; a document without a root
                // throws here and ends in the catch block.
                in_xRoot.Root.Add(xElement);
                    
                //グラフ設定情報
                XElement xChartSetting;
                xChartSetting = new XElement("Setting");
                // Setting comes first, then Unit, then Bind; all three hang off the same
                // ChartDefine element.
                xElement.Add(xChartSetting);

                    //グラフ時間分解能
                    xelem = new XElement("TimeScale", (int)CData.GetInstance().ProjectData.ChartDef.TimeScale);
                    // Enum-typed settings such as TimeScale are stored as their integer values,
                    // not their names.
                    xChartSetting.Add(xelem);
                    //グラフ周期
                    xelem = new XElement("ChartCycle", CData.GetInstance().ProjectData.ChartDef.ChartCycleOffset);
                    xChartSetting.Add(xelem);
                    //指令OTエラーまでの遅延時間
                    xelem = new XElement("CommandTimeOut", CData.GetInstance().ProjectData.ChartDef.CommandTimeOut);
                    xChartSetting.Add(xelem);
                    //グラフ繰り返し
                    uint iCount = 0;
                    // The repeat count is kept only for the Count repeat type. For example, type
                    // Count with ChartRepeatCount 5 writes 5, while any other type writes 0 even
                    // when ChartRepeatCount holds 5.
                    if (CData.GetInstance().ProjectData.ChartDef.ChartRepeatType == ChartRepeatTypes.Count)
                    {
                        iCount = CData.GetInstance().ProjectData.ChartDef.ChartRepeatCount;
                    }
                    xelem = new XElement("ChartRepeatCount", iCount);
                    xChartSetting.Add(xelem);
                    //指令書上書きモード
                    xelem = new XElement("OverRide", (int)CData.GetInstance().ProjectData.ChartDef.OverRide);
                    // OverRide is another enum that is written as an int.
                    xChartSetting.Add(xelem);
                    //ポーズ
                    foreach (decimal holdTime in CData.GetInstance().ProjectData.ChartDef.HoldTimes)
                    {
                        // Each hold time becomes its own HoldTime sibling, in list order. An empty
                        // HoldTimes list writes no HoldTime element at all.
                        xelem = new XElement("HoldTime", holdTime);
                        xChartSetting.Add(xelem);
                    }
                    //グラフ終了時の目標出力指令値保持機能
                    foreach (CTargetAxis axis in CData.GetInstance().ProjectData.ChartDef.TargetAxis)
                    {
                        // Each target axis gets a TargetAxis element with its axis number and its
                        // IsTarget flag as children.
                        xelem = new XElement("TargetAxis");
                        xChartSetting.Add(xelem);

                        XElement xNo = new XElement("No", axis.No);
                        xelem.Add(xNo);
                        XElement xTarget = new XElement("Target", axis.IsTarget);
                        xelem.Add(xTarget);                        
                    }

                //グラフ定義情報
                XElement xChartDef;
                xChartDef = new XElement("Unit");
                // The Unit element is filled by three separate passes over the same UnitDefList:
                // servo units first, then input units, then output units.
                xElement.Add(xChartDef);
                    
                    //軸定義
                    for (int i = 0; i < CData.GetInstance().ProjectData.ChartDef.UnitDefList.Count; i++)
                    {
                        // The as-cast picks out only servo definitions; other unit kinds yield
                        // null and are left for the later passes.
                        var ServoUnitDef = CData.GetInstance().ProjectData.ChartDef.UnitDefList[i] as CServoUnitDef;
                        if (ServoUnitDef != null)
                        {
                            xelem = new XElement("UnitDefList");
                            xChartDef.Add(xelem);

                            XElement xUnitType = new XElement("Type", (int)ServoUnitDef.UnitType);
                            xelem.Add(xUnitType);

                            XElement xUnitNo = new XElement("No", ServoUnitDef.UnitNo);
                            xelem.Add(xUnitNo);

                            XElement xUnitName = new XElement("Name", ServoUnitDef.UnitName);
                            xelem.Add(xUnitName);

                            // RowNo is the index in the whole UnitDefList, not the position among
                            // the elements written. For example, the list [input, servo, output]
                            // is written in the order servo (RowNo 1), input (RowNo 0), output
                            // (RowNo 2), so RowNo keeps the display order.
                            XElement xRowNo = new XElement("RowNo", i);
                            xelem.Add(xRowNo);

                            XElement xHeight = new XElement("Height", ServoUnitDef.UnitRowHeight);
                            xelem.Add(xHeight);

                            XElement xStNo = new XElement("StationNo", ServoUnitDef.StationNo);
                            xelem.Add(xStNo);

                            // MotorType, CommandUnit, OTSetting and AccelerationUnit below are
                            // enums stored as integers, like the unit type.
                            XElement xMotorType = new XElement("MotorType", (int)ServoUnitDef.MotorType);
                            xelem.Add(xMotorType);

                            XElement xCommandUnit = new XElement("CommandUnit", (int)ServoUnitDef.CommandUnit);
                            xelem.Add(xCommandUnit);

                            XElement xPitch = new XElement("Pitch", ServoUnitDef.Pitch);
                            xelem.Add(xPitch);

                            XElement xPStroke = new XElement("PStroke", ServoUnitDef.PStroke);
                            xelem.Add(xPStroke);

                            XElement xNStroke = new XElement("NStroke", ServoUnitDef.NStroke);
                            xelem.Add(xNStroke);

                            XElement xRNumerator = new XElement("ReducationNum", ServoUnitDef.ReducationNum);
                            xelem.Add(xRNumerator);

                            XElement xRDenominator = new XElement("ReducationDen", ServoUnitDef.ReducationDen);
                            xelem.Add(xRDenominator);

                            XElement xUServoIO = new XElement("UsingServoIO", ServoUnitDef.IsUseServoIO);
                            xelem.Add(xUServoIO);

                            XElement xOTSetting = new XElement("OTSetting", (int)ServoUnitDef.OTSetting);
                            xelem.Add(xOTSetting);

                            XElement xBaseCommandSpeed = new XElement("BaseCommandSpeed", ServoUnitDef.OrderSpeed);
                            xelem.Add(xBaseCommandSpeed);

                            XElement xAVGFilterTime = new XElement("AVGFilterTime", ServoUnitDef.AVGFilterTime);
                            xelem.Add(xAVGFilterTime);

                            XElement xAccelerationUnit = new XElement("AccelerationUnit", (int)ServoUnitDef.AccelerationUnit);
                            xelem.Add(xAccelerationUnit);

                            XElement xAccTime = new XElement("AccTime", ServoUnitDef.AccTime);
                            xelem.Add(xAccTime);

                            XElement xDecTime = new XElement("DecTime", ServoUnitDef.DecTime);
                            xelem.Add(xDecTime);

                            XElement xAcceleration = new XElement("Acceleration", ServoUnitDef.Acceleration);
                            xelem.Add(xAcceleration);

                            XElement xDeceleration = new XElement("Deceleration", ServoUnitDef.Deceleration);
                            xelem.Add(xDeceleration);

                            XElement xPS = new XElement("PSetWidth", ServoUnitDef.PSetWidth);
                            xelem.Add(xPS);

                            XElement xStart = new XElement("StartPosition", ServoUnitDef.StartPosition);
                            xelem.Add(xStart);

                            XElement xStartSpeed = new XElement("StartSpeed", ServoUnitDef.StartSpeed);
                            xelem.Add(xStartSpeed);

                            XElement xShowPosition = new XElement("ShowPosition", ServoUnitDef.IsShowPosition);
                            xelem.Add(xShowPosition);

                            XElement xManualOperationParam = new XElement("ManualOperationParam");
                            // ManualOperationParam is read with no null check. A servo definition
                            // without it throws on the first field, and the whole save goes to the
                            // catch block.
                            xelem.Add(xManualOperationParam);

                            XElement xmisc = new XElement("JOGSpeed", ServoUnitDef.ManualOperationParam.JOGSpeed);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("STEPSpeed", ServoUnitDef.ManualOperationParam.STEPSpeed);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("STEPDistance_P", ServoUnitDef.ManualOperationParam.STEPDistance_P);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("STEPDistance_N", ServoUnitDef.ManualOperationParam.STEPDistance_N);
                            xManualOperationParam.Add(xmisc);

                            // The homing type and direction are enums written as integers; the
                            // speeds and distances are written as their own values.
                            xmisc = new XElement("HomingType", (int)ServoUnitDef.ManualOperationParam.HomingType);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("HomingDirection", (int)ServoUnitDef.ManualOperationParam.HomingDirection);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("HomingSpeed", ServoUnitDef.ManualOperationParam.HomingSpeed);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("ApproachSpeed", ServoUnitDef.ManualOperationParam.ApproachSpeed);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("CreepSpeed", ServoUnitDef.ManualOperationParam.CreepSpeed);
                            xManualOperationParam.Add(xmisc);

                            xmisc = new XElement("HomingDistance", ServoUnitDef.ManualOperationParam.HomingDistance);
                            xManualOperationParam.Add(xmisc);

                            XElement xDatas = new XElement("ChartPageDataList");
                            // The page list is flat. Each page writes a PageNo element, followed
                            // by sibling DriveDefList elements for that page's drives, so a drive
                            // belongs to the nearest PageNo before it.
                            xelem.Add(xDatas);

                            foreach (CChartPageData chartPageData in ServoUnitDef.ChartPageList)
                            {
                                XElement xPageNo = new XElement("PageNo", chartPageData.PageNo);
                                xDatas.Add(xPageNo);

                                foreach (CDriveDataBase chartData in chartPageData.DriveList)
                                {
                                    XElement xDatasChild = new XElement("DriveDefList");
                                    xDatas.Add(xDatasChild);

                                    // This is a hard cast. A servo page holding a drive entry that
                                    // is not a CCommandData throws InvalidCastException, which
                                    // ends in the catch block.
                                    CCommandData chartData2 = (CCommandData)chartData;

                                    XElement xCommentTitle = new XElement("CommentTitle", chartData2.CommentTitle);
                                    xDatasChild.Add(xCommentTitle);
                                    XElement xCommentDetail = new XElement("CommentDetail", chartData2.CommentDetail);
                                    xDatasChild.Add(xCommentDetail);

                                    XElement xSTime = new XElement("StartTime", chartData2.StartTime);
                                    xDatasChild.Add(xSTime);

                                    XElement xETime = new XElement("EndTime", chartData2.EndTime);
                                    xDatasChild.Add(xETime);

                                    XElement xDecSTime = new XElement("DecStartTime", chartData2.DecStartTime);
                                    xDatasChild.Add(xDecSTime);

                                    // The Speed and SpeedCorrection element names map to
                                    // SpeedReference and CorrectionSpeed on the drive data.
                                    XElement xSpeed = new XElement("Speed", chartData2.SpeedReference);
                                    xDatasChild.Add(xSpeed);

                                    XElement xSpeedCorrec = new XElement("SpeedCorrection", chartData2.CorrectionSpeed);
                                    xDatasChild.Add(xSpeedCorrec);

                                    XElement xMove = new XElement("Movement", chartData2.Movement);
                                    xDatasChild.Add(xMove);

                                    // These drive-level AccTime and DecTime elements reuse the
                                    // element names used at unit level, but here they hold the
                                    // drive's own acceleration and deceleration times.
                                    XElement xDrvAccTime = new XElement("AccTime", chartData2.AccelerationTime);
                                    xDatasChild.Add(xDrvAccTime);

                                    XElement xDrvDecTime = new XElement("DecTime", chartData2.DecelerationTime);
                                    xDatasChild.Add(xDrvDecTime);

                                    XElement xAcc = new XElement("Acceleration", chartData2.Acceleration);
                                    xDatasChild.Add(xAcc);

                                    XElement xDec = new XElement("Deceleration", chartData2.Deceleration);
                                    xDatasChild.Add(xDec);

                                    XElement xSLink = new XElement("LinkSrcDef");
                                    // LinkSrcDef is always written, even when there is no link
                                    // source. It stays empty when LinkSrcData is null or its unit
                                    // type is Unknown.
                                    xDatasChild.Add(xSLink);

                                    if (chartData2.LinkSrcData != null && chartData2.LinkSrcData.UnitType != UnitTypes.Unknown)
                                    {
                                        XElement xSrcUnitType = new XElement("Type", (int)chartData2.LinkSrcData.UnitType);
                                        xSLink.Add(xSrcUnitType);

                                        XElement xSrcUnitNo = new XElement("No", chartData2.LinkSrcData.UnitNo);
                                        xSLink.Add(xSrcUnitNo);

                                        XElement xStartTIme = new XElement("StartTime", chartData2.LinkSrcData.StartTime);
                                        xSLink.Add(xStartTIme);
                                    }

                                    foreach (CLinkCommandData linkDst in chartData2.LinkDstDataList)
                                    {
                                        // Link destinations with an Unknown unit type are skipped.
                                        // A drive with no valid destination therefore has no
                                        // LinkDstDefList element at all, while each valid one gets
                                        // its own element.
                                        if (linkDst.UnitType != UnitTypes.Unknown)
                                        {
                                            XElement xELink = new XElement("LinkDstDefList");
                                            xDatasChild.Add(xELink);

                                            XElement xDstUnitType = new XElement("Type", (int)linkDst.UnitType);
                                            xELink.Add(xDstUnitType);

                                            XElement xDstUnitNo = new XElement("No", linkDst.UnitNo);
                                            xELink.Add(xDstUnitNo);

                                            XElement xStartTIme = new XElement("StartTime", linkDst.StartTime);
                                            xELink.Add(xStartTIme);
                                        }
                                    }
                                }
                            }

                            
                        }
                    }
                    
                    //入力信号定義
                    for (int i = 0; i < CData.GetInstance().ProjectData.ChartDef.UnitDefList.Count; i++)
                    {
                        // The second pass picks out input unit definitions. The servo and output
                        // entries of the same list are passed over here.
                        CInputUnitDef inputUnitDef = CData.GetInstance().ProjectData.ChartDef.UnitDefList[i] as CInputUnitDef;
                        if (inputUnitDef != null)
                        {
                            xelem = new XElement("UnitDefList");
                            xChartDef.Add(xelem);

                            XElement xUnitType = new XElement("Type", (int)inputUnitDef.UnitType);
                            xelem.Add(xUnitType);

                            XElement xUnitNo = new XElement("No", inputUnitDef.UnitNo);
                            xelem.Add(xUnitNo);

                            XElement xUnitName = new XElement("Name", inputUnitDef.UnitName);
                            xelem.Add(xUnitName);

                            // As in the servo pass, RowNo is the index in the full list, so input
                            // rows keep their position among all units.
                            XElement xRowNo = new XElement("RowNo", i);
                            xelem.Add(xRowNo);

                            XElement xHeight = new XElement("Height", inputUnitDef.UnitRowHeight);
                            xelem.Add(xHeight);

                            XElement xHiStatusName = new XElement("HiStatusName", inputUnitDef.HiStatusName);
                            xelem.Add(xHiStatusName);

                            XElement xLoStatusName = new XElement("LoStatusName", inputUnitDef.LoStatusName);
                            xelem.Add(xLoStatusName);

                            XElement xIsUseDirectIOLink = new XElement("IsUseDirectIOLink", inputUnitDef.IsUseDirectIOLink);
                            xelem.Add(xIsUseDirectIOLink);

                            // Only input units store the direct I/O link unit number and type; the
                            // output pass writes just the IsUseDirectIOLink flag.
                            XElement xDirectIOLinkUnitNo = new XElement("DirectIOLinkUnitNo", inputUnitDef.DirectIOLinkUnitNo);
                            xelem.Add(xDirectIOLinkUnitNo);

                            XElement xDirectIOLinkType = new XElement("DirectIOLinkType", (int)inputUnitDef.DirectIOLinkType);
                            xelem.Add(xDirectIOLinkType);

                            XElement xDatas = new XElement("ChartPageDataList");
                            xelem.Add(xDatas);

                            foreach (CChartPageData chartPageData in inputUnitDef.ChartPageList)
                            {
                                XElement xPageNo = new XElement("PageNo", chartPageData.PageNo);
                                xDatas.Add(xPageNo);

                                foreach (CDriveDataBase chartData in chartPageData.DriveList)
                                {
                                    XElement xDatasChild = new XElement("DriveDefList");
                                    xDatas.Add(xDatasChild);

                                    // Input drive entries are cast to CSignalData; any other type
                                    // throws. Signal entries carry only comments, start and end
                                    // times and links, with no speed or acceleration fields.
                                    CSignalData chartData2 = (CSignalData)chartData;

                                    XElement xCommentTitle = new XElement("CommentTitle", chartData2.CommentTitle);
                                    xDatasChild.Add(xCommentTitle);
                                    XElement xCommentDetail = new XElement("CommentDetail", chartData2.CommentDetail);
                                    xDatasChild.Add(xCommentDetail);

                                    XElement xSTime = new XElement("StartTime", chartData2.StartTime);
                                    xDatasChild.Add(xSTime);

                                    XElement xETime = new XElement("EndTime", chartData2.EndTime);
                                    xDatasChild.Add(xETime);

                                    // The link layout matches the servo pass: LinkSrcDef is always
                                    // present and may be empty, and destinations with an Unknown
                                    // unit type are dropped.
                                    XElement xSLink = new XElement("LinkSrcDef");
                                    xDatasChild.Add(xSLink);

                                    if (chartData2.LinkSrcData != null && chartData2.LinkSrcData.UnitType != UnitTypes.Unknown)
                                    {
                                        XElement xSrcUnitType = new XElement("Type", (int)chartData2.LinkSrcData.UnitType);
                                        xSLink.Add(xSrcUnitType);

                                        XElement xSrcUnitNo = new XElement("No", chartData2.LinkSrcData.UnitNo);
                                        xSLink.Add(xSrcUnitNo);

                                        XElement xStartTIme = new XElement("StartTime", chartData2.LinkSrcData.StartTime);
                                        xSLink.Add(xStartTIme);
                                    }

                                    foreach (CLinkCommandData linkDst in chartData2.LinkDstDataList)
                                    {
                                        if (linkDst.UnitType != UnitTypes.Unknown)
                                        {
                                            XElement xELink = new XElement("LinkDstDefList");
                                            xDatasChild.Add(xELink);

                                            XElement xDstUnitType = new XElement("Type", (int)linkDst.UnitType);
                                            xELink.Add(xDstUnitType);

                                            XElement xDstUnitNo = new XElement("No", linkDst.UnitNo);
                                            xELink.Add(xDstUnitNo);

                                            XElement xStartTIme = new XElement("StartTime", linkDst.StartTime);
                                            xELink.Add(xStartTIme);
                                        }
                                    }
                                }
                            }
                        }
                    }

                     //出力信号定義
                     for (int i = 0; i < CData.GetInstance().ProjectData.ChartDef.UnitDefList.Count; i++)
                     {
                        // The third pass picks out output unit definitions, again by as-cast over
                        // the same full list.
                        COutputUnitDef outputDef = CData.GetInstance().ProjectData.ChartDef.UnitDefList[i] as COutputUnitDef;
                        if (outputDef != null)
                        {
                            xelem = new XElement("UnitDefList");
                            xChartDef.Add(xelem);

                            XElement xUnitType = new XElement("Type", (int)outputDef.UnitType);
                            xelem.Add(xUnitType);

                            XElement xUnitNo = new XElement("No", outputDef.UnitNo);
                            xelem.Add(xUnitNo);

                            XElement xUnitName = new XElement("Name", outputDef.UnitName);
                            xelem.Add(xUnitName);

                            // RowNo is once more the overall list index.
                            XElement xRowNo = new XElement("RowNo", i);
                            xelem.Add(xRowNo);

                            XElement xHeight = new XElement("Height", outputDef.UnitRowHeight);
                            xelem.Add(xHeight);

                            XElement xHiStatusName = new XElement("HiStatusName", outputDef.HiStatusName);
                            xelem.Add(xHiStatusName);

                            XElement xLoStatusName = new XElement("LoStatusName", outputDef.LoStatusName);
                            xelem.Add(xLoStatusName);

                            XElement xIsUseDirectIOLink = new XElement("IsUseDirectIOLink", outputDef.IsUseDirectIOLink);
                            // Unlike the input pass, no DirectIOLinkUnitNo or DirectIOLinkType is
                            // written for output units.
                            xelem.Add(xIsUseDirectIOLink);

                            XElement xDatas = new XElement("ChartPageDataList");
                            xelem.Add(xDatas);

                            foreach (CChartPageData chartPageData in outputDef.ChartPageList)
                            {
                                XElement xPageNo = new XElement("PageNo", chartPageData.PageNo);
                                xDatas.Add(xPageNo);

                                foreach (CDriveDataBase chartData in chartPageData.DriveList)
                                {
                                    XElement xDatasChild = new XElement("DriveDefList");
                                    xDatas.Add(xDatasChild);

                                    // Output drive entries are also cast to CSignalData and are
                                    // written with the same fields as input signals.
                                    CSignalData chartData2 = (CSignalData)chartData;

                                    XElement xCommentTitle = new XElement("CommentTitle", chartData2.CommentTitle);
                                    xDatasChild.Add(xCommentTitle);
                                    XElement xCommentDetail = new XElement("CommentDetail", chartData2.CommentDetail);
                                    xDatasChild.Add(xCommentDetail);

                                    XElement xSTime = new XElement("StartTime", chartData2.StartTime);
                                    xDatasChild.Add(xSTime);

                                    XElement xETime = new XElement("EndTime", chartData2.EndTime);
                                    xDatasChild.Add(xETime);

                                    XElement xSLink = new XElement("LinkSrcDef");
                                    xDatasChild.Add(xSLink);

                                    // LinkSrcDef is written empty unless a link source of known
                                    // unit type is present.
                                    if (chartData2.LinkSrcData != null && chartData2.LinkSrcData.UnitType != UnitTypes.Unknown)
                                    {
                                        XElement xSrcUnitType = new XElement("Type", (int)chartData2.LinkSrcData.UnitType);
                                        xSLink.Add(xSrcUnitType);

                                        XElement xSrcUnitNo = new XElement("No", chartData2.LinkSrcData.UnitNo);
                                        xSLink.Add(xSrcUnitNo);

                                        XElement xStartTIme = new XElement("StartTime", chartData2.LinkSrcData.StartTime);
                                        xSLink.Add(xStartTIme);
                                    }

                                    foreach (CLinkCommandData linkDst in chartData2.LinkDstDataList)
                                    {
                                        if (linkDst.UnitType != UnitTypes.Unknown)
                                        {
                                            XElement xELink = new XElement("LinkDstDefList");
                                            xDatasChild.Add(xELink);

                                            XElement xDstUnitType = new XElement("Type", (int)linkDst.UnitType);
                                            xELink.Add(xDstUnitType);

                                            XElement xDstUnitNo = new XElement("No", linkDst.UnitNo);
                                            xELink.Add(xDstUnitNo);

                                            XElement xStartTIme = new XElement("StartTime", linkDst.StartTime);
                                            xELink.Add(xStartTIme);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                //グラフバインド情報追加
                XElement xUnitBind;
                xUnitBind = new XElement("Bind");
                // Bind collects the signal bindings: input bindings first as InputList elements,
                // then output bindings as OutputList elements.
                xElement.Add(xUnitBind);

                foreach (CBindInfo bind in CData.GetInstance().ProjectData.ChartDef.InputSignalBindList)
                {
                    xelem = new XElement("InputList");
                    xUnitBind.Add(xelem);

                    // SignalType is stored as an int; the IDs, module ID, station number and
                    // signal number follow as written values.
                    XElement xType = new XElement("Type", (int)bind.SignalType);
                    xelem.Add(xType);

                    XElement xId = new XElement("ID", bind.SignalId);
                    xelem.Add(xId);

                    XElement xSubId = new XElement("SubId", bind.SignalSubId);
                    xelem.Add(xSubId);

                    XElement xModId = new XElement("IOModuleId", bind.ModuleId);
                    xelem.Add(xModId);

                    XElement xStId = new XElement("StationNo", bind.StationNo);
                    xelem.Add(xStId);

                    XElement xSignalNo = new XElement("SignalNo", bind.SignalNo);
                    xelem.Add(xSignalNo);
                }

                foreach (CBindInfo bind in CData.GetInstance().ProjectData.ChartDef.OutputSignalBindList)
                {
                    xelem = new XElement("OutputList");
                    // Output bindings use the same child layout as input bindings; only the
                    // element name OutputList differs.
                    xUnitBind.Add(xelem);

                    XElement xType = new XElement("Type", (int)bind.SignalType);
                    xelem.Add(xType);

                    XElement xId = new XElement("ID", bind.SignalId);
                    xelem.Add(xId);

                    XElement xSubId = new XElement("SubId", bind.SignalSubId);
                    xelem.Add(xSubId);

                    XElement xModId = new XElement("IOModuleId", bind.ModuleId);
                    xelem.Add(xModId);

                    XElement xStId = new XElement("StationNo", bind.StationNo);
                    xelem.Add(xStId);

                    XElement xSignalNo = new XElement("SignalNo", bind.SignalNo);
                    xelem.Add(xSignalNo);
                }
            }
            catch (Exception ec)
            {
                // Every failure in the build above, such as a bad cast or a null nested object,
                // ends up here. The document may already hold a partly filled ChartDefine element
                // at that point.
                CMAException.ThrowException(ec);
            }
            // This point is reached with OK after a full build or after any return from
            // ThrowException.
            return errRet;
        }
        #endregion

        #region データ読込/書出し

        /// <summary>
        /// グラフデータCSVファイルへ書き出す。
        /// </summary>
        /// <param name="in_ExportFile">書き出し先CSVファイル名</param>
        /// <returns>エラーコード</returns>
        public MAWErrorCode ExportChartData(string in_ExportFile)
        {
            // The error code flows through each step. A failure from the work table, from an
            // export call or from an exception replaces OK.
            MAWErrorCode errRet = MAWErrorCode.OK;
            // The writer is declared outside the try block so the finally block can close it
            // whether or not an exception occurred.
            StreamWriter writer = null;
            try
            {
                DataTable chartWorkDt = null;
                // The work table is filled through the ref argument. When that call does not
                // return OK, no file is opened and its code is returned as is.
                errRet = ExportChartData_GetWorkTable(ref chartWorkDt);

                if (errRet == MAWErrorCode.OK)
                {

                    // Passing false for append overwrites any existing file. The encoding is
                    // little-endian UTF-16 with a byte order mark. The file is opened before the
                    // row check, so an existing file is truncated even when ERR_NOTEXPT_DATA is
                    // returned.
                    writer = new StreamWriter(in_ExportFile, false, new UnicodeEncoding(false, true));

                    string sortExp = "RowNo,PageNo,StartTime";
                    // An empty filter selects every row, sorted by unit row, then page, then start
                    // time. Each unit's header row (page 0, times 0) sorts ahead of its data rows.
                    DataRow[] arowArray = chartWorkDt.Select("", sortExp);

                    // No rows means there is nothing to export, and the result is
                    // ERR_NOTEXPT_DATA.
                    if (arowArray == null || arowArray.Length <= 0)
                    {
                        errRet = MAWErrorCode.ERR_NOTEXPT_DATA;
                    }
                    else
                    {
                        // The two strings gather the text for the current unit row; orgrow holds
                        // the previous row and shows when RowNo changes.
                        string unitHeaderStr = "";
                        string unitDataStr = "";
                        DataRow orgrow = null;
                        foreach (DataRow row in arowArray)
                        {
                            // These are direct casts from the row. A DBNull or a column of another
                            // type throws, which ends in ERR_EXPORT_FAIL.
                            UnitTypes UnitType = (UnitTypes)row["UnitType"];
                            int RowNo = (int)row["RowNo"];
                            int PageNo = (int)row["PageNo"];
                            string Name = (string)row["Name"];
                            decimal StartTime = (decimal)row["StartTime"];
                            decimal EndTime = (decimal)row["EndTime"];

                            // The first row seeds orgrow, so the RowNo comparison below does not
                            // flush an empty group at the start.
                            if (orgrow == null)
                            {
                                orgrow = row;
                            }

                            // When RowNo differs from the previous row, the gathered text for the
                            // previous unit is passed to ExportChartData_Export along with that
                            // unit's last row. Both strings are passed by ref, so whatever the
                            // helper leaves in them carries into the next group.
                            if (RowNo != (int)orgrow["RowNo"]) //行が変わった
                            {
                                if ((errRet = ExportChartData_Export(writer, orgrow, "\t",
                                        ref unitHeaderStr, ref unitDataStr)) != MAWErrorCode.OK)
                                {
                                    // An export failure stops the loop with that error code in
                                    // errRet.
                                    break;
                                }
                            }

                            // A row with page, start time and end time all zero or below is taken
                            // as a unit's header row, not as a drive entry. For example, PageNo 0
                            // with times 0 is a header, while PageNo 1 with StartTime 0 is data.
                            if (0 >= PageNo && 0 >= StartTime && 0 >= EndTime)
                            {
                                if (UnitType == UnitTypes.ServoUnit)
                                {
                                    // The header label comes from resource strings keyed by unit
                                    // type and is passed through CCommon.ExportStringItem.
                                    unitHeaderStr =
                                        CCommon.ExportStringItem(YeResource.GetString("EXPORT_DATA_AXIS"));
                                }
                                else if (UnitType == UnitTypes.InputUnit)
                                {
                                    // For input units, the IsDirectIOLink column decides whether
                                    // the direct I/O suffix resource is appended to the label.
                                    if (!(bool)row["IsDirectIOLink"])
                                    {
                                        unitHeaderStr =
                                            CCommon.ExportStringItem(YeResource.GetString("EXPORT_DATA_INPUT"));
                                    }
                                    else
                                    {
                                        unitHeaderStr =
                                            CCommon.ExportStringItem(
                                            YeResource.GetString("EXPORT_DATA_INPUT") + YeResource.GetString("EXPORT_DATA_TYPE_SAFFIX_DIRECTIO"));
                                    }
                                }
                                else if (UnitType == UnitTypes.OutputUnit)
                                {
                                    // Output units follow the same rule, appending the direct I/O
                                    // suffix when IsDirectIOLink is set.
                                    if (!(bool)row["IsDirectIOLink"])
                                    {
                                        unitHeaderStr =
                                            CCommon.ExportStringItem(YeResource.GetString("EXPORT_DATA_OUTPUT"));
                                    }
                                    else
                                    {
                                        unitHeaderStr =
                                            CCommon.ExportStringItem(
                                            YeResource.GetString("EXPORT_DATA_OUTPUT") + YeResource.GetString("EXPORT_DATA_TYPE_SAFFIX_DIRECTIO"));
                                    }
                                }

                                // The header is the type label, a tab, then the unit name. It is
                                // assigned rather than appended, so a new header replaces the
                                // previous one.
                                unitHeaderStr += ("\t" + CCommon.ExportStringItem(Name));

                                // Recording the header row as orgrow keeps the RowNo comparison
                                // tied to the latest row handled.
                                orgrow = row;
                            }
                            else
                            {
                                // When the string already has data lines, one more tab is added
                                // before the new line's fields.
                                if (0 < unitDataStr.Length)
                                {
                                    unitDataStr += "\t";
                                }

                                // A servo data line has eight tab-led fields: the start and end
                                // times, acceleration time and deceleration time with 2 decimals,
                                // and speed, move, acceleration and deceleration with 3 decimals,
                                // as passed to CCommon.DecimalToString.
                                if (UnitType == UnitTypes.ServoUnit)
                                {
                                    unitDataStr += ("\t" + CCommon.DecimalToString(StartTime, 2));
                                    unitDataStr += ("\t" + CCommon.DecimalToString(EndTime, 2));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["Speed"], 3));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["Move"], 3));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["Acc"], 3));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["Dcc"], 3));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["AccTime"], 2));
                                    unitDataStr += ("\t" + CCommon.DecimalToString((decimal)row["DccTime"], 2));
                                }
                                else
                                {
                                    // Input and output data lines have only two fields, the start
                                    // time with 2 decimals and the Signal column as text.
                                    unitDataStr += ("\t" + CCommon.DecimalToString(StartTime, 2));
                                    unitDataStr += ("\t" + row["Signal"].ToString());
                                }

                                // Each data row ends with the platform newline, so unitDataStr
                                // grows to one line per drive entry of the unit.
                                unitDataStr += System.Environment.NewLine;

                                // The data row becomes orgrow, so the next row's RowNo is compared
                                // against it.
                                orgrow = row;
                            }

                        }
                        // The last unit row never meets a RowNo change inside the loop, so its
                        // text is flushed here. Nothing is flushed when both strings are empty.
                        if (0 < unitHeaderStr.Length || 0 < unitDataStr.Length)
                        {
                            errRet = ExportChartData_Export(writer, orgrow, "\t",
                                    ref unitHeaderStr, ref unitDataStr);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, whether from opening the file, reading columns or exporting, is
                // reported as ERR_EXPORT_FAIL and loses the original exception.
                errRet = MAWErrorCode.ERR_EXPORT_FAIL;
            }
            finally
            {
                // The writer is null when the work table call failed or the constructor threw;
                // otherwise it is closed here on every path, which flushes buffered text to the
                // file.
                if (writer != null)
                {
                    writer.Close();
                }
            }

            // The result is OK only when the work table, every export call and the final flush all
            // succeed without an exception.
            return errRet;
        }
        #endregion
    }
}
