/*
 * CMA100 is a singleton that feeds fixed registration data for one controller model into
 * CFunctionManager and builds a new project file. It covers the controller entry, its I/O modules,
 * the system and servo signal definitions, and default values for servo, input and output units.
 * The signal and module methods take an optional code ID: null registers every entry, a matching
 * ID registers only that entry, and any other ID registers nothing. NewProjectFile fills a
 * CProjectData with default chart, axis and communication settings, hands it to CData, and then
 * calls SaveProject. The fields pair lock objects with monitor counters and tables for alarms,
 * encoders, axes, I/O and Ethernet diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

namespace MAWorks.Function.Model
{
    #region クラス

    /// <summary>
    /// MA100制御クラス
    /// 
    /// 機能管理では処理は別ファイルに分けない。
    /// (組み込みにより、別ファイルに出来ないため)
    /// </summary>
    internal partial class CMA100
    {
        #region 定数・変数宣言

        /// <summary>
        /// 軸制御ホスト設定排他アクセス用クリティカルセクションオブジェクト
        /// </summary>
        private readonly object _AxisCtrl_HostsRW = new object();

        /// <summary>
        /// 軸制御ホスト登録バッファ
        /// </summary>
        private List<UInt16> _AxisCtrl_Hosts = new List<UInt16>();

        /// <summary>
        /// レジスタ値現在値排他アクセス用クリティカルセクションオブジェクト
        /// </summary>
        private readonly object _RegisterRW = new object();

        /// <summary>
        /// モニタ アラーム/ワーニング
        /// </summary>
        private Int32 _Counter_AlarmWarning = 0;
        /// <summary>
        /// Starts null, and _Counter_AlarmWarning above starts at 0. Each monitor below follows the
        /// same pattern of a counter followed by its data.
        /// </summary>
        private DataTable _Monitor_AlarmWarning = null;
        /// <summary>
        /// モニタ エンコーダタイプ
        /// </summary>
        private Int32 _Counter_EncoderType = 0;
        /// <summary>
        /// This monitor is held as a list of tables rather than a single DataTable, unlike the
        /// alarm/warning monitor.
        /// </summary>
        private List<DataTable> _Monitor_EncoderType = null;
        /// <summary>
        /// モニタ デバッグ駆動
        /// </summary>
        private Int32 _Counter_DebugDrive = 0;
        private DataTable _Monitor_DebugDrive = null;
        /// <summary>
        /// モニタ 軸状態
        /// </summary>
        private Int32 _Counter_AxisStatus = 0;
        /// <summary>
        /// The axis-status monitor is also a list of tables, like the encoder-type monitor.
        /// </summary>
        private List<DataTable> _Monitor_AxisStatus = null;
        /// <summary>
        /// モニタ 汎用入力
        /// </summary>
        private Int32 _Counter_InputStatus = 0;
        private DataTable _Monitor_InputStatus = null;
        /// <summary>
        /// モニタ 汎用出力
        /// </summary>
        private Int32 _Counter_OutputStatus = 0;
        private DataTable _Monitor_OutputStatus = null;
        /// <summary>
        /// モニタ Ethernet診断
        /// </summary>
        private Int32 _Counter_EthernetDiag = 0;
        private DataTable _Monitor_EthernetDiag = null;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CMA100()
        {
        }

        #endregion

        #region GetInstance

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <returns>本クラスのオブジェクト</returns>
        public static CMA100 GetInstance()
        {
            // Lazy creation: the first call constructs the object, and every later call returns
            // the same stored instance.
            try
            {
                if (_instance == null)
                { _instance = new CMA100(); }
            }
            catch (Exception err)
            {
                // A failure during construction is passed to CMAException.ThrowException instead
                // of propagating directly from here.
                CMAException.ThrowException(err);
            }
            return _instance;
        }

        #endregion

        #region コントローラ登録
        /// <summary>
        /// コントローラの情報を登録する
        /// </summary>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void Controller_Regist(DataTable in_tbl)
        {
            // Passes fixed arguments for this controller: its code ID, model string, localized
            // display name and a count of 1. Next comes the array of module IDs, which are exactly
            // the two IDs that IOModule_Regist registers. Numeric settings and network strings
            // follow, in the order QMD_Controller_RegistDetail expects, so reordering them changes
            // their meaning.
            CFunctionManager.GetInstance().QMD_Controller_RegistDetail(in_tbl, "MD_MA100", "JEPMC-MA100-E", YeResource.GetString("FUNCMGR_MA100"), 1, new string[] { "IOU_IO2310",
                "IOU_SERVO" }, 4, 64, 64, 400, 400, 400, 64, 64, "192.168.1.101", "255.255.255.0", "", "192.168.1.1");
        }
        #endregion

        #region I/Oモジュール登録
        /// <summary>
        /// I/Oモジュールの情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ( "IOU_IO2310", "IOU_SERVO"など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void IOModule_Regist(string in_ID, DataTable in_tbl)
        {
            // in_ID == null means "register all". Each block checks independently, so a null ID
            // runs both blocks and a specific ID runs at most one.
            if (in_ID == null || "IOU_IO2310" == in_ID)
            {
                CFunctionManager.GetInstance().QMD_IOModule_RegistDetail(in_tbl, "IOU_IO2310", YeResource.GetString("FUNCMGR_IOU2310"), false, 64, 64);
            }
            if (in_ID == null || "IOU_SERVO" == in_ID)
            {
                // Compared with IOU_IO2310, this entry passes true instead of false and 3, 3
                // instead of 64, 64 as its two counts.
                CFunctionManager.GetInstance().QMD_IOModule_RegistDetail(in_tbl, "IOU_SERVO", YeResource.GetString("FUNCMGR_IOUSERVO"), true, 3, 3);
            }
        }
        #endregion

        #region 制御システム信号登録
        /// <summary>
        /// 制御システム信号の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("SIGI_START", "SIGO_READY" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void SystemSignal_Regist(string in_ID, DataTable in_tbl)
        {
            // Running index handed to each signal as its number. Inputs get 0 to 7 in declaration
            // order, and the index restarts at 0 for outputs, which get 0 to 3.
            Int32 no = 0;

            if (in_ID == null || "SIGI_START" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_START",
                    YeResource.GetString("FUNCMGR_SSIGI_START"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_START"),
                    true, false, (uint)no);
            // The increment sits outside the if, so each signal keeps its fixed number even when
            // skipped. For example, SystemSignal_Regist("SIGI_HOLD", tbl) registers only
            // SIGI_HOLD, with number 2.
            no++;
            if (in_ID == null || "SIGI_RESET" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_RESET",
                    YeResource.GetString("FUNCMGR_SSIGI_RESET"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_RESET"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_HOLD" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_HOLD",
                    YeResource.GetString("FUNCMGR_SSIGI_HOLD"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_HOLD"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_JOG_STEP" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_JOG_STEP",
                    YeResource.GetString("FUNCMGR_SSIGI_JOG_STEP"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_JOG_STEP"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_OVR25" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_OVR25",
                    YeResource.GetString("FUNCMGR_SSIGI_OVR25"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_OVR25"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_OVR50" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_OVR50",
                    YeResource.GetString("FUNCMGR_SSIGI_OVR50"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_OVR50"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_ALL_AX_SVON" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_ALL_AX_SVON",
                    YeResource.GetString("FUNCMGR_SSIGI_ALL_AX_SVON"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_ALL_AX_SVON"),
                    true, false, (uint)no);
            no++;
            if (in_ID == null || "SIGI_ALL_AX_HOME" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGI_ALL_AX_HOME",
                    YeResource.GetString("FUNCMGR_SSIGI_ALL_AX_HOME"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGI_ALL_AX_HOME"),
                    true, false, (uint)no);
            // Reset so output numbering starts again at 0, separate from the inputs. SIGI entries
            // pass true and SIGO entries pass false as the first flag, which keeps the two sets
            // apart.
            no = 0;
            if (in_ID == null || "SIGO_READY" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGO_READY",
                    YeResource.GetString("FUNCMGR_SSIGO_READY"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGO_READY"),
                    false, false, (uint)no);
            // Inserting a new signal between existing ones shifts the number of every signal after
            // it, so new entries belong at the end of their group.
            no++;
            if (in_ID == null || "SIGO_RUN" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGO_RUN",
                    YeResource.GetString("FUNCMGR_SSIGO_RUN"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGO_RUN"),
                    false, false, (uint)no);
            no++;
            if (in_ID == null || "SIGO_HOLD" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGO_HOLD",
                    YeResource.GetString("FUNCMGR_SSIGO_HOLD"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGO_HOLD"),
                    false, false, (uint)no);
            no++;
            if (in_ID == null || "SIGO_ALARM" == in_ID)
                CFunctionManager.GetInstance().QMD_SystemSignal_RegistDetail(in_tbl, "SIGO_ALARM",
                    YeResource.GetString("FUNCMGR_SSIGO_ALARM"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGO_ALARM"),
                    false, false, (uint)no);
        }
        #endregion

        #region サーボ制御信号登録
        /// <summary>
        /// サーボ制御信号の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("SIGSVI_SVONn", "SIGSVO_SVONn" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void ServoSignal_Regist(string in_ID, DataTable in_tbl)
        {
            // Declared UInt32 here, so no cast is needed, unlike the Int32 index in
            // SystemSignal_Regist. Servo inputs are numbered 0 to 3 and outputs 0 to 1.
            UInt32 no = 0;

            if (in_ID == null || "SIGSVI_SVONn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVI_SVONn",
                    YeResource.GetString("FUNCMGR_SIGSVI_SVONn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVI_SVONn"),
                    true, false, no);
            no++;
            if (in_ID == null || "SIGSVI_HOMEn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVI_HOMEn",
                    YeResource.GetString("FUNCMGR_SIGSVI_HOMEn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVI_HOMEn"),
                    true, false, no);
            no++;
            if (in_ID == null || "SIGSVI_PMOVn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVI_PMOVn",
                    YeResource.GetString("FUNCMGR_SIGSVI_PMOVn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVI_PMOVn"),
                    true, false, no);
            no++;
            if (in_ID == null || "SIGSVI_NMOVn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVI_NMOVn",
                    YeResource.GetString("FUNCMGR_SIGSVI_NMOVn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVI_NMOVn"),
                    true, false, no);
            // Outputs restart at 0, so SIGSVO_SVONn gets 0 and SIGSVO_HOMEn gets 1, whatever in_ID
            // selects.
            no = 0;
            if (in_ID == null || "SIGSVO_SVONn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVO_SVONn",
                    YeResource.GetString("FUNCMGR_SIGSVO_SVONn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVO_SVONn"),
                    false, false, no);
            no++;
            if (in_ID == null || "SIGSVO_HOMEn" == in_ID)
                CFunctionManager.GetInstance().QMD_ServoSignal_RegistDetail(in_tbl, "SIGSVO_HOMEn",
                    YeResource.GetString("FUNCMGR_SIGSVO_HOMEn"),
                    YeResource.GetString("SIGNAL_TOOLTIP_SIGSVO_HOMEn"),
                    false, false, no);
        }
        #endregion

        #region サーボユニットデフォルト値登録
        /// <summary>
        /// サーボユニットデフォルト値の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("E1-24-CEFO-GE50" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void ServoUnitDefault_Regist(string in_ID, DataTable in_tbl)
        {
            // Registers one default set made of a localized name plus fixed integer, decimal and
            // boolean values. The arguments are positional, so their order must match the
            // parameter list of this QMD_ServoUnitDefault_RegistDetail overload.
            CFunctionManager.GetInstance().QMD_ServoUnitDefault_RegistDetail(in_tbl,
                YeResource.GetString("SERVOUNIT_DEFAULTNAME"),
                85, 1, 1, (decimal)10000.000, (decimal)1000000.000, (decimal)1000000.000, 1, 1, false, 1, (decimal)100000.000, (decimal)0, 1, 
				(decimal)10, (decimal)10, 1000000, 1000000, 500, 0, 0, true
                );
        }
        #endregion

        #region サーボユニットマニュアル時作動追加軸デフォルト値登録
        /// <summary>
        /// サーボユニットマニュアル時作動追加軸デフォルト値の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("E1-24-CEFO-GE50" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void ServoUnitMotorManualDefault_Regist(string in_ID, DataTable in_tbl)
        {
            // Calls a different overload of the same method from ServoUnitDefault_Regist. The
            // compiler selects it by the argument types: decimal literals with the M suffix and
            // the HomingType and HomingDirection enum values.
            CFunctionManager.GetInstance().QMD_ServoUnitDefault_RegistDetail(in_tbl,
                100.000M, 100.000M, 10.000M, 10.000M, HomingType.C, HomingDirection.Reverse, 100.000M, 50.00M, 25.00M, 0M);
        }

        #endregion

        #region 汎用入力ユニットデフォルト値登録
        /// <summary>
        /// 汎用入力ユニットデフォルト値の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("IN_DEFxxx" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void InputUnitDefault_Regist(string in_ID, DataTable in_tbl)
        {
            // The input-unit default takes a localized unit name, a number, localized names from
            // the HI and LO resource keys, a flag and a trailing 1.
            CFunctionManager.GetInstance().QMD_InputUnitDefault_RegistDetail(in_tbl,
                YeResource.GetString("INPUTUNIT_DEFAULTNAME"),
                60, YeResource.GetString("INPUTUNIT_HI_DEFAULTNAME"), YeResource.GetString("INPUTUNIT_LO_DEFAULTNAME"), false, 1);
        }
        #endregion

        #region 汎用出力ユニットデフォルト値登録
        /// <summary>
        /// 汎用出力ユニットデフォルト値の情報を登録する
        /// </summary>
        /// <param name="in_ID">コードID ("OUT_DEFxxx" など)</param>
        /// <param name="in_tbl">変更の場合は、変更対象のデータテーブル群</param>
        public void OutputUnitDefault_Regist(string in_ID, DataTable in_tbl)
        {
            // Same shape as the input-unit call in InputUnitDefault_Regist, except there is no
            // trailing numeric argument.
            CFunctionManager.GetInstance().QMD_OutputUnitDefault_RegistDetail(in_tbl,
                YeResource.GetString("OUTPUTUNIT_DEFAULTNAME"),
                60, YeResource.GetString("OUTPUTUNIT_HI_DEFAULTNAME"), YeResource.GetString("OUTPUTUNIT_LO_DEFAULTNAME"), false);
        }
        #endregion

        #region プロジェクトファイルのに新規取得
        /// <summary>
        ///  プロジェクトファイルのに新規取得
        /// </summary>
        /// <param name="in_ProjectFile">プロジェクトファイル</param>
        /// <returns>実行結果</returns>
        public MAWErrorCode NewProjectFile(string in_ProjectFile)
        {
            // Stays OK on every path that reaches the return. Failures inside the try are routed
            // through CMAException.ThrowException instead of being reported through this value.
            MAWErrorCode err = MAWErrorCode.OK;
            CTargetAxis wTargetAxisData = null;
            CMA_PLC_ConnectSetting wMA_PLC_ConnectSetting = null;
            // Created before the try so the object exists before any of its settings are filled
            // in.
            CProjectData wProjectData = new CProjectData();
            try
            {
                DateTime wDTNow = DateTime.Now;

                // Chart defaults for a fresh project: 100 ms time scale, cycle offset 0.5, command
                // timeout 0, repeat by count with a count of 1, and a 100 percent override.
                wProjectData.ChartDef.TimeScale = TimeScales.ms_100;
                wProjectData.ChartDef.ChartCycleOffset = 0.5M;
                wProjectData.ChartDef.CommandTimeOut = 0.0M;
                wProjectData.ChartDef.ChartRepeatType = ChartRepeatTypes.Count;
                wProjectData.ChartDef.ChartRepeatCount = 1;
                wProjectData.ChartDef.OverRide = OverRides.Percent_100;

                // Four target axes, numbered 1 to 4, are all enabled. Each one needs its own new
                // CTargetAxis object. Reusing a single reference would add the same object four
                // times, so the last No value would show in every entry.
                wTargetAxisData = new CTargetAxis();
                wTargetAxisData.No = 1;
                wTargetAxisData.IsTarget = true;
                wProjectData.ChartDef.TargetAxis.Add(wTargetAxisData);

                wTargetAxisData = new CTargetAxis();
                wTargetAxisData.No = 2;
                wTargetAxisData.IsTarget = true;
                wProjectData.ChartDef.TargetAxis.Add(wTargetAxisData);

                wTargetAxisData = new CTargetAxis();
                wTargetAxisData.No = 3;
                wTargetAxisData.IsTarget = true;
                wProjectData.ChartDef.TargetAxis.Add(wTargetAxisData);

                wTargetAxisData = new CTargetAxis();
                wTargetAxisData.No = 4;
                wTargetAxisData.IsTarget = true;
                wProjectData.ChartDef.TargetAxis.Add(wTargetAxisData);

                // プロジェクトファイルの通信設定情報を追加
                wMA_PLC_ConnectSetting = new CMA_PLC_ConnectSetting();
                // The new project gets exactly one PLC connection setting, numbered 1.
                wMA_PLC_ConnectSetting.No = 1;
                wProjectData.CommunicationSetting.MA_PLC_ConnectSetting.Add(wMA_PLC_ConnectSetting);

                // Order matters here: the project data is handed to CData first, and only then
                // does SaveProject run.
                CData.GetInstance().SetProjectData(wProjectData);

                // The stream starts null and is passed by ref, so SaveProject can assign a new
                // stream to it. Here it is called with an empty first argument and the target file
                // name.
                MemoryStream wMemoryStream = null;
                SaveProject("", in_ProjectFile, ref wMemoryStream);
            }
            catch (Exception err_x)
            {
                // Any exception from building the project, storing it or saving it is handed to
                // CMAException.ThrowException.
                CMAException.ThrowException(err_x);
            }
            return err;
        }
        #endregion
    }

    #endregion
}
