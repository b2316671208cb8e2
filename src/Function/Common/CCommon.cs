/*
 * Static helpers shared across the application. They cover several areas: snapping decimals to a
 * grid interval, 2D geometry, converting between chart time and X pixels, formatting and parsing
 * decimals, looking up master data through the CFunctionManager singleton, and building servo
 * velocity profiles. The class holds no fields, so calls share no state. Geometry flows
 * SetPolylinePointsWithClips/SetPolygonPointsWithClips → ClipsShape → four CutOffShape passes →
 * GetDistance and GetIntersectionPoint. Motion data flows GetVelocityPlotData → GetAccDecInfo →
 * GetAccInfo then GetDecInfo, writing results into a CCommandData. Most helpers report bad input
 * through CMAException.ThrowMAException or hand caught exceptions to CMAException.ThrowException.
 * The acceleration helpers return an MAWErrorCode instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Data;

using MAWorks.Data;
using MAWorks.Resources;
using MAWorks.Function.Define;

using MAWorksProvider;
using System.Windows.Shapes;
using System.Windows.Media;

namespace MAWorks.Function.Common
{
    /// <summary>
    /// All members are static; nothing here keeps state between calls, so the methods can be called
    /// in any order.
    /// </summary>
    internal class CCommon
    {

        /// ---------------------------------------
        public static Decimal GetFirstNum(Decimal in_dcNum, Decimal in_dcInterval)
        {
            // Moves the number up to a multiple of the interval (positive interval assumed), i.e.
            // a ceiling on the interval grid. For example, with interval 5, 7 gives 5 - 2 + 7 =
            // 10. For -7, C# decimal % keeps the dividend's sign, so -7 % 5 = -2 and the result is
            // -7 - (-2) = -5, which is also upward.
            Decimal num = 0;

            // 切捨て、切り上げ計算

            if (0 == in_dcNum) {
                // Zero is answered before any modulo, so a zero number with a zero interval still
                // returns 0 instead of dividing by zero.
                num = 0;
                goto Label_End;
            }

            // An exact multiple is returned unchanged. A zero interval reaches this decimal % with
            // a non-zero number and raises DivideByZeroException, which this method does not
            // catch.
            if ((in_dcNum % in_dcInterval) == 0) {
                num = in_dcNum;
                goto Label_End;

            } else if (in_dcNum > 0) {
                // 切り上げ
                num = in_dcInterval - (in_dcNum % in_dcInterval) + in_dcNum;

            } else if (in_dcNum < 0) {
                // 切り捨て
                num = in_dcNum - (in_dcNum % in_dcInterval);
            }

            Label_End:;
            return num;
        } // GetFirstNum method end (default access)

        /// ---------------------------------------
        public static Decimal GetNearbyNum(Decimal in_dcNum, Decimal in_dcInterval)
        {
            // Rounds to the nearest multiple of the interval by reusing GetFirstNum. When the
            // lower multiple is wanted, it calls GetFirstNum on the number minus one interval,
            // whose ceiling is that lower multiple.
            Decimal num = 0;

            try {

                bool bIsUpper = false;

                // 切捨て、切り上げ計算
                //    0.5で切捨て
                if ((in_dcNum % in_dcInterval) == 0) {
                    bIsUpper = false;
                } else {
                    // True means "take the lower multiple". With interval 5: 6 has remainder 1 <
                    // 2.5 → true → 5; 8 has remainder 3 → false → 10; 7.5 has remainder 2.5, not <
                    // 2.5 → false → 10. For negatives, -8 has remainder -3 <= -2.5 → true → -10,
                    // and -7.5 → -10, so halves go away from zero.
                    bIsUpper = (in_dcNum > 0) ? ((in_dcNum % in_dcInterval) < (in_dcInterval / 2))
                                              : ((in_dcNum % in_dcInterval) <= -(in_dcInterval / 2));
                }

                if (bIsUpper == false) {
                    num = GetFirstNum(in_dcNum, in_dcInterval);
                } else {
                    // Example: 6 - 5 = 1, and GetFirstNum(1, 5) = 5; -8 - 5 = -13, and
                    // GetFirstNum(-13, 5) = -13 - (-3) = -10.
                    num = GetFirstNum(in_dcNum - in_dcInterval, in_dcInterval);
                }
            } catch(Exception ex) {
                // Any exception, including DivideByZeroException from a zero interval, goes to
                // CMAException.ThrowException; num is still 0 at that point.
                MAWorks.Function.Common.CMAException.ThrowException(ex);
            }

            return num;
        }

        #region グラフ関係

        /// -------------------------------------------
        /// <summary>
        /// 線分から点までの最小距離を求める
        /// </summary>
        /// <param name="in_Line">線分</param>
        /// <param name="in_Point">点</param>
        public static double GetDistance(Point[] in_Line, Point in_Point)
        {
            // NaN is the result whenever the distance cannot be computed, which happens when the
            // two line points coincide. Callers compare against a tolerance, and any comparison
            // with NaN is false.
            double ret = double.NaN;

            try {
                // パラメータチェック
                if ((in_Line == null) || (in_Line.Length != 2)) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 線分に垂直な直線を以下のように定義する
                //    A : (in_Line[0].Y - in_Line[1].Y)
                //    B : (in_Line[1].X - in_Line[0].X)
                //    C : -(B) * in_Line[0].Y - (A) * in_Line[0].X
                double dbA = in_Line[0].Y - in_Line[1].Y;
                // A, B and C describe the infinite line A·x + B·y + C = 0 through both points.
                // Substituting either endpoint gives 0. The distance is therefore to that whole
                // line, not clamped to the segment's ends.
                double dbB = in_Line[1].X - in_Line[0].X;
                double dbC = (-dbB) * in_Line[0].Y + (-dbA) * in_Line[0].X;

                // 直線の係数が「0」だった場合は、処理しない
                double dbCo = Math.Sqrt(dbA * dbA + dbB * dbB);
                // Both points equal make A = B = 0. The normalising length would then be zero, so
                // the method leaves ret as NaN.
                if (dbCo == 0) {
                    goto Label_End;
                }

                // 直線との距離を求める
                double dbD = (dbA * in_Point.X + dbB * in_Point.Y + dbC) / dbCo;
                // Example: a line from (0,0) to (0,10) gives A = -10, B = 0, C = 0, length 10. The
                // point (3,5) yields (-30)/10 = -3, and the absolute value 3 is returned.
                ret = Math.Abs(dbD);

            } catch (Exception ex) {
                CMAException.ThrowException(ex);
            }

        Label_End:;

            return ret;
        }

        /// -------------------------------------------
        /// <summary>
        /// 2つの線分の交点を求める
        /// </summary>
        /// <param name="in_Line1">線分1</param>
        /// <param name="in_Line2">線分2</param>
        public static Point? GetIntersectionPoint(Point[] in_Line1, Point[] in_Line2)
        {
            // Returns the crossing point of two segments, or null. null covers parallel or
            // collinear segments, even overlapping ones, and lines that cross outside either
            // segment.
            Point? ret = null;
            double dbCo = 0;

            try {
                // パラメータチェック
                if ((in_Line1 == null) || (in_Line1.Length != 2) ||
                     (in_Line2 == null) || (in_Line2.Length != 2)) {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                //	(x2 - x1) * (u4 - u3) - (y2 - y1) * (x4 - x3)
                dbCo = (in_Line1[1].X - in_Line1[0].X) * (in_Line2[1].Y - in_Line2[0].Y) -
                       (in_Line1[1].Y - in_Line1[0].Y) * (in_Line2[1].X - in_Line2[0].X);

                // A zero cross-product of the two direction vectors means the segments are
                // parallel or collinear, so no single crossing point exists.
                if (dbCo == 0) {
                    goto Label_End;
                }

                // (v1 - u3) * (x4 - x3) - (x1 - x3) * (u4 - u3)
                double dbP1 = (in_Line1[0].Y - in_Line2[0].Y) * (in_Line2[1].X - in_Line2[0].X) -
                              (in_Line1[0].X - in_Line2[0].X) * (in_Line2[1].Y - in_Line2[0].Y);
                // dbP1 becomes the fraction along segment 1 where the lines cross (0 at its first
                // point, 1 at its second). dbP2, computed the same way, is the fraction along
                // segment 2.
                dbP1 /= dbCo;

                // （v1 - u3) * (x2 - x1) - (x1 - x3) * (v2 - v1)
                double dbP2 = (in_Line1[0].Y - in_Line2[0].Y) * (in_Line1[1].X - in_Line1[0].X) -
                              (in_Line1[0].X - in_Line2[0].X) * (in_Line1[1].Y - in_Line1[0].Y);

                dbP2 /= dbCo;

                // The bounds are inclusive, so a crossing exactly at an endpoint of either segment
                // still counts. CutOffShape relies on this when a cut passes through a shape's
                // extreme point.
                if (dbP1 < 0 || dbP1 > 1 || dbP2 < 0 || dbP2 > 1) {
                    goto Label_End;
                }
                // Example: (0,0)-(10,0) against (5,-5)-(5,5) gives a denominator of 100 and both
                // fractions 50/100 = 0.5. The point is 0 + 0.5·10 = 5 on X, giving (5,0).
                ret = new Point(in_Line1[0].X + dbP1 * (in_Line1[1].X - in_Line1[0].X), in_Line1[0].Y + dbP1 * (in_Line1[1].Y - in_Line1[0].Y));

            } catch (Exception ex) {
                // 例外発生
                CMAException.ThrowException(ex);
            }

        Label_End:;

            return ret;
        }

        /// ----------------------------------------------------
        /// <summary>
        /// 図形指定場所で分割して、切り取る図形を返す
        /// </summary>
        /// <param name="in_Shape">図形</param>
        /// <param name="in_bPolygon">図形が多角形か？（trueだったら、最初と最後を線で繋げる）</param>
        /// <param name="in_Direction">方向</param>
        /// <param name="in_dbCutCoordinates">切り取る座標</param>
        /// <param name="in_dbTolerance">許容値（指定なしなら、0.001）ピックの誤差まで近づいたら同じ点と見なす</param>
        /// <returns>切り取った側の図形</returns>
        public static List<Point> CutOffShape(List<Point> in_Shape, bool in_bPolygon, CutDirection in_Direction,
                                              double in_dbCutCoordinates, double in_dbTolerance = 0.001)
        {
            // 指定の座標の座標点を作成する
            Func<CutDirection, bool> IS_DIRECTTION_VERTICAL = (CutDirection D) => {
                // Left and Right cut along a vertical line x = cut coordinate. Top and Bottom cut
                // along a horizontal line y = cut coordinate.
                return (D == CutDirection.Left || D == CutDirection.Right);
            };

            Func<double, double, Point> CREATE_POINT = (double P1, double P2) => {
                // P1 is the cut coordinate and P2 the position along the cut line. A vertical cut
                // builds (cut, P2); a horizontal cut builds (P2, cut).
                return (IS_DIRECTTION_VERTICAL(in_Direction) ? new Point(P1, P2) : new Point(P2, P1));
            };

            // ある座標の座標点の一つの座標を上塗りして、新座標を作成する
            Func<Point, double, Point> CREATE_POINT_OVERWRITE = (Point P, double C) => {
                // Replaces only the coordinate across the cut line, leaving the coordinate along
                // the line untouched. This places a point exactly on the line.
                return (IS_DIRECTTION_VERTICAL(in_Direction) ? new Point(C, P.Y) : new Point(P.X, C));
            };

            // ある座標の座標点の取り扱う方向の座標を取得する
            Func<Point, double> GET_COORDINATES = (Point P) => {
                // Reads the coordinate that is compared with the cut value: X for a vertical cut,
                // Y for a horizontal one.
                return (IS_DIRECTTION_VERTICAL(in_Direction) ? P.X : P.Y);
            };

            List<Point> retPoints = null;
            double __dbMinValue = 0;
            double __dbMaxValue = 0;
            Point[] __Line = new Point[2];

            try
            {
                // パラメータチェック
                if (in_Shape == null || in_dbTolerance < 0)
                {
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 図形を作成
                retPoints = new List<Point>();
                // The points are copied into a new list, so the caller's list is never modified.
                // Points are inserted, snapped and removed only in this copy.
                retPoints.AddRange(in_Shape);

                // 図形の取り扱う方向の最大・最少を取得
                for (int i = 0; i < retPoints.Count; i++)
                {
                    Point p = retPoints[i];
                    // Collects the shape's extent along the cut line: Y for a vertical cut, X for
                    // a horizontal one. The cut segment built below spans this range, so every
                    // edge crossing lies on it.
                    double val = IS_DIRECTTION_VERTICAL(in_Direction) ? p.Y : p.X;

                    if (i == 0)
                    {
                        __dbMaxValue = __dbMinValue = val;
                    }
                    else
                    {
                        if (__dbMinValue > val)
                        {
                            __dbMinValue = val;
                        }
                        else if (__dbMaxValue < val)
                        {
                            __dbMaxValue = val;
                        }
                    }
                }

                if (__dbMinValue == __dbMaxValue)
                {
                    // A shape with no extent along the cut line would give a zero-length cut
                    // segment. GetDistance would then return NaN and every intersection test would
                    // report parallel, so the segment is stretched by one unit.
                    __dbMaxValue++;
                }

                // 計算する2点を作成
                // （X座標を固定して、Y座標でMINとMAXを作成）
                __Line[0] = CREATE_POINT(in_dbCutCoordinates, __dbMinValue);
                // Builds the cut segment. For example, a vertical cut at x = 5 over a shape
                // spanning Y from 2 to 8 gives (5,2)-(5,8).
                __Line[1] = CREATE_POINT(in_dbCutCoordinates, __dbMaxValue);

                // 切り取り側を特定して分割させる
                for (int i = 0; i < retPoints.Count; i++)
                {
                    int nextIndex = 0;
                    double dbDistance = 0;
                    Point[] Line = new Point[2];

                    // 座標と直線の距離が「0」だったら、座標の位置を移動させる
                    if (true)
                    {
                        // A point closer to the cut line than the tolerance is moved exactly onto
                        // it. The exact-equality test below then treats it as lying on the line,
                        // and no near-duplicate crossing point is inserted beside it.
                        double db = GetDistance(__Line, retPoints[i]);
                        dbDistance = db;

                        if (db != Double.NaN && dbDistance < in_dbTolerance)
                        {
                            retPoints[i] = CREATE_POINT_OVERWRITE(retPoints[i], in_dbCutCoordinates);
                        }
                    }

                    // 図形点が一つなら、切り取る範囲が存在しないので処理しない
                    if (retPoints.Count <= 1)
                    {
                        // With one point (or none) there is no edge to split. An empty shape never
                        // enters this loop and comes back empty.
                        break;
                    }

                    // 次の座標を特定
                    if (i < retPoints.Count - 1)
                    {
                        nextIndex = (i + 1);
                    }
                    else
                    {
                        // 図形が多角形以外だったら処理する必要なし
                        if (in_bPolygon == false)
                        {
                            // An open polyline has no edge from its last point back to its first,
                            // so splitting stops. A polygon continues with its closing edge, using
                            // index 0 as the next point.
                            break;
                        }

                        // 多角形だったら最後の図形と最初の図形の間の計算する分割線を作る
                        nextIndex = 0;
                    }

                    // 次の座標と直線の距離が「0」だったら、座標を移動させる
                    if (true)
                    {
                        double db = GetDistance(__Line, retPoints[nextIndex]);
                        dbDistance = db;

                        if (db != Double.NaN && dbDistance < in_dbTolerance)
                        {
                            // The edge's far end is snapped as well. Because it is written back to
                            // the list, that point is already on the line when it becomes the
                            // current point in the next pass.
                            retPoints[nextIndex] = CREATE_POINT_OVERWRITE(retPoints[nextIndex], in_dbCutCoordinates);
                        }
                    }

                    // 分割線を作成する
                    Line[0] = retPoints[i];
                    Line[1] = retPoints[nextIndex];

                    // 現在座標が計算で指定する座標が違かったら、処理する
                    if (GET_COORDINATES(retPoints[i]) != in_dbCutCoordinates &&
                        GET_COORDINATES(retPoints[nextIndex]) != in_dbCutCoordinates)
                    {
                        // 計算する2点と分割線の交点を計算する
                        Point? p = GetIntersectionPoint(Line, __Line);

                        // 交点を挿入する
                        if (p != null)
                        {
                            // The crossing comes from floating-point arithmetic, so its coordinate
                            // across the line is set exactly to the cut value. This lets the
                            // removal step keep it, since only values strictly beyond the cut are
                            // dropped.
                            p = CREATE_POINT_OVERWRITE(p.Value, in_dbCutCoordinates);
                            // The crossing is inserted between the edge's two points. i is then
                            // advanced onto it, so the loop next handles the original far point.
                            // The half-edge from the inserted point needs no test because one of
                            // its ends is already on the line. For the polygon's closing edge, i +
                            // 1 is the list's end, so the point is appended.
                            retPoints.Insert((i + 1), p.Value);
                            i++;
                        }
                    }
                }

                // 指定部分の図形を切り取って、他は切る
                for (int i = (retPoints.Count - 1); i >= 0; i--)
                {
                    // Iterating backwards keeps the indexes of points not yet visited valid while
                    // RemoveAt shifts the tail.
                    bool bIsRemove = false;
                    Point ptCo = retPoints[i];

                    switch (in_Direction)
                    {
                        case CutDirection.Left:     // 左がわ（計算上の座標が右）の場合
                            // Each case removes the side named by the direction and keeps points
                            // exactly on the line. Left drops x < cut, Right drops x > cut, Top
                            // drops y < cut, Bottom drops y > cut.
                            bIsRemove = (in_dbCutCoordinates > ptCo.X) ? true : false;
                            break;

                        case CutDirection.Right:    // 右がわ（計算上の座標が左）の場合
                            bIsRemove = (in_dbCutCoordinates < ptCo.X) ? true : false;
                            break;

                        case CutDirection.Top:      // 上がわ（計算上の座標が下）の場合
                            bIsRemove = (in_dbCutCoordinates > ptCo.Y) ? true : false;
                            break;

                        case CutDirection.Bottom:   // 下がわ（計算上の座標が上）の場合
                            bIsRemove = (in_dbCutCoordinates < ptCo.Y) ? true : false;
                            break;
                    }

                    // 切り取り対象になる場合は、削除する
                    if (bIsRemove)
                    {
                        retPoints.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions here propagate to the caller as they are, unlike the other helpers,
                // which pass them to CMAException.ThrowException.
                throw ex;
            }

            return retPoints;
        }

        /// ----------------------------------------------------
        /// <summary>
        /// 指定した図形を指定範囲で切り取りする（切り取った後の図形を返す）
        /// </summary>
        /// <param name="in_Shape">図形</param>
        /// <param name="in_bPolygon">図形が多角形か？（trueだったら、最初と最後を線で繋げる）</param>
        /// <param name="in_rctClipsArea">クリップ範囲</param>
        /// <returns>
        /// 切り取りした後の図形
        /// 切り取り後で図形がなかったら、空のリストを返す
        /// </returns>
        public static List<Point> ClipsShape(List<Point> in_Shape, bool in_bPolygon, Rect in_rctClipsArea)
        {
            // Clips a shape to a rectangle by cutting away, in turn, everything left of, right of,
            // above and below it. Each cut works on the previous cut's output. A shape lying
            // wholly outside ends up as an empty list.
            List<Point> retPoints = null;

            try
            {
                // パラメータチェック
                if (in_Shape == null || in_Shape.Count <= 1)
                {
                    // At least two points are required, so a single point or an empty list is
                    // reported as PARAM_ERR.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                if (in_rctClipsArea.Height <= 0 || in_rctClipsArea.Width <= 0)
                {
                    // A zero or negative width or height is reported as PARAM_ERR before any
                    // cutting.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // 図形をコピーする
                retPoints = new List<Point>();
                retPoints.AddRange(in_Shape);

                // X座標の始点基準に対して、左側の図形を切り取り
                retPoints = CutOffShape(retPoints, in_bPolygon, CutDirection.Left, in_rctClipsArea.Left);

                // X座標の終点基準に対して、右側の図形を切り取り
                retPoints = CutOffShape(retPoints, in_bPolygon, CutDirection.Right, in_rctClipsArea.Right);

                // Y座標の始点基準に対して、上側の図形を切り取り
                retPoints = CutOffShape(retPoints, in_bPolygon, CutDirection.Top, in_rctClipsArea.Top);

                // Y座標の終点基準に対して、下側の図形を切り取り
                retPoints = CutOffShape(retPoints, in_bPolygon, CutDirection.Bottom, in_rctClipsArea.Bottom);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            // Example: the polyline (0,5)-(20,5) clipped to Rect(5,0,10,10). The Left cut inserts
            // (5,5) and drops (0,5). The Right cut inserts (15,5) and drops (20,5). The Top cut (y
            // = 0) and Bottom cut (y = 10) change nothing. The result is (5,5)-(15,5).
            return retPoints;
        }

        /// ----------------------------------------------------
        /// <summary>
        /// 時間軸をX軸座標に変換する
        /// </summary>
        /// <param name="in_chartConf">水平オーバービュー情報</param>
        /// <param name="in_dcTargetTime">X軸座標に変換する時間</param>
        /// <returns>X座標</returns>
        public static double TimeToXPositionOnChart(ChartConfigInfo in_chartConf, Decimal in_dcTargetTime)
        {
            // Converts a chart time to an X offset from the view start time. The offset is the
            // number of elapsed ticks times the pixels per tick. Example with ms_100 (tick 0.01):
            // start 1.00 and target 1.05 give 5 ticks, so X = 5 × Chart_ScaleInterval_Pixel ×
            // ViewScale. Times before the start give negative X.
            double retPosX = 0;

            // Pixels per tick: the chart's base interval width multiplied by the current zoom.
            double dbTempScale = (Double)(CCommonDef.Chart_ScaleInterval_Pixel * in_chartConf.ViewScale);

            Decimal dcTimeScale = 0;
            switch (in_chartConf.TimeScale)
            {
                case TimeScales.ms_10:
                    // Tick length per scale: ms_10 → 0.001, ms_100 → 0.01, sec_1 → 0.1. The same
                    // table appears in XPositionToTimeOnChart and CalViewScale and must stay in
                    // step with them.
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 3);
                    break;

                case TimeScales.ms_100:
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 2);
                    break;

                case TimeScales.sec_1:
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 1);
                    break;

                default:
                    // Any other TimeScales value is reported as PARAM_ERR.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    break;
            }

            // 表示開始時間から指定した時間までに進んだ時間を取得する
            decimal dcTimeDiff = in_dcTargetTime - in_chartConf.ViewStartTime;

            // 進んだ距離を計算する
            retPosX = (double)(dcTimeDiff / dcTimeScale) * dbTempScale;

            return retPosX;
        } // TimeToXPositionOnChart method end


        /// ----------------------------------------------------
        /// <summary>
        /// X軸座標を時間軸に変換する
        /// </summary>
        /// <param name="in_chartConf">グラフ情報</param>
        /// <param name="in_dbXPosition">時間軸に変換するX座標</param>
        /// <returns>時間</returns>
        public static Decimal XPositionToTimeOnChart(ChartConfigInfo in_chartConf, double in_dbXPosition)
        {
            // Inverse of TimeToXPositionOnChart: time = X ÷ pixels-per-tick × tick + view start. A
            // round trip through both methods returns the original time, apart from double
            // rounding.
            Decimal retTime = 0;
            // A zero scale makes the double division below produce infinity or NaN. The explicit
            // decimal conversion then throws OverflowException, which nothing in this method
            // catches.
            double dbTempScale = (Double)(CCommonDef.Chart_ScaleInterval_Pixel * in_chartConf.ViewScale);

            Decimal dcTimeScale = 0;
            switch (in_chartConf.TimeScale)
            {
                case TimeScales.ms_10:
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 3);
                    break;

                case TimeScales.ms_100:
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 2);
                    break;

                case TimeScales.sec_1:
                    dcTimeScale = 1 / (Decimal)Math.Pow(10, 1);
                    break;

                default:
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    break;
            }

            // 指定したX座標の最小単位１～0.1ms×移動距離（X座標）
            Decimal dcTimeDiff = (Decimal)(in_dbXPosition / dbTempScale);

            // 表示開始時間＋指定した時間を算出する
            retTime = (dcTimeDiff * dcTimeScale) + in_chartConf.ViewStartTime;

            return retTime;
        }


        /// ----------------------------------------------------
        /// <summary>
        /// 表示倍率計算
        /// </summary>
        /// <param name="in_TimeScale">資料単位</param>
        /// <param name="in_dbPixel">資料の表示幅（Pixel）</param>
        /// <param name="in_dcTime">表示時間</param>
        public static Decimal CalViewScale(TimeScales in_TimeScale, double in_dbPixel, Decimal in_dcTime)
        {
            // Computes the ViewScale that makes in_dcTime span in_dbPixel pixels under
            // TimeToXPositionOnChart. It divides the pixel width by the number of ticks in that
            // time, then by the base interval width. Example with ms_100: 1000 px over time 2 is
            // 200 ticks, so 5 px per tick; the result is 5 ÷ Chart_ScaleInterval_Pixel.
            Decimal retScale = 0;
            double dbTick = 0;

            // ミリ秒単位を変換する
            switch (in_TimeScale)
            {
                case TimeScales.ms_10:
                    dbTick = 0.001;
                    break;

                case TimeScales.ms_100:
                    dbTick = 0.01;
                    break;

                case TimeScales.sec_1:
                    dbTick = 0.1;
                    break;

                default:
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    break;
            }

            // 表示時間が０の場合は、既定の表示時間にする
            if (in_dcTime == 0)
            {
                // A zero time would divide by zero in the formula below, so it is replaced with
                // 0.01.
                in_dcTime = 1 / (Decimal)Math.Pow(10, 2);
            }

            // 倍率計算（十分割のPixel幅を、資料の表示幅/時間で処理する）
            retScale = ((Decimal)in_dbPixel / (in_dcTime / (Decimal)dbTick)) / (Decimal)CCommonDef.Chart_ScaleInterval_Pixel;

            return retScale;
        } // CalViewScale method end


        #endregion


        /// ----------------------------------------------------
        /// <summary>
        /// 10進数を指定小数点フォーマットに変換する
        /// (例) Format = 0.000 => 124.12355 => 124.123
        /// </summary>
        /// <param name="in_value">10進数</param>
        /// <param name="in_unDecimals">小数桁</param>
        public static string DecimalToString(Decimal in_value, UInt32 in_unDecimals)
        {
            // Builds a custom format string with one "0" per decimal place: 3 gives "0.000", and 0
            // gives "0", which prints only the integer part.
            string strRet = "";

            // 表示フォーマット作成 
            string strDecFmt = "0";

            // 小数枠が存在する場合は、
            if (in_unDecimals > 0)
            {
                strDecFmt += ".";
                for (uint idx = 0; idx < in_unDecimals; ++idx)
                {
                    strDecFmt += "0";
                }
            }

            // Custom formats round surplus digits rather than cutting them, for example 1.2367
            // with 2 decimals gives "1.24". The decimal separator follows the current culture.
            strRet = in_value.ToString(strDecFmt);

            return strRet;
        } // DecimalToString method end


        /// ----------------------------------------------------
        /// <summary>
        /// 10進数に変換する
        /// </summary>
        /// <param name="in_strValue">値</param>
        /// <param name="in_unDecimals">小数桁</param>
        /// <param name="out_dcValue">変換した値</param>
        public static bool TryParseDecimal(
            string in_strValue, UInt32 in_unDecimals, out Decimal out_dcValue)
        {
            // Succeeds only when the text parses as a decimal and carries no significant digits
            // beyond in_unDecimals. On any failure it returns false with out_dcValue left at 0,
            // and exceptions are swallowed.
            bool bRet = false;

            out_dcValue = 0;

            try
            {
                // 数値に変換できなかったら、返す
                Decimal dcValue;
                // Decimal.TryParse follows the current culture, and a null string simply fails
                // here.
                if (!Decimal.TryParse(in_strValue, out dcValue))
                {
                    goto Label_End;
                }

                // 四捨五入して調べる
                if (Decimal.Round(dcValue, (int)in_unDecimals) != dcValue)
                {
                    // A value that changes when rounded has too many significant decimals: "1.25"
                    // with 1 decimal rounds to 1.2 and is refused. A decimal count above 28 makes
                    // Decimal.Round throw, which the empty catch turns into false.
                    goto Label_End;
                }

                // TryParse は小数部もチェックしてくれないようなので、自前でチェックする
                // この時点で整数部のチェックは行われているので、ここでは小数部のみ見る
                string[] arryList = in_strValue.Split('.');
                // This check reads the text itself and looks only after a '.'. Trailing zeros
                // pass, so "1.2000" with 1 decimal is accepted ("000" trims to empty), while any
                // non-zero digit past the allowed places is refused.
                if (arryList.Length >= 2 &&
                    arryList[1].Length > in_unDecimals)
                {
                    // 小数部の長さに指定値より大きな箇所があれば、
                    // ０以外の数値の存在をチェックする
                    string strTmp = arryList[1].Substring((int)in_unDecimals);
                    if (strTmp.TrimStart(new char[] { '0' }).Length > 0)
                    {
                        // ０以外の数値が存在している場合はエラー
                        goto Label_End;
                    }
                }

                // 問題なければ出力用に保存
                out_dcValue = dcValue;
                // On success the parsed value is returned unchanged, so its scale, such as 1.2000,
                // is kept.
                bRet = true;
            }
            catch (Exception)
            {
            }

        Label_End:;
            return bRet;
        } // TryParseDecimal method end


        // 指令単位を表示用文字列に変換
        public static String GetCommandUnitString(CommandUnits in_CommandUnit)
        {
            // Maps each unit to its resource string. Any value other than mm, degree and round
            // yields an empty string.
            String strCmdUnit = "";

            switch (in_CommandUnit)
            {
                case CommandUnits.mm:
                    strCmdUnit = MAWorks.Resources.YeResource.GetString("UNIT_MM");
                    break;

                case CommandUnits.degree:
                    strCmdUnit = MAWorks.Resources.YeResource.GetString("UNIT_DEGREE");
                    break;

                case CommandUnits.round:
                    strCmdUnit = MAWorks.Resources.YeResource.GetString("UNIT_ROUND");
                    break;
            }

            return strCmdUnit;
        } // GetCommandUnitString method end

        #region Export

        /// ----------------------------------------------------
        /// <summary>
        /// エクスポート用文字列に変換する
        /// </summary>
        /// <param name="in_StringItem">文字列の項目</param>
        /// <returns>変換した文字列</returns>
        public static string ExportStringItem(string in_StringItem)
        {
            // Quotes a field for CSV-style export: each " is doubled and the result is wrapped in
            // quotes, so a"b becomes "a""b". The argument must not be null, since Replace is
            // called on it directly.
            string Ret = in_StringItem;

            // "→""に変換する
            Ret = Ret.Replace("\"", "\"\"");

            // 前後に"をつける
            Ret = "\"" + Ret + "\"";

            return Ret;
        } // ExportStringItem method end

        #endregion


        /// ----------------------------------------------------
        /// <summary>
        /// 与えられたユニットの最大駆動対象軸数を取得します
        /// </summary>
        /// <param name="in_UnitType">ユニット種類</param>
        /// <returns>最大駆動対象軸数</returns>
        public static uint GetMaxDriveNum(UnitTypes in_UnitType)
        {
            // Reads the per-unit event maximum from the first row of the controller master table.
            // Unit types other than servo, input and output return 0.
            uint uiMaxNum = 0;
            DataTable tabMaster = null;

            try
            {
                tabMaster = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.Controller, null);
                // A missing or empty controller table is reported as ERR_INVALID_PRJFILE, through
                // the same catch as other errors.
                if (tabMaster == null || 0 >= tabMaster.Rows.Count)
                {
                    CMAException.ThrowMAException(MAWErrorCode.ERR_INVALID_PRJFILE);
                }

                // 取得する最大駆動対象軸数
                switch (in_UnitType)
                {
                    case UnitTypes.ServoUnit:
                        // The cast unboxes, so the column must hold a UInt32. Any other stored
                        // type raises InvalidCastException, which is passed to
                        // CMAException.ThrowException.
                        uiMaxNum = (uint)tabMaster.Rows[0]["ServoEventMax"];
                        break;

                    case UnitTypes.InputUnit:
                        uiMaxNum = (uint)tabMaster.Rows[0]["InputEventMax"];
                        break;

                    case UnitTypes.OutputUnit:
                        uiMaxNum = (uint)tabMaster.Rows[0]["OutputEventMax"];
                        break;

                    default:
                        // Do Nothing.
                        break;
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return uiMaxNum;
        }

        /// ----------------------------------------------------
        /// <summary>
        /// システム信号IDを与えてシステム信号表示名称を取得
        /// </summary>
        /// <param name="in_SignalID">システム信号ID</param>
        /// <param name="in_AxisStationNo">軸局番(サーボ信号の場合に使用)</param>
        /// <returns>システム信号表示名称</returns>
        public static string GetDisplayStringBySystemSignal(string in_SignalID, int in_AxisStationNo = 0)
        {
            // Looks the ID up in the system-signal master ("Display" column) first, then falls
            // back to the servo-signal master ("DisplayBase" column). When the ID is in neither,
            // the result is an empty string.
            string retDispString = "";
            string strDisplayItem = "Display";

            try
            {
                DataTable tabSignal;
                tabSignal = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.SystemSignal,
                    new List<string>() { in_SignalID });

                if (tabSignal == null || 0 >= tabSignal.Rows.Count)
                {
                    // システム信号のマスタ情報が無い場合はサーボ信号の基本部分をチェックする
                    strDisplayItem = "DisplayBase";
                    // The column name is switched before the second query, because the servo table
                    // is read through "DisplayBase".
                    tabSignal = CFunctionManager.GetInstance().QueryMasterData(MasterQueryId.ServoSignal,
                        new List<string>() { in_SignalID });

                    // サーボ信号のマスタ情報にもない場合は空文字を返す
                    if (tabSignal == null || 0 >= tabSignal.Rows.Count)
                    {
                        goto Label_End;
                    }
                }

                // A DBNull or non-string cell becomes null through the as-cast and is turned into
                // an empty string below. In that case no station number is appended.
                retDispString = tabSignal.Rows[0][strDisplayItem] as string;

                if (null == retDispString)
                {
                    retDispString = "";
                }
                else
                {
                    // サーボ信号などの場合は局番号を足して表示する
                    if (0 < in_AxisStationNo)
                    {
                        // A positive station number is appended with the SIGNALBIND_AXIS_FORMAT
                        // resource, whichever table supplied the name. Zero or negative numbers
                        // leave the name unchanged.
                        retDispString += String.Format(
                                    MAWorks.Resources.YeResource.GetString("SIGNALBIND_AXIS_FORMAT"),
                                    in_AxisStationNo);
                    }
                }

            Label_End:;
            }
            catch (Exception ex)
            {
                //例外発生
                CMAException.ThrowException(ex);
            }

            return retDispString;
        }


        /// ----------------------------------------------------
        /// <summary>
        /// 軸速度(mm/s)から加速度(m/s2)と加減速時間(s)を求める
        /// </summary>
        /// <param name="in_Speed">軸速度(mm/s)</param>
        /// <param name="in_Unit">選択された項目</param>
        /// <param name="io_Accel">加減速度(m/s2)</param>
        /// <param name="io_AccelTime">加減速時間(s)</param>
        /// <returns>処理結果(成功：0、敗北：0以外)</returns>
        public static MAWErrorCode GetAccInfo(Decimal in_Speed,
                                              AccelerationUnits in_Unit,
                                              ref Decimal io_Accel,
                                              ref Decimal io_AccelTime)
        {
            // Derives acceleration and time from each other using speed: acceleration = speed ÷
            // time, and time = speed ÷ acceleration. The input named by in_Unit is kept and only
            // the other ref value is overwritten. A zero speed returns PARAM_ERR with both values
            // untouched.
            MAWErrorCode RetErrorCode = MAWErrorCode.OK;

            // 軸速度(mm/s)、加減速度(m/s2)、加減速時間(s)

            try
            {
                // パラメータチェック
                if (0 == in_Speed)
                {
                    RetErrorCode = MAWErrorCode.PARAM_ERR;
                }
                else if (AccelerationUnits.sec == in_Unit)
                {
                    // 指定モードが[時間]の場合
                    if (0 == io_AccelTime)
                    {
                        // A zero acceleration time would divide by zero, so the acceleration is
                        // set to the allowed maximum instead.
                        io_Accel = CCommonDef.Servo_Acc_Max;
                    }
                    else
                    {
                        // 加減速度 (m/s2） = 軸速度 (mm/s) / 加減速時間 (s)/1000
                        io_Accel = in_Speed / io_AccelTime;
                    }

                    // 加減速度(m/s2)が有効範囲外
                    if (io_Accel < CCommonDef.Servo_Acc_Min || io_Accel > CCommonDef.Servo_Acc_Max)
                    {
                        // An out-of-range result is zeroed and reported as PARAM_ERR; the time
                        // value is left as given.
                        io_Accel = 0;
                        RetErrorCode = MAWErrorCode.PARAM_ERR;
                    }
                    else
                    {
                        // 小数第3位を切捨
                        UInt32 uiValue = (UInt32)(io_Accel * 1000);
                        // The UInt32 cast truncates toward zero after scaling by 1000, keeping
                        // three decimals: 1.23456 → 1234 → 1.234.
                        io_Accel = (Decimal)uiValue / 1000;
                    }
                }
                else
                {
                    // 指定モードが[加速度]の場合

                    if (0 == io_Accel)
                    {
                        // A zero acceleration gives time 0 instead of dividing by zero. That 0
                        // still goes through the range check below.
                        io_AccelTime = 0;
                    }
                    else
                    {
                        // 加減速時間 (s) = 軸速度(mm/s) / 加減速度(m/s2)*1000
                        io_AccelTime = in_Speed / io_Accel;
                    }

                    // 加減速時間(s)が有効範囲外
                    if (io_AccelTime < CCommonDef.Servo_AccTime_Min || io_AccelTime > CCommonDef.Servo_AccTime_Max)
                    {
                        // An out-of-range time is zeroed and reported as PARAM_ERR; the
                        // acceleration is left as given.
                        io_AccelTime = 0;
                        RetErrorCode = MAWErrorCode.PARAM_ERR;
                    }
                    else
                    {
                        // 小数第2位を切捨
                        UInt32 uiValue = (UInt32)(io_AccelTime * 100);
                        // Scaling by 100 and truncating keeps two decimals: 0.337 → 33 → 0.33.
                        io_AccelTime = (Decimal)uiValue / 100;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return RetErrorCode;
        } // GetAccInfo method end

        /// ----------------------------------------------------
        /// <summary>
        /// 軸速度(mm/s)から減速度(m/s2)と減速時間(s)を求める
        /// </summary>
        /// <param name="in_Speed">軸速度(mm/s)</param>
        /// <param name="in_Unit">選択された項目</param>
        /// <param name="io_Decel">加減速度(m/s2)</param>
        /// <param name="io_DecelTime">加減速時間(s)</param>
        /// <returns>処理結果(成功：0、敗北：0以外)</returns>
        public static MAWErrorCode GetDecInfo(Decimal in_Speed,
                                              AccelerationUnits in_Unit,
                                              ref Decimal io_Decel,
                                              ref Decimal io_DecelTime)
        {
            // Same rules as GetAccInfo, applied to deceleration and using the Servo_Dec* limits.
            // Zero time gives Servo_Dec_Max, results are truncated to three or two decimals, and
            // any out-of-range value is zeroed with PARAM_ERR.
            MAWErrorCode RetErrorCode = MAWErrorCode.OK;

            try
            {
                // パラメータチェック
                if (0 == in_Speed)
                {
                    RetErrorCode = MAWErrorCode.PARAM_ERR;
                }
                else if (AccelerationUnits.sec == in_Unit)
                {
                    // 指定モードが[時間]の場合
                    if (0 == io_DecelTime)
                    {
                        io_Decel = CCommonDef.Servo_Dec_Max;
                    }
                    else
                    {
                        // 減速度 (m/s2） = 軸速度(mm/s) / 減速時間 (s)/1000
                        io_Decel = in_Speed / io_DecelTime;
                    }

                    // 減速度(m/s2)が有効範囲外
                    if (io_Decel < CCommonDef.Servo_Dec_Min || io_Decel > CCommonDef.Servo_Dec_Max)
                    {
                        io_Decel = 0;
                        RetErrorCode = MAWErrorCode.PARAM_ERR;
                    }
                    else
                    {
                        // 小数第3位を切捨
                        UInt32 uiValue = (UInt32)(io_Decel * 1000);
                        io_Decel = (Decimal)uiValue / 1000;
                    }
                }
                else
                {
                    // 指定モードが[減速度]の場合

                    if (0 == io_Decel)
                    {
                        io_DecelTime = 0;
                    }
                    else
                    {
                        // 減速時間 (s) = 軸速度(mm/s) / 減速度(m/s2)*1000
                        io_DecelTime = in_Speed / io_Decel;
                    }

                    // 減速時間(s)が有効範囲外
                    if (io_DecelTime < CCommonDef.Servo_DecTime_Min || io_DecelTime > CCommonDef.Servo_DecTime_Max)
                    {
                        io_DecelTime = 0;
                        RetErrorCode = MAWErrorCode.PARAM_ERR;
                    }
                    else
                    {
                        // 小数第2位を切捨
                        UInt32 uiValue = (UInt32)(io_DecelTime * 100);
                        io_DecelTime = (Decimal)uiValue / 100;
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return RetErrorCode;
        } // GetDecInfo method end

        /// ----------------------------------------------------
        /// <summary>
        /// 軸速度(mm/s)から加速度(m/s2)と加減速時間(s)と減速度(m/s2)と減速時間(s)を求める
        /// </summary>
        /// <param name="in_Speed">軸速度(mm/s)</param>
        /// <param name="in_Unit">選択された項目</param>
        /// <param name="io_Accel">加速度(m/s2)</param>
        /// <param name="io_Decel">減速度(m/s2)</param>
        /// <param name="io_AccelTime">加減速時間(s)</param>
        /// <param name="io_DecelTime">減速時間(s)</param>
        /// <returns>処理結果(成功：0、敗北：0以外)</returns>
        public static MAWErrorCode GetAccDecInfo(Decimal in_Speed,
                                                 AccelerationUnits in_Unit,
                                                 ref Decimal io_Accel,
                                                 ref Decimal io_Decel,
                                                 ref Decimal io_AccelTime,
                                                 ref Decimal io_DecelTime)
        {
            // Runs GetAccInfo and then GetDecInfo with the same speed and mode. If acceleration
            // fails, its error is returned and the deceleration values are left untouched.
            MAWErrorCode RetErrorCode = MAWErrorCode.OK;

            try
            {
                if (0 == in_Speed)
                {
                    RetErrorCode = MAWErrorCode.PARAM_ERR;
                }
                else
                {
                    // 加減速を求める
                    RetErrorCode = GetAccInfo(in_Speed, in_Unit, ref io_Accel, ref io_AccelTime);
                    // Deceleration is computed only after acceleration succeeds, so a PARAM_ERR
                    // from either one stops further work.
                    if (MAWErrorCode.OK == RetErrorCode)
                    {
                        // 減速を設定する
                        RetErrorCode = GetDecInfo(in_Speed, in_Unit, ref io_Decel, ref io_DecelTime);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return RetErrorCode;
        } // GetAccDecInfo method end

        /// ----------------------------------------------------
        /// <summary>
        /// 速度出力のデータを求める
        /// </summary>
        /// <param name="in_StartTime">開始時間</param>
        /// <param name="in_Movement">移動量</param>
        /// <param name="in_Speed">指令速度</param>
        /// <param name="in_Unit">単位</param>
        /// <param name="in_Accel">加速度</param>
        /// <param name="in_Decel">減速度</param>
        /// <param name="in_AccelTime">加減速時間</param>
        /// <param name="in_DecelTime">減速時間</param>
        /// <param name="out_Command">出力先（出力後、該当速度出力のデータが格納されている）</param>
        /// <returns>
        /// 処理実行結果
        /// [OK] 成功
        /// [OK] 以外は失敗
        /// </returns>
        public static MAWErrorCode GetVelocityPlotData(Decimal in_StartTime,
                                                       Decimal in_Movement,
                                                       Decimal in_Speed,
                                                       AccelerationUnits in_Unit,
                                                       Decimal in_Accel,
                                                       Decimal in_Decel,
                                                       Decimal in_AccelTime,
                                                       Decimal in_DecelTime,
                                                       ref CCommandData out_Command)
        {
            // Builds a trapezoidal or triangular speed profile and writes its timings into
            // out_Command. The ref-passed acceleration values are this method's own copies, so the
            // caller's variables never change. Only out_Command receives results.
            MAWErrorCode RetErrorCode = MAWErrorCode.OK;

            // 移動方向符号
            int SGN;

            // 指令値
            Decimal CmdMvtAmt = in_Movement;

            // 補正速度
            Decimal CmdSpeed = in_Speed;

            try
            {
                // パラメータチェック
                if (0 == in_Movement || 0 == in_Speed || null == out_Command)
                {
                    RetErrorCode = MAWErrorCode.PARAM_ERR;
                    // Zero movement, zero speed or a missing output is raised as PARAM_ERR. The
                    // catch below hands that error to CMAException.ThrowException.
                    CMAException.ThrowMAException(RetErrorCode);
                }

                // 加減速度, 加減速時間, 減速度, 減速時間を求める
                RetErrorCode = GetAccDecInfo(in_Speed,
                              in_Unit,
                              ref in_Accel,
                              ref in_Decel,
                              ref in_AccelTime,
                              ref in_DecelTime);
                // If the acceleration or deceleration values are out of range, the error code is
                // returned. CorrectionSpeed is set to 0 and every other field of out_Command keeps
                // its old value.
                if (MAWErrorCode.OK != RetErrorCode)
                {
                    out_Command.CorrectionSpeed = 0;
                    goto Label_End;
                }

                // 符号算出
                SGN = (0 <= CmdMvtAmt) ? 1 : (-1);

                // 絶対値に変更する
                CmdMvtAmt = SGN * CmdMvtAmt;

                //加減速時の基準移動量を計算する
                Decimal MovementCol = (in_AccelTime + in_DecelTime) * in_Speed / (Decimal)2;


                // The distance covered by the acceleration and deceleration ramps is (ta + td) × v
                // ÷ 2. Moving farther leaves room for a constant-speed plateau, giving a
                // trapezoid. Example: v = 100, ta = td = 0.2 gives 20, so a movement of 100 takes
                // this branch. The movement was made positive above, so negative moves are
                // compared by size.
                if (CmdMvtAmt > MovementCol)
                {
                    // 移動量÷速度－（加速時間＋減速時間）÷２
                    Decimal SpeedPlateauTime;
                    Decimal StartTime = in_StartTime;               //開始時間
                    Decimal AccelEndTime;                           //加速終了時間
                    Decimal DecelStartTime;                         //減速開始時間
                    Decimal DecelEndTime;                           //減速終了時間

                    // 加速終了時間
                    AccelEndTime = StartTime + in_AccelTime;
                    // Plateau = |movement| ÷ v − (ta + td) ÷ 2. In the example, 100 ÷ 100 − 0.2 =
                    // 0.8, so from start 0 deceleration begins at 1.0 and ends at 1.2.
                    SpeedPlateauTime = CmdMvtAmt / in_Speed - ((in_AccelTime + in_DecelTime) / (Decimal)2);

                    // 減速開始時間
                    DecelStartTime = AccelEndTime + SpeedPlateauTime;

                    // 減速終了時間
                    DecelEndTime = DecelStartTime + in_DecelTime;

                    // The end time is rounded up to a multiple of 0.01: 1.203 → ceil(120.3) = 121
                    // → 1.21. The profile therefore never ends before its computed end.
                    DecelEndTime = Math.Ceiling(DecelEndTime * 100);
                    Decimal dcCmnDecelEndTime = DecelEndTime / (Decimal)100;

                    // If every phase has collapsed onto the start time, the profile has no
                    // duration, and ERR_SPEED_CORRECT_FAIL is raised.
                    if (StartTime == AccelEndTime &&
                        StartTime == DecelStartTime &&
                        StartTime == dcCmnDecelEndTime)
                    {
                        RetErrorCode = MAWErrorCode.ERR_SPEED_CORRECT_FAIL;
                        CMAException.ThrowMAException(RetErrorCode);
                    }

                    //速度パターンの計算
                    out_Command.StartTime = in_StartTime;               // 開始時間
                    // SpeedReference keeps the requested speed and CorrectionSpeed the speed
                    // actually used. In this branch both are equal. Movement keeps its original
                    // sign.
                    out_Command.SpeedReference = in_Speed;              // 指令速度
                    out_Command.CorrectionSpeed = CmdSpeed;             // 補正速度
                    out_Command.Movement = in_Movement;                 // 移動量
                    out_Command.Acceleration = in_Accel;                // 加速度[m/s2]
                    out_Command.AccelerationTime = in_AccelTime;        // 加速時間[s]
                    out_Command.Deceleration = in_Decel;                // 減速度[m/s2]
                    out_Command.DecelerationTime = in_DecelTime;        // 減速時間[s]
                    out_Command.DecStartTime = DecelStartTime;          // 減速開始時間
                    out_Command.EndTime = dcCmnDecelEndTime;            // 終了時間
                }
                else
                {
                    // When the movement is exactly the ramp distance, the speed stays as requested
                    // and the profile becomes a triangle without a plateau. Only a shorter
                    // movement lowers the peak speed.
                    if (CmdMvtAmt < MovementCol)
                    {
                        // 速度から補正を行う
                        Decimal Tmp;

                        // モードが「T(時間指定)」
                        if (AccelerationUnits.sec == in_Unit)
                        {
                            // 2×移動量÷(加速時間＋減速時間)
                            Tmp = (Decimal)2 * CmdMvtAmt / (in_AccelTime + in_DecelTime);
                        }
                        else
                        {
                            // 2×移動量÷(1÷en加速度＋1÷en減速度)
                            Tmp = (Decimal)2 * CmdMvtAmt / (((Decimal)1 / in_Accel) + ((Decimal)1 / in_Decel));

                            // 逆算四捨五入
                            double dbTemp = Math.Sqrt((double)Tmp);
                            // Peak speed of a triangle covering distance s: time mode uses v = 2s
                            // ÷ (ta + td). Acceleration mode uses v²(1/a + 1/d) ÷ 2 = s, so v =
                            // √(2s ÷ (1/a + 1/d)), taken through double. Time-mode example: s =
                            // 10, ta = td = 0.2 gives v = 50.
                            Tmp = (Decimal)dbTemp;
                        }

                        // Scaling by 1000 and casting to UInt32 truncates the corrected speed to
                        // three decimals.
                        Tmp *= 1000;

                        // 指令速度(mm/s)は小数2位以下を切り捨てて表示するには実際に指令する速度と、ユーザに表示する速度が異なる場合がある。
                        CmdSpeed = ((UInt32)Tmp) / (Decimal)1000;

                        // A movement so short that the speed truncates to 0 cannot be driven, so
                        // ERR_SPEED_CORRECT_FAIL is returned. Otherwise the acceleration values
                        // are recomputed for the lower speed, so the profile matches it.
                        if (0 == ((UInt32)(CmdSpeed * 1000)))
                        {
                            // 指令速度(mm/s)が0になった場合はエラー
                            RetErrorCode = MAWErrorCode.ERR_SPEED_CORRECT_FAIL;
                            out_Command.CorrectionSpeed = 0;
                            goto Label_End;
                        }
                        else
                        {
                            // 加減速を求める
                            GetAccDecInfo(CmdSpeed,
                                          in_Unit,
                                          ref in_Accel,
                                          ref in_Decel,
                                          ref in_AccelTime,
                                          ref in_DecelTime);
                        }
                    }

                    //---------------------------
                    Decimal StartTime = in_StartTime;
                    Decimal AccelEndTime;
                    Decimal DecelEndTime;

                    // With no plateau, deceleration starts exactly when acceleration ends. In the
                    // example (start 0, ta = td = 0.2, v = 50) the ramps end at 0.2 and 0.4,
                    // covering 0.4 × 50 ÷ 2 = 10.
                    AccelEndTime = StartTime + in_AccelTime;
                    DecelEndTime = AccelEndTime + in_DecelTime;

                    DecelEndTime = Math.Ceiling(DecelEndTime * 100);
                    Decimal dcCmnDecelEndTime = DecelEndTime / (Decimal)100;

                    //速度パターンの計算
                    out_Command.StartTime = in_StartTime;               // 開始時間
                    out_Command.SpeedReference = in_Speed;              // 指令速度
                    out_Command.CorrectionSpeed = CmdSpeed;             // 補正速度
                    out_Command.Movement = in_Movement;                     // 移動量
                    out_Command.Acceleration = in_Accel;                    // 加速度[m/s2]
                    out_Command.AccelerationTime = in_AccelTime;            // 加速時間[s]
                    out_Command.Deceleration = in_Decel;                    // 減速度[m/s2]
                    out_Command.DecelerationTime = in_DecelTime;            // 減速時間[s]
                    out_Command.DecStartTime = AccelEndTime;                // 減速開始時間
                    out_Command.EndTime = dcCmnDecelEndTime;                // 終了時間
                }

            Label_End:;
            }
            catch (Exception ex)
            {
                // Exceptions raised above, including the deliberate PARAM_ERR and
                // ERR_SPEED_CORRECT_FAIL, are handed to CMAException.ThrowException.
                CMAException.ThrowException(ex);
            }

            return RetErrorCode;
        }  // GetVelocityPlotData method end

        /// ----------------------------------------------------
        /// <summary>
        /// 速度出力のデータを求める
        /// </summary>
        /// <param name="out_Command">出力先（出力後、該当速度出力のデータが格納されている）</param>
        /// <param name="in_Unit">単位</param>
        /// <returns>
        /// 処理実行結果
        /// [OK] 成功
        /// [OK] 以外は失敗
        /// </returns>
        public static MAWErrorCode GetVelocityPlotData(ref CCommandData out_Command, AccelerationUnits in_Unit)
        {
            // Recomputes a stored command from its own fields. Every input is read and passed by
            // value before the call, so the calculation uses the stored values even while the
            // callee overwrites them.
            MAWErrorCode RetErrorCode = MAWErrorCode.OK;

            RetErrorCode = GetVelocityPlotData(out_Command.StartTime,
                                               out_Command.Movement,
                                               out_Command.SpeedReference,
                                               in_Unit,
                                               out_Command.Acceleration,
                                               out_Command.Deceleration,
                                               out_Command.AccelerationTime,
                                               out_Command.DecelerationTime,
                                               ref out_Command);

            return RetErrorCode;
        }  // GetVelocityPlotData method end


        #region 図形描画

        /// ----------------------------------------------------
        /// <summary>
        /// 折れ線をクリップする
        /// </summary>
        /// <param name="in_Polyline">ポリライン</param>
        /// <param name="in_Points">図形の頂点</param>
        /// <param name="in_rctClipArea">クリップ範囲</param>
        public static void SetPolylinePointsWithClips(Polyline in_Polyline, List<Point> in_Points, Rect in_rctClipArea)
        {
            // Clips the points as an open polyline, so no closing edge is cut, and shows the
            // result on the given Polyline.
            List<Point> retPoints = null;

            try
            {
                // 図形を切り取る
                retPoints = ClipsShape(in_Points, false, in_rctClipArea);

                // 図形の頂点数が「2」未満なら、図形が存在しないので非表示にする
                if (retPoints.Count < 2)
                {
                    // Fewer than two points cannot form a segment, so the shape is hidden. Its
                    // previous Points are left in place.
                    in_Polyline.Visibility = Visibility.Collapsed;
                    return;
                }

                // A new PointCollection replaces the old one instead of editing it in place.
                in_Polyline.Points = new PointCollection(retPoints);
                in_Polyline.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return;
        }


        /// ----------------------------------------------------
        /// <summary>
        /// 多角形をクリップする
        /// </summary>
        /// <param name="in_Polygon">多角形</param>
        /// <param name="in_Points">図形の頂点</param>
        /// <param name="in_rctClipArea">クリップ範囲</param>
        public static void SetPolygonPointsWithClips(Polygon in_Polygon, List<Point> in_Points, Rect in_rctClipArea)
        {
            // Clips the points as a closed polygon, so the edge from the last point back to the
            // first is cut too, and shows the result on the given Polygon.
            List<Point> retPoints = null;

            try
            {
                // 図形を切り取る
                retPoints = ClipsShape(in_Points, true, in_rctClipArea);

                // 図形の頂点数が「3」未満なら、図形が存在しないので非表示にする
                if (retPoints.Count < 3)
                {
                    // Fewer than three points enclose no area, so the polygon is hidden and its
                    // previous Points stay.
                    in_Polygon.Visibility = Visibility.Collapsed;
                    return;
                }

                in_Polygon.Points = new PointCollection(retPoints);
                in_Polygon.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return;
        }

        #endregion

        /// ----------------------------------------------------
        /// <summary>
        /// NetWorkAdapterInfoから、リスト表示用の文字列を作成する
        /// </summary>
        /// <param name="in_NetWorkAdapterInfo">NetWorkAdapterInfo</param>
        public static string GetNetWorkAdapterString(CMAP_NetworkAdapterInfo in_NetWorkAdapterInfo)
        {
            // Fills the NETWORKADAPTER_FORMAT resource with three arguments: a prefix, the
            // adapter's FriendlyName and its Description.
            string retDescString = "";
            string strFormat = "";
            try
            {
                strFormat = MAWorks.Resources.YeResource.GetString("NETWORKADAPTER_FORMAT");
                // The prefix is UNKOWN_PREFIX when the adapter's IP information is not valid and
                // empty otherwise; the name and description are used as they are.
                if (!in_NetWorkAdapterInfo.IPInfo.IsValid)
                {
                    retDescString = String.Format(strFormat,
                                     CCommonDef.UNKOWN_PREFIX,
                                     in_NetWorkAdapterInfo.FriendlyName,
                                     in_NetWorkAdapterInfo.Description) ;
                }
                else
                {
                    retDescString = String.Format(strFormat,
                                                  "",
                                                  in_NetWorkAdapterInfo.FriendlyName,
                                                  in_NetWorkAdapterInfo.Description);
                }
            }
             catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

             return retDescString;
        }
    } // CCommon class end
} // MAWorks.Function.Common namespace end
