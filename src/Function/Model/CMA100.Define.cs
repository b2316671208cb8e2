/*
 * Declares fixed-layout data for unmanaged exchange and fills parts of it from the loaded project.
 * The _Define constants size the arrays and name bit flags, and the enums give numeric codes.
 * Every __MARGST struct uses sequential layout with Pack = 1, so each field sits at a fixed byte
 * offset with no padding. The Get_ methods read the project held by CData and walk its unit
 * definitions, chart pages and drive lists. They write event tables, per-point event ranges and
 * project identity into a struct passed by ref. They read wk_EventIndex and wk_LogicalIndex, which
 * must already be set on units and drives, and hand any failure to CMAException. CONST_PRJ and
 * CONST_EXPT hold the string names used for project data and CSV headers.
 */
using System;
using MAWorks.Function.Common;
using System.Runtime.InteropServices;
using MAWorks.Data;
using MAWorks.Function;

namespace MAWorks.Function.Model
{
    /// <summary>
    /// MA100管理クラス
    /// 
    /// MA100のモデル化
    /// </summary>
    partial class CMA100
    {
        /// <summary>
        /// シングルトン用のクラスインスタンス
        /// </summary>
        private static CMA100 _instance = new CMA100();

        /// <summary>
        /// シンボル用定数値
        /// </summary>
        class _Define
        {
            /// <summary>
            /// Sizes LogicalAxis in __MARGST_LOGICALSTATION through SizeConst, so changing it
            /// changes that struct's byte size: 2 bytes per entry, 16 bytes at 8.
            /// </summary>
            public const Int32 SERVO_ST_MAX = 8;                    // サーボステーション数
            /// <summary>
            /// Sizes both __MARGST_OUTAXIS_PUBs and __MARGST_OUTAXISs. At 4 these are 400 and 8
            /// bytes.
            /// </summary>
            public const Int32 SAMPLE_SERVO_MAX = 4;            // 出力サンプル用サーボ数
            /// <summary>
            /// Sizes the logical point, signal assignment and CmdOut/CmdIn arrays.
            /// Get_MARGST_CMDOUTs and Get_MARGST_CMDINs index those tables directly by a unit's
            /// wk_LogicalIndex, which must therefore lie in 0 to 63.
            /// </summary>
            public const Int32 IO_POINT_MAX = 64;                   // IOポイント数
            /// <summary>
            /// Number of slots in each event table. The Get_ methods use a drive's wk_EventIndex
            /// directly as the slot, so it must lie in 0 to 399.
            /// </summary>
            public const Int32 EVENT_MAX = 400;                     // イベント数
            public const Int32 SAMPLE_EVENT_MAX = 30;           // サンプリングイベント数
            /// <summary>
            /// Uses only the top bit of a 16-bit word, leaving the lower 15 bits for other content.
            /// </summary>
            public const Int32 SERVOIO_ENABLE = 0x8000;         // 軸制御IO有効

            // 出力タイプ
            public const Int32 AFUNC_MLINEAR = 0x0001;          // 線形変換
            /// <summary>
            /// The output type flags are separate bits, so both can be set together: AFUNC_MLINEAR
            /// | AFUNC_OTDISABLE gives 0x0003.
            /// </summary>
            public const Int32 AFUNC_OTDISABLE = 0x0002;      // OT無効

            // 出力状態推移チェック
            public const Int32 OUTCHECK_REQ = 0x0001;

            // システム管理用アラームフラグ
            public const Int32 SYS_ALARM = 0x0002;
            /// <summary>
            /// The two system flags use bits 1 and 2. Bit 0 has no name here.
            /// </summary>
            public const Int32 SYS_WARNING = 0x0004;

            // CPU状態
            public const Int32 PSTS_RUN = 0x0001;

            // 実行アラーム
            public const Int32 ALMTP_CPUALM = 0x0001;           // CPUアラーム
            /// <summary>
            /// Each ALMTP value is one bit of a 16-bit word. Alarms occupy 0x0001 to 0x0080, the
            /// NON bits have no meaning given, and warnings occupy 0x0400 to 0x2000. Test a word
            /// with &amp;: for example, 0x0410 has both ALMTP_AXALM and ALMTP_AXWARNIG set.
            /// </summary>
            public const Int32 ALMTP_M2ALM = 0x0002;            // M2アラーム
            public const Int32 ALMTP_ETHERALM = 0x0004;         // Ethernetアラーム
            public const Int32 ALMTP_SERIALALM = 0x0008;        // シリアルアラーム
            public const Int32 ALMTP_AXALM = 0x0010;            // 軸アラーム
            public const Int32 ALMTP_IOALM = 0x0020;            // IOアラーム
            public const Int32 ALMTP_OUTALM = 0x0040;           // 出力アラーム
            public const Int32 ALMTP_INALM = 0x0080;            // 入力アラーム
            public const Int32 ALMTP_NON01 = 0x0100;
            public const Int32 ALMTP_NON02 = 0x0200;
            public const Int32 ALMTP_AXWARNIG = 0x0400;         // 軸WARNING
            public const Int32 ALMTP_IOWARNIG = 0x0800;         // IO WARNING
            public const Int32 ALMTP_OUTWARNIG = 0x1000;        // 出力WARNING
            public const Int32 ALMTP_INWARNIG = 0x2000;         // 入力WARNING
            public const Int32 ALMTP_NON03 = 0x4000;
            public const Int32 ALMTP_NON04 = 0x8000;

            // 軸状態
            public const Int32 AXSTS_SVON = 0x0001;             // SVON
            /// <summary>
            /// Axis state bits are the five low bits and combine by OR. For example, 0x0005 means
            /// SVON and DEN are set and COIN is clear.
            /// </summary>
            public const Int32 AXSTS_COIN = 0x0002;             // COIN
            public const Int32 AXSTS_DEN = 0x0004;              // DEN
            public const Int32 AXSTS_POSCOMP = 0x0008;          // 位置決め完了
            public const Int32 AXSTS_REPOS = 0x0010;            // 原点位置決め完了

