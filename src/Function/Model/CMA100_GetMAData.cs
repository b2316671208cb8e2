/*
 * Reads values from the MA's M registers through the CFunctionManager singleton and returns them
 * as DataTables, or hands back tables already held in the class's _Monitor_ fields. GetMAData
 * dispatches on a GetMAIds value under the _RegisterRW lock to helper readers. The block readers
 * each build MAP_RegRblk request blocks with matching MAP_RegRans answer buffers in CoTaskMem,
 * pack the blocks into one unmanaged array referenced by MAP_RegRreq, call RegisterRead, then
 * marshal the answers into structures or ushorts and free all memory in finally. Single-word reads
 * use RegisterReadWORD, and GetMAData_WORD wraps the value in a one-row table. Exceptions go to
 * CMAException.ThrowException, and a null table signals a failed read or an unmatched id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using MAWorksProvider;
using MAWorks.Function.Define;
using MAWorks.Function.Common;
using System.Windows;
using MAWorks.Resources;

namespace MAWorks.Function.Model
{
    // メインAssy管理機能
    internal partial class CMA100
    {
        /// <summary>モニタデータ取得</summary>
        public DataTable GetMonitorData(GetMonitorIds in_Id, List<string> in_SubKey = null)
        {
            // Stays null for an unmatched id, or when a per-axis list is null or does not hold
            // exactly four tables, and is then returned as null.
            DataTable rdt = null;

            try
            {
                switch (in_Id)
                {
                    case GetMonitorIds.EncoderType:

                        // The subkey is a 1-based axis number that selects list index axis-1, so
                        // "3" returns _Monitor_EncoderType[2]. Axis "0" returns a merged table of
                        // all four axes.
                        if ((null != _Monitor_EncoderType) && (4 == _Monitor_EncoderType.Count))
                        {
                            uint axisno = uint.Parse(in_SubKey[0]);
                            if (0 != axisno)
                            {
                                rdt = _Monitor_EncoderType[(int)axisno - 1];
                            }
                            else
                            {
                                // Copy() builds a new table with axis 1's schema and rows, so the
                                // cached table is not changed by the imports. ImportRow then
                                // appends copies of the rows of tables 2 to 4, giving axis 1 rows
                                // first, then axes 2, 3 and 4.
                                DataTable MergedTable = _Monitor_EncoderType[0].Copy();
                                for (int i = 1; i < 4; i++)
                                {
                                    foreach (DataRow row in _Monitor_EncoderType[i].Rows)
                                    {
                                        MergedTable.ImportRow(row);
                                    }
                                }
                                rdt = MergedTable;
                            }
                        }
                        break;

                    // These cases return the cached field itself rather than a copy, so the caller
                    // gets the same instance and may get null.
                    case GetMonitorIds.DebugDrive:
                        rdt = _Monitor_DebugDrive;
                        break;

                    case GetMonitorIds.AlarmWarning:
                        rdt = _Monitor_AlarmWarning;
                        break;

                    case GetMonitorIds.AxisStatus:
                        // Selects the same way as the encoder case, except that a null subkey list
                        // counts as axis 0 and yields the merged table of all four axes.
                        if ((null != _Monitor_AxisStatus) && (4 == _Monitor_AxisStatus.Count))
                        {
                            uint axisno = 0;
                            if (in_SubKey != null)
                            {
                                axisno = uint.Parse(in_SubKey[0]);
                            }
                            if (0 != axisno)
                            {
                                rdt = _Monitor_AxisStatus[(int)axisno - 1];
                            }
                            else
                            {
                                DataTable MergedTable = _Monitor_AxisStatus[0].Copy();
                                for (int i = 1; i < 4; i++)
                                {
                                    foreach (DataRow row in _Monitor_AxisStatus[i].Rows)
                                    {
                                        MergedTable.ImportRow(row);
                                    }
                                }
                                rdt = MergedTable;
                            }
                        }
                        break;

                    case GetMonitorIds.InputStatus:
                        rdt = _Monitor_InputStatus;
                        break;

                    case GetMonitorIds.OutputStatus:
                        rdt = _Monitor_OutputStatus;
                        break;

                    case GetMonitorIds.EthernetDiag:
                        rdt = _Monitor_EthernetDiag;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return rdt;
        }


        /// <summary>上位コマンドリスト再取得</summary>
        public MAWErrorCode GetReferDataByMA()
        {
            // The whole rebuild runs inside this lock, so other code locking _AxisCtrl_HostsRW
            // cannot read the list while it is half filled.
            lock (_AxisCtrl_HostsRW)
            {
                MAWErrorCode err = MAWErrorCode.OK;
                try
                {
                    // The list is replaced rather than cleared. A failed read stops the loop, so
                    // the list keeps only the words read before it. For example, a failure on axis
                    // 2 leaves two entries, for axes 0 and 1.
                    _AxisCtrl_Hosts = null;
                    _AxisCtrl_Hosts = new List<ushort>();
                    for (uint axis = 0; axis < 4; axis++)
                    {
                        ushort retval;
                        // Addresses step by 8 per axis from 4201, so axes 0 to 3 read M4201,
                        // M4209, M4217 and M4225.
                        err = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, 4201 + axis * 8, out retval);
                        if (err != MAWErrorCode.OK)
                        {
                            break;
                        }
                        _AxisCtrl_Hosts.Add(retval);
                    }
                }
                catch (Exception ex)
                {
                    CMAException.ThrowException(ex);
                }
                // Returns OK only when all four reads succeeded; otherwise it returns the code of
                // the read that stopped the loop.
                return err;
            }
        }


        /// <summary>MA情報取得</summary>
        public DataTable GetMAData(GetMAIds in_Id, List<string> in_SubKey = null)
        {
            // Serializes every register access made through this method on _RegisterRW.
            lock (_RegisterRW)
            {
                DataTable rdt = null;
                try
                {
                    if (in_Id == GetMAIds.SystemInfo)
                    {
                        rdt = GetMAData_SystemInfo();
                    }
                    else if (in_Id == GetMAIds.MaxMotorSpeed)
                    {
                        // The subkey is a 1-based axis number turned into a 0-based index.
                        // Addresses step by 100 per axis from 1256, so axis 1 reads M1256 and axis
                        // 2 reads M1356.
                        uint axisNo = uint.Parse(in_SubKey[0]) - 1;
                        uint addr = 1256 + 100 * axisNo;
                        ushort data;
                        MAWErrorCode err = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, addr, out data);
                        if (err == MAWErrorCode.OK)
                        {
                            rdt = GetMAData_WORD(data);
                        }
                    }
                    else if (in_Id == GetMAIds.EncoderType)
                    {
                        // Uses the same 100-word stride per axis from base 1253, so axis 1 reads
                        // M1253 and axis 4 reads M1553.
                        uint axisNo = uint.Parse(in_SubKey[0]) - 1;
                        uint addr = 1253 + 100 * axisNo;
                        ushort data;
                        MAWErrorCode err = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, addr, out data);
                        if (err == MAWErrorCode.OK)
                        {
                            rdt = GetMAData_WORD(data);
                        }
                    }
                    else if (in_Id == GetMAIds.EtherCheck)
                    {
                        ushort data;
                        // Reads one word at the fixed address 6500. On success it is returned as a
                        // one-row "Value" table; on error rdt stays null and the error code is
                        // dropped.
                        MAWErrorCode err = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, 6500, out data);
                        if (err == MAWErrorCode.OK)
                        {
                            rdt = GetMAData_WORD(data);
                        }
                    }
                    else if (in_Id == GetMAIds.DebugDrive)
                    {
                        rdt = GetMAData_DebugDrive();
                    }
                    else if (in_Id == GetMAIds.AlarmWarning)
                    {
                        rdt = GetMAData_AlarmWarning();
                    }
                    else if (in_Id == GetMAIds.AxisStatus)
                    {
                        // A null subkey list passes axis 0 to GetMAData_AxisStatus.
                        uint axisNo = 0;
                        if (in_SubKey != null)
                        {
                            axisNo = uint.Parse(in_SubKey[0]);
                        }
                        rdt = GetMAData_AxisStatus(axisNo);
                    }
                    else if (in_Id == GetMAIds.InputStatus)
                    {
                        rdt = GetMAData_InputStatus();
                    }
                    else if (in_Id == GetMAIds.OutputStatus)
                    {
                        rdt = GetMAData_OutputStatus();
                    }
                    else if (in_Id == GetMAIds.EthernetDiag)
                    {
                        rdt = GetMAData_EthernetDiag();
                    }
                    else if (in_Id == GetMAIds.OutAxis_Pub)
                    {
                        // A null subkey list passes axis 0, the same as for AxisStatus.
                        uint axisNo = 0;
                        if (in_SubKey != null)
                        {
                            axisNo = uint.Parse(in_SubKey[0]);
                        }
                        rdt = GetMAData_OutAxis_Pub(axisNo);
                    }
                }
                catch (Exception ex)
                {
                    CMAException.ThrowException(ex);
                }
                // The caller only sees a table or null; register error codes from the branches
                // above are not passed on.
                return rdt;
            }
        }


        /// <summary>
        /// Builds a single-column "Value" table with exactly one row. Callers pass a ushort
        /// register word, which is widened to uint.
        /// </summary>
        public DataTable GetMAData_WORD(uint in_val)
        {
            DataTable rdt = null;

            try
            {
                rdt = new DataTable();

                rdt.Columns.Add(("Value"), typeof(uint));

                DataRow row = rdt.NewRow();
                row["Value"] = in_val;
                rdt.Rows.Add(row);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return rdt;
        }

        public DataTable GetMAData_SystemInfo()
        {
            DataTable rdt = null;

            int i, j;

            // One request block and one answer buffer. Entries with the same index pair up:
            // mrbk[i] describes what to read and mans[i] receives it.
            MAP_RegRblk[] mrbk = new MAP_RegRblk[1];
            MAP_RegRans[] mans = new MAP_RegRans[1];
            MAP_RegRreq mreq = new MAP_RegRreq();

            __MARGST_SYSTEM system = new __MARGST_SYSTEM();

            try
            {
                // Model
                i = 0;
                // j is the marshalled byte size of __MARGST_SYSTEM, and Number counts WORDs, so
                // j/2 words are read from M5500. A 20-byte structure, for instance, reads 10
                // words.
                j = Marshal.SizeOf(default(__MARGST_SYSTEM));
                mrbk[i].Reg = CRegisterDefine.REGTYPE_M;
                mrbk[i].Type = CRegisterDefine.DATATYPE_WORD;
                mrbk[i].Address = 5500;
                mrbk[i].Number = (ushort)(j / 2);
                mans[i].Size = (uint)(j);
                // The buffer has exactly the structure's size, so PtrToStructure below reads only
                // within it.
                mans[i].pBuffer = Marshal.AllocCoTaskMem((Int32)mans[i].Size);

                // Request
                mreq.BlockCnt = (ushort)mrbk.Length;
                mreq.ErrorInf = 0;
                // The blocks are laid back to back in one unmanaged allocation that RegisterRead
                // receives through pRegPrm.
                mreq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * mrbk.Length);
                {
                    IntPtr ip = mreq.pRegPrm;
                    for (i = 0; i < mrbk.Length; ++i)
                    {
                        // fDeleteOld is false because the memory is freshly allocated and holds no
                        // earlier structure to release.
                        Marshal.StructureToPtr(mrbk[i], ip, false);
                        // Advances the pointer by the marshalled block size, computed via ToInt64
                        // so the arithmetic also holds in a 64-bit process.
                        ip = new IntPtr(ip.ToInt64() + Marshal.SizeOf(mrbk[i]));
                    }
                }

                // get
                MAWErrorCode err = CFunctionManager.GetInstance().RegisterRead(ref mreq, ref mans);
                // On a failed read nothing is parsed and null is returned. The buffers are still
                // released in finally.
                if (err == MAWErrorCode.OK)
                {
                    i = 0;
                    // The answer bytes are reinterpreted as __MARGST_SYSTEM. The post-increment
                    // leaves i at 1, and i is not read again.
                    system = (__MARGST_SYSTEM)Marshal.PtrToStructure(mans[i++].pBuffer, system.GetType());

                    rdt = new DataTable();

                    rdt.Columns.Add("Model", typeof(string));
                    // The column name "Versionl" is spelled this way, and readers of the table
                    // must use the same spelling.
                    rdt.Columns.Add("Versionl", typeof(string));

                    DataRow row = rdt.NewRow();
                    row["Model"] = system.MAModel;
                    // The first three MAVersion elements are formatted through the localized
                    // MAVERSION_FORMAT resource string.
                    row["Versionl"] = string.Format(YeResource.GetString("MAVERSION_FORMAT"),
                        system.MAVersion[0], system.MAVersion[1], system.MAVersion[2]);
                    rdt.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Frees the request array and every answer buffer even after an exception. The
                // zero checks skip pointers never allocated because an earlier step threw; struct
                // array entries start as IntPtr.Zero.
                if (IntPtr.Zero != mreq.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(mreq.pRegPrm);
                }
                foreach (MAP_RegRans p in mans)
                {
                    if (IntPtr.Zero != p.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(p.pBuffer);
                    }
                }
            }
            return rdt;
        }

        public DataTable GetMAData_DebugDrive()
        {
            DataTable rdt = null;

            int i;

            // Three one-word blocks are read in a single request, M1000, M1100 and M1101, each
            // into its own 2-byte buffer.
            MAP_RegRblk[] mrbk = new MAP_RegRblk[3];
            MAP_RegRans[] mans = new MAP_RegRans[3];
            MAP_RegRreq mreq = new MAP_RegRreq();

            try
            {
                // MA.Mode
                i = 0;
                mrbk[i].Reg = CRegisterDefine.REGTYPE_M;
                mrbk[i].Type = CRegisterDefine.DATATYPE_WORD;
                mrbk[i].Address = 1000;
                mrbk[i].Number = 1;
                mans[i].Size = 2;   // ushort
                mans[i].pBuffer = Marshal.AllocCoTaskMem((Int32)mans[i].Size);

                // Machine.Status
                i++;
                mrbk[i].Reg = CRegisterDefine.REGTYPE_M;
                mrbk[i].Type = CRegisterDefine.DATATYPE_WORD;
                mrbk[i].Address = 1100;
                mrbk[i].Number = 1;
                mans[i].Size = 2;   // ushort
                mans[i].pBuffer = Marshal.AllocCoTaskMem((Int32)mans[i].Size);

                // OverRide
                i++;
                mrbk[i].Reg = CRegisterDefine.REGTYPE_M;
                mrbk[i].Type = CRegisterDefine.DATATYPE_WORD;
                mrbk[i].Address = 1101;
                mrbk[i].Number = 1;
                mans[i].Size = 2;   // ushort
                mans[i].pBuffer = Marshal.AllocCoTaskMem((Int32)mans[i].Size);

                // Request
                mreq.BlockCnt = (ushort)mrbk.Length;
                mreq.ErrorInf = 0;
                // Same packing as in GetMAData_SystemInfo: three blocks laid contiguously for one
                // RegisterRead call.
                mreq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * mrbk.Length);
                {
                    IntPtr ip = mreq.pRegPrm;
                    for (i = 0; i < mrbk.Length; ++i)
                    {
                        Marshal.StructureToPtr(mrbk[i], ip, false);
                        ip = new IntPtr(ip.ToInt64() + Marshal.SizeOf(mrbk[i]));
                    }
                }

                // get
                MAWErrorCode err = CFunctionManager.GetInstance().RegisterRead(ref mreq, ref mans);
                if (err == MAWErrorCode.OK)
                {
                    ushort[] data = new ushort[mrbk.Length];
                    for (i = 0; i < data.Length; ++i)
                    {
                        data[i] = 0;
                        // Each answer buffer holds exactly one ushort, read in the same order as
                        // the blocks were built.
                        data[i] = (ushort)Marshal.PtrToStructure(mans[i].pBuffer, typeof(ushort));
                    }

                    rdt = new DataTable();

                    rdt.Columns.Add("IsReady", typeof(bool));
                    rdt.Columns.Add("IsHold", typeof(bool));
                    rdt.Columns.Add("OverRideMon", typeof(ushort));

                    DataRow row = rdt.NewRow();
                    // Only bit 0 of M1000 gives IsReady, so 0x0003 gives true and 0x0002 gives
                    // false. Only bit 1 of M1100 gives IsHold. M1101 is passed through raw.
                    row["IsReady"] = (0x0001 == (data[0] & 0x0001)) ? true : false;
                    row["IsHold"] = (0x0002 == (data[1] & 0x0002)) ? true : false;
                    row["OverRideMon"] = data[2];
                    rdt.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (IntPtr.Zero != mreq.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(mreq.pRegPrm);
                }
                foreach (MAP_RegRans p in mans)
                {
                    if (IntPtr.Zero != p.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(p.pBuffer);
                    }
                }
            }
            return rdt;
        }

        public DataTable GetMAData_EthernetDiag()
        {
            DataTable rdt = null;

            int i, j;

            MAP_RegRblk[] mrbk = new MAP_RegRblk[1];
            MAP_RegRans[] mans = new MAP_RegRans[1];
            MAP_RegRreq mreq = new MAP_RegRreq();

            __MARGST_ETHERNET_DIAG_STATUS ethnetDiag = new __MARGST_ETHERNET_DIAG_STATUS();

            try
            {
                // 周辺IO通信
                i = 0;
                // One block reads the whole structure starting at M1010, sized as j/2 words like
                // the system info read.
                j = Marshal.SizeOf(default(__MARGST_ETHERNET_DIAG_STATUS));
                mrbk[i].Reg = CRegisterDefine.REGTYPE_M;
                mrbk[i].Type = CRegisterDefine.DATATYPE_WORD;
                mrbk[i].Address = 1010;
                mrbk[i].Number = (ushort)(j / 2);
                mans[i].Size = (uint)(j);
                mans[i].pBuffer = Marshal.AllocCoTaskMem((Int32)mans[i].Size);

                // Request
                mreq.BlockCnt = (ushort)mrbk.Length;
                mreq.ErrorInf = 0;
                mreq.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(MAP_RegRblk)) * mrbk.Length);
                {
                    IntPtr ip = mreq.pRegPrm;
                    for (i = 0; i < mrbk.Length; ++i)
                    {
                        Marshal.StructureToPtr(mrbk[i], ip, false);
                        ip = new IntPtr(ip.ToInt64() + Marshal.SizeOf(mrbk[i]));
                    }
                }

                // get
                MAWErrorCode err = CFunctionManager.GetInstance().RegisterRead(ref mreq, ref mans);
                if (err == MAWErrorCode.OK)
                {
                    i = 0;
                    ethnetDiag = (__MARGST_ETHERNET_DIAG_STATUS)Marshal.PtrToStructure(mans[i++].pBuffer, ethnetDiag.GetType());
                    // A TransStatus of 0xFFFF yields no table, so null is returned just as for a
                    // failed read, and callers cannot tell the two apart.
                    if (0xFFFF != ethnetDiag.TransStatus)
                    {
                        rdt = new DataTable();

                        rdt.Columns.Add("TransStatus", typeof(string));
                        rdt.Columns.Add("ErrorStatus", typeof(string));
                        rdt.Columns.Add("SendPassCnt", typeof(ushort));
                        rdt.Columns.Add("RecevePassCnt", typeof(ushort));
                        rdt.Columns.Add("ErrorCount", typeof(ushort));

                        DataRow row = rdt.NewRow();

                        string str;
                        // Codes 0 to 3 map to localized strings. Any other code is shown as
                        // "<code>:" followed by the ICNNSTS_TRN_XX text, for example "7:..." for
                        // code 7.
                        switch (ethnetDiag.TransStatus)
                        {
                            case 0x0000: str = YeResource.GetString("ICNNSTS_TRN_00"); break;
                            case 0x0001: str = YeResource.GetString("ICNNSTS_TRN_01"); break;
                            case 0x0002: str = YeResource.GetString("ICNNSTS_TRN_02"); break;
                            case 0x0003: str = YeResource.GetString("ICNNSTS_TRN_03"); break;
                            default: str = string.Format("{0}:{1}", ethnetDiag.TransStatus, YeResource.GetString("ICNNSTS_TRN_XX")); break;
                        }
                        row["TransStatus"] = str;

                        // Cases are written in hex while resource keys use two decimal digits, so
                        // 0x000A maps to ICNNSTS_ERR_10 and 0x000C to ICNNSTS_ERR_12. Codes above
                        // 0x000C use the "<code>:" form with ICNNSTS_ERR_XX.
                        switch (ethnetDiag.ErrorStatus)
                        {
                            case 0x0000: str = YeResource.GetString("ICNNSTS_ERR_00"); break;
                            case 0x0001: str = YeResource.GetString("ICNNSTS_ERR_01"); break;
                            case 0x0002: str = YeResource.GetString("ICNNSTS_ERR_02"); break;
                            case 0x0003: str = YeResource.GetString("ICNNSTS_ERR_03"); break;
                            case 0x0004: str = YeResource.GetString("ICNNSTS_ERR_04"); break;
                            case 0x0005: str = YeResource.GetString("ICNNSTS_ERR_05"); break;
                            case 0x0006: str = YeResource.GetString("ICNNSTS_ERR_06"); break;
                            case 0x0007: str = YeResource.GetString("ICNNSTS_ERR_07"); break;
                            case 0x0008: str = YeResource.GetString("ICNNSTS_ERR_08"); break;
                            case 0x0009: str = YeResource.GetString("ICNNSTS_ERR_09"); break;
                            case 0x000A: str = YeResource.GetString("ICNNSTS_ERR_10"); break;
                            case 0x000B: str = YeResource.GetString("ICNNSTS_ERR_11"); break;
                            case 0x000C: str = YeResource.GetString("ICNNSTS_ERR_12"); break;
                            default: str = string.Format("{0}:{1}", ethnetDiag.ErrorStatus, YeResource.GetString("ICNNSTS_ERR_XX")); break;
                        }
                        row["ErrorStatus"] = str;

                        // The three counters are copied unchanged into ushort columns.
                        row["SendPassCnt"] = ethnetDiag.SendPassCnt;
                        row["RecevePassCnt"] = ethnetDiag.RecevePassCnt;
                        row["ErrorCount"] = ethnetDiag.ErrorCount;

                        rdt.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            finally
            {
                if (IntPtr.Zero != mreq.pRegPrm)
                {
                    Marshal.FreeCoTaskMem(mreq.pRegPrm);
                }
                foreach (MAP_RegRans p in mans)
                {
                    if (IntPtr.Zero != p.pBuffer)
                    {
                        Marshal.FreeCoTaskMem(p.pBuffer);
                    }
                }
            }
            return rdt;
        }

        /// <summary>
        /// Reads the single word M1001 and builds a detail table only when masked bits remain set.
        /// </summary>
        private DataTable GetMAData_AlarmWarning()
        {
            DataTable rdt = null;
            try
            {
                ushort data;
                MAWErrorCode err = CFunctionManager.GetInstance().RegisterReadWORD(CRegisterDefine.REGTYPE_M, 1001, out data);
                if (err == MAWErrorCode.OK)
                {
                    // The mask 0x3CFF keeps bits 0 to 7 and 10 to 13 and clears bits 8, 9, 14 and
                    // 15. For example, 0x0300 masks to 0, while 0x0401 stays 0x0401.
                    data = (ushort)(data & 0x3CFF);
                    // A masked value of zero returns null, the same result as a failed read, so no
                    // detail table is built.
                    if (0 != data)
                    {
                        rdt = GetMAData_AlarmWarningDetail(data);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }
            return rdt;
        }

    }
}
