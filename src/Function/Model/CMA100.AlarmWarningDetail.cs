/*
 * Reads alarm and warning detail registers from the controller for the categories selected in a
 * flag word, and turns each active code into a row of a DataTable. GetMAData_AlarmWarningDetail
 * works in three passes that must stay in the same category order. First it counts the register
 * blocks the selected flags need. Then it fills one request block and one unmanaged answer buffer
 * per block. After a single RegisterRead call it walks the answers with the same running index and
 * decodes codes into localized messages. Each message is added by GetMAData_AWDetailRegist, and
 * the finally block releases the unmanaged memory whatever the outcome.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using MAWorksProvider;
using MAWorks.Function.Common;
using MAWorks.Resources;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// ＳＥ８００２モデル
    /// </summary>
    partial class CMA100 : CMAWModel
    {
        #region --- Public メソッド --- 

        /// <summary>
        /// アラーム＆ワーング詳細情報の取得（レジスタリード）
        /// </summary>
        /// <param name="in_awtype">データタイプ</param>
        /// <returns>データテーブル</returns>
        private DataTable GetMAData_AlarmWarningDetail(ushort in_awtype)
        {
            // Stays null when in_awtype is 0 or none of the tested flags is set, so callers get
            // null rather than an empty table in that case.
            DataTable tblRet = null;
            ushort usVal;
            // Total number of register blocks to read; it sizes both arrays, becomes BlockCnt, and
            // bounds the cleanup loop in finally, so it must equal the number of blocks actually
            // filled below.
            int iLoopCount = 0;
            int iCount = 0;
            string strType;
            string strAxisItem;
            string strItem;
            // aryRegRblk describes each read (register kind, mode, address, word count) and
            // aryRegRans receives the matching answer buffer at the same index; index k of one
            // always pairs with index k of the other.
            MAP_RegRblk[] aryRegRblk = null;
            MAP_RegRreq stRegRblk = new MAP_RegRreq();
            MAP_RegRans[] aryRegRans = null;

            try
            {
                // A zero flag word skips everything, leaving the table null and iLoopCount at 0 so
                // the finally loop frees nothing.
                if (in_awtype != 0)
                {
                    //ループ要素数をチェック
                    if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON))
                    {
                        // The CPU, M2, Ethernet and serial categories each need one single-word
                        // block.
                        iLoopCount += 1;
                    }
                    if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON))
                    {
                        iLoopCount += 1;
                    }
                    if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON))
                    {
                        iLoopCount += 1;
                    }
                    if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON))
                    {
                        iLoopCount += 1;
                    }
                    // Alarm and warning flags of one category share the same registers, so setting
                    // either or both adds the blocks only once.
                    if (((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AXALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.AXALMON))
                        || ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING)))
                    {
                        // Four blocks, one per entry; the fill and decode loops for this category
                        // run Consts.SV_OVRALM_MAXNUM times, and that constant must agree with
                        // this count or the indices would run past or short of the arrays.
                        iLoopCount += 4;
                    }
                    if (((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IOALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.IOALMON))
                        || ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING)))
                    {
                        iLoopCount += 4;
                    }
                    if (((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON))
                        || ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING)))
                    {
                        // One block for the 64 enable words plus one block per output entry; the
                        // fill loop runs Consts.IO_OVRALM_MAXNUM times while the decode loop runs
                        // a literal 64 times, so both must agree with the 64 counted here.
                        iLoopCount += (1 + 64);
                    }
                    if (((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.INALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.INALMON))
                        || ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING)))
                    {
                        iLoopCount += (1 + 64);
                    }
                    // Worked example: CPUALMON and OUT_WARNING set gives 1 + 65 = 66 blocks; every
                    // category set gives 1+1+1+1+4+4+65+65 = 142, well inside the ushort range
                    // used for BlockCnt.
                    if (iLoopCount > 0)
                    {
                        // The table and its four columns are created before the read, so a failed
                        // read returns an empty table with this schema rather than null.
                        tblRet = new DataTable();
                        tblRet.Columns.Add("Type", typeof(string));
                        tblRet.Columns.Add("Code", typeof(string));
                        tblRet.Columns.Add("Message", typeof(string));
                        tblRet.Columns.Add("TagInt", typeof(int));

                        iCount = 0;
                        // Both arrays get exactly iLoopCount entries; iCount below acts as a write
                        // cursor that each filled block advances by one.
                        aryRegRblk = new MAP_RegRblk[iLoopCount];
                        aryRegRans = new MAP_RegRans[iLoopCount];

                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON))
                        {
                            // Every block targets the same register kind in read mode; only the
                            // address and word count differ between categories.
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD1002);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW001));
                            // The answer buffer is sized as the requested word count scaled by
                            // DWORDBASE.DW002, and every category uses that same scaling.
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            // Unmanaged memory is allocated here and owned by this method until
                            // the finally block frees it; the device call writes its answer into
                            // it.
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON))
                        {
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD1003);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW001));
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON))
                        {
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD1004);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW001));
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON))
                        {
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD1005);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW001));
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AXALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.AXALMON)
                            || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING))
                        {
                            //各待機数分ループを行う
                            for (int i = 0; i < Consts.SV_OVRALM_MAXNUM; i++)
                            {
                                aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                                aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                                // Entries are spaced DWORDBASE.DW100 apart starting at DD1201, so
                                // entry i reads from DD1201 + i × DW100; for i = 2 that is DD1201
                                // + 2 × DW100.
                                aryRegRblk[iCount].Address = (UInt32)((Int32)DWORDDATA.DD1201 + ((Int32)DWORDBASE.DW100 * i));
                                // Three words are read per entry, which the decode pass unpacks as
                                // an extra parameter, an alarm code and a warning code.
                                aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW003));
                                aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                                aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                                iCount += 1;
                            }
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IOALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.IOALMON)
                            || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING))
                        {
                            //各待機数分ループを行う
                            for (int i = 0; i < Consts.SV_OVRALM_MAXNUM; i++)
                            {
                                aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                                aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                                // This category starts at DD2000 with a stride of DWORDBASE.DW010
                                // and reads two words per entry: an alarm code and a warning code.
                                aryRegRblk[iCount].Address = (UInt32)((Int32)DWORDDATA.DD2000 + ((Int32)DWORDBASE.DW010 * i));
                                aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW002));
                                aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                                aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                                iCount += 1;
                            }
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON)
                            || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING))
                        {
                            // This first output block reads the 64 enable words at DD7008 in one
                            // request; the decode pass reads it before the 64 per-entry blocks
                            // that follow it.
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD7008);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW064));
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                            //各合計数分ループを行う
                            for (int i = 0; i < Consts.IO_OVRALM_MAXNUM; i++)
                            {
                                aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                                aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                                // Per-output entries start at DD2101 with a stride of
                                // DWORDBASE.DW010, two words each, an alarm code followed by a
                                // warning code.
                                aryRegRblk[iCount].Address = (UInt32)((Int32)DWORDDATA.DD2101 + ((Int32)DWORDBASE.DW010 * i));
                                aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW002));
                                aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                                aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                                iCount += 1;
                            }
                        }
                        if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.INALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.INALMON)
                            || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING))
                        {
                            aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                            aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                            // The input category mirrors the output one: 64 enable words at DD7072
                            // first, then the per-entry blocks.
                            aryRegRblk[iCount].Address = (UInt32)(DWORDDATA.DD7072);
                            aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW064));
                            aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                            aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                            iCount += 1;
                            //各合計数分ループを行う
                            for (int i = 0; i < Consts.IO_OVRALM_MAXNUM; i++)
                            {
                                aryRegRblk[iCount].Reg = (Convert.ToInt32(MAP_StationNumber.STATION_MSW));
                                aryRegRblk[iCount].Type = (Convert.ToInt32(MAP_RegMode.READ));
                                // Input entries start at DD2741 with the same DW010 stride and
                                // two-word layout as the output entries.
                                aryRegRblk[iCount].Address = (UInt32)((Int32)DWORDDATA.DD2741 + ((Int32)DWORDBASE.DW010 * i));
                                aryRegRblk[iCount].Number = (Convert.ToUInt32(DWORDBASE.DW002));
                                aryRegRans[iCount].Size = ((Convert.ToUInt32(DWORDBASE.DW002)) * (aryRegRblk[iCount].Number));
                                aryRegRans[iCount].pBuffer = Marshal.AllocCoTaskMem((int)(aryRegRans[iCount].Size));
                                iCount += 1;
                            }
                        }
                        // The header tells RegisterRead how many packed blocks follow in pRegPrm;
                        // it equals the array lengths built above.
                        stRegRblk.BlockCnt = Convert.ToUInt16(iLoopCount);
                        stRegRblk.ErrorInf = Convert.ToUInt32(DWORDBASE.DW000);
                        // One contiguous unmanaged area holds all request blocks back to back,
                        // sized as the marshalled block size times the block count.
                        stRegRblk.pRegPrm = Marshal.AllocCoTaskMem(Marshal.SizeOf(new MAP_RegRblk()) * (aryRegRblk.Length));
                        IntPtr pBuffer = stRegRblk.pRegPrm;

                        // iCount is reused here as a plain loop index, so it must be reset to 0
                        // again before the decode pass.
                        for (iCount = 0; iCount < iLoopCount; iCount++)
                        {
                            // fDeleteOld is false because the target memory was just allocated and
                            // holds no earlier structure to release.
                            Marshal.StructureToPtr(aryRegRblk[iCount], pBuffer, false);
                            // The write pointer advances by the marshalled size of one block so
                            // the blocks sit in the same order as the answer array.
                            pBuffer = (IntPtr)(pBuffer.ToInt64() + Marshal.SizeOf(aryRegRblk[iCount]));
                        }
                        // One call reads all blocks; the answers land in the pBuffer areas of
                        // aryRegRans in the same order as the request blocks.
                        MAWErrorCode ecResult = CFunctionManager.GetInstance().RegisterRead(ref stRegRblk, ref aryRegRans);
                        // On any result other than OK nothing is decoded and the empty table is
                        // returned after cleanup.
                        if (ecResult == MAWErrorCode.OK)
                        {
                            // The decode pass must test the flags in exactly the same order as the
                            // fill pass, since iCount is the only link between a category and its
                            // answer buffer.
                            iCount = 0;
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.CPUALMON))
                            {
                                ////生データの取得
                                usVal = Convert.ToUInt16(Marshal.PtrToStructure(aryRegRans[iCount].pBuffer, typeof(ushort)));
                                ////アラーム情報の取得＆テーブルに登録
                                strType = YeResource.GetString("ALMTP_CPUALM");
                                // Only the listed CPU codes add a row; zero or any other value is
                                // treated as no alarm and just advances the cursor.
                                switch (usVal)
                                {
                                    case 0x0001:
                                        // Every row this method adds passes true for in_isAlarm,
                                        // so the code column uses the alarm code format.
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_CPU_001"), ref tblRet);
                                        break;
                                    case 0x0002:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_CPU_002"), ref tblRet);
                                        break;
                                    case 0x0003:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_CPU_003"), ref tblRet);
                                        break;
                                    case 0x0004:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_CPU_004"), ref tblRet);
                                        break;
                                    default:
                                        break;
                                }
                                iCount += 1;
                            }
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.M2ALMON))
                            {
                                ////生データの取得
                                usVal = Convert.ToUInt16(Marshal.PtrToStructure(aryRegRans[iCount].pBuffer, typeof(ushort)));
                                ////アラーム情報の取得＆テーブルに登録
                                strType = YeResource.GetString("ALMTP_M2ALM");
                                // M2 codes form two groups, 0x0101 to 0x0103 and 0x0110 to 0x0112;
                                // anything else, including 0, adds no row.
                                switch (usVal)
                                {
                                    case 0x0101:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_101"), ref tblRet);
                                        break;
                                    case 0x0102:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_102"), ref tblRet);
                                        break;
                                    case 0x0103:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_103"), ref tblRet);
                                        break;
                                    case 0x0110:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_110"), ref tblRet);
                                        break;
                                    case 0x0111:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_111"), ref tblRet);
                                        break;
                                    case 0x0112:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_MII_112"), ref tblRet);
                                        break;
                                    default:
                                        break;
                                }
                                iCount += 1;
                            }
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.ETHERALMON))
                            {
                                ////生データの取得
                                usVal = Convert.ToUInt16(Marshal.PtrToStructure(aryRegRans[iCount].pBuffer, typeof(ushort)));
                                ////アラーム情報の取得＆テーブルに登録
                                strType = YeResource.GetString("ALMTP_ETHERALM");
                                // Only codes 0x0201 and 0x0202 are mapped for Ethernet; other
                                // values add no row.
                                switch (usVal)
                                {
                                    case 0x0201:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_ETH_201"), ref tblRet);
                                        break;
                                    case 0x0202:
                                        this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGALM_ETH_202"), ref tblRet);
                                        break;
                                    default:
                                        break;
                                }
                                iCount += 1;
                            }

                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.SERIALALMON))
                            {
                                ////生データの取得
                                usVal = Convert.ToUInt16(Marshal.PtrToStructure(aryRegRans[iCount].pBuffer, typeof(ushort)));
                                ////アラーム情報の取得＆テーブルに登録
                                strType = YeResource.GetString("ALMTP_SERIALALM");
                                // The serial category adds a row with the generic unknown message
                                // for whatever value was read, with no mapping or zero check.
                                this.GetMAData_AWDetailRegist(true, strType, usVal, YeResource.GetString("MSGAW_UNKOWN"), ref tblRet);
                                iCount += 1;
                            }

                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AXALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.AXALMON)
                                || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.AX_WARNING))
                            {
                                // Here strAxisItem holds the alarm type and strItem the warning
                                // type; the I/O block below assigns them the other way round.
                                strAxisItem = YeResource.GetString("ALMTP_AXALM");
                                strItem = YeResource.GetString("ALMTP_AXWARNIG");
                                ////各軸ループを行う
                                for (int i = 0; i < Consts.SV_OVRALM_MAXNUM; i++)
                                {
                                    // Word 0 is an extra parameter used only by code 0x0412, word
                                    // 1 is the alarm code and word 2 the warning code.
                                    UInt16[] usData = new UInt16[3];
                                    IntPtr ptr = aryRegRans[iCount].pBuffer;
                                    ////バッファを編集
                                    for (int j = 0; j < usData.Length; j++)
                                    {
                                        usData[j] = 0;
                                        // Each word is read from the current position, and the
                                        // pointer then moves forward by the size of a ushort to
                                        // the next word.
                                        usData[j] = (ushort)(Marshal.PtrToStructure(ptr, typeof(ushort)));
                                        ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(usData[j]));
                                    }
                                    // The cursor moves on right after the buffer is copied, so the
                                    // formatting below never touches aryRegRans again for this
                                    // entry.
                                    iCount += 1;

                                    ////各データの取得＆テーブルに登録
                                    string strMsg = "";
                                    // Messages take the localized axis label and the 1-based entry
                                    // number i + 1 as format arguments; an unmatched code leaves
                                    // strMsg empty and adds no row.
                                    switch (usData[1])
                                    {
                                        case 0x0410:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_410"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0411:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_411"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0412:
                                            // Only this message receives word 0 as a third format
                                            // argument, so its resource string must have a
                                            // placeholder for it.
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_412"), YeResource.GetString("AXIS"), i + 1, usData[0]); //※軸番号を追加する ※SE8002以外は、軸番号を出力してないので、この1行だけ都度対応が必要
                                            break;
                                        case 0x0413:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_413"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0414:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_414"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0415:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_415"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0416:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_416"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0417:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_417"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0418:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_418"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0420:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_420"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0421:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_421"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0422:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_422"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0423:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_423"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        default:
                                            break;
                                    }
                                    // An empty strMsg means no matching code was found, so no row
                                    // is added.
                                    if (strMsg != "")
                                    {
                                        // The 1-based entry number is also stored in TagInt,
                                        // letting consumers tell which entry a row belongs to.
                                        this.GetMAData_AWDetailRegist(true, strAxisItem, usData[1], strMsg, ref tblRet, i + 1);
                                    }
                                    ////ワーニングの処理
                                    strMsg = "";
                                    // Only the two warning codes 0x0A10 and 0x0A20 produce a row;
                                    // a warning row can be added for an entry even when it has no
                                    // alarm.
                                    switch (usData[2])
                                    {
                                        case 0x0A10:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_A10"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        case 0x0A20:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_AXS_A20"), YeResource.GetString("AXIS"), i + 1);
                                            break;
                                        default:
                                            break;
                                    }
                                    if (strMsg != "")
                                    {
                                        // The warning row carries the same entry number in TagInt
                                        // as the alarm row.
                                        this.GetMAData_AWDetailRegist(true, strItem, usData[2], strMsg, ref tblRet, i + 1);
                                    }
                                }
                            }
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IOALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.IOALMON)
                                || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IO_WARNING))
                            {
                                // In this block strItem is the alarm type and strAxisItem the
                                // warning type, the reverse of the block above.
                                strItem = YeResource.GetString("ALMTP_IOALM");
                                strAxisItem = YeResource.GetString("ALMTP_IOWARNIG");
                                // The fill pass loops the same constant for this category, so both
                                // passes consume the same number of answer buffers.
                                for (int i = 0; i < Consts.SV_OVRALM_MAXNUM; i++)
                                {
                                    UInt16[] usData = new UInt16[2];
                                    IntPtr ptr = aryRegRans[iCount].pBuffer;
                                    ////バッファを編集
                                    for (int j = 0; j < usData.Length; j++)
                                    {
                                        usData[j] = 0;
                                        usData[j] = (ushort)(Marshal.PtrToStructure(ptr, typeof(ushort)));
                                        ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(usData[j]));
                                    }
                                    iCount += 1;

                                    ////各データの取得＆テーブルに登録
                                    string strMsg = "";
                                    // Alarm messages here take only the 1-based entry number;
                                    // codes other than 0x0510 and 0x0511 add no row.
                                    switch (usData[0])
                                    {
                                        case 0x0510:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_IOA_510"), i + 1);
                                            break;
                                        case 0x0511:
                                            strMsg = string.Format(YeResource.GetString("MSGALM_IOA_511"), i + 1);
                                            break;
                                        default:
                                            break;
                                    }
                                    if (strMsg != "")
                                    {
                                        // These rows leave TagInt at its default of 0.
                                        this.GetMAData_AWDetailRegist(true, strItem, usData[0], strMsg, ref tblRet);
                                    }

                                    // Any nonzero warning word adds a row with the generic unknown
                                    // message, since warning codes are not mapped here.
                                    if (usData[1] != 0)
                                    {
                                        this.GetMAData_AWDetailRegist(true, strAxisItem, usData[1], YeResource.GetString("MSGAW_UNKOWN"), ref tblRet);
                                    }
                                }
                            }
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.OUTALMON)
                                || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.OUT_WARNING))
                            {
                                // Type strings are set for the output category: strItem for alarms
                                // and strAxisItem for warnings.
                                strItem = YeResource.GetString("ALMTP_OUTALM");
                                strAxisItem = YeResource.GetString("ALMTP_OUTWARNIG");
                                // The enable block holds one word per output entry; entry i uses
                                // usEnable[i] to decide whether it is shown and how it is labeled.
                                UInt16[] usEnable = new UInt16[64];
                                IntPtr ptrEna = aryRegRans[iCount].pBuffer;
                                ////バッファを編集
                                ////各データの有効データをバッファに設定
                                for (int j = 0; j < usEnable.Length; j++)
                                {
                                    usEnable[j] = 0;
                                    usEnable[j] = (ushort)(Marshal.PtrToStructure(ptrEna, typeof(ushort)));
                                    ptrEna = (IntPtr)(ptrEna.ToInt64() + Marshal.SizeOf(usEnable[j]));
                                }
                                // The cursor now points at the first per-entry block, which
                                // matches the fill order of one enable block followed by the entry
                                // blocks.
                                iCount += 1;

                                ////各データの取得＆テーブルに登録
                                for (int i = 0; i < 64; i++)
                                {
                                    // Each output entry has two words: word 0 is the alarm code
                                    // and word 1 the warning code.
                                    UInt16[] usData = new UInt16[2];
                                    IntPtr ptr = aryRegRans[iCount].pBuffer;
                                    ////バッファを編集
                                    for (int j = 0; j < usData.Length; j++)
                                    {
                                        usData[j] = 0;
                                        usData[j] = (ushort)(Marshal.PtrToStructure(ptr, typeof(ushort)));
                                        ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(usData[j]));
                                    }
                                    iCount += 1;

                                    ////アラームデータの処理
                                    UInt16 usNum = Convert.ToUInt16(usEnable[i] & 0x000f);
                                    // usNum takes the low four bits (0 to 15) and usGroup takes
                                    // bits 8 to 13 (0 to 63); for an enable word of 0x0205 that
                                    // gives usNum 5 and usGroup 2, shown as group 3.
                                    UInt16 usGroup = Convert.ToUInt16((usEnable[i] & 0x3f00) >> 8);
                                    // 有効個数がアラーム＆ワーニングごとにGP数-1設定されている場合には、
                                    // 表示しないように修正する
                                    if (0 < usNum)
                                    {
                                        strType = "";

                                        // strType is reused here to hold the formatted message;
                                        // the messages take the output header label, usNum and the
                                        // 1-based group.
                                        switch (usData[0])
                                        {
                                            case 0x0610:
                                                strType = string.Format(YeResource.GetString("MSGALM_OTS_610"), YeResource.GetString("CHARTHEADER_OUTPUT"), usNum, usGroup + 1);
                                                break;
                                            case 0x0620:
                                                strType = string.Format(YeResource.GetString("MSGALM_OTS_620"), YeResource.GetString("CHARTHEADER_OUTPUT"), usNum, usGroup + 1);
                                                break;
                                            default:
                                                break;
                                        }
                                        if (strType != "")
                                        {
                                            this.GetMAData_AWDetailRegist(true, strItem, usData[0], strType, ref tblRet);
                                        }

                                        ////ワーニングの処理
                                        strType = "";
                                        // Only warning code 0x0C10 is mapped for outputs; any
                                        // other value adds no warning row.
                                        switch (usData[1])
                                        {
                                            case 0x0C10:
                                                strType = string.Format(YeResource.GetString("MSGALM_OTS_C10"), YeResource.GetString("CHARTHEADER_OUTPUT"), usNum, usGroup + 1);
                                                break;
                                            default:
                                                break;
                                        }
                                        if (strType != "")
                                        {
                                            // Output rows leave TagInt at 0, because the entry is
                                            // identified inside the message text instead.
                                            this.GetMAData_AWDetailRegist(true, strAxisItem, usData[1], strType, ref tblRet);
                                        }
                                    }
                                }
                            }
                            if ((in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.INALMON)) == Convert.ToUInt16(CALL_ALMWRNINC.INALMON)
                                || (in_awtype & Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING)) == Convert.ToUInt16(CALL_ALMWRNINC.IN_WARNING))
                            {
                                // The input block follows the output layout: 64 enable words, then
                                // 64 two-word entries read with the same cursor.
                                strItem = YeResource.GetString("ALMTP_INALM");
                                strAxisItem = YeResource.GetString("ALMTP_INWARNIG");
                                UInt16[] usEnable = new UInt16[64];
                                IntPtr ptrEna = aryRegRans[iCount].pBuffer;
                                ////バッファを編集
                                ////各データの有効データをバッファに設定
                                for (int j = 0; j < usEnable.Length; j++)
                                {
                                    usEnable[j] = 0;
                                    usEnable[j] = (ushort)(Marshal.PtrToStructure(ptrEna, typeof(ushort)));
                                    ptrEna = (IntPtr)(ptrEna.ToInt64() + Marshal.SizeOf(usEnable[j]));
                                }
                                iCount += 1;

                                ////各データの取得＆テーブルに登録
                                for (int i = 0; i < 64; i++)
                                {
                                    UInt16[] usData = new UInt16[2];
                                    IntPtr ptr = aryRegRans[iCount].pBuffer;
                                    ////バッファを編集
                                    for (int j = 0; j < usData.Length; j++)
                                    {
                                        usData[j] = 0;
                                        usData[j] = (ushort)(Marshal.PtrToStructure(ptr, typeof(ushort)));
                                        ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(usData[j]));
                                    }
                                    iCount += 1;
                                    ////アラームデータの処理
                                    UInt16 usNum = Convert.ToUInt16(usEnable[i] & 0x000f);
                                    // The same bit split as for outputs: low four bits for the
                                    // count and bits 8 to 13 for the zero-based group.
                                    UInt16 usGroup = Convert.ToUInt16((usEnable[i] & 0x3f00) >> 8);

                                    // 有効個数がアラーム＆ワーニングごとにGP数-1設定されている場合には、
                                    // 表示しないように修正する
                                    if(0 < usNum)
                                    {
                                        strType = "";

                                        // Input alarm codes 0x0710 and 0x0720 are formatted with
                                        // the input header label, usNum and the 1-based group.
                                        switch (usData[0])
                                        {
                                            case 0x0710:
                                                strType = string.Format(YeResource.GetString("MSGALM_INS_710"), YeResource.GetString("CHARTHEADER_INPUT"), usNum, usGroup + 1);
                                                break;
                                            case 0x0720:
                                                strType = string.Format(YeResource.GetString("MSGALM_INS_720"), YeResource.GetString("CHARTHEADER_INPUT"), usNum, usGroup + 1);
                                                break;
                                            default:
                                                break;
                                        }
                                        if (strType != "")
                                        {
                                            this.GetMAData_AWDetailRegist(true, strItem, usData[0], strType, ref tblRet);
                                        }

                                        ////ワーニングの処理
                                        if (usData[1] != 0)
                                        {
                                            // Unlike the output warnings, any nonzero input
                                            // warning word adds a row with the generic unknown
                                            // message.
                                            this.GetMAData_AWDetailRegist(true, strAxisItem, usData[1], YeResource.GetString("MSGAW_UNKOWN"), ref tblRet);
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
                // Any failure during setup, the read or decoding is passed to
                // CMAException.ThrowException, and the finally block still runs afterwards.
                CMAException.ThrowException(ex);
            }
            finally
            {
                // Cleanup runs over iLoopCount entries; when iLoopCount is 0 the loop body never
                // runs, so the unset answer array is not touched.
                for (iCount = 0; iCount < iLoopCount; iCount++)
                {
                    // Entries whose buffer was never allocated still hold IntPtr.Zero and are
                    // skipped, so a failure midway through allocation frees only what exists.
                    if (IntPtr.Zero != (aryRegRans[iCount].pBuffer))
                    {
                        Marshal.FreeCoTaskMem(aryRegRans[iCount].pBuffer);
                    }
                }
                // pRegPrm stays IntPtr.Zero unless the request area was allocated, so this guard
                // covers exits before the packing step.
                if (IntPtr.Zero != (stRegRblk.pRegPrm))
                {
                    Marshal.FreeCoTaskMem(stRegRblk.pRegPrm);
                }
            }

            // The result is null when no category was selected, an empty table when the read did
            // not return OK, and otherwise one row per decoded alarm or warning.
            return tblRet;
        }

        #endregion

        #region --- Private メソッド ---
        /// <summary>
        /// アラーム＆ワーニング詳細情報のアドレス情報追加
        /// </summary>
        /// <param name="in_isAlarm">アラーム情報フラグ</param>
        /// <param name="in_awType">アラーム＆ワーニング種別</param>
        /// <param name="in_awCode">アラーム＆ワーニングコード</param>
        /// <param name="in_awMessage">アラーム＆ワーニングメッセージ</param>
        /// <param name="out_tbl">アドレス情報</param>
        /// <param name="in_tagint">添付情報(int型)</param>
        private void GetMAData_AWDetailRegist(bool in_isAlarm, string in_awType, ushort in_awCode, string in_awMessage,
            ref System.Data.DataTable out_tbl, int in_tagint = 0)
        {
            // Appends one alarm or warning row to a table that must already have the Type, Code,
            // Message and TagInt columns.
            System.Data.DataRow row;

            try
            {
                // NewRow builds the row from out_tbl's own schema, so the column names below must
                // match those created by the caller.
                row = out_tbl.NewRow();

                row["Type"] = in_awType;                        //種別

                // The flag selects the code format resource; with in_isAlarm true, a code such as
                // 0x0410 is formatted by ALMCODE_FORMAT.
                if (true == in_isAlarm)
                {
                    // The code is passed as a ushort, so the resource format string decides how it
                    // appears, for example in hex or decimal.
                    row["Code"] = string.Format(YeResource.GetString("ALMCODE_FORMAT"), in_awCode);  //コード  
                }
                else
                {
                    row["Code"] = string.Format(YeResource.GetString("WRNCODE_FORMAT"), in_awCode);  //コード  
                }
                row["Message"] = in_awMessage;                        //メッセージ
                // TagInt defaults to 0 when the caller passes no value; only the axis rows above
                // set a nonzero entry number.
                row["TagInt"] = in_tagint;                      //添付情報

                // The row is added to the caller's table in place; out_tbl itself is never
                // replaced.
                out_tbl.Rows.Add(row);
            }
            catch (Exception ex)
            {
                // Errors from formatting or from adding the row go to the same CMAException
                // handler the caller uses.
                CMAException.ThrowException(ex);
            }
        }
        #endregion
    }
    
}
