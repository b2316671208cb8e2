/*
 * Tests CCommon's velocity profile calculation, its acceleration and deceleration range checks,
 * time rounding and decimal parsing. The Plot helper calls GetVelocityPlotData with equal
 * acceleration and deceleration, asserts OK and returns the filled command. The failure tests call
 * CCommon directly, because it reports failure either by throwing or by returning an error code.
 */
using MAWorks.Data;
using MAWorks.Function.Common;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// 指令の速度プロファイルと、チャート編集が拠り所にする CCommon の判定
    /// (CServoUnitDef.DefaultCommandData, CommandEditDlg, 挿入・移動時刻の丸め)
    /// </summary>
    public class VelocityPlotTests
    {
        /// <summary>
        /// 速度プロファイルを求める
        /// </summary>
        private static CCommandData Plot(decimal in_Movement, AccelerationUnits in_Unit, decimal in_Acc, decimal in_AccTime)
        {
            CCommandData command = new CCommandData();
            // Start time 1 and speed 100 are fixed, so every time checked below is 1 plus the
            // motion's duration.
            Assert.Equal(MAWErrorCode.OK, CCommon.GetVelocityPlotData(1m, in_Movement, 100m, in_Unit, in_Acc, in_Acc, in_AccTime, in_AccTime, ref command));
            return command;
        }

        /// <summary>
        /// 移動量が足りれば台形(指令速度のまま)、足りなければ三角形で速度を補正する(時間指定・加速度指定)。
        /// 終了時刻は0.01秒に切り上げる
        /// </summary>
        [Fact]
        public void ProfileIsTrapezoidOrCorrectedTriangle()
        {
            CCommandData trapezoid = Plot(-100.5m, AccelerationUnits.sec, 0m, 0.1m);
            // Each ramp covers 0.5×100×0.1 = 5, leaving 90.5 to cruise in 0.905s, so deceleration
            // starts at 1+0.1+0.905 = 2.005 and the 2.105 end rounds up to 2.11. The movement
            // keeps its sign.
            Assert.Equal((100m, 1000m, 2.005m, 2.11m, -100.5m), (trapezoid.CorrectionSpeed, trapezoid.Acceleration, trapezoid.DecStartTime, trapezoid.EndTime, trapezoid.Movement));

            CCommandData triangleByTime = Plot(5m, AccelerationUnits.sec, 0m, 0.1m);
            // Two ramps need 10 but only 5 is given, so the speed halves to 50 and the
            // acceleration becomes 50/0.1 = 500.
            Assert.Equal((100m, 50m, 500m, 1.1m, 1.2m), (triangleByTime.SpeedReference, triangleByTime.CorrectionSpeed, triangleByTime.Acceleration, triangleByTime.DecStartTime, triangleByTime.EndTime));

            CCommandData triangleByAcc = Plot(5m, AccelerationUnits.CommandUnit_per_secX2, 1000m, 0m);
            // Peak speed is √(1000×5) ≈ 70.71, reached in about 0.07s, and 1 + 2×0.07 = 1.14.
            Assert.Equal((70.71m, 0.07m, 1.14m), (triangleByAcc.CorrectionSpeed, triangleByAcc.AccelerationTime, triangleByAcc.EndTime));
        }

        /// <summary>
        /// 移動量0は PARAM_ERR の例外、補正後の速度が0になる移動量は ERR_SPEED_CORRECT_FAIL、範囲外の加減速は PARAM_ERR
        /// </summary>
        [Fact]
        public void ProfileRefusesZeroMovementAndUncorrectableSpeed()
        {
            CCommandData command = new CCommandData();
            CMAException ex = Assert.Throws<CMAException>(() =>
                CCommon.GetVelocityPlotData(0m, 0m, 100m, AccelerationUnits.sec, 0, 0, 0.1m, 0.1m, ref command));
            Assert.Equal(MAWErrorCode.PARAM_ERR, ex.ErrorCode);

            // A tiny movement returns an error code instead of throwing, and the correction speed
            // is set to 0.
            Assert.Equal(MAWErrorCode.ERR_SPEED_CORRECT_FAIL,
                CCommon.GetVelocityPlotData(0m, 0.00001m, 100m, AccelerationUnits.sec, 0, 0, 0.1m, 0.1m, ref command));
            Assert.Equal(0m, command.CorrectionSpeed);

            // 加速度指定で加速時間が範囲(3600秒)を越える指令は PARAM_ERR、補正速度0で設定できない
            command = Plot(100m, AccelerationUnits.sec, 0m, 0.1m);
            // The preceding Plot leaves a nonzero CorrectionSpeed, so the zero asserted next shows
            // the failure reset it. Here 100/0.001 gives 100000s, beyond 3600.
            Assert.Equal(MAWErrorCode.PARAM_ERR,
                CCommon.GetVelocityPlotData(0m, 100m, 100m, AccelerationUnits.CommandUnit_per_secX2, 0.001m, 0.001m, 0, 0, ref command));
            Assert.Equal(0m, command.CorrectionSpeed);
        }

        /// <summary>
        /// 加減速: 時間0は最大加速度、範囲(加速度 0.001～2147483.647, 時間 0～3600秒)外は PARAM_ERR で0にする
        /// </summary>
        [Fact]
        public void AccelerationIsKeptInRange()
        {
            decimal acc = 0m, time = 0m;
            // A time of 0 gives the maximum acceleration.
            Assert.Equal(MAWErrorCode.OK, CCommon.GetAccInfo(100m, AccelerationUnits.sec, ref acc, ref time));
            Assert.Equal(CCommonDef.Servo_Acc_Max, acc);

            time = 0.00001m;
            // 100000/0.00001 exceeds the acceleration limit, so the acceleration is zeroed.
            Assert.Equal(MAWErrorCode.PARAM_ERR, CCommon.GetAccInfo(100000m, AccelerationUnits.sec, ref acc, ref time));
            Assert.Equal(0m, acc);

            acc = 0.001m;
            // 100/0.001 = 100000s exceeds 3600, so the time is zeroed instead.
            Assert.Equal(MAWErrorCode.PARAM_ERR, CCommon.GetDecInfo(100m, AccelerationUnits.CommandUnit_per_secX2, ref acc, ref time));
            Assert.Equal(0m, time);
        }

        /// <summary>
        /// 時刻は最も近い刻みに丸め(半分は0から遠い方、負の時刻も)、入力値は指定の小数桁を越える数字を受け付けない
        /// </summary>
        [Fact]
        public void TimesRoundToNearestStepAndInputKeepsDecimals()
        {
            // 1.235 rounds to 1.24, 0.35 at step 0.1 rounds to 0.4, -0.001 rounds to 0, and -0.009
            // rounds to -0.01.
            Assert.Equal(new[] { 1.23m, 1.24m, 0.4m, 2m, 0m, -0.01m },
                new[] { (1.234m, 0.01m), (1.235m, 0.01m), (0.35m, 0.1m), (2m, 0.01m), (-0.001m, 0.01m), (-0.009m, 0.01m) }
                    .Select(t => CCommon.GetNearbyNum(t.Item1, t.Item2)));

            decimal value;
            // A trailing zero past the allowed decimals is accepted.
            Assert.True(CCommon.TryParseDecimal("1.250", 2, out value));
            Assert.Equal(1.25m, value);
            // A nonzero third decimal is rejected.
            Assert.False(CCommon.TryParseDecimal("1.251", 2, out value));
            Assert.False(CCommon.TryParseDecimal("1,5x", 2, out value));
        }
    }
}
