/*
 * Checks that exporting the chart writes a UTF-16 tab-separated text file with a header row and
 * one line per command or signal, and that an empty project or an unwritable path returns an error
 * code. Each test builds a project with CTestChart and exports it through the CMA100 singleton
 * into its own temporary directory. The helper then reads the file back as a grid of cells, and
 * the test checks cells by position. xUnit makes a new instance for each test, so every test gets
 * a fresh directory, which Dispose deletes.
 */
using System.Text;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Model;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// チャートデータの書き出し (CMA100.ExportChartData, UTF-16 のタブ区切りテキスト)
    /// </summary>
    public class ExportTests : IDisposable
    {
        #region テストデータ
        private readonly string _Dir = Directory.CreateTempSubdirectory("maworks").FullName;

        public void Dispose()
        {
            // The delete is recursive, so the exported files go too; it fails if a test has left a
            // file open.
            Directory.Delete(this._Dir, true);
        }

        /// <summary>
        /// 書き出して、BOM を確かめたうえで行ごと・タブごとに分けて返す
        /// </summary>
        private string[][] Export()
        {
            string file = Path.Combine(this._Dir, "chart.txt");
            // The export reads the project held by CData, so the chart must be built before this
            // call. Any code other than OK fails the test before the file is read.
            Assert.Equal(MAWErrorCode.OK, CMA100.GetInstance().ExportChartData(file));

            byte[] bytes = File.ReadAllBytes(file);
            // 0xFF 0xFE is the UTF-16 little-endian byte order mark. Decoding starts at byte 2, so
            // the mark does not end up in the first cell.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            // RemoveEmptyEntries drops the empty piece after the last newline, so indexes count
            // only lines with text. Each line is split on tabs, so a line with fewer columns gives
            // a shorter array.
            return Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2)
                .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split('\t')).ToArray();
        }
        #endregion

        #region テスト
        /// <summary>
        /// ユニットごとに見出し行と、指令1件1行(型・名前の列は2件目から空)を書き出す
        /// </summary>
        [Fact]
        public void ExportWritesHeaderAndOneLinePerCommand()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CTestChart.InsertCommand(chart, servo, 0m);
            CTestChart.InsertCommand(chart, servo, 2m);

            string[][] lines = this.Export();

            // One servo unit with two commands gives the header plus two command lines.
            Assert.Equal(3, lines.Length);
            // Text cells are written inside double quotes and numeric cells are not.
            Assert.Equal(new[] { "\"ユニット種類\"", "\"ユニット名\"", "\"開始時間[s]\"", "\"位置決め完了時間[s]\"", "\"指令速度[mm/s]\"",
                                 "\"移動量[mm]\"", "\"加速度[mm/s²]\"", "\"減速度[mm/s²]\"", "\"加速時間[s]\"", "\"減速時間[s]\"" }, lines[0]);
            // Times are written with two decimals and speeds and distances with three. The
            // helper's command runs from 0 to 1.10, so the completion time is 1.10.
            Assert.Equal(new[] { "\"サーボ\"", "\"Axis1\"", "0.00", "1.10", "100.000", "100.000", "1000.000", "1000.000", "0.10", "0.10" }, lines[1]);
            // For the second command, unit type and name are left empty. The command starts at 2,
            // so it completes at 3.10. Only the first four cells are compared.
            Assert.Equal(new[] { "", "", "2.00", "3.10" }, lines[2].Take(4));
        }

        /// <summary>
        /// 補正された速度は補正値を、入出力は ON/OFF を交互に、一行線リンクのユニットはその旨を、名前の " は "" にして書く
        /// </summary>
        [Fact]
        public void ExportShowsCorrectedSpeedSignalStatesAndDirectIO()
        {
            CChartDef chart = CTestChart.NewProject();
            CServoUnitDef servo = CTestChart.AddUnit(chart, new CServoUnitDef(), 0, "Axis1");
            CCommandData command = new CCommandData();
            // The command is built directly rather than with the helper, so that its speed is
            // corrected. The export must show the corrected 50.000 rather than 100.
            CCommon.GetVelocityPlotData(0m, 5m, 100m, AccelerationUnits.sec, 0, 0, 0.1m, 0.1m, ref command);
            chart.InsertDriveData(CTestChart.Page(servo), command);
            CInputUnitDef input = CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In\"1");
            // Two signals give two input lines whose state column alternates: 1 at 0.50, then 0 at
            // 1.00.
            CTestChart.InsertSignal(chart, input, 0.5m);
            CTestChart.InsertSignal(chart, input, 1.0m);
            COutputUnitDef output = new COutputUnitDef();
            output.IsUseDirectIOLink = true;
            // An output that uses the direct IO link is expected to produce a line with only its
            // type and name cells.
            CTestChart.AddUnit(chart, output, 0, "Out1");

            string[][] lines = this.Export();

            Assert.Equal("50.000", lines[1][4]);
            // The name In"1 has its quote doubled inside the quoted cell, so it becomes "In""1".
            Assert.Equal(new[] { "\"入力\"", "\"In\"\"1\"", "0.50", "1" }, lines[3]);
            Assert.Equal(new[] { "", "", "1.00", "0" }, lines[4]);
            Assert.Equal(new[] { "\"出力(一行線リンク)\"", "\"Out1\"" }, lines[6]);
        }

        /// <summary>
        /// 書き出すものが無ければ ERR_NOTEXPT_DATA (ファイルは作らない)、書けない場所なら ERR_EXPORT_FAIL
        /// </summary>
        [Fact]
        public void ExportRefusesEmptyChartAndReportsWriteFailure()
        {
            string file = Path.Combine(this._Dir, "empty.txt");
            // With no project at all, export must refuse with ERR_NOTEXPT_DATA rather than throw.
            CData.GetInstance().SetProjectData(null);
            Assert.Equal(MAWErrorCode.ERR_NOTEXPT_DATA, CMA100.GetInstance().ExportChartData(file));
            CChartDef chart = CTestChart.NewProject();
            // A new project with no units has nothing to export either, and the test checks that
            // the file was not created.
            Assert.Equal(MAWErrorCode.ERR_NOTEXPT_DATA, CMA100.GetInstance().ExportChartData(file));
            Assert.False(File.Exists(file));

            // After one unit is added there is data to write. The failure then comes only from the
            // missing directory "no", and must be reported as ERR_EXPORT_FAIL.
            CTestChart.AddUnit(chart, new CInputUnitDef(), 0, "In1");
            Assert.Equal(MAWErrorCode.ERR_EXPORT_FAIL, CMA100.GetInstance().ExportChartData(Path.Combine(this._Dir, "no", "dir.txt")));
        }
        #endregion
    }
}
