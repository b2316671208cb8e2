/*
 * Part of CMA100 that polls the controller's registers through CFunctionManager's RegisterRead and
 * RegisterWrite. Request blocks and answer buffers are marshalled into unmanaged CoTaskMem, and
 * finally blocks free them again. IsConnectedMA is a heartbeat: it reads status and time
 * registers, copies the alarm, warning and running bits into the manager's status flags, and
 * writes back a three-word block at 6500 holding a nonzero flag, a scan rate and an incremented
 * live counter. RegistGetMonitorData keeps a reference count for each monitor category, and
 * ClearGetMonitorData resets those counts. GetMonitorDataAll reads only the categories with a
 * nonzero count (or all of them when forced) in one batched read, and turns the answers into
 * DataTables held in the _Monitor_ fields. The three counter methods share the _RegisterRW lock,
 * while IsConnectedMA takes no lock here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using MAWorksProvider;
using System.Data;
using MAWorks.Resources;

namespace MAWorks.Function.Model
{
    partial class CMA100
    {
        /// <summary>
        /// Returns OK only when both the read and the follow-up write report OK. If the read fails,
        /// no write is attempted and both outputs stay 0. The outputs are raw register values
        /// divided by 100, so a raw real-time value of 12345 is returned as 123.45 seconds.
        /// </summary>
        public Common.MAWErrorCode IsConnectedMA(out decimal out_TimeLine, out decimal out_TimeReal)
        {
            Common.MAWErrorCode ret = Common.MAWErrorCode.OK;

            // Four read blocks are built, and each has an answer at the same index. The answer
            // array is passed by ref, so RegisterRead fills it at the matching positions.
            MAP_RegRreq regrd = new MAP_RegRreq();
            MAP_RegRblk[] regblkrd = new MAP_RegRblk[4];
            MAP_RegRans[] regansrd = new MAP_RegRans[4];

            // The write side uses a single block. Its buffer is allocated only after a successful
            // read, so in the finally block any pointer that was never allocated is still
            // IntPtr.Zero from the default struct values.
            MAP_RegWreq regwr = new MAP_RegWreq();
            MAP_RegWblk[] regblkwr = new MAP_RegWblk[1];
            MAP_RegWans[] reganswr = new MAP_RegWans[1];

            // The outputs are zeroed first because an out parameter must be assigned on every
            // path, including the failure and exception paths.
            out_TimeLine = 0;
            out_TimeReal = 0;
            try
            {
                // レジスタ リード用データ作成
            	int nCntCheck = 0;
                // Block 0 covers three 16-bit words starting at 6500. This is the same range that
                // is written back at the end, so the live counter can be read, incremented and
                // rewritten.
                regblkrd[nCntCheck].Reg = (byte)MAP_RegId.MREG_RG;		// メモリリード用
                regblkrd[nCntCheck].Type = (UInt16)MAP_RegType.MREG_TYPE16;
                regblkrd[nCntCheck].Address = 6500;
                regblkrd[nCntCheck].Number = 3;
                // Each 16-bit word takes two bytes, so three words need a 6-byte buffer.
                regansrd[nCntCheck].Size = 2u * regblkrd[nCntCheck].Number;	// レジスタ取得のバイトサイズを計算
	            regansrd[nCntCheck].pBuffer = Marshal.AllocCoTaskMem((int)regansrd[nCntCheck].Size);	// レジスタ取得用バッファ
                nCntCheck++;

                // Block 1 is one word at 1000. It is later tested for bit values 2 and 4 to set
                // the alarm and warning flags.
                regblkrd[nCntCheck].Reg = (byte)MAP_RegId.MREG_RG;		// メモリリード用
                regblkrd[nCntCheck].Type = (UInt16)MAP_RegType.MREG_TYPE16;
                regblkrd[nCntCheck].Address = 1000;
                regblkrd[nCntCheck].Number = 1;
                regansrd[nCntCheck].Size = 2u * regblkrd[nCntCheck].Number;	// レジスタ取得のバイトサイズを計算
	            regansrd[nCntCheck].pBuffer = Marshal.AllocCoTaskMem((int)regansrd[nCntCheck].Size);	// レジスタ取得用バッファ
                nCntCheck++;

                // Block 2 is one word at 1100. Its lowest bit becomes the running flag.
                regblkrd[nCntCheck].Reg = (byte)MAP_RegId.MREG_RG;		// メモリリード用
                regblkrd[nCntCheck].Type = (UInt16)MAP_RegType.MREG_TYPE16;
                regblkrd[nCntCheck].Address = 1100;
                regblkrd[nCntCheck].Number = 1;
                regansrd[nCntCheck].Size = 2u * regblkrd[nCntCheck].Number;	// レジスタ取得のバイトサイズを計算
	            regansrd[nCntCheck].pBuffer = Marshal.AllocCoTaskMem((int)regansrd[nCntCheck].Size);	// レジスタ取得用バッファ
                nCntCheck++;

	            // 実時間＋Timeline
                regblkrd[nCntCheck].Reg = (byte)MAP_RegId.MREG_RG;		// メモリリード用
                // Block 3 is typed 32-bit with Number 4. At 2 bytes per unit the buffer is 8
                // bytes, which holds exactly the two UInt32 values read later: real time first,
                // then timeline.
                regblkrd[nCntCheck].Type = (UInt16)MAP_RegType.MREG_TYPE32;
                regblkrd[nCntCheck].Address = 1102;
                regblkrd[nCntCheck].Number = 4;
                regansrd[nCntCheck].Size = 2u * regblkrd[nCntCheck].Number;	// レジスタ取得のバイトサイズを計算
	            regansrd[nCntCheck].pBuffer = Marshal.AllocCoTaskMem((int)regansrd[nCntCheck].Size);	// レジスタ取得用バッファ
                nCntCheck++;

                // BlockCnt is taken from the running index rather than a literal, so it matches
                // the number of blocks actually filled, here 4.
                regrd.BlockCnt = (UInt16)nCntCheck;
				regrd.ErrorInf = 0;		// エラー情報
                // The request carries its blocks as one contiguous unmanaged array. Each struct is
                // copied in turn and the cursor moves on by its marshalled size. Passing false to
                // StructureToPtr fits because the memory is freshly allocated and holds no earlier
                // structure to release.
                regrd.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * regblkrd.Length);
                IntPtr pRegWork = regrd.pRegPrm;
                for (int i = 0; i < regblkrd.Length; ++i)
                {
                    Marshal.StructureToPtr(regblkrd[i], pRegWork, false);		// 構造体→ポインタ
                    pRegWork += Marshal.SizeOf(regblkrd[i]);
                }

                // レジスタ リード処理
                ret = CFunctionManager.GetInstance().RegisterRead(ref regrd, ref regansrd);

            	// 正常終了
                if (Common.MAWErrorCode.OK == ret)
                {
                    // データ展開
                    UInt16[] stData = new UInt16[3];
                    // The three words of block 0 are copied into managed memory so they can be
                    // modified and then written back to the same address.
                    IntPtr pbuf = regansrd[0].pBuffer;
                    for (int i = 0; i < stData.Length; ++i)
                    {
                        stData[i] = 0;
                        stData[i] = (UInt16)Marshal.PtrToStructure(pbuf, typeof(UInt16));
                        pbuf += Marshal.SizeOf(stData[i]);
                    }
                    // Word 0 is forced nonzero, and word 2 is a live counter. Because it is a
                    // UInt16, incrementing 65535 gives 0 in an unchecked context.
                    stData[0] = 1;       // 0以外を設定
                    stData[2]++;         // カウンタ+1
                    // Word 1 is the scan rate: the configured check cycle divided by 500, never
                    // less than 1. For example, a cycle of 1200 gives 2, while 300 gives 0 and is
                    // raised to 1.
                    UInt32 unTemp = (UInt32)(Data.CData.GetInstance().Setting.Config.MASideCheckCycle / 500);
                    stData[1] = (UInt16)((0 == unTemp) ? 1 : unTemp);  // 0の場合は1を設定

            		// アラーム・警告状態
                    UInt16 wData = (UInt16)Marshal.PtrToStructure(regansrd[1].pBuffer, typeof(UInt16));
					// The alarm flag is set when word 1000 has bit value 2 or 4. So 4 alone raises
					// both alarm and warning, while 2 alone raises only the alarm.
					bool bArm = false;
                    if ((wData & 2) == 2 || (wData & 4) == 4)
						bArm = true;
                    // SetStatus is called only when the stored flag differs from the new one, so
                    // an unchanged state causes no call.
                    if (CFunctionManager.GetInstance().GetStatus(Function.Define.StatusValue.Alarm) != bArm)
                    {
                        CFunctionManager.GetInstance().SetStatus(Function.Define.StatusValue.Alarm, bArm);
                    }

                    // 警告状態
					bArm = false;
                    // The warning flag depends only on bit value 4 of the same word.
                    if ((wData & 4) == 4)
						bArm = true;
                    if (CFunctionManager.GetInstance().GetStatus(Function.Define.StatusValue.Warning) != bArm)
                    {
                        CFunctionManager.GetInstance().SetStatus(Function.Define.StatusValue.Warning, bArm);
                    }

            		// 装置状態
                    wData = (UInt16)Marshal.PtrToStructure(regansrd[2].pBuffer, typeof(UInt16));
					bArm = false;
					// The running flag follows bit value 1 of word 1100.
					if ((wData & 1) == 1)
						bArm = true;
                    if (CFunctionManager.GetInstance().GetStatus(Function.Define.StatusValue.Running) != bArm)
                    {
                        CFunctionManager.GetInstance().SetStatus(Function.Define.StatusValue.Running, bArm);
                    }
                    
                    // Block 3's eight bytes are read as two consecutive UInt32 values, moving the
                    // pointer by 4 bytes after each.
                    UInt32[] unTime = new UInt32[2];
                    pbuf = regansrd[3].pBuffer;
                    for (int i = 0; i < unTime.Length; ++i)
                    {
                        unTime[i] = 0;
                        unTime[i] = (UInt32)Marshal.PtrToStructure(pbuf, typeof(UInt32));
                        pbuf += Marshal.SizeOf(unTime[i]);
                    }

                    // Dividing by 10^2 turns hundredths into seconds. The decimal cast keeps the
                    // fraction exact, so a raw 250 becomes 2.50.
                    out_TimeReal = (decimal)unTime[0] / (decimal)Math.Pow(10, 2);    // 実時間秒単位に変換
                    out_TimeLine = (decimal)unTime[1] / (decimal)Math.Pow(10, 2);    // Timeline秒単位に変換

            		// スキャンレート，生存カウンタの設定
                    regblkwr[0].Reg = (byte)MAP_RegId.MREG_RG;
                    // The write block targets 6500 with three words, matching read block 0, so the
                    // modified stData lands where it was read from.
                    regblkwr[0].Type = (UInt16)MAP_RegType.MREG_TYPE16;
                    regblkwr[0].Address = 6500;
                    regblkwr[0].Number = 3;
                    // The buffer is 2 bytes per word, 6 bytes in all for the three values copied
                    // in below.
                    regblkwr[0].pBuffer = Marshal.AllocCoTaskMem(2 * regblkwr[0].Number);	// ﾚｼﾞｽﾀ書込み用ﾊﾞｯﾌｧ
                    pbuf = regblkwr[0].pBuffer;
                    for (int i = 0; i < stData.Length; ++i)
                    {
                        Marshal.StructureToPtr(stData[i], pbuf, false);		// 構造体→ポインタ
                        pbuf += Marshal.SizeOf(stData[i]);
                    }

		            // レジスタ ライト用データ作成
                    regwr.BlockCnt = 1;
                    regwr.ErrorInf = 0;		// エラー情報
                    // As with the read, the request points to an unmanaged copy of its single
                    // block struct. The write result then replaces ret, so a failed write makes
                    // the method return that error even though the outputs have already been set.
                    regwr.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegWblk)) * regblkwr.Length);
                    Marshal.StructureToPtr(regblkwr[0], regwr.pRegPrm, false);		// 構造体→ポインタ

                    // レジスタ ライト処理
                    ret = CFunctionManager.GetInstance().RegisterWrite(ref regwr, ref reganswr);
                }

            }
            catch (Exception ex)
            {
                // Any exception is passed to CMAException.ThrowException. The finally block below
                // still runs and frees the unmanaged buffers in either case.
                Common.CMAException.ThrowException(ex);
            }
            finally
            {
                // Only buffers that were actually allocated are freed. Pointers never reached by
                // an early exception are still IntPtr.Zero from default struct initialisation, and
                // the checks skip them.
                for (UInt32 i = 0; i < 4; i++)
                {
                    if (IntPtr.Zero != regansrd[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem(regansrd[i].pBuffer);    // 開放処理
                    }
                }
                if (IntPtr.Zero != regrd.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(regrd.pRegPrm);   // 開放処理
                }
                // Write buffers exist only when the read succeeded. The mask pointer is freed as
                // well whenever it is set.
                for (UInt32 i = 0; i < regblkwr.Length; i++)
                {
                    if (IntPtr.Zero != regblkwr[i].pBuffer)
                    {
                        Marshal.FreeCoTaskMem(regblkwr[i].pBuffer);    // 開放処理
                    }
                    if (IntPtr.Zero != regblkwr[i].pBufferMask)
                    {
                        Marshal.FreeCoTaskMem(regblkwr[i].pBufferMask);    // 開放処理
                    }
                }
                // The write request's block array is freed only if the successful-read branch
                // reached its allocation.
                if (IntPtr.Zero != regwr.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(regwr.pRegPrm);   // 開放処理
                }
            }

            return ret;
        }

        /// <summary>
        /// Resets every monitor reference count to zero while holding the register lock. After
        /// this, GetMonitorDataAll reads nothing unless it is forced. Returns OK on every path that
        /// reaches the return.
        /// </summary>
        public Common.MAWErrorCode ClearGetMonitorData()
        {
            Common.MAWErrorCode ret = Common.MAWErrorCode.OK;

            // Taking _RegisterRW stops the reset from interleaving with a batched read that is
            // checking the same counters.
            lock (_RegisterRW)
            {

                ret = Common.MAWErrorCode.OK;

                try
                {
                    _Counter_EncoderType = 0;
                    _Counter_DebugDrive = 0;
                    _Counter_AlarmWarning = 0;
                    _Counter_AxisStatus = 0;
                    _Counter_InputStatus = 0;
                    _Counter_OutputStatus = 0;
                    _Counter_EthernetDiag = 0;
                }
                catch (Exception ex)
                {
                    Common.CMAException.ThrowException(ex);

                }
            }
            return ret;
        }

        /// <summary>
        /// Reference-counts interest in monitor categories. in_Id can combine several GetMonitorIds
        /// flags; for each flag present, the matching counter goes up when registering and down
        /// when unregistering. For example, registering AxisStatus twice and unregistering it once
        /// leaves 1, so the category is still polled.
        /// </summary>
        public Common.MAWErrorCode RegistGetMonitorData(Function.Define.GetMonitorIds in_Id, bool in_IsRegist)
        {
            Common.MAWErrorCode ret = Common.MAWErrorCode.OK;

            // The same lock as GetMonitorDataAll keeps a count change from landing between that
            // method's sizing pass and its parse pass.
            lock (_RegisterRW)
            {
                ret = Common.MAWErrorCode.OK;

                try
                {
                    // The mask test checks that the whole flag is set in in_Id, so a combined
                    // value such as EncoderType together with AxisStatus updates both counters in
                    // one call.
                    if (Define.GetMonitorIds.EncoderType == (Define.GetMonitorIds.EncoderType & in_Id))
                    {
                        _Counter_EncoderType += (in_IsRegist ? 1 : -1);
                        // Counts never go below zero: unregistering a category whose count is 0
                        // gives -1, which is reset to 0, so an extra unregister is absorbed.
                        if (0 >= _Counter_EncoderType)
                        {
                            _Counter_EncoderType = 0;
                        }
                    }

                    if (Define.GetMonitorIds.DebugDrive == (Define.GetMonitorIds.DebugDrive & in_Id))
                    {
                        _Counter_DebugDrive += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_DebugDrive)
                        {
                            _Counter_DebugDrive = 0;
                        }
                    }

                    if (Define.GetMonitorIds.AlarmWarning == (Define.GetMonitorIds.AlarmWarning & in_Id))
                    {
                        _Counter_AlarmWarning += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_AlarmWarning)
                        {
                            _Counter_AlarmWarning = 0;
                        }
                    }

                    // Axis status follows the same increment, decrement and clamp rule as the
                    // categories above.
                    if (Define.GetMonitorIds.AxisStatus == (Define.GetMonitorIds.AxisStatus & in_Id))
                    {

                        _Counter_AxisStatus += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_AxisStatus)
                        {
                            _Counter_AxisStatus = 0;
                        }
                    }

                    if (Define.GetMonitorIds.InputStatus == (Define.GetMonitorIds.InputStatus & in_Id))
                    {
                        _Counter_InputStatus += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_InputStatus)
                        {
                            _Counter_InputStatus = 0;
                        }
                    }

                    if (Define.GetMonitorIds.OutputStatus == (Define.GetMonitorIds.OutputStatus & in_Id))
                    {
                        _Counter_OutputStatus += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_OutputStatus)
                        {
                            _Counter_OutputStatus = 0;
                        }
                    }

                    // EthernetDiag is counted like the others. In GetMonitorDataAll, though, its
                    // table can still end up null when the device reports 0xFFFF.
                    if (Define.GetMonitorIds.EthernetDiag == (Define.GetMonitorIds.EthernetDiag & in_Id))
                    {
                        _Counter_EthernetDiag += (in_IsRegist ? 1 : -1);
                        if (0 >= _Counter_EthernetDiag)
                        {
                            _Counter_EthernetDiag = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.CMAException.ThrowException(ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// Refreshes the _Monitor_ fields for each category with a nonzero count, or for every
        /// category when in_IsForce is true. Alarm and warning data come from a separate
        /// GetMAData_AlarmWarning call. All other categories share one RegisterRead whose blocks
        /// are laid out category by category in a fixed order. When the read fails, every _Monitor_
        /// field is set to null, so callers see null rather than stale data.
        /// </summary>
        public Common.MAWErrorCode GetMonitorDataAll(bool in_IsForce = false)
        {
            Common.MAWErrorCode ret = Common.MAWErrorCode.OK;

            // _Register RW is held for the whole refresh so the counters stay stable across the
            // sizing, build and parse passes, which must all agree on which categories are
            // included.
            lock (_RegisterRW)
            {
                ret = Common.MAWErrorCode.OK;
                int max_size;
                // cnt is the total number of read blocks. loop is the block index shared by
                // building and parsing, and loop2 counts within one category.
                int cnt = 0;
                int loop = 0;
                int loop2 = 0;

                MAWorksProvider.MAP_RegRblk[] part_arrayDef = null;
                MAP_RegRreq arrayDef = new MAP_RegRreq();
                MAWorksProvider.MAP_RegRans[] part_retArray = null;
                try
                {
                    // Alarm data is fetched by its own call before the batch and adds nothing to
                    // cnt.
                    if (in_IsForce || _Counter_AlarmWarning != 0)
                    {
                        _Monitor_AlarmWarning = GetMAData_AlarmWarning();
                    }
                    // Block counts per category are: encoder 4, debug drive 3, axis 1, inputs 64,
                    // outputs 64, Ethernet 1. Forcing everything gives 137 blocks.
                    if (in_IsForce || _Counter_EncoderType != 0)
                    {
                        cnt += 4;
                    }
                    if (in_IsForce || _Counter_DebugDrive != 0)
                    {
                        cnt += 3;
                    }
                    if (in_IsForce || _Counter_AxisStatus != 0)
                    {
                        cnt += 1;
                    }
                    if (in_IsForce || _Counter_InputStatus != 0)
                    {
                        cnt += 64;
                    }
                    if (in_IsForce || _Counter_OutputStatus != 0)
                    {
                        cnt += 64;
                    }
                    if (in_IsForce || _Counter_EthernetDiag != 0)
                    {
                        cnt += 1;
                    }
                    // With no category active, cnt stays 0: nothing is allocated or read, ret
                    // stays OK, and the existing tables are left as they were.
                    if (cnt > 0)
                    {
                        loop = 0;
                        part_arrayDef = new MAWorksProvider.MAP_RegRblk[cnt];
                        part_retArray = new MAWorksProvider.MAP_RegRans[cnt];
                        // Blocks must be appended in this order: encoder, debug drive, axis,
                        // input, output, Ethernet. The parse pass walks loop in the same order.
                        if (in_IsForce || _Counter_EncoderType != 0)
                        {
                            for (loop2 = 0; loop2 < 4; loop2++)
                            {
                                part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                                part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                                // Each station has one word, 100 registers apart: 1253, 1353, 1453
                                // and 1553.
                                part_arrayDef[loop].Address = (UInt32)(1253 + 100 * loop2);
                                part_arrayDef[loop].Number = 1;
                                part_retArray[loop].Size = 2u * part_arrayDef[loop].Number;
                                part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                                loop++;
                            }
                        }
                        // Debug drive reads three single words at 1000, 1100 and 1101, each with a
                        // literal 2-byte answer size.
                        if (in_IsForce || _Counter_DebugDrive != 0)
                        {
                            part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                            part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                            part_arrayDef[loop].Address = 1000;
                            part_arrayDef[loop].Number = 1;
                            part_retArray[loop].Size = 2;
                            part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                            loop++;

                            part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                            part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                            part_arrayDef[loop].Address = 1100;
                            part_arrayDef[loop].Number = 1;
                            part_retArray[loop].Size = 2;
                            part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                            loop++;

                            part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                            part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                            part_arrayDef[loop].Address = 1101;
                            part_arrayDef[loop].Number = 1;
                            part_retArray[loop].Size = 2;
                            part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                            loop++;
                        }
                        if (in_IsForce || _Counter_AxisStatus != 0)
                        {
                            // Axis status is read as one block whose word count is half the
                            // marshalled size of __MARGST_INAXIES. That lets the buffer be
                            // unmarshalled straight into that struct.
                            max_size = Marshal.SizeOf(typeof(__MARGST_INAXIES));
                            part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                            part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                            part_arrayDef[loop].Address = 1200;
                            part_arrayDef[loop].Number = (ushort)(max_size / 2);
                            part_retArray[loop].Size = (UInt32)max_size;
                            part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                            loop++;
                        }
                        if (in_IsForce || _Counter_InputStatus != 0)
                        {
                            for (loop2 = 0; loop2 < 64; loop2++)
                            {
                                part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                                part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                                // Inputs are 64 single words spaced 10 registers apart, from 2740
                                // through 3370.
                                part_arrayDef[loop].Address = (UInt32)(2740 + 10 * loop2);
                                part_arrayDef[loop].Number = 1;
                                part_retArray[loop].Size = 2;
                                part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                                loop++;
                            }
                        }
                        if (in_IsForce || _Counter_OutputStatus != 0)
                        {
                            for (loop2 = 0; loop2 < 64; loop2++)
                            {
                                part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                                part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                                // Outputs use the same pattern, from 2100 through 2730.
                                part_arrayDef[loop].Address = (UInt32)(2100 + 10 * loop2);
                                part_arrayDef[loop].Number = 1;
                                part_retArray[loop].Size = 2;
                                part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                                loop++;
                            }
                        }
                        if (in_IsForce || _Counter_EthernetDiag != 0)
                        {
                            // Ethernet diagnostics at 1010 are sized from
                            // __MARGST_ETHERNET_DIAG_STATUS and read as one block, in the same way
                            // as axis status.
                            max_size = Marshal.SizeOf(typeof(__MARGST_ETHERNET_DIAG_STATUS));
                            part_arrayDef[loop].Reg = (byte)MAP_RegId.MREG_RG;
                            part_arrayDef[loop].Type = (ushort)MAP_RegType.MREG_TYPE16;
                            part_arrayDef[loop].Address = 1010;
                            part_arrayDef[loop].Number = (ushort)(max_size / 2);
                            part_retArray[loop].Size = (UInt32)max_size;
                            part_retArray[loop].pBuffer = Marshal.AllocCoTaskMem((int)part_retArray[loop].Size);
                            loop++;
                        }
                        // BlockCnt is a UInt16. cnt is at most 137, well within that range.
                        arrayDef.BlockCnt = (UInt16)cnt;
                        arrayDef.ErrorInf = 0;
                        // The block structs are copied into one contiguous unmanaged array, moving
                        // on by each struct's marshalled size, in the same layout IsConnectedMA
                        // uses.
                        arrayDef.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * part_arrayDef.Length);
                        IntPtr pRegWork = arrayDef.pRegPrm;
                        for (loop = 0; loop < cnt; ++loop)
                        {
                            Marshal.StructureToPtr(part_arrayDef[loop], pRegWork, false);
                            pRegWork += Marshal.SizeOf(part_arrayDef[loop]);
                        }

                        // part_retArray is passed by ref, and the answers are read back at the
                        // same indices as the blocks.
                        ret = CFunctionManager.GetInstance().RegisterRead(ref arrayDef, ref part_retArray);

                        if (ret == Common.MAWErrorCode.OK)
                        {
                            // loop restarts at 0, and each category consumes its blocks in build
                            // order. If a category were skipped here but built there, every later
                            // read would be taken from the wrong block.
                            loop = 0;
                            if (in_IsForce || _Counter_EncoderType != 0)
                            {
                                // A new list is made on each refresh, and each of the four encoder
                                // words is turned into a table through GetMAData_WORD.
                                _Monitor_EncoderType = new List<DataTable>();
                                for (loop2 = 0; loop2 < 4; loop2++)
                                {
                                    UInt16 wRetData = (UInt16)Marshal.PtrToStructure(part_retArray[loop].pBuffer, typeof(UInt16));
                                    loop++;
                                    _Monitor_EncoderType.Add(GetMAData_WORD(wRetData));
                                }
                            }
                            if (in_IsForce || _Counter_DebugDrive != 0)
                            {
                                // The three debug words become one row: IsReady comes from bit
                                // value 1 of the first word, IsHold from bit value 2 of the
                                // second, and OverRideMon is the raw third word.
                                UInt16[] wData3 = new UInt16[3];
                                for (loop2 = 0; loop2 < wData3.Length; ++loop2)
                                {
                                    wData3[loop2] = 0;
                                    wData3[loop2] = (UInt16)Marshal.PtrToStructure(part_retArray[loop].pBuffer, typeof(UInt16));
                                    loop++;
                                }
                                _Monitor_DebugDrive = new DataTable();
                                _Monitor_DebugDrive.Columns.Add("IsReady", typeof(bool));
                                _Monitor_DebugDrive.Columns.Add("IsHold", typeof(bool));
                                _Monitor_DebugDrive.Columns.Add("OverRideMon", typeof(UInt16));
                                DataRow dr_tmp = _Monitor_DebugDrive.NewRow();
                                dr_tmp["IsReady"] = (wData3[0] & 1) == 1;
                                dr_tmp["IsHold"] = (wData3[1] & 2) == 2;
                                dr_tmp["OverRideMon"] = wData3[2];
                                _Monitor_DebugDrive.Rows.Add(dr_tmp);               
                            }
                            if (in_IsForce || _Counter_AxisStatus != 0)
                            {
                                // The axis block is unmarshalled into __MARGST_INAXIES and split
                                // into four one-row tables, with station numbers 1 to 4.
                                __MARGST_INAXIES part_AxisMagst = new __MARGST_INAXIES();
                                part_AxisMagst = (__MARGST_INAXIES)Marshal.PtrToStructure(part_retArray[loop].pBuffer, part_AxisMagst.GetType());
                                loop++;
                                _Monitor_AxisStatus = new List<DataTable>();
                                for (loop2 = 0; loop2 < 4; loop2++)
                                {
                                    DataTable dt_temp = new DataTable();
                                    dt_temp.Columns.Add("StationNo", typeof(UInt32));
                                    dt_temp.Columns.Add("Form", typeof(string));
                                    dt_temp.Columns.Add("IsSVON", typeof(bool));
                                    dt_temp.Columns.Add("IsHOME", typeof(bool));
                                    dt_temp.Columns.Add("IsAlarm", typeof(bool));
                                    dt_temp.Columns.Add("IsWarning", typeof(bool));
                                    dt_temp.Columns.Add("IsCOIN", typeof(bool));
                                    dt_temp.Columns.Add("IsPOT", typeof(bool));
                                    dt_temp.Columns.Add("IsNOT", typeof(bool));
                                    dt_temp.Columns.Add("IsDEC", typeof(bool));
                                    dt_temp.Columns.Add("Position", typeof(decimal));
                                    dt_temp.Columns.Add("Speed", typeof(decimal));
                                    DataRow dr_tmp = dt_temp.NewRow();
                                    dr_tmp["StationNo"] = (UInt32)(loop2 + 1);
                                    dr_tmp["Form"] = part_AxisMagst.InAxes[loop2].ServoForm;
                                    // In AxisStatus, bit value 1 gives servo-on, 8 gives home and
                                    // 2 gives COIN. In AxisIoMon, bit values 1, 2 and 4 give POT,
                                    // NOT and DEC. Alarm and warning are true for any nonzero
                                    // code.
                                    dr_tmp["IsSVON"] = (part_AxisMagst.InAxes[loop2].AxisStatus & 1) == 1;
                                    dr_tmp["IsHOME"] = (part_AxisMagst.InAxes[loop2].AxisStatus & 8) == 8;
                                    dr_tmp["IsAlarm"] = part_AxisMagst.InAxes[loop2].AxisAlarm != 0;
                                    dr_tmp["IsWarning"] = part_AxisMagst.InAxes[loop2].AxisWarning != 0;
                                    dr_tmp["IsCOIN"] = (part_AxisMagst.InAxes[loop2].AxisStatus & 2) == 2;
                                    dr_tmp["IsPOT"] = (part_AxisMagst.InAxes[loop2].AxisIoMon & 1) == 1;
                                    dr_tmp["IsNOT"] = (part_AxisMagst.InAxes[loop2].AxisIoMon & 2) == 2;
                                    dr_tmp["IsDEC"] = (part_AxisMagst.InAxes[loop2].AxisIoMon & 4) == 4;
                                    // Feedback position and velocity are divided by 10^3, so a raw
                                    // 12345 becomes 12.345.
                                    dr_tmp["Position"] = (decimal)part_AxisMagst.InAxes[loop2].FBPos / (decimal)Math.Pow(10, 3);
                                    dr_tmp["Speed"] = (decimal)part_AxisMagst.InAxes[loop2].FBVel / (decimal)Math.Pow(10, 3);
                                    dt_temp.Rows.Add(dr_tmp);
                                    _Monitor_AxisStatus.Add(dt_temp);
                                }
                            }
                            if (in_IsForce || _Counter_InputStatus != 0)
                            {
                                // The input table has one UInt16 row per word, 64 rows in block
                                // order.
                                _Monitor_InputStatus = new DataTable();
                                _Monitor_InputStatus.Columns.Add("Value", typeof(UInt16));

                                for (loop2 = 0; loop2 < 64; loop2++)
                                {
                                    UInt16 wRetData = (UInt16) Marshal.PtrToStructure(part_retArray[loop].pBuffer, typeof(UInt16));
                                    loop++;
                                    DataRow dr_tmp = _Monitor_InputStatus.NewRow();
                                    dr_tmp["Value"] = wRetData;
                                    _Monitor_InputStatus.Rows.Add(dr_tmp);
                                }
                            }
                            if (in_IsForce || _Counter_OutputStatus != 0)
                            {
                                // The output table is built the same way from the next 64 blocks.
                                _Monitor_OutputStatus = new DataTable();
                                _Monitor_OutputStatus.Columns.Add("Value", typeof(UInt16));

                                for (loop2 = 0; loop2 < 64; loop2++)
                                {
                                    UInt16 wRetData = (UInt16)Marshal.PtrToStructure(part_retArray[loop].pBuffer, typeof(UInt16));
                                    loop++;
                                    DataRow dr_tmp = _Monitor_OutputStatus.NewRow();
                                    dr_tmp["Value"] = wRetData;
                                    _Monitor_OutputStatus.Rows.Add(dr_tmp);
                                }
                            }
                            if (in_IsForce || _Counter_EthernetDiag != 0)
                            {
                                // The diagnostic block is unmarshalled into its struct, and loop
                                // moves past it as the last block in the batch.
                                __MARGST_ETHERNET_DIAG_STATUS part_MarGstStructure = new __MARGST_ETHERNET_DIAG_STATUS();
                                part_MarGstStructure = (__MARGST_ETHERNET_DIAG_STATUS)Marshal.PtrToStructure(part_retArray[loop].pBuffer, part_MarGstStructure.GetType());
                                loop++;
                                // A TransStatus of 0xFFFF sets the Ethernet table to null instead
                                // of filling it, so consumers must handle null here even after a
                                // successful read.
                                if (0xFFFF == part_MarGstStructure.TransStatus)
                                {
                                    _Monitor_EthernetDiag = null;
                                }
                                else
                                {
                                    _Monitor_EthernetDiag = new DataTable();
                                    _Monitor_EthernetDiag.Columns.Add("TransStatus", typeof(string));
                                    _Monitor_EthernetDiag.Columns.Add("ErrorStatus", typeof(string));
                                    _Monitor_EthernetDiag.Columns.Add("SendPassCnt", typeof(UInt16));
                                    _Monitor_EthernetDiag.Columns.Add("RecevePassCnt", typeof(UInt16));
                                    _Monitor_EthernetDiag.Columns.Add("ErrorCount", typeof(UInt16));
                                    DataRow dr_tmp = _Monitor_EthernetDiag.NewRow();
                                    string str_tmp = null;
                                    // Transfer codes 0 to 3 map to their own resource strings. Any
                                    // other code is shown as the number, a colon and the
                                    // ICNNSTS_TRN_XX text; for example, 7 gives "7:" followed by
                                    // that text.
                                    switch (part_MarGstStructure.TransStatus)
                                    {
                                        case 0:
                                            str_tmp = YeResource.GetString("ICNNSTS_TRN_00");
                                            break;
                                        case 1:
                                            str_tmp = YeResource.GetString("ICNNSTS_TRN_01");
                                            break;
                                        case 2:
                                            str_tmp = YeResource.GetString("ICNNSTS_TRN_02");
                                            break;
                                        case 3:
                                            str_tmp = YeResource.GetString("ICNNSTS_TRN_03");
                                            break;
                                        default:
                                            str_tmp = String.Format("{0}:{1}", part_MarGstStructure.TransStatus, YeResource.GetString("ICNNSTS_TRN_XX"));
                                            break;
                                    }
                                    dr_tmp["TransStatus"] = str_tmp;
                                    // Error codes 0 to 12 map to their own strings. Any other code
                                    // uses the number plus the ICNNSTS_ERR_XX text, in the same
                                    // format as the transfer status.
                                    switch (part_MarGstStructure.ErrorStatus)
                                    {
                                        case 0:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_00");
                                            break;
                                        case 1:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_01");
                                            break;
                                        case 2:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_02");
                                            break;
                                        case 3:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_03");
                                            break;
                                        case 4:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_04");
                                            break;
                                        case 5:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_05");
                                            break;
                                        case 6:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_06");
                                            break;
                                        case 7:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_07");
                                            break;
                                        case 8:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_08");
                                            break;
                                        case 9:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_09");
                                            break;
                                        case 10:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_10");
                                            break;
                                        case 11:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_11");
                                            break;
                                        case 12:
                                            str_tmp = YeResource.GetString("ICNNSTS_ERR_12");
                                            break;
                                        default:
                                            str_tmp = String.Format("{0}:{1}", part_MarGstStructure.ErrorStatus, YeResource.GetString("ICNNSTS_ERR_XX"));
                                            break;

                                    }
                                    dr_tmp["ErrorStatus"] = str_tmp;
                                    // The three counters are copied unchanged as UInt16 columns.
                                    dr_tmp["SendPassCnt"] = part_MarGstStructure.SendPassCnt;
                                    dr_tmp["RecevePassCnt"] = part_MarGstStructure.RecevePassCnt;
                                    dr_tmp["ErrorCount"] = part_MarGstStructure.ErrorCount;
                                    _Monitor_EthernetDiag.Rows.Add(dr_tmp);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.CMAException.ThrowException(ex);
                }

                finally
                {
                    // On a failed read, every monitor field is cleared, including alarm data
                    // fetched earlier in this call. If an exception interrupts the refresh while
                    // ret is still OK, the fields are not cleared and may be partly updated.
                    if (ret != Common.MAWErrorCode.OK)
                    {
                        _Monitor_EncoderType = null;
                        _Monitor_DebugDrive = null;
                        _Monitor_AlarmWarning = null;
                        _Monitor_AxisStatus = null;
                        _Monitor_InputStatus = null;
                        _Monitor_OutputStatus = null;
                        _Monitor_EthernetDiag = null;
                    }
                    // Freeing walks all cnt answers, and entries not yet allocated are
                    // IntPtr.Zero. When cnt is 0, part_retArray is null, but the loop does not
                    // run.
                    for (loop = 0; loop < cnt; loop++)
                    {
                        if (IntPtr.Zero != part_retArray[loop].pBuffer)
                        {
                            Marshal.FreeCoTaskMem(part_retArray[loop].pBuffer);    // 開放処理
                        }
                    }
                    // The block array pointer is freed only if allocation got that far; otherwise
                    // it is still IntPtr.Zero from the new request struct.
                    if (IntPtr.Zero != arrayDef.pRegPrm)
                    {
                        Marshal.FreeCoTaskMem(arrayDef.pRegPrm);   // 開放処理
                    }
                }
            }
            return ret;
        }
    }
}
