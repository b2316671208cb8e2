/*
 * Holds the application's shared data in a single static instance: a settings object built at
 * construction and a project data reference that starts out null. Callers reach it through
 * GetInstance, rebuild settings with ReCreateSetting, and swap the project through SetProjectData.
 * SetProjectData raises a before-change event carrying the outgoing project, replaces the
 * reference, then raises an after-change event carrying the incoming one, so subscribers see the
 * old data before it is dropped and the new data after it is stored.
 */
using System;
using MAWorks.Function.Common;

namespace MAWorks.Data
{
    /// <summary>
    /// 共有データクラス
    /// </summary>
    public class CData
    {
        #region メンバ変数

        /// <summary>
        /// Created when the type is initialized; the constructor is private, so this field
        /// initializer and GetInstance are the only places an instance is made.
        /// </summary>
        private static CData _instance = new CData();

        /// <summary>プロジェクトデータ</summary>
        public CProjectData ProjectData;

        #endregion

        #region プロパティ

        /// <summary>アプリ設定データ</summary>
        public CSetting Setting { get; set; }

        #endregion

        #region イベント

        /// <summary>
        /// プロジェクトデータ変更前イベント
        /// </summary>
        public event ProjectDataChangedEventHandler PreProjectDataChange;

        /// <summary>
        /// プロジェクトデータ変更イベント
        /// </summary>
        public event ProjectDataChangedEventHandler ProjectDataChanged;

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CData()
        {
            Setting = new CSetting();
            // No project is loaded at first, so the first SetProjectData call passes null to
            // PreProjectDataChange handlers.
            ProjectData = null;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CData()
        {
            Setting = null;
            ProjectData = null;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <returns></returns>
        public static CData GetInstance()
        {
            try
            {
                //未生成なら生成
                if (_instance == null)
                {
                    // Rebuilds the instance only when the field is null.
                    _instance = new CData();
                }
            }
            catch (Exception e)
            {
                //アプリ共通のエラー処理呼び出し
                CMAException.ThrowException(e);
            }

            //アプリ設定データ返却
            return _instance;
        }

        /// <summary>
        /// 設定データ再作成
        /// </summary>
        public void ReCreateSetting()
        {
            try
            {
                Setting = null;
                Setting = new CSetting();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// プロジェクトデータ設定
        /// </summary>
        public void SetProjectData(CProjectData in_ProjectData)
        {
            try
            {
                //エベントハンドラがnullでないなら通知
                if (this.PreProjectDataChange != null)
                {
                    // Runs before the reference changes, so handlers receive the project about to
                    // be replaced.
                    this.PreProjectDataChange(this, this.ProjectData);
                }

                this.ProjectData = null;
                this.ProjectData = in_ProjectData;

                //エベントハンドラがnullでないなら通知
                if (this.ProjectDataChanged != null)
                {
                    // Handlers receive the newly stored value, which is null when the caller
                    // passed null.
                    this.ProjectDataChanged(this, this.ProjectData);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion
    }
}
