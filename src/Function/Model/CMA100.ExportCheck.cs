/*
 * Builds a flat work table from the project's chart data for export, writes header and data lines
 * for that export, and runs consistency checks on the project, all reading the project held by
 * CData.GetInstance(). ExportChartData_GetWorkTable turns servo, input and output units into one
 * DataTable of unit info rows and drive rows. ExportChartData_Export writes one header chosen from
 * a reference row, then the caller's accumulated line text, and resets the caller's buffers. Check
 * runs Check_System, Check_Servo and Check_IO in that order; each stage runs only if the previous
 * one returned true. All three stages add their findings to the same result table through
 * Check_MakeResult. Check maps any exception to ERR_CHECK_FAIL, and the export writer maps any
 * exception to ERR_EXPORT_FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using MAWorks.Data;
using MAWorks.Resources;
using MAWorks.Function.Common;

namespace MAWorks.Function.Model {

    /// <summary>モデルインスタンスクラスです。</summary>
    internal partial class CMA100 {

        #region プロジェクト情報出力_ワークテーブルのデータを取得
        /// <summary>
        /// サーボ・入力・出力ユニットのチャートデータからワークテーブルを生成します。
        /// </summary>
        /// <param name="out_tbl">取得したワークテーブル</param>
        /// <returns>内部エラーコード</returns>
        private MAWErrorCode ExportChartData_GetWorkTable(ref DataTable out_tbl) {
            MAWErrorCode e = MAWErrorCode.OK;

            try {
                // out_tbl is cleared first, so a caller that gets ERR_NOTEXPT_DATA from one of the
                // early returns below finds null rather than a table left over from an earlier
                // call.
                out_tbl = null;

                #region 存在チェック
                // The three checks run from the outside in: project, then chart definition, then a
                // non-empty unit list. Each failure returns ERR_NOTEXPT_DATA without building
                // anything.
                if (CData.GetInstance().ProjectData == null) {
                    //! プロジェクトデータがない
                    e = MAWErrorCode.ERR_NOTEXPT_DATA;
                    return e;
                }

                CProjectData projdata = CData.GetInstance().ProjectData;
                if (projdata.ChartDef == null) {

                    //! チャートデータがない
                    e = MAWErrorCode.ERR_NOTEXPT_DATA;
                    return e;
                }
                CChartDef chartdef = projdata.ChartDef;
                if (chartdef.UnitDefList == null || chartdef.UnitDefList.Count <= 0) {

                    //! ユニット定義がない
                    e = MAWErrorCode.ERR_NOTEXPT_DATA;
                    return e;
                }
                #endregion

                #region ワークテーブル生成
                // ワークDataTable生成
                out_tbl = new DataTable();
                // Columns are typed, so values assigned later are converted to these types. For
                // example, the int literal 0 given to StartTime is stored as decimal 0. Any column
                // a row never sets, such as Speed on info rows or IsDirectIOLink on servo rows,
                // stays DBNull.
                out_tbl.Columns.Add("UnitType", typeof(UnitTypes));
                out_tbl.Columns.Add("RowNo", typeof(int));
                out_tbl.Columns.Add("PageNo", typeof(int));
                out_tbl.Columns.Add("Name", typeof(string));
                out_tbl.Columns.Add("Unit", typeof(CommandUnits));
                out_tbl.Columns.Add("StartTime", typeof(decimal));
                out_tbl.Columns.Add("EndTime", typeof(decimal));
                out_tbl.Columns.Add("Speed", typeof(decimal));
                out_tbl.Columns.Add("Move", typeof(decimal));
                out_tbl.Columns.Add("Acc", typeof(decimal));
                out_tbl.Columns.Add("Dcc", typeof(decimal));
                out_tbl.Columns.Add("AccTime", typeof(decimal));
                out_tbl.Columns.Add("DccTime", typeof(decimal));
                out_tbl.Columns.Add("Signal", typeof(int));
                out_tbl.Columns.Add("IsDirectIOLink", typeof(bool));

                // サーボの情報を格納
                CUnitDefBase unitDef;
                CServoUnitDef servoDef;
                int unitCnt = chartdef.UnitDefList.Count;
                // unitIdx is the unit's position in UnitDefList and becomes RowNo on every row for
                // that unit, so the rows of one unit can be grouped back together. Units that are
                // not servo, input or output units add no rows.
                for (int unitIdx = 0; unitIdx < unitCnt; unitIdx++) {
                    unitDef = chartdef.UnitDefList[unitIdx];

                    //! サーボ
                    if (unitDef.UnitType == UnitTypes.ServoUnit) {

                        servoDef = (CServoUnitDef)unitDef;

                        // Each servo first gets one info row with PageNo 0 and zero times, which
                        // carries the unit name and command unit. Its drive rows follow directly
                        // after it in the table.
                        DataRow infoRow = out_tbl.NewRow();
                        infoRow["UnitType"] = unitDef.UnitType;
                        infoRow["RowNo"] = unitIdx;
                        infoRow["Name"] = unitDef.UnitName;
                        infoRow["Unit"] = servoDef.CommandUnit;
                        infoRow["PageNo"] = 0;
                        infoRow["StartTime"] = 0;
                        infoRow["EndTime"] = 0;
                        out_tbl.Rows.Add(infoRow);

                        // Each element of DriveList is cast to CCommandData by this foreach,
                        // because the servo-only fields (speed, movement, acceleration) are read
                        // from that type.
                        foreach (CChartPageData chartPage in servoDef.ChartPageList) {
                            foreach (CCommandData driveData in chartPage.DriveList) {
                                DataRow dataRow = out_tbl.NewRow();
                                dataRow["UnitType"] = servoDef.UnitType;
                                dataRow["RowNo"] = unitIdx;
                                dataRow["PageNo"] = chartPage.PageNo;
                                dataRow["Name"] = servoDef.UnitName;
                                dataRow["Unit"] = servoDef.CommandUnit;
                                dataRow["StartTime"] = driveData.StartTime;
                                dataRow["EndTime"] = driveData.EndTime;
                                // The stored value equals CorrectionSpeed in both branches: when
                                // the two speeds are equal, SpeedReference has the same value. The
                                // same rule is used by the speed check in Check_Servo.
                                dataRow["Speed"] = (driveData.CorrectionSpeed == driveData.SpeedReference) ? driveData.SpeedReference : driveData.CorrectionSpeed;
                                dataRow["Move"] = driveData.Movement;
                                dataRow["Acc"] = driveData.Acceleration;
                                dataRow["Dcc"] = driveData.Deceleration;
                                dataRow["AccTime"] = driveData.AccelerationTime;
                                dataRow["DccTime"] = driveData.DecelerationTime;
                                dataRow["Signal"] = 0;
                                out_tbl.Rows.Add(dataRow);
                            }
                        }
                        // continue skips the input and output tests that follow, since a unit
                        // matches at most one UnitType.
                        continue;
                    }

                    //! 入力ユニット
                    if (unitDef.UnitType == UnitTypes.InputUnit) {
                        CInputUnitDef inputUnitDef = (CInputUnitDef)unitDef;

                        // Input units carry no command unit, so Unit is Unknown. The direct I/O
                        // link flag is recorded on the info row only, not on the drive rows.
                        DataRow infoRow = out_tbl.NewRow();
                        infoRow["UnitType"] = unitDef.UnitType;
                        infoRow["RowNo"] = unitIdx;
                        infoRow["Name"] = unitDef.UnitName;
                        infoRow["Unit"] = CommandUnits.Unknown;
                        infoRow["PageNo"] = 0;
                        infoRow["StartTime"] = 0;
                        infoRow["EndTime"] = 0;
                        infoRow["IsDirectIOLink"] = inputUnitDef.IsUseDirectIOLink;
                        out_tbl.Rows.Add(infoRow);

                        foreach (CChartPageData chartPage in inputUnitDef.ChartPageList) {
                            for (int driveidx = 0; driveidx < chartPage.DriveList.Count; driveidx++) {
                                CDriveDataBase driveData = chartPage.DriveList[driveidx];

                                DataRow dataRow = out_tbl.NewRow();
                                dataRow["UnitType"] = inputUnitDef.UnitType;
                                dataRow["RowNo"] = unitIdx;
                                dataRow["PageNo"] = chartPage.PageNo;
                                dataRow["Name"] = inputUnitDef.UnitName;
                                dataRow["Unit"] = CommandUnits.Unknown;
                                dataRow["StartTime"] = driveData.StartTime;
                                dataRow["EndTime"] = driveData.EndTime;
                                dataRow["Speed"] = 0;
                                dataRow["Move"] = 0;
                                dataRow["Acc"] = 0;
                                dataRow["Dcc"] = 0;
                                dataRow["AccTime"] = 0;
                                dataRow["DccTime"] = 0;
                                // Signal alternates with the drive's index inside its page,
                                // starting at 1: drives 0, 1 and 2 give 1, 0 and 1. The index
                                // restarts for every page, so each page's first drive is 1.
                                dataRow["Signal"] = (driveidx % 2 == 0) ? 1 : 0;
                                out_tbl.Rows.Add(dataRow);
                            }
                        }
                        continue;
                    }

                    //! 出力ユニット
                    if (unitDef.UnitType == UnitTypes.OutputUnit) {
                        // Output units are handled the same way as input units: an info row with
                        // the direct I/O link flag, then drive rows with Signal alternating 1, 0,
                        // 1 by index within each page.
                        COutputUnitDef outputUnitDef = (COutputUnitDef)unitDef;

                        DataRow infoRow = out_tbl.NewRow();
                        infoRow["UnitType"] = unitDef.UnitType;
                        infoRow["RowNo"] = unitIdx;
                        infoRow["Name"] = unitDef.UnitName;
                        infoRow["Unit"] = CommandUnits.Unknown;
                        infoRow["PageNo"] = 0;
                        infoRow["StartTime"] = 0;
                        infoRow["EndTime"] = 0;
                        infoRow["IsDirectIOLink"] = outputUnitDef.IsUseDirectIOLink;
                        out_tbl.Rows.Add(infoRow);

                        foreach (CChartPageData chartPage in outputUnitDef.ChartPageList) {
                            for (int driveidx = 0; driveidx < chartPage.DriveList.Count; driveidx++) {
                                CDriveDataBase driveData = chartPage.DriveList[driveidx];

                                DataRow dataRow = out_tbl.NewRow();
                                dataRow["UnitType"] = outputUnitDef.UnitType;
                                dataRow["RowNo"] = unitIdx;
                                dataRow["PageNo"] = chartPage.PageNo;
                                dataRow["Name"] = outputUnitDef.UnitName;
                                dataRow["Unit"] = CommandUnits.Unknown;
                                dataRow["StartTime"] = driveData.StartTime;
                                dataRow["EndTime"] = driveData.EndTime;
                                dataRow["Speed"] = 0;
                                dataRow["Move"] = 0;
                                dataRow["Acc"] = 0;
                                dataRow["Dcc"] = 0;
                                dataRow["AccTime"] = 0;
                                dataRow["DccTime"] = 0;
                                dataRow["Signal"] = (driveidx % 2 == 0) ? 1 : 0;
                                out_tbl.Rows.Add(dataRow);
                            }
                        }
                    }
                }
                #endregion

                // Every servo, input or output unit adds at least its info row. The table can only
                // be empty here when no unit in the list has one of those three types; that case
                // is reported as no exportable data, and out_tbl is set back to null.
                if (out_tbl.Rows.Count <= 0) {
                    //! ユニット定義はあるがデータがない
                    out_tbl = null;
                    e = MAWErrorCode.ERR_NOTEXPT_DATA;
                    return e;
                }
            }
            catch (Exception ex) {
                // Exceptions are handed to CMAException.ThrowException. The method returns e only
                // if that call returns normally.
                CMAException.ThrowException(ex);
            }
            return e;
        }
        #endregion

        #region プロジェクト情報出力
        /// <summary>
        /// ヘッダーと入力された行のデータをファイルへ出力します。
        /// 出力後は受け渡し用変数をクリアします。
        /// </summary>
        /// <param name="in_writer">エクスポート先のストリーム</param>
        /// <param name="in_RowPre">ヘッダー判定用の行</param>
        /// <param name="in_sep">区切り文字</param>
        /// <param name="ref_lineHead">行ヘッダー</param>
        /// <param name="ref_line">出力内容</param>
        /// <returns>内部エラーコード</returns>
        private MAWErrorCode ExportChartData_Export(StreamWriter in_writer, DataRow in_RowPre, string in_sep, ref string ref_lineHead, ref string ref_line) {
            // ExportChartData_Export takes the header columns from in_RowPre's UnitType and Unit.
            // The caller must pass a row from the work table built above, so that the UnitType and
            // Unit casts succeed.
            MAWErrorCode e = MAWErrorCode.OK;

            string unit, unit1preSec, unitxPreSecX2;
            string strHead = "";

            try {
                //! ヘッダーを出力
                if ((UnitTypes)in_RowPre["UnitType"] == UnitTypes.ServoUnit) {
                    // The servo header embeds the command unit in column titles. Speed uses the
                    // per-second form and acceleration/deceleration use the per-second-squared
                    // form, both built from the same unit string through the UNIT_PER_SEC and
                    // UNIT_PER_SECX2 format resources.
                    unit = CCommon.GetCommandUnitString((CommandUnits)in_RowPre["Unit"]);
                    unit1preSec = string.Format(YeResource.GetString("UNIT_PER_SEC"), unit);
                    unitxPreSecX2 = string.Format(YeResource.GetString("UNIT_PER_SECX2"), unit);
                    strHead = CCommon.ExportStringItem(YeResource.GetString("EXPORT_HEAD_UNITTYPE"));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(YeResource.GetString("EXPORT_HEAD_UNITNAME"));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_START"), YeResource.GetString("UNIT_SEC")));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_COIN"), YeResource.GetString("UNIT_SEC")));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_SPEED"), unit1preSec));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_MOVEMENT"), unit));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_ACC"), unitxPreSecX2));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_DCC"), unitxPreSecX2));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_ACCTIME"), YeResource.GetString("UNIT_SEC")));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_DCCTIME"), YeResource.GetString("UNIT_SEC")));
                }
                else {
                    // Input and output units get a shorter header: type, name, start time in
                    // seconds, and an I/O signal column.
                    strHead = CCommon.ExportStringItem(YeResource.GetString("EXPORT_HEAD_UNITTYPE"));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(YeResource.GetString("EXPORT_HEAD_UNITNAME"));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(string.Format(YeResource.GetString("EXPORT_HEAD_START"), YeResource.GetString("UNIT_SEC")));
                    strHead = strHead + in_sep + CCommon.ExportStringItem(YeResource.GetString("EXPORT_HEAD_IO_SIGNAL"));
                }
                in_writer.WriteLine(strHead);

                // When nothing was accumulated, a newline is appended to the row head, so
                // WriteLine produces the head line followed by an empty line. When there is text,
                // the head is prefixed directly to the accumulated text.
                if (0 >= ref_line.Length) {
                    ref_line = ref_lineHead + Environment.NewLine;
                }
                else {
                    ref_line = ref_lineHead + ref_line;
                }

                in_writer.WriteLine(ref_line);

                // Both ref buffers are emptied after writing so the caller can start accumulating
                // the next unit. If writing throws, control jumps to the catch before this point
                // and the buffers keep their contents.
                ref_lineHead = "";
                ref_line = "";

            }
            catch (Exception) {
                // Any failure while formatting or writing, including an invalid cast of
                // in_RowPre's columns, is reported as ERR_EXPORT_FAIL instead of being rethrown.
                e = MAWErrorCode.ERR_EXPORT_FAIL;
            }

            return e;
        }
        #endregion

        #region チェック処理
        /// <summary>
        /// 入出力チェックを行います。
        /// </summary>
        /// <param name="out_result">チェック結果情報</param>
        public MAWErrorCode Check(ref DataTable out_result) {

            // Check returns OK without adding any results when no project is loaded.
            MAWErrorCode e = MAWErrorCode.OK;

            CProjectData pjData = CData.GetInstance().ProjectData;

            try {
                if (pjData == null) {
                    return e;
                }

                // The stages are nested: servo checks run only when Check_System returns true, and
                // I/O checks only when Check_Servo returns true. Each stage returns false when the
                // chart definition is null.
                if (Check_System(ref out_result)) {
                    if (Check_Servo(ref out_result)) {
                        Check_IO(ref out_result);
                    }
                }
            }
            catch (Exception) {
                // Any exception raised in the stages, including anything passed on by
                // CMAException.ThrowException, becomes ERR_CHECK_FAIL. out_result keeps whatever
                // entries were added before the failure.
                e = MAWErrorCode.ERR_CHECK_FAIL;
            }

            return e;
        }

        /// <summary>
        /// システムのチェックを行います。
        /// </summary>
        /// <param name="out_result">チェック結果情報</param>
        private bool Check_System(ref DataTable out_result) {

            // Check_System runs two checks on the input and output bind lists: the count of
            // registered binds against the controller's limits, and repeated module/station/signal
            // targets within each list.
            bool result = true;

            string ioTitle;
            string message;
            string ii = "";
            string oi = "";

            CProjectData pjData = CData.GetInstance().ProjectData;
            try {
                CChartDef chartDef = pjData.ChartDef;
                if (chartDef == null) {
                    return false;
                }

                // チェックループ用I/Oバインド情報リスト
                List<List<CBindInfo>> ioBindList = new List<List<CBindInfo>>();
                // List order matters: index 0 is treated as the input list and index 1 as the
                // output list. IndexOf below uses that index to choose both the limit and the
                // message title.
                ioBindList.Add(chartDef.InputSignalBindList);
                ioBindList.Add(chartDef.OutputSignalBindList);

                // 被り確認用辞書
                Dictionary<string, CBindInfo> ioDict = new Dictionary<string, CBindInfo>();

                DataTable dtCt;
                int cnt;

                // The controller master data supplies the assignment limits from its first row. If
                // the query returns null or no rows, the count check is skipped and only the
                // duplicate check runs.
                dtCt = CFunctionManager.GetInstance().QueryMasterData(Function.Define.MasterQueryId.Controller, null);
                if (dtCt != null && 0 < dtCt.Rows.Count) {

                    // Unboxing with (uint) needs the stored column values to be uint; any other
                    // stored type throws InvalidCastException, which reaches the catch below.
                    uint inputMax = (uint)(dtCt.Rows[0]["InputAssignMax"]);
                    uint outputMax = (uint)(dtCt.Rows[0]["OutputAssignMax"]);
                    uint[] ioMaxList = new uint[] {inputMax, outputMax};

                    // IOアサイン最大数の確認
                    foreach (List<CBindInfo> bindInfoList in ioBindList) {

                        cnt = 0;
                        // A bind counts as registered only when it has a non-empty ModuleId and
                        // positive StationNo and SignalNo. Blank or partly filled entries in the
                        // list do not count toward the limit.
                        foreach (CBindInfo bindinfo in bindInfoList) {
                            // バインド情報が登録済みかチェック
                            if (0 < bindinfo.ModuleId.Length && 0 < bindinfo.StationNo && 0 < bindinfo.SignalNo) {
                                cnt++;
                            }
                        }
                        // For example, with InputAssignMax 16 and 17 registered input binds, one
                        // error is added for the input list. The message is formatted with the
                        // limit (16), not with the actual count.
                        if (cnt > ioMaxList[ioBindList.IndexOf(bindInfoList)]) {

                            // タイトル部文字列を設定
                            ioTitle = ioBindList.IndexOf(bindInfoList) == 0
                                ? YeResource.GetString("INPUTSIGNAL")
                                : YeResource.GetString("OUTPUTSIGNAL");

                            // エラーメッセージの文字列を生成
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_IOASSIGN_MAXOVER"), ioMaxList[ioBindList.IndexOf(bindInfoList)]);

                            // Count overflow errors are added with index 0, value 1 and time 0,
                            // since they belong to no single unit or command.
                            CFunctionManager.GetInstance().Check_MakeResult(
                                ref out_result,
                                YeResource.GetString("TYPE_ERROR"),
                                ioTitle,
                                message, 0, 1, 0);
                        }
                    }
                }

                DataTable dtIm;
                foreach (List<CBindInfo> bindInfoList in ioBindList) {

                    // The dictionary is cleared for each list, so the same target used once as an
                    // input and once as an output is not treated as a repeat.
                    ioDict.Clear();

                    foreach (CBindInfo bindinfo in bindInfoList) {

                        // 未登録のバインド情報は被り確認の対象外
                        if (!(0 < bindinfo.ModuleId.Length && 0 < bindinfo.StationNo && 0 < bindinfo.SignalNo)) {
                            continue;
                        }

                        // The key joins module, station and signal. For example, module M1,
                        // station 2 and signal 5 give "M1-ST:2,NO:5". Two binds are the same
                        // target only when all three match.
                        string stationNo = string.Format("{0}-ST:{1},NO:{2}", bindinfo.ModuleId, bindinfo.StationNo, bindinfo.SignalNo);
                        // The first bind with a given key is remembered and not reported. Every
                        // later bind with that key adds one error, so three identical binds
                        // produce two errors.
                        if (!ioDict.ContainsKey(stationNo)) {
                            ioDict[stationNo] = bindinfo;
                            continue;
                        }

                        // エラーメッセージの文字列を生成
                        dtIm = CFunctionManager.GetInstance().QueryMasterData(Function.Define.MasterQueryId.IOModule, new List<string>() { bindinfo.ModuleId });
                        // The IOModule master row's Display value is a format string that takes
                        // the station number. The result is placed with the signal number into the
                        // TARGET_MODULE_SIGNAL text used as the error's title.
                        ii = string.Format(YeResource.GetString("TARGET_MODULE_SIGNAL"), string.Format(dtIm.Rows[0]["Display"] as string, bindinfo.StationNo), bindinfo.SignalNo);

                        oi = "";
                        // For system signals, an empty SignalSubId is passed as 0; otherwise
                        // SignalSubId is parsed with int.Parse, which throws FormatException for
                        // non-numeric text.
                        if (bindinfo.SignalType == SignalTypes.System) {
                            // システム信号だった場合は、Idを表示言語に変換
                            oi = bindinfo.SignalSubId == ""
                                ? CCommon.GetDisplayStringBySystemSignal(bindinfo.SignalId, 0)
                                : CCommon.GetDisplayStringBySystemSignal(bindinfo.SignalId, int.Parse(bindinfo.SignalSubId));
                        }

                        message = YeResource.GetString("MESSAGE_CHECK_DUPL_SIGNAL");
                        CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"), ii, message, 0, 1, 0);
                    }
                }

            }
            catch (Exception ex) {
                CMAException.ThrowException(ex);
            }

            return result;
        }

        /// <summary>
        /// サーボのチェックを行います。
        /// </summary>
        /// <param name="out_result">チェック結果情報</param>
        private bool Check_Servo(ref DataTable out_result) {

            // Check_Servo checks each servo unit in UnitDefList: its manual speeds against the
            // model's maximum speed, its start position against its strokes, and then each drive
            // command for stroke, end line and speed limits.
            bool result = true;
            decimal motorMaxSpeed = 0;
            string title;
            string message;

            CProjectData pjData = CData.GetInstance().ProjectData;
            try {
                CChartDef chartDef = pjData.ChartDef;
                if (chartDef == null) {
                    return false;
                }

                // Results for a unit use its position in UnitDefList as the index, the same value
                // the export table stores as RowNo.
                foreach (CUnitDefBase ud in chartDef.UnitDefList) {

                    // サーボ以外はスキップ
                    CServoUnitDef pud = ud as CServoUnitDef;
                    if (pud == null) {
                        continue;
                    }

                    // 機種最大速度を取得
                    motorMaxSpeed = GetMachineSideMaxSpeed(pud.StationNo);

                    // ----手動操作パラメータ内の速度について、モーター最大速度超過チェック----
                    if (motorMaxSpeed != 0) {
                        // Each manual speed is compared on its own, so one unit can add up to six
                        // speed errors. A value equal to the maximum passes.
                        if (pud.OrderSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF2"), YeResource.GetString("SVUNITDEFDLG_BASECOMMANDSPEED"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }

                        if (pud.ManualOperationParam.JOGSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF1"), YeResource.GetString("SVUNITDEFDLG_JOG"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }

                        if (pud.ManualOperationParam.STEPSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF1_1"), YeResource.GetString("SVUNITDEFDLG_STEP"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }

                        if (pud.ManualOperationParam.HomingSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF2"), YeResource.GetString("SVUNITDEFDLG_HOMINGSPEED"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }

                        if (pud.ManualOperationParam.ApproachSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF2"), YeResource.GetString("SVUNITDEFDLG_APPROACHSPEED"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }

                        if (pud.ManualOperationParam.CreepSpeed > motorMaxSpeed) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED_UNITDEF2"), YeResource.GetString("SVUNITDEFDLG_CREEPSPEED"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }
                    }

                    // ----スタートポジションの正負ストローク超過チェック----
                    if ((pud.StartPosition > pud.PStroke) || (pud.StartPosition < pud.NStroke)) {

                        message = pud.StartPosition > pud.PStroke
                            ? message = string.Format(YeResource.GetString("MESSAGE_CHECK_STARTPOS_OVER"), YeResource.GetString("SVUNITDEFDLG_PSTROKE"))
                            : message = string.Format(YeResource.GetString("MESSAGE_CHECK_STARTPOS_OVER"), YeResource.GetString("SVUNITDEFDLG_NSTROKE"));
                        CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"), 
                            pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                    }

                    // stPos tracks the position as movements are added in page order and then
                    // drive order, and it is not reset between pages. For example, start 10 with
                    // PStroke 100 and movements 50 then 60 gives 60 then 120, so only the second
                    // command is reported.
                    decimal stPos = pud.StartPosition;

                    foreach (CChartPageData cpd in pud.ChartPageList) {
                        foreach (CCommandData cd in cpd.DriveList) {
                            // ストローク値超過チェック
                            stPos += cd.Movement;

                            // Only the accumulated position after each command is tested, not the
                            // path during the move. Exceeding PStroke and going below NStroke
                            // exclude each other for a single command.
                            if (stPos > pud.PStroke) {
                                title = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_STROKE"),
                                    YeResource.GetString("COMMANDEDITDLG_STARTTIME"), cd.StartTime, YeResource.GetString("SVUNITDEFDLG_PSTROKE"));
                                // Command-level errors pass the page number and the command's
                                // start time, so the finding can be placed on the chart.
                                CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                    pud.UnitName, title, chartDef.UnitDefList.IndexOf(ud), cpd.PageNo, cd.StartTime);
                            }
                            else if (stPos < pud.NStroke) {
                                title = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_STROKE"),
                                    YeResource.GetString("COMMANDEDITDLG_STARTTIME"), cd.StartTime, YeResource.GetString("SVUNITDEFDLG_NSTROKE"));
                                CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                    pud.UnitName, title, chartDef.UnitDefList.IndexOf(ud), cpd.PageNo, cd.StartTime);
                            }

                            // エンドラインチェック
                            if (cd.EndTime > chartDef.ChartCycle) {
                                title = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_ENDLINE"),
                                    YeResource.GetString("COMMANDEDITDLG_STARTTIME"), cd.StartTime, YeResource.GetString("ENDLINE"));

                                CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                    pud.UnitName, title, chartDef.UnitDefList.IndexOf(ud), cpd.PageNo, cd.StartTime);
                            }

                            // 速度超過チェック
                            decimal speed = cd.SpeedReference == cd.CorrectionSpeed ? cd.SpeedReference : cd.CorrectionSpeed;
                            if (motorMaxSpeed != 0 && speed > motorMaxSpeed) {

                                // The start time in this message is formatted with
                                // CCommon.DecimalToString to two places, while the stroke and
                                // end-line messages above pass cd.StartTime as it is.
                                message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_MOTORSPEED"),
                                    YeResource.GetString("COMMANDEDITDLG_STARTTIME"), CCommon.DecimalToString(cd.StartTime, 2));

                                CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                    pud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), cpd.PageNo, cd.StartTime);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                CMAException.ThrowException(ex);
            }

            return result;
        }

        /// <summary>
        /// I/Oのチェックを行います。
        /// </summary>
        /// <param name="out_result">チェック結果情報</param>
        private bool Check_IO(ref DataTable out_result) {

            // Check_IO checks each input and output unit: it needs a chart-type bind whose
            // SignalId equals the unit's name, a partner unit when direct I/O linking is enabled,
            // and drive end times within the chart cycle.
            bool result = true;
            string message;

            CProjectData pjData = CData.GetInstance().ProjectData;
            try {
                CChartDef chartDef = pjData.ChartDef;
                if (chartDef == null) {
                    return false;
                }

                bool bindChart;

                foreach (CUnitDefBase ud in chartDef.UnitDefList) {

                    // bindChart is reset for every unit and reused by the link checks below. Each
                    // check sets it to false again before it starts searching.
                    bindChart = false;

                    // A unit is at most one of these two types. For a servo both are null, so only
                    // the end-line loop runs, and that loop reports nothing for servos.
                    var iud = ud as CInputUnitDef;
                    var oud = ud as COutputUnitDef;

                    //--------ユーザデバイスのバインドチェック--------

                    if (iud != null) {

                        if (chartDef.InputSignalBindList != null) {
                            // Matching is by unit name only, against binds of SignalTypes.Chart.
                            // The loop does not stop at the first match, but the result is the
                            // same.
                            foreach (var bi in chartDef.InputSignalBindList) {
                                if (SignalTypes.Chart != bi.SignalType) {
                                    continue;
                                }
                                if (iud.UnitName != bi.SignalId) {
                                    continue;
                                }

                                bindChart = true;
                            }
                        }

                        // バインド先未設定エラー
                        if (false == bindChart) {
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                iud.UnitName, YeResource.GetString("MESSAGE_CHECK_UNBD_IOUNIT"), chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }
                    }

                    if (oud != null) {

                        if (chartDef.OutputSignalBindList != null) {
                            foreach (var bi in chartDef.OutputSignalBindList) {
                                if (SignalTypes.Chart != bi.SignalType) {
                                    continue;
                                }
                                if (oud.UnitName != bi.SignalId) {
                                    continue;
                                }

                                bindChart = true;
                            }
                        }


                        // バインド先未設定エラー
                        if (false == bindChart) {
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                oud.UnitName, YeResource.GetString("MESSAGE_CHECK_UNBD_IOUNIT"), chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }
                    }

                    //--------直接出力_連携先未設定チェック--------
                    if (iud != null && iud.IsUseDirectIOLink) {
                        bindChart = false;

                        foreach (var u in chartDef.UnitDefList) {
                            var oUnit = u as COutputUnitDef;
                            if (oUnit == null) {
                                continue;
                            }
                            if (iud.DirectIOLinkUnitNo != oUnit.UnitNo) {
                                continue;
                            }

                            bindChart = true;
                            break;
                        }

                        // 連携先未設定エラー
                        if (false == bindChart) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_UNLK_DIRECTIO"), YeResource.GetString("INPUTUNITDEFDLG_DIRECTIOLINK"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                iud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }
                    }

                    // For an output unit with linking enabled the direction is reversed: some
                    // input unit must have a DirectIOLinkUnitNo equal to this unit's UnitNo. The
                    // output unit's own settings are not compared.
                    if (oud != null && oud.IsUseDirectIOLink) {
                        bindChart = false;

                        foreach (var u in chartDef.UnitDefList) {
                            var iUnit = u as CInputUnitDef;
                            if (iUnit == null) {
                                continue;
                            }
                            if (oud.UnitNo != iUnit.DirectIOLinkUnitNo) {
                                continue;
                            }

                            bindChart = true;
                            break;
                        }

                        // 連携先未設定エラー
                        if (false == bindChart) {
                            message = string.Format(YeResource.GetString("MESSAGE_CHECK_UNLK_DIRECTIO"), YeResource.GetString("INPUTUNITDEFDLG_DIRECTIOLINK"));
                            CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"),
                                oud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), 1, 0);
                        }
                    }

                    //--------エンドライン超過チェック--------
                    decimal endTime;

                    // ChartPageList is read for every unit type. Only input and output drives can
                    // be reported, because servo end lines are already checked in Check_Servo.
                    foreach (CChartPageData cpd in ud.ChartPageList) {
                        foreach (CDriveDataBase cd in cpd.DriveList) {

                            endTime = cd.EndTime;

                            // The comparison is the same as the servo end-line check: EndTime
                            // strictly greater than ChartCycle. The result carries the page number
                            // and start time of the drive.
                            if ((iud != null || oud != null) && endTime > chartDef.ChartCycle) {
                                message = string.Format(YeResource.GetString("MESSAGE_CHECK_OVER_ENDLINE"),
                                    YeResource.GetString("COMMANDEDITDLG_STARTTIME"), cd.StartTime, YeResource.GetString("ENDLINE"));
                                CFunctionManager.GetInstance().Check_MakeResult(ref out_result, YeResource.GetString("TYPE_ERROR"), 
                                    ud.UnitName, message, chartDef.UnitDefList.IndexOf(ud), cpd.PageNo, cd.StartTime);
                            }
                        }
                    }
                }

            }
            catch (Exception ex) {
                // Exceptions go to CMAException.ThrowException; whatever it passes on is turned
                // into ERR_CHECK_FAIL by Check.
                CMAException.ThrowException(ex);
            }

            return result;
        }
        #endregion

    }
}
