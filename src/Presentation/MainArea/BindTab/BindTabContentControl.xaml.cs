/*
 * Builds and maintains six signal-binding lists and keeps them in step with the open project's
 * chart definition: input and output lists, each split into main system signals, time-chart units
 * and per-station servo signals. Project-change notifications from CData tear the lists down and
 * rebuild them. A device list is made from the IO module master table and the servo units, items
 * are created from master tables or unit definitions, each item's device and contact selection is
 * loaded from ChartDef, and duplicate bindings are flagged. User edits on an item become
 * before/after bind records handed to the undo/redo manager, while ChartDef events push changes
 * back into the items. A shared reference counter mutes item change handlers whenever the code
 * itself writes to items, and online status and monitor polls update the items' state and input
 * lamps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MAWorks.Data;
using MAWorks.Data.Command;
using MAWorks.Function;
using MAWorks.Function.Common;
using MAWorks.Function.Define;

namespace MAWorks.Presentation.MainArea.BindTab
{
    /// <summary>
    /// 信号設定モードタブページ内容
    /// </summary>
    public partial class BindTabContentControl : UserControl
    {
        /// <summary>
        /// 読み込み時の一度きりの初期化処理フラグ
        /// </summary>
        bool IsExecLoadedInit;

        /// <summary>
        /// 装置情報リスト
        /// </summary>
        List<BindDeviceInfo> DeviceInfoList;

        /// <summary>
        /// Bind系のイベントを停止する参照カウンタ(複数箇所特定箇所の処理中にイベントらせないため)
        /// 0なら通常とおり
        /// </summary>
        int _StopBindEventReferenceCount;

        /// <summary>
        /// タイムチャートデータ定義
        /// </summary>
        CChartDef ChartDef
        {
            // Reads the project from the CData singleton on every access rather than caching it,
            // so after a project switch it yields the new project's chart definition; with no
            // project open it raises the NG error instead of returning null.
            get
            {
                if (CData.GetInstance().ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                return CData.GetInstance().ProjectData.ChartDef;
            }
        }

        /// <summary>
        /// Bind系のイベントを停止する
        /// true:停止, false:再開
        /// </summary>
        private bool StopBindEvent
        {
            get
            {
                // Events count as stopped while at least one caller holds the counter above zero,
                // so nested muted sections stay muted until the outermost one releases its hold.
                return (_StopBindEventReferenceCount > 0);
            }
            set
            {
                // Assigning false releases one hold and assigning true adds one, so callers pair
                // them, true at the start of a try and false in its finally. Example:
                // ChartDef_ModifyBindInfo raises the count from 0 to 1, an item event fired during
                // SelectDevice sees true and returns, and the finally brings the count back to 0.
                if (value == false)
                {
                    _StopBindEventReferenceCount--;
                }
                else
                {
                    _StopBindEventReferenceCount++;
                }
                // An unmatched release would push the count below zero; clamping at zero keeps
                // that earlier release from cancelling a later hold.
                if (_StopBindEventReferenceCount < 0)
                {
                    _StopBindEventReferenceCount = 0;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BindTabContentControl()
        {
            // InitializeComponent must run first, because the named panels and scroll viewers used
            // by every other method are created by it.
            InitializeComponent();
            // The control starts unmuted with an empty device list; the real device list is built
            // only when a project is available in ProjectDataChanged.
            IsExecLoadedInit = false;
            DeviceInfoList = new List<BindDeviceInfo>();
            _StopBindEventReferenceCount = 0;
        }

        /// <summary>
        /// UserControlの読み込み完了時に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BindTabContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //1度きりの初期化を行う
                if (IsExecLoadedInit == true)
                {
                    return;
                }
                IsExecLoadedInit = true;

                CFunctionManager functionMng = CFunctionManager.GetInstance();
                //ステータス変更通知
                functionMng.StatusChanged += BindTabContentControl_StatusChanged;

                // Both project notifications are needed: the pre-change one detaches from the
                // outgoing chart definition and clears the lists, the post-change one rebuilds the
                // lists and attaches to the new chart definition.
                CData dataObj = CData.GetInstance();
                //プロジェクトデータ変更前通知
                dataObj.PreProjectDataChange += BindTabContentControl_PreProjectDataChange;
                //プロジェクトデータ変更後通知
                dataObj.ProjectDataChanged += BindTabContentControl_ProjectDataChanged;

                //モニタ要求通知
                functionMng.MonitorRequest += BindTabContentControl_MonitorRequest;

                //読み込み前に開かれたプロジェクトの信号リストを作成
                if (dataObj.ProjectData != null)
                {
                    // A project opened before this control loaded raised no ProjectDataChanged
                    // that reached this control, so the handler is replayed directly with the
                    // current project to build the lists and attach the chart events.
                    BindTabContentControl_ProjectDataChanged(dataObj, dataObj.ProjectData);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are routed through CMAException.ThrowException, the same pattern
                // every method in this control follows.
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ステータス変更通知
        /// </summary>
        /// <param name="in_Sender">機能マネージャー</param>
        /// <param name="in_oldValue">変更前のステータス</param>
        private void BindTabContentControl_StatusChanged(object in_Sender, int in_oldValue)
        {
            try
            {
                //オンライン再生が有効になった時、入力信号のボタン・ランプを無効化する
                //オンライン再生が無効になった時、入力信号のボタン・ランプを有効化する

                CFunctionManager functionMng = CFunctionManager.GetInstance();
                // Only acts when CompareStatus returns true for the previous status and the Online
                // flag; in that case the current Online flag, read after the change, decides the
                // value pushed to every list.
                if (functionMng.CompareStatus(in_oldValue, (int)StatusValue.Online) == true)
                {
                    if (functionMng.GetStatus(StatusValue.Online) == true)
                    {
                        // Passing true marks every item online; each item's IsOnline setter
                        // decides what that means for its own controls.
                        SetOnlineStatusAll(true);
                    }
                    else
                    {
                        SetOnlineStatusAll(false);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// すべての信号一覧の入力信号出力信号Online状態設定
        /// </summary>
        /// <param name="in_bOnline">true:Online, false:Offline</param>
        private void SetOnlineStatusAll(bool in_bOnline)
        {
            try
            {
                // The same flag is applied to all six panels, output lists included, so every item
                // sees the same online state.
                SetOnlineStatus(in_bOnline, uiInputSignalList_Main);
                SetOnlineStatus(in_bOnline, uiInputSignalList_TimeChart);
                SetOnlineStatus(in_bOnline, uiInputSignalList_Servo);

                SetOnlineStatus(in_bOnline, uiOutputSignalList_Main);
                SetOnlineStatus(in_bOnline, uiOutputSignalList_TimeChart);
                SetOnlineStatus(in_bOnline, uiOutputSignalList_Servo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 信号一覧の入力信号出力信号Onlin状態設定
        /// </summary>
        /// <param name="in_bOnline">true:Online, false:Offline</param>
        /// <param name="in_SignalList">信号一覧</param>
        private void SetOnlineStatus(bool in_bOnline, Panel in_SignalList)
        {
            try
            {
                ISignalListItem signalItem;
                // Children that do not implement ISignalListItem are skipped, so any other element
                // placed in a panel is left untouched.
                foreach (UIElement obj in in_SignalList.Children)
                {
                    signalItem = obj as ISignalListItem;
                    if (signalItem != null)
                    {
                        signalItem.IsOnline = in_bOnline;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// プロジェクトデータ変更前通知
        /// </summary>
        /// <param name="in_sender">プロジェクトデータ</param>
        /// <param name="in_PrjData">変更前のプロジェクトデータ(新規作成の場合null)</param>
        private void BindTabContentControl_PreProjectDataChange(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                // Muted for the whole teardown; the finally releases the hold even when the method
                // returns early for a null project, keeping the counter balanced.
                StopBindEvent = true;
                // With no previous project there is nothing to detach or clear, so the method
                // returns before touching ChartDef.
                if (in_PrjData == null)
                {
                    return;
                }

                // ChartDef reads CData's current project, so this detach relies on CData still
                // holding the outgoing project when the pre-change notification fires; otherwise
                // the old chart definition would keep these handlers attached and keep triggering
                // rebuilds.
                ChartDef.AppendUnitDef -= ChartDef_AppendUnitDef;
                ChartDef.ModifyUnitDefInfo -= ChartDef_ModifyUnitDefInfo;
                ChartDef.RemovedUnitDef -= ChartDef_RemovedUnitDef;
                ChartDef.ModifyBindInfo -= ChartDef_ModifyBindInfo;

                // Clearing also detaches every item's handlers, leaving the six panels empty until
                // ProjectDataChanged rebuilds them.
                ClearAllSignalList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// プロジェクトデータ変更後通知
        /// </summary>
        /// <param name="in_sender">プロジェクトデータ</param>
        /// <param name="in_PrjData">変更後のプロジェクトデータ(新規作成の場合null)</param>
        private void BindTabContentControl_ProjectDataChanged(object in_sender, CProjectData in_PrjData)
        {
            try
            {
                // Held through the rebuild so the selection writes made while items are filled in
                // are not handled as user edits.
                StopBindEvent = true;

                // All four scroll viewers return to the top-left corner so the new project's lists
                // are not shown at the previous project's scroll offset; this runs even when the
                // new project is null.
                uiScrollViewer_Main_In.ScrollToTop();
                uiScrollViewer_Main_In.ScrollToLeftEnd();
                uiScrollViewer_Main_Out.ScrollToTop();
                uiScrollViewer_Main_Out.ScrollToLeftEnd();

                uiScrollViewer_InputSignal.ScrollToTop();
                uiScrollViewer_InputSignal.ScrollToLeftEnd();
                uiScrollViewer_OutputSignal.ScrollToTop();
                uiScrollViewer_OutputSignal.ScrollToLeftEnd();

                // For a null project the lists stay empty as the pre-change handler left them, and
                // no chart events are attached.
                if (in_PrjData == null)
                {
                    return;
                }

                // The order matters: the device list must exist before items are made because each
                // new item copies DeviceInfoList, selections must be loaded from ChartDef before
                // the overlap check reads them, and the chart events are attached only after the
                // lists are complete.
                DeviceInfoList = MakeDeviceList();

                MakeAllSignalList();
                UpdateAllSignalList();
                CheckOverrapBindDef_All();

                // These four subscriptions mirror the four removed in the pre-change handler;
                // keeping the pair symmetric means repeated project switches never leave a second
                // subscription behind.
                ChartDef.AppendUnitDef += ChartDef_AppendUnitDef;
                ChartDef.ModifyUnitDefInfo += ChartDef_ModifyUnitDefInfo;
                ChartDef.RemovedUnitDef += ChartDef_RemovedUnitDef;
                ChartDef.ModifyBindInfo += ChartDef_ModifyBindInfo;

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// 信号一覧表示更新
        /// </summary>
        /// <param name="in_UnitType">ユニット種別</param>
        private void UpdateSignalListByUnitType(UnitTypes in_UnitType)
        {
            try
            {
                StopBindEvent = true;
                // Only the lists affected by the unit type are rebuilt. A servo unit changes the
                // device list, because servo IO modules expand per servo station, and the servo
                // rows. Input and output units each own one time-chart list, and any other unit
                // type rebuilds nothing but still reaches the overlap check.
                switch (in_UnitType)
                {
                    case UnitTypes.ServoUnit:
                        //サーボ一覧更新
                        UpdateDeviceList();
                        MakeServoSignalList();
                        UpdateServoSignalList();
                        break;
                    case UnitTypes.InputUnit:
                        //入力信号一覧更新
                        MakeTimeChartSignalList_In();
                        // Rebuilding before updating means the new rows start empty and then
                        // receive their stored bindings from ChartDef.
                        UpdateTimeChartSignalList_In();
                        break;
                    case UnitTypes.OutputUnit:
                        //出力信号一覧更新
                        MakeTimeChartSignalList_Out();
                        UpdateTimeChartSignalList_Out();
                        break;
                }
                // Overlap flags are recomputed for all six lists, since a rebuilt list can change
                // which selections collide with items in the other lists of the same direction.
                CheckOverrapBindDef_All();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// タイムチャートユニット定義追加
        /// </summary>
        /// <param name="in_nRowNo">行番号</param>
        /// <param name="in_NewUnitDef">ユニット定義</param>
        private void ChartDef_AppendUnitDef(int in_nRowNo, CUnitDefBase in_NewUnitDef)
        {
            try
            {
                // Adding, modifying and removing a unit all go through UpdateSignalListByUnitType,
                // which rebuilds from ChartDef's current unit list, so the row number argument is
                // not needed.
                UpdateSignalListByUnitType(in_NewUnitDef.UnitType);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャートユニット定義設定
        /// </summary>
        /// <param name="in_nRowNo">行番号</param>
        /// <param name="in_UnitDef">ユニット定義</param>
        private void ChartDef_ModifyUnitDefInfo(int in_nRowNo, CUnitDefBase in_UnitDef)
        {
            try
            {
                // Time-chart items use the unit name as their signal ID, so a modified unit is
                // handled by rebuilding its whole list rather than by editing a single item.
                UpdateSignalListByUnitType(in_UnitDef.UnitType);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャートユニット定義削除
        /// </summary>
        /// <param name="in_nRowNo">行番号</param>
        /// <param name="in_UnitDef">ユニット定義</param>
        private void ChartDef_RemovedUnitDef(int in_nRowNo, CUnitDefBase in_UnitDef)
        {
            try
            {
                // The rebuild reads ChartDef.UnitDefList as it stands when this event fires, so
                // the list reflects whatever units remain at that point.
                UpdateSignalListByUnitType(in_UnitDef.UnitType);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 信号バインド情報編集
        /// </summary>
        /// <param name="in_Input">true:入力信号, false:出力信号</param>
        /// <param name="in_BindInfo">バインド情報</param>
        private void ChartDef_ModifyBindInfo(bool in_Input, CBindInfo in_BindInfo)
        {
            try
            {
                // If the SelectDevice and SelectSignalNo writes below raise the item's change
                // events, the muted handlers return without calling UpdateBindInfo, so a change
                // coming from the chart definition does not register another undo entry.
                StopBindEvent = true;

                // The bind info's signal type and sub ID decide which of the three panels of that
                // direction is searched; a bind info without a matching item raises the NG error.
                ISignalListItem signalListItem = GetSignalListItem(in_Input, in_BindInfo.SignalType, in_BindInfo.SignalId, in_BindInfo.SignalSubId);
                if (signalListItem == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }
                // Device first, then contact number: every update method in this control writes a
                // selection in this order.
                signalListItem.SelectDevice(in_BindInfo.ModuleId, in_BindInfo.StationNo);
                signalListItem.SelectSignalNo = in_BindInfo.SignalNo;

                // A changed binding can create or remove a collision with any other row, so every
                // list is rechecked, not just the edited one.
                CheckOverrapBindDef_All();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// 信号一覧を取得
        /// </summary>
        /// <param name="in_Input">true:入力信号, false: 出力信号</param>
        /// <param name="in_SignalType">信号タイプ</param>
        /// <param name="in_strSignalId">信号ID</param>
        /// <param name="in_strSignalSubId">信号サブID</param>
        /// <returns>信号一覧</returns>
        private ISignalListItem GetSignalListItem(bool in_Input, MAWorks.Data.SignalTypes in_SignalType, string in_strSignalId, string in_strSignalSubId)
        {
            ISignalListItem signalListItem = null;
            Panel signalList = null;

            try
            {
                // Routing rule: System signals with a null or empty sub ID live in the main list,
                // System signals with a sub ID, which is the servo station number, in the servo
                // list, and Chart signals in the time-chart list; the input flag picks the input
                // or output panel. Any other signal type leaves signalList null and raises the NG
                // error.
                if (in_Input == true)
                {
                    if (in_SignalType == SignalTypes.System)
                    {
                        if (in_strSignalSubId == null || in_strSignalSubId == "")
                        {
                            signalList = uiInputSignalList_Main;
                        }
                        else
                        {
                            signalList = uiInputSignalList_Servo;
                        }
                    }
                    else if (in_SignalType == SignalTypes.Chart)
                    {
                        signalList = uiInputSignalList_TimeChart;
                    }
                }
                else
                {
                    if (in_SignalType == SignalTypes.System)
                    {
                        if (in_strSignalSubId == null || in_strSignalSubId == "")
                        {
                            signalList = uiOutputSignalList_Main;
                        }
                        else
                        {
                            signalList = uiOutputSignalList_Servo;
                        }
                    }
                    else if (in_SignalType == SignalTypes.Chart)
                    {
                        signalList = uiOutputSignalList_TimeChart;
                    }
                }

                if (signalList == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                ISignalListItem item;
                // Returns the first item whose signal ID and sub ID both equal the arguments, or
                // null when none match. Example: an input System signal with sub ID "3" is
                // searched only in the servo input panel and matches the row created for station
                // 3. The comparison is plain string equality, so a null sub ID does not match an
                // item whose sub ID is empty.
                foreach (UIElement obj in signalList.Children)
                {
                    item = obj as ISignalListItem;
                    if (item.SignalId != in_strSignalId || item.SignalSubId != in_strSignalSubId)
                    {
                        //IDが違う
                        continue;
                    }
                    signalListItem = item;
                    break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            // Callers decide what a null result means: ChartDef_ModifyBindInfo treats it as an
            // error, while the monitor handler simply skips that entry.
            return signalListItem;
        }

        /// <summary>
        /// 信号一覧の表示クリア
        /// </summary>
        private void ClearAllSignalList()
        {
            try
            {
                // All six panels are cleared through the per-list methods, so every item has its
                // handlers detached before it is removed.
                ClearMainSignalList();
                ClearTimeChartSignalList();
                ClearServoSignalList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン信号一覧の表示クリア
        /// </summary>
        private void ClearMainSignalList()
        {
            try
            {
                ClearMainSignalList_In();
                ClearMainSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン入力信号一覧の表示クリア
        /// </summary>
        private void ClearMainSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                // Handlers are detached before the panel is emptied; otherwise removed items would
                // keep references to this control's handlers and could still call them after
                // leaving the panel.
                foreach (UIElement obj in uiInputSignalList_Main.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                    }
                }
                uiInputSignalList_Main.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン出力信号一覧の表示クリア
        /// </summary>
        private void ClearMainSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                // Output items also carry SendSignal, so three handlers are detached here, where
                // input items have two.
                foreach (UIElement obj in uiOutputSignalList_Main.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                        item.SendSignal -= OutputSignalListItem_SendSignalButtonClick;
                    }
                }
                uiOutputSignalList_Main.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート信号一覧の表示クリア
        /// </summary>
        private void ClearTimeChartSignalList()
        {
            try
            {
                ClearTimeChartSignalList_In();
                ClearTimeChartSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート入力信号一覧の表示クリア
        /// </summary>
        private void ClearTimeChartSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                // Same detach-then-clear pattern as the main lists, applied to the time-chart
                // input panel.
                foreach (UIElement obj in uiInputSignalList_TimeChart.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                    }
                }
                uiInputSignalList_TimeChart.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート出力信号一覧の表示クリア
        /// </summary>
        private void ClearTimeChartSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                // Time-chart output items need their SendSignal handler detached as well, as in
                // the main output list.
                foreach (UIElement obj in uiOutputSignalList_TimeChart.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                        item.SendSignal -= OutputSignalListItem_SendSignalButtonClick;
                    }
                }
                uiOutputSignalList_TimeChart.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ信号一覧の表示クリア
        /// </summary>
        private void ClearServoSignalList()
        {
            try
            {
                ClearServoSignalList_In();
                ClearServoSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ入力信号一覧の表示クリア
        /// </summary>
        private void ClearServoSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                // Servo input rows are cleared the same way; MakeServoSignalList_In calls this
                // before adding rows so a rebuild never duplicates them.
                foreach (UIElement obj in uiInputSignalList_Servo.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                    }
                }
                uiInputSignalList_Servo.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ出力信号一覧の表示クリア
        /// </summary>
        private void ClearServoSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                // Servo output rows detach all three handlers before the panel is emptied.
                foreach (UIElement obj in uiOutputSignalList_Servo.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        //イベント停止
                        item.DeviceChanged -= SignalListItem_DeviceChanged;
                        item.SignalNoChanged -= SignalListItem_SignalNoChanged;
                        item.SendSignal -= OutputSignalListItem_SendSignalButtonClick;
                    }
                }
                uiOutputSignalList_Servo.Children.Clear();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 装置表示名(t05)を取得
        /// </summary>
        /// <param name="in_strDeviceName">装置表示名(t10)</param>
        /// <param name="in_nStationNo">局番</param>
        /// <returns>装置表示名(t05)</returns>
        private string GetDeviceDispName(string in_strDeviceName, int in_nStationNo)
        {
            string strDeviceDispName = "";
            try
            {
                // The master Display value is used as a composite format string with the station
                // number as argument {0}; a Display without {0} comes back unchanged, and a
                // malformed format raises FormatException, which goes to ThrowException.
                strDeviceDispName = string.Format(in_strDeviceName, in_nStationNo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return strDeviceDispName;
        }

        /// <summary>
        /// サーボ装置表示名(t05)を取得
        /// </summary>
        /// <param name="in_strDeviceName">装置表示名(t05)</param>
        /// <param name="in_nStationNo">局番</param>
        /// <returns>サーボ装置表示名(t05)</returns>
        private string GetServoDeviceDispName(string in_strDeviceName, int in_nStationNo)
        {
            string strDeviceDispName = "";
            try
            {
                // Formats exactly like GetDeviceDispName; MakeDeviceList uses this one for the
                // servo IO rows, whose argument is a servo station number instead of a fixed 1 to
                // 4.
                strDeviceDispName = string.Format(in_strDeviceName, in_nStationNo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return strDeviceDispName;
        }

        /// <summary>
        /// 装置リスト更新
        /// </summary>
        private void UpdateDeviceList()
        {
            try
            {
                // Replaces the shared DeviceInfoList and pushes it into every existing item of all
                // six lists, so existing items offer the same devices that newly created items
                // get.
                DeviceInfoList = MakeDeviceList();
                //各コンボボックスに反映
                SetDeviceList(DeviceInfoList);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 装置リストの作成
        /// </summary>
        /// <returns>装置リスト</returns>
        private List<BindDeviceInfo> MakeDeviceList()
        {
            List<BindDeviceInfo> deviceInfoList = null;

            try
            {
                // Result order: every non-servo IO module expanded to stations 1 to 4, followed by
                // every servo IO module expanded to each servo station in use. Example: two
                // non-servo modules, one servo IO module and servo units at stations 3 and 1 with
                // servo IO enabled give 2 x 4 + 1 x 2 = 10 entries, the last two for stations 1
                // then 3.
                deviceInfoList = new List<BindDeviceInfo>();

                //IO部IDマスタ
                DataTable IOModuleMst = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.IOModule, null);
                {
                    //サーボIO無効のIDを検索(CN1～CN4を追加)
                    DataRow[] rows = IOModuleMst.Select("IsServoIO='false'");
                    // Each master row yields four entries with the same ID and signal counts,
                    // differing only in station number and display name.
                    BindDeviceInfo deviceInfo;
                    foreach (DataRow dr in rows)
                    {
                        for (int no = 1; no <= 4; no++)
                        {
                            deviceInfo = new BindDeviceInfo();
                            deviceInfo.DeviceID = dr["ID"] as string;
                            deviceInfo.DeviceDispName = GetDeviceDispName(dr["Display"] as string, no);
                            deviceInfo.StationNo = no;
                            // These unboxing casts require the InputSignalMax and OutputSignalMax
                            // columns to hold uint values; any other stored type raises
                            // InvalidCastException.
                            deviceInfo.InputSignalNum = (uint)dr["InputSignalMax"];
                            deviceInfo.OutputSignalNum = (uint)dr["OutputSignalMax"];
                            deviceInfoList.Add(deviceInfo);
                        }
                    }
                }

                //サーボで設定されている軸一覧を取得
                List<int> servoList = new List<int>();
                {
                    CServoUnitDef servoUnitDef;
                    // Only servo unit definitions with IsUseServoIO set contribute a station, and
                    // sorting puts the servo IO entries in ascending station order. Duplicate
                    // station numbers are kept, so two such servo units on one station produce two
                    // entries with the same station.
                    foreach (CUnitDefBase unitDef in ChartDef.UnitDefList)
                    {
                        servoUnitDef = unitDef as CServoUnitDef;
                        if (servoUnitDef != null && servoUnitDef.IsUseServoIO == true)
                        {
                            servoList.Add(servoUnitDef.StationNo);
                        }
                    }
                    servoList.Sort();
                }

                {
                    //サーボIO有効のIDを検索(サーボ局番毎に展開される)
                    DataRow[] rows = IOModuleMst.Select("IsServoIO='true'");
                    BindDeviceInfo deviceInfo;
                    foreach (DataRow dr in rows)
                    {
                        // An empty servo list yields no servo IO entries, so servo IO modules
                        // appear as devices only once a servo unit uses servo IO.
                        foreach (int no in servoList)
                        {
                            deviceInfo = new BindDeviceInfo();
                            deviceInfo.DeviceID = dr["ID"] as string;
                            deviceInfo.DeviceDispName = GetServoDeviceDispName(dr["Display"] as string, no);
                            deviceInfo.StationNo = no;
                            deviceInfo.InputSignalNum = (uint)dr["InputSignalMax"];
                            deviceInfo.OutputSignalNum = (uint)dr["OutputSignalMax"];
                            deviceInfoList.Add(deviceInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return deviceInfoList;
        }

        /// <summary>
        /// 装置リストを各コンボボックスに反映
        /// </summary>
        /// <param name="in_DeviceList">装置リスト</param>
        private void SetDeviceList(List<BindDeviceInfo> in_DeviceList)
        {
            try
            {
                // Covers the same six panels as SetOnlineStatusAll and the clear and make methods.
                SetDeviceList(in_DeviceList, uiInputSignalList_Main);
                SetDeviceList(in_DeviceList, uiOutputSignalList_Main);
                SetDeviceList(in_DeviceList, uiInputSignalList_TimeChart);
                SetDeviceList(in_DeviceList, uiOutputSignalList_TimeChart);
                SetDeviceList(in_DeviceList, uiInputSignalList_Servo);
                SetDeviceList(in_DeviceList, uiOutputSignalList_Servo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 装置リストを信号一覧に反映
        /// </summary>
        /// <param name="in_DeviceList">装置リスト</param>
        /// <param name="in_SignalList">信号一覧</param>
        private void SetDeviceList(List<BindDeviceInfo> in_DeviceList, Panel in_SignalList)
        {
            try
            {
                ISignalListItem signalItem;
                foreach (UIElement obj in in_SignalList.Children)
                {
                    signalItem = obj as ISignalListItem;
                    if (signalItem != null)
                    {
                        // Each item receives the same list instance; the item's SetDeviceInfo
                        // decides how the devices are offered.
                        signalItem.SetDeviceInfo(in_DeviceList);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 全信号一覧を作成
        /// </summary>
        private void MakeAllSignalList()
        {
            try
            {
                // Each make method clears its own panel first, so calling this again rebuilds
                // rather than appends. Items are created with the current DeviceInfoList but
                // without a selection; UpdateAllSignalList loads the selections afterwards.
                MakeMainSignalList();
                MakeTimeChartSignalList();
                MakeServoSignalList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン信号一覧を作成
        /// </summary>
        private void MakeMainSignalList()
        {
            try
            {
                MakeMainSignalList_In();
                MakeMainSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン入力信号一覧を作成
        /// </summary>
        private void MakeMainSignalList_In()
        {
            try
            {
                ClearMainSignalList_In();

                // Input and output main lists come from the same SystemSignal master table, split
                // by IsInputSignal and ordered by the Order column; a null table is treated as an
                // error.
                DataTable table = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.SystemSignal, null);
                if (table == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                DataRow[] rows = table.Select("IsInputSignal='true'", "Order");
                InputSignalListItem item;
                foreach (DataRow dr in rows)
                {
                    // An empty sub ID marks a main system row; GetSignalListItem routes System
                    // signals with an empty sub ID to this panel.
                    item = new InputSignalListItem();
                    item.SignalType = SignalTypes.System;
                    item.SignalId = dr["ID"] as string;
                    item.SignalSubId = "";
                    item.SignalName = dr["Display"] as string;
                    item.IsBoldSignalName = true;
                    item.SignalToolTip = dr["Tooltip"] as string;
                    // The item takes the device list current at creation, which is why
                    // ProjectDataChanged builds DeviceInfoList before any make method runs.
                    item.SetDeviceInfo(DeviceInfoList);

                    //イベント登録
                    item.DeviceChanged += SignalListItem_DeviceChanged;
                    item.SignalNoChanged += SignalListItem_SignalNoChanged;

                    uiInputSignalList_Main.Children.Add(item);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン出力信号一覧を作成
        /// </summary>
        private void MakeMainSignalList_Out()
        {
            try
            {
                ClearMainSignalList_Out();

                DataTable table = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.SystemSignal, null);
                if (table == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                DataRow[] rows = table.Select("IsInputSignal='false'", "Order");
                OutputSignalListItem item;
                foreach (DataRow dr in rows)
                {
                    item = new OutputSignalListItem();
                    item.SignalType = SignalTypes.System;
                    item.SignalId = dr["ID"] as string;
                    item.SignalSubId = "";
                    item.SignalName = dr["Display"] as string;
                    item.IsBoldSignalName = true;
                    item.SignalToolTip = dr["Tooltip"] as string;
                    item.SetDeviceInfo(DeviceInfoList);

                    //イベント登録
                    item.DeviceChanged += SignalListItem_DeviceChanged;
                    item.SignalNoChanged += SignalListItem_SignalNoChanged;
                    // Output rows additionally forward their on/off button to
                    // OutputSignalListItem_SendSignalButtonClick, which is detached again in
                    // ClearMainSignalList_Out.
                    item.SendSignal += OutputSignalListItem_SendSignalButtonClick;

                    uiOutputSignalList_Main.Children.Add(item);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート信号一覧を作成
        /// </summary>
        private void MakeTimeChartSignalList()
        {
            try
            {
                MakeTimeChartSignalList_In();
                // Input and output time-chart lists are built independently from the same unit
                // list, filtered by unit type.
                MakeTimeChartSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// ユニット定義の比較関数(ユニット番号で比較)
        /// </summary>
        /// <param name="x">比較対象1</param>
        /// <param name="y">比較対象2</param>
        /// <returns>x &lt; y の場合には負。x と y が等しい場合には 0。x &gt; y の場合には正</returns>
        private int ComparisonUnitDef_UnitNo(CUnitDefBase x, CUnitDefBase y)
        {
            // Sorts ascending by unit number. Example: units numbered 7, 2 and 5 come out as 2, 5,
            // 7.
            return x.UnitNo - y.UnitNo;
        }
        /// <summary>
        /// タイムチャート入力信号一覧を作成
        /// </summary>
        private void MakeTimeChartSignalList_In()
        {
            try
            {
                ClearTimeChartSignalList_In();

                //InputUnitのユニット定義だけ収集する
                List<CUnitDefBase> unitDefList = new List<CUnitDefBase>();
                // Only InputUnit definitions are taken; their position in ChartDef does not matter
                // because the list is sorted by unit number before items are made.
                for (int lpx = 0; lpx < ChartDef.UnitDefList.Count; lpx++)
                {
                    if (ChartDef.UnitDefList[lpx].UnitType == UnitTypes.InputUnit)
                    {
                        unitDefList.Add(ChartDef.UnitDefList[lpx]);
                    }
                }
                //ユニット番号でソートする
                unitDefList.Sort(ComparisonUnitDef_UnitNo);

                CUnitDefBase unitDef;
                for (int lpx = 0; lpx < unitDefList.Count; lpx++)
                {
                    InputSignalListItem item = new InputSignalListItem();
                    unitDef = unitDefList[lpx];
                    item.SignalType = SignalTypes.Chart;
                    // The unit name serves as signal ID, display name and tooltip, so
                    // GetSignalListItem and the time-chart bind lookups find a row by unit name.
                    item.SignalId = unitDef.UnitName;
                    item.SignalSubId = "";
                    item.SignalName = unitDef.UnitName;
                    item.SignalToolTip = unitDef.UnitName;
                    item.SetDeviceInfo(DeviceInfoList);

                    //イベント登録
                    item.DeviceChanged += SignalListItem_DeviceChanged;
                    item.SignalNoChanged += SignalListItem_SignalNoChanged;

                    uiInputSignalList_TimeChart.Children.Add(item);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート出力信号一覧を作成
        /// </summary>
        private void MakeTimeChartSignalList_Out()
        {
            try
            {
                ClearTimeChartSignalList_Out();

                //OutputUnitのユニット定義だけ収集する
                List<CUnitDefBase> unitDefList = new List<CUnitDefBase>();
                for (int lpx = 0; lpx < ChartDef.UnitDefList.Count; lpx++)
                {
                    // Only OutputUnit definitions are collected here, mirroring the input list.
                    if (ChartDef.UnitDefList[lpx].UnitType == UnitTypes.OutputUnit)
                    {
                        unitDefList.Add(ChartDef.UnitDefList[lpx]);
                    }
                }
                //ユニット番号でソートする
                unitDefList.Sort(ComparisonUnitDef_UnitNo);

                CUnitDefBase unitDef;
                for (int lpx = 0; lpx < unitDefList.Count; lpx++)
                {
                    OutputSignalListItem item = new OutputSignalListItem();
                    unitDef = unitDefList[lpx];
                    item.SignalType = SignalTypes.Chart;
                    item.SignalId = unitDef.UnitName;
                    item.SignalSubId = "";
                    item.SignalName = unitDef.UnitName;
                    item.SignalToolTip = unitDef.UnitName;
                    item.SetDeviceInfo(DeviceInfoList);

                    //イベント登録
                    item.DeviceChanged += SignalListItem_DeviceChanged;
                    // Time-chart output rows get the same three handlers as main output rows.
                    item.SignalNoChanged += SignalListItem_SignalNoChanged;
                    item.SendSignal += OutputSignalListItem_SendSignalButtonClick;

                    uiOutputSignalList_TimeChart.Children.Add(item);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ信号一覧を作成
        /// </summary>
        private void MakeServoSignalList()
        {
            try
            {
                MakeServoSignalList_In();
                MakeServoSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボユニット定義の比較関数(局番で比較)
        /// </summary>
        /// <param name="x">比較対象1</param>
        /// <param name="y">比較対象2</param>
        /// <returns>x &lt; y の場合には負。x と y が等しい場合には 0。x &gt; y の場合には正</returns>
        private int ComparisonServoUnitDef_StationNo(CServoUnitDef x, CServoUnitDef y)
        {
            // Sorts servo units ascending by station number, giving the servo lists one contiguous
            // block of rows per station.
            return x.StationNo - y.StationNo;
        }
        /// <summary>
        /// 軸信号名を取得
        /// </summary>
        /// <param name="in_strSignalName">名称</param>
        /// <param name="in_nStationNo">局番</param>
        /// <returns>名称</returns>
        private string GetAxisSignalName(string in_strSignalName, int in_nStationNo)
        {
            string strSignalName = "";
            try
            {
                // The {1,0:00} item pads the station to two digits with zero alignment width.
                // Example: base name N with station 3 gives "N ST03", and station 12 gives "N
                // ST12".
                strSignalName = string.Format("{0} ST{1,0:00}", in_strSignalName, in_nStationNo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return strSignalName;
        }

        /// <summary>
        /// サーボ入力信号一覧を作成
        /// </summary>
        private void MakeServoSignalList_In()
        {
            try
            {
                ClearServoSignalList_In();

                //サーボユニットはサーボ局毎に収集する
                List<CServoUnitDef> servoUnitDefList = new List<CServoUnitDef>();
                // Rows come from the ServoSignal master table; unlike MakeDeviceList, every servo
                // unit definition counts here, whether or not IsUseServoIO is set.
                DataTable servoSignal = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoSignal, null);
                if (servoSignal == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                DataRow[] rows = servoSignal.Select("IsInputSignal='true'", "Order");
                CServoUnitDef servoUnitDef;
                for (int lpx = 0; lpx < ChartDef.UnitDefList.Count; lpx++)
                {
                    servoUnitDef = ChartDef.UnitDefList[lpx] as CServoUnitDef;
                    if (servoUnitDef != null)
                    {
                        servoUnitDefList.Add(servoUnitDef);
                    }
                }
                //局番でソートする
                servoUnitDefList.Sort(ComparisonServoUnitDef_StationNo);

                InputSignalListItem item;
                // Items are grouped by station, each group repeating every input row of the master
                // table in Order sequence. Example: servo units at stations 2 and 1 with three
                // input rows give six items, the three for station 1 first.
                for (int lpx = 0; lpx < servoUnitDefList.Count; lpx++)
                {
                    foreach (DataRow dr in rows)
                    {
                        item = new InputSignalListItem();
                        servoUnitDef = servoUnitDefList[lpx];
                        item.SignalType = SignalTypes.System;
                        item.SignalId = dr["ID"] as string;
                        // The station number as a string becomes the sub ID;
                        // UpdateServoSignalListitem parses it back, and GetSignalListItem uses the
                        // non-empty sub ID to route to this panel.
                        item.SignalSubId = servoUnitDef.StationNo.ToString();
                        item.SignalName = GetAxisSignalName(dr["DisplayBase"] as string, servoUnitDef.StationNo);
                        item.IsBoldSignalName = true;
                        // TooltipBase is formatted with the station number as argument {0}, in the
                        // same way the device display names are built.
                        item.SignalToolTip = string.Format(dr["TooltipBase"] as string, servoUnitDef.StationNo);
                        item.SetDeviceInfo(DeviceInfoList);

                        //イベント登録
                        item.DeviceChanged += SignalListItem_DeviceChanged;
                        item.SignalNoChanged += SignalListItem_SignalNoChanged;

                        uiInputSignalList_Servo.Children.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ出力信号一覧を作成
        /// </summary>
        private void MakeServoSignalList_Out()
        {
            try
            {
                ClearServoSignalList_Out();

                //サーボユニットはサーボ局毎に収集する
                List<CServoUnitDef> servoUnitDefList = new List<CServoUnitDef>();
                DataTable servoSignal = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoSignal, null);
                if (servoSignal == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.NG);
                }

                // Output servo rows use the same table with IsInputSignal false and the same
                // station grouping as the input rows.
                DataRow[] rows = servoSignal.Select("IsInputSignal='false'", "Order");
                CServoUnitDef servoUnitDef;
                for (int lpx = 0; lpx < ChartDef.UnitDefList.Count; lpx++)
                {
                    servoUnitDef = ChartDef.UnitDefList[lpx] as CServoUnitDef;
                    if (servoUnitDef != null)
                    {
                        servoUnitDefList.Add(servoUnitDef);
                    }
                }
                //局番でソートする
                servoUnitDefList.Sort(ComparisonServoUnitDef_StationNo);

                OutputSignalListItem item;
                for (int lpx = 0; lpx < servoUnitDefList.Count; lpx++)
                {
                    foreach (DataRow dr in rows)
                    {
                        item = new OutputSignalListItem();
                        servoUnitDef = servoUnitDefList[lpx];
                        item.SignalType = SignalTypes.System;
                        item.SignalId = dr["ID"] as string;
                        item.SignalSubId = servoUnitDef.StationNo.ToString();
                        item.SignalName = GetAxisSignalName(dr["DisplayBase"] as string, servoUnitDef.StationNo);
                        item.IsBoldSignalName = true;
                        item.ToolTip = string.Format(dr["TooltipBase"] as string, servoUnitDef.StationNo);
                        item.SetDeviceInfo(DeviceInfoList);

                        //イベント登録
                        item.DeviceChanged += SignalListItem_DeviceChanged;
                        item.SignalNoChanged += SignalListItem_SignalNoChanged;
                        item.SendSignal += OutputSignalListItem_SendSignalButtonClick;

                        uiOutputSignalList_Servo.Children.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 全信号一覧の表示更新
        /// </summary>
        private void UpdateAllSignalList()
        {
            try
            {
                // Loads each item's device and contact selection from ChartDef; it runs after the
                // make methods and while StopBindEvent is held, as ProjectDataChanged does, so the
                // writes are not taken as user edits.
                UpdateMainSignalList();
                UpdateTimeChartSignalList();
                // Servo rows are updated last, after the main and time-chart rows, with their
                // station parsed from the sub ID.
                UpdateServoSignalList();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン信号一覧の表示更新
        /// </summary>
        private void UpdateMainSignalList()
        {
            try
            {
                UpdateMainSignalList_In();
                UpdateMainSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン信号一覧のアイテム個別の表示更新
        /// </summary>
        /// <param name="in_SignalListItem">メイン信号一覧のアイテム</param>
        private void UpdateMainSignalListitem(ISignalListItem in_SignalListItem)
        {
            try
            {
                // Looks up the system binding by direction and signal ID. When none exists, a
                // placeholder with an empty module ID and -1 for station and contact is used, so
                // the item shows no device and no contact instead of keeping an earlier selection.
                CBindInfo bindInfo = ChartDef.GetSystemBindInfo(in_SignalListItem.InputSignal, in_SignalListItem.SignalId);
                if (bindInfo == null)
                {
                    bindInfo = new CBindInfo();
                    bindInfo.SignalType = SignalTypes.Chart;
                    bindInfo.SignalId = in_SignalListItem.SignalId;
                    bindInfo.SignalSubId = "";
                    bindInfo.ModuleId = "";
                    bindInfo.StationNo = -1;
                    bindInfo.SignalNo = -1;
                }
                in_SignalListItem.SelectDevice(bindInfo.ModuleId, bindInfo.StationNo);
                in_SignalListItem.SelectSignalNo = bindInfo.SignalNo;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン入力信号一覧の表示更新
        /// </summary>
        private void UpdateMainSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                // Non-input children are skipped by the as-cast; both directions share
                // UpdateMainSignalListitem through ISignalListItem.
                foreach (UIElement obj in uiInputSignalList_Main.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        UpdateMainSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// メイン出力信号一覧の表示更新
        /// </summary>
        private void UpdateMainSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                foreach (UIElement obj in uiOutputSignalList_Main.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        UpdateMainSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート信号一覧の表示更新
        /// </summary>
        private void UpdateTimeChartSignalList()
        {
            try
            {
                UpdateTimeChartSignalList_In();
                UpdateTimeChartSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート信号一覧のアイテム個別の表示更新
        /// </summary>
        /// <param name="in_SignalListItem">タイムチャート信号一覧のアイテム</param>
        private void UpdateTimeChartSignalListitem(ISignalListItem in_SignalListItem)
        {
            try
            {
                // Same pattern as the main list, but looked up with GetTimeChartBindInfo by the
                // unit name stored as signal ID.
                CBindInfo bindInfo = ChartDef.GetTimeChartBindInfo(in_SignalListItem.InputSignal, in_SignalListItem.SignalId);
                if (bindInfo == null)
                {
                    bindInfo = new CBindInfo();
                    bindInfo.SignalType = SignalTypes.Chart;
                    bindInfo.SignalId = in_SignalListItem.SignalId;
                    bindInfo.SignalSubId = "";
                    bindInfo.ModuleId = "";
                    bindInfo.StationNo = -1;
                    bindInfo.SignalNo = -1;
                }
                // The placeholder's empty module and -1 values clear the row when the unit has no
                // binding yet.
                in_SignalListItem.SelectDevice(bindInfo.ModuleId, bindInfo.StationNo);
                in_SignalListItem.SelectSignalNo = bindInfo.SignalNo;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート入力信号一覧の表示更新
        /// </summary>
        private void UpdateTimeChartSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                foreach (UIElement obj in uiInputSignalList_TimeChart.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        UpdateTimeChartSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// タイムチャート出力信号一覧の表示更新
        /// </summary>
        private void UpdateTimeChartSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                foreach (UIElement obj in uiOutputSignalList_TimeChart.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        UpdateTimeChartSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ信号一覧の表示更新
        /// </summary>
        private void UpdateServoSignalList()
        {
            try
            {
                UpdateServoSignalList_In();
                UpdateServoSignalList_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ信号一覧のアイテム個別の表示更新
        /// </summary>
        /// <param name="in_SignalListItem">サーボ信号一覧のアイテム</param>
        private void UpdateServoSignalListitem(ISignalListItem in_SignalListItem)
        {
            try
            {
                int subId;
                // The sub ID must be the numeric station string written by the make methods;
                // anything else raises PARAM_ERR before ChartDef is queried. Example: sub ID "4"
                // looks up the binding for station 4.
                if (int.TryParse(in_SignalListItem.SignalSubId, out subId) == false)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                CBindInfo bindInfo = ChartDef.GetServoBindInfo(in_SignalListItem.InputSignal, in_SignalListItem.SignalId, subId);
                if (bindInfo == null)
                {
                    // The placeholder keeps the System type and the station as sub ID, and clears
                    // device and contact like the other lists.
                    bindInfo = new CBindInfo();
                    bindInfo.SignalType = SignalTypes.System;
                    bindInfo.SignalId = in_SignalListItem.SignalId;
                    bindInfo.SignalSubId = subId.ToString();
                    bindInfo.ModuleId = "";
                    bindInfo.StationNo = -1;
                    bindInfo.SignalNo = -1;
                }
                in_SignalListItem.SelectDevice(bindInfo.ModuleId, bindInfo.StationNo);
                in_SignalListItem.SelectSignalNo = bindInfo.SignalNo;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ入力信号一覧の表示更新
        /// </summary>
        private void UpdateServoSignalList_In()
        {
            try
            {
                InputSignalListItem item;
                foreach (UIElement obj in uiInputSignalList_Servo.Children)
                {
                    item = obj as InputSignalListItem;
                    if (item != null)
                    {
                        UpdateServoSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// サーボ出力信号一覧の表示更新
        /// </summary>
        private void UpdateServoSignalList_Out()
        {
            try
            {
                OutputSignalListItem item;
                foreach (UIElement obj in uiOutputSignalList_Servo.Children)
                {
                    item = obj as OutputSignalListItem;
                    if (item != null)
                    {
                        UpdateServoSignalListitem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 全信号一覧の重複表示更新
        /// </summary>
        private void CheckOverrapBindDef_All()
        {
            try
            {
                // Input and output are checked separately because the binding lookup in
                // CheckOverrapBindDef is made per direction.
                CheckOverrapBindDef_In();
                CheckOverrapBindDef_Out();
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 入力信号一覧の重複表示更新
        /// </summary>
        private void CheckOverrapBindDef_In()
        {
            try
            {
                // The three input panels are checked against the same input bindings, so a main
                // row and a servo row on the same contact flag each other.
                CheckOverrapBindDef(true, uiInputSignalList_Main);
                CheckOverrapBindDef(true, uiInputSignalList_TimeChart);
                CheckOverrapBindDef(true, uiInputSignalList_Servo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 出力信号一覧の重複表示更新
        /// </summary>
        private void CheckOverrapBindDef_Out()
        {
            try
            {
                CheckOverrapBindDef(false, uiOutputSignalList_Main);
                CheckOverrapBindDef(false, uiOutputSignalList_TimeChart);
                CheckOverrapBindDef(false, uiOutputSignalList_Servo);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 信号一覧の重複表示更新
        /// </summary>
        /// <param name="in_bInput">true:入力信号一覧, false:出力信号一覧</param>
        /// <param name="in_SignalList">登録対象の信号一覧</param>
        private void CheckOverrapBindDef(bool in_bInput, Panel in_SignalList)
        {
            try
            {

                ISignalListItem signalListItem;
                // Each item's current selection of module, station and contact is looked up in
                // ChartDef's bindings of the same direction; more than one binding on that contact
                // marks the item as overlapping. Example: two rows set to one module at station 2
                // contact 5 give a count of 2 and both are flagged, while a row alone on its
                // contact gives 1 and is cleared.
                foreach (UIElement obj in in_SignalList.Children)
                {
                    signalListItem = obj as ISignalListItem;
                    if (signalListItem == null)
                    {
                        continue;
                    }

                    string moduleId;//モジュールID
                    int stationNo;//局番
                    // The lookup uses the UI selection but counts ChartDef's bindings, so the
                    // selections must already match the chart definition, which is why the check
                    // runs after the update methods.
                    signalListItem.GetSelectDevice(out moduleId, out stationNo);

                    List<CBindInfo> bindInfoList = ChartDef.GetBindInfoByModule(in_bInput,
                                                                                moduleId,
                                                                                stationNo,
                                                                                signalListItem.SelectSignalNo);
                    signalListItem.SetOverlapStatu(bindInfoList.Count > 1 ? true : false);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// バインド情報を更新
        /// </summary>
        /// <param name="in_SignalListItem">バインド編集対象のアイテム</param>
        private void UpdateBindInfo(ISignalListItem in_SignalListItem)
        {
            try
            {
                // Builds an undo/redo record from the binding stored in ChartDef before the edit
                // and a new binding read from the item's current selection, then registers it with
                // the undo/redo manager; ChartDef itself is not written by this method.
                StopBindEvent = true;
                CBindModify undoRedoBindModify = new CBindModify();
                undoRedoBindModify.IsInputSignal = in_SignalListItem.InputSignal;

                //編集向けのバインド情報を取得/作成
                CBindInfo bindInfo = ChartDef.GetBindInfo(in_SignalListItem.InputSignal,
                                                                in_SignalListItem.SignalType,
                                                                in_SignalListItem.SignalId,
                                                                in_SignalListItem.SignalSubId);
                // With no stored binding, the before state is a placeholder with no device and -1
                // station and contact, matching the placeholders the update methods use.
                if (bindInfo == null)
                {
                    bindInfo = new CBindInfo();
                    bindInfo.SignalType = in_SignalListItem.SignalType;
                    bindInfo.SignalId = in_SignalListItem.SignalId;
                    bindInfo.SignalSubId = in_SignalListItem.SignalSubId;
                    bindInfo.ModuleId = "";
                    bindInfo.StationNo = -1;
                    bindInfo.SignalNo = -1;
                }

                //編集対象
                undoRedoBindModify.BefBindInfo = bindInfo;
                // A new CBindInfo is created for the after state so the before record keeps the
                // stored values; filling in the same object would overwrite them.
                bindInfo = new CBindInfo();

                //編集内容
                bindInfo.SignalType = in_SignalListItem.SignalType;
                bindInfo.SignalId = in_SignalListItem.SignalId;
                bindInfo.SignalSubId = in_SignalListItem.SignalSubId;

                string moduleId;//モジュールID
                int stationNo;//局番
                // The after state takes the item's selection exactly as shown, including an empty
                // module ID and -1 contact when no device is selected.
                in_SignalListItem.GetSelectDevice(out moduleId, out stationNo);
                bindInfo.ModuleId = moduleId;
                bindInfo.StationNo = stationNo;
                bindInfo.SignalNo = in_SignalListItem.SelectSignalNo;

                undoRedoBindModify.AftBindInfo = bindInfo;

                // True is passed as Regist's second argument; any change to ChartDef, and any
                // ModifyBindInfo notification back to this control, comes from the undo/redo
                // manager.
                CUndoRedoManager.GetInstance().Regist(undoRedoBindModify, true);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// 信号一覧のデバイス変更
        /// </summary>
        /// <param name="in_sender">信号リストのアイテム</param>
        private void SignalListItem_DeviceChanged(object in_sender)
        {
            try
            {
                // Returns immediately while muted, so selection changes made by this control
                // itself never create undo entries.
                if (StopBindEvent == true)
                {
                    return;
                }

                ISignalListItem signalListItem = in_sender as ISignalListItem;
                if (signalListItem == null)
                {
                    return;
                }
                // The contact number is chosen before the binding is recorded, so the after state
                // that UpdateBindInfo registers already carries the picked vacant contact.
                SetVacantContactSignal(signalListItem);
                UpdateBindInfo(signalListItem);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 空き接点番号をセット
        /// </summary>
        /// <param name="in_SignalListItem">信号一覧のアイテム</param>
        private void SetVacantContactSignal(ISignalListItem in_SignalListItem)
        {
            try
            {
                // Muted so that writing SelectSignalNo here is not handled as a separate user
                // edit; the finally releases the hold on the early return as well.
                StopBindEvent = true;

                string moduleId;//モジュールID
                int stationNo;//局番
                in_SignalListItem.GetSelectDevice(out moduleId, out stationNo);

                // An empty module ID means the item's device is set to none, so the contact is
                // cleared to -1 instead of being searched for.
                if (moduleId == "")
                {
                    //装置が[なし]の場合
                    in_SignalListItem.SelectSignalNo = -1;
                    return;
                }

                // The search covers this direction, device and station starting at contact 1, with
                // SignalCount 0 and 1 passed as the second argument; only the first result's
                // contact number is used.
                CChartDef.FVCS_TargetInfo findTarget = new CChartDef.FVCS_TargetInfo();
                findTarget.IsInput = in_SignalListItem.InputSignal;
                findTarget.DeviceId = moduleId;
                findTarget.StationNo = (uint)stationNo;
                findTarget.StartSignalNo = 1;
                findTarget.SignalCount = 0;
                List<ContactSignalInfo> vacantContactList = ChartDef.FindVacantContactSignal(findTarget, 1);
                int vacantContactNo;
                if (vacantContactList != null && vacantContactList.Count > 0)
                {
                    vacantContactNo = vacantContactList[0].SignalNo;
                }
                else
                {
                    //見当たらない場合には1を設定する
                    vacantContactNo = 1;
                }
                in_SignalListItem.SelectSignalNo = vacantContactNo;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                StopBindEvent = false;
            }
        }

        /// <summary>
        /// 信号一覧の接点番号変更
        /// </summary>
        /// <param name="in_sender">信号リストのアイテム</param>
        private void SignalListItem_SignalNoChanged(object in_sender)
        {
            try
            {
                // Only contact changes made while unmuted reach UpdateBindInfo; changes made while
                // muted, including the vacant-contact pick in SetVacantContactSignal, return here.
                if (StopBindEvent == true)
                {
                    return;
                }

                ISignalListItem signalListItem = in_sender as ISignalListItem;
                if (signalListItem == null)
                {
                    return;
                }
                UpdateBindInfo(signalListItem);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        /// 出力信号リストのOn,Offボタンクリック
        /// </summary>
        /// <param name="in_sender">信号リストのアイテム</param>
        /// <param name="in_bSignal">出力信号状態 true:ON false:OFF</param>
        private void OutputSignalListItem_SendSignalButtonClick(object in_sender, bool in_bSignal)
        {
            try
            {
                // Not gated by StopBindEvent: an on/off press always sends the command with the
                // item's signal ID and sub ID, so servo rows pass their station string as the sub
                // ID.
                ISignalListItem signalListItem = in_sender as ISignalListItem;
                if (signalListItem == null)
                {
                    return;
                }
                CFunctionManager.GetInstance().SetCmdOut_OnOrOff(
                                                        signalListItem.SignalId,
                                                        signalListItem.SignalSubId,
                                                        in_bSignal);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }

        /// <summary>
        ///  モニタ要求通知
        /// </summary>
        private void BindTabContentControl_MonitorRequest()
        {
            try
            {
                // Skipped while hidden, so monitor data is fetched only while the lists are on
                // screen.
                if (this.IsVisible == false)
                {
                    //非表示中は読み込まない
                    return;
                }

                // Rows of the InputStatus table are paired with ChartDef.InputSignalBindList by
                // position, not by ID, and the loop stops at the shorter of the two. Example: five
                // input bindings and three rows update only the items of the first three bindings.
                DataTable dtMonitorValue = CFunctionManager.GetInstance().GetMonitorData(GetMonitorIds.InputStatus, null);
                if (dtMonitorValue == null || dtMonitorValue.Rows.Count <= 0)
                {
                    return;
                }

                CBindInfo bindInfo;
                bool bSignal;
                InputSignalListItem item;
                for (int lpx = 0; lpx < ChartDef.InputSignalBindList.Count; lpx++)
                {
                    if (dtMonitorValue.Rows.Count <= lpx)
                    {
                        break;
                    }
                    bindInfo = ChartDef.InputSignalBindList[lpx];
                    // The Value column is unboxed as ushort, so it must hold that type; zero means
                    // off and any other value means on.
                    bSignal = ((ushort)dtMonitorValue.Rows[lpx]["Value"] == 0) ? false : true;
                    // The binding's type and sub ID route the lookup to the right input panel; a
                    // binding with no matching row item is skipped rather than treated as an
                    // error.
                    item = GetSignalListItem(true,
                                              bindInfo.SignalType,
                                              bindInfo.SignalId,
                                              bindInfo.SignalSubId) as InputSignalListItem;
                    if (item != null)
                    {
                        item.SignalStatus = bSignal;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
        }
    }
}
