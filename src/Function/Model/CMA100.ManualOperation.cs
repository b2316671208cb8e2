/*
 * Turns manual-operation requests into writes to M-type registers through the CFunctionManager
 * singleton. The requests cover speed override, single external outputs, and jog, step, absolute,
 * homing and home-offset moves for one servo axis. Each method resolves its target from the
 * project data and returns PARAM_ERR without writing when the target or option is not recognised.
 * Axis methods scale decimal inputs by 1000 and pick addresses from a 50-word block per station.
 * Single words go through RegisterWriteWORD or RegisterWriteBit, while multi-value moves pack
 * several blocks into unmanaged memory for one RegisterWrite call. SetJOG alone reads and updates
 * the cached _AxisCtrl_Hosts command words, under a lock.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorksProvider;

namespace MAWorks.Function.Model
{
    internal partial class CMA100
    {
        #region ロボット全体 - OVERRIDE制御

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// ロボット全体OVERRIDE制御実行
        /// </summary>
        /// <param name="in_Override">OVERRIDE制御の設定</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetOverride_On(OverRides in_Override)
        {
            // Maps the requested override to a two-bit value and writes it to M4001 with one bit
            // write; the project data is not consulted here.
            MAWErrorCode rtn = MAWErrorCode.OK;

            try
            {
                // 768 is 0x0300, bits 8 and 9; every Ov value below lies inside those two bits,
                // and the complement 0xFCFF is what RegisterWriteBit receives as its mask
                // argument.
                ushort OvMask = 768;
                ushort OvMaskP = (ushort)(~OvMask);

                ushort Ov;
                // Percent_100 clears both bits, Percent_50 sets bit 9 (512) and Percent_25 sets
                // bit 8 (256), so the field never holds 768.
                if (OverRides.Percent_100 == in_Override)
                {
                    Ov = 0;
                }
                else if (OverRides.Percent_50 == in_Override)
                {
                    Ov = 512;
                }
                else if (OverRides.Percent_25 == in_Override)
                {
                    Ov = 256;
                }
                else
                {
                    // Jumping to FUNC_END skips the register write, so an unrecognised override
                    // value changes nothing on the controller.
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }
                rtn = CFunctionManager.GetInstance().RegisterWriteBit(CRegisterDefine.REGTYPE_M, 4001, Ov, OvMaskP);
            }
            catch (Exception e)
            {
                // Every exception, including one raised by the register write, is handed to
                // CMAException.ThrowException; if that call returns, rtn is returned as it stood.
                CMAException.ThrowException(e);
            }
            FUNC_END:

            return rtn;
        }

        #endregion

        #endregion

        #region 外部出力 - 個別制御

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// 外部出力ON/OFF実行
        /// </summary>
        /// <param name="in_Id">出力信号定義ID</param>
        /// <param name="in_SubId">出力信号定義サブID</param>
        /// <param name="in_IsOn">ON/OFF設定</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetCmdOut_OnOrOff(string in_Id, string in_SubId, bool in_IsOn)
        {
            // Finds the requested signal among the defined output bindings and writes 1 or 0 as a
            // whole word to that output's register, M500 plus four words per defined binding
            // before it.
            MAWErrorCode rtn = MAWErrorCode.OK;

            CProjectData prjData = CData.GetInstance().ProjectData;

            ushort data = 0; //データ
            int SigCnt = 0;  //出力信号カウンタ
            bool IsOutSigExist = false;

            try
            {
                // A missing project is reported through ThrowMAException rather than the return
                // code, unlike the PARAM_ERR returned below for an unknown signal.
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                //出力信号定義IDにてレジスタ定義を取得し、設定値を設定します
                SigCnt = 0;
                IsOutSigExist = false;
                // Bindings are scanned in list order and the first entry whose SignalId and
                // SignalSubId both match wins; later duplicates are never reached.
                foreach (MAWorks.Data.CBindInfo info in prjData.ChartDef.OutputSignalBindList)
                {
                    // 未定義はコマンド外部出力信号ではない
                    if (info.ModuleId.Length <= 0 || MAWorks.Data.SignalTypes.Unknown == info.SignalType)
                        continue;

                    // Entries with an empty ModuleId or Unknown type are skipped without counting,
                    // so SigCnt is the number of defined bindings before the match. Example: list
                    // [defined A, undefined X, defined B, defined C]; asking for C skips X, counts
                    // A and B, gives SigCnt 2 and writes to M508.
                    if (info.SignalId != in_Id || info.SignalSubId != in_SubId)
                    {
                        SigCnt++;
                        continue;
                    }
                    else
                    {
                        IsOutSigExist = true;
                        break;
                    }
                }
                // With no match nothing is written and PARAM_ERR is returned; an empty binding
                // list ends here as well.
                if (!IsOutSigExist)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }


                // The output state is a full word of 1 or 0, not a bit within a shared word, so
                // each output has a register of its own.
                data = (ushort)(in_IsOn ? 1 : 0);

                // The four-word stride ties each address to the binding's position among defined
                // bindings; adding or reordering defined bindings ahead of a signal moves its
                // address.
                rtn = CFunctionManager.GetInstance().RegisterWriteWORD(CRegisterDefine.REGTYPE_M, (uint)(500 + 4 * SigCnt), data);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            FUNC_END:
            return rtn;
        }

        /// <summary>
        /// ETHERCAT出力信号モード情報による出力命令 信号制御
        /// </summary>
        /// <param name="in_IsOn">ON/OFF設定</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetEtherAns_OnOrOff(bool in_IsOn)
        {
            // Writes 1 or 0 as a whole word to M14; there is no lookup or validation, so only the
            // register write or an exception can change the result from OK.
            MAWErrorCode rtn = MAWErrorCode.OK;
            ushort data = 0; //データ

            try
            {
                data = (ushort)(in_IsOn? 1  : 0);
                rtn = CFunctionManager.GetInstance().RegisterWriteWORD(CRegisterDefine.REGTYPE_M, 14, data);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }

            return rtn;
        }
        #endregion

        #endregion


        #region ジョグ 【本体システムIF】

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// JOG実行
        /// </summary>
        /// <param name="in_Id">信号ID</param>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Speed">移動速度</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetJOG(string in_Id, string in_UnitName, decimal in_Speed)
        {
            // The lock serialises the read-modify-write of the cached command word, so two
            // concurrent jog calls cannot lose each other's bit changes between reading and
            // storing _AxisCtrl_Hosts.
            lock (this._AxisCtrl_HostsRW)
            {
                MAWErrorCode rtn = MAWErrorCode.OK;
                CProjectData prjData = CData.GetInstance().ProjectData;
                // Two blocks go out in one request, the jog speed and the axis command word;
                // regRes receives one answer per block.
                MAP_RegWblk[] regPrm = new MAP_RegWblk[2];
                MAP_RegWans[] regRes = new MAP_RegWans[2];
                MAP_RegWreq regReq = new MAP_RegWreq();

                try
                {
                    // Leaving through goto FUNC_END still runs the finally block, which frees only
                    // buffers whose pointers were set, so early exits free nothing twice and leak
                    // nothing.
                    if (null == prjData)
                    {
                        CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                        goto FUNC_END;
                    }

                    // Only servo units carry a station number; a missing unit or a unit of another
                    // kind gives PARAM_ERR.
                    var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                    var servoUnit = unit as CServoUnitDef;
                    if (null == servoUnit)
                    {
                        rtn = MAWErrorCode.PARAM_ERR;
                        goto FUNC_END;
                    }

                    // Station numbers start at 1, so station 1 is index 0; the index selects both
                    // the cached host word and the 50-word register block of the axis.
                    ushort index = (ushort)(servoUnit.StationNo - 1);

                    // Guards the list index: with three cached words, station 4 would read past
                    // the end, so it is rejected before any memory is allocated.
                    if (this._AxisCtrl_Hosts == null || this._AxisCtrl_Hosts.Count < servoUnit.StationNo)
                    {
                        rtn = MAWErrorCode.PARAM_ERR;
                        goto FUNC_END;
                    }

                    // A copy of the cached command word; the cache itself changes only after the
                    // controller accepts the write.
                    var host = this._AxisCtrl_Hosts[index];

                    ushort Ov;
                    // SIGSVI_PMOVn sets bit 1 (value 2) and SIGSVI_NMOVn sets bit 2 (value 4); any
                    // other id writes nothing.
                    if ("SIGSVI_PMOVn" == in_Id)
                    {
                        Ov = 1 << 1;
                    }
                    else if ("SIGSVI_NMOVn" == in_Id)
                    {
                        Ov = 1 << 2;
                    }
                    else
                    {
                        rtn = MAWErrorCode.PARAM_ERR;
                        goto FUNC_END;
                    }
                    // Clearing the bit and then setting it leaves that bit on and every other bit
                    // of the cached word as it was.
                    ushort OvMaskP = (ushort)(~Ov);
                    host &= OvMaskP;
                    host |= Ov;

                    // Speed is scaled by 1000 and truncated toward zero: 12.3456 gives 12345.6 and
                    // then 12345. Converting a negative or too-large decimal to uint throws
                    // OverflowException, which ends in the catch below.
                    decimal dSpeed = in_Speed * (decimal)Math.Pow(10, 3);
                    uint iSpeed = (uint)dSpeed;

                    int i = 0;
                    // Block 0 is the 32-bit jog speed at M106 plus 50 per axis, written as two
                    // words from a 4-byte buffer; for station 3 (index 2) that is M206.
                    regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                    regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                    regPrm[i].Address = 106u + 50u * index;
                    regPrm[i].Number = 2;
                    regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                    Marshal.StructureToPtr(iSpeed, regPrm[i].pBuffer, false);

                    i++;
                    // Block 1 is the 16-bit command word at M4201 plus 8 per axis, so station 3
                    // uses M4217.
                    regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                    regPrm[i].Type = CRegisterDefine.DATATYPE_WORD;
                    regPrm[i].Address = 4201u + 8u * index;
                    regPrm[i].Number = 1;
                    regPrm[i].pBuffer = Marshal.AllocCoTaskMem(2);
                    // The whole 16-bit command word is sent, so every bit the cache holds for this
                    // axis is written, not only the new one.
                    Marshal.StructureToPtr(host, regPrm[i].pBuffer, false);

                    // BlockCnt must equal the number of blocks copied into pRegPrm below.
                    regReq.BlockCnt = 2; // ブロック数
                    regReq.ErrorInf = 0;
                    // One contiguous unmanaged array large enough for every MAP_RegWblk in regPrm.
                    regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);

                    IntPtr ptr = regReq.pRegPrm;

                    // 構造体（アンマネージド配列）へコピー
                    for (int cnt = 0; cnt < regPrm.Length; cnt++)
                    {
                        // Each block is copied by value into the next slot; only the pBuffer
                        // pointers travel with it, so those buffers must stay allocated until
                        // RegisterWrite returns, which holds because they are freed in finally.
                        Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                        ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                    }

                    // All blocks are handed over in a single request, so speed and command word
                    // are written together.
                    rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);

                    if (MAWErrorCode.OK == rtn)
                    {
                        // Storing the new word only on OK keeps the cache equal to the last value
                        // the controller accepted; a failed write leaves the earlier bits in
                        // place.
                        this._AxisCtrl_Hosts[index] = host;
                    }
                }
                catch (Exception e)
                {
                    CMAException.ThrowException(e);
                }
                finally
                {
                    // Frees every buffer this method allocated; pBufferMask is never set here and
                    // stays zero, so its check skips the free, and entries not reached before an
                    // exception still hold IntPtr.Zero.
                    for (int cnt = 0; cnt < 2; cnt++)
                    {
                        if (IntPtr.Zero != regPrm[cnt].pBuffer)   Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                        if (IntPtr.Zero != regPrm[cnt].pBufferMask)   Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                    }
                    if (IntPtr.Zero != regReq.pRegPrm)   Marshal.FreeCoTaskMem(regReq.pRegPrm);
                }

                FUNC_END:
                return rtn;
            }
        }
        #endregion
        #endregion


        #region ステップ移動 【本体システムIF】

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// STEP(+)実行
        /// </summary>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Speed">移動速度</param>
        /// <param name="in_Movement">移動量</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetSTEP_P(string in_UnitName, decimal in_Speed, decimal in_Movement)
        {
            // Switches SIGI_JOG_STEP on, then writes step distance, speed and a second copy of the
            // speed for the axis in one three-block request.
            MAWErrorCode rtn = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            MAP_RegWblk[] regPrm = new MAP_RegWblk[3];
            MAP_RegWans[] regRes = new MAP_RegWans[3];
            MAP_RegWreq regReq = new MAP_RegWreq();

            try
            {
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                var servoUnit = unit as CServoUnitDef;
                if (null == servoUnit)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }

                ushort index = (ushort)(servoUnit.StationNo - 1);

                // The main signal is switched on before any parameter is written; if that fails,
                // its error code is returned and no register block is built.
                rtn = this.SetMainSignal_OnOrOff("SIGI_JOG_STEP", true);
                if (MAWErrorCode.OK != rtn)
                    goto FUNC_END;


                // Distance is scaled by 1000 into an unsigned value: 0.5 gives 500, and a negative
                // distance throws OverflowException in the cast.
                decimal par = in_Movement * (decimal)Math.Pow(10, 3);
                uint dat = (uint)par;
                int i = 0;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                // The positive step distance sits at M108 plus 50 per axis; SetSTEP_N uses M110
                // for its distance and shares the other two addresses.
                regPrm[i].Address = 108u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                par = in_Speed * (decimal)Math.Pow(10, 3);
                dat = (uint)par;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                // The same scaled speed is written to M112 and to M134 of the axis block; SetABS
                // also writes M134, so the most recent of these calls sets its value.
                regPrm[i].Address = 112u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                par = in_Speed * (decimal)Math.Pow(10, 3);
                dat = (uint)par;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 134u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                // Three blocks, matching the length of regPrm and the bound of the free loop in
                // finally; changing the block count means changing all three.
                regReq.BlockCnt = 3; // ブロック数
                regReq.ErrorInf = 0;
                regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);

                IntPtr ptr = regReq.pRegPrm;

                // 構造体（アンマネージド配列）へコピー
                for (int cnt = 0; cnt < regPrm.Length; cnt++)
                {
                    Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                    ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                }

                rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);
            }
            catch (Exception e)
            {
                // After the catch hands the exception on, the finally block still runs, so buffers
                // are released on every path.
                CMAException.ThrowException(e);
            }
            finally
            {
                // Same cleanup rule as SetJOG: only non-zero pointers are freed, so an exit before
                // allocation frees nothing.
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    if (IntPtr.Zero != regPrm[cnt].pBuffer) Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                    if (IntPtr.Zero != regPrm[cnt].pBufferMask) Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                }
                if (IntPtr.Zero != regReq.pRegPrm) Marshal.FreeCoTaskMem(regReq.pRegPrm);
            }

            FUNC_END:

            return rtn;
        }

        /// <summary>
        /// STEP(-)実行
        /// </summary>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Speed">移動速度</param>
        /// <param name="in_Movement">移動量</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetSTEP_N(string in_UnitName, decimal in_Speed, decimal in_Movement)
        {
            // Same sequence as SetSTEP_P; only the distance register differs, M110 instead of
            // M108.
            MAWErrorCode rtn = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            MAP_RegWblk[] regPrm = new MAP_RegWblk[3];
            MAP_RegWans[] regRes = new MAP_RegWans[3];
            MAP_RegWreq regReq = new MAP_RegWreq();

            try
            {
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                var servoUnit = unit as CServoUnitDef;
                if (null == servoUnit)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }

                ushort index = (ushort)(servoUnit.StationNo - 1);

                // SIGI_JOG_STEP is switched on first here too, and a failure stops the method
                // before any allocation.
                rtn = this.SetMainSignal_OnOrOff("SIGI_JOG_STEP", true);
                if (MAWErrorCode.OK != rtn)
                    goto FUNC_END;


                decimal par = in_Movement * (decimal)Math.Pow(10, 3);
                uint dat = (uint)par;
                int i = 0;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                // Negative-direction step distance at M110 plus 50 per axis; station 2 (index 1)
                // gives M160.
                regPrm[i].Address = 110u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                par = in_Speed * (decimal)Math.Pow(10, 3);
                dat = (uint)par;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 112u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                par = in_Speed * (decimal)Math.Pow(10, 3);
                dat = (uint)par;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 134u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                regReq.BlockCnt = 3; // ブロック数
                regReq.ErrorInf = 0;
                regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);

                IntPtr ptr = regReq.pRegPrm;

                // 構造体（アンマネージド配列）へコピー
                for (int cnt = 0; cnt < regPrm.Length; cnt++)
                {
                    Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                    ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                }

                rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    if (IntPtr.Zero != regPrm[cnt].pBuffer) Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                    if (IntPtr.Zero != regPrm[cnt].pBufferMask) Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                }
                if (IntPtr.Zero != regReq.pRegPrm) Marshal.FreeCoTaskMem(regReq.pRegPrm);
            }

            FUNC_END:

            return rtn;
        }
        #endregion
        #endregion


        #region ABS(指定位置移動) 【本体システムIF】

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// ABS実行
        /// </summary>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Speed">移動速度</param>
        /// <param name="in_Position">移動先位置</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetABS(string in_UnitName, decimal in_Speed, decimal in_Position)
        {
            // Writes the target position, the speed and a second copy of the speed for the axis in
            // one three-block request; unlike the step commands, no signal is switched first.
            MAWErrorCode rtn = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            MAP_RegWblk[] regPrm = new MAP_RegWblk[3];
            MAP_RegWans[] regRes = new MAP_RegWans[3];
            MAP_RegWreq regReq = new MAP_RegWreq();

            try
            {
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                var servoUnit = unit as CServoUnitDef;
                if (null == servoUnit)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }

                ushort index = (ushort)(servoUnit.StationNo - 1);


                // The position is cast to a signed int, so negative targets are accepted: -12.5
                // gives -12500, while magnitudes beyond the int range throw OverflowException.
                decimal par = in_Position * (decimal)Math.Pow(10, 3);
                int dat1 = (int)par;
                int i = 0;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                // Target position at M114 plus 50 per axis; SetHomeOffset writes the same address.
                regPrm[i].Address = 114u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat1, regPrm[i].pBuffer, false);

                // Speed is unsigned, so a negative speed throws in the cast.
                par = in_Speed * (decimal)Math.Pow(10, 3);
                uint dat2 = (uint)par;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 116u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat2, regPrm[i].pBuffer, false);

                // dat2 is reused, so M116 and M134 always receive the same speed value.
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 134u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat2, regPrm[i].pBuffer, false);

                regReq.BlockCnt = 3; // ブロック数
                regReq.ErrorInf = 0;
                regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);

                IntPtr ptr = regReq.pRegPrm;

                // 構造体（アンマネージド配列）へコピー
                for (int cnt = 0; cnt < regPrm.Length; cnt++)
                {
                    Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                    ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                }

                rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    if (IntPtr.Zero != regPrm[cnt].pBuffer) Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                    if (IntPtr.Zero != regPrm[cnt].pBufferMask) Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                }
                if (IntPtr.Zero != regReq.pRegPrm) Marshal.FreeCoTaskMem(regReq.pRegPrm);
            }

            FUNC_END:

            return rtn;
        }
        #endregion
        #endregion


        #region HOME制御 【本体システムIF】

        #region 【公開アプリケーションインタフェース】

        /// <summary>
        /// HOME実行
        /// </summary>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Type">HOME方式</param>
        /// <param name="in_Direction">HOME移動方向</param>
        /// <param name="in_Speed">移動速度</param>
        /// <param name="in_ASpeed">加速度</param>
        /// <param name="in_CSpeed">クリープ速度</param>
        /// <param name="in_Dist">押付量</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetHOME(string in_UnitName, HomingType in_Type, HomingDirection in_Direction, decimal in_Speed, decimal in_ASpeed, decimal in_CSpeed, decimal in_Dist)
        {
            // Writes all homing parameters of the axis in one six-block request: method and
            // direction as words, then speed, acceleration, creep speed and push distance as
            // 32-bit values.
            MAWErrorCode rtn = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            // numParam sizes both arrays, sets BlockCnt and bounds the free loop, but the six
            // blocks below are filled by hand, so a new parameter needs both a new block and a new
            // count.
            int numParam = 6;
            MAP_RegWblk[] regPrm = new MAP_RegWblk[numParam];
            MAP_RegWans[] regRes = new MAP_RegWans[numParam];
            MAP_RegWreq regReq = new MAP_RegWreq();

            try
            {
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                var servoUnit = unit as CServoUnitDef;
                if (null == servoUnit)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }

                ushort index = (ushort)(servoUnit.StationNo - 1);


                // The enum is written as its numeric value; method goes to M118 and direction to
                // M119, each a 2-byte buffer with Number 1.
                ushort par1 = (ushort)in_Type;
                int i = 0;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_WORD;
                regPrm[i].Address = 118u + 50u * index;
                regPrm[i].Number = 1;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(2);
                Marshal.StructureToPtr(par1, regPrm[i].pBuffer, false);

                par1 = (ushort)in_Direction;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_WORD;
                regPrm[i].Address = 119u + 50u * index;
                regPrm[i].Number = 1;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(2);
                Marshal.StructureToPtr(par1, regPrm[i].pBuffer, false);

                // Speed, acceleration and creep speed are each scaled by 1000 into unsigned 32-bit
                // values at M120, M122 and M124, two words apart; for example, acceleration 2.5
                // becomes 2500.
                decimal par2 = in_Speed * (decimal)Math.Pow(10, 3);
                uint dat2 = (uint)par2;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 120u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat2, regPrm[i].pBuffer, false);

                par2 = in_ASpeed * (decimal)Math.Pow(10, 3);
                dat2 = (uint)par2;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 122u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat2, regPrm[i].pBuffer, false);

                par2 = in_CSpeed * (decimal)Math.Pow(10, 3);
                dat2 = (uint)par2;
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 124u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat2, regPrm[i].pBuffer, false);

                // Push distance is the only signed value here, so it may be negative: -0.25 gives
                // -250, written to M126.
                int dat3 = (int)(in_Dist * (decimal)Math.Pow(10, 3));
                i++;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 126u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat3, regPrm[i].pBuffer, false);

                regReq.BlockCnt = (uint)numParam; // ブロック数
                regReq.ErrorInf = 0;
                regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);

                IntPtr ptr = regReq.pRegPrm;

                // 構造体（アンマネージド配列）へコピー
                for (int cnt = 0; cnt < regPrm.Length; cnt++)
                {
                    Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                    ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                }

                // The result of this single request is returned unchanged; no cached state or
                // signal is touched afterwards.
                rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                for (int cnt = 0; cnt < numParam; cnt++)
                {
                    if (IntPtr.Zero != regPrm[cnt].pBuffer) Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                    if (IntPtr.Zero != regPrm[cnt].pBufferMask) Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                }
                if (IntPtr.Zero != regReq.pRegPrm) Marshal.FreeCoTaskMem(regReq.pRegPrm);
            }

            FUNC_END:

            return rtn;
        }

        /// <summary>
        /// 原点座標位置
        /// </summary>
        /// <param name="in_UnitName">軸名称</param>
        /// <param name="in_Offset">原点座標位置</param>
        /// <returns>処理結果</returns>
        public MAWErrorCode SetHomeOffset(string in_UnitName, decimal in_Offset)
        {
            // Writes the home offset for the axis; only if that write succeeds does it switch
            // SVI_HMSTn off and back on for the same axis.
            MAWErrorCode rtn = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            MAP_RegWblk[] regPrm = new MAP_RegWblk[1];
            MAP_RegWans[] regRes = new MAP_RegWans[1];
            MAP_RegWreq regReq = new MAP_RegWreq();

            try
            {
                if (null == prjData)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    goto FUNC_END;
                }

                var unit = prjData.ChartDef.GetUnitDef(in_UnitName);
                var servoUnit = unit as CServoUnitDef;
                if (null == servoUnit)
                {
                    rtn = MAWErrorCode.PARAM_ERR;
                    goto FUNC_END;
                }

                ushort index = (ushort)(servoUnit.StationNo - 1);


                // The offset is scaled by 1000 into a signed int, so 3.2 gives 3200; it goes to
                // M114, the register SetABS uses for its target position.
                decimal par = in_Offset * (decimal)Math.Pow(10, 3);
                int dat = (int)par;
                int i = 0;
                regPrm[i].Reg = CRegisterDefine.REGTYPE_M;
                regPrm[i].Type = CRegisterDefine.DATATYPE_LONG;
                regPrm[i].Address = 114u + 50u * index;
                regPrm[i].Number = 2;
                regPrm[i].pBuffer = Marshal.AllocCoTaskMem(4);
                Marshal.StructureToPtr(dat, regPrm[i].pBuffer, false);

                regReq.BlockCnt = 1; // ブロック数
                regReq.ErrorInf = 0;
                regReq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(regPrm[0]) * regPrm.Length);
                IntPtr ptr = regReq.pRegPrm;

                // 構造体（アンマネージド配列）へコピー
                for (int cnt = 0; cnt < regPrm.Length; cnt++)
                {
                    Marshal.StructureToPtr(regPrm[cnt], ptr, false);
                    ptr = (IntPtr)((long)ptr + Marshal.SizeOf(regPrm[cnt]));
                }

                rtn = CFunctionManager.GetInstance().RegisterWrite(ref regReq, ref regRes);

                // The signal is switched only after the offset write returns OK, and the second
                // switch happens only after the first succeeds; the code of the first failing step
                // is returned.
                if (MAWErrorCode.OK == rtn)
                {
                    // SetAxisCtrl_OnOrOff takes the 1-based station number, so the index is
                    // converted back with +1.
                    rtn = this.SetAxisCtrl_OnOrOff("SVI_HMSTn", (uint)(index + 1), false);
                    if (MAWErrorCode.OK == rtn)
                    {
                        // The 100 ms pause blocks the calling thread between the off and on
                        // switches, so the signal stays off for at least that long.
                        Thread.Sleep(100);
                        rtn = this.SetAxisCtrl_OnOrOff("SVI_HMSTn", (uint)(index + 1), true);
                    }
                }

            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            finally
            {
                // A single block, so only its buffer and the request array are freed.
                for (int cnt = 0; cnt < 1; cnt++)
                {
                    if (IntPtr.Zero != regPrm[cnt].pBuffer) Marshal.FreeCoTaskMem(regPrm[cnt].pBuffer);
                    if (IntPtr.Zero != regPrm[cnt].pBufferMask) Marshal.FreeCoTaskMem(regPrm[cnt].pBufferMask);
                }
                if (IntPtr.Zero != regReq.pRegPrm) Marshal.FreeCoTaskMem(regReq.pRegPrm);
            }

            FUNC_END:

            return rtn;
        }

        #endregion
        #endregion

    }
}
