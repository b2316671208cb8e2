/*
 * Builds the parameter blocks that pass between the application and the MA side from the project
 * data held by the CData singleton. The blocks cover per-axis motion settings, gear and stroke
 * data, axis function flags, network and host-connection settings, logical I/O station packing,
 * I/O signal assignment codes and chart event data. Each method reads ProjectData when it is
 * called and fills the caller's ref struct in place. Decimal engineering values are scaled by
 * powers of ten into integers, and array slots are addressed by the wk_LogicalIndex and
 * wk_EventIndex values that are read here but never computed. The signal-assign methods walk the
 * binding lists with the same filter and in the same order as Get_MARGST_LOGICALSTATION, so their
 * slots line up with its logical point slots.
 */
using System;
using System.Linq;
using MAWorks.Data;
using MAWorks.Function.Common;
using System.Net;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// MA100制御系関連のクラスです。
    /// </summary>
    partial class CMA100
    {
        #region 私的メソッド
        /// <summary>
        /// MARGST_OUTAXIS_PUBs (アプリケーション、MA間 軸パラメータ)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_OUTAXIS_PUBsパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_OUTAXIS_PUBs(ref __MARGST_OUTAXIS_PUBs ref_Prm)
        {
            // err starts as OK and is never reassigned, so this method returns OK whenever it
            // returns; failures are reported only through the CMAException calls.
            MAWErrorCode err = MAWErrorCode.OK;
            // Project data is fetched before the try block, so this lookup is not covered by the
            // catch below.
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                // A missing project is reported through CMAException with PARAM_ERR, and nothing
                // is written to ref_Prm.
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // A new array of SAMPLE_SERVO_MAX entries replaces any array the caller passed
                    // in, so axes with no servo definition end up all zero.
                    ref_Prm.OutAxis_Pub = new __MARGST_OUTAXIS_PUB[_Define.SAMPLE_SERVO_MAX];

                    // Each element gets its own 14-word reserve array, so every slot carries a
                    // non-null array of fixed length whether or not a servo uses it.
                    for (int t = 0; t < _Define.SAMPLE_SERVO_MAX; t++)
                    {
                        ref_Prm.OutAxis_Pub[t].reserve = new ushort[14];
                    }

                    // Only servo definitions contribute; the as-cast check skips every other kind
                    // of unit in UnitDefList.
                    foreach (CUnitDefBase w_UnitDefBase in w_ProjectData.ChartDef.UnitDefList)
                    {
                        CServoUnitDef w_ServoUnitDef = w_UnitDefBase as CServoUnitDef;
                        if (w_ServoUnitDef != null)
                        {
                            // wk_LogicalIndex is taken as given and must lie in
                            // 0..SAMPLE_SERVO_MAX-1, otherwise the array access throws and the
                            // exception goes to the catch block. If two servos share an index, the
                            // one later in list order overwrites the other.
                            int w_Index = w_ServoUnitDef.wk_LogicalIndex;
                            // Decimal values are multiplied by 1000 and converted to uint, which
                            // truncates toward zero: an acceleration of 1.2345 becomes 1234.5 and
                            // then 1234. Decimal-to-integer conversion is always range-checked, so
                            // a value of -1 or below, or one beyond the uint range after scaling,
                            // raises OverflowException.
                            ref_Prm.OutAxis_Pub[w_Index].Acc = (uint)(w_ServoUnitDef.Acceleration * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].Dcc = (uint)(w_ServoUnitDef.Deceleration * (decimal)Math.Pow(10, 3));
                            // The filter time is scaled by 10 rather than 1000 and then truncated
                            // to ushort.
                            decimal w_Temp = w_ServoUnitDef.AVGFilterTime * (decimal)Math.Pow(10, 1);
                            ushort w_Full = (ushort)w_Temp;
                            // A scaled time of zero selects filter type 0, and any other value
                            // selects type 2. For example, 0.05 becomes 0.5, truncates to 0 and
                            // selects type 0, while 0.3 becomes 3 and selects type 2 with a
                            // FilterTime of 3.
                            if (w_Full == 0)
                            {
                                ref_Prm.OutAxis_Pub[w_Index].FilterType = 0;
                            }
                            else
                            {
                                ref_Prm.OutAxis_Pub[w_Index].FilterType = 2;
                            }
                            ref_Prm.OutAxis_Pub[w_Index].FilterTime = w_Full;
                            // The manual-operation speeds and step distances use the same ×1000
                            // truncating conversion as acceleration.
                            ref_Prm.OutAxis_Pub[w_Index].JogVel = (uint)(w_ServoUnitDef.ManualOperationParam.JOGSpeed * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].StepDistP = (uint)(w_ServoUnitDef.ManualOperationParam.STEPDistance_P * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].StepDistN = (uint)(w_ServoUnitDef.ManualOperationParam.STEPDistance_N * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].StepVel = (uint)(w_ServoUnitDef.ManualOperationParam.STEPSpeed * (decimal)Math.Pow(10, 3));
                            // The reference position is always written as zero, whatever the unit
                            // definition holds.
                            ref_Prm.OutAxis_Pub[w_Index].RefPos = (int)(0 * (decimal)Math.Pow(10, 3));   //DL923Bでは実行時0を設定。
                            ref_Prm.OutAxis_Pub[w_Index].PosingVel = (uint)(w_ServoUnitDef.OrderSpeed * (decimal)Math.Pow(10, 3));
                            // Homing type and direction are enum values copied as their underlying
                            // numbers without scaling.
                            ref_Prm.OutAxis_Pub[w_Index].HomingType = (ushort)w_ServoUnitDef.ManualOperationParam.HomingType;
                            ref_Prm.OutAxis_Pub[w_Index].HomingDirection = (ushort)w_ServoUnitDef.ManualOperationParam.HomingDirection;
                            ref_Prm.OutAxis_Pub[w_Index].HomingVel = (uint)(w_ServoUnitDef.ManualOperationParam.HomingSpeed * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].ApproachVel = (uint)(w_ServoUnitDef.ManualOperationParam.ApproachSpeed * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].CreepVel = (uint)(w_ServoUnitDef.ManualOperationParam.CreepSpeed * (decimal)Math.Pow(10, 3));
                            // Signed fields such as homing distance and start point are converted
                            // to int, so negative positions are kept: -2.5 becomes -2500.
                            ref_Prm.OutAxis_Pub[w_Index].HomingDist = (int)(w_ServoUnitDef.ManualOperationParam.HomingDistance * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].PsetWidth = (uint)(w_ServoUnitDef.PSetWidth * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].StartPoint = (int)(w_ServoUnitDef.StartPosition * (decimal)Math.Pow(10, 3));
                            ref_Prm.OutAxis_Pub[w_Index].StartVel = (uint)(w_ServoUnitDef.StartSpeed * (decimal)Math.Pow(10, 3));
                            // The back speed comes from OrderSpeed, the same source as PosingVel
                            // above, so the two fields always carry equal values.
                            ref_Prm.OutAxis_Pub[w_Index].BackVel = (uint)(w_ServoUnitDef.OrderSpeed * (decimal)Math.Pow(10, 3));   //DL923Bでは指令移動速度を設定。
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception raised in the block, including index and overflow errors from
                // the loop, is passed to CMAException.ThrowException.
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_OUTPROG (アプリケーション、MA間 詳細チャートパラメータ)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_OUTPROGパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_OUTPROG(ref __MARGST_OUTPROG ref_Prm)
        {
            // As in the other getters, err stays OK for the whole method.
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // The chart cycle is scaled by 100, so time values in these blocks carry two
                    // decimal places: a cycle of 1.234 becomes 123.4 and truncates to 123.
                    ref_Prm.EndLine = (uint)(w_ProjectData.ChartDef.ChartCycle * (decimal)Math.Pow(10, 2));
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_SETAXISs (アプリケーション、MA間 ゲタパラメータ)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_SETAXISsパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_SETAXISs(ref __MARGST_SETAXISs ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            // This is the running total of events already given to earlier servos, and it becomes
            // each servo's StartEventNo. Event numbers are therefore handed out in UnitDefList
            // order, not in logical-index order.
            ushort w_StartEventNo = 0;
            ushort w_EventCount = 0;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // The array always has four entries, so a servo whose wk_LogicalIndex is 4 or
                    // more makes the assignment throw. Entries with no servo stay zero.
                    ref_Prm.SetAxis = new __MARGST_SETAXIS[4];
                    foreach (CUnitDefBase w_UnitDefBase in w_ProjectData.ChartDef.UnitDefList)
                    {
                        CServoUnitDef w_ServoUnitDef = w_UnitDefBase as CServoUnitDef;
                        if (w_ServoUnitDef != null)
                        {
                            int i = w_ServoUnitDef.wk_LogicalIndex;
                            // Reduction numerator and denominator are cast to uint without
                            // scaling, while pitch and strokes below are scaled by 1000 like the
                            // other lengths.
                            ref_Prm.SetAxis[i].ReductRatioMolec = (uint)w_ServoUnitDef.ReducationNum;
                            ref_Prm.SetAxis[i].ReductRatioDenom = (uint)w_ServoUnitDef.ReducationDen;
                            ref_Prm.SetAxis[i].Pitch = (uint)(w_ServoUnitDef.Pitch * (decimal)Math.Pow(10, 3));
                            ref_Prm.SetAxis[i].StartEventNo = w_StartEventNo;
                            ref_Prm.SetAxis[i].StrokePlus = (int)(w_ServoUnitDef.PStroke * (decimal)Math.Pow(10, 3));
                            ref_Prm.SetAxis[i].StrokeMinus = (int)(w_ServoUnitDef.NStroke * (decimal)Math.Pow(10, 3));
                            // The per-servo count is reset before the drives of all its chart
                            // pages are summed.
                            w_EventCount = 0;
                            foreach (CChartPageData w_ChartPageData in w_ServoUnitDef.ChartPageList)
                            {
                                // Each page adds the number of drives in its DriveList. In the
                                // default unchecked context the ushort total wraps if it passes
                                // 65535.
                                w_EventCount += (ushort)w_ChartPageData.DriveList.Count;
                            }
                            ref_Prm.SetAxis[i].EventCount = w_EventCount;
                            // Example: a first servo with pages of 3 and 2 drives gets
                            // StartEventNo 0 and EventCount 5, and the next servo gets
                            // StartEventNo 5.
                            w_StartEventNo += w_EventCount;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_OUTAXISs (アプリケーション、MA間 軸機能パラメータ)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_OUTAXISSパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_OUTAXISs(ref __MARGST_OUTAXISs ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // Each axis gets one ushort of function bit flags, and slots without a servo
                    // stay 0.
                    ref_Prm.AxisFunc = new ushort[_Define.SAMPLE_SERVO_MAX];
                    foreach (CUnitDefBase w_UnitDefBase in w_ProjectData.ChartDef.UnitDefList)
                    {
                        CServoUnitDef w_ServoUnitDef = w_UnitDefBase as CServoUnitDef;
                        if (w_ServoUnitDef != null)
                        {
                            int w_Index = w_ServoUnitDef.wk_LogicalIndex;
                            // Flags start at 0 and only gain bits. A linear motor sets
                            // AFUNC_MLINEAR and a disabled OT setting ORs in AFUNC_OTDISABLE, so a
                            // linear motor with OT disabled carries both bits.
                            ushort w_Value = 0;
                            if (w_ServoUnitDef.MotorType == MotorTypes.Linear)
                            {
                                w_Value = _Define.AFUNC_MLINEAR;
                            }
                            if (w_ServoUnitDef.OTSetting == OTSettings.Disable)
                            {
                                w_Value |= _Define.AFUNC_OTDISABLE;
                            }
                            ref_Prm.AxisFunc[w_Index] = w_Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_TRANSPARAM (アプリケーション、MA間 一般パラメータ（転送機能）)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_TRANSPARAMパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_TRANSPARAM(ref __MARGST_TRANSPARAM ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            CConnectSetting w_CommunicationSetting = null;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);

                }
                else
                {
                    // The address, mask and gateway below all come from this connection setting
                    // and go through the same parse-then-fallback steps.
                    w_CommunicationSetting = w_ProjectData.CommunicationSetting.ConnectSetting;
                    // w_IP holds an IPv4 value as a 32-bit number with the first dotted octet in
                    // the most significant byte.
                    uint w_IP = 0;
                    string w_StrIP = w_CommunicationSetting.MAChg_IPAddress;
                    IPAddress w_tmpIP = null;
                    // GetAddressBytes returns the octets in written order. Reversing them before
                    // BitConverter.ToUInt32 on a little-endian machine puts the first octet in the
                    // top byte, so octets a.b.c.d give a*2^24 + b*2^16 + c*2^8 + d. If parsing
                    // fails, w_IP stays 0.
                    if (IPAddress.TryParse(w_StrIP, out w_tmpIP))
                    {
                        byte[] w_Bytes = w_tmpIP.GetAddressBytes();
                        byte[] w_BytesRev = w_Bytes.Reverse().ToArray();
                        w_IP = BitConverter.ToUInt32(w_BytesRev, 0);
                    }
                    // The stored numeric value replaces the parsed string when no change is
                    // flagged, or when the string gave 0 and the stored value is non-zero. With a
                    // change flagged, an unparseable string therefore falls back to the stored
                    // value, and 0 is sent only if the stored value is also 0.
                    if ((w_CommunicationSetting.wk_MAChg_IsChange == false) || (w_IP == 0 && w_CommunicationSetting.wk_MAChg_IPAddress != 0))
                    {
                        w_IP = w_CommunicationSetting.wk_MAChg_IPAddress;
                    }
                    ref_Prm.myIP = w_IP;

                    // This reset keeps a failed parse of the mask from reusing the address
                    // computed above.
                    w_IP = 0;
                    w_StrIP = w_CommunicationSetting.MAChg_SubnetMask;
                    if (IPAddress.TryParse(w_StrIP, out w_tmpIP))
                    {
                        byte[] w_Bytes = w_tmpIP.GetAddressBytes();
                        byte[] w_BytesRev = w_Bytes.Reverse().ToArray();
                        w_IP = BitConverter.ToUInt32(w_BytesRev, 0);
                    }
                    // The choice works as for the address: the stored mask wins when no change is
                    // flagged, or when the parsed mask is 0 and the stored one is not.
                    if ((w_CommunicationSetting.wk_MAChg_IsChange == false) || (w_IP == 0 && w_CommunicationSetting.wk_MAChg_SubnetMask != 0))
                    {
                        w_IP = w_CommunicationSetting.wk_MAChg_SubnetMask;
                    }
                    ref_Prm.subnetMask = w_IP;

                    // This reset keeps a failed gateway parse from reusing the mask value.
                    w_IP = 0;
                    w_StrIP = w_CommunicationSetting.MAChg_DefaultGateway;
                    if (IPAddress.TryParse(w_StrIP, out w_tmpIP))
                    {
                        byte[] w_Bytes = w_tmpIP.GetAddressBytes();
                        byte[] w_BytesRev = w_Bytes.Reverse().ToArray();
                        w_IP = BitConverter.ToUInt32(w_BytesRev, 0);
                    }
                    // The gateway follows the same fallback rule as the address and mask.
                    if ((w_CommunicationSetting.wk_MAChg_IsChange == false) || (w_IP == 0 && w_CommunicationSetting.wk_MAChg_DefaultGateway != 0))
                    {
                        w_IP = w_CommunicationSetting.wk_MAChg_DefaultGateway;
                    }
                    ref_Prm.gWIP = w_IP;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (err);
        }

        /// <summary>
        /// MARGST_CONNECTPORT (アプリケーション、MA間 上位通信パラメータ(コネクション)
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_CONNECTPORTパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_CONNECTPORT(ref __MARGST_CONNECTPORT ref_Prm)
        {
            // err stays OK for the whole method, as in the other getters.
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // ref_Prm holds a single connection, so each setting in the list overwrites
                    // the same fields and the last entry's values remain. Fields a later entry
                    // does not set keep earlier values, such as the destination when that entry is
                    // not full passive, or OPTION1 for protocols other than FINS. An empty list
                    // leaves ref_Prm untouched.
                    foreach (CMA_PLC_ConnectSetting w_CommunicationSetting in w_ProjectData.CommunicationSetting.MA_PLC_ConnectSetting)
                    {
                        // The own port number is cast straight to ushort without scaling.
                        ref_Prm.MyPort = (ushort)w_CommunicationSetting.OwnPortNo;
                        // Destination address and port are written only in full passive mode; in
                        // other modes they keep their previous contents.
                        if (w_CommunicationSetting.PassiveMode == PassiveModes.FullPassive)
                        {
                            uint w_IP = 0;
                            string w_StrIP = w_CommunicationSetting.DstIPAddress;
                            IPAddress w_tmpIP = null;
                            // The octet ordering matches Get_MARGST_TRANSPARAM, but an unparseable
                            // destination simply gives 0, since there is no stored fallback here.
                            if (IPAddress.TryParse(w_StrIP, out w_tmpIP))
                            {
                                byte[] w_Bytes = w_tmpIP.GetAddressBytes();
                                byte[] w_BytesRev = w_Bytes.Reverse().ToArray();
                                w_IP = BitConverter.ToUInt32(w_BytesRev, 0);
                            }
                            ref_Prm.dstIP = w_IP;
                            ref_Prm.dstPort = (ushort)w_CommunicationSetting.DstPortNo;
                        }
                        // Each enum value maps to a fixed number, and a value not listed in a
                        // switch leaves that field unchanged.
                        switch (w_CommunicationSetting.ConnectionType)
                        {
                            case ConnectionTypes.TCP:
                                ref_Prm.trasnportProtocol = 0;
                                break;
                            case ConnectionTypes.UDP:
                                ref_Prm.trasnportProtocol = 1;
                                break;
                        }
                        switch (w_CommunicationSetting.ProtocolType)
                        {
                            case ProtocolTypes.MemoEx:
                                ref_Prm.applProtocol = 0;
                                break;
                            case ProtocolTypes.MelA1E:
                                ref_Prm.applProtocol = 2;
                                break;
                            case ProtocolTypes.ModTCP:
                                ref_Prm.applProtocol = 4;
                                break;
                            // Only the FINS case also fills OPTION1, using the node address.
                            case ProtocolTypes.OmrFINS:
                                ref_Prm.applProtocol = 5;
                                ref_Prm.OPTION1 = (ushort)w_CommunicationSetting.NodeAddress;
                                break;
                            case ProtocolTypes.MelQnA3E:
                                ref_Prm.applProtocol = 6;
                                break;
                        }
                        // The character code maps ASCII to 2 and binary to 3.
                        switch (w_CommunicationSetting.Code)
                        {
                            case Codes.ASCII:
                                ref_Prm.codeType = 2;
                                break;
                            case Codes.BIN:
                                ref_Prm.codeType = 3;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (err);
        }

        /// <summary>
        /// MARGST_LOGICALSTATION (アプリケーション、MA間 IO論理情報)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_LOGICALSTATIONパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_LOGICALSTATION(ref __MARGST_LOGICALSTATION ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // Three fixed-size arrays replace whatever the caller held, and unused slots
                    // stay 0.
                    ref_Prm.LogicalAxis = new ushort[_Define.SERVO_ST_MAX];
                    ref_Prm.LogicalOutPoint = new ushort[_Define.IO_POINT_MAX];
                    ref_Prm.LogicalInPoint = new ushort[_Define.IO_POINT_MAX];

                    foreach (CUnitDefBase w_UnitDefBase in w_ProjectData.ChartDef.UnitDefList)
                    {
                        CServoUnitDef w_ServoUnitDef = w_UnitDefBase as CServoUnitDef;
                        if (w_ServoUnitDef != null)
                        {
                            // Axis slots are indexed by logical index and hold the station number;
                            // an index of SERVO_ST_MAX or more throws.
                            ref_Prm.LogicalAxis[w_ServoUnitDef.wk_LogicalIndex] = (ushort)w_ServoUnitDef.StationNo;
                        }
                    }
                    // Output points are packed one after another in list order, skipping bindings
                    // with an empty ModuleId or an Unknown signal type. Slot k therefore holds the
                    // k-th valid binding, not the binding at position k of the list.
                    int w_Index = 0;
                    foreach (CBindInfo w_BindInfo in w_ProjectData.ChartDef.OutputSignalBindList)
                    {
                        if ((w_BindInfo.ModuleId.Length > 0) && (w_BindInfo.SignalType != SignalTypes.Unknown))
                        {
                            // The low byte holds the station number and the high byte the
                            // zero-based signal number: station 3 with SignalNo 2 gives 3 | (1 <<
                            // 8) = 259.
                            ushort w_Value = (ushort)w_BindInfo.StationNo;
                            w_Value |= (ushort)((w_BindInfo.SignalNo - 1) << 8);
                            // Bindings on the servo I/O module also carry the SERVOIO_ENABLE flag.
                            if (w_BindInfo.ModuleId == "IOU_SERVO")
                            {
                                w_Value |= _Define.SERVOIO_ENABLE;
                            }
                            // More than IO_POINT_MAX valid bindings make this write throw.
                            ref_Prm.LogicalOutPoint[w_Index++] = w_Value;
                        }
                    }
                    // Input points use the same filter and packing, starting again at slot 0.
                    w_Index = 0;
                    foreach (CBindInfo w_BindInfo in w_ProjectData.ChartDef.InputSignalBindList)
                    {
                        if ((w_BindInfo.ModuleId.Length > 0) && (w_BindInfo.SignalType != SignalTypes.Unknown))
                        {
                            ushort w_Value = (ushort)w_BindInfo.StationNo;
                            w_Value |= (ushort)((w_BindInfo.SignalNo - 1) << 8);
                            if (w_BindInfo.ModuleId == "IOU_SERVO")
                            {
                                w_Value |= _Define.SERVOIO_ENABLE;
                            }
                            ref_Prm.LogicalInPoint[w_Index++] = w_Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_OUTSIGNALASSIGN (アプリケーション、MA間 外部出力信号設定)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_OUTSIGNALASSIGNパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_OUTSIGNALASSIGN(ref __MARGST_OUTSIGNALASSIGN ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // Unmatched slots keep code 0 in this fresh array.
                    ref_Prm.AssignPoint = new ushort[_Define.IO_POINT_MAX];
                    // i counts valid bindings with the same filter and order as the output-point
                    // packing in Get_MARGST_LOGICALSTATION, so AssignPoint[i] describes the same
                    // binding as LogicalOutPoint[i].
                    int i = 0;
                    foreach (CBindInfo w_BindInfo in w_ProjectData.ChartDef.OutputSignalBindList)
                    {
                        if ((w_BindInfo.ModuleId.Length > 0) && (w_BindInfo.SignalType != SignalTypes.Unknown))
                        {
                            // A non-system binding keeps assignment code 0 but still takes up its
                            // slot.
                            if (w_BindInfo.SignalType != SignalTypes.System)
                            {
                                i++;
                            }
                            else
                            {
                                // The fixed system outputs map to codes 1 to 4, and a system
                                // signal matching none of the identifiers here leaves 0 in its
                                // slot.
                                switch (w_BindInfo.SignalId)
                                {
                                    case "SIGO_READY":
                                        ref_Prm.AssignPoint[i] = 1;
                                        break;
                                    case "SIGO_RUN":
                                        ref_Prm.AssignPoint[i] = 2;
                                        break;
                                    case "SIGO_HOLD":
                                        ref_Prm.AssignPoint[i] = 3;
                                        break;
                                    case "SIGO_ALARM":
                                        ref_Prm.AssignPoint[i] = 4;
                                        break;
                                }
                                // Per-axis signals read SignalSubId as a one-based axis number and
                                // add 10 per axis: servo-on of axis 3 gives 10 + 10*2 = 30, and
                                // homing of axis 3 gives 31. A SubId that is not an integer makes
                                // Int32.Parse throw.
                                if (w_BindInfo.SignalId == "SIGSVO_SVONn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(10 + 10 * (w_Index - 1));
                                }
                                else if (w_BindInfo.SignalId == "SIGSVO_HOMEn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(11 + 10 * (w_Index - 1));
                                }
                                // The slot advances after every system binding, whether or not it
                                // matched.
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_INSIGNALASSIGN (アプリケーション、MA間 外部入力信号設定)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_INSIGNALASSIGNパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_INSIGNALASSIGN(ref __MARGST_INSIGNALASSIGN ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // Slots with no resolved code keep 0 in this fresh array.
                    ref_Prm.AssignPoint = new ushort[_Define.IO_POINT_MAX];
                    // i follows the same filter and order as the input-point packing in
                    // Get_MARGST_LOGICALSTATION, so AssignPoint[i] lines up with
                    // LogicalInPoint[i].
                    int i = 0;
                    foreach (CBindInfo w_BindInfo in w_ProjectData.ChartDef.InputSignalBindList)
                    {
                        if ((w_BindInfo.ModuleId.Length > 0) && (w_BindInfo.SignalType != SignalTypes.Unknown))
                        {
                            if (w_BindInfo.SignalType != SignalTypes.System)
                            {
                                // For a non-system binding, SignalId is used as a unit key, and
                                // only an input unit with direct I/O link enabled can yield a
                                // non-zero code.
                                CUnitDefBase w_InputUnitDef = w_ProjectData.ChartDef.GetUnitDef(w_BindInfo.SignalId);
                                CInputUnitDef w_IWInputUnitDef = w_InputUnitDef as CInputUnitDef;
                                if ((w_IWInputUnitDef != null) && w_IWInputUnitDef.IsUseDirectIOLink)
                                {
                                    // The linked output unit is looked up by the input's
                                    // DirectIOLinkUnitNo and must have direct I/O link enabled as
                                    // well.
                                    w_InputUnitDef = w_ProjectData.ChartDef.GetUnitDef(UnitTypes.OutputUnit, w_IWInputUnitDef.DirectIOLinkUnitNo);
                                    COutputUnitDef w_OWOutputUnitDef = w_InputUnitDef as COutputUnitDef;
                                    if ((w_OWOutputUnitDef != null) && w_OWOutputUnitDef.IsUseDirectIOLink)
                                    {
                                        // The code is 100 for the default link type or 200 for B
                                        // type, plus the output unit's logical index: a B-type
                                        // link to an output at logical index 4 gives 204.
                                        int w_temp = 100;
                                        if (w_IWInputUnitDef.DirectIOLinkType == DirectIOLinkType.BType)
                                        {
                                            w_temp = 200;
                                        }
                                        ref_Prm.AssignPoint[i] = (ushort)(w_temp + w_OWOutputUnitDef.wk_LogicalIndex);
                                        i++;
                                    }
                                    else
                                    {
                                        // When the linked output is missing or its link is not
                                        // enabled, the slot stays 0 but is still used up.
                                        i++;
                                    }

                                }
                                else
                                {
                                    // An input that is not a direct-link input unit also leaves 0
                                    // and advances the slot.
                                    i++;
                                }
                            }
                            else
                            {
                                // The fixed system inputs map to codes 1 to 8.
                                switch (w_BindInfo.SignalId)
                                {
                                    case "SIGI_START":
                                        ref_Prm.AssignPoint[i] = 1;
                                        break;
                                    case "SIGI_RESET":
                                        ref_Prm.AssignPoint[i] = 2;
                                        break;
                                    case "SIGI_HOLD":
                                        ref_Prm.AssignPoint[i] = 3;
                                        break;
                                    case "SIGI_ALL_AX_SVON":
                                        ref_Prm.AssignPoint[i] = 4;
                                        break;
                                    case "SIGI_ALL_AX_HOME":
                                        ref_Prm.AssignPoint[i] = 5;
                                        break;
                                    case "SIGI_JOG_STEP":
                                        ref_Prm.AssignPoint[i] = 6;
                                        break;
                                    case "SIGI_OVR25":
                                        ref_Prm.AssignPoint[i] = 7;
                                        break;
                                    case "SIGI_OVR50":
                                        ref_Prm.AssignPoint[i] = 8;
                                        break;
                                }
                                // Per-axis inputs use the one-based axis number from SignalSubId,
                                // with a base of 10, 11, 12 or 13 plus 10 per axis: negative move
                                // on axis 2 gives 12 + 10 = 22.
                                if (w_BindInfo.SignalId == "SIGSVI_SVONn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(10 + 10 * (w_Index - 1));
                                }
                                else if (w_BindInfo.SignalId == "SIGSVI_PMOVn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(11 + 10 * (w_Index - 1));
                                }
                                else if (w_BindInfo.SignalId == "SIGSVI_NMOVn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(12 + 10 * (w_Index - 1));
                                }
                                else if (w_BindInfo.SignalId == "SIGSVI_HOMEn")
                                {
                                    int w_Index = Int32.Parse(w_BindInfo.SignalSubId);
                                    ref_Prm.AssignPoint[i] = (ushort)(13 + 10 * (w_Index - 1));
                                }
                                // As with the outputs, every system binding consumes one slot
                                // whether matched or not.
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return (err);
        }

        /// <summary>
        /// MARGST_EVENTAXDATAs (アプリケーション、MA間 線図イベントデータ)パラメータを取得します。
        /// </summary>
        /// <param name="ref_Prm">
        ///     [out]MARGST_EVENTAXDATAsパラメータ
        /// </param>
        /// <returns>
        ///     [out]実行結果
        /// </returns>
        MAWErrorCode Get_MARGST_EVENTAXDATAs(ref __MARGST_EVENTAXDATAs ref_Prm)
        {
            MAWErrorCode err = MAWErrorCode.OK;
            CProjectData w_ProjectData = CData.GetInstance().ProjectData;
            try
            {
                if (w_ProjectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // EVENT_MAX event entries are created, each with a 44-word reserve array, and
                    // events that no drive uses stay zero.
                    ref_Prm.EventAxData = new __MARGST_EVENTAXDATA[_Define.EVENT_MAX];
                    for (int i = 0; i < _Define.EVENT_MAX; i++)
                    {
                        ref_Prm.EventAxData[i].reserve = new ushort[44];
                    }

                    // Events are reached servo by servo and page by page. Each drive writes to the
                    // slot given by its wk_EventIndex, which must be below EVENT_MAX.
                    foreach (CUnitDefBase w_UnitDefBase in w_ProjectData.ChartDef.UnitDefList)
                    {
                        CServoUnitDef w_ServoUnitDef = w_UnitDefBase as CServoUnitDef;
                        if (w_ServoUnitDef != null)
                        {
                            foreach (CChartPageData w_ChartPageData in w_ServoUnitDef.ChartPageList)
                            {
                                // The foreach casts every DriveList element to CCommandData, so an
                                // element of any other type raises InvalidCastException, which
                                // goes to the catch block.
                                foreach (CCommandData w_CommandData in w_ChartPageData.DriveList)
                                {
                                    int w_Index = w_CommandData.wk_EventIndex;
                                    // Times are scaled by 100, and distances, speeds and
                                    // accelerations by 1000, matching the other blocks: a
                                    // StartTime of 5.00 gives 500.
                                    ref_Prm.EventAxData[w_Index].EventResistTime = (uint)(w_CommandData.StartTime * (decimal)Math.Pow(10, 2));
                                    // Every event gets the same chart-wide command timeout, also
                                    // scaled by 100.
                                    ref_Prm.EventAxData[w_Index].TimeoutTime = (uint)(w_ProjectData.ChartDef.CommandTimeOut * (decimal)Math.Pow(10, 2));
                                    ref_Prm.EventAxData[w_Index].EventType = 0;
                                    // An event with at least one link destination is marked as
                                    // type 17 instead of 0.
                                    if (w_CommandData.LinkDstDataList.Count > 0)
                                    {
                                        ref_Prm.EventAxData[w_Index].EventType = 17;
                                    }
                                    ref_Prm.EventAxData[w_Index].Dist = (int)(w_CommandData.Movement * (decimal)Math.Pow(10, 3));
                                    ref_Prm.EventAxData[w_Index].Vel = (uint)(w_CommandData.SpeedReference * (decimal)Math.Pow(10, 3));
                                    // The correction speed replaces the reference speed whenever
                                    // the two differ.
                                    if (w_CommandData.SpeedReference != w_CommandData.CorrectionSpeed)
                                    {
                                        ref_Prm.EventAxData[w_Index].Vel = (uint)(w_CommandData.CorrectionSpeed * (decimal)Math.Pow(10, 3));
                                    }
                                    ref_Prm.EventAxData[w_Index].Acc = (uint)(w_CommandData.Acceleration * (decimal)Math.Pow(10, 3));
                                    ref_Prm.EventAxData[w_Index].Dcc = (uint)(w_CommandData.Deceleration * (decimal)Math.Pow(10, 3));
                                    ref_Prm.EventAxData[w_Index].EventEndTime = (uint)(w_CommandData.EndTime * (decimal)Math.Pow(10, 2));
                                    // The trigger fields first get default values (type 0, signal
                                    // number 0xFFFF, trigger event 0 and no delay) and keep them
                                    // unless a link source is resolved below.
                                    ref_Prm.EventAxData[w_Index].TrigSigType = 0;
                                    ref_Prm.EventAxData[w_Index].TrigSigNo = 0xFFFF;
                                    ref_Prm.EventAxData[w_Index].TrigEventNum = 0;
                                    ref_Prm.EventAxData[w_Index].DelayTime = 0;
                                    if ((w_CommandData.LinkSrcData != null) && (w_CommandData.LinkSrcData.UnitType != UnitTypes.Unknown))
                                    {
                                        // The source unit is found by type and unit number, and if
                                        // none is found the defaults remain.
                                        CUnitDefBase w_SrcUnitDef = w_ProjectData.ChartDef.GetUnitDef(w_CommandData.LinkSrcData.UnitType, w_CommandData.LinkSrcData.UnitNo);
                                        if (w_SrcUnitDef != null)
                                        {
                                            switch (w_SrcUnitDef.UnitType)
                                            {
                                                // A servo source is numbered from one (logical index
                                                // + 1), while an input source uses its logical index
                                                // as is; other unit types keep the default type and
                                                // signal number.
                                                case UnitTypes.ServoUnit:
                                                    ref_Prm.EventAxData[w_Index].TrigSigType = 0;
                                                    ref_Prm.EventAxData[w_Index].TrigSigNo = (ushort)(w_SrcUnitDef.wk_LogicalIndex + 1);
                                                    break;
                                                case UnitTypes.InputUnit:
                                                    ref_Prm.EventAxData[w_Index].TrigSigType = 1;
                                                    ref_Prm.EventAxData[w_Index].TrigSigNo = (ushort)w_SrcUnitDef.wk_LogicalIndex;
                                                    break;
                                            }
                                            // The source unit's pages are searched in order for
                                            // the drive at the link's start time, and the first
                                            // page that yields one decides the trigger.
                                            foreach (CChartPageData w_SrcChartPageData in w_SrcUnitDef.ChartPageList)
                                            {
                                                CDriveDataBase w_SrcDriveData = CDriveDataBase.GetDriveData(w_SrcChartPageData.DriveList, w_CommandData.LinkSrcData.StartTime);
                                                if (w_SrcDriveData != null)
                                                {
                                                    // Trigger event numbers are one-based, hence
                                                    // wk_EventIndex + 1.
                                                    ref_Prm.EventAxData[w_Index].TrigEventNum = (ushort)(w_SrcDriveData.wk_EventIndex + 1);
                                                    // DelayTime is the gap from the source drive's end
                                                    // to this command's start, scaled by 100. If the
                                                    // command starts before the source ends, the
                                                    // negative value makes the ushort conversion throw.
                                                    ref_Prm.EventAxData[w_Index].DelayTime = (ushort)((w_CommandData.StartTime - w_SrcDriveData.EndTime) * (decimal)Math.Pow(10, 2));
                                                    // Subtracting the delay turns the absolute start
                                                    // time into the source's end time: a start of 5.00
                                                    // (500) with a source end of 3.50 gives a DelayTime
                                                    // of 150 and an EventResistTime of 350.
                                                    ref_Prm.EventAxData[w_Index].EventResistTime -= ref_Prm.EventAxData[w_Index].DelayTime; //DL923Bの工程図データは、最上位ドライブIOからの相対クロックで定義なので調整。
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from lookups, casts, index errors and conversions all end up here.
                CMAException.ThrowException(ex);
            }
            return (err);
        }
        #endregion
    }
}
