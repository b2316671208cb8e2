/*
 * Checks that opening a project file loads its XML into the project held by CData. That covers
 * settings, units in row order, drive data sorted by start time, links, signal bindings,
 * culture-independent numbers, and refusal of broken files while the open project is kept. Each
 * file is built in memory as an XElement tree by nested builder helpers, saved by Write into a
 * per-test temporary directory, and opened through the CMA100 singleton. Tests that need a
 * different file edit the tree that ProjectFile returns before writing it.
 */
using System.Xml.Linq;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Model;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// プロジェクトファイル(*.mawx)を開く (CMA100.OpenProjectFile)
    /// </summary>
    /// <remarks>
    /// 拡張子・バージョン・機種の判定は CFunctionManager.OpenProjectFile にあり、
    /// 保存は App.GetVersion / CFunctionManager.ProjectVersion を通るため、ここでは扱えない。
    /// </remarks>
    public class ProjectFileTests : IDisposable
    {
        #region テストデータ
        private readonly string _Dir = Directory.CreateTempSubdirectory("maworks").FullName;

        public void Dispose()
        {
            Directory.Delete(this._Dir, true);
        }

        /// <summary>
        /// 要素名と値の組から子要素を作る
        /// </summary>
        private static IEnumerable<XElement> Fields(params (string Name, object Value)[] in_Fields)
        {
            // Each (name, value) pair becomes one child element with the value as its text.
            // XElement formats decimal, bool and DateTime content with XmlConvert, so the file
            // uses a period as decimal point whatever the test culture is.
            return in_Fields.Select(f => new XElement(f.Name, f.Value));
        }

        /// <summary>
        /// 駆動データ(DriveDefList)
        /// </summary>
        private static XElement Drive(decimal in_Start, decimal in_End, XElement in_LinkSrc, params XElement[] in_Others)
        {
            // Children come in this order: comment fields, start and end times, extra fields, and
            // finally the link source. A null link source becomes an empty LinkSrcDef, and the
            // first test expects that to load as no link.
            return new XElement("DriveDefList",
                Fields(("CommentTitle", "c"), ("CommentDetail", ""), ("StartTime", in_Start), ("EndTime", in_End)),
                in_Others, in_LinkSrc ?? new XElement("LinkSrcDef"));
        }

        /// <summary>
        /// 指令の駆動データ(移動量100, 速度100, 加減速0.1秒)
        /// </summary>
        private static XElement Command(decimal in_Start, params XElement[] in_Links)
        {
            // Worked example: a start of 2.0 gives EndTime 3.1 and DecStartTime 3.0. Link
            // destinations are appended after the motion fields.
            return Drive(in_Start, in_Start + 1.1m, null,
                Fields(("DecStartTime", in_Start + 1.0m), ("Speed", 100), ("SpeedCorrection", 100), ("Movement", 100),
                       ("AccTime", 0.1), ("DecTime", 0.1), ("Acceleration", 1000), ("Deceleration", 1000)).Concat(in_Links).ToArray());
        }

        /// <summary>
        /// リンク端点(LinkSrcDef / LinkDstDefList)
        /// </summary>
        private static XElement LinkEnd(string in_Name, UnitTypes in_Type, int in_No, decimal in_Start)
        {
            // The unit type is stored as its integer enum value.
            return new XElement(in_Name, Fields(("Type", (int)in_Type), ("No", in_No), ("StartTime", in_Start)));
        }

        /// <summary>
        /// ユニット定義(UnitDefList)
        /// </summary>
        private static XElement Unit(UnitTypes in_Type, string in_Name, int in_RowNo, IEnumerable<XElement> in_Fields, params XElement[] in_Drives)
        {
            // Every unit uses No 0, so units differ only by type. Each unit gets one chart page,
            // numbered 1, that holds its drives.
            return new XElement("UnitDefList",
                Fields(("Type", (int)in_Type), ("No", 0), ("Name", in_Name), ("RowNo", in_RowNo), ("Height", 85)),
                in_Fields,
                new XElement("ChartPageDataList", new XElement("PageNo", 1), in_Drives));
        }

        /// <summary>
        /// サーボ(行1, 開始位置5)・入力(行0)・出力(行2)の3ユニットを持つプロジェクトファイル
        /// </summary>
        private static XElement ProjectFile(bool in_WithPitch = true)
        {
            // Pitch is appended last, and only when in_WithPitch is true, so the broken-file test
            // can leave it out while everything else stays the same.
            IEnumerable<XElement> servo = Fields(
                ("StationNo", 1), ("MotorType", 1), ("CommandUnit", 1), ("PStroke", 1000), ("NStroke", -1000),
                ("ReducationNum", 1), ("ReducationDen", 2), ("UsingServoIO", false), ("OTSetting", 1), ("BaseCommandSpeed", 100),
                ("AVGFilterTime", 0), ("AccelerationUnit", 1), ("AccTime", 0.1), ("DecTime", 0.1), ("Acceleration", 1000),
                ("Deceleration", 1000), ("PSetWidth", 5), ("StartPosition", 5), ("StartSpeed", 0), ("ShowPosition", true))
                .Append(new XElement("ManualOperationParam", Fields(("JOGSpeed", 12), ("STEPSpeed", 10), ("STEPDistance_P", 1),
                    ("STEPDistance_N", -1), ("HomingType", 1), ("HomingDirection", 1), ("HomingSpeed", 100), ("ApproachSpeed", 50),
                    ("CreepSpeed", 25), ("HomingDistance", 0))));
            if (in_WithPitch)
            {
                servo = servo.Append(new XElement("Pitch", 10));
            }
            // The input unit uses all five IO fields. The output unit takes only the first three,
            // which omits the direct-link unit number and type.
            IEnumerable<XElement> io = Fields(("HiStatusName", "ON"), ("LoStatusName", "OFF"), ("IsUseDirectIOLink", false),
                ("DirectIOLinkUnitNo", 0), ("DirectIOLinkType", 0));
            // The binding Type 2 is read back as SignalTypes.Chart, as the first test asserts.
            XElement bind(string in_Name, string in_Id, int in_SignalNo) =>
                new XElement(in_Name, Fields(("Type", 2), ("ID", in_Id), ("SubId", ""), ("IOModuleId", "IOU_IO2310"), ("StationNo", 1), ("SignalNo", in_SignalNo)));

            // Several values are deliberately out of order. The two HoldTime values are 2.0 then
            // 1.0, the TargetAxis numbers are 2 then 1, the units are declared servo (row 1),
            // input (row 0), output (row 2), and the servo commands start at 2.0 then 0. That way
            // the assertions on sorted results prove that the loader sorts them. The servo command
            // at 0 links to output 0 at 1.5, and the output drive points back to it through
            // LinkSrcDef.
            return new XElement("MAWorksProjectRoot", new XAttribute("Version", "1.0.0.0"), new XAttribute("ModelId", "MD_MA100"),
                Fields(("CreateDate", new DateTime(2020, 1, 2)), ("UpdateDate", new DateTime(2020, 3, 4))),
                new XElement("ConnectSetting",
                    new XElement("Connect",
                        new XElement("PreSetting",
                            new XElement("PCSide", Fields(("IPAddress", "192.168.1.101"), ("SubnetMask", "255.255.255.0"), ("DefaultGateway", ""))),
                            new XElement("MASide", new XElement("IPAddress", "192.168.1.1"))),
                        new XElement("IPReSetting", Fields(("IPAddress", "192.168.1.2"), ("SubnetMask", "255.255.255.0"), ("DefaultGateway", "")))),
                    new XElement("PLCConnect", new XElement("ConnectionInfo", Fields(("No", 1), ("OwnPortNo", 10001), ("PassiveMode", 1),
                        ("DstIPAddress", "192.168.1.10"), ("DstPortNo", 10002), ("ConnectionType", 1), ("ProtocolType", 1), ("Code", 2), ("NodeAddress", 0))))),
                new XElement("ChartDefine",
                    new XElement("Setting",
                        Fields(("TimeScale", 2), ("ChartCycle", 0.5), ("CommandTimeOut", 1.5), ("ChartRepeatCount", 3), ("OverRide", 1),
                               ("HoldTime", 2.0), ("HoldTime", 1.0)),
                        new XElement("TargetAxis", Fields(("No", 2), ("Target", false))),
                        new XElement("TargetAxis", Fields(("No", 1), ("Target", true)))),
                    new XElement("Unit",
                        Unit(UnitTypes.ServoUnit, "Axis1", 1, servo,
                            Command(2.0m),
                            Command(0m, LinkEnd("LinkDstDefList", UnitTypes.OutputUnit, 0, 1.5m))),
                        Unit(UnitTypes.InputUnit, "In1", 0, io, Drive(0.3m, 0.3m, null)),
                        Unit(UnitTypes.OutputUnit, "Out1", 2, io.Take(3), Drive(1.5m, 1.5m, LinkEnd("LinkSrcDef", UnitTypes.ServoUnit, 0, 0m)))),
                    new XElement("Bind", bind("InputList", "In1", 17), bind("OutputList", "Out1", 17))));
        }

        private string Write(XElement in_Root, string in_Name = "project.mawx")
        {
            string file = Path.Combine(this._Dir, in_Name);
            // XElement.Save writes the tree as an XML file with a declaration, replacing any file
            // of the same name.
            in_Root.Save(file);
            return file;
        }
        #endregion

        #region テスト
        /// <summary>
        /// 書いたファイルを開くと、設定・ユニット(行順)・指令・リンク・割付がプロジェクトデータになる
        /// </summary>
        [Fact]
        public void OpenProjectReadsSettingsUnitsDrivesLinksAndBindings()
        {
            CTestChart.NewProject();

            Assert.Equal(MAWErrorCode.OK, CMA100.GetInstance().OpenProjectFile(this.Write(ProjectFile())));

            CProjectData project = CData.GetInstance().ProjectData;
            CChartDef chart = project.ChartDef;
            // The MA-side address under PreSetting becomes the single entry of the connection
            // history.
            Assert.Equal("192.168.1.1", project.CommunicationSetting.ConnectSetting.ConnectHistory.Single().MA_IPAddress);
            Assert.Equal(10002, project.CommunicationSetting.MA_PLC_ConnectSetting.Single().DstPortNo);
            // Worked example: TimeScale 2 is read as ms_100, ChartRepeatCount 3 as repeat type
            // Count with count 3, and OverRide 1 as Percent_50.
            Assert.Equal((TimeScales.ms_100, ChartRepeatTypes.Count, 3u, OverRides.Percent_50),
                         (chart.TimeScale, chart.ChartRepeatType, chart.ChartRepeatCount, chart.OverRide));
            // The two HoldTime elements, written as 2.0 then 1.0, come back in ascending order.
            Assert.Equal(new[] { 1.0m, 2.0m }, chart.HoldTimes);
            Assert.Equal(new[] { 1, 2 }, chart.TargetAxis.Select(t => t.No));

            // 行番号順に並ぶ
            Assert.Equal(new[] { "In1", "Axis1", "Out1" }, chart.UnitDefList.Select(u => u.UnitName));
            // Index 1 is the servo, because units are ordered by RowNo: input 0, servo 1, output
            // 2.
            CServoUnitDef servo = (CServoUnitDef)chart.UnitDefList[1];
            // JOGSpeed comes from the nested ManualOperationParam element, not from the unit's own
            // fields.
            Assert.Equal((10m, 2, 12m), (servo.Pitch, servo.ReducationDen, servo.ManualOperationParam.JOGSpeed));

            // 指令は開始時刻順、指令位置は開始位置から積み上がる
            List<CCommandData> commands = CCommandData.ConvertList(servo.ChartPageList[0].DriveList);
            Assert.Equal(new[] { 0m, 2.0m }, commands.Select(c => c.StartTime));
            // Command positions build up from StartPosition 5. The first command moves 100, so the
            // second starts at 105.
            Assert.Equal(new[] { 5m, 105m }, commands.Select(c => c.StartPosition));
            // The expected 3.6 is written as 3.1, the end of the command starting at 2.0, plus
            // 0.5, the ChartCycle value in the file.
            Assert.Equal(3.1m + 0.5m, chart.ChartCycle);

            // リンク(サーボ0秒 → 出力1.5秒)、空の LinkSrcDef はリンク無し
            CLinkCommandData dst = commands[0].LinkDstDataList.Single();
            Assert.Equal((UnitTypes.OutputUnit, 0, 1.5m), (dst.UnitType, dst.UnitNo, dst.StartTime));
            CLinkCommandData src = chart.UnitDefList[2].ChartPageList[0].DriveList.Single().LinkSrcData;
            Assert.Equal((UnitTypes.ServoUnit, 0, 0m), (src.UnitType, src.UnitNo, src.StartTime));
            // The input unit's drive was written with an empty LinkSrcDef, so it must load as a
            // null link source.
            Assert.Null(chart.UnitDefList[0].ChartPageList[0].DriveList.Single().LinkSrcData);

            CBindInfo bind = chart.InputSignalBindList.Single();
            Assert.Equal((SignalTypes.Chart, "In1", "IOU_IO2310", 17), (bind.SignalType, bind.SignalId, bind.ModuleId, bind.SignalNo));
            Assert.Equal("Out1", chart.OutputSignalBindList.Single().SignalId);
        }

        /// <summary>
        /// 小数点がカンマの環境(de-DE)でも、ファイルの時刻は小数点ピリオドで読む
        /// </summary>
        [Fact]
        public void OpenProjectReadsTimesWhateverTheCulture()
        {
            // The culture is saved and then restored in finally, so that no later assertion or
            // other test runs under de-DE.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            XElement root = ProjectFile();
            // Replacing the first HoldTime 2.0 with 0.5 gives the expected sorted pair 0.5 and
            // 1.0.
            root.Descendants("HoldTime").First().Value = "0.5";
            // A second input drive at 0.25 is added, so that the result depends on a fractional
            // value that must parse with a period decimal point.
            root.Descendants("UnitDefList").Single(u => (string)u.Element("Name") == "In1")
                .Element("ChartPageDataList").Add(Drive(0.25m, 0.25m, null));
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                // The return code is not checked here; the loaded values are checked after the
                // culture has been restored.
                CMA100.GetInstance().OpenProjectFile(this.Write(root));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }

            CChartDef chart = CData.GetInstance().ProjectData.ChartDef;
            Assert.Equal(new[] { 0.5m, 1.0m }, chart.HoldTimes);
            // 0.25 sorts before the file's 0.3 only if both values were read as written.
            Assert.Equal(new[] { 0.25m, 0.3m }, chart.UnitDefList[0].ChartPageList[0].DriveList.Select(d => d.StartTime));
        }

        /// <summary>
        /// 読めないファイル(DTD付き・必須要素の欠落)は例外となり、開いているプロジェクトはそのまま残る
        /// </summary>
        [Fact]
        public void BrokenFileIsRefusedAndOpenProjectStays()
        {
            CTestChart.NewProject();
            CProjectData before = CData.GetInstance().ProjectData;

            string dtd = Path.Combine(this._Dir, "dtd.mawx");
            // A DOCTYPE with an internal entity goes in front of the serialized tree. The open
            // must fail with an XmlException instead of processing the DTD.
            File.WriteAllText(dtd, "<?xml version=\"1.0\"?><!DOCTYPE MAWorksProjectRoot [<!ENTITY e \"x\">]>" + ProjectFile());
            Assert.Throws<System.Xml.XmlException>(() => CMA100.GetInstance().OpenProjectFile(dtd));

            string noPitch = this.Write(ProjectFile(in_WithPitch: false), "nopitch.mawx");
            // Without Pitch any exception type is accepted; only the refusal matters.
            Assert.ThrowsAny<Exception>(() => CMA100.GetInstance().OpenProjectFile(noPitch));

            // Assert.Same checks that the very same project object is still current, so neither
            // failed open replaced it.
            Assert.Same(before, CData.GetInstance().ProjectData);
        }

        /// <summary>
        /// 繰り返し回数0は「無限繰り返し」として読む
        /// </summary>
        [Fact]
        public void RepeatCountZeroMeansForever()
        {
            XElement root = ProjectFile();
            // Only the repeat count changes; the rest of the file is the same valid project.
            root.Element("ChartDefine").Element("Setting").Element("ChartRepeatCount").Value = "0";

            CMA100.GetInstance().OpenProjectFile(this.Write(root));

            Assert.Equal(ChartRepeatTypes.Forever, CData.GetInstance().ProjectData.ChartDef.ChartRepeatType);
        }
        #endregion
    }
}