            // I/O監視
            public const Int32 IOMON_POT = 0x0001;              // POT
            /// <summary>
            /// The I/O monitor bits fall in two groups: 0x0001 to 0x0004 and 0x1000 to 0x4000. The
            /// bits between them have no name here.
            /// </summary>
            public const Int32 IOMON_NOT = 0x0002;              // NOT
            public const Int32 IOMON_DEC = 0x0004;              // DEC
            public const Int32 IOMON_IN1 = 0x1000;              // IN1
            public const Int32 IOMON_IN2 = 0x2000;              // IN2
            public const Int32 IOMON_IN3 = 0x4000;              // IN3

            // イベント入力設定
            public const Int32 ECHECK_DISABLE = 0;              // シグナル入力設定
            /// <summary>
            /// ECHECK_DISABLE and ECHECK_ENABLE are plain values 0 and 1, to be compared whole.
            /// EANS_REQ is a bit to test with &amp;.
            /// </summary>
            public const Int32 ECHECK_ENABLE = 1;               // イベント入力設定
            public const Int32 EANS_REQ = 0x0001;               // イベント入力設定

            // 十進変数の桁数
            public const Int32 DIGIT = 3;

            /// <summary>
            /// These carry the same numbers as __MARGEM_MTYPE.ROTARY and LINEAR, so a value stored
            /// as either form reads the same.
            /// </summary>
            public const Int32 MOTOR_TYPE_ROTARY = 0;        // ロータリ
            public const Int32 MOTOR_TYPE_LINEAR = 1;        // リニア

            /// <summary>
            /// Equals 65535, the largest ushort, so it fits the ushort status fields of the
            /// diagnostic structs.
            /// </summary>
            public const Int32 UNDEF_DIAG_STATUS = ushort.MaxValue;  // 診断ステータスデフォルト値
        }

        // 列挙型
        // PLCプロトコル
        public enum _MARGEM_APROTOCOL : Int32
        {
            /// <summary>
            /// The values are explicit and not contiguous: 1 and 3 have no member. A cast from a
            /// raw number such as 1 gives an unnamed enum value rather than an error.
            /// </summary>
            MEMOEX      = 0, 
            MELSEC_A    = 2,
            MODTCP      = 4,
            OMRON       = 5,
            MELSEC_Q    = 6,
        };
        // 伝送プロトコル
        public enum _MARGEM_TPROTOCOL : Int32
        {
            /// <summary>
            /// Codes for the transport protocol, in the numeric form that fits a ushort field such
            /// as __MARGST_CONNECTPORT.trasnportProtocol.
            /// </summary>
            TCP = 0,
            UDP = 1,
        };
        // コードタイプ
        public enum _MARGEM_ECODE : Int32
        {
            /// <summary>
            /// The code type numbers start at 2. A value of 0 or 1 is not a named member.
            /// </summary>
            ASC = 2,
            BIN = 3,
        };

        // 動作タイプ
        public enum __MARGEM_ETYPE : Int32
        {
            /// <summary>
            /// These codes are compared whole, not tested bit by bit. COIN (0x0011) shares its low
            /// bit with EDGEON (0x0001), and ZRETEND (0x0021) shares it too.
            /// </summary>
            NOTRIG				    = 0x0000,
            EDGEON				    = 0x0001,
            EDGEOFF				    = 0x0002,
            COIN				    = 0x0011,
            DEN					    = 0x0012,
            ZRETEND				    = 0x0021,
        }

        // モータタイプ
        public enum __MARGEM_MTYPE : Int32
        {
            /// <summary>
            /// Matches _Define.MOTOR_TYPE_ROTARY and MOTOR_TYPE_LINEAR value for value.
            /// </summary>
            ROTARY = 0,
            LINEAR = 1,
        }

        // 位置指定タイプ
        public enum __MARGEM_PRTYPE : Int32
        {
            /// <summary>
            /// Selects an incremental (INC = 0) or absolute (ABS = 1) position reference.
            /// </summary>
            INC = 0,
            ABS = 1,
        }

        // 連携接続情報構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_CONNECTPORT
        {
            /// <summary>
            /// The packed struct is 18 bytes: eight fields, with dstIP as the one 4-byte field.
            /// Enum codes such as _MARGEM_TPROTOCOL are stored here as ushort and need an explicit
            /// cast in either direction.
            /// </summary>
            public ushort MyPort;            // MAのポート番号
            public ushort reserve1;            // 予約
            public uint dstIP;          // リモートノードのIPアドレス
            public ushort dstPort;           // リモートノードのポート番号
            public ushort trasnportProtocol; // 伝送プロトコル
            public ushort applProtocol;      // アプリプロトコル
            public ushort codeType;          // ASCIIデータコード、バイナリコードの指定
            public ushort OPTION1;           // コード変換テーブルおよびパスワード有無の指定
        }

        // 連携診断ステータス構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EDIAG_PORT
        {
            /// <summary>
            /// Five ushort fields make 10 bytes. The counters are 16-bit and are limited to the
            /// range 0 to 65535.
            /// </summary>
            public ushort TransStatus;                         // 伝送路のステータスビット
            public ushort ErrorStatus;                        // エラーステータスビット
            public ushort SendPassCnt;                         // 伝送路が正常に送信した回数
            public ushort RecevePassCnt;                        // 伝送路で正常にデータを応答できた回数
            public ushort ErrorCount;                          // 伝送路で発生したエラーの回数
        }

        // Ethernet診断構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_ETHERNET_DIAG
        {
            /// <summary>
            /// Three ushort fields make a 6-byte block.
            /// </summary>
            public ushort EtherCheck;
            public ushort EtherCheckCounter;
            public ushort EtherAns;
        }

