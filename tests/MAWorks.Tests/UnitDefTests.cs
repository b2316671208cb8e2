/*
 * Checks unit definition and signal binding edits made through the undoable command objects and
 * CCommandGroup. Each test builds a chart with CTestChart, assembles commands the way the UI code
 * named in each summary does, runs Execute and checks the chart, then usually runs UnExecute and
 * checks that the earlier state is back. The command objects get no chart reference, so they work
 * on the project that CTestChart.NewProject made current. The rule tests also cover refusal of
 * duplicate units, rollback of a group that fails part way, link removal with a deleted unit, and
 * positions that follow a new servo start position.
 */
using MAWorks.Data;
using MAWorks.Data.Command;
using MAWorks.Function.Common;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// ユニット定義と信号割付: UnitList / BindTabContentControl と同じ組み立てのコマンドを
    /// Execute / UnExecute する (既定値はマスタデータ=CFunctionManager から来るため、テストが値を与える)
    /// </summary>
    public class UnitDefTests
    {
        #region テストデータ
        /// <summary>
        /// 割付の変更コマンド
        /// </summary>
        private static CBindModify BindModify(bool in_Input, CBindInfo in_Bef, CBindInfo in_Aft)
        {
            CBindModify command = new CBindModify();
            command.IsInputSignal = in_Input;
            command.BefBindInfo = in_Bef;
            command.AftBindInfo = in_Aft;
            // IsInputSignal selects between the chart's input and output binding lists. Execute
            // applies AftBindInfo and UnExecute goes back to BefBindInfo.
            return command;
        }

        /// <summary>
        /// ユニットの追加・削除コマンド
        /// </summary>
        private static CUnitAddDelete UnitAddDelete(EditTypes in_EditType, CChartDef in_Chart, CUnitDefBase in_UnitDef)
        {
            CUnitAddDelete command = new CUnitAddDelete(in_EditType);
            command.UnitType = in_UnitDef.UnitType;
            command.UnitNo = in_UnitDef.UnitNo;
            // An add takes the chart's next free row number. A delete records the unit's current
            // row, so undo can insert the unit back at the same place.
            command.UnitRowNo = (in_EditType == EditTypes.Add) ? in_Chart.GetNewUnitRowNo() : in_Chart.GetUnitRowNo(in_UnitDef);
            command.UnitDef = in_UnitDef.Clone(false);
            return command;
        }

        /// <summary>
        /// タイムチャート信号の割付
        /// </summary>
        private static CBindInfo ChartBind(string in_UnitName, int in_SignalNo)
        {
            CBindInfo bind = new CBindInfo();
            bind.SignalType = SignalTypes.Chart;
            bind.SignalId = in_UnitName;
            bind.ModuleId = "IOU_IO2310";
            bind.StationNo = 1;
            bind.SignalNo = in_SignalNo;
            return bind;
        }
        #endregion

        #region 操作
        /// <summary>
        /// サーボユニットの複写(UnitList.CopyServoUnit): 定義だけ写し、番号・名前・局番を振り直して追加し、元に戻せる
        /// </summary>
        [Fact]
        public void CopyServoUnitAddsRenamedUnitAndUndoes()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = new CServoUnitDef();
            servo.StationNo = 1;
            servo.Pitch = 20m;
            servo = CTestChart.AddUnit(chart, servo, 0, "Axis1");
            CTestChart.InsertCommand(chart, servo, 0m);

            CServoUnitDef copy = (CServoUnitDef)servo.Clone(true);
            // Worked example: the first servo has number 0 and station 1, so the copy gets number
            // 1, station 2, and the name prefixed "コピー(1)_". Pitch 20 is carried over.
            copy.UnitNo = chart.GetNewUnitNo(UnitTypes.ServoUnit);
            copy.UnitName = chart.GetCopyUnitName(copy.UnitName);
            copy.StationNo = chart.GetNewStationNo();
            CCommandGroup group = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);
            group.CommandList.Add(UnitAddDelete(EditTypes.Add, chart, copy));

            group.Execute();
            CServoUnitDef added = (CServoUnitDef)chart.UnitDefList[1];
            Assert.Equal((1, "コピー(1)_Axis1", 2, 20m), (added.UnitNo, added.UnitName, added.StationNo, added.Pitch));
            // The source unit has one command, but the added copy must have a single page with no
            // drives.
            Assert.Empty(added.ChartPageList.Single().DriveList);

            group.UnExecute();
            // Undo removes only the copy; the original keeps its name and place.
            Assert.Equal(new[] { "Axis1" }, chart.UnitDefList.Select(u => u.UnitName));
        }

        /// <summary>
        /// 入力ユニットを割付と一緒に追加し、割付ごと削除し、削除を元に戻すと割付も戻る
        /// </summary>
        [Fact]
        public void AddAndRemoveInputUnitWithItsBinding()
        {
            CChartDef chart = CTestChart.NewProject();
            CInputUnitDef input = new CInputUnitDef();
            // The first input unit gets number 0, which is why it is later looked up with
            // GetUnitDef(InputUnit, 0).
            input.UnitNo = chart.GetNewUnitNo(UnitTypes.InputUnit);
            input.UnitName = "In1";
            CBindInfo bind = ChartBind("In1", 17);
            CCommandGroup add = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);
            add.CommandList.Add(UnitAddDelete(EditTypes.Add, chart, input));
            // The binding goes into the same group as the unit, so one Execute or UnExecute
            // applies or reverts both.
            add.CommandList.Add(BindModify(true, bind.Clone(true), bind.Clone(false)));
            add.Execute();
            Assert.Equal("In1", chart.GetUnitDef(UnitTypes.InputUnit, 0).UnitName);
            Assert.Equal(17, chart.GetTimeChartBindInfo(true, "In1").SignalNo);

            // The stored binding is read back from the chart, so the delete command's before-state
            // matches what the chart holds.
            CBindInfo current = chart.GetBindInfo(true, SignalTypes.Chart, "In1", "");
            CCommandGroup remove = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Delete);
            // The group drops the binding before the unit. Compared with the add, the Clone
            // arguments are swapped.
            remove.CommandList.Add(BindModify(true, current.Clone(false), current.Clone(true)));
            remove.CommandList.Add(UnitAddDelete(EditTypes.Delete, chart, chart.GetUnitDef(UnitTypes.InputUnit, 0)));
            remove.Execute();
            Assert.Empty(chart.UnitDefList);
            Assert.Empty(chart.InputSignalBindList);
            // After the delete, signal 17 on the module is free for binding again.
            Assert.True(chart.IsCanBindModule(true, "IOU_IO2310", 1, 17));

            remove.UnExecute();
            Assert.Equal("In1", chart.UnitDefList.Single().UnitName);
            // Undo restores the unit and the binding to signal 17 under the same name.
            Assert.Equal(17, chart.GetTimeChartBindInfo(true, "In1").SignalNo);
        }

        /// <summary>
        /// 出力ユニットの名前の変更(UnitList.MakeEditOutputCommandGroup): 割付が新しい名前に付け替わり、元に戻せる
        /// </summary>
        [Fact]
        public void RenameOutputUnitMovesBindingAndUndoes()
        {
            CChartDef chart = CTestChart.NewProject();
            COutputUnitDef output = CTestChart.AddUnit(chart, new COutputUnitDef(), 0, "Out1");
            // This binding is set directly, not through a command, so it is the starting state
            // that undo returns to.
            chart.UpdateBindInfo(false, ChartBind("Out1", 3));
            COutputUnitDef renamed = (COutputUnitDef)output.Clone(false);
            renamed.UnitName = "Lamp";
            renamed.HiStatusName = "点灯";

            CBindInfo bind = chart.GetBindInfo(false, SignalTypes.Chart, "Out1", "");
            CCommandGroup group = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Modify);
            // The rename is done in three steps: unbind the old name, modify the unit, then bind
            // under the new name, so the binding follows the unit name.
            group.CommandList.Add(BindModify(false, bind.Clone(false), bind.Clone(true)));
            CUnitModify modify = new CUnitModify();
            modify.UnitType = UnitTypes.OutputUnit;
            modify.UnitNo = 0;
            modify.BefUnitDef = output.Clone(false);
            modify.AftUnitDef = renamed;
            group.CommandList.Add(modify);
            bind.SignalId = "Lamp";
            group.CommandList.Add(BindModify(false, bind.Clone(true), bind.Clone(false)));

            group.Execute();
            Assert.Equal(("Lamp", "点灯"), (output.UnitName, output.HiStatusName));
            Assert.Equal("Lamp", chart.OutputSignalBindList.Single().SignalId);

            group.UnExecute();
            // HiStatusName goes back to the empty value the unit had when it was added, not just
            // the name.
            Assert.Equal(("Out1", ""), (output.UnitName, output.HiStatusName));
            Assert.Equal(3, chart.GetTimeChartBindInfo(false, "Out1").SignalNo);
            // After undo exactly one output binding is left, under the old name, which shows the
            // new-name binding was removed.
            Assert.Single(chart.OutputSignalBindList);
        }

        /// <summary>
        /// 割付タブで信号の接続先を変え(BindTabContentControl.UpdateBindInfo)、外し、元に戻せる
        /// </summary>
        [Fact]
        public void BindSignalChangeAndClearThenUndo()
        {
            CChartDef chart = CTestChart.NewProject();
            CBindInfo start = new CBindInfo();
            // A system signal binding with no module set is the unbound state, which both the bind
            // and the clear use.
            start.SignalType = SignalTypes.System;
            start.SignalId = "SIGI_START";
            CBindInfo first = start.Clone();
            first.ModuleId = "IOU_IO2310";
            first.StationNo = 1;
            first.SignalNo = 1;
            CBindModify bind = BindModify(true, start, first);
            bind.Execute();
            // Once the binding is applied, input signal 1 of the module is taken and cannot be
            // bound again.
            Assert.False(chart.IsCanBindModule(true, "IOU_IO2310", 1, 1));

            // The before-state is the binding the chart holds now, and the after-state is the
            // unbound copy, so Execute removes the system binding.
            CBindModify clear = BindModify(true, chart.GetSystemBindInfo(true, "SIGI_START"), start.Clone());
            clear.Execute();
            Assert.Null(chart.GetSystemBindInfo(true, "SIGI_START"));

            // Undo runs in reverse order, clear then bind, which restores signal 1 first and then
            // leaves the input list empty.
            clear.UnExecute();
            Assert.Equal(1, chart.GetSystemBindInfo(true, "SIGI_START").SignalNo);
            bind.UnExecute();
            Assert.Empty(chart.InputSignalBindList);
        }
        #endregion

        #region ルール
        /// <summary>
        /// 同じ番号・同じ名前のユニットは追加できず、コマンド群は途中で失敗すると実行済みの分を取り消す
        /// </summary>
        [Fact]
        public void DuplicateUnitIsRefusedAndGroupRollsBack()
        {
            CChartDef chart = CTestChart.NewProject();
            CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In1");
            CInputUnitDef sameNo = new CInputUnitDef();
            sameNo.UnitNo = 0;
            sameNo.UnitName = "In2";
            // Calling AddUnitDef directly with a number already used by the same unit type throws
            // CMAException with PARAM_ERR.
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => chart.AddUnitDef(1, sameNo)).ErrorCode);

            COutputUnitDef output = new COutputUnitDef();
            output.UnitNo = 0;
            output.UnitName = "Out1";
            COutputUnitDef sameName = new COutputUnitDef();
            sameName.UnitNo = 1;
            // This output unit has a free number but reuses the input unit's name "In1", so names
            // must be unique across unit types.
            sameName.UnitName = "In1";
            CCommandGroup group = new CCommandGroup(ViewTypes.Chart, EditDataTypes.Unit, EditTypes.Add);
            group.CommandList.Add(UnitAddDelete(EditTypes.Add, chart, output));
            group.CommandList.Add(UnitAddDelete(EditTypes.Add, chart, sameName));

            // The first command in the group adds Out1, and the second fails. The group must undo
            // the first before the exception reaches the test, leaving only In1.
            Assert.Equal(MAWErrorCode.PARAM_ERR, Assert.Throws<CMAException>(() => group.Execute()).ErrorCode);
            Assert.Equal(new[] { "In1" }, chart.UnitDefList.Select(u => u.UnitName));
        }

        /// <summary>
        /// リンクを持つユニットを削除すると相手側のリンクが外れ、元に戻すとリンクも戻る
        /// </summary>
        [Fact]
        public void RemovingUnitDropsLinksAndUndoRestoresThem()
        {
            CChartDef chart = CTestChart.NewProject();
            CInputUnitDef input = CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In1");
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CSignalData signal = CTestChart.InsertSignal(chart, input, 0.5m);
            CTestChart.InsertCommand(chart, servo, 1m);
            // This links the input signal at 0.5 to the servo command starting at 1, which gives
            // the signal a link destination and the command a link source.
            chart.CreateLinkData(1, CTestChart.Link(input, 0.5m), CTestChart.Link(servo, 1m));
            CUnitAddDelete remove = UnitAddDelete(EditTypes.Delete, chart, servo);

            remove.Execute();
            // Deleting the servo also removes the link destination from the input's signal.
            Assert.Empty(signal.LinkDstDataList);

            remove.UnExecute();
            Assert.Equal(new[] { "In1", "Axis1" }, chart.UnitDefList.Select(u => u.UnitName));
            Assert.Equal(1m, signal.LinkDstDataList.Single().StartTime);
            Assert.Equal(0.5m, chart.GetDriveData(CTestChart.Page(servo), 1m).LinkSrcData.StartTime);
            // Worked example: the restored command starts at 1 and lasts 1.1, so the chart cycle
            // is back to 2.1.
            Assert.Equal(2.1m, chart.ChartCycle);
        }

        /// <summary>
        /// サーボの開始位置を変えると各指令の開始位置がずれ、表示の最小・最大位置も追従する
        /// </summary>
        [Fact]
        public void ServoStartPositionShiftsCommandPositions()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CTestChart.InsertCommand(chart, servo, 0m);
            CTestChart.InsertCommand(chart, servo, 2m);
            CServoUnitDef moved = (CServoUnitDef)servo.Clone(false);
            // The commands were at 0 and 100, since each helper command moves 100. A start of -50
            // shifts them to -50 and 50.
            moved.StartPosition = -50m;
            CUnitModify modify = new CUnitModify();
            modify.UnitType = UnitTypes.ServoUnit;
            modify.UnitNo = 0;
            modify.BefUnitDef = servo.Clone(false);
            modify.AftUnitDef = moved;

            modify.Execute();
            Assert.Equal(new[] { -50m, 50m }, CCommandData.ConvertList(servo.ChartPageList[0].DriveList).Select(c => c.StartPosition));
            // The displayed range follows the shift: the minimum is the new start -50, and the
            // maximum is 150, where the second command ends (50 + 100).
            Assert.Equal((-50m, 150m), (servo.MinMaxPositionInfoList[1].Min, servo.MinMaxPositionInfoList[1].Max));

            modify.UnExecute();
            // Undo restores the original start, so the command positions return to 0 and 100.
            Assert.Equal(new[] { 0m, 100m }, CCommandData.ConvertList(servo.ChartPageList[0].DriveList).Select(c => c.StartPosition));
        }
        #endregion
    }
}
