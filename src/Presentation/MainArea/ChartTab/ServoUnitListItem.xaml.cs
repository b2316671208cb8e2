/*
 * A WPF list row that shows one servo unit: a header with its station, name, start position and
 * motor-type icon, and a command chart beside it. A servo definition comes in through UnitDef and
 * data shared by the whole list comes in through UnitList; most properties read from one or the
 * other. The embedded uiCommandChart is given this row as its parent, and its edit, select and
 * link requests pass through here to UnitList tagged with this unit's type and number. The row
 * also starts its own drag-and-drop, reports its start and end through DragStart and DragEnd, and
 * keeps the position-line checkbox in sync with the stored flag. Create it, call InitItem, then
 * assign UnitDef.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

using MAWorks.Resources;
using MAWorks.Data;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using System.Data;
using System.Windows.Threading;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// ServoUnitListItemのユーザー コントロールのインタラクション ロジックを定義します。
    /// </summary>
    public partial class ServoUnitListItem : UserControl, IUnitListItem, IUnitListItemBase, CommandChart.ICommandChartParent
    {
        #region プロパティ

        /// <summary>
        /// ユニット定義
        /// </summary>
        private CUnitDefBase _UnitDef;
        public CUnitDefBase UnitDef
        {
            get
            {
                return _UnitDef;
            }
            set
            {
                // The casts to object force a reference comparison, so any == overload on
                // CUnitDefBase is bypassed. Assigning the same instance again returns early and
                // does not redraw.
                if ((object)_UnitDef == (object)value)
                {
                    return;
                }

                // 型に依存するため内部処理でキャスト
                _UnitDef = value;

                // A null definition is stored but nothing is drawn. Header and chart refresh only
                // once a real definition is set.
                if (_UnitDef == null)
                {
                    //ユニット未登録の状態で初期化
                    return;
                }

                //データ表示反映
                UpdateAll();


            }
        }

        /// <summary>
        /// ユニット定義（サーボ）
        /// </summary>
        private CServoUnitDef ServoUnitDef
        {
            get
            {
                // The as cast gives null when the stored definition is not a CServoUnitDef. The
                // guards below therefore treat a non-servo definition the same as no definition.
                return (_UnitDef as CServoUnitDef);
            }
        }

        /// <summary>
        /// UnitList
        /// </summary>
        private UnitList UnitList;

        /// <summary>
        /// ユニット種別
        /// </summary>
        public UnitTypes UnitType
        {
            get
            {
                // This guard and the same one in the other definition-backed getters call
                // CMAException.ThrowMAException with NG before the definition is read.
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.UnitType;
            }
        }

        /// <summary>
        /// ユニット番号
        /// </summary>
        public int UnitNo
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.UnitNo;
            }
        }

        /// <summary>
        /// チャートページ
        /// </summary>
        public int ChartPageNo
        {
            get
            {
                // Unlike the other UnitList-backed getters, this one returns -1 instead of
                // reporting an error. A row with no list yet has page -1.
                if (this.UnitList == null)
                {
                    return (-1);
                }

                return this.UnitList.ChartPageNo;
            }
        }

        /// <summary>
        /// スタートポジション
        /// </summary>
        public decimal StartPosition
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.StartPosition;
            }
        }

        /// <summary>
        /// チャートエリアの横幅
        /// </summary>
        public double ChartWidth
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The row width minus the header column gives the width left for the chart. For
                // example, a row 800 wide with a 150 header leaves 650. Changing the header
                // through SetHeaderWidth changes this value directly.
                return 
                    this.UnitList.GetUnitListItemWidth() - 
                    this.uiHeaderAreaColDef.Width.Value;
            }
        }

        /// <summary>
        /// チャートエリアの縦幅
        /// </summary>
        public double ChartHeight
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Height is looked up per row: this instance is passed in so UnitList can answer
                // for this particular item.
                return this.UnitList.GetUnitListItemHight(this);
            }
        }
        
        /// <summary>
        /// タイムスケール
        /// </summary>
        public TimeScales TimeScale
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // TimeScale, ViewScale and ViewStartTime are taken from UnitList, not from the
                // unit definition, so every row built on the same list reads the same view
                // settings.
                return this.UnitList.TimeScale;
            }
        }

        /// <summary>
        /// 表示スケール
        /// </summary>
        public decimal ViewScale
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.ViewScale;
            }
        }

        /// <summary>
        /// 開始表示時刻
        /// </summary>
        public decimal ViewStartTime 
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.ViewStartTime;
            }
        }

        /// <summary>
        /// 登録済み指令数
        /// </summary>
        public uint RegisteredCommandNum
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The count is asked for the whole ServoUnit type, not for this unit's number. It
                // is a per-type total shared by every servo row.
                return this.UnitList.GetRegisteredDriveNum(UnitTypes.ServoUnit);
            }
        }

        /// <summary>
        /// 最大指令数
        /// </summary>
        public uint MaxCommandNum
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return this.UnitList.GetMaxDriveNum(UnitTypes.ServoUnit);
            }
        }

        /// <summary>
        /// 選択指令開始時間
        /// </summary>
        public decimal? SelectDriveStartTime
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The lookup key combines this unit's type and number with the page held by
                // UnitList. UnitList has already been checked, so ChartPageNo cannot be -1 here.
                ChartPageInfo ChartPageInfo = new ChartPageInfo();
                ChartPageInfo.UnitType = this.UnitType;
                ChartPageInfo.UnitNo = this.UnitNo;
                ChartPageInfo.ChartPageNo = this.ChartPageNo;

                return (this.UnitList.GetSelectDriveStartTime(ChartPageInfo));

            }
        }

        /// <summary>
        /// 指令単位
        /// </summary>
        public CommandUnits CommandUnit
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.CommandUnit;
            }
        }

        /// <summary>
        /// 加速度単位
        /// </summary>
        public AccelerationUnits AccelerationUnit
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.AccelerationUnit;
            }
        }

        /// <summary>
        /// 指令速度の最大
        /// </summary>
        public decimal MaxCommandSpeed
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Maximum speed is stored per chart page in a dictionary keyed by page number. A
                // page with no entry is reported as NG and not read.
                if (ServoUnitDef.MaxCommandSpeedInfoList.ContainsKey(this.ChartPageNo) == false)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The value comes from the current page's entry. If UnitList moves to another
                // page, this property returns that page's maximum.
                return ServoUnitDef.MaxCommandSpeedInfoList[this.ChartPageNo];
            }
        }

        /// <summary>
        /// P方向のストローク
        /// </summary>
        public decimal PStroke
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.PStroke;
            }
        }

        /// <summary>
        /// N方向のストローク
        /// </summary>
        public decimal NStroke
        {
            get
            {
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.NStroke;
            }
        }
        
        /// <summary>
        /// 機械位置の最大最小情報
        /// </summary>
        public MinMaxInfo MinMaxPositionInfo
        {
            get
            {
                if (this.UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Position extremes are kept per page just like maximum speed, so the ContainsKey
                // check stops a lookup for a page that has no entry.
                if (ServoUnitDef.MinMaxPositionInfoList.ContainsKey(this.ChartPageNo) == false)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ServoUnitDef.MinMaxPositionInfoList[this.ChartPageNo];
            }
        }

        /// <summary>
        /// チャート表示データのリスト
        /// </summary>
        public List<CDriveDataBase> DriveDataList
        {
            get
            {
                CChartPageData ChartPageData = null;

                // The page data is assigned inside the condition. Because || short-circuits,
                // GetChartPageData is called only when a servo definition exists, and a null
                // result for this page is also reported as NG.
                if (ServoUnitDef == null ||
                    (ChartPageData = ServoUnitDef.GetChartPageData(this.ChartPageNo)) == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return ChartPageData.DriveList;
            }
        }

        #endregion


        #region イベント

        /// <summary>
        /// DragStart イベント
        /// </summary>
        public event DragStartEventHandler DragStart;

        /// <summary>
        /// DragEnd イベント
        /// </summary>
        public event DragEndEventHandler DragEnd;

        #endregion

        #region メソッド

        #region ユーザーコントロール初期化メソッド

        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        public ServoUnitListItem()
        {
            // InitializeComponent builds the XAML tree first. Only after it do uiCommandChart and
            // the header controls exist for the lines below.
            this.InitializeComponent();

            this._UnitDef = null;
            this.UnitList = null;

            //子コントロールの親設定
            this.uiCommandChart.ChartParent = this;
            // ChartParent is set before InitChart, so the chart already has this row to call back
            // into while it initializes.
            this.uiCommandChart.InitChart();
        }

        /// <summary>
        /// アイテムの初期化処理
        /// </summary>
        /// <param name="in_UnitList">UnitList</param>
        public void InitItem(
            UnitList in_UnitList
            )
        {
            try
            {
                //初期値反映
                this.UnitList = in_UnitList;
            }
            catch (Exception e)
            {
                // Only the UnitList reference is kept. Every getter and handler that uses UnitList
                // depends on this call having happened first.
                CMAException.ThrowException(e);
            }
        }

        #endregion


        /// <summary>
        /// ヘッダー横幅設定
        /// </summary>
        public void SetHeaderWidth(
            double in_dbWidth
            )
        {
            // The new width changes both the chart width reported by ChartWidth and the X offset
            // added in GetDrivePosition.
            this.uiHeaderAreaColDef.Width = new System.Windows.GridLength(in_dbWidth);
        }


        /// <summary>
        /// ヘッダー部更新
        /// </summary>
        public void UpdateHeader()
        {
            string TEXT_ServoTitle = "";

            try
            {
                // The resource string is a format pattern. The station number is placed into it
                // below to build the unit-type label.
                TEXT_ServoTitle = YeResource.GetString("CHARTHEADER_SERVO");

                // Without a servo definition the header cannot be filled, so the call stops with
                // PARAM_ERR before any label is touched.
                if (ServoUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                this.uiLabel_UnitType.Text = string.Format(TEXT_ServoTitle, ServoUnitDef.StationNo);

                // The stored IsShowPosition flag drives the checkbox and the chart's position
                // line. UpdateIsShowPosition also writes the same value back into the definition.
                UpdateIsShowPosition(ServoUnitDef.IsShowPosition);
                this.uiLabel_UnitName.Text = this.ServoUnitDef.UnitName;
               
                this.uiLabel_StartPos.Text = this.ServoUnitDef.StartPosition.ToString();
                // The unit text after the start position is derived from the definition's
                // CommandUnit through CCommon.
                this.uiLabel_StartPosUnit.Text = CCommon.GetCommandUnitString(this.ServoUnitDef.CommandUnit);

                // Both icons are hidden first, so after the switch at most one is visible. A
                // MotorType matching neither case leaves both hidden.
                this.uiIconnButton_Icon_Rotary.Visibility = Visibility.Collapsed;
                this.uiIconnButton_Icon_Linear.Visibility = Visibility.Collapsed;

                switch (this.ServoUnitDef.MotorType)
                {
                    case MotorTypes.Rotary:
                        this.uiIconnButton_Icon_Rotary.Visibility = Visibility.Visible;
                        break;
                    case MotorTypes.Linear:
                        this.uiIconnButton_Icon_Linear.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// チャート部更新
        /// </summary>
        public void UpdateChart()
        {
            try
            {
                this.uiCommandChart.UpdateChart();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public void UpdateAll()
        {
            try
            {
                // The header is refreshed before the chart. An error from either one reaches the
                // catch, and the chart is skipped if the header fails.
                UpdateHeader();
                UpdateChart();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// 選択指令表示状態を更新する
        /// </summary>
        public void UpdateSelectDriveStatus()
        {
            try
            {
                // Only the selection highlight is redrawn, not the whole chart.
                this.uiCommandChart.UpdateSelectStatus();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }
        #endregion


        #region イベントハンドラ

        #region アイコンボタン/メニュー 関連

        private void uiIconButton_Click(object sender, RoutedEventArgs e)
        {
            // A normal click opens the button's context menu, so the same menu serves both click
            // and right-click.
            this.uiIconButton.ContextMenu.IsOpen = true;            
        }

        private void uiIconButtonMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copy is enabled only when UnitList allows one more servo unit. The check runs
                // each time the menu opens, so it follows the current unit count.
                this.uiMenuItem_Copy.IsEnabled = this.UnitList.IsCanAddUnit(UnitTypes.ServoUnit);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        private void uiMenuItem_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edit, Copy and Delete all hand the servo definition object itself to UnitList,
                // which carries out the change.
                this.UnitList.EditServoUnit(ServoUnitDef);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        private void uiMenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.UnitList.CopyServoUnit(ServoUnitDef);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        private void uiMenuItem_Del_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.UnitList.RemoveServoUnit(ServoUnitDef);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        private void uiMenuItem_StartPosDef_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Start-position settings are identified by unit type and number, not by the
                // definition object.
                this.UnitList.ShowStartPosDef(this.UnitType, this.UnitNo);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        #endregion
        #region CommandChart親、ChartPanel親 関連

        /// <summary>
        /// 指令を挿入する
        /// </summary>
        /// <param name="in_dcInsertTime">挿入開始時間</param>
        public void InsertCommand(decimal in_dcInsertTime)
        {
            try
            {
                // Each chart-parent method from here on passes this row's UnitType and UnitNo with
                // the time it received. So the chart only knows times, and UnitList finds the unit
                // from the type and number. These property reads report NG when no servo
                // definition is set.
                this.UnitList.InsertCommand(this.UnitType, this.UnitNo, in_dcInsertTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令を編集する
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void EditCommand(decimal in_dcStartTime)
        {
            try
            {
                // The start time identifies which command within this unit is meant. The same
                // pattern is used by remove, select, comment, reverse and default.
                this.UnitList.EditCommandData(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令を削除する
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void RemoveCommand(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.RemoveDriveData(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令を選択状態にする
        /// </summary>
        /// <param name="in_dcStartTime">選択する指令の開始時間</param>
        public void SelectCommand(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.SelectDriveData(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令コメントを編集する
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void EditCommandComment(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.EditDriveComment(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令を反転する
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void ReverseCommand(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.ReverseCommand(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// デフォルト指令を作成する
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void SetDefaultCommand(decimal in_dcStartTime)
        {
            try
            {
                this.UnitList.SetDefaultCommand(this.UnitType, this.UnitNo, in_dcStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// リンク指令作成開始
        /// </summary>
        /// <param name="in_dcStartTime">編集する指令の開始時間</param>
        public void StartCreateLink(decimal in_dcStartTime)
        {
            try
            {
                // The link origin is described by this unit and the given start time. The second
                // argument is passed as null.
                this.UnitList.StartCreateLink(
                    new CLinkCommandData(this.UnitType, this.UnitNo, in_dcStartTime),
                    null);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// コマンドの位置を取得する
        /// </summary>
        /// <param name="in_dcStartTime">開始時間</param>
        /// <param name="in_DriveTimeType">開始/終了</param>
        /// <returns>コマンドの位置</returns>
        public Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            Point DrivePos = new Point();

            try
            {
                // The chart returns a point in its own area. The header is a column to the left,
                // so its width is added to X only, giving a point in this row's coordinates. For
                // example, (40, 20) with a 150 header becomes (190, 20).
                DrivePos = this.uiCommandChart.GetDrivePosition(in_dcStartTime, in_DriveTimeType);
                DrivePos.Offset(this.uiHeaderAreaColDef.Width.Value, 0.0);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

            return DrivePos;
        }

        #endregion


        #region ドラッグドロップ関連

        /// <summary>
        /// ドラッグ開始判定用のマウス押下フラグ
        /// </summary>
        private bool DragStart_MouseDown;

        /// <summary>
        /// ドラッグ開始判定用のマウス押下位置
        /// </summary>
        private Point DragStart_MouseDownPos;

        /// <summary>
        /// ドラッグの開始位置を保存する
        /// </summary>
        /// <param name="in_sender">sender</param>
        /// <param name="in_e">イベントデータ</param>
        private void DragStartArea_PreviewMouseLeftButtonDown(object in_sender, MouseButtonEventArgs in_e)
        {
            try
            {
                // The press position is measured relative to this row, the same reference used in
                // the move handler, so the two can be subtracted directly.
                this.DragStart_MouseDownPos = in_e.GetPosition(this);
                // This flag arms a possible drag. It is cleared when a drag starts and when the
                // pointer leaves the area.
                this.DragStart_MouseDown = true;
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// ドラッグ＆ドロップ処理を行う
        /// </summary>
        /// <param name="in_sender">sender</param>
        /// <param name="in_e">イベントデータ</param>
        private void DragStartArea_PreviewMouseMove(object in_sender, MouseEventArgs in_e)
        {
            DataObject DataObj = null;

            try
            {
                // ドラッグ開始判定
                if (in_e.LeftButton == MouseButtonState.Pressed && this.DragStart_MouseDown)
                {
                    //ドラッグ開始位置判定
                    Point Pos = in_e.GetPosition(this);

                    // A drag starts only after the pointer moves at least 5 units on either axis
                    // from the press point. Pressing at (100,50) and moving to (103,56) starts it
                    // because Y moved 6. Moving to (104,52) does not.
                    if (Math.Abs(Pos.X - this.DragStart_MouseDownPos.X) >= 5.0 ||
                        Math.Abs(Pos.Y - this.DragStart_MouseDownPos.Y) >= 5.0)
                    {
                        // The flag is cleared before the drag begins, so one press starts at most
                        // one drag even though move events keep arriving.
                        this.DragStart_MouseDown = false;

                        //ドラッグ開始通知
                        if (this.DragStart != null)
                        {
                            // Listeners are told before the drag starts, so they can prepare
                            // before DoDragDrop takes over.
                            this.DragStart(this);
                        }

                        DataObj = new DataObject();
                        // The row is stored under the IUnitListItem type as its data format. Drop
                        // targets must ask for that same format to get the dragged item back.
                        DataObj.SetData(typeof(IUnitListItem), this);

                        // DragDrop.DoDragDrop does not return until the drop finishes or is
                        // cancelled. Only Move is offered as the effect.
                        DragDrop.DoDragDrop(
                            this, DataObj,
                            DragDropEffects.Move
                            );

                        //ドラッグ終了通知
                        if (this.DragEnd != null)
                        {
                            // DragEnd fires after DoDragDrop returns, so it comes after the drop
                            // has either finished or been cancelled.
                            this.DragEnd(this);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        /// <summary>
        /// ドラッグ開始位置取得用のフラグを落とす
        /// </summary>
        /// <param name="in_sender">sender</param>
        /// <param name="in_e">イベントデータ</param>
        private void DragStartArea_MouseLeave(object in_sender, MouseEventArgs in_e)
        {
            try
            {
                // Leaving the drag area disarms the pending drag, so a press that wanders out and
                // back in does not start one.
                this.DragStart_MouseDown = false;
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        #endregion

        #region ポジションライン表示設定 ビジュアル固有処理    
           
        private void uiCheckBox_ShowPos_Checked(object sender, RoutedEventArgs e)
        {
            // チェックボックスのチェック状態※IsThreeStateにはFalseを設定しているため処理は別れない

            try
            {
                // Checked and Unchecked each pass a fixed value into UpdateIsShowPosition. This
                // works because the checkbox has no third state.
                UpdateIsShowPosition(true);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

        }

        private void uiCheckBox_ShowPos_Unchecked(object sender, RoutedEventArgs e)
        {
            // チェックボックスのチェック状態※IsThreeStateにはFalseを設定しているため処理は別れない

            try
            {
                UpdateIsShowPosition(false);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

         /// <summary>
        /// 絶対値表示設定変更更新
        /// </summary>
        /// <param name="in_bIsShow">指令単位設定値</param>
        private void UpdateIsShowPosition(bool in_bIsShow)
        {
            try
            {
                //ビュー反映
                if (this.uiCheckBox_ShowPos.IsChecked != in_bIsShow)
                {
                    // Comparing first means IsChecked is set only when it differs. If the Checked
                    // or Unchecked handlers fire when IsChecked is set here, they call back into
                    // this method with a value that now matches, so it is not set again.
                    this.uiCheckBox_ShowPos.IsChecked = in_bIsShow;
                }

                //描画更新
                this.uiCommandChart.IsShowPositionLine = in_bIsShow;
                //データにも格納
                ServoUnitDef.IsShowPosition = in_bIsShow;
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        #endregion

        /// <summary>
        /// 指令のプレビューを表示する
        /// </summary>
        /// <param name="in_DriveData">指令データ</param>
        /// <param name="in_bBold">太さの変更</param>
        public void ShowDrivePreview(CDriveDataBase in_DriveData, bool in_bBold, bool in_bBoldIsSelect = false)
        {
            try
            {
                // Only CCommandData can be previewed on the command chart. Any other kind of drive
                // data is reported as PARAM_ERR before the cast.
                if ((in_DriveData is CCommandData) == false)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // The as cast cannot give null here because the type was checked above. The
                // optional select flag is passed through unchanged.
                this.uiCommandChart.ShowCommandPreview(
                    in_DriveData as CCommandData,
                    in_bBold,
                    in_bBoldIsSelect
                    );
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指令のプレビューを非表示にする
        /// </summary>
        public void HideDrivePreview()
        {
            try
            {
                // Removes whatever preview ShowDrivePreview last put on the chart.
                this.uiCommandChart.HideCommandPreview();
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 指定の指令が移動可能かを返す
        /// </summary>
        /// <param name="in_dcStartTime">移動する指令の開始時間</param>
        /// <param name="in_dcMovedStartTime">変更後の開始時間</param>
        /// <returns>可否</returns>
        public bool IsCanMoveCommand(decimal in_dcStartTime, decimal in_dcMovedStartTime)
        {
            bool ret = false;

            try
            {
                // UnitList decides whether a move is allowed, using this unit's type and number
                // and both the current and the proposed start times.
                ret = this.UnitList.IsCanMoveDrive(
                    this.UnitType, this.UnitNo, in_dcStartTime, in_dcMovedStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

            return ret;
        }

        /// <summary>
        /// 指令の開始時間変更を行う
        /// </summary>
        /// <param name="in_dcStartTime">指令の開始時間</param>
        /// <param name="in_dcDefaultStartTime">変更する開始時間</param>
        public void EditCommandStartTime(decimal in_dcStartTime, decimal in_dcDefaultStartTime)
        {
            try
            {
                // The command is found by its current start time and given the new one. UnitList
                // applies the change.
                this.UnitList.EditDriveDataStartTime(
                    this.UnitType, this.UnitNo, in_dcStartTime, in_dcDefaultStartTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// リンクタイマー編集
        /// </summary>
        /// <param name="in_SrcLinkCommandData">対象のリンクタイマー</param>
        /// <param name="in_dcStartTime">対象のユニットの時間</param>
        /// <param name="in_dcDistance">リンクベース指令からの距離</param>
        public void EditTimer(CLinkCommandData in_SrcLinkCommandData, decimal in_dcStartTime, decimal in_dcDistance)
        {
            try
            {
                // The destination side of the link is built from this row's unit and the given
                // time. The source link and the distance are passed through unchanged.
                CLinkCommandData DstLinkCommandData = new CLinkCommandData();
                DstLinkCommandData.UnitType = this.UnitType;
                DstLinkCommandData.UnitNo = this.UnitNo;
                DstLinkCommandData.StartTime = in_dcStartTime;

                this.UnitList.EditLinkTimer(in_SrcLinkCommandData, DstLinkCommandData, in_dcDistance);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        #region スクロール時処理

        /// <summary>
        /// 表示エリア左側までスクロール
        /// </summary>
        /// <param name="in_ScrollMovement">スクロールの移動量</param>
        public void ScrollTime_Left(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                // Scrolling is done by UnitList, which holds the ViewStartTime read by this row's
                // properties. So the row's visible time range follows UnitList, not any state of
                // its own.
                this.UnitList.ScrollTime_Left(in_ScrollMovement);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        /// <summary>
        /// 表示エリア右側までスクロール
        /// </summary>
        /// <param name="in_ScrollMovement">スクロールの移動量</param>
        public void ScrollTime_Right(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                this.UnitList.ScrollTime_Right(in_ScrollMovement);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }
        }

        #endregion
        /// <summary>
        /// 指定時間のセンターラインのY座標を取得する
        /// </summary>
        /// <param name="in_dcTime">指定時間</param>
        /// <returns>Y座標</returns>
        public double GetCenterLineYPosition(decimal in_dcTime)
        {
            double drawTimeYPos = 0.0;

            try
            {
                // Unlike GetDrivePosition, no header offset is added here. The header column only
                // shifts X, and this result is a Y position.
                drawTimeYPos = this.uiCommandChart.GetCenterLineYPosition(in_dcTime);
            }
            catch (Exception exc)
            {
                CMAException.ThrowException(exc);
            }

            return drawTimeYPos;
        }

        #endregion

        
    }
}