        // Ethernet診断ステータス構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_ETHERNET_DIAG_STATUS
        {
            /// <summary>
            /// This has the same five-field, 10-byte layout as __MARGST_EDIAG_PORT, so both occupy
            /// the same space.
            /// </summary>
            public ushort TransStatus;                         // 伝送路のステータスビット
            public ushort ErrorStatus;                        // エラーステータスビット
            public ushort SendPassCnt;                         // 伝送路が正常に送信した回数
            public ushort RecevePassCnt;                        // 伝送路で正常にデータを応答できた回数
            public ushort ErrorCount;                          // 伝送路で発生したエラーの回数
        }

        // 指令定周期演算指令
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTPROG
        {
            /// <summary>
            /// A single uint, so the struct is 4 bytes.
            /// </summary>
            public uint EndLine;                              // 呼出す解析の終了行番号
        }

        /// <summary>
        /// Two uint fields make 8 bytes: the loop count first, then the line number.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTPROG_PUB
        {
            public uint ChartLoop;                            // チャートのループ回数
            public uint HoldLine;                             // チャートの終了行番号
        }

        // 論理局番割付
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_LOGICALSTATION
        {
            /// <summary>
            /// ByValArray inlines each array at its SizeConst length: 8 + 64 + 64 ushorts, 272
            /// bytes in all. Each array must be allocated at that length before the struct is
            /// marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.SERVO_ST_MAX)]
            public ushort[] LogicalAxis;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public ushort[] LogicalOutPoint;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public ushort[] LogicalInPoint;
        }

        // 出力信号割付
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTSIGNALASSIGN
        {
            /// <summary>
            /// Holds 64 ushorts inline, 128 bytes, one per I/O point.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public ushort[] AssignPoint;
        }

        // 入力信号割付
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_INSIGNALASSIGN
        {
            /// <summary>
            /// Uses the same 128-byte layout as the output assignment.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public ushort[] AssignPoint;
        }

