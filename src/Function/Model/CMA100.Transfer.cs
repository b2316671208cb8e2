/*
 * Reads a block of M registers back into one structure and writes a full project into the same
 * registers, using a fixed map of start addresses that the two directions share. Verify_GetMAInfo
 * and Transfer each describe their blocks with a register kind, a data type, a start address and a
 * count of 16-bit words. Each one allocates an unmanaged buffer per block and packs the
 * descriptors side by side into one unmanaged array. It then passes that array to
 * CFunctionManager's RegisterRead or RegisterWrite, and a finally block frees the unmanaged
 * memory. Before writing, Transfer_GetProjectInfo stamps logical and event indices onto the shared
 * project data held by CData. It then fills each section of the transfer structure in a fixed
 * order and stops at the first result that is not OK.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Define;
using MAWorksProvider;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// プロジェクトプロバイダです。
    /// </summary>
    partial class CMA100
    {
        #region MAバージョン情報取得関数.

        /// <summary>
        /// プロジェクトプロバイダ情報を取得する。
        /// </summary>
        /// <param name="ref_ma">入力</param>
        /// <returns>取得status</returns>
        private MAWErrorCode Verify_GetMAInfo(ref __MARGST_VERIFY ref_ma)
        {
            /* ret */
            MAWErrorCode ret = MAWErrorCode.OK;

            // Verify_GetMAInfo reads twelve structured blocks plus one single-word block per axis
            // into ref_ma. It does so only when RegisterRead returns OK; on any other code ref_ma
            // is left as the caller passed it.
            Int32 index = 0;
            Int32 size = 0;
            // The 16 slots are four leading blocks, the per-axis blocks and eight trailing blocks,
            // so they fill exactly only when SAMPLE_SERVO_MAX is 4. Each ans entry at the same
            // index receives the data for the descriptor in blk at that index.
            MAP_RegRblk[] blk = new MAP_RegRblk[16];
            MAP_RegRans[] ans = new MAP_RegRans[16];
            // argBlk is a default struct, so pRegPrm starts as IntPtr.Zero; the finally block
            // relies on that to skip freeing when the failure came before allocation.
            MAP_RegRreq argBlk = new MAP_RegRreq();

            try
            {
                index = 0;

                // Marshal.SizeOf gives the unmanaged byte size of the structure. Halving it gives
                // the register count, because each register holds 16 bits; for example, a 40-byte
                // structure becomes Number 20.
                size = Marshal.SizeOf(new __MARGST_OUTPROG_PUB());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_LONG;
                blk[index].Address = 10;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                // Each answer buffer is sized to exactly the byte count of its target structure.
                // Marshal.PtrToStructure later reads that many bytes from it, so the size and the
                // structure type must stay paired.
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);
                index++;

                size = Marshal.SizeOf(new __MARGST_OUTAXIS_PUBs());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 100;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);
                index++;

                size = Marshal.SizeOf(new __MARGST_OUTPROG());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_LONG;
                blk[index].Address = 4002;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);
                index++;

                size = Marshal.SizeOf(new __MARGST_SETAXISs());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 4100;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                // There is one block per axis, each one 16-bit word long, at addresses spaced 8
                // apart: i = 0 gives 4200, i = 1 gives 4208 and i = 3 gives 4224. The index is
                // advanced at the top of each pass because the block before the loop left it
                // pointing at its own slot.
                for (Int32 i = 0; i < _Define.SAMPLE_SERVO_MAX; i++)
                {
                    index++;
                    // A UInt16 is 2 bytes, so Number becomes 1 and the answer buffer holds a
                    // single word.
                    size = Marshal.SizeOf(new UInt16());
                    blk[index].Reg = CRegisterDefine.REGTYPE_M;
                    blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blk[index].Address = (UInt32)(4200 + (8 * i));
                    blk[index].Number = (UInt16)(size / 2);
                    ans[index].Size = (UInt32)size;
                    ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);
                }

                // From here on each block increments the index before it fills its slot,
                // continuing after the last per-axis slot.
                index++;
                size = Marshal.SizeOf(new __MARGST_TRANSPARAM());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_LONG;
                blk[index].Address = 6000;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_CONNECTPORT());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 6100;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_LOGICALSTATION());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 7000;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_OUTSIGNALASSIGN());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 7200;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_INSIGNALASSIGN());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 7300;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_EVENTAXDATAs());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 10000;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_EVENTOUTDATAs());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 35600;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);

                index++;
                size = Marshal.SizeOf(new __MARGST_EVENTINDATAs());
                blk[index].Reg = CRegisterDefine.REGTYPE_M;
                blk[index].Type = CRegisterDefine.DATATYPE_WORD;
                blk[index].Address = 42000;
                blk[index].Number = (UInt16)(size / 2);
                ans[index].Size = (UInt32)size;
                ans[index].pBuffer = Marshal.AllocCoTaskMem((Int32)ans[index].Size);
                
                // BlockCnt is the full array length, so all 16 descriptors are sent, including any
                // slot the code above did not reach.
                argBlk.BlockCnt = (UInt16)blk.Length;
                argBlk.ErrorInf = 0;
                // A single unmanaged array holds every descriptor back to back. Its size is the
                // descriptor size times 16.
                argBlk.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * blk.Length);

                // pWork walks through the array one descriptor at a time. Going through Int64
                // keeps the pointer arithmetic from being cut down to 32 bits in a 64-bit process.
                IntPtr pWork = argBlk.pRegPrm;
                for (index = 0; index < blk.Length; index++)
                {
                    // The fDeleteOld argument is false because the memory was just allocated and
                    // has no earlier contents to release.
                    Marshal.StructureToPtr(blk[index], pWork, false);
                    pWork = (IntPtr)((Int64)pWork + Marshal.SizeOf(blk[index]));
                }

                // RegisterRead receives the packed descriptor array and the answer array by
                // reference. The answer buffers are decoded only when it reports OK.
                ret = CFunctionManager.GetInstance().RegisterRead(ref argBlk, ref ans);
                if (ret == MAWErrorCode.OK)
                {
                    /* 受信データ格納 */
                    index = 0;

                    // Calling GetType on the existing field supplies the target type. This works
                    // because every field here is a value type and so already has a default
                    // instance.
                    ref_ma.OutProg_Pub = (__MARGST_OUTPROG_PUB)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.OutProg_Pub.GetType());
                    index++;

                    ref_ma.OutAxis_Pubs = (__MARGST_OUTAXIS_PUBs)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.OutAxis_Pubs.GetType());
                    index++;

                    ref_ma.OutProg = (__MARGST_OUTPROG)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.OutProg.GetType());
                    index++;

                    ref_ma.SetAxes = (__MARGST_SETAXISs)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.SetAxes.GetType());
                    // The array is created before the loop so that AxisFunc[i] exists: its default
                    // UInt16 0 provides the type for PtrToStructure, and the array gives each
                    // decoded word a place to go.
                    ref_ma.AxisFuncs.AxisFunc = new UInt16[_Define.SAMPLE_SERVO_MAX];
                    for (Int32 i = 0; i < _Define.SAMPLE_SERVO_MAX; i++)
                    {
                        index++;
                        ref_ma.AxisFuncs.AxisFunc[i] = (UInt16)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.AxisFuncs.AxisFunc[i].GetType());
                    }

                    index++;
                    ref_ma.TransParam = (__MARGST_TRANSPARAM)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.TransParam.GetType());

                    index++;
                    ref_ma.ConnectParam = (__MARGST_CONNECTPORT)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.ConnectParam.GetType());

                    index++;
                    ref_ma.LogicalStation = (__MARGST_LOGICALSTATION)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.LogicalStation.GetType());

                    index++;
                    ref_ma.OutSignalAssign = (__MARGST_OUTSIGNALASSIGN)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.OutSignalAssign.GetType());

                    index++;
                    ref_ma.InSignalAssign = (__MARGST_INSIGNALASSIGN)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.InSignalAssign.GetType());

                    index++;
                    ref_ma.EventAxDatas = (__MARGST_EVENTAXDATAs)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.EventAxDatas.GetType());

                    index++;
                    ref_ma.EventOutDatas = (__MARGST_EVENTOUTDATAs)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.EventOutDatas.GetType());

                    index++;
                    ref_ma.EventInDatas = (__MARGST_EVENTINDATAs)Marshal.PtrToStructure(ans[index].pBuffer, ref_ma.EventInDatas.GetType());

                    index++;
                }
            }
            catch (Exception ex)
            {
                // Every exception raised in the try block, including one from allocation or
                // marshalling, is handed to CMAException.ThrowException. Whatever happens there,
                // the finally block below still runs.
                CMAException.ThrowException(ex);
            }
            finally
            {
                // The descriptor array holds only addresses and counts, not buffer pointers, so
                // freeing it does not release the answer buffers; they are freed one by one below.
                if (IntPtr.Zero != argBlk.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(argBlk.pRegPrm);
                }

                // Slots that were never reached keep a default pointer of IntPtr.Zero and are
                // skipped, so a failure partway through setup frees only what was allocated.
                foreach (MAP_RegRans tmp in ans)
                {
                    if (IntPtr.Zero != tmp.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(tmp.pBuffer);
                    }
                }
            }

            return ret;
        }
        #endregion  //MAバージョン情報取得関数.

        #region プロジェクト転送関数.

        #region 転送処理.

        /// <summary>
		/// プロジェクト転送処理。
		/// </summary>
        public MAWErrorCode Transfer()
		{
            /* ret */
            MAWErrorCode ret = MAWErrorCode.OK;

            // Transfer gathers the project into prm, copies each section into its own unmanaged
            // buffer, and sends all 19 blocks in one RegisterWrite call. If gathering fails, it
            // returns that error and nothing is allocated.
            int index = 0;
            int size = 0;
            __MARGST_TRANSFER prm = new __MARGST_TRANSFER();
            // Nineteen slots are four leading blocks, one per axis, and eleven trailing blocks;
            // this totals 19 only when SAMPLE_SERVO_MAX is 4.
            MAP_RegWblk[] blks = new MAP_RegWblk[19];
            MAP_RegWreq argBlks = new MAP_RegWreq();
            MAP_RegWans[] ans = new MAP_RegWans[19];


            try
            {
                /* データ作成 */
                ret = Transfer_GetProjectInfo(ref prm);
                // When gathering the data fails, the method skips straight to the finally block.
                // There every pointer is still zero, so nothing is freed, and ret carries the
                // gathering error.
                if (ret == MAWErrorCode.OK)
                {
                    /* ブロックへのデータ作成 */
                    index = 0;

                    size = Marshal.SizeOf(new __MARGST_OUTPROG_PUB());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_LONG;
                    blks[index].Address = 10;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    // Each section of prm is copied into the freshly allocated buffer of its
                    // block. Unlike the read path, the descriptor itself carries the data pointer.
                    Marshal.StructureToPtr(prm.OutProg_Pub, blks[index].pBuffer, false);
                    index++;

                    size = Marshal.SizeOf(new __MARGST_OUTAXIS_PUBs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 100;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.OutAxis_Pubs, blks[index].pBuffer, false);
                    index++;

                    size = Marshal.SizeOf(new __MARGST_OUTPROG());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_LONG;
                    blks[index].Address = 4002;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.OutProg, blks[index].pBuffer, false);
                    index++;

                    size = Marshal.SizeOf(new __MARGST_SETAXISs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 4100;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    // The index is not advanced here because the per-axis loop below advances it
                    // before filling each slot.
                    Marshal.StructureToPtr(prm.SetAxes, blks[index].pBuffer, false);

                    for (Int32 i = 0; i < _Define.SAMPLE_SERVO_MAX; i++)
                    {
                        index++;
                        size = Marshal.SizeOf(new UInt16());
                        blks[index].Reg = CRegisterDefine.REGTYPE_M;
                        blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                        blks[index].Address = (UInt32)(4200 + (8 * i));
                        blks[index].Number = (UInt16)(size / 2);
                        blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                        // Each axis function value is written as a one-word block at 4200 + 8 * i,
                        // the same addresses that Verify_GetMAInfo reads back.
                        Marshal.StructureToPtr(prm.AxisFuncs.AxisFunc[i], blks[index].pBuffer, false);
                    }

                    index++;
                    // The blocks at 4264, 4776 and 9000 are written here but have no entry in the
                    // read list of Verify_GetMAInfo.
                    size = Marshal.SizeOf(new __MARGST_CMDOUTs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 4264;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.CmdOuts, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_CMDINs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 4776;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.CmdIns, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_TRANSPARAM());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 6000;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.TransParam, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_CONNECTPORT());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 6100;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.ConnectParam, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_LOGICALSTATION());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 7000;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.LogicalStation, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_OUTSIGNALASSIGN());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 7200;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.OutSignalAssign, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_INSIGNALASSIGN());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 7300;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.InSignalAssign, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_PROJECT());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 9000;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.Project, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_EVENTAXDATAs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 10000;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.EventAxDatas, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_EVENTOUTDATAs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 35600;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.EventOutDatas, blks[index].pBuffer, false);

                    index++;
                    size = Marshal.SizeOf(new __MARGST_EVENTINDATAs());
                    blks[index].Reg = CRegisterDefine.REGTYPE_M;
                    blks[index].Type = CRegisterDefine.DATATYPE_WORD;
                    blks[index].Address = 42000;
                    blks[index].Number = (UInt16)(size / 2);
                    blks[index].pBuffer = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(prm.EventInDatas, blks[index].pBuffer, false);

                    // This literal has to equal blks.Length. The packing loop below always writes
                    // every one of the 19 descriptors into pRegPrm.
                    argBlks.BlockCnt = 19;
                    argBlks.ErrorInf = 0;
                    argBlks.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegWblk()) * blks.Length);

                    /* 送信処理 */
                    IntPtr pWork = argBlks.pRegPrm;
                    // Each descriptor is copied by value into the contiguous array. The pBuffer
                    // pointers inside the copies still refer to the buffers held in blks, so
                    // freeing through blks also covers the packed copies.
                    for (int i = 0; i < blks.Length; i++)
                    {
                        Marshal.StructureToPtr(blks[i], pWork, false);
                        pWork = (IntPtr)((Int64)pWork + Marshal.SizeOf(blks[i]));
                    }

                    /* 送信 */
                    ret = CFunctionManager.GetInstance().RegisterWrite(ref argBlks, ref ans);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Every block is checked, and only non-zero buffer pointers are freed. A failure
                // partway through building the blocks therefore releases only the buffers that
                // were actually allocated.
                for (index = 0; index < blks.Length; index++)
                {
                    if (IntPtr.Zero != blks[index].pBuffer)
                    {
                        Marshal.FreeCoTaskMem(blks[index].pBuffer);
                    }
                    if (IntPtr.Zero != blks[index].pBufferMask)
                    {
                        Marshal.FreeCoTaskMem(blks[index].pBufferMask);
                    }
                }
                // The packed descriptor array is freed last, after the buffers its entries pointed
                // to.
                if (IntPtr.Zero != argBlks.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(argBlks.pRegPrm);
                }
            }

            return ret;
        }

        #region 転送データ作成

        /// <summary>
        /// プロジェクトプロバイダ情報を取得する。
        /// </summary>
        /// <param name="ref_pj">入力</param>
        /// <returns>取得status</returns>
        private MAWErrorCode Transfer_GetProjectInfo(ref __MARGST_TRANSFER ref_pj)
        {
            /* ret */
            MAWErrorCode ret = MAWErrorCode.OK;

            // Transfer_GetProjectInfo first assigns the working indices and then fills the
            // sections of ref_pj in a fixed order. Each step runs only when all earlier steps
            // returned OK. The first failure code is returned, and every later section keeps
            // whatever value it held on entry.
            try
            {
                /* UNIT_DEFの中ではIndexが有効にならないため、順番状のIndexを先に設定しておく */
                ret = SetLogicalIndexToProjectWork();
                if (ret == MAWErrorCode.OK)
                {
                    ret = Get_MARGST_OUTPROG_PUB(ref ref_pj.OutProg_Pub);
                    if (ret == MAWErrorCode.OK)
                    {
                        ret = Get_MARGST_OUTAXIS_PUBs(ref ref_pj.OutAxis_Pubs);
                        if (ret == MAWErrorCode.OK)
                        {
                            ret = Get_MARGST_OUTPROG(ref ref_pj.OutProg);
                            if (ret == MAWErrorCode.OK)
                            {
                                ret = Get_MARGST_SETAXISs(ref ref_pj.SetAxes);
                                if (ret == MAWErrorCode.OK)
                                {
                                    ret = Get_MARGST_OUTAXISs(ref ref_pj.AxisFuncs);
                                    if (ret == MAWErrorCode.OK)
                                    {
                                        ret = Get_MARGST_CMDOUTs(ref ref_pj.CmdOuts);
                                        if (ret == MAWErrorCode.OK)
                                        {
                                            ret = Get_MARGST_CMDINs(ref ref_pj.CmdIns);
                                            if (ret == MAWErrorCode.OK)
                                            {
                                                ret = Get_MARGST_TRANSPARAM(ref ref_pj.TransParam);
                                                if (ret == MAWErrorCode.OK)
                                                {
                                                    ret = Get_MARGST_CONNECTPORT(ref ref_pj.ConnectParam);
                                                    if (ret == MAWErrorCode.OK)
                                                    {
                                                        ret = Get_MARGST_LOGICALSTATION(ref ref_pj.LogicalStation);
                                                        if (ret == MAWErrorCode.OK)
                                                        {
                                                            ret = Get_MARGST_OUTSIGNALASSIGN(ref ref_pj.OutSignalAssign);
                                                            if (ret == MAWErrorCode.OK)
                                                            {
                                                                ret = Get_MARGST_INSIGNALASSIGN(ref ref_pj.InSignalAssign);
                                                                if (ret == MAWErrorCode.OK)
                                                                {
                                                                    ret = Get_MARGST_PROJECT(ref ref_pj.Project);
                                                                    if (ret == MAWErrorCode.OK)
                                                                    {
                                                                        ret = Get_MARGST_EVENTAXDATAs(ref ref_pj.EventAxDatas);
                                                                        if (ret == MAWErrorCode.OK)
                                                                        {
                                                                            ret = Get_MARGST_EVENTOUTDATAs(ref ref_pj.EventOutDatas);
                                                                            if (ret == MAWErrorCode.OK)
                                                                            {
                                                                                ret = Get_MARGST_EVENTINDATAs(ref ref_pj.EventInDatas);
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
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// SetLogicalIndexToProjectWork writes work values onto the shared project objects: a
        /// logical index on units, an event index on drive and signal data, and an ON flag on
        /// signal data. Because these are stored on the objects themselves, they remain set after
        /// the method returns.
        /// </summary>
        private MAWErrorCode SetLogicalIndexToProjectWork()
        {
            /* ret */
            MAWErrorCode ret = MAWErrorCode.OK;

            // The project comes from the CData singleton, so the wk_ values set below are visible
            // to any other code that holds the same project.
            CProjectData tmpMaw = CData.GetInstance().ProjectData;
            Int32 EventIndex = 0;  //MA-MP4000専用.
            Int32 nAxisIndex = 0;  //MA-MP4000専用.
            try
            {
                if (tmpMaw == null)
                {
                    // This call sits inside the try, so whatever it throws also passes through the
                    // catch at the end of the method.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    //Index初期化
                    EventIndex = 0;
                    //駆動軸
                    foreach (CUnitDefBase unitdef in tmpMaw.ChartDef.UnitDefList)
                    {
                        // Only servo units take part in this pass; every other unit definition
                        // fails the cast and is skipped.
                        CServoUnitDef axis_unitdef = unitdef as CServoUnitDef;  //軸以外除外
                        if (axis_unitdef != null)
                        {
                            //①ロジカルIndex設定/////////////////////////////////////////////////////////////////
                            //Index設定
                            Int32 nIndex = axis_unitdef.StationNo - 1;
                            // A station number of 1 maps to logical index 0, and station number 3
                            // maps to 2.
                            axis_unitdef.wk_LogicalIndex = nIndex;

                            // 駆動軸のイベント並び順作成(開始時間順)
                            SortedList<decimal, CDriveDataBase> aEvent = new SortedList<decimal, CDriveDataBase>();
                            aEvent.Clear();
                            foreach (CChartPageData Drive in axis_unitdef.ChartPageList)
                            {
                                foreach (CDriveDataBase driveData in Drive.DriveList)
                                {
                                   // SortedList orders the entries by start time, ascending,
                                   // across all chart pages of the axis. Adding a second entry
                                   // with the same StartTime throws ArgumentException, so start
                                   // times within one axis must be unique.
                                   aEvent.Add(driveData.StartTime, driveData);
                                }
                            }

                            //EventIndex設定(イベント着順は順番に付与)
                            foreach (KeyValuePair<decimal, CDriveDataBase> dpair in aEvent)
                            {
                                CDriveDataBase item = dpair.Value;
                                // EventIndex is not reset between axes. If the first axis has
                                // three events, they get 0, 1 and 2, and the next axis continues
                                // with 3 and 4.
                                item.wk_EventIndex = EventIndex++;
                            }                    
                        }
                    }

                    ///////////////////////////////////////////////////////////////////////////////////////
                    //②OUT信号
                    //Index初期化
                    nAxisIndex = 0;  //MA-MP4000専用.
                    // Output signals count both their logical and event indices from zero,
                    // independently of the axis pass above.
                    EventIndex = 0;
                    //OUT信号
                    foreach (CBindInfo outBinds in tmpMaw.ChartDef.OutputSignalBindList)
                    {
                        //モジュールが存在する場合のみ
                        if ((outBinds.ModuleId.Length > 0) && (outBinds.SignalType != default(SignalTypes)))
                        {
                            //MA-MP4000専用
                            //SYSTEM-ONの場合
                            if (outBinds.SignalType == SignalTypes.System)
                            {
                                // A System bind takes up a logical slot without assigning it to
                                // any unit. With binds in the order System, A, B, unit A gets
                                // index 1 and unit B gets index 2.
                                nAxisIndex++;
                            }
                            else
                            {
                                // The unit definition is looked up by the bind's SignalId. Its
                                // position among the counted binds becomes its logical index.
                                CUnitDefBase unitDef = tmpMaw.ChartDef.GetUnitDef(outBinds.SignalId);
                                unitDef.wk_LogicalIndex = nAxisIndex++;

                                SortedList<decimal, CSignalData> chartSignals = new SortedList<decimal, CSignalData>();

                           // OUT0_15とOUT16_32の信号状態並び順作成
                            chartSignals.Clear();
                            foreach (CChartPageData signal in unitDef.ChartPageList)
                            {
                                foreach (CDriveDataBase driveData in signal.DriveList)
                                {
                                    CSignalData cSignalData = driveData as CSignalData;
                                    // The signal entries are sorted by StartTime within this one
                                    // unit; as with the axes, a repeated start time makes
                                    // SortedList throw.
                                    chartSignals.Add(driveData.StartTime, cSignalData);
                                }
                            }

                            //EventIndex設定
                            foreach (KeyValuePair<decimal, CSignalData> dpair in chartSignals)
                            {
                                CSignalData item = dpair.Value;
                                // The event index keeps counting across output signals. Unit A
                                // with two entries gets 0 and 1, and the next unit starts at 2.
                                item.wk_EventIndex = EventIndex++;
                                // IsONの並び順作成
                                Int32 nIndex = chartSignals.IndexOfValue(item);
                                // The ON and OFF states alternate by position in the time-sorted
                                // list of this unit. Positions 0, 1 and 2 become ON, OFF and ON.
                                if (nIndex % 2 == 0)
                                {
                                    item.wk_IsON = true;
                                }
                                else
                                {
                                    item.wk_IsON = false;
                                }
                            }
                        }
                    }
                    }
                    ///////////////////////////////////////////////////////////////////////////////////////
                    //③IN信号
                    //Index初期化
                    nAxisIndex = 0;  //MA-MP4000専用.
                    // Input signals restart both counters at zero. Their event indices therefore
                    // overlap the output numbering and are not offset from it.
                    EventIndex = 0;
                    //IN信号
                    foreach (CBindInfo inBinds in tmpMaw.ChartDef.InputSignalBindList)
                    {
                        //モジュールが存在する場合のみ
                        if ((inBinds.ModuleId.Length > 0) && (inBinds.SignalType != default(SignalTypes)))
                        {
                            //MA-MP4000専用
                            //SYSTEM-ONの場合
                            if (inBinds.SignalType == SignalTypes.System)
                            {
                                // As with the outputs, a System bind uses up one logical index and
                                // assigns nothing.
                                nAxisIndex++;
                            }
                            else
                            {
                                CUnitDefBase unitDef = tmpMaw.ChartDef.GetUnitDef(inBinds.SignalId);
                                unitDef.wk_LogicalIndex = nAxisIndex++;

                                SortedList<decimal, CSignalData> chartSignals = new SortedList<decimal, CSignalData>();

                                // IN信号の信号状態並び順作成
                                chartSignals.Clear();
                                foreach (CChartPageData signal in unitDef.ChartPageList)
                                {
                                    foreach (CDriveDataBase driveData in signal.DriveList)
                                    {
                                        CSignalData cSignalData = driveData as CSignalData;
                                        chartSignals.Add(driveData.StartTime, cSignalData);
                                    }
                                }
            
                                //EventIndex設定
                                foreach (KeyValuePair<decimal, CSignalData> dpair in chartSignals)
                                {
                                    CSignalData item = dpair.Value;
                                    item.wk_EventIndex = EventIndex++;
                                    // IsONの並び順作成
                                    Int32 nIndex = chartSignals.IndexOfValue(item);
                                    // The alternation counts positions within the current unit
                                    // only, so the first entry of each input unit is always ON.
                                    if (nIndex % 2 == 0)
                                    {
                                        item.wk_IsON = true;
                                    }
                                    else
                                    {
                                        item.wk_IsON = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /// <summary>
        /// Get_MARGST_OUTPROG_PUB copies the chart repeat count into ChartLoop and sets HoldLine
        /// from the first hold time only. When HoldTimes is empty, HoldLine keeps the value it had
        /// when the method was called.
        /// </summary>
        private MAWErrorCode Get_MARGST_OUTPROG_PUB(ref __MARGST_OUTPROG_PUB ref_Prm)
        {
            MAWErrorCode ret = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;
            try
            {
                // A missing project takes the same PARAM_ERR path as in
                // SetLogicalIndexToProjectWork.
                if (projectData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    //ループ回数
                    ref_Prm.ChartLoop = projectData.ChartDef.ChartRepeatCount;
                    // The first hold time is multiplied by 100 and converted to UInt32. That
                    // conversion drops the fractional part, so 1.25 becomes 125 and 1.257 also
                    // becomes 125. A result below zero or above UInt32.MaxValue makes the
                    // conversion throw OverflowException.
                    foreach (Decimal holdTime in projectData.ChartDef.HoldTimes)
                    {
                        //Hold線
                        ref_Prm.HoldLine = (UInt32)(holdTime * ((Decimal)Math.Pow(10, 2)));
                        // The break stops after the first element, so any later hold times never
                        // affect HoldLine.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }
        #endregion 転送データ作成

        #endregion 転送処理.

        #endregion プロジェクト転送関数.
    }
}
