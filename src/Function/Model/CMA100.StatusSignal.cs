/*
 * Reads and writes MA100 controller registers through CFunctionManager, and turns raw register
 * words into DataTables or decimals for the rest of the program. Every bulk read follows one
 * pattern. It fills MAP_RegRblk blocks with register type, word address and word count, and
 * allocates a COM task-memory answer buffer per block. It then marshals the blocks into one
 * unmanaged array held by MAP_RegRreq.pRegPrm, calls RegisterRead, unmarshals the answer buffers,
 * and frees all unmanaged memory in finally. Scaled integer fields are divided by 1000 to become
 * decimals. Request methods set or clear single bits in request words, some with a 100 ms pause
 * between two writes, and per-axis requests cache their last written words in _AxisCtrl_Hosts
 * under a lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using MAWorks.Data;
using MAWorks.Function.Common;
using MAWorks.Function.Provider;
using MAWorks.Function.Define;

using MAWorksProvider;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// MA100ソフトウェアモデルクラス
    /// </summary>
    partial class CMA100
    {
        #region メソッド
        #region MAWorkデータ取得
        /// <summary>
        /// サーボパック状態取得
        /// </summary>
        /// <param name="in_StationNo">軸ステーション番号</param>
        public DataTable GetMAData_AxisStatus(uint in_StationNo)
        {
            // Returns null when RegisterRead reports anything but OK; otherwise a table with one
            // row per axis, where station 0 means all axes at once. Exceptions go to
            // CMAException.ThrowException, and the finally block frees unmanaged buffers on every
            // path.
            DataTable outVal = null;
            int i;
            int arrySize;
            // One read block and one answer buffer are enough because each branch reads a single
            // contiguous register range.
            MAP_RegRblk[] readList = new MAP_RegRblk[1];
            MAP_RegRans[] outValBuff = new MAP_RegRans[1];
            MAP_RegRreq readData = new MAP_RegRreq();
            // readValueAll is filled only in the station 0 branch and readValue only in the
            // single-station branch, each after a successful RegisterRead.
            __MARGST_INAXIES readValueAll = new __MARGST_INAXIES();
            __MARGST_INAXIS readValue = new __MARGST_INAXIS();
            try
            {
                if (in_StationNo == 0)
                {
                    i = 0;
                    // The block length comes from the marshalled size of the whole structure, so
                    // the structure layout decides how many words are read.
                    arrySize = Marshal.SizeOf(new __MARGST_INAXIES());
                    /* 制御システム状態格納構造体(__MARGST_INAXIES)を構成しているメンバ全てを読取対象にする */
                    /* 1DatasetでLWord64ワードを読込む。(1バイトデータのため、構造体のサイズを指定して　変数のサイズ/2) */
                    readList[i].Reg = CRegisterDefine.REGTYPE_M; /*制御システム*/
                    readList[i].Type = CRegisterDefine.DATATYPE_WORD;
                    readList[i].Address = 1200;
                    // Number counts 16-bit words, so the byte size is halved: a 64-byte structure
                    // reads 32 words.
                    readList[i].Number = (UInt16)(arrySize / 2);
                    outValBuff[i].Size = (uint)arrySize;
                    // The answer buffer is released in the finally block, which also runs when a
                    // later step throws.
                    outValBuff[i].pBuffer = Marshal.AllocCoTaskMem((Int32)outValBuff[i].Size);

                    /* 構造体数をセット */
                    readData.BlockCnt = (UInt16)readList.Length;
                    /* エラー情報 */
                    readData.ErrorInf = 0;
                    /* MAP_RegRblk構造体のポインタを格納するMAP_RegRreq構造体のメンバpRegPrmのメモリ確保 */
                    readData.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * readList.Length);

                    // pTmp walks through the unmanaged array; pRegPrm itself stays at the start so
                    // finally can free the whole array.
                    IntPtr pTmp = readData.pRegPrm;
                    for (i = 0; i < readList.Length; i++)
                    {
                        // fDeleteOld is false because the memory is freshly allocated and holds no
                        // earlier structure to release.
                        Marshal.StructureToPtr(readList[i], pTmp, false);
                        pTmp = (IntPtr)(pTmp.ToInt64() + Marshal.SizeOf(readList[i]));
                    }

                    // readData and outValBuff are passed by ref, so RegisterRead can return filled
                    // buffers and error details through them.
                    MAWErrorCode ret = (CFunctionManager.GetInstance()).RegisterRead(ref readData, ref outValBuff);
                    // Anything but OK leaves outVal null; the buffers are still freed in finally.
                    if (MAWErrorCode.OK == ret)
                    {
                        i = 0;
                        // The raw bytes of the first answer buffer are copied into a managed
                        // structure; only entries 0 to 3 of InAxes are read below.
                        readValueAll = (__MARGST_INAXIES)Marshal.PtrToStructure(outValBuff[i++].pBuffer, readValueAll.GetType());

                        outVal = new DataTable();
                        outVal.Columns.Add("StationNo", typeof(uint));
                        outVal.Columns.Add("Form", typeof(string));
                        outVal.Columns.Add("IsSVON", typeof(bool));
                        outVal.Columns.Add("IsHOME", typeof(bool));
                        outVal.Columns.Add("IsAlarm", typeof(bool));
                        outVal.Columns.Add("IsWarning", typeof(bool));
                        outVal.Columns.Add("IsCOIN", typeof(bool));
                        outVal.Columns.Add("IsPOT", typeof(bool));
                        outVal.Columns.Add("IsNOT", typeof(bool));
                        outVal.Columns.Add("IsDEC", typeof(bool));
                        outVal.Columns.Add("Position", typeof(decimal));
                        outVal.Columns.Add("Speed", typeof(decimal));

                        // Rows are built for four axes, so row index i holds station i + 1.
                        for (i = 0; i < 4; i++)
                        {
                            DataRow addRow = outVal.NewRow();
                            addRow["StationNo"] = i + 1;
                            addRow["Form"] = readValueAll.InAxes[i].ServoForm;
                            // Each flag is a mask test: the value is true only when every bit of
                            // the enum mask is set in the status word.
                            addRow["IsSVON"] = ((readValueAll.InAxes[i].AxisStatus & (UInt16)ServoStatus.SvOn) == (UInt16)ServoStatus.SvOn) ? true : false;
                            addRow["IsHOME"] = ((readValueAll.InAxes[i].AxisStatus & (UInt16)ServoStatus.HomeMoveDone) == (UInt16)ServoStatus.HomeMoveDone) ? true : false;
                            // Alarm and warning are true for any non-zero code, not for a
                            // particular bit.
                            addRow["IsAlarm"] = (readValueAll.InAxes[i].AxisAlarm == 0) ? false : true;
                            addRow["IsWarning"] = (readValueAll.InAxes[i].AxisWarning == 0) ? false : true;
                            addRow["IsCOIN"] = ((readValueAll.InAxes[i].AxisStatus & (UInt16)ServoStatus.RefererenceAppro) == (UInt16)ServoStatus.RefererenceAppro) ? true : false;
                            addRow["IsPOT"] = ((readValueAll.InAxes[i].AxisIoMon & (UInt16)ServoIo.PlusOverTravel) == (UInt16)ServoIo.PlusOverTravel) ? true : false;
                            addRow["IsNOT"] = ((readValueAll.InAxes[i].AxisIoMon & (UInt16)ServoIo.MinusOverTravel) == (UInt16)ServoIo.MinusOverTravel) ? true : false;
                            addRow["IsDEC"] = ((readValueAll.InAxes[i].AxisIoMon & (UInt16)ServoIo.DeceleLS) == (UInt16)ServoIo.DeceleLS) ? true : false;
                            // Feedback values are integers scaled by 1000: FBPos 12345 gives
                            // Position 12.345, and a negative value stays negative.
                            addRow["Position"] = (decimal)readValueAll.InAxes[i].FBPos / (decimal)Math.Pow(10, 3);
                            addRow["Speed"] = (decimal)readValueAll.InAxes[i].FBVel / (decimal)Math.Pow(10, 3);
                            outVal.Rows.Add(addRow);
                        }
                    }

                }
                else
                {
                    i = 0;
                    arrySize = Marshal.SizeOf(new __MARGST_INAXIS());
                    /* 制御システム状態格納構造体(__MARGST_INAXIS)を構成しているメンバ全てを読取対象にする */
                    /* 1DatasetでLWord64ワードを読込む。(1バイトデータのため、構造体のサイズを指定して　変数のサイズ/2) */
                    readList[i].Reg = CRegisterDefine.REGTYPE_M; /*制御システム*/
                    readList[i].Type = CRegisterDefine.DATATYPE_WORD;
                    // Each station has a 100-word block starting at 1200: station 1 reads at 1200,
                    // station 3 at 1200 + 100 × 2 = 1400. Station 0 took the other branch, so
                    // in_StationNo - 1 does not wrap here.
                    readList[i].Address = (1200 + (100 * (in_StationNo - 1)));
                    readList[i].Number = (UInt16)(arrySize / 2);
                    outValBuff[i].Size = (uint)arrySize;
                    outValBuff[i].pBuffer = Marshal.AllocCoTaskMem((Int32)outValBuff[i].Size);

                    /* 構造体数をセット */
                    readData.BlockCnt = (UInt16)readList.Length;
                    /* エラー情報 */
                    readData.ErrorInf = 0;
                    /* MAP_RegRblk構造体のポインタを格納するMAP_RegRreq構造体のメンバpRegPrmのメモリ確保 */
                    readData.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * readList.Length);

                    IntPtr pTmp = readData.pRegPrm;
                    for (i = 0; i < readList.Length; i++)
                    {
                        Marshal.StructureToPtr(readList[i], pTmp, false);
                        pTmp = (IntPtr)(pTmp.ToInt64() + Marshal.SizeOf(readList[i]));
                    }

                    MAWErrorCode ret = (CFunctionManager.GetInstance()).RegisterRead(ref readData, ref outValBuff);
                    if (MAWErrorCode.OK == ret)
                    {
                        i = 0;
                        readValue = (__MARGST_INAXIS)Marshal.PtrToStructure(outValBuff[i++].pBuffer, readValue.GetType());

                        outVal = new DataTable();
                        outVal.Columns.Add("StationNo", typeof(uint));
                        outVal.Columns.Add("Form", typeof(string));
                        outVal.Columns.Add("IsSVON", typeof(bool));
                        outVal.Columns.Add("IsHOME", typeof(bool));
                        outVal.Columns.Add("IsAlarm", typeof(bool));
                        outVal.Columns.Add("IsWarning", typeof(bool));
                        outVal.Columns.Add("IsCOIN", typeof(bool));
                        outVal.Columns.Add("IsPOT", typeof(bool));
                        outVal.Columns.Add("IsNOT", typeof(bool));
                        outVal.Columns.Add("IsDEC", typeof(bool));
                        outVal.Columns.Add("Position", typeof(decimal));
                        outVal.Columns.Add("Speed", typeof(decimal));

                        DataRow addRow = outVal.NewRow();
                        // The single row carries the requested station number as given, not a loop
                        // index.
                        addRow["StationNo"] = in_StationNo;
                        addRow["Form"] = readValue.ServoForm;
                        addRow["IsSVON"] = ((readValue.AxisStatus & (UInt16)ServoStatus.SvOn) == (UInt16)ServoStatus.SvOn) ? true : false;
                        addRow["IsHOME"] = ((readValue.AxisStatus & (UInt16)ServoStatus.HomeMoveDone) == (UInt16)ServoStatus.HomeMoveDone) ? true : false;
                        addRow["IsAlarm"] = (readValue.AxisAlarm == 0) ? false : true;
                        addRow["IsWarning"] = (readValue.AxisWarning == 0) ? false : true;
                        addRow["IsCOIN"] = ((readValue.AxisStatus & (UInt16)ServoStatus.RefererenceAppro) == (UInt16)ServoStatus.RefererenceAppro) ? true : false;
                        addRow["IsPOT"] = ((readValue.AxisIoMon & (UInt16)ServoIo.PlusOverTravel) == (UInt16)ServoIo.PlusOverTravel) ? true : false;
                        addRow["IsNOT"] = ((readValue.AxisIoMon & (UInt16)ServoIo.MinusOverTravel) == (UInt16)ServoIo.MinusOverTravel) ? true : false;
                        addRow["IsDEC"] = ((readValue.AxisIoMon & (UInt16)ServoIo.DeceleLS) == (UInt16)ServoIo.DeceleLS) ? true : false;
                        addRow["Position"] = (decimal)readValue.FBPos / (decimal)Math.Pow(10, 3);
                        addRow["Speed"] = (decimal)readValue.FBVel / (decimal)Math.Pow(10, 3);
                        outVal.Rows.Add(addRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including marshalling errors, goes to
                // CMAException.ThrowException; if that returns, outVal is returned as it stands.
                CMAException.ThrowException(ex);
            }
            finally
            {
                // pRegPrm and every pBuffer start as IntPtr.Zero in default structs, so only
                // memory that was actually allocated is freed, even when an exception hit midway.
                if (IntPtr.Zero != readData.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(readData.pRegPrm);
                }
                // foreach yields copies of the structs, which is enough because only the pointer
                // is needed for freeing.
                foreach (MAP_RegRans buff in outValBuff)
                {
                    if (IntPtr.Zero != buff.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(buff.pBuffer);
                    }
                }
            }
            return outVal;
        }
        /// <summary>
        /// 入力信号状態取得
        /// </summary>
        public DataTable GetMAData_InputStatus()
        {
            // Reads 64 separate one-word blocks in one RegisterRead call and returns them as a
            // 64-row table in block order; null when the read is not OK.
            DataTable outVal = null;
            int i;
            MAP_RegRblk[] readList = new MAP_RegRblk[64];
            MAP_RegRans[] outValBuff = new MAP_RegRans[64];
            MAP_RegRreq readData = new MAP_RegRreq();
            try
            {
                for (i = 0; i < 64; i++)
                {
                    readList[i].Reg = CRegisterDefine.REGTYPE_M; /*制御システム*/
                    readList[i].Type = CRegisterDefine.DATATYPE_WORD;
                    // Blocks are 10 words apart: block 0 is at 2740, block 3 at 2770, block 63 at
                    // 3370.
                    readList[i].Address = (uint)(2740 + (10 * i));
                    readList[i].Number = 1;
                    // Each answer buffer is 2 bytes, one 16-bit word, matching Number = 1.
                    outValBuff[i].Size = 2;
                    outValBuff[i].pBuffer = Marshal.AllocCoTaskMem((Int32)outValBuff[i].Size);
                }

                readData.BlockCnt = (UInt16)readList.Length;
                readData.ErrorInf = 0;
                // The parameter array holds all 64 MAP_RegRblk structures back to back, which is
                // why the marshalling loop advances by the struct size.
                readData.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * readList.Length);

                IntPtr pTmp = readData.pRegPrm;
                for (i = 0; i < readList.Length; i++)
                {
                    Marshal.StructureToPtr(readList[i], pTmp, false);
                    pTmp = (IntPtr)(pTmp.ToInt64() + Marshal.SizeOf(readList[i]));
                }

                // All blocks go in a single call, and a non-OK result yields null instead of a
                // partial table.
                MAWErrorCode ret = (CFunctionManager.GetInstance()).RegisterRead(ref readData, ref outValBuff);
                if (MAWErrorCode.OK == ret)
                {
                    outVal = new DataTable();
                    outVal.Columns.Add("Value", typeof(UInt16));

                    for (i = 0; i < 64; i++)
                    {
                        // Row i holds the word from block i, so callers map rows to addresses by
                        // position; the table has no address column.
                        UInt16 readValue = (UInt16)Marshal.PtrToStructure(outValBuff[i].pBuffer, typeof(UInt16));

                        DataRow addRow = outVal.NewRow();
                        addRow["Value"] = readValue;
                        outVal.Rows.Add(addRow);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Frees the parameter array and all 64 word buffers; entries never allocated are
                // still IntPtr.Zero and are skipped.
                if (IntPtr.Zero != readData.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(readData.pRegPrm);
                }
                foreach (MAP_RegRans buff in outValBuff)
                {
                    if (IntPtr.Zero != buff.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(buff.pBuffer);
                    }
                }
            }
            return outVal;
        }
        /// <summary>
        /// 出力信号状態取得
        /// </summary>
        public DataTable GetMAData_OutputStatus()
        {
            // Same 64-block read pattern as GetMAData_InputStatus, only starting at word 2100.
            DataTable outVal = null;
            int i;
            MAP_RegRblk[] readList = new MAP_RegRblk[64];
            MAP_RegRans[] outValBuff = new MAP_RegRans[64];
            MAP_RegRreq readData = new MAP_RegRreq();
            try
            {
                for (i = 0; i < 64; i++)
                {
                    readList[i].Reg = CRegisterDefine.REGTYPE_M; /*制御システム*/
                    readList[i].Type = CRegisterDefine.DATATYPE_WORD;
                    // Block i is at 2100 + 10 × i: block 0 at 2100, block 63 at 2730.
                    readList[i].Address = (uint)(2100 + (10 * i));
                    readList[i].Number = 1;
                    outValBuff[i].Size = 2;
                    outValBuff[i].pBuffer = Marshal.AllocCoTaskMem((Int32)outValBuff[i].Size);
                }

                readData.BlockCnt = (UInt16)readList.Length;
                readData.ErrorInf = 0;
                readData.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * readList.Length);
                IntPtr pTmp = readData.pRegPrm;
                for (i = 0; i < readList.Length; i++)
                {
                    Marshal.StructureToPtr(readList[i], pTmp, false);
                    pTmp = (IntPtr)(pTmp.ToInt64() + Marshal.SizeOf(readList[i]));
                }

                MAWErrorCode ret = (CFunctionManager.GetInstance()).RegisterRead(ref readData, ref outValBuff);
                if (MAWErrorCode.OK == ret)
                {
                    outVal = new DataTable();
                    outVal.Columns.Add("Value", typeof(UInt16));

                    for (i = 0; i < 64; i++)
                    {
                        // Row order equals block order, as with the input words.
                        UInt16 readValue = (UInt16)Marshal.PtrToStructure(outValBuff[i].pBuffer, typeof(UInt16));

                        DataRow addRow = outVal.NewRow();
                        addRow["Value"] = readValue;
                        outVal.Rows.Add(addRow);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Frees everything allocated above, including when RegisterRead or unmarshalling
                // threw.
                if (IntPtr.Zero != readData.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(readData.pRegPrm);
                }
                foreach (MAP_RegRans buff in outValBuff)
                {
                    if (IntPtr.Zero != buff.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(buff.pBuffer);
                    }
                }
            }
            return outVal;
        }
        /// <summary>
        /// 軸設定(User側)取得
        /// </summary>
        /// <param name="in_StationNo">軸ステーション番号</param>
        public DataTable GetMAData_OutAxis_Pub(uint in_StationNo)
        {
            // Reads the whole axis-setting block in one call and filters rows afterwards: station
            // 0 returns every axis, any other value only that axis. Null means the read failed; a
            // station number past the array gives a table with columns but no rows.
            DataTable outVal = null;
            // i starts at 1 only to size both arrays to one block; it is reused as a loop counter
            // later.
            int i = 1;
            int arrySize;
            MAP_RegRblk[] readList = new MAP_RegRblk[i];
            MAP_RegRans[] outValBuff = new MAP_RegRans[i];
            MAP_RegRreq readData = new MAP_RegRreq();
            __MARGST_OUTAXIS_PUBs readValueAll = new __MARGST_OUTAXIS_PUBs();

            try
            {
                int p = 0;
                arrySize = Marshal.SizeOf(new __MARGST_OUTAXIS_PUBs());
                readList[p].Reg = CRegisterDefine.REGTYPE_M; /*制御システム*/
                readList[p].Type = CRegisterDefine.DATATYPE_WORD;
                // Unlike the status reads, the address is fixed at 100 for every station, because
                // all axes come in one structure.
                readList[p].Address = 100;
                // Word count is half the structure's byte size.
                readList[p].Number = (UInt16)(arrySize / 2);
                outValBuff[p].Size = (uint)arrySize;
                outValBuff[p].pBuffer = Marshal.AllocCoTaskMem((Int32)outValBuff[p].Size);

                /* 構造体数をセット */
                readData.BlockCnt = (UInt16)readList.Length;
                /* エラー情報 */
                readData.ErrorInf = 0;
                /* MAP_RegRblk構造体のポインタを格納するMAP_RegRreq構造体のメンバpRegPrmのメモリ確保 */
                readData.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * readList.Length);

                IntPtr pTmp = readData.pRegPrm;
                for (i = 0; i < readList.Length; i++)
                {
                    Marshal.StructureToPtr(readList[i], pTmp, false);
                    pTmp = (IntPtr)(pTmp.ToInt64() + Marshal.SizeOf(readList[i]));
                }

                MAWErrorCode ret = (CFunctionManager.GetInstance()).RegisterRead(ref readData, ref outValBuff);
                if (MAWErrorCode.OK == ret)
                {
                    outVal = new DataTable();

                    outVal.Columns.Add("StationNo", typeof(uint));
                    outVal.Columns.Add("Acc", typeof(decimal));
                    outVal.Columns.Add("Dcc", typeof(decimal));
                    outVal.Columns.Add("FilterType", typeof(UInt16));
                    outVal.Columns.Add("FilterTime", typeof(UInt16));
                    outVal.Columns.Add("JogVel", typeof(decimal));
                    outVal.Columns.Add("StepDistP", typeof(decimal));
                    outVal.Columns.Add("StepDistN", typeof(decimal));
                    outVal.Columns.Add("StepVel", typeof(decimal));
                    outVal.Columns.Add("RefPos", typeof(decimal));
                    outVal.Columns.Add("PosingVel", typeof(decimal));
                    // HomingType and HomingDirection columns hold enum values, so the raw words
                    // are cast before being stored.
                    outVal.Columns.Add("HomingType", typeof(HomingType));
                    outVal.Columns.Add("HomingDirection", typeof(HomingDirection));
                    outVal.Columns.Add("HomingVel", typeof(decimal));
                    outVal.Columns.Add("ApproachVel", typeof(decimal));
                    outVal.Columns.Add("CreepVel", typeof(decimal));
                    outVal.Columns.Add("HomingDist", typeof(decimal));
                    outVal.Columns.Add("PsetWidth", typeof(decimal));
                    outVal.Columns.Add("StartPoint", typeof(decimal));
                    outVal.Columns.Add("StartVel", typeof(decimal));
                    outVal.Columns.Add("BackVel", typeof(decimal));

                    i = 0;
                    readValueAll = (__MARGST_OUTAXIS_PUBs)Marshal.PtrToStructure(outValBuff[i++].pBuffer, readValueAll.GetType());

                    // The loop bound comes from the OutAxis_Pub array, so the number of axes
                    // follows the structure definition.
                    for (int idx = 0; idx < readValueAll.OutAxis_Pub.Length; idx++)
                    {
                        // in_StationNo == 0 is tested first, so the subtraction only runs for
                        // non-zero stations; for station 2 only idx 1 passes, giving one row with
                        // StationNo 2.
                        if (in_StationNo == 0 || in_StationNo - 1 == idx)
                        {
                            DataRow addRow = outVal.NewRow();
                            addRow["StationNo"] = idx + 1;
                            // Values are scaled by 1000: a raw Acc of 2500 becomes 2.5. FilterType
                            // and FilterTime are copied unscaled.
                            addRow["Acc"] = (decimal)readValueAll.OutAxis_Pub[idx].Acc / (decimal)Math.Pow(10, 3);
                            addRow["Dcc"] = (decimal)readValueAll.OutAxis_Pub[idx].Dcc / (decimal)Math.Pow(10, 3);
                            addRow["FilterType"] = readValueAll.OutAxis_Pub[idx].FilterType;
                            addRow["FilterTime"] = readValueAll.OutAxis_Pub[idx].FilterTime;
                            addRow["JogVel"] = (decimal)readValueAll.OutAxis_Pub[idx].JogVel / (decimal)Math.Pow(10, 3);
                            addRow["StepDistP"] = (decimal)readValueAll.OutAxis_Pub[idx].StepDistP / (decimal)Math.Pow(10, 3);
                            addRow["StepDistN"] = (decimal)readValueAll.OutAxis_Pub[idx].StepDistN / (decimal)Math.Pow(10, 3);
                            addRow["StepVel"] = (decimal)readValueAll.OutAxis_Pub[idx].StepVel / (decimal)Math.Pow(10, 3);
                            addRow["RefPos"] = (decimal)readValueAll.OutAxis_Pub[idx].RefPos / (decimal)Math.Pow(10, 3);
                            addRow["PosingVel"] = (decimal)readValueAll.OutAxis_Pub[idx].PosingVel / (decimal)Math.Pow(10, 3);
                            // Casting to an enum does not check that the value is defined, so
                            // unknown codes are stored as they are.
                            addRow["HomingType"] = (HomingType)readValueAll.OutAxis_Pub[idx].HomingType;
                            addRow["HomingDirection"] = (HomingDirection)readValueAll.OutAxis_Pub[idx].HomingDirection;
                            addRow["HomingVel"] = (decimal)readValueAll.OutAxis_Pub[idx].HomingVel / (decimal)Math.Pow(10, 3);
                            addRow["ApproachVel"] = (decimal)readValueAll.OutAxis_Pub[idx].ApproachVel / (decimal)Math.Pow(10, 3);
                            addRow["CreepVel"] = (decimal)readValueAll.OutAxis_Pub[idx].CreepVel / (decimal)Math.Pow(10, 3);
                            addRow["HomingDist"] = (decimal)readValueAll.OutAxis_Pub[idx].HomingDist / (decimal)Math.Pow(10, 3);
                            addRow["PsetWidth"] = (decimal)readValueAll.OutAxis_Pub[idx].PsetWidth / (decimal)Math.Pow(10, 3);
                            addRow["StartPoint"] = (decimal)readValueAll.OutAxis_Pub[idx].StartPoint / (decimal)Math.Pow(10, 3);
                            addRow["StartVel"] = (decimal)readValueAll.OutAxis_Pub[idx].StartVel / (decimal)Math.Pow(10, 3);
                            addRow["BackVel"] = (decimal)readValueAll.OutAxis_Pub[idx].BackVel / (decimal)Math.Pow(10, 3);
                            outVal.Rows.Add(addRow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Frees the parameter array and the single answer buffer on every path.
                if (IntPtr.Zero != readData.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(readData.pRegPrm);
                }
                foreach (MAP_RegRans buff in outValBuff)
                {
                    if (IntPtr.Zero != buff.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(buff.pBuffer);
                    }
                }
            }
            return outVal;
        }

        /// <summary>
        /// MAntのバイト列をUni文字列に変換
        /// </summary>
        /// <param name="in_MA">MAntのバイト列</param>
        private string ConvertEndian(byte[] in_MA)
        {
            // Swaps every byte pair, decodes the result as ASCII and trims NULs; for input
            // {'B','A',0,'C'} the swap gives {'A','B','C',0} and the result is "ABC". The empty
            // string is returned if ThrowException returns after an error.
            string val = "";

            try
            {
                // The length must be even, because the loop reads in_MA[pos + 1]; a null array
                // throws on Length and goes to the catch.
                byte[] convBytes = new byte[in_MA.Length];
                // リトルエンディアンに変換
                int pos;
                for (pos = 0; pos < in_MA.Length; pos += 2)
                {
                    convBytes[pos] = in_MA[pos + 1];
                    convBytes[pos + 1] = in_MA[pos];
                }

                // Encoding.ASCII replaces bytes above 0x7F with '?'.
                string buf = Encoding.ASCII.GetString(convBytes);
                // Trim removes NUL characters at both ends, not in the middle.
                val = buf.Trim('\0');
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return val;
        }
        /// <summary>
        /// 指定した軸の｢All制限値(mm/s)｣に書き出される値を計算する
        /// </summary>
        /// <param name="in_StationNo">軸ステーション番号 (1～)</param>
        /// <return>
        /// 小数点第３位で四捨五入した｢サーボによる機械制限最大速度(mm/s)｣値<br/>
        /// 値の取得に失敗した場合は、マシンパラメータが未設定状態の可能性あり
        /// </return>
        public decimal GetMachineSideMaxSpeed(int in_StationNo)
        {
            // Returns 0 whenever a step does not apply: no chart definition, no servo unit for the
            // station, a failed motor-type read, a motor type that disagrees with the register, or
            // no max-speed data. Callers cannot tell these cases from a real maximum of 0.
            decimal val = 0;

            uint readAdr;
            UInt16 motorType;
            decimal lMaxMotorSpeed = 0;
            decimal calculatedMaxSpeed = 0;
            decimal tmp;
            decimal den;

            // Project data comes from the CData singleton, so the result depends on the chart
            // loaded at call time.
            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                CChartDef chartDef = projectData.ChartDef;
                if (chartDef != null)
                {
                    CServoUnitDef servoUnitDef = chartDef.GetServoUnitDef(in_StationNo);
                    if (servoUnitDef != null)
                    {
                        /* ローダ軸情報は軸設定SWから取得 */
                        readAdr = (uint)(servoUnitDef.StationNo - 1);
                       
                        /* 回転型 OR リニア型でなければ、最大速度の計算は行わない */
                        MAWErrorCode errCode = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, 1254 + (readAdr * 100), out motorType);
                        // errCode comes from reading the word at 1254 + 100 × (StationNo − 1),
                        // using the servo unit's own StationNo; station 2 reads 1354.
                        if (errCode == MAWErrorCode.OK)
                        {
                            // The calculation runs only when the configured motor type and the
                            // register agree: Rotary with 0, or Linear with 1. Any other pair
                            // leaves the result 0.
                            if (((servoUnitDef.MotorType == MotorTypes.Rotary) && (motorType == 0))
                                || ((servoUnitDef.MotorType == MotorTypes.Linear) && (motorType == 1)))
                            {
                                lMaxMotorSpeed = 0;
                                calculatedMaxSpeed = 0;
                                // GetMAData is asked for MaxMotorSpeed of this station; a null or
                                // empty table leaves lMaxMotorSpeed at 0.
                                DataTable tbRd = GetMAData(GetMAIds.MaxMotorSpeed, new List<string>() { servoUnitDef.StationNo.ToString() });
                                if (tbRd != null && tbRd.Rows.Count > 0)
                                {
                                    // The cast unboxes, so the cell must hold a uint; any other
                                    // stored type throws and reaches the catch.
                                    uint w_val = (uint)tbRd.Rows[0]["Value"];
                                    lMaxMotorSpeed = w_val;
                                }

                                switch (servoUnitDef.MotorType)
                                {
                                    case MotorTypes.Rotary: // 回転型
                                        // CSV2EXCEL.exeを参考にした計算をしています。
                                        tmp = lMaxMotorSpeed * servoUnitDef.ReducationNum * servoUnitDef.Pitch;
                                        // Rotary speed is max motor speed × ReducationNum × Pitch
                                        // / (60 × ReducationDen): with 3000, 1, 10 and 1 this is
                                        // 30000 / 60 = 500.
                                        den = 60.0m * servoUnitDef.ReducationDen;
                                        // A zero denominator yields 0 instead of a division error.
                                        calculatedMaxSpeed = (den == 0 ? den : tmp / den);
                                        // Rounds to 3 decimals away from zero: 12.3455 becomes
                                        // 12.346.
                                        calculatedMaxSpeed = Math.Round(calculatedMaxSpeed, 3, MidpointRounding.AwayFromZero);
                                        break;
                                    // Linear: the motor's max speed is used directly, with no
                                    // scaling or rounding.
                                    case MotorTypes.Linear: // リニア型
                                        // CSV2EXCEL.exeを参考にした計算をしています。
                                        calculatedMaxSpeed = lMaxMotorSpeed;
                                        break;
                                }

                                val = calculatedMaxSpeed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return val;
        }
        #endregion

        #region 設定変更
        /// <summary>
        /// バッテリレスイーサチェックをON/OFF
        /// </summary>
        /// <param name="in_IsOn">ON/OFF</param>
        public MAWErrorCode SetEtherCheck_OnOrOff(bool in_IsOn)
        {
            // Writes 1 for on or 0 for off into word 6500 and returns the write result; the
            // initial OK remains only if the write throws and ThrowException returns.
            MAWErrorCode ret = MAWErrorCode.OK;
            try
            {
                ret = CFunctionManager.GetInstance().RegisterWriteWORD(CRegisterDefine.REGTYPE_M, 6500, (UInt16)(in_IsOn ? 1 : 0));
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }
        #endregion

        #region 要求 ON/OFF
        /// <summary>
        /// メイン要求1 ON/OFF
        /// </summary>
        /// <param name="in_Id">要求ID</param>
        public MAWErrorCode SetMainSignal_On(string in_Id)
        {
            // Only turns a request on: it clears the chosen bit of word 4001, waits 100 ms, then
            // sets it, so each call writes an off state before the on state. Unknown IDs return
            // PARAM_ERR without touching the register.
            MAWErrorCode ret = MAWErrorCode.OK;
            try
            {
                /* 要求マップ取得 */
                UInt16 map;
                // Each ID maps to one bit: START 1, RESET 2, HOLD 4.
                switch (in_Id)
                {
                    case "SIGI_RESET":
                        map = 2;
                        break;
                    case "SIGI_START":
                        map = 1;
                        break;
                    case "SIGI_HOLD":
                        map = 4;
                        break;
                    default:
                        return MAWErrorCode.PARAM_ERR;
                }

                // The mask is the complement of the bit: for HOLD, map 4 gives 0xFFFB.
                UInt16 bitmask = (UInt16)(~map);
                /* 現在の状態を一旦OFF状態にする */
                ret = CFunctionManager.GetInstance().RegisterWriteBit(CRegisterDefine.REGTYPE_M, 4001, 0, bitmask);
                if (ret == MAWErrorCode.OK)
                {
                    // The pause blocks the calling thread for 100 ms; this second write runs only
                    // if the clearing write returned OK.
                    Thread.Sleep(100);
                    /* 要求ON */
                    ret = CFunctionManager.GetInstance().RegisterWriteBit(CRegisterDefine.REGTYPE_M, 4001, map, bitmask);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }
        /// <summary>
        /// メイン要求2~4 ON/OFF
        /// </summary>
        /// <param name="in_Id">要求ID</param>
        /// <param name="in_IsOn">ON/OFF</param>
        public MAWErrorCode SetMainSignal_OnOrOff(string in_Id, bool in_IsOn)
        {
            // Sets or clears one bit of word 4001 in a single write, without the off-then-on
            // sequence of SetMainSignal_On.
            MAWErrorCode ret = MAWErrorCode.OK;
            try
            {
                /* 要求マップ取得 */
                UInt16 map;
                // JOG_STEP is bit 32, ALL_AX_SVON 8, ALL_AX_HOME 16; other IDs return PARAM_ERR.
                switch (in_Id)
                {
                    case "SIGI_JOG_STEP":
                        map = 32;
                        break;
                    case "SIGI_ALL_AX_SVON":
                        map = 8;
                        break;
                    case "SIGI_ALL_AX_HOME":
                        map = 16;
                        break;
                    default:
                        return MAWErrorCode.PARAM_ERR;
                }

                UInt16 bitmask = (UInt16)(~map);
                // flag is the bit itself to turn on and 0 to turn off; for example, ALL_AX_HOME
                // off writes 0 with mask 0xFFEF.
                UInt16 flag = (UInt16)(in_IsOn ? map : 0);
                ret = CFunctionManager.GetInstance().RegisterWriteBit(CRegisterDefine.REGTYPE_M, 4001, flag, bitmask);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return ret;
        }
        #endregion

        #region 軸個別要求 ON/OFF
        /// <summary>
        /// 軸個別要求 ON/OFF
        /// </summary>
        /// <param name="in_Id">要求ID</param>
        /// <param name="in_StationNo">軸ステーション番号</param>
        /// <param name="in_IsOn">ON/OFF</param>
        public MAWErrorCode SetAxisCtrl_OnOrOff(string in_Id, uint in_StationNo, bool in_IsOn)
        {
            // The lock serialises calls that lock the same object around _AxisCtrl_Hosts, which
            // caches the last request word successfully written for each axis; every return inside
            // the block releases it.
            lock (this._AxisCtrl_HostsRW)
            {
                MAWErrorCode ret = MAWErrorCode.OK;
                try
                {
                    /* サイズを超えていたら何もしない */
                    if (this._AxisCtrl_Hosts == null || this._AxisCtrl_Hosts.Count < in_StationNo)
                    {
                        ret = MAWErrorCode.PARAM_ERR;
                    }
                    else
                    {
                        // Station numbers are 1-based: station 1 is index 0.
                        int idx = (int)in_StationNo - 1;
                        /* ホストから出したリクエストの状態を取得 */
                        UInt16 map = this._AxisCtrl_Hosts[idx];
                        /* 要求マップ取得 */
                        UInt16 newMap;
                        // The cached word, not a register read, is the base for the new word, so
                        // other request bits keep their last written values.
                        if ("SIGSVI_SVONn" == in_Id)
                        {
                            /* 現在の状態を取得 */
                            bool isSameFlgs;
                            // For servo-on, bit 0 of word 1200 + 100 × idx is read first; if it
                            // already matches in_IsOn or the read fails, nothing is written and
                            // the read result is returned.
                            ret = CFunctionManager.GetInstance().RegisterReadBit(CRegisterDefine.REGTYPE_M, (uint)(1200 + (100 * idx)), 0, out isSameFlgs);
                            if (ret != MAWErrorCode.OK || isSameFlgs == in_IsOn)
                            {
                                return ret;
                            }
                            
                            // Each request ID is one bit of the axis request word: SIGSVI_SVONn 1,
                            // SIGSVI_PMOVn 2, SIGSVI_NMOVn 4, SIGSVI_HOMEn 8, SVI_HMSTn 16,
                            // SVI_PSIGn 32, SVI_RPSIGn 64.
                            newMap = 0x0001;
                        }
                        else if ("SIGSVI_PMOVn" == in_Id)
                        {
                            newMap = 2;
                        }
                        else if ("SIGSVI_NMOVn" == in_Id)
                        {
                            newMap = 4;
                        }
                        else if ("SIGSVI_HOMEn" == in_Id)
                        {
                            newMap = 8;
                        }
                        else if ("SVI_HMSTn" == in_Id)
                        {
                            newMap = 16;
                        }
                        else if ("SVI_PSIGn" == in_Id)
                        {
                            newMap = 32;
                        }
                        else if ("SVI_RPSIGn" == in_Id)
                        {
                            newMap = 64;
                        }
                        else
                        {
                            // Unknown IDs return PARAM_ERR with the cache unchanged.
                            return MAWErrorCode.PARAM_ERR;
                        }

                        /* 通常要求の場合はビット統合しつつON/OFFする */
                        UInt16 bitmask = (UInt16)(~newMap);
                        UInt16 flag = (UInt16)(in_IsOn ? newMap : 0);

                        /* SVONの場合は一旦逆の状態を書き込む */
                        if ("SIGSVI_SVONn" == in_Id)
                        {
                            // For servo-on, the opposite state is written first, as 0 when turning
                            // on and 1 when turning off, followed by a 100 ms wait before the
                            // final write; this intermediate write does not update the cache.
                            UInt16 flgh = 0;
                            if (in_IsOn == false)
                            {
                                flgh = newMap;
                            }
                            map &= bitmask;
                            map |= flgh;
                            // The word address is 4201 + 8 × idx: station 3 writes 4217.
                            ret = CFunctionManager.GetInstance().RegisterWriteWORD(CRegisterDefine.REGTYPE_M, (uint)(4201 + (8 * idx)), map);
                            if (ret != MAWErrorCode.OK)
                            {
                                return ret;
                            }
                            Thread.Sleep(100);
                        }

                        // Example: cached 0x0006 with SVON on gives mask 0xFFFE, pre-write 0x0006
                        // and final 0x0007; then PMOV off on 0x0007 uses mask 0xFFFD and gives
                        // 0x0005.
                        map &= bitmask;
                        map |= flag;
                        ret = CFunctionManager.GetInstance().RegisterWriteWORD(CRegisterDefine.REGTYPE_M, (uint)(4201 + (8 * idx)), map);
                        // The cache is updated only after the final write succeeds; on failure it
                        // keeps the earlier word, even if the servo-on pre-write went through.
                        if (ret == MAWErrorCode.OK)
                        {
                            /* 要求状態の変更に成功した場合 */
                            this._AxisCtrl_Hosts[idx] = map;
                        }
                    }
                }
                catch (Exception ex)
                {
                    CMAException.ThrowException(ex);
                }
                // The result is OK, PARAM_ERR for an out-of-range station, or the code of the last
                // register write.
                return ret;
            }
        }
        #endregion
        #endregion
    }
}
