using System;

namespace MAWorks.Data
{
    public class CProjectData
    {
        /// <summary>
        /// 作成日時
        /// </summary>
        public DateTime CreateDateTime { get; set; }

        /// <summary>
        /// 変更日時
        /// </summary>
        public DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// 通信設定情報
        /// </summary>
        public CCommunicationSetting CommunicationSetting { get; set; }

        /// <summary>
        /// グラフ設定情報
        /// </summary>
        public CChartDef ChartDef { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CProjectData()
        {
            // 初期化
            CreateDateTime = DateTime.Now;
            // Copy CreateDateTime rather than reading DateTime.Now again, so a new project starts
            // with both times exactly equal.
            UpdateDateTime = CreateDateTime;
            // Both settings objects are created here so a freshly constructed project has no null
            // settings.
            CommunicationSetting = new CCommunicationSetting();
            ChartDef = new CChartDef();
        }
    } // CProjectData class end
} // MAWorks.Data namespace end
