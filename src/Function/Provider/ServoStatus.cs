namespace MAWorks.Function.Provider
{
    /// <summary>
    /// 軸状態(INAXIS.AxisStatus)のビット
    /// </summary>
    public enum ServoStatus : ushort
    {
        /// <summary>サーボON(SVON)</summary>
        SvOn = 0x0001,
        /// <summary>位置決め近傍(COIN)</summary>
        RefererenceAppro = 0x0002,
        /// <summary>原点位置決め完了</summary>
        HomeMoveDone = 0x0010,
    }

    /// <summary>
    /// 軸IOモニタ(INAXIS.AxisIoMon)のビット
    /// </summary>
    public enum ServoIo : ushort
    {
        /// <summary>正転側オーバートラベル(POT)</summary>
        PlusOverTravel = 0x0001,
        /// <summary>逆転側オーバートラベル(NOT)</summary>
        MinusOverTravel = 0x0002,
        /// <summary>原点復帰減速LS(DEC)</summary>
        DeceleLS = 0x0004,
    }
}
