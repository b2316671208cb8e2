using System;

namespace MAWorks.Function.Common
{
    /// <summary>
    /// Limits and settings are static readonly rather than const, so they are read at run time and
    /// cannot be used in attributes or case labels. Static initializers run in textual order:
    /// Chart_Timeout_Max copies Chart_Time_Max, so moving it above that field would leave it at 0.
    /// The view scale range of 0.5 to 2.0 in 0.1 steps gives 16 selectable values. The servo
    /// maximum of 2147483.647 is int.MaxValue (2147483647) times 0.001, matching the 0.001 minimum
    /// step, so these values scaled by 1000 fit an int.
    /// </summary>
    class CCommonDef
    {
        #region properties
        /// <summary>
        /// [ModelIdからVersion属性を取得する]
        /// </summary>
        public static readonly string ATTRIBUTE_VERSION = "Version";

        /// <summary>
        /// [ProjectからModelIdを取得する]
        /// </summary>
        public static readonly string PROJECT_MODEL = "ModelId";

        /// <summary>
        /// [未対応機種で取得するテキスト]
        /// </summary>
        public static readonly string UNKOWN_PREFIX = " ? ";

        /// <summary>
        /// [サポートする最大のファームVersion]
        /// </summary>
        public static readonly uint SUPPORT_FIRM_MVER_MAX = 1;

        /// <summary>
        /// [状態チェック周期 短]
        /// </summary>
        public static readonly int Config_MASideCheckCycle_Short = 1000;

        /// <summary>
        /// [状態チェック周期 中]
        /// </summary>
        public static readonly int Config_MASideCheckCycle_Normal = 2000;

        /// <summary>
        /// [状態チェック周期 長]
        /// </summary>
        public static readonly int Config_MASideCheckCycle_Long = 5000;

        #region Chart
        /// <summary>
        /// [目盛り間のpixcel数]
        /// </summary>
        public static readonly decimal Chart_ScaleInterval_Pixel = 5;

        /// <summary>
        /// [チャート見出し幅]
        /// </summary>
        public static readonly double Chart_ChartHeaderWidth = 300;

        /// <summary>
        /// [取得時間最大値]
        /// </summary>
        public static readonly decimal Chart_Time_Max = (decimal)3600.00;

        /// <summary>
        /// [タイムアウト最小値]
        /// </summary>
        public static readonly decimal Chart_Timeout_Min = (decimal)0.00;

        /// <summary>
        /// [タイムアウト最大値]
        /// </summary>
        public static readonly decimal Chart_Timeout_Max = Chart_Time_Max;

        /// <summary>
        /// [繰り返し回数最小値]
        /// </summary>
        public static readonly uint Chart_RepeatCount_Min = 1;

        /// <summary>
        /// [繰り返し回数最大値]
        /// </summary>
        public static readonly uint Chart_RepeatCount_Max = 9999;

        /// <summary>
        /// [詳細の倍率最小値]
        /// </summary>
        public static readonly decimal Chart_ViewScale_Min = (decimal)0.5;

        /// <summary>
        /// [詳細の倍率最大値]
        /// </summary>
        public static readonly decimal Chart_ViewScale_Max = (decimal)2.0;

        /// <summary>
        /// [詳細の倍率増減値]
        /// </summary>
        public static readonly decimal Chart_ViewScale_Inc = (decimal)0.1;
        #endregion

        #region Servo
        /// <summary>
        /// [指令移動量最小値]
        /// </summary>
        public static readonly decimal Servo_CommandSpeed_Min = (decimal)0.001;

        /// <summary>
        /// [指令移動量最大値]
        /// </summary>
        public static readonly decimal Servo_CommandSpeed_Max = (decimal)2147483.647;

        /// <summary>
        /// [加速時間最小値]
        /// </summary>
        public static readonly decimal Servo_AccTime_Min = (decimal)0.00;

        /// <summary>
        /// [加速時間最大値]
        /// </summary>
        public static readonly decimal Servo_AccTime_Max = (decimal)3600.00;

        /// <summary>
        /// [減速時間最小値]
        /// </summary>
        public static readonly decimal Servo_DecTime_Min = (decimal)0.00;

        /// <summary>
        /// [減速時間最大値]
        /// </summary>
        public static readonly decimal Servo_DecTime_Max = (decimal)3600.00;

        /// <summary>
        /// [加加速度最小値]
        /// </summary>
        public static readonly decimal Servo_Acc_Min = (decimal)0.001;

        /// <summary>
        /// [加加速度最大値]
        /// </summary>
        public static readonly decimal Servo_Acc_Max = (decimal)2147483.647;

        /// <summary>
        /// [減加速度最小値]
        /// </summary>
        public static readonly decimal Servo_Dec_Min = (decimal)0.001;

        /// <summary>
        /// [減加速度最大値]
        /// </summary>
        public static readonly decimal Servo_Dec_Max = (decimal)2147483.647;
        #endregion
        #endregion
    }
}
