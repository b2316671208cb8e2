using System;
using System.Runtime.InteropServices;
using MAWorks.Function.Common;

namespace MAWorks.Function.Model
{
	internal partial class CMA100
	{
		/// <summary>
		/// 軸定義の設定値
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_SETAXIS
		{
			/// <summary>
			/// 減速比：分子
			/// </summary>
			public UInt32 ReductRatioMolec;
			/// <summary>
			/// 減速比：分母
			/// </summary>
			public UInt32 ReductRatioDenom;
			/// <summary>
			/// ピッチ
			/// </summary>
			public UInt32 Pitch;
			/// <summary>
			/// 先頭イベント番号
			/// </summary>
			public UInt16 StartEventNo;
			/// <summary>
			/// イベント個数
			/// </summary>
			public UInt16 EventCount;
			/// <summary>
			/// ソフトリミット＋側
			/// </summary>
			public Int32 StrokePlus;
			/// <summary>
			/// ソフトリミット－側
			/// </summary>
			public Int32 StrokeMinus;
		}

		/// <summary>
		/// 軸定義の設定値(4軸分)
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_SETAXISs
		{
			/// <summary>
			/// 軸定義の設定値
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public __MARGST_SETAXIS[] SetAxis;
		}

		/// <summary>
		/// システム情報定義
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_SYSTEM
		{
			/// <summary>
			/// MA機種名
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public String MAModel;
			/// <summary>
			/// バージョン
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public UInt16[] MAVersion;
		}

		/// <summary>
		/// モーション転送用定義
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_TRANSFER
		{
			/// <summary>
			/// 公開変数
			/// </summary>
			public __MARGST_OUTPROG_PUB OutProg_Pub;
			/// <summary>
			/// 公開変数（軸）
			/// </summary>
			public __MARGST_OUTAXIS_PUBs OutAxis_Pubs;
			/// <summary>
			/// Ｗ変数
			/// </summary>
			public __MARGST_OUTPROG OutProg;
			/// <summary>
			/// 軸定義の設定値（軸）
			/// </summary>
			public __MARGST_SETAXISs SetAxes;
			/// <summary>
			/// Ｗ変数（軸）
			/// </summary>
			public __MARGST_OUTAXISs AxisFuncs;
			/// <summary>
			/// 汎用出力
			/// </summary>
			public __MARGST_CMDOUTs CmdOuts;
			/// <summary>
			/// 仮想I/O入力信号
			/// </summary>
			public __MARGST_CMDINs CmdIns;
			/// <summary>
			/// 伝送パラメータ
			/// </summary>
			public __MARGST_TRANSPARAM TransParam;
			/// <summary>
			/// 通信ポートパラメータ
			/// </summary>
			public __MARGST_CONNECTPORT ConnectParam;
			/// <summary>
			/// 論理ステーションパラメータ
			/// </summary>
			public __MARGST_LOGICALSTATION LogicalStation;
			/// <summary>
			/// 出力信号割り付け
			/// </summary>
			public __MARGST_OUTSIGNALASSIGN OutSignalAssign;
			/// <summary>
			/// 入力信号割り付け
			/// </summary>
			public __MARGST_INSIGNALASSIGN InSignalAssign;
			/// <summary>
			/// プロジェクト情報
			/// </summary>
			public __MARGST_PROJECT Project;
			/// <summary>
			/// イベント定義
			/// </summary>
			public __MARGST_EVENTAXDATAs EventAxDatas;
			/// <summary>
			/// イベント定義(出力)
			/// </summary>
			public __MARGST_EVENTOUTDATAs EventOutDatas;
			/// <summary>
			/// イベント定義(入力)
			/// </summary>
			public __MARGST_EVENTINDATAs EventInDatas;
		}

		/// <summary>
		/// 伝送パラメータ
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_TRANSPARAM
		{
			/// <summary>
			/// 自局IPアドレス
			/// </summary>
			public UInt32 myIP;
			/// <summary>
			/// サブネットマスク
			/// </summary>
			public UInt32 subnetMask;
			/// <summary>
			/// ゲートウェイIPアドレス
			/// </summary>
			public UInt32 gWIP;
		}

		/// <summary>
		/// 検証用定義
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct __MARGST_VERIFY
		{
			/// <summary>
			/// 公開変数
			/// </summary>
			public __MARGST_OUTPROG_PUB OutProg_Pub;
			/// <summary>
			/// 公開変数（軸）
			/// </summary>
			public __MARGST_OUTAXIS_PUBs OutAxis_Pubs;
			/// <summary>
			/// Ｗ変数
			/// </summary>
			public __MARGST_OUTPROG OutProg;
			/// <summary>
			/// 軸定義の設定値（軸）
			/// </summary>
			public __MARGST_SETAXISs SetAxes;
			/// <summary>
			/// Ｗ変数（軸）
			/// </summary>
			public __MARGST_OUTAXISs AxisFuncs;	
			/// <summary>
			/// 伝送パラメータ
			/// </summary>
			public __MARGST_TRANSPARAM TransParam;
			/// <summary>
			/// 通信ポートパラメータ
			/// </summary>
			public __MARGST_CONNECTPORT ConnectParam;
			/// <summary>
			/// 論理ステーションパラメータ
			/// </summary>
			public __MARGST_LOGICALSTATION LogicalStation;
			/// <summary>
			/// 出力信号割り付け
			/// </summary>
			public __MARGST_OUTSIGNALASSIGN OutSignalAssign;
			/// <summary>
			/// 入力信号割り付け
			/// </summary>
			public __MARGST_INSIGNALASSIGN InSignalAssign;
			/// <summary>
			/// イベント定義
			/// </summary>
			public __MARGST_EVENTAXDATAs EventAxDatas;
			/// <summary>
			/// イベント定義(出力)
			/// </summary>
			public __MARGST_EVENTOUTDATAs EventOutDatas;
			/// <summary>
			/// イベント定義(入力)
			/// </summary>
			public __MARGST_EVENTINDATAs EventInDatas;
		}

	}
}
