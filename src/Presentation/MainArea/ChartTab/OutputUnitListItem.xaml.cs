/*
 * Shows one output unit as a row of a chart list in WPF: a header with the unit name, Hi/Lo status
 * names and a context menu, beside a signal chart control. The row keeps its unit definition and
 * the UnitList passed to InitItem. Most properties and signal actions forward to that UnitList,
 * keyed by this row's unit type and number. The row is also handed to the chart as its parent, so
 * the chart reads sizes, scales and drive data back through these members. Setting UnitDef redraws
 * the header and then the chart. Dragging the header area starts a move drag carrying the row,
 * with DragStart raised before it and DragEnd after it.
 */
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Resources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MAWorks.Presentation.MainArea.ChartTab
{
    /// <summary>
    /// OutputUnitListItem.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputUnitListItem : UserControl, IUnitListItem, IUnitListItemBase, SignalChart.ISignalChartParent
    {
        #region メンバー変数
        //--------------------
        // メンバー変数
        //--------------------
        // ユニットの内容
        private CUnitDefBase _UnitDef = null;

        // ユニットリスト
        private UnitList UnitList;

        // 左ボタン押下中フラグ
        private bool DragStart_MouseDown;

        // 左ボタン押下位置
        private Point DragStart_MouseDownPos;

        //--------------------
        // イベント
        //--------------------
        // ドラッグ開始
        public event DragStartEventHandler DragStart;

        // ドラッグ終了
        public event DragEndEventHandler DragEnd;

        //--------------------
        // プロパティー
        //--------------------
        // ユニットの内容
        public CUnitDefBase UnitDef
        {
            // Assigning the same reference again returns at once, so no redraw happens. Assigning
            // null stores null but skips UpdateAll, so the header text and chart of the previous
            // unit stay on screen.
            set
            {
                if (_UnitDef == value)
                {
                    return;
                }

                // The field is stored before UpdateAll runs, because UpdateHeader and the chart
                // read it back through OutputUnitDef and DriveDataList.
                _UnitDef = value;

                // NULLのときはアイテムは非表示として返す
                if (_UnitDef == null)
                {
                    return;
                }

                // ヘッダー、チャート欄の表示を更新する
                UpdateAll();
            }

            get
            {
                return _UnitDef;
            }
        }

        // ユニットデータ
        private COutputUnitDef OutputUnitDef
        {
            get
            {
                // The 'as' cast gives null for any definition that is not a COutputUnitDef, so the
                // getters below treat a wrong-type definition the same as a missing one.
                return _UnitDef as COutputUnitDef;
            }
        }

        // ユニット種別
        public UnitTypes UnitType
        {
            get
            {
                // With no output definition, an NG code is handed to
                // CMAException.ThrowMAException. The value comes from the definition itself rather
                // than being fixed to OutputUnit, and UnitType together with UnitNo is the key
                // passed to every UnitList call below.
                if (OutputUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return OutputUnitDef.UnitType;
            }
        }

        // ユニットNO
        public int UnitNo
        {
            get
            {
                if (OutputUnitDef == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return OutputUnitDef.UnitNo;
            }
        }

        // 現在選択されているチャートページNO
        public int ChartPageNo
        {
            get
            {
                // Returns -1 before InitItem has supplied a list. DriveDataList then asks the
                // definition for page -1.
                if (UnitList == null)
                {
                    return -1;
                }

                return UnitList.ChartPageNo;
            }
        }

        // 入出力信号デフォルト
        public bool DefaultSignal
        {
            get
            {
                // Output rows always report false here.
                return false;

            }
        }

        // チャート描画幅
        public double ChartWidth
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The chart gets whatever the list item width leaves after the header column. For
                // example, an item width of 800 with a 200 header gives 600.
                return UnitList.GetUnitListItemWidth() - uiHeaderAreaColDef.Width.Value;
            }
        }

        // チャート描画高さ
        public double ChartHeight
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // The row passes itself, so the list can size each item separately.
                return UnitList.GetUnitListItemHight(this);
            }
        }

        // タイムスケール
        public TimeScales TimeScale
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return UnitList.TimeScale;
            }
        }

        // 表示スケール
        public decimal ViewScale
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return UnitList.ViewScale;
            }
        }

        // 表示開始時間
        public decimal ViewStartTime
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return UnitList.ViewStartTime;
            }
        }

        // 信号登録数
        public uint RegisteredSignalNum
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Only the unit type is passed, so every output row gets the same registered
                // count.
                return UnitList.GetRegisteredDriveNum(UnitTypes.OutputUnit);
            }
        }

        // 最大信号登録数
        public uint MaxSignalNum
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Like RegisteredSignalNum, this asks by type alone, so the limit is shared by all
                // output rows.
                return UnitList.GetMaxDriveNum(UnitTypes.OutputUnit);
            }
        }

        // 選択中の信号の時間
        public decimal? SelectDriveStartTime
        {
            get
            {
                if (UnitList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // チャートページ情報
                ChartPageInfo tmp_stuChartPageInfo;
                // The struct is filled field by field without a constructor. C# allows it to be
                // passed only once all of its fields are assigned.
                tmp_stuChartPageInfo.UnitType = UnitType;
                tmp_stuChartPageInfo.UnitNo = UnitNo;
                tmp_stuChartPageInfo.ChartPageNo = ChartPageNo;

                return UnitList.GetSelectDriveStartTime(tmp_stuChartPageInfo);
            }
        }

        // 信号データリスト
        public System.Collections.Generic.List<CDriveDataBase> DriveDataList
        {
            get
            {
                CChartPageData tmp_clsChartPageData = null;

                // The || short-circuits, so GetChartPageData is never called on a null definition.
                // The assignment inside the condition captures the page for the return below.
                if ((OutputUnitDef == null) ||
                    ((tmp_clsChartPageData = OutputUnitDef.GetChartPageData(ChartPageNo)) == null))
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                return tmp_clsChartPageData.DriveList;
            }
        }

        #endregion

        #region メンバー関数
        //--------------------
        // メンバー関数
        //--------------------
        // コンストラクター
        public OutputUnitListItem()
        {
            // InitializeComponent must run first so that the ui controls used below exist.
            InitializeComponent();

            _UnitDef = null;
            UnitList = null;

            // The chart is given this row as its parent before InitChart runs.
            uiSignalChart.ChartParent = this;

            // Chartの初期処理を行う
            uiSignalChart.InitChart();
            // Link creation is turned off for output rows, which matches StartCreateLink only
            // reporting NG.
            uiSignalChart.IsCanCreateLink = false;
        }

        // オブジェクトの初期化
        public void InitItem(UnitList in_UnitList)
        {
            try
            {
                // InitItem only stores the list. Every property and handler that uses UnitList
                // depends on this call having happened.
                UnitList = in_UnitList;
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // ヘッダー幅設定
        public void SetHeaderWidth(double in_dbWidth)
        {
            // ヘッダー幅を設定する
            uiHeaderAreaColDef.Width = new GridLength(in_dbWidth);
        }

        // ヘッダー更新
        public void UpdateHeader()
        {
            try
            {
                if(OutputUnitDef == null)
                {
                    // The header cannot be built without an output definition, so PARAM_ERR is
                    // reported.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 名称
                uiLabel_UnitName.Text = OutputUnitDef.UnitName;
                uiLabel_HiName.Text = OutputUnitDef.HiStatusName;
                uiLabel_LoName.Text = OutputUnitDef.LoStatusName;

                // IOLink接続中判定
                if (OutputUnitDef.IsUseDirectIOLink == true)
                {
                    // While a direct I/O link is in use, the Hi/Lo names and the chart are hidden
                    // and the link source area is shown instead. Hidden keeps their layout space.
                    uiLabel_HiName.Visibility = Visibility.Hidden;
                    uiLabel_LoName.Visibility = Visibility.Hidden;
                    uiSignalChart.Visibility = Visibility.Hidden;
                    uiDLinkSrcNameArea.Visibility = Visibility.Visible;
                    string tmp_strLinkSrcUnitName = "";

                    // An empty name means no source unit was found. A source unit whose name is
                    // empty also lands here and hides the area.
                    if ((tmp_strLinkSrcUnitName = GetDirectIOLinkSrcUnitName()) == "")
                    {
                        // 接続未設定エリアは非表示
                        uiLabel_DLinkSrcUnitNameArea.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // 接続元ユニット名称を設定する
                        uiLabel_DLinkSrcUnitName.Text = tmp_strLinkSrcUnitName;
                        // The tooltip is the source unit name followed by a resource text.
                        uiLabel_DLinkSrcUnitNameArea.ToolTip = tmp_strLinkSrcUnitName;
                        uiLabel_DLinkSrcUnitNameArea.ToolTip += YeResource.GetString("WCHART_OSULI_DIOLINK_SRCNAME");
                        uiLabel_DLinkSrcUnitNameArea.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Without a link, the names and chart are restored and the link source area is
                    // hidden again.
                    uiLabel_HiName.Visibility = Visibility.Visible;
                    uiLabel_LoName.Visibility = Visibility.Visible;
                    uiSignalChart.Visibility = Visibility.Visible;
                    uiDLinkSrcNameArea.Visibility = Visibility.Hidden;

                }
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // I/O Link 接続元ユニット名称の取得
        private string GetDirectIOLinkSrcUnitName()
        {
            // Stays empty when there is no list yet or the list finds no source definition, and
            // UpdateHeader treats empty as "not connected".
            string tmp_strUnitName = "";

            try
            {
                if (UnitList != null)
                {
                    // 接続元のユニット
                    CUnitDefBase tmp_stuUnitDef = UnitList.GetDirectIOLinkSrcUnitDef(UnitNo);
                    if (tmp_stuUnitDef != null)
                    {
                        tmp_strUnitName = tmp_stuUnitDef.UnitName;
                    }
                }
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }

            return tmp_strUnitName;
        }

        // チャート更新
        public void UpdateChart()
        {
            try
            {
                // Redrawing the chart makes it read ChartWidth, TimeScale, DriveDataList and the
                // other parent members from this row.
                uiSignalChart.UpdateChart();
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 全体更新
        public void UpdateAll()
        {
            try
            {
                // The header is updated before the chart, so the link visibility is settled before
                // the chart is redrawn.
                UpdateHeader();

                UpdateChart();
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 選択中の信号情報更新
        public void UpdateSelectDriveStatus()
        {
            // Only the selection display is refreshed here, not a full redraw.
            try
            {
                // チャートページ（選択中の信号表示を行うため）
                uiSignalChart.UpdateSelectStatus();
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }
        #endregion

        #region イベントハンドラ
        //--------------------
        // イベントハンドラ
        //--------------------
        // メニューを開く
        private void uiIconButton_Click(object sender, RoutedEventArgs e)
        {
            // A plain click on the icon opens its context menu.
            uiIconButton.ContextMenu.IsOpen = true;
        }

        // メニューポップアップ時の処理
        private void uiIconButtonMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copy is re-evaluated each time the menu opens, so it is enabled only while the
                // list can still accept another output unit.
                uiMenuItem_Copy.IsEnabled = UnitList.IsCanAddUnit(UnitTypes.OutputUnit);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 編集メニュー選択時の処理
        private void uiMenuItem_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editing and copying are left to UnitList, which receives this row's definition.
                UnitList.EditOutputUnit(OutputUnitDef);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // コピーメニュー選択時の処理
        private void uiMenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UnitList.CopyOutputUnit(OutputUnitDef);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 削除メニュー選択時の処理
        private void uiMenuItem_Del_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // データ存在判定
                if (CData.GetInstance().ProjectData == null)
                {
                    // Deleting needs the project data to look up links, so a missing project
                    // reports NG.
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                CChartDef tmp_clsChartDef = CData.GetInstance().ProjectData.ChartDef;

                int tmp_iUnitNo;

                // リンクされているならメッセージ表示
                if ((tmp_iUnitNo = tmp_clsChartDef.GetDirectIOLinkSrcUnitNo(OutputUnitDef.UnitNo)) >= 0)
                {
                    // A result of 0 or more means an input unit is linked to this output unit. For
                    // example, a result of 3 fetches input unit 3, whose name goes into the
                    // warning. A negative result skips the prompt.
                    CInputUnitDef tmp_clsDef = tmp_clsChartDef.GetUnitDef(UnitTypes.InputUnit, tmp_iUnitNo) as CInputUnitDef;
                    if(tmp_clsDef == null)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.NG);
                    }

                    // The message is formatted with {0} as this unit's name and {1} as the linked
                    // input unit's name. Any answer other than OK returns without removing the
                    // unit.
                    if(MessageBox.Show(string.Format(YeResource.GetString("MESSAGE_OUTPUTUNITDEF_DELETEDIRECTIOLINK"), this.OutputUnitDef.UnitName, tmp_clsDef.UnitName),
                        App.GetTitle(), MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // Removal is left to UnitList. It is reached directly when no link exists, or
                // after OK was chosen.
                UnitList.RemoveOutputUnit(OutputUnitDef);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }
        #endregion

        #region 外部のイベントハンドラ呼び出しメゾット
        // 信号挿入
        public void InsertSignal(decimal in_dcInsertTime)
        {
            try
            {
                // Like the methods that follow, this forwards the chart's request to UnitList,
                // qualified by this row's unit type and number.
                UnitList.InsertSignal(UnitType, UnitNo, in_dcInsertTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号データ編集
        public void EditSignal(decimal in_dcStartTime)
        {
            try
            {
                // Uses the one-time overload of EditDriveDataStartTime. EditSignalStartTime below
                // uses the two-time overload.
                UnitList.EditDriveDataStartTime(UnitType, UnitNo, in_dcStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号データ削除
        public void RemoveSignal(decimal in_dcStartTime)
        {
            try
            {
                UnitList.RemoveDriveData(UnitType, UnitNo, in_dcStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号の選択
        public void SelectSignal(decimal in_dcStartTime)
        {
            try
            {
                UnitList.SelectDriveData(UnitType, UnitNo, in_dcStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号コメント編集
        public void EditSignalComment(decimal in_dcStartTime)
        {
            try
            {
                UnitList.EditDriveComment(UnitType, UnitNo, in_dcStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // I/O Linkによる接続元ユニットの選択
        public void StartCreateLink(decimal in_dcStartTime)
        {
            try
            {
                // Output rows always report NG here.
                CMAException.ThrowMAException(MAWErrorCode.NG);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号の始点・終点位置取得
        public Point GetDrivePosition(decimal in_dcStartTime, DriveTimeTypes in_DriveTimeType)
        {
            Point tmp_PointRet = new Point();
            try
            {
                // 先頭のヘッダーエリア分だけ位置をずらす
                tmp_PointRet = uiSignalChart.GetDrivePosition(in_dcStartTime, in_DriveTimeType);
                // Chart coordinates are shifted right by the header column to become row
                // coordinates. For example, chart point (120, 10) with a 200 header becomes (320,
                // 10).
                tmp_PointRet.Offset(uiHeaderAreaColDef.Width.Value, 0.0);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }

            return tmp_PointRet;
        }

        // ヘッダーエリアで左クリック
        private void DragStartArea_PreviewMouseLeftButtonDown(object in_sender, MouseButtonEventArgs in_e)
        {
            try
            {
                // The press position is taken relative to the whole row, matching the coordinates
                // compared in the move handler.
                DragStart_MouseDownPos = in_e.GetPosition(this);	//座標取得
                DragStart_MouseDown = true;
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // ドラッグ開始
        private void DragStartArea_PreviewMouseMove(object in_sender, MouseEventArgs in_e)
        {
            DataObject tmp_DragData = null;

            try
            {
                // 左ボタンを押しながら移動し カーソルが移動した場合
                if (in_e.LeftButton == MouseButtonState.Pressed && DragStart_MouseDown == true &&
                    ((Math.Abs(in_e.GetPosition(this).X - DragStart_MouseDownPos.X) >= 5) ||
                     (Math.Abs(in_e.GetPosition(this).Y - DragStart_MouseDownPos.Y) >= 5)))
                {
                    // The flag is cleared first so that later move events cannot start a second
                    // drag.
                    DragStart_MouseDown = false;

                    // ドラッグ開始イベント
                    if (DragStart != null)
                    {
                        DragStart(this);
                    }

                    //ドラッグ&ドロップデータセット
                    tmp_DragData = new DataObject();
                    // The data is stored under the IUnitListItem type, and a drop target retrieves
                    // the row with that same key.
                    tmp_DragData.SetData(typeof(IUnitListItem), this);    // 個々のアイテムをドラッグデータに設定

                    // ドラッグ開始
                    DragDrop.DoDragDrop(this, tmp_DragData, DragDropEffects.Move);	// ドラッグ移動

                    // ドラッグ終了イベント
                    if (DragEnd != null)
                    {
                        // WPF's DoDragDrop blocks until the drop completes or is cancelled, so
                        // DragEnd fires after the drag has finished.
                        DragEnd(this);
                    }
                }
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // マウスがコントロールから出た
        private void DragStartArea_MouseLeave(object in_sender, MouseEventArgs in_e)
        {
            try
            {
                // Leaving the area clears the pressed flag, so a press followed by leaving and
                // re-entering with the button held does not start a drag.
                DragStart_MouseDown = false;	// LeftButtonDown中フラグクリア
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // ドロップ前移動可能判定
        public bool IsCanMoveSignal(decimal in_dcStartTime, decimal in_dcMovedStartTime)
        {
            // Stays false unless UnitList answers.
            bool tmp_bRet = false;
            try
            {
                // 入力条件の判定
                tmp_bRet = UnitList.IsCanMoveDrive(UnitType, UnitNo, in_dcStartTime, in_dcMovedStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }

            return tmp_bRet;
        }

        // 信号開始時間の編集
        public void EditSignalStartTime(decimal in_dcStartTime, decimal in_dcDefaultStartTime)
        {
            try
            {
                // Passes both the new time and the default start time to the two-time overload.
                UnitList.EditDriveDataStartTime(UnitType, UnitNo, in_dcStartTime, in_dcDefaultStartTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // タイマー編集
        public void EditTimer(CLinkCommandData in_SrcLinkCommandData, decimal in_dcStartTime, decimal in_dcDistance)
        {
            try
            {
                // 移動先のコマンドデータ
                CLinkCommandData tmp_clsDstCommandData = new CLinkCommandData();
                // The destination command is built from this row and the new start time. The
                // source command and distance are passed to UnitList unchanged.
                tmp_clsDstCommandData.UnitType = UnitType;
                tmp_clsDstCommandData.UnitNo = UnitNo;
                tmp_clsDstCommandData.StartTime = in_dcStartTime;

                // 編集
                UnitList.EditLinkTimer(in_SrcLinkCommandData, tmp_clsDstCommandData, in_dcDistance);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        #endregion

        // スクロール処理
        #region 外部のメゾット
        // スクロール-左移動
        public void ScrollTime_Left(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                // Scrolling is done by the list, which owns ViewStartTime; every row reads that
                // value back when its chart redraws.
                UnitList.ScrollTime_Left(in_ScrollMovement);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // スクロール-右移動
        public void ScrollTime_Right(UnitList.ScrollMovements in_ScrollMovement)
        {
            try
            {
                // Mirrors the left scroll, delegating to UnitList with the same movement size.
                UnitList.ScrollTime_Right(in_ScrollMovement);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }
        #endregion

        // 中央線の位置取得
        public double GetCenterLineYPosition(decimal in_dcTime)
        {
            double tmp_dbRet = 0.0;

            try
            {
                // The chart's Y position is returned as is, with no header offset, because the
                // header adds width only.
                tmp_dbRet = uiSignalChart.GetCenterLineYPosition(in_dcTime);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }

            return tmp_dbRet;
        }

        // 信号プレビュー表示
        public void ShowDrivePreview(CDriveDataBase in_DriveData, bool in_bBold, bool in_bBoldIsSelect = false)
        {
            try
            {
                // 引数チェック
                if (!(in_DriveData is CSignalData))
                {
                    // Only CSignalData is accepted for preview, and other drive data types give
                    // PARAM_ERR.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                uiSignalChart.ShowSignalPreview(in_DriveData as CSignalData, in_bBold, in_bBoldIsSelect);
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }

        // 信号プレビュー非表示
        public void HideDrivePreview()
        {
            try
            {
                // Hides whatever preview ShowDrivePreview last put on the chart.
                uiSignalChart.HideSignalPreview();
            }
            catch (Exception tmp_excp)
            {
                CMAException.ThrowException(tmp_excp);
            }
        }
    }
}
