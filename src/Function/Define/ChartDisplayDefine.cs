using System;
using System.Collections.Generic;
using System.Windows;
using MAWorks.Data;
using MAWorks.Function.Define;
using MAWorks.Function.Common;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    #region 各種デリゲート

    // ドラッグ開始/終了イベントハンドラ
    public delegate void DragStartEventHandler(Object in_sender);
    public delegate void DragEndEventHandler(Object in_sender);
    #endregion

    #region ユニットリストアイテムインターフェース

    /// <summary>
    /// ユニットリストアイテムのインタフェース
    /// </summary>
    public interface IUnitListItemBase
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="in_UnitList">ユニットリスト</param>
        void InitItem(UnitList in_UnitList);


        /// <summary>
        /// ヘッダ部の横幅を指定した値に変更する
        /// </summary>
        /// <param name="in_dbWidth">設定する横幅px</param>
        void SetHeaderWidth(double in_dbWidth);
    }

    /// <summary>
    /// ドライブ時刻タイプ
    /// </summary>
    public enum DriveTimeTypes
    {
        /// <summary>
        /// 開始時間
        /// </summary>
        StartTime = 0,
        /// <summary>
        /// 終了時間
        /// </summary>
        EndTime = 1,
    }
    /// <summary>
    /// ユニットリストアイテムのインタフェース
    /// </summary>
    public interface IUnitListItem : IUnitListItemBase
    {
        #region プロパティ

        /// <summary>
        /// ユニット定義情報取得
        /// </summary>
        CUnitDefBase UnitDef { get; set; }


        /// <summary>
        /// ユニットタイプ取得
        /// </summary>
        UnitTypes UnitType { get; }


        /// <summary>
        /// ユニット番号取得
        /// </summary>
        int UnitNo { get; }


        /// <summary>
        /// ドライブ情報
        /// </summary>
        List<CDriveDataBase> DriveDataList { get; }

        #endregion


        #region メソッド

        /// <summary>
        /// ドラッグ開始イベント
        /// </summary>
        event DragStartEventHandler DragStart;

 
        /// <summary>
        /// ドラッグ終了イベント
        /// </summary>
        event DragEndEventHandler DragEnd;


        /// <summary>
        /// ユニット部分を再描画する
        /// </summary>
        void UpdateHeader();


        /// <summary>
        /// 定位置グラフ部分を再描画する
        /// </summary>
        void UpdateChart();


        /// <summary>
        /// ヘッダとグラフすべて再描画する
        /// </summary>
        void UpdateAll();


        /// <summary>
        /// 表示中のドライブDAの表示状態を更新する
        /// </summary>
        void UpdateSelectDriveStatus();


        /// <summary>
        /// ドライブ指令の位置を取得する。ChartBaseに対しての値
        /// </summary>
        /// <param name="in_dcStartTime">開始時刻</param>
        /// <param name="in_DriveTimeType">指定する時刻の位置</param>
        /// <returns>位置(ChartBaseに対しての値)</returns>
        Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType);


        /// <summary>
        /// Y位置が基準線のY位置を返す。ChartBaseに対しての値
        /// ※計算効率のため処理パターンを絞っている
        /// </summary>
        /// <param name="in_dcTime">時間</param>
        /// <returns>Y位置(ChartBaseに対しての値)</returns>
        double GetCenterLineYPosition(decimal in_dcTime);


        /// <summary>
        /// ドライブDAの編集プレビューを表示する（シーケンスビューからリストをドラッグしている間の編集プレビューを示す）
        /// </summary>
        /// <param name="in_DriveData">対象となるドライブ指令</param>
        /// <param name="in_bBold">太線表示かどうか</param>
        /// <param name="in_bBoldIsSelect">太線表示の際、選択指令で表示すかどうか</param>
        void ShowDrivePreview(CDriveDataBase in_DriveData, bool in_bBold, bool in_bBoldIsSelect = false);


        /// <summary>
        /// ドライブDAの編集プレビューを隠す
        /// </summary>
        void HideDrivePreview();

        #endregion
    }

    #endregion
}
