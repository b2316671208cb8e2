/*
 * Tests chart editing by building the same command objects as the screens and calling Execute and
 * UnExecute directly, then checking the chart held by the shared CData instance. Each test starts
 * from CTestChart.NewProject, adds units and drive data, runs one command or a CCommandGroup, and
 * asserts on start times, positions, links and the chart cycle. A second group checks the editing
 * rules, where refused edits throw CMAException with PARAM_ERR and leave the chart unchanged.
 * Default servo commands last 1.10 seconds, and most expected values below are derived from that.
 */
using MAWorks.Data;
using MAWorks.Data.Command;
using MAWorks.Function.Common;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// チャート編集: 画面と同じ組み立てでコマンドを作り、
    /// CUndoRedoManager.Regist / Undo が呼ぶ Execute / UnExecute を直接呼ぶ
    /// (CUndoRedoManager は DependencyObject のためここでは生成できない)
    /// </summary>
    public class ChartEditTests
    {
        /// <summary>
        /// 駆動データの追加・削除コマンド(UnitList.InsertCommand / InsertSignal / RemoveDriveData と同じ組み立て)
        /// </summary>
        private static CDriveAddDelete DriveAddDelete(EditTypes in_EditType, CUnitDefBase in_Unit, CDriveDataBase in_DriveData)
        {
            CDriveAddDelete command = new CDriveAddDelete(in_EditType);
            command.UnitType = in_Unit.UnitType;
            command.UnitNo = in_Unit.UnitNo;
            // The tests only ever edit page 1, matching CTestChart.Page.
            command.ChartPageNo = 1;
            command.DriveData = in_DriveData;
            return command;
        }

        /// <summary>
        /// 駆動データの変更コマンド(UnitList.EditCommandData / CreateLinkData と同じ組み立て)
        /// </summary>
        private static CDriveModify DriveModify(CUnitDefBase in_Unit, CDriveDataBase in_Bef, CDriveDataBase in_Aft)
        {
            CDriveModify command = new CDriveModify();
            command.UnitType = in_Unit.UnitType;
            command.UnitNo = in_Unit.UnitNo;
            command.ChartPageNo = 1;
            command.BefDriveData = in_Bef;
            // Before and after are separate objects so that UnExecute can put the before state
            // back.
            command.AftDriveData = in_Aft;
            return command;
        }

        #region 操作
        /// <summary>
        /// チャート周期の補正時間の変更(リボン)は終了時刻を動かし、元に戻せる
        /// </summary>
        [Fact]
        public void ChartCycleOffsetCommandMovesEndLineAndUndoes()
        {
            CChartDef chart = CTestChart.NewProject();
            // The single default command ends at 1.10, which sets the chart cycle that the offset
            // is added to.
            CTestChart.InsertCommand(chart, CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1"), 0m);
            CChartModifyChartCycleOffset command = new CChartModifyChartCycleOffset();
            command.BefOffset = chart.ChartCycleOffset;
            // Expected cycle is 1.10 + 0.5 = 1.6 after Execute and back to 1.1 after UnExecute.
            command.AftOffset = 0.5m;

            command.Execute();
            Assert.Equal(1.6m, chart.ChartCycle);

            command.UnExecute();
            Assert.Equal(1.1m, chart.ChartCycle);
        }

        /// <summary>
        /// サーボのデフォルト指令を指定時刻(0.01秒に丸める)に挿入し、指令位置と周期が更新され、元に戻せる
        /// </summary>
        [Fact]
        public void InsertCommandPlacesDefaultProfileAndUndoes()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            // An existing command at 3 shows where the insert lands relative to it and what undo
            // must leave behind.
            CTestChart.InsertCommand(chart, servo, 3m);
            CCommandData data = servo.DefaultCommandData;
            // GetNearbyNum rounds 1.234 to the 0.01 grid, giving 1.23, the time looked up below.
            data.UpdateStartTime(CCommon.GetNearbyNum(1.234m, 0.01m));
            Assert.True(servo.GetChartPageData(1).IsCanInsertDriveData(data));

            CDriveAddDelete command = DriveAddDelete(EditTypes.Add, servo, data);
            command.Execute();

            CCommandData inserted = (CCommandData)chart.GetDriveData(CTestChart.Page(servo), 1.23m);
            // 1.23 + 1.10 = 2.33 for the end; deceleration starts 0.1 s earlier at 2.23; movement
            // stays the default 100.
            Assert.Equal((2.33m, 2.23m, 100m), (inserted.EndTime, inserted.DecStartTime, inserted.Movement));
            Assert.Equal(new[] { 1.23m, 3m }, CTestChart.StartTimes(servo));
            // The command at 3 now starts at position 100, where the inserted 100-unit move ends.
            Assert.Equal(new[] { 0m, 100m }, CCommandData.ConvertList(servo.ChartPageList[0].DriveList).Select(c => c.StartPosition));
            // Execute also selects the inserted drive.
            Assert.Equal(1.23m, chart.SelectDriveInfo.Value.DriveStartTime);

            command.UnExecute();
            Assert.Equal(new[] { 3m }, CTestChart.StartTimes(servo));
            // After undo, the remaining command starts from position 0 again.
            Assert.Equal(0m, ((CCommandData)servo.ChartPageList[0].DriveList[0]).StartPosition);
        }

        /// <summary>
        /// 入力ユニットの信号切替を削除し(画面はチャート上のデータそのものを渡す)、元に戻せる
        /// </summary>
        [Fact]
        public void RemoveSignalAndUndo()
        {
            CChartDef chart = CTestChart.NewProject();
            CInputUnitDef input = CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In1");
            CTestChart.InsertSignal(chart, input, 0.5m);
            // The delete command is given the object read back from the chart at 1.0, not a new
            // one.
            CDriveAddDelete command = DriveAddDelete(EditTypes.Delete, input, CTestChart.InsertSignal(chart, input, 1.0m));

            command.Execute();
            Assert.Equal(new[] { 0.5m }, CTestChart.StartTimes(input));
            // The cycle follows the last remaining switch, dropping from 1.0 to 0.5.
            Assert.Equal(0.5m, chart.ChartCycle);

            command.UnExecute();
            Assert.Equal(new[] { 0.5m, 1.0m }, CTestChart.StartTimes(input));
            Assert.Equal(1.0m, chart.ChartCycle);
        }

        /// <summary>
        /// 既存の指令へリンクし、タイマ(リンク元の終了からの待ち)を変えて先の指令を動かす
        /// (画面の CreateLinkData と同じコマンド群)。元に戻すとリンクも位置も戻る
        /// </summary>
        [Fact]
        public void CreateLinkWithTimerAndUndo()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef axis1 = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CServoUnitDef axis2 = CTestChart.AddUnit(chart, new CServoUnitDef(), 1, "Axis2");
            CDriveDataBase src = CTestChart.InsertCommand(chart, axis1, 0m);          // 0.00～1.10
            // Clone keeps a copy of the chart's data at 1.5 as the before state, separate from
            // what the chart holds.
            CDriveDataBase dst = CTestChart.InsertCommand(chart, axis2, 1.5m).Clone(); // タイマ0.4秒
            CDriveDataBase moved = dst.Clone();
            // The source ends at 1.10, so moving the destination from 1.5 to 1.8 raises the timer
            // from 0.4 to 0.7.
            moved.UpdateStartTime(1.8m);                                                // タイマ0.7秒

            CCommandGroup group = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Link, EditTypes.Add);
            CLinkAddDelete linkAdd = new CLinkAddDelete(EditTypes.Add);
            linkAdd.ChartPageNo = 1;
            linkAdd.SrcCommandData = CTestChart.Link(axis1, 0m);
            // The link names the destination at 1.8, the start time that the modify command in the
            // same group gives it.
            linkAdd.DstCommandData = CTestChart.Link(axis2, 1.8m);
            group.CommandList.Add(DriveModify(axis2, dst, moved));
            group.CommandList.Add(linkAdd);

            group.Execute();
            Assert.Equal((UnitTypes.ServoUnit, 1, 1.8m), (src.LinkDstDataList.Single().UnitType, src.LinkDstDataList.Single().UnitNo, src.LinkDstDataList.Single().StartTime));
            Assert.Equal(0m, chart.GetDriveData(CTestChart.Page(axis2), 1.8m).LinkSrcData.StartTime);
            // The timer is the destination start minus the source end: 1.8 − 1.10 = 0.7.
            Assert.Equal(0.7m, chart.GetLinkTimer(1, linkAdd.SrcCommandData, linkAdd.DstCommandData));

            group.UnExecute();
            Assert.Empty(src.LinkDstDataList);
            // Undoing the group restores both the 1.5 start time and the link-free state.
            Assert.Equal(new[] { 1.5m }, CTestChart.StartTimes(axis2));
            Assert.Null(chart.GetDriveData(CTestChart.Page(axis2), 1.5m).LinkSrcData);
        }
        #endregion

        #region ルール
        /// <summary>
        /// 重なる・接する・チャートの最大時間を越える駆動データは挿入できず、コマンドは PARAM_ERR で失敗する
        /// </summary>
        [Fact]
        public void DriveThatWouldOverlapIsRefused()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CChartPageData page = servo.GetChartPageData(1);
            CTestChart.InsertCommand(chart, servo, 1m);                   // 1.00～2.10
            CCommandData data = servo.DefaultCommandData;                  // 0.00～1.10

            // The existing drive covers 1.00–2.10 and this one covers 0.00–1.10, so they overlap.
            Assert.False(page.IsCanInsertDriveData(data));                // 重なる
            data.UpdateStartTime(2.1m);
            Assert.False(page.IsCanInsertDriveData(data));                // 終了時刻に接する
            data.UpdateStartTime(2.11m);
            // At 2.11 the drive starts 0.01 after the existing end, which is accepted.
            Assert.True(page.IsCanInsertDriveData(data));
            data.UpdateStartTime(CCommonDef.Chart_Time_Max - 1m);
            // Starting one second before the maximum, the 1.10-second profile would end 0.10 past
            // it.
            Assert.False(page.IsCanInsertDriveData(data));                // 3600秒を越える

            // The default command starts at 0 and overlaps 1.00–2.10, so Execute throws and the
            // chart keeps only the drive at 1.
            CDriveAddDelete command = DriveAddDelete(EditTypes.Add, servo, servo.DefaultCommandData);
            CMAException ex = Assert.Throws<CMAException>(() => command.Execute());
            Assert.Equal(MAWErrorCode.PARAM_ERR, ex.ErrorCode);
            Assert.Equal(new[] { 1m }, CTestChart.StartTimes(servo));
        }

        /// <summary>
        /// リンク元は出力以外、リンク先は入力以外で、まだリンク元を持たない駆動データに限る
        /// </summary>
        [Fact]
        public void LinkEndsAreRestrictedByUnitTypeAndSingleSource()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CInputUnitDef input = CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In1");
            COutputUnitDef output = CTestChart.AddUnit(chart, new COutputUnitDef(), 0, "Out1");
            CTestChart.InsertCommand(chart, servo, 1m);
            CTestChart.InsertSignal(chart, input, 0.5m);
            CTestChart.InsertSignal(chart, output, 0.5m);

            void refused(CLinkCommandData in_Src, CLinkCommandData in_Dst)
            {
                CMAException ex = Assert.Throws<CMAException>(() => chart.CreateLinkData(1, in_Src, in_Dst));
                Assert.Equal(MAWErrorCode.PARAM_ERR, ex.ErrorCode);
            }
            // Each refused call must throw PARAM_ERR; Assert.Throws fails the test if
            // CreateLinkData accepts the link.
            refused(CTestChart.Link(output, 0.5m), CTestChart.Link(servo, 1m));   // 出力はリンク元になれない
            refused(CTestChart.Link(servo, 1m), CTestChart.Link(input, 0.5m));    // 入力はリンク先になれない

            // Input to servo is a permitted pair, so this link succeeds and gives the servo drive
            // its only source.
            chart.CreateLinkData(1, CTestChart.Link(input, 0.5m), CTestChart.Link(servo, 1m));
            refused(CTestChart.Link(input, 0.5m), CTestChart.Link(servo, 1m));    // 既にリンク元がある
            // A source may link to several destinations, so the output link succeeds and the input
            // drive ends with two.
            chart.CreateLinkData(1, CTestChart.Link(input, 0.5m), CTestChart.Link(output, 0.5m));
            Assert.Equal(2, chart.GetDriveData(CTestChart.Page(input), 0.5m).LinkDstDataList.Count);
        }

        /// <summary>
        /// リンクの付いた指令を削除するとリンク相手からも外れ、元に戻すとリンクも戻る
        /// </summary>
        [Fact]
        public void RemovingLinkedDriveDropsLinkAndUndoRestoresIt()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef axis1 = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CServoUnitDef axis2 = CTestChart.AddUnit(chart, new CServoUnitDef(), 1, "Axis2");
            CCommandData src = CTestChart.InsertCommand(chart, axis1, 0m);
            CTestChart.InsertCommand(chart, axis2, 1.5m);
            chart.CreateLinkData(1, CTestChart.Link(axis1, 0m), CTestChart.Link(axis2, 1.5m));
            // The drive to delete is the chart's own object at 1.5, which is the link's
            // destination.
            CDriveAddDelete command = DriveAddDelete(EditTypes.Delete, axis2, chart.GetDriveData(CTestChart.Page(axis2), 1.5m));

            command.Execute();
            Assert.Empty(src.LinkDstDataList);

            command.UnExecute();
            // Undo restores the link on both ends: the source lists 1.5 again and the destination
            // points back to 0.
            Assert.Equal(1.5m, src.LinkDstDataList.Single().StartTime);
            Assert.Equal(0m, chart.GetDriveData(CTestChart.Page(axis2), 1.5m).LinkSrcData.StartTime);
        }

        /// <summary>
        /// リンクの付いた指令をデフォルトに設定しても(UnitList.SetDefaultCommand)、挿入した指令はリンクを持たず、
        /// リンク元にもリンクが増えない
        /// </summary>
        [Fact]
        public void DefaultFromLinkedCommandInsertsWithoutLink()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef axis1 = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CServoUnitDef axis2 = CTestChart.AddUnit(chart, new CServoUnitDef(), 1, "Axis2");
            CCommandData src = CTestChart.InsertCommand(chart, axis1, 0m);
            CTestChart.InsertCommand(chart, axis2, 1.5m);
            chart.CreateLinkData(1, CTestChart.Link(axis1, 0m), CTestChart.Link(axis2, 1.5m));
            // The chart's linked drive at 1.5 becomes the unit's default command.
            axis2.DefaultCommandData = (CCommandData)chart.GetDriveData(CTestChart.Page(axis2), 1.5m);

            CCommandData data = axis2.DefaultCommandData;
            data.UpdateStartTime(3m);
            DriveAddDelete(EditTypes.Add, axis2, data).Execute();

            // The drive inserted at 3 from that default carries no link source, and the original
            // link at 1.5 is the only one left.
            Assert.Null(chart.GetDriveData(CTestChart.Page(axis2), 3m).LinkSrcData);
            Assert.Equal(1.5m, src.LinkDstDataList.Single().StartTime);
        }

        /// <summary>
        /// リンク元の指令を長くするとリンク先も同じだけ動き(CDriveModify)、元に戻せる。
        /// リンク先が次の指令にぶつかる変更は IsCanUpdateDriveData が拒む
        /// </summary>
        [Fact]
        public void EditingLinkSourceMovesLinkedDriveUnlessItWouldCollide()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef axis1 = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CServoUnitDef axis2 = CTestChart.AddUnit(chart, new CServoUnitDef(), 1, "Axis2");
            CCommandData src = CTestChart.InsertCommand(chart, axis1, 0m);          // 0.00～1.10
            CTestChart.InsertCommand(chart, axis2, 1.5m);                           // 1.50～2.60
            CTestChart.InsertCommand(chart, axis2, 3m);                             // 3.00～4.10
            chart.CreateLinkData(1, CTestChart.Link(axis1, 0m), CTestChart.Link(axis2, 1.5m));

            CCommandData longer = (CCommandData)src.Clone();
            // The longer profile ends at 1.30, 0.20 later than 1.10, so the linked drive should
            // move from 1.5 to 1.7.
            CCommon.GetVelocityPlotData(0m, 120m, 100m, AccelerationUnits.sec, 0, 0, 0.1m, 0.1m, ref longer);   // 0.00～1.30
            Assert.True(chart.IsCanUpdateDriveData(CTestChart.Page(axis1), 0m, longer));
            CDriveModify command = DriveModify(axis1, src.Clone(), longer);

            command.Execute();
            // The command at 3 is not linked and stays where it is.
            Assert.Equal(new[] { 1.7m, 3m }, CTestChart.StartTimes(axis2));
            // The link entry on the source follows the destination to its new start time of 1.7.
            Assert.Equal(1.7m, chart.GetDriveData(CTestChart.Page(axis1), 0m).LinkDstDataList.Single().StartTime);

            command.UnExecute();
            Assert.Equal(new[] { 1.5m, 3m }, CTestChart.StartTimes(axis2));

            CCommandData tooLong = (CCommandData)src.Clone();
            CCommon.GetVelocityPlotData(0m, 200m, 100m, AccelerationUnits.sec, 0, 0, 0.1m, 0.1m, ref tooLong);  // 0.00～2.10 → リンク先 2.50～3.60
            // Ending at 2.10 pushes the linked drive one second later to 2.50–3.60, which overlaps
            // the command at 3.00, so the update is refused.
            Assert.False(chart.IsCanUpdateDriveData(CTestChart.Page(axis1), 0m, tooLong));
        }

        /// <summary>
        /// 周期の補正時間: 変化の無い・負の指定は PARAM_ERR、周期は最大時間(3600秒)で頭打ち。
        /// ホールド時間: 昇順に保ち、同じ値の追加は無視、同じ値への変更と範囲外の番号は PARAM_ERR
        /// </summary>
        [Fact]
        public void ChartSettingRules()
        {
            CChartDef chart = CTestChart.NewProject();
            CChartModifyChartCycleOffset offset = new CChartModifyChartCycleOffset();
            offset.BefOffset = 0m;
            offset.AftOffset = 0m;
            // An offset equal to its before value is no change and is refused.
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => offset.Execute()).ErrorCode);
            offset.AftOffset = -1m;
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => offset.Execute()).ErrorCode);
            // 3601 as offset on an empty chart would exceed the maximum, so the cycle is capped at
            // Chart_Time_Max.
            chart.SetChartCycleOffset(CCommonDef.Chart_Time_Max + 1m);
            Assert.Equal(CCommonDef.Chart_Time_Max, chart.ChartCycle);

            chart.AddHoldTime(2m);
            chart.AddHoldTime(1m);
            // Adding 2 a second time leaves the list unchanged.
            chart.AddHoldTime(2m);
            Assert.Equal(new[] { 1m, 2m }, chart.HoldTimes);
            // Index 0 holds 1; changing it to 3 re-sorts the list to [2, 3].
            chart.ModifyHoldTime(0, 3m);
            Assert.Equal(new[] { 2m, 3m }, chart.HoldTimes);
            // Index 0 now holds 2, and changing it to 3 would duplicate the existing 3, so it is
            // refused.
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => chart.ModifyHoldTime(0, 3m)).ErrorCode);
            // With two entries, only indexes 0 and 1 are valid.
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => chart.RemoveHoldTime(2)).ErrorCode);
            chart.RemoveHoldTime(0);
            Assert.Equal(new[] { 3m }, chart.HoldTimes);
        }
        #endregion
    }
}