        // PLCイベント管理情報構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTOUTDATA
        {
            /// <summary>
            /// Each element is 32 bytes: two uints, five ushorts and 7 reserve ushorts.
            /// Get_MARGST_EVENTOUTDATAs writes both times multiplied by 100.
            /// </summary>
            public uint EventResistTime;                        // イベント発生時間
            public uint TimeoutTime;                              // イベントタイムアウト時間
            public ushort TrigSigType;                          // トリガ信号データタイプ
            public ushort TrigSigNo;                             // トリガ信号データNo
            public ushort TrigEventNum;                         // トリガ信号イベント番号
            public ushort DelayTime;                             // 遅延時間
            /// <summary>
            /// Set to 0 or 1 from the drive's wk_IsON by Get_MARGST_EVENTOUTDATAs.
            /// </summary>
            public ushort OutType;                            // 歩出力種類
            /// <summary>
            /// The 7 reserve entries bring the element to 32 bytes. Get_MARGST_EVENTOUTDATAs
            /// allocates this array for every slot.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public ushort[] reserve;                          // 予約
        }
        /// <summary>
        /// Holds 400 inline elements of 32 bytes, 12800 bytes in all, indexed by a drive's
        /// wk_EventIndex.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTOUTDATAs
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.EVENT_MAX)]
            public __MARGST_EVENTOUTDATA[] EventOutData;      // PLC→信号イベント管理情報
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTINDATA
        {
            /// <summary>
            /// Each element is 32 bytes: 4 + 4 + 2, plus 11 reserve ushorts (22 bytes).
            /// </summary>
            public uint EventResistTime;                        // イベント発生時間
            public uint TimeoutTime;                              // イベントタイムアウト時間
            /// <summary>
            /// Get_MARGST_EVENTINDATAs writes 0, 1 or 2 here, depending on link destinations and
            /// wk_IsON.
            /// </summary>
            public ushort EventType;                            // イベント種別
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public ushort[] reserve;                          // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTINDATAs
        {
            /// <summary>
            /// Holds 400 inline elements of 32 bytes, 12800 bytes in all.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.EVENT_MAX)]
            public __MARGST_EVENTINDATA[] EventInData;        // リモート→信号イベント管理情報
        }
        /// <summary>
        /// Each element is 128 bytes: 40 bytes of fields, then 44 reserve ushorts (88 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTAXDATA
        {
            public uint EventResistTime;                        // イベント発生時間
            public uint TimeoutTime;                              // イベントタイムアウト時間
            public ushort EventType;                            // イベント種別
            public ushort TrigSigType;                          // トリガ信号データタイプ
            public ushort TrigSigNo;                             // トリガ信号データNo
            public ushort TrigEventNum;                         // トリガ信号イベント番号
            public ushort DelayTime;                             // 遅延時間
            public ushort PatternType;                        // 原点復帰方向
            /// <summary>
            /// Dist is the one signed field. Vel, Acc, Dcc and the times are unsigned.
            /// </summary>
            public Int32 Dist;                                  // オフセット距離
            public uint Vel;                                    // 原点探索速度
            public uint Acc;                                    // 加速度
            public uint Dcc;                                    // 減速度
            public uint EventEndTime;                     // イベント終了時間
            /// <summary>
            /// The 44 reserve entries pad the element from 40 to 128 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (44))]
            public ushort[] reserve;                          // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_EVENTAXDATAs
        {
            /// <summary>
            /// Holds 400 elements of 128 bytes, 51200 bytes inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.EVENT_MAX)]
            public __MARGST_EVENTAXDATA[] EventAxData;       // 軸→信号イベント管理情報
        }

        // 指令出力出力管理情報構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_CMDOUT
        {
            /// <summary>
            /// Each entry is 16 bytes: start and count, plus 6 reserve ushorts. Get_MARGST_CMDOUTs
            /// fills one entry per output unit.
            /// </summary>
            public ushort StartEventNo;                        // 開始イベント番号
            public ushort EventCount;                          // イベント登録数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ushort[] reserve;                          // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_CMDOUTs
        {
            /// <summary>
            /// Holds 64 entries of 16 bytes, 1024 bytes, indexed by the output unit's
            /// wk_LogicalIndex.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public __MARGST_CMDOUT[] CmdOut;                  // Module I/F→出力信号管理情報
        }

        // 入力管理情報構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_CMDIN
        {
            /// <summary>
            /// The layout is identical to __MARGST_CMDOUT, 16 bytes, and is filled per input unit
            /// by Get_MARGST_CMDINs.
            /// </summary>
            public ushort StartEventNo;                        // 開始イベント番号
            public ushort EventCount;                          // イベント登録数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ushort[] reserve;                          // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_CMDINs
        {
            /// <summary>
            /// Holds 64 entries of 16 bytes, 1024 bytes, indexed by the input unit's
            /// wk_LogicalIndex.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.IO_POINT_MAX)]
            public __MARGST_CMDIN[] CmdIn;                    // Module I/F→入力信号管理情報
        }

        // 出力軸設定用
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTAXIS_PUB
        {
            /// <summary>
            /// Each entry is 100 bytes: 72 bytes of fields, then 14 reserve ushorts (28 bytes).
            /// </summary>
            public uint Acc;                               // 加速度
            public uint Dcc;                               // 減速度
            public ushort FilterType;                         // フィルタ形状選択
            public ushort FilterTime;                         // フィルタ時定数
            public uint JogVel;                            // JOG速度
            public uint StepDistP;                         // ステップ距離（＋）
            public uint StepDistN;                         // ステップ距離（－）
            public uint StepVel;                           // ステップ速度
            /// <summary>
            /// RefPos, HomingDist and StartPoint are signed and can hold positions on either side
            /// of zero. The speeds and distances are unsigned.
            /// </summary>
            public Int32 RefPos;                               // 指令位置
            public uint PosingVel;                         // 位置決め速度
            public ushort HomingType;                         // 原点復帰タイプ
            public ushort HomingDirection;                    // 原点復帰方向
            public uint HomingVel;                         // 原点探索速度
            public uint ApproachVel;                       // 原点近傍速度
            public uint CreepVel;                          // クリープ速度
            public Int32 HomingDist;                           // オフセット距離
            public uint PsetWidth;                         // 位置決め完了幅
            public Int32 StartPoint;                           // 原点強制開始位置
            public uint StartVel;                          // 起動速度
            public uint BackVel;                           // 逆転速度
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public ushort[] reserve;                          // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTAXIS_PUBs
        {
            /// <summary>
            /// Holds 4 entries of 100 bytes, 400 bytes inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.SAMPLE_SERVO_MAX)]
            public __MARGST_OUTAXIS_PUB[] OutAxis_Pub;        // 出力サンプル用パラメータ
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_OUTAXISs
        {
            /// <summary>
            /// Holds 4 ushorts, 8 bytes, one per sample axis.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = _Define.SAMPLE_SERVO_MAX)]
            public ushort[] AxisFunc;                         // 出力サンプル用関数
        }

        // 入力軸モニタ
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_INAXIS
        {
            /// <summary>
            /// Each element is 200 bytes, given the default Ansi CharSet, which makes ServoForm 20
            /// single-byte characters.
            /// </summary>
            public ushort AxisStatus;                         // サーボステータス
            public ushort ServoAlarmCode;                     // サーボアラームコード
            public ushort AxisAlarm;                          // 実行時アラーム
            public ushort AxisWarning;                        // 実行時WARNING
            public ushort AxisIoMon;                          // IO監視
            public ushort AxisEventNo;                        // イベント実行中番号
            public Int32 FBPos;                               // FB位置
            public Int32 RefPos;                               // 指令位置
            public Int32 FBVel;                               // FB速度
            public Int32 RefTrq;                               // 指令トルク
            public Int32 ErrPos;                              // 追従偏差
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public ushort[] Reserve1;
            /// <summary>
            /// ByValTStr inlines a fixed 20-character buffer. A longer string is cut to 19
            /// characters plus the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string ServoForm;                          // サーボ形式
            public ushort ServoVer;                           // サーボバージョン
            public ushort Reserve2;
            /// <summary>
            /// Unlike ServoForm, this is kept as 8 raw ushorts (16 bytes), not converted to a
            /// string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public ushort[] MotorForm;                        // モータ形式
            public ushort EncoderVer;                         // エンコーダバージョン
            public ushort EncoderType;                        // エンコーダタイプ
            public ushort MotorType;                          // モータタイプ
            public ushort ConstSpeed;                         // 定格速度
            public ushort MaxSpeed;                           // 最大速度
            public ushort ConstTrq;                           // 定格トルク
            public ushort MaxTrq;                             // 最大トルク
            /// <summary>
            /// The 41 reserve ushorts (82 bytes) bring the element to exactly 200 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 41)]
            public ushort[] Reserve3;                         // 予約
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_INAXIES
        {
            /// <summary>
            /// Uses the literal 30, not SERVO_ST_MAX. The block is 30 × 200 = 6000 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public __MARGST_INAXIS[] InAxes;                  // 入力軸モニタ
        }

        // プロジェクト情報構造体
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct __MARGST_PROJECT
        {
            /// <summary>
            /// A 260-character inline buffer, so the struct is 280 bytes. A path longer than 259
            /// characters is cut when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FileName;                             // プロジェクトファイル名(MAX256BYTE)
            public uint ProjVer;                               // プロジェクトファイルのオブジェクトバージョン
            /// <summary>
            /// The date fields hold yyyyMMdd as a decimal number, and the time fields hold HHmmss.
            /// </summary>
            public uint CreateDate;                            // プロジェクトファイルの作成日時
            public uint CreateTime;                            // プロジェクトファイルの作成日時
            public uint UpdateDate;                            // プロジェクトファイルの更新日時
            public uint UpdateTime;                            // プロジェクトファイルの更新日時
        }

        // イベント定義を外部宣言
        public enum __MARGEM_TSIGT : Int32
        {
            /// <summary>
            /// AXIS = 0 and IN = 1 equal the TrigSigType literals that Get_MARGST_EVENTOUTDATAs
            /// writes for servo and input source units.
            /// </summary>
            AXIS = 0,                                           // 軸信号
            IN = 1,                                           // 入力信号
        };

        // XMLBのデータ名称
        class CONST_PRJ
        {
            /// <summary>
            /// Only the string values count wherever these names are read or written. Renaming a
            /// constant changes nothing outside the code, but editing a value changes the data name
            /// itself.
            /// </summary>
            public const string ROOT = "MAWorksProjectRoot";
            public const string CREATE = "CreateDate";
            public const string UPDATE = "UpdateDate";

            // 通信設定
            public const string CNNSET = "ConnectSetting";
            public const string CONECT = "Connect";



            // 事前設定
            public const string PRSETTINGn = "PreSetting";
            public const string PCSIDE = "PCSide";
            public const string IPADDR = "IPAddress";
            public const string SBMASK = "SubnetMask";
            public const string DFGATW = "DefaultGateway";
            public const string MASIDE = "MASide";
            public const string IPRESET = "IPReSetting";

            // PLCとの接続設定
            public const string PLCCNNSET = "PLCConnect";
            /// <summary>
            /// These names describe one PLC connection entry. Its fields map onto
            /// __MARGST_CONNECTPORT, such as ports, destination address and protocol codes.
            /// </summary>
            public const string CNNINF = "ConnectionInfo";
            public const string NO = "No";
            public const string OWNPORTNM = "OwnPortNo";
            public const string PSIVMODE = "PassiveMode";
            public const string DSTIPADDR = "DstIPAddress";
            public const string DSTPORTNN = "DstPortNo";
            public const string CNNTYPE = "ConnectionType";
            public const string PRTTYPE = "ProtocolType";
            public const string CODE = "Code";
            public const string NODADDR = "NodeAddress";


            // グラフ設定
            public const string CHART = "ChartDefine";
            public const string SETTING = "Setting";
            public const string TIMESCL = "TimeScale";

            public const string CHTCYCLEOFFSET = "ChartCycle";
            public const string CMDTIMEOUT = "CommandTimeOut";
            public const string CHTREPCNT = "ChartRepeatCount";
            public const string HOLDTIMEn = "HoldTime";
            public const string OVERRIDE = "OverRide";

            /// <summary>
            /// The value is "TargetAxis", while the constant's name has a trailing n, like other
            /// list names in this class.
            /// </summary>
            public const string TARGETAXn = "TargetAxis";           // 対象軸データリスト

            public const string TARGET = "Target";
            public const string UNIT = "Unit";

            // 軸一覧
            public const string UNITDEFn = "UnitDefList";
            public const string TYPE = "Type";
            public const string NAME = "Name";
            public const string STNO = "StationNo";
            public const string ROWNO = "RowNo";
            public const string HEGIHT = "Height";

            public const string MTTYPE = "MotorType";
            public const string CMDUNIT = "CommandUnit";
            public const string PITCH = "Pitch";
            public const string PSTROKE = "PStroke";
            public const string NSTROKE = "NStroke";
            public const string REDNUM = "ReducationNum";
            public const string REDDEN = "ReducationDen";
            public const string USESVIO = "UsingServoIO";
            public const string OTSETTING = "OTSetting";
            public const string BASSPEED = "BaseCommandSpeed";
            public const string AVGFILTER = "AVGFilterTime";

            public const string ACCUNIT = "AccelerationUnit";
            public const string ACCTIME = "AccTime";
            public const string DECTIME = "DecTime";
            public const string ACC = "Acceleration";
            public const string DEC = "Deceleration";

            public const string PSETW = "PSetWidth";
            public const string STPOS = "StartPosition";
            public const string STSPD = "StartSpeed";
            public const string SHPOS = "ShowPosition";

            // DIOのステータス状態名（ON／OFFのステータス名）
            public const string HINAME = "HiStatusName";        // ON
            /// <summary>
            /// HINAME and LONAME name the texts shown for the ON and OFF states of a digital
            /// signal.
            /// </summary>
            public const string LONAME = "LoStatusName";        // OFF

            // ダイレクトIOリンク用
            public const string ISDIIO = "IsUseDirectIOLink";   // ダイレクトIOを使うか
            /// <summary>
            /// DirectIOLinkUnitNo holds an index of the target unit, per its comment, not a station
            /// number.
            /// </summary>
            public const string DIUNITNO = "DirectIOLinkUnitNo";// ダイレクトIO対象ユニットのIndex
            public const string DITYPE = "DirectIOLinkType";

            // 手動操作用パラメータ
            public const string MNOPEPRM = "ManualOperationParam";
            public const string JGSP = "JOGSpeed";
            public const string SPSP = "STEPSpeed";
            public const string SPPD = "STEPDistance_P";
            public const string SPND = "STEPDistance_N";

            // 原点復帰用パラメータ
            public const string HMTP = "HomingType";            // 原点復帰タイプ
            /// <summary>
            /// The homing name strings line up one for one with HomingType, HomingDirection,
            /// HomingVel, ApproachVel, CreepVel and HomingDist in __MARGST_OUTAXIS_PUB.
            /// </summary>
            public const string HMDR = "HomingDirection";       // 原点復帰方向
            public const string HMSP = "HomingSpeed";           // 原点復帰速度
            public const string APSP = "ApproachSpeed";         // 原点復帰近傍速度
            public const string CRSP = "CreepSpeed";            // 原点復帰クリープ速度
            public const string HMDI = "HomingDistance";        // 原点復帰オフセット距離

            // チャート定義
            public const string CHARTPGDTn = "ChartPageDataList";
            public const string PAGE = "PageNo";
            public const string DRVDEFn = "DriveDefList";
            public const string CMTTTL = "CommentTitle";       // コメントタイトル
            public const string CMTDTL = "CommentDetail";       // コメント詳細
            public const string STARTTIME = "StartTime";
            public const string ENDTTIME = "EndTime";

            // Decスタート時間
            public const string DECSTARTTIME = "DecStartTime";

            public const string SPEED = "Speed";
            public const string SPEEDCOR = "SpeedCorrection";
            public const string MOVEMENT = "Movement";

            // 入出力信号の連携元／先情報
            public const string LINKSRC = "LinkSrcDef";
            public const string LINKDESn = "LinkDstDefList";

            // 指令出力順リンク用結合フラグ
            public const string BIND = "Bind";

            // IOモジュール用パラメータ
            public const string INPUTLn = "InputList";
            public const string ID = "ID";
            public const string SUBID = "SubId";
            public const string IOMODULEID = "IOModuleId";
            public const string SGNO = "SignalNo";
            public const string OUTPUTLn = "OutputList";
         }

        // CSV出力の出力ヘッダ名称
        class CONST_EXPT
        {
            /// <summary>
            /// These CSV header names are separate from CONST_PRJ even where the text matches, such
            /// as RowNo, PageNo, Name, Unit and StartTime. Either set can change without touching
            /// the other.
            /// </summary>
            public const string UTP = "UnitType";
            public const string ROW = "RowNo";
            public const string PAG = "PageNo";
            public const string NAM = "Name";
            public const string UNT = "Unit";
            public const string STT = "StartTime";
            public const string EDT = "EndTime";            // 終了時間 ＋　減速度時間
            public const string SPD = "Speed";
            public const string MVE = "Move";
            public const string ACC = "Acc";
            public const string DCC = "Dcc";
            public const string ACT = "AccTime";
            public const string DCT = "DccTime";
            public const string SIG = "Signal";
            public const string ISD = "IsDirectIOLink";
        }

        /******************************************************************************************/
        /*!
        @brief		PLC内変数の更新
        指令変数を更新する
        */
        /******************************************************************************************/
        private MAWErrorCode Get_MARGST_EVENTOUTDATAs(ref __MARGST_EVENTOUTDATAs ref_Prm)
        {
            // ret is never changed from OK. A normal return always means success, and errors leave
            // through CMAException instead.
            MAWErrorCode ret = MAWErrorCode.OK;
            // The project is read from the CData singleton at call time, so the result reflects
            // whatever project is loaded then.
            CProjectData prjData = CData.GetInstance().ProjectData;

            // Every exception in this block goes to the catch, including out-of-range indexes, bad
            // casts and decimal overflow.
            try
            {
                if (prjData == null)
                {
                    // With no project, PARAM_ERR goes to ThrowMAException and ref_Prm is left as
                    // passed in.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // 出力部手出し変数を作成
                    ref_Prm.EventOutData = new __MARGST_EVENTOUTDATA[_Define.EVENT_MAX];
                    // A new 400-slot array is made on each call, so slots that no drive claims
                    // stay all zero. Each slot gets a 7-entry reserve array to match its
                    // SizeConst.
                    for (int index = 0; index < _Define.EVENT_MAX; index++)
                    {
                        ref_Prm.EventOutData[index].reserve = new ushort[7];
                    }

                    Int32 iLogicalIndex = 0;
                    // Units are visited in UnitDefList order, then pages, then drives. A later
                    // drive with the same wk_EventIndex overwrites an earlier one.
                    foreach (CUnitDefBase unitDefBase in prjData.ChartDef.UnitDefList)
                    {
                        // Only COutputUnitDef units fill this table. Input units are handled by
                        // Get_MARGST_EVENTINDATAs.
                        if (unitDefBase as COutputUnitDef != null)
                        {
                            foreach (CChartPageData chartPageData in ((COutputUnitDef)unitDefBase).ChartPageList)
                            {
                                // The foreach casts each DriveList item to CSignalData. Any other
                                // item type raises InvalidCastException, which reaches the catch.
                                foreach (CSignalData drvData in chartPageData.DriveList)
                                {
                                    // The drive's precomputed wk_EventIndex picks the slot and
                                    // must be in 0 to 399. Otherwise indexing throws.
                                    iLogicalIndex = drvData.wk_EventIndex;

                                    // Times are scaled to hundredths. A StartTime of 1.25 gives
                                    // 125. The decimal-to-uint cast truncates, so 1.257 gives 125,
                                    // and a negative result throws OverflowException.
                                    ref_Prm.EventOutData[iLogicalIndex].EventResistTime =
                                        (uint)(drvData.StartTime * (decimal)Math.Pow(10, 2));

                                    // Every event gets the same timeout: the chart's
                                    // CommandTimeOut × 100.
                                    ref_Prm.EventOutData[iLogicalIndex].TimeoutTime =
                                        (uint)(prjData.ChartDef.CommandTimeOut * (decimal)Math.Pow(10, 2));

                                    // wk_IsON selects OutType: false gives 0 and true gives 1.
                                    if (!drvData.wk_IsON)
                                    {
                                        ref_Prm.EventOutData[iLogicalIndex].OutType = 0;//out
                                    }
                                    else
                                    {
                                        ref_Prm.EventOutData[iLogicalIndex].OutType = 1;//in
                                    }

                                    // These defaults mark an event with no trigger. They stay
                                    // unless a link source below resolves to a unit.
                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigType = 0;
                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigNo = ushort.MaxValue;//none
                                    ref_Prm.EventOutData[iLogicalIndex].TrigEventNum = 0;
                                    ref_Prm.EventOutData[iLogicalIndex].DelayTime = 0;


                                    // A drive is triggered only when its link source exists and
                                    // names a known unit type.
                                    if (drvData.LinkSrcData != null &&
                                        drvData.LinkSrcData.UnitType != UnitTypes.Unknown)
                                    {
                                        // The source unit is looked up by type and unit number. If
                                        // none is found, the defaults above remain.
                                        CUnitDefBase SrcUnitDefBase = prjData.ChartDef.GetUnitDef(
                                            drvData.LinkSrcData.UnitType, drvData.LinkSrcData.UnitNo);

                                        if (SrcUnitDefBase != null)
                                        {
                                            // A servo source is written as type 0 with
                                            // wk_LogicalIndex + 1, and an input source as type 1
                                            // with wk_LogicalIndex unchanged. Any other unit type
                                            // keeps TrigSigNo at 65535 but still goes through the
                                            // page search below.
                                            switch (SrcUnitDefBase.UnitType)
                                            {
                                                case UnitTypes.ServoUnit:
                                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigType = 0;
                                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigNo = 
                                                        (ushort)(SrcUnitDefBase.wk_LogicalIndex + 1);
                                                    break;
                                                case UnitTypes.InputUnit:
                                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigType = 1;
                                                    ref_Prm.EventOutData[iLogicalIndex].TrigSigNo = 
                                                        (ushort)(SrcUnitDefBase.wk_LogicalIndex);
                                                    break;
                                            }
                                            // The source unit's pages are searched in order for
                                            // the drive at the link's StartTime. The first page
                                            // that yields one ends the search.
                                            foreach (CChartPageData chartPage in SrcUnitDefBase.ChartPageList)
                                            {
                                                CDriveDataBase DrvData =
                                                    CDriveDataBase.GetDriveData(chartPage.DriveList, drvData.LinkSrcData.StartTime);
                                                if (DrvData != null)
                                                {
                                                    // The event number is stored one-based, so the
                                                    // default 0 still means no trigger event.
                                                    ref_Prm.EventOutData[iLogicalIndex].TrigEventNum = 
                                                        (ushort)(DrvData.wk_EventIndex + 1);
                                                    // The delay runs from the source drive's end to this
                                                    // drive's start, in hundredths. For a start of 2.00
                                                    // and a source end of 1.50, the delay is 50. A
                                                    // negative delay, or one over 655.35, throws
                                                    // OverflowException.
                                                    ref_Prm.EventOutData[iLogicalIndex].DelayTime = 
                                                        (ushort)((drvData.StartTime - DrvData.EndTime) * (decimal)Math.Pow(10, 2));
                                                    // Subtracting the delay moves the registered time to
                                                    // the source end: 200 − 50 = 150, which is 1.50 ×
                                                    // 100.
                                                    ref_Prm.EventOutData[iLogicalIndex].EventResistTime -= 
                                                        ref_Prm.EventOutData[iLogicalIndex].DelayTime;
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
                // The caught exception is handed to CMAException.ThrowException, so callers see
                // failures there rather than through ret.
                CMAException.ThrowException(ex);
            }

            // OK is the only value this method returns.
            return ret;
        }

        /******************************************************************************************/
        /*!
        @brief		PLC内変数の更新
        指令変数を更新する
        */
        /******************************************************************************************/
        private MAWErrorCode Get_MARGST_EVENTINDATAs(ref __MARGST_EVENTINDATAs ref_Prm)
        {
            // Follows the same pattern as Get_MARGST_EVENTOUTDATAs, but fills the input event
            // table from CInputUnitDef drives.
            MAWErrorCode ret = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            try
            {
                if (prjData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // 出力部手出し変数を作成
                    ref_Prm.EventInData = new __MARGST_EVENTINDATA[_Define.EVENT_MAX];
                    // Each of the 400 slots gets an 11-entry reserve array to match the SizeConst
                    // of __MARGST_EVENTINDATA.
                    for (int index = 0; index < _Define.EVENT_MAX; index++)
                    {
                        ref_Prm.EventInData[index].reserve = new ushort[11];
                    }

                    Int32 iLogicalIndex = 0;
                    foreach (CUnitDefBase unitDefBase in prjData.ChartDef.UnitDefList)
                    {
                        // Only input units are read, and each drive writes the slot named by its
                        // own wk_EventIndex.
                        if (unitDefBase as CInputUnitDef != null)
                        {
                            foreach (CChartPageData chartPageData in ((CInputUnitDef)unitDefBase).ChartPageList)
                            {
                                foreach (CSignalData drvData in chartPageData.DriveList)
                                {
                                    // The same precondition applies as for output events:
                                    // wk_EventIndex must be set and lie in 0 to 399.
                                    iLogicalIndex = drvData.wk_EventIndex;

                                    // Uses the same ×100 truncating scale as the output table. A
                                    // StartTime of 0.5 gives 50.
                                    ref_Prm.EventInData[iLogicalIndex].EventResistTime =
                                        (uint)(drvData.StartTime * (decimal)Math.Pow(10, 2));

                                    ref_Prm.EventInData[iLogicalIndex].TimeoutTime =
                                        (uint)(prjData.ChartDef.CommandTimeOut * (decimal)Math.Pow(10, 2));

                                    // EventType stays 0 for a drive with no link destinations.
                                    // LinkDstDataList must be non-null, or reading Count throws.
                                    ref_Prm.EventInData[iLogicalIndex].EventType = 0;
                                    if (drvData.LinkDstDataList.Count > 0)
                                    {

                                        // The mapping here is the reverse of OutType: not ON gives
                                        // 2 and ON gives 1.
                                        if (!drvData.wk_IsON)
                                        {
                                            ref_Prm.EventInData[iLogicalIndex].EventType = 2;
                                        }
                                        else
                                        {
                                            ref_Prm.EventInData[iLogicalIndex].EventType = 1;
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
                // Exceptions go to CMAException.ThrowException, and ret is never set to anything
                // but OK.
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /******************************************************************************************/
        /*!
        @brief		PLC内変数の更新
        指令変数を更新する
        */
        /******************************************************************************************/
        private MAWErrorCode Get_MARGST_CMDOUTs(ref __MARGST_CMDOUTs ref_Prm)
        {
            // Builds one start/count entry per output point from the output units' drives.
            MAWErrorCode ret = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            try
            {
                if (prjData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // 出力部手出し変数を作成
                    ref_Prm.CmdOut = new __MARGST_CMDOUT[_Define.IO_POINT_MAX];
                    // All 64 entries are created fresh. Points with no output unit stay at start 0
                    // and count 0.
                    for (int index = 0; index < _Define.IO_POINT_MAX; index++)
                    {
                        ref_Prm.CmdOut[index].reserve = new ushort[6];
                    }

                    Int32 iLogicalIndex = 0;
                    foreach (CUnitDefBase unitDefBase in prjData.ChartDef.UnitDefList)
                    {
                        if (unitDefBase as COutputUnitDef != null)
                        {
                            // The unit's wk_LogicalIndex picks the entry and must be in 0 to 63.
                            iLogicalIndex = ((COutputUnitDef)unitDefBase).wk_LogicalIndex;
                            // The count is reset before counting, so each unit's entry reflects
                            // only its own drives.
                            ref_Prm.CmdOut[iLogicalIndex].EventCount = 0;
                            foreach (CChartPageData chartPageData in ((COutputUnitDef)unitDefBase).ChartPageList)
                            {
                                foreach (CSignalData drvData in chartPageData.DriveList)
                                {
                                    // The first drive visited sets StartEventNo. With two pages of
                                    // 2 and 3 drives and a first wk_EventIndex of 10, the entry
                                    // becomes start 10, count 5.
                                    if (ref_Prm.CmdOut[iLogicalIndex].EventCount == 0)
                                    {
                                        ref_Prm.CmdOut[iLogicalIndex].StartEventNo = (ushort)drvData.wk_EventIndex;
                                    }
                                    // The count covers drives on every page of the unit, not just
                                    // the first page.
                                    ref_Prm.CmdOut[iLogicalIndex].EventCount++;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are passed on as in the other Get_ methods. A normal return is always OK.
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /******************************************************************************************/
        /*!
        @brief		PLC内変数の更新
        指令変数を更新する
        */
        /******************************************************************************************/
        private MAWErrorCode Get_MARGST_CMDINs(ref __MARGST_CMDINs ref_Prm)
        {
            // Fills the input-point table in the same way Get_MARGST_CMDOUTs fills the output
            // points.
            MAWErrorCode ret = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;

            try
            {
                if (prjData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // 出力部手出し変数を作成
                    ref_Prm.CmdIn = new __MARGST_CMDIN[_Define.IO_POINT_MAX];
                    // Each of the 64 entries gets a 6-entry reserve array, so it marshals at 16
                    // bytes.
                    for (int index = 0; index < _Define.IO_POINT_MAX; index++)
                    {
                        ref_Prm.CmdIn[index].reserve = new ushort[6];
                    }

                    Int32 iLogicalIndex = 0;
                    foreach (CUnitDefBase unitDefBase in prjData.ChartDef.UnitDefList)
                    {
                        if (unitDefBase as CInputUnitDef != null)
                        {
                            // The input unit's wk_LogicalIndex selects the entry and must lie in 0
                            // to 63.
                            iLogicalIndex = ((CInputUnitDef)unitDefBase).wk_LogicalIndex;
                            ref_Prm.CmdIn[iLogicalIndex].EventCount = 0;
                            foreach (CChartPageData chartPageData in ((CInputUnitDef)unitDefBase).ChartPageList)
                            {
                                foreach (CSignalData drvData in chartPageData.DriveList)
                                {
                                    // StartEventNo comes from the first drive in page order, and
                                    // EventCount counts every drive of the unit.
                                    if (ref_Prm.CmdIn[iLogicalIndex].EventCount == 0)
                                    {
                                        ref_Prm.CmdIn[iLogicalIndex].StartEventNo = (ushort)drvData.wk_EventIndex;
                                    }
                                    ref_Prm.CmdIn[iLogicalIndex].EventCount++;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The caught exception goes to CMAException.ThrowException, so callers never see
                // an error code from this method.
                CMAException.ThrowException(ex);
            }

            return ret;
        }

        /******************************************************************************************/
        /*!
        @brief		PLC内変数の更新
        指令変数を更新する
        */
        /******************************************************************************************/
        private MAWErrorCode Get_MARGST_PROJECT(ref __MARGST_PROJECT ref_Prm)
        {
            // Fills project identity: the file path, the packed version and the create and update
            // stamps as numbers.
            MAWErrorCode ret = MAWErrorCode.OK;
            CProjectData prjData = CData.GetInstance().ProjectData;
            
            try
            {
                if (prjData == null)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }
                else
                {
                    // The path comes from CFunctionManager, not from prjData. Marshaling keeps at
                    // most 259 characters.
                    ref_Prm.FileName = CFunctionManager.GetInstance().ProjectFilePath;
                    // ProjectVersion is split on '.', and at least four parts are read. A shorter
                    // version string raises IndexOutOfRangeException, which reaches the catch.
                    String[] version = CFunctionManager.GetInstance().ProjectVersion.Split('.');
                    ref_Prm.ProjVer =
                        UInt32.Parse(version[0]) << 24 |
                        UInt32.Parse(version[1]) << 16 |
                        UInt32.Parse(version[2]) << 8 |
                        UInt32.Parse(version[3]);

                    // Each stamp becomes a plain number. Because leading zeros are dropped,
                    // 00:05:09 gives CreateTime 509, while 13:05:09 gives 130509.
                    ref_Prm.CreateDate = UInt32.Parse(prjData.CreateDateTime.ToString("yyyyMMdd"));
                    ref_Prm.CreateTime = UInt32.Parse(prjData.CreateDateTime.ToString("HHmmss"));
                    ref_Prm.UpdateDate = UInt32.Parse(prjData.UpdateDateTime.ToString("yyyyMMdd"));
                    ref_Prm.UpdateTime = UInt32.Parse(prjData.UpdateDateTime.ToString("HHmmss"));
                }
            }
            catch (Exception ex)
            {
                // Parse and format failures are passed on to CMAException.ThrowException like
                // every other error here.
                CMAException.ThrowException(ex);
            }

            // A normal return is always OK.
            return ret;
        }


        /******************************************************************************************/

    }
}
