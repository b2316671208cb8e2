/*
 * Builds chart fixtures for the tests through the program's own project classes. NewProject must
 * come first: it installs a fresh project in the shared CData instance. AddUnit then registers
 * units on that chart, and the Insert helpers place drive data on page 1 and read back what the
 * chart holds at the given time, so tests assert on the chart's own objects. Page, Link and
 * StartTimes produce the addresses and views that tests compare against.
 */
using MAWorks.Data;

using Xunit;

// CData / CMA100 はプロセス共有のシングルトンなので、テストは直列に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MAWorks.Tests
{
    /// <summary>
    /// テストが自分で作るプロジェクトデータ(プログラム自身のクラスで組み立てる)
    /// </summary>
    internal static class CTestChart
    {
        /// <summary>
        /// 空のプロジェクトを開いた状態にする
        /// </summary>
        public static CChartDef NewProject()
        {
            CProjectData project = new CProjectData();
            // Chart operations in the tests work on this shared instance, so each call replaces
            // whatever project an earlier test left behind.
            CData.GetInstance().SetProjectData(project);
            return project.ChartDef;
        }

        /// <summary>
        /// ユニットを末尾の行に追加し、チャートに登録されたユニットを返す
        /// </summary>
        public static T AddUnit<T>(CChartDef in_Chart, T in_UnitDef, int in_UnitNo, string in_Name) where T : CUnitDefBase
        {
            in_UnitDef.UnitNo = in_UnitNo;
            in_UnitDef.UnitName = in_Name;
            // The unit goes on the next free row, so units appear in the order the test adds them.
            in_Chart.AddUnitDef(in_Chart.GetNewUnitRowNo(), in_UnitDef);
            // Looked up again by type and number, so the caller gets the object the chart holds
            // under that key.
            return (T)in_Chart.GetUnitDef(in_UnitDef.UnitType, in_UnitNo);
        }

        /// <summary>
        /// ユニットの1ページ目
        /// </summary>
        public static ChartPageInfo Page(CUnitDefBase in_UnitDef)
        {
            ChartPageInfo page;
            page.UnitType = in_UnitDef.UnitType;
            page.UnitNo = in_UnitDef.UnitNo;
            // Page numbers start at 1; StartTimes reads the same page as index 0 of ChartPageList.
            page.ChartPageNo = 1;
            return page;
        }

        /// <summary>
        /// サーボのデフォルト指令(移動量100, 速度100, 加減速0.1秒 → 0～1.10秒)を指定時刻に置く
        /// </summary>
        public static CCommandData InsertCommand(CChartDef in_Chart, CServoUnitDef in_Servo, decimal in_StartTime)
        {
            CCommandData command = in_Servo.DefaultCommandData;
            command.UpdateStartTime(in_StartTime);
            in_Chart.InsertDriveData(Page(in_Servo), command);
            // Read back by command.StartTime, so the returned object is the one stored in the
            // chart at that time.
            return (CCommandData)in_Chart.GetDriveData(Page(in_Servo), command.StartTime);
        }

        /// <summary>
        /// 入出力ユニットに信号の切替を置く
        /// </summary>
        public static CSignalData InsertSignal(CChartDef in_Chart, CUnitDefBase in_Unit, decimal in_Time)
        {
            CSignalData signal = new CSignalData();
            signal.StartTime = in_Time;
            // Start and end are the same instant, giving a switch with no duration.
            signal.EndTime = in_Time;
            in_Chart.InsertDriveData(Page(in_Unit), signal);
            return (CSignalData)in_Chart.GetDriveData(Page(in_Unit), in_Time);
        }

        /// <summary>
        /// リンクの端点
        /// </summary>
        public static CLinkCommandData Link(CUnitDefBase in_Unit, decimal in_StartTime)
        {
            return new CLinkCommandData(in_Unit.UnitType, in_Unit.UnitNo, in_StartTime);
        }

        /// <summary>
        /// ユニットの1ページ目の駆動データの開始時刻一覧
        /// </summary>
        public static decimal[] StartTimes(CUnitDefBase in_Unit)
        {
            // The times come in list order, so after an insert, tests see them in the order the
            // page keeps them.
            return in_Unit.ChartPageList[0].DriveList.Select(d => d.StartTime).ToArray();
        }
    }
}
