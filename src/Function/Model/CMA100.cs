/*
 * Converts project chart and servo settings into register reads and writes on the motion
 * controller, and checks the project's parameter image against the controller's. Every transfer
 * goes through the CFunctionManager singleton. Single values use RegisterWriteLONG or
 * RegisterWriteBit. Block transfers build MAP_Reg* descriptor arrays, copy them into CoTaskMem
 * buffers, call RegisterRead or RegisterWrite, and free the buffers in finally. Per-axis registers
 * are addressed from a 1-based StationNo turned into a 0-based index times a fixed stride.
 * EmergencyStop reads axis status and then pulses a stop bit through a cached per-axis word held
 * under a lock, while Verify builds two images of one struct, settles network settings with the
 * user and compares their bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using MAWorksProvider;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorks.Resources;

using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;



namespace MAWorks.Function.Model
{
    /// <summary>
    /// モーションアーキテクト100との通信を行うクラスです。
    /// </summary>
    partial class CMA100
    {
        #region USER接続方式
        /// <summary>
        /// Reads the axis's current public parameter block from the controller, then overwrites
        /// acceleration, deceleration, filter, positioning speed, PSET width, start position and
        /// start speed from in_Servo. Every other field, including reserve, keeps the value read.
        /// On a read failure out_Prm stays the fresh default and the read's code is returned.
        /// Nothing is written back to the controller here.
        /// </summary>
        private MAWErrorCode SetAxisCtrlCommonPrm(CServoUnitDef in_Servo, out __MARGST_OUTAXIS_PUB out_Prm)
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            int iIndex;
            int iParamSize;

            MAP_RegRblk[] pRegList = new MAP_RegRblk[1];
            MAP_RegRans[] pAnsPrm = new MAP_RegRans[1];
            MAP_RegRreq stRReq = new MAP_RegRreq();

            // out_Prm must be assigned before any return, including the null check below, and
            // reserve gets 14 elements before the struct is measured and marshalled.
            out_Prm = new __MARGST_OUTAXIS_PUB();
            out_Prm.reserve = new ushort[14];

            stRReq = new MAP_RegRreq();

            try
            {
                if(null == in_Servo)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }
                
                // StationNo is 1-based, so station 1 maps to index 0.
                ushort axisIdx = (ushort)(in_Servo.StationNo - 1);

                iIndex = 0;
                iParamSize = Marshal.SizeOf(out_Prm);
                pRegList[iIndex].Reg = CRegisterDefine.REGTYPE_M;
                pRegList[iIndex].Type = CRegisterDefine.DATATYPE_WORD;
                // Each axis owns a 50-word block starting at word 100, so station 3 gives index 2
                // and address 100 + 100 = 200.
                pRegList[iIndex].Address = (ushort)(100 + (50 * axisIdx));
                // The register count is in 16-bit words, so the struct's byte size is halved,
                // while the answer buffer is sized in bytes to hold the whole struct.
                pRegList[iIndex].Number = (ushort)(iParamSize / 2);
                pAnsPrm[iIndex].Size = (ushort)iParamSize;
                pAnsPrm[iIndex].pBuffer = Marshal.AllocCoTaskMem((int)pAnsPrm[iIndex].Size);

                stRReq.BlockCnt = (ushort)pRegList.Length;
                stRReq.ErrorInf = 0;
                // The request carries its block descriptors as one unmanaged array, and each
                // MAP_RegRblk is copied in turn, advancing by its marshalled size.
                stRReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * pRegList.Length);
                IntPtr pWorkPrm = stRReq.pRegPrm;

                for (iIndex = 0; iIndex < pRegList.Length; iIndex++)
                {
                    Marshal.StructureToPtr(pRegList[iIndex], pWorkPrm, false);
                    pWorkPrm += (Marshal.SizeOf(pRegList[iIndex]));
                }

                // RegisterRead fills the answer buffers, and its code becomes this method's result
                // whether or not it is OK.
                MAWErrorCode read_err = CFunctionManager.GetInstance().RegisterRead(ref stRReq, ref pAnsPrm);
                errorCode = read_err;
                if (read_err == MAWErrorCode.OK)
                {
                    iIndex = 0;
                    // The struct is rebuilt from the answer bytes, replacing the default created
                    // at the top.
                    out_Prm = (__MARGST_OUTAXIS_PUB)Marshal.PtrToStructure(pAnsPrm[iIndex].pBuffer, out_Prm.GetType());

                    // Acceleration, deceleration, speeds, PSET width and start position are sent
                    // as thousandths, so 0.25 becomes 250. Decimal-to-integer casts drop the
                    // fraction and throw OverflowException when out of range, and the catch below
                    // receives it. A negative value fails this way for each uint field, while
                    // StartPosition is cast to int and may be negative.
                    decimal dMin = (decimal)Math.Pow(10, 3);

                    decimal wk = in_Servo.Acceleration * dMin;
                    out_Prm.Acc = (uint)wk;

                    wk = in_Servo.Deceleration * dMin;
                    out_Prm.Dcc = (uint)wk;

                    // The filter time is sent in tenths, so 1.5 becomes 15.
                    dMin = (decimal)Math.Pow(10, 1);

                    wk = in_Servo.AVGFilterTime * dMin;
                    UInt16 filterType = (UInt16)wk;
                    out_Prm.FilterTime = filterType;

                    filterType = 0;
                    // The test uses the untruncated product, so 0.05 gives FilterTime 0 but
                    // FilterType 2. Only an exact zero selects type 0.
                    if (wk != 0)
                    {
                        filterType = 2;
                    }

                    out_Prm.FilterType = filterType;

                    out_Prm.PosingVel = (uint)(in_Servo.OrderSpeed * (decimal)(Math.Pow(10, 3)));
                    out_Prm.PsetWidth = (uint)(in_Servo.PSetWidth * (decimal)(Math.Pow(10, 3)));
                    out_Prm.StartPoint = (int)(in_Servo.StartPosition * (decimal)(Math.Pow(10, 3)));
                    out_Prm.StartVel = (uint)(in_Servo.StartSpeed * (decimal)(Math.Pow(10, 3)));
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including conversion overflows, are handed to
                // CMAException.ThrowException, and finally still runs to free the buffers.
                CMAException.ThrowException(ex);
            }
            finally
            {
                // The descriptor array and every answer buffer are released here, also on the
                // early PARAM_ERR return, where the pointers are still zero and are skipped.
                if (stRReq.pRegPrm != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(stRReq.pRegPrm);
                }

                foreach (MAP_RegRans pRB in pAnsPrm)
                {
                    if (pRB.pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pRB.pBuffer);
                    }
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Writes a whole public parameter block for one 1-based station to the same 50-word area
        /// that SetAxisCtrlCommonPrm reads. A block read there, adjusted and passed here therefore
        /// writes its unchanged fields back as they were. RegisterWrite's code is returned as is.
        /// </summary>
        private MAWErrorCode SetOUTAXIS_PUB(int in_StationNo, ref __MARGST_OUTAXIS_PUB in_Prm)
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            int index;
            int size;

            MAP_RegWblk[] pWBlk = new MAP_RegWblk[1];
            MAP_RegWans[] pWAns = new MAP_RegWans[1];
            MAP_RegWreq stWReq = new MAP_RegWreq();

            try
            {
                ushort axisIdx = (ushort)(in_StationNo - 1);

                index = 0;
                // The struct is copied into its own unmanaged buffer whose pointer travels inside
                // the descriptor. That buffer has to stay allocated until RegisterWrite returns,
                // and finally frees it afterwards.
                size = Marshal.SizeOf(in_Prm);
                pWBlk[index].Reg = CRegisterDefine.REGTYPE_M;
                pWBlk[index].Type = CRegisterDefine.DATATYPE_WORD;
                pWBlk[index].Address = (ushort)(100 + (50 * axisIdx));
                pWBlk[index].Number = (ushort)(size / 2);
                pWBlk[index].pBuffer = Marshal.AllocCoTaskMem(size);
                Marshal.StructureToPtr(in_Prm, pWBlk[index].pBuffer, false);

                stWReq.BlockCnt = 1;
                stWReq.ErrorInf = 0;
                stWReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegWblk)) * pWBlk.Length);
                // BlockCnt is fixed at 1, so only the first descriptor is copied into the request.
                Marshal.StructureToPtr(pWBlk[0], stWReq.pRegPrm, false);

                errorCode = CFunctionManager.GetInstance().RegisterWrite(ref stWReq, ref pWAns);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Frees the data buffer and any mask buffer of the single block, then the
                // descriptor array. A zero pointer means that allocation never took place.
                for (index = 0; index < 1; index++)
                {
                    if (pWBlk[index].pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pWBlk[index].pBuffer);
                    }

                    if (pWBlk[index].pBufferMask != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pWBlk[index].pBufferMask);
                    }
                }

                if (stWReq.pRegPrm != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(stWReq.pRegPrm);
                }
            }

            return errorCode;
        }
        #endregion

        #region プロジェクト設定用機能
        /// <summary>
        /// Pushes per-axis settings for every servo unit in the chart: a motor/overtravel flag
        /// word, then PSET width, start position and start speed as long values. Non-servo units
        /// are skipped. The loop stops on the first failure and returns that code, and axes handled
        /// before it stay written. With no servo units nothing is sent and OK is returned.
        /// </summary>
        public MAWErrorCode SetOutAxis()
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                if (projectData == null)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }

                decimal wkData;
                // The mask is the complement of the two flags, so it has zero bits only at the
                // linear-motor and overtravel-disable positions. It is built once and passed with
                // every axis.
                UInt16 data = _Define.AFUNC_MLINEAR;
                data = (UInt16)(data | _Define.AFUNC_OTDISABLE);
                UInt16 mask = (UInt16)~data;

                foreach (CUnitDefBase unitDefBase in projectData.ChartDef.UnitDefList)
                {
                    CServoUnitDef axisUnitDef = unitDefBase as CServoUnitDef;
                    if (null == axisUnitDef)
                    {
                        continue;
                    }

                    //----------
                    // 軸定義
                    //----------
                    ushort indexAxis = (ushort)(axisUnitDef.StationNo - 1);

                    // setData starts at zero, so each flag is set only when its condition holds. A
                    // linear motor with overtravel disabled sets both bits, and a non-linear motor
                    // with overtravel enabled sends 0.
                    ushort setData = 0;
                    // setOT設定
                    if (axisUnitDef.MotorType == MAWorks.Data.MotorTypes.Linear)
                    {
                        setData = (UInt16)(setData | _Define.AFUNC_MLINEAR);
                    }

                    if (axisUnitDef.OTSetting == OTSettings.Disable)
                    {
                        setData = (UInt16)(setData | _Define.AFUNC_OTDISABLE);
                    }
                    // Flag words are 8 apart starting at word 4200, so station 2 writes word 4208.
                    errorCode = CFunctionManager.GetInstance().RegisterWriteBit(CRegisterDefine.REGTYPE_M, (ushort)(4200 + (8 * indexAxis)), setData, mask);
                    if (errorCode != MAWErrorCode.OK)
                    {
                        break;
                    }

                    //PSET遅延
                    wkData = axisUnitDef.PSetWidth * (decimal)(Math.Pow(10, 3));
                    // Word 128 + 50 × index lies inside the same 50-word per-axis block that
                    // SetAxisCtrlCommonPrm reads from word 100, at offset 28. Start position and
                    // start speed follow at offsets 30 and 32. A PSET width of 0.01 is sent as 10.
                    errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, (ushort)(128 + (50 * indexAxis)), (uint)wkData);
                    if (errorCode != MAWErrorCode.OK)
                    {
                        break;
                    }


                    //原点位置
                    wkData = axisUnitDef.StartPosition * (decimal)(Math.Pow(10, 3));
                    // Start position may be negative, so it is cast to int first and then
                    // reinterpreted as uint without a check. For example, −1.5 becomes −1500 and
                    // is sent as 4294965796.
                    errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, (ushort)(130 + (50 * indexAxis)), unchecked((uint)(int)wkData));
                    if (errorCode != MAWErrorCode.OK)
                    {
                        break;
                    }

                    //原点速度
                    wkData = axisUnitDef.StartSpeed * (decimal)(Math.Pow(10, 3));
                    // Start speed must be non-negative, because a negative value overflows the
                    // uint cast and reaches the catch.
                    errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, (ushort)(132 + (50 * indexAxis)), (uint)wkData);
                    if (errorCode != MAWErrorCode.OK)
                    {
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;

        }

        /// <summary>
        /// Packs a four-part dotted version into one 32-bit value, one byte per part with the first
        /// part highest, and writes it to word 5518. Any count of parts other than four returns
        /// PARAM_ERR without writing.
        /// </summary>
        public MAWErrorCode SetMAWorksVersionToMA(string in_Version)
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            try
            {
                string[] inData = in_Version.Split(new char[] { '.' });
                if (inData.Length != 4)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }

                uint wkData = ((uint.Parse(inData[0]) << 24) | (uint.Parse(inData[1]) << 16) | (uint.Parse(inData[2]) << 8) | uint.Parse(inData[3]));
                errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, 5518, wkData);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;

        }



        /// <summary>
        /// Writes the hold time to word 12 in hundredths. Without an argument, the chart's
        /// HoldTimes list is used.
        /// </summary>
        public MAWErrorCode SetHoldLineToMA(
            List<decimal> in_HoldTime = null
            )
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            decimal wkData = 0;
            try
            {

                if (projectData == null)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }

                if (in_HoldTime == null)
                {
                    in_HoldTime = projectData.ChartDef.HoldTimes;
                }

                // Only the first entry is taken, because the loop breaks after one pass. An empty
                // list leaves wkData at 0, so 0 is written. A first entry of 1.25 sends 125.
                foreach (decimal holdTime in in_HoldTime)
                {
                    wkData = holdTime * (decimal)(Math.Pow(10, 2));
                    break;
                }

                //保持線
                errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, 12, (uint)wkData);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;

        }
        /// <summary>
        /// Writes the chart repeat count to word 10. Only the Count repeat type sends
        /// ChartRepeatCount, and every other type sends 0.
        /// </summary>
        public MAWErrorCode SetChartLoopToMA()
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            uint wkData =0;

            try
            {

                if (projectData == null)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }

                if (projectData.ChartDef.ChartRepeatType == ChartRepeatTypes.Count)
                {
                    wkData = projectData.ChartDef.ChartRepeatCount;
                }

                //繰り返し回数
                errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, 10, wkData);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;

        }
        /// <summary>
        /// Writes the chart cycle to word 4002 in hundredths, truncated, so 12.345 becomes 1234.
        /// </summary>
        public MAWErrorCode SetEndLineToMA()
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            uint wkData = 0;

            try
            {

                if (projectData == null)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }


                wkData = (uint)(projectData.ChartDef.ChartCycle * (decimal)(Math.Pow(10, 2)));

                //チャート時間
                errorCode = CFunctionManager.GetInstance().RegisterWriteLONG(CRegisterDefine.REGTYPE_M, 4002, wkData);

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;

        }


        /// <summary>
        /// Brings running axes to a stop. It finds which of stations 1 to 4 have a servo
        /// definition, reads their status words, keeps those with bit 0 set, then writes the stop
        /// bit on and straight off again for them. With no defined axis it turns on the SIGI_RESET
        /// main signal instead and returns OK. With no running axis it writes nothing.
        /// </summary>
        public MAWErrorCode EmergencyStop()
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            List<int> axisList = new List<int>();
            List<ushort> axisStatus = null;

            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                //制御対象となっている軸を対象に行う
                if (projectData == null)
                {
                    errorCode = MAWErrorCode.PARAM_ERR;
                    return errorCode;
                }

                // Only stations 1 to 4 are checked, and axisList holds 1-based station numbers in
                // ascending order.
                for (int iAxisIndex = 0; iAxisIndex < 4; iAxisIndex++)
                {
                    CServoUnitDef servo = projectData.ChartDef.GetServoUnitDef(iAxisIndex + 1);
                    if (servo == null)
                    {
                        continue;
                    }

                    // 制御対象となっている軸を格納する
                    axisList.Add((iAxisIndex + 1));
                }

                if (axisList.Count <= 0)
                {
                    // 制御対象となっている軸が無い場合
                    // メインシグナルをリセットする
                    SetMainSignal_On("SIGI_RESET");
                    return errorCode;
                }

                // 各軸のステータス取得
                errorCode = EmergencyStop_Read(axisList, out axisStatus);
                // On a read failure the code is returned before any write. On success axisStatus
                // matches axisList index by index.
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                // 稼働中の軸を取得する
                for (int iIndex = axisStatus.Count - 1; iIndex >= 0; iIndex--)
                {
                    // The loop runs from the end so that RemoveAt never shifts an entry not yet
                    // visited. With axes 1 and 3 defined and statuses 1 and 0, only axis 1
                    // remains.
                    ushort status = axisStatus[iIndex];

                    // 稼働中のみ残す
                    if ((status & 1) != 1)
                    {
                        axisList.RemoveAt(iIndex);
                    }
                }

                if (axisList.Count <= 0)
                {
                    // 稼働中の軸が無い場合はやらない
                    return errorCode;
                }

                // 減速停止指令のON設定
                errorCode = EmergencyStop_Write(axisList, true);
                // A failed on write skips the off write. Otherwise bit 0 is pulsed on and then
                // off.
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                // 減速停止指令のOFF設定
                errorCode = EmergencyStop_Write(axisList, false);
                // If the off write fails, its code is returned and the cached word keeps bit 0
                // set.
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return errorCode;
        }

        /// <summary>
        /// Reads the status word of all four axes in one request, at words 1200, 1300, 1400 and
        /// 1500, whatever in_AxisLst holds. It then returns the words for the listed 1-based axes
        /// in list order. On a failed read the output list stays empty.
        /// </summary>
        private MAWErrorCode EmergencyStop_Read(List<int> in_AxisLst, out List<ushort> out_AxisStatusLst)
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            int axisCout = 4;

            ushort readData;
            MAP_RegRblk[] pRRBlk = new MAP_RegRblk[axisCout];
            MAP_RegRreq stRReq = new MAP_RegRreq();
            MAP_RegRans[] pRAns = new MAP_RegRans[axisCout];


            out_AxisStatusLst = new List<ushort>();

            try
            {
                for (int iIndex = 0; iIndex < axisCout; iIndex++)
                {
                    
                    pRRBlk[iIndex].Reg = CRegisterDefine.REGTYPE_M;
                    pRRBlk[iIndex].Type = CRegisterDefine.DATATYPE_WORD;
                    pRRBlk[iIndex].Address = (ushort)(1200 + (100 * iIndex));  // 軸状態レジスタ
                    pRRBlk[iIndex].Number = 1;
                    // Each answer buffer holds Number words of 2 bytes each, here one word.
                    pRAns[iIndex].Size = (uint)(2 * pRRBlk[iIndex].Number);
                    pRAns[iIndex].pBuffer = Marshal.AllocCoTaskMem((int)pRAns[iIndex].Size);

                }

                stRReq.BlockCnt = (ushort)axisCout;
                stRReq.ErrorInf = 0;
                stRReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * pRRBlk.Length);
                IntPtr pWorkPrm = stRReq.pRegPrm;

                for (int iIndex = 0; iIndex < axisCout; iIndex++)
                {
                    Marshal.StructureToPtr(pRRBlk[iIndex], pWorkPrm, false);
                    pWorkPrm += (Marshal.SizeOf(pRRBlk[iIndex]));
                }

                errorCode = CFunctionManager.GetInstance().RegisterRead(ref stRReq, ref pRAns);
                if (errorCode == MAWErrorCode.OK)
                {
                    foreach (int iAxis in in_AxisLst)
                    {
                        // iAxis - 1 indexes the four answers, so an axis outside 1 to 4 throws and
                        // reaches the catch.
                        readData = (ushort)Marshal.PtrToStructure(pRAns[iAxis - 1].pBuffer, typeof(ushort));
                        out_AxisStatusLst.Add(readData);
                    }
                }

            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                for (int iIndex = 0; iIndex < axisCout; iIndex++)
                {
                    if (pRAns[iIndex].pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pRAns[iIndex].pBuffer);
                    }
                }
                if (stRReq.pRegPrm != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(stRReq.pRegPrm);
                }
            }
            return errorCode;
        }

        /// <summary>
        /// Sets or clears bit 0 of each listed axis's control word in one write. The word is built
        /// from the cached _AxisCtrl_Hosts value, so other bits keep what was last written. The
        /// lock keeps this read-modify-write and the cache update together.
        /// </summary>
        private MAWErrorCode EmergencyStop_Write(List<int> in_AxisLst, bool in_IsOn)
        {
            lock (_AxisCtrl_HostsRW)
            {
                MAWErrorCode ret = MAWErrorCode.OK;

                int count = in_AxisLst.Count;
                int iIndex = 0;

                MAP_RegWblk[] pWBlk = new MAP_RegWblk[count];
                MAP_RegWans[] pWAns = new MAP_RegWans[count];
                MAP_RegWreq stWReq = new MAP_RegWreq();

                Dictionary<int, ushort> dAxisHost = new Dictionary<int, ushort>();

                try
                {
                    foreach (int iAxis in in_AxisLst)
                    {
                        ushort axisIdx = (ushort)(iAxis - 1);

                        // Bit 0 is cleared and then optionally set, so a cached 0x0006 becomes
                        // 0x0007 for on and stays 0x0006 for off.
                        ushort host = this._AxisCtrl_Hosts[axisIdx];
                        UInt16 data = 1;
                        ushort mask = (UInt16)~data;

                        host &= mask;
                        if (in_IsOn)
                        {
                            host |= data;
                        }
                        // New values are staged here and copied to the cache only after a
                        // successful write, so a failed write leaves the cache as it was. A
                        // duplicate axis makes Add throw, and the catch receives it.
                        dAxisHost.Add(axisIdx, host);

                        pWBlk[iIndex].Reg = CRegisterDefine.REGTYPE_M;
                        pWBlk[iIndex].Type = CRegisterDefine.DATATYPE_WORD;
                        // Control words are 8 apart starting at word 4201, each one word after the
                        // flag word that SetOutAxis writes at 4200 + 8 × index. Station 2 uses
                        // word 4209.
                        pWBlk[iIndex].Address = (ushort)(4201 + (8 * axisIdx));
                        pWBlk[iIndex].Number = 1;
                        // Two bytes hold the single ushort word.
                        pWBlk[iIndex].pBuffer = Marshal.AllocCoTaskMem(2);
                        Marshal.StructureToPtr(host, pWBlk[iIndex].pBuffer, false);

                        iIndex++;
                    }

                    stWReq.BlockCnt = (ushort)count;
                    stWReq.ErrorInf = 0;
                    // All descriptors, each carrying its own buffer pointer, are copied back to
                    // back into one unmanaged array for the request.
                    stWReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegWblk)) * pWBlk.Length);
                    IntPtr ipWork = stWReq.pRegPrm;

                    for (int i = 0; i < pWBlk.Length; i++)
                    {
                        Marshal.StructureToPtr(pWBlk[i], ipWork, false);
                        ipWork = ipWork + (Marshal.SizeOf(pWBlk[i]));
                    }

                    ret = CFunctionManager.GetInstance().RegisterWrite(ref stWReq, ref pWAns);
                    if (ret == MAWErrorCode.OK)
                    {
                        foreach(int axis in dAxisHost.Keys)
                        {
                            this._AxisCtrl_Hosts[axis] = dAxisHost[axis];
                        }
                    }
                }
                catch (Exception ex)
                {
                    CMAException.ThrowException(ex);
                }
                finally
                {
                    // count blocks were declared, so every one is checked. A block left unfilled
                    // after an exception still has zero pointers.
                    for (iIndex = 0; iIndex < count; iIndex++)
                    {
                        if (pWBlk[iIndex].pBuffer != IntPtr.Zero)
                        {
                            Marshal.FreeCoTaskMem(pWBlk[iIndex].pBuffer);
                        }

                        if (pWBlk[iIndex].pBufferMask != IntPtr.Zero)
                        {
                            Marshal.FreeCoTaskMem(pWBlk[iIndex].pBufferMask);
                        }
                    }

                    if (stWReq.pRegPrm != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(stWReq.pRegPrm);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Compares the project's parameter image with the controller's. It clears the wk_MAChg
        /// working fields, builds both images, fills any zero project IP, subnet mask or gateway
        /// from the controller, and asks the user when the network settings still differ. The hold
        /// line and every axis RefPos are zeroed in both images so they never count. Both images
        /// are then marshalled and compared, and any difference returns INF_VERIFY_DISCORD.
        /// </summary>
        public MAWErrorCode Verify()
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;
            __MARGST_VERIFY outDatas;
            outDatas = new __MARGST_VERIFY();

            __MARGST_VERIFY inDatas;
            inDatas = new __MARGST_VERIFY();

            IntPtr myOutBuf = IntPtr.Zero;
            IntPtr myInBuf = IntPtr.Zero;

            CProjectData projectData =  CData.GetInstance().ProjectData;

            try
            {
                // MA IPアドレスチェック用の変数初期化
                projectData.CommunicationSetting.ConnectSetting.wk_MAChg_IsChange = true;
                // With IsChange set true just above, the three addresses start at 0, and later
                // steps record which controller values were adopted.
                projectData.CommunicationSetting.ConnectSetting.wk_MAChg_IPAddress = 0;
                projectData.CommunicationSetting.ConnectSetting.wk_MAChg_SubnetMask = 0;
                projectData.CommunicationSetting.ConnectSetting.wk_MAChg_DefaultGateway = 0;

                //プロジェクトデータを取得
                errorCode = Verify_GetProjectInfo(ref outDatas);
                if (MAWErrorCode.OK != errorCode)
                {
                    return errorCode;
                }

                //MAの状態を取得
                errorCode = Verify_GetMAInfo(ref inDatas);
                if (MAWErrorCode.OK != errorCode)
                {
                    return errorCode;
                }


                //プロジェクト_IPアドレス、サブネットマスク、デフォルトゲートウェイが0の場合、MAの値を採用する
                if (outDatas.TransParam.myIP == 0)
                {
                    // A zero project field counts as unset. The controller's value is copied into
                    // the project image and recorded in the matching wk_MAChg field.
                    outDatas.TransParam.myIP = inDatas.TransParam.myIP;
                    projectData.CommunicationSetting.ConnectSetting.wk_MAChg_IPAddress = inDatas.TransParam.myIP;
                }
                if (outDatas.TransParam.subnetMask == 0)
                {
                    outDatas.TransParam.subnetMask = inDatas.TransParam.subnetMask;
                    projectData.CommunicationSetting.ConnectSetting.wk_MAChg_SubnetMask = inDatas.TransParam.subnetMask;
                }
                if (outDatas.TransParam.gWIP == 0)
                {
                    outDatas.TransParam.gWIP = inDatas.TransParam.gWIP;
                    projectData.CommunicationSetting.ConnectSetting.wk_MAChg_DefaultGateway = inDatas.TransParam.gWIP;
                }

                //プロジェクト_IPアドレス、サブネットマスク、デフォルトゲートウェイがMAと異なる場合、ユーザに確認を促す
                if (
                    (outDatas.TransParam.myIP != inDatas.TransParam.myIP)
                    || (outDatas.TransParam.subnetMask != inDatas.TransParam.subnetMask)
                    || (outDatas.TransParam.gWIP != inDatas.TransParam.gWIP)
                    )
                {

                    // Reversing the four bytes moves the high byte of myIP to the low byte, which
                    // IPAddress prints first on a little-endian host. The shown text therefore
                    // reads from the high byte down.
                    Byte[] bArray = BitConverter.GetBytes(outDatas.TransParam.myIP);
                    Byte[] newBArray = bArray.Reverse().ToArray();
                    uint i32 = BitConverter.ToUInt32(newBArray, 0);
                    IPAddress myIP = new IPAddress(i32);

                    string message = string.Format(YeResource.GetString("MESSAGE_CONNECT_ISCHG_MAIP"),
                        myIP.ToString());

                    MessageBoxResult res = CFunctionManager.GetInstance().showMessageBox(message,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Asterisk);


                    // Answering No adopts all three controller values in both the image and the
                    // wk_MAChg fields, and sets IsChange false. Yes keeps the project values,
                    // including any filled in from the controller above.
                    if (MessageBoxResult.No == res)
                    {
                        //「IPアドレス情報」を変更しない場合、MAの情報を継承する
                        projectData.CommunicationSetting.ConnectSetting.wk_MAChg_IsChange = false;
                        projectData.CommunicationSetting.ConnectSetting.wk_MAChg_IPAddress = inDatas.TransParam.myIP;
                        projectData.CommunicationSetting.ConnectSetting.wk_MAChg_SubnetMask = inDatas.TransParam.subnetMask;
                        projectData.CommunicationSetting.ConnectSetting.wk_MAChg_DefaultGateway = inDatas.TransParam.gWIP;

                        outDatas.TransParam.myIP = inDatas.TransParam.myIP;
                        outDatas.TransParam.subnetMask = inDatas.TransParam.subnetMask;
                        outDatas.TransParam.gWIP = inDatas.TransParam.gWIP;
                    }

                }




                //プロジェクト_保持線、MA保持時間、サーボ_0値として取り扱う
                outDatas.OutProg_Pub.HoldLine = 0;
                inDatas.OutProg_Pub.HoldLine = 0;


                //プロジェクト_原点復帰値、MA保持時間、サーボ_0値として取り扱う
                for (int i = 0; i < outDatas.OutAxis_Pubs.OutAxis_Pub.Length; i++)
                {
                    outDatas.OutAxis_Pubs.OutAxis_Pub[i].RefPos = 0;
                }
                for (int i = 0; i < inDatas.OutAxis_Pubs.OutAxis_Pub.Length; i++)
                {
                    inDatas.OutAxis_Pubs.OutAxis_Pub[i].RefPos = 0;
                }

                // Both images share one struct type, so a single size serves both buffers, and
                // IsDiffBuffer compares tSize bytes.
                int tSize = Marshal.SizeOf(outDatas);
                myOutBuf = Marshal.AllocCoTaskMem(tSize);
                Marshal.StructureToPtr(outDatas, myOutBuf, false);


                myInBuf = Marshal.AllocCoTaskMem(tSize);
                Marshal.StructureToPtr(inDatas, myInBuf, false);


                // A difference anywhere in the marshalled bytes makes the verify report a
                // mismatch. Otherwise errorCode stays OK.
                if (CMAProvider.GetInstance().IsDiffBuffer((uint)tSize, myOutBuf, myInBuf))
                {
                    errorCode = MAWErrorCode.INF_VERIFY_DISCORD;

                }




            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);

            }
            finally
            {
                // Both buffers are freed even after an early return, where they are still zero and
                // are skipped.
                if (IntPtr.Zero != myOutBuf)
                {
                    Marshal.FreeCoTaskMem(myOutBuf);
                }

                if (IntPtr.Zero != myInBuf)
                {
                    Marshal.FreeCoTaskMem(myInBuf);
                }
            }


            return errorCode;

        }

        /// <summary>
        /// Fills each member of the project image in a fixed order after
        /// SetLogicalIndexToProjectWork. It stops at the first failure and returns its code, and
        /// members after that point keep the values they already held.
        /// </summary>
        private MAWErrorCode Verify_GetProjectInfo(ref __MARGST_VERIFY ref_pj)
        {
            MAWErrorCode errorCode = MAWErrorCode.OK;

            try
            {
                errorCode = SetLogicalIndexToProjectWork();
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_OUTPROG_PUB(ref ref_pj.OutProg_Pub);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_OUTAXIS_PUBs(ref ref_pj.OutAxis_Pubs);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_OUTPROG(ref ref_pj.OutProg);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_SETAXISs(ref ref_pj.SetAxes);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_OUTAXISs(ref ref_pj.AxisFuncs);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_TRANSPARAM(ref ref_pj.TransParam);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_CONNECTPORT(ref ref_pj.ConnectParam);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_LOGICALSTATION(ref ref_pj.LogicalStation);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }


                errorCode = Get_MARGST_OUTSIGNALASSIGN(ref ref_pj.OutSignalAssign);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }


                errorCode = Get_MARGST_INSIGNALASSIGN(ref ref_pj.InSignalAssign);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }


                errorCode = Get_MARGST_EVENTAXDATAs(ref ref_pj.EventAxDatas);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_EVENTOUTDATAs(ref ref_pj.EventOutDatas);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }

                errorCode = Get_MARGST_EVENTINDATAs(ref ref_pj.EventInDatas);
                if (errorCode != MAWErrorCode.OK)
                {
                    return errorCode;
                }


            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);

            }

            return errorCode;

        }

        #endregion
    }
}
