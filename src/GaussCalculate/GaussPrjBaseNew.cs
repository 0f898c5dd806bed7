/*
 * Computes ground areas of geometries stored in a projected Gauss coordinate system by converting
 * plane vertices back to latitude and longitude and summing ellipsoidal trapezoid strips.
 * CalculateTerranArea reads the central meridian and a zone number from the spatial reference,
 * chooses a zone offset for each part from the digit count of its first vertex's X, and calls
 * CalcEllipseArea. CalcEllipseArea rounds the vertices and passes each edge to
 * TrapeziaAreawWithPoint, which cuts the edge into pieces no longer than 70 units, inverts both
 * ends with ComputeXYGeo and sums TrapeziaArea strips. The radius and series fields are not
 * assigned here, so they start at 0.
 */
using System;
using ESRI.ArcGIS.Geometry;

namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// Methods share the ellipsoid and series fields read-only; all per-call state such as the zone
    /// and central meridian travels through parameters.
    /// </summary>
    public class GaussPrjBaseNew : ICoordinate
    {
        //地球半径 84坐标系参数
        protected decimal aRadius;     //===   //地球长半轴

        /// <summary>
        /// Squared in both area formulas and used as a divisor in ComputeXYGeo, so it must be
        /// nonzero before any area is computed through CalcEllipseArea.
        /// </summary>
        protected decimal bRadius;     //===   //地球短半轴

        //租  计算面积参数
        protected decimal ParaAF;
        /// <summary>
        /// ParamA to ParamE weight the terms for 1, 3, 5, 7 and 9 times DB and Bm, with alternating
        /// signs starting positive.
        /// </summary>
        protected decimal ParamA;
        protected decimal ParamB;
        protected decimal ParamC;
        protected decimal ParamD;
        protected decimal ParamE;
        protected decimal ParaE1;
        /// <summary>
        /// Scales cos²(BF) into vv inside ComputeXYGeo, affecting the radius mm and the B and L
        /// correction terms.
        /// </summary>
        protected decimal ParaE2;
        //租    计算面积参数


        //租  计算投影正反算参数

        protected decimal k0 = 0.000000157048687472752M;
        /// <summary>
        /// k0 turns the northing-side input into beta, and k1 to k4 weight the odd powers of
        /// sin(beta) that ComputeXYGeo adds to form BF.
        /// </summary>
        protected decimal k1 = 0.00505250559291393M;
        protected decimal k2 = 0.0000298473350966158M;
        protected decimal k3 = 0.000000241627215981336M;
        protected decimal k4 = 0.00000000222241909461273M;
        protected double d4 = 0.00000000222241909461273;
        //租  计算投影正反算参数



        protected decimal Pi = (decimal)Math.PI;


        public GaussPrjBaseNew() { }

        /// <summary>
        /// 计算面积接口
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>

        public double CalculateTerranArea(IGeometry pGeometry)
        {
            // Returns -1 for a missing, unknown or geographic spatial reference. Every other
            // reference is used as projected, so vertex coordinates are read as plane values.
            try
            {
                IPointCollection pointCollection = null;
                decimal area = 0;
                decimal sigarea = 0;
                decimal dh;
                // stdh holds the zone number as text and stays "0" unless the false easting
                // exceeds 500000.
                string stdh = "0";
                ISpatialReference PointsSref = pGeometry.SpatialReference;
                //未知，或着是未知坐标系
                if (PointsSref == null || PointsSref is IUnknownCoordinateSystem || PointsSref.Name.ToUpper() == "UNKNOWN" || PointsSref is IGeographicCoordinateSystem)
                {
                    return -1;
                }
                // The FalseEasting and the central meridian are both read from this projected view
                // of the reference.
                IProjectedCoordinateSystem PCSystem = PointsSref as IProjectedCoordinateSystem;
                double F_E = PCSystem.FalseEasting;
                // get_CentralMeridian(true) asks for degrees; CalcEllipseArea converts the value
                // to radians. The ToString and decimal.Parse round trip both use the current
                // culture.
                decimal centerL = decimal.Parse((PCSystem.get_CentralMeridian(true)).ToString());
                //投影带号，这里获取到的不是百万 eg:20,38
                if (F_E > 500000)
                {
                    // Drops the last six digits of the integer false easting: 38500000 gives "38",
                    // and 20500000 gives "20".
                    stdh = System.Convert.ToString((int)F_E);
                    stdh = stdh.Substring(0, stdh.Length - 6);
                }
                //确定投影坐标系的 投影带 投影带index
                IGeometryCollection pGeoCol = pGeometry as IGeometryCollection;
                if (pGeoCol != null)
                {
                    int polycount = pGeoCol.GeometryCount;
                    for (int i = 0; i < polycount; i++)
                    {
                        pointCollection = pGeoCol.get_Geometry(i) as IPointCollection;
                        // The zone choice is made from the first vertex alone and then applies to
                        // the whole part.
                        double x = pointCollection.get_Point(0).X;
                        //没有带号，或者已经为基线带且矢径个数小于等于6位数
                        if ((((int)x).ToString().Length <= 6))
                        {
                            // An integer part of six or fewer digits, such as 512345 from
                            // 512345.6, means X carries no zone prefix, so DH is 0 and
                            // ComputeXYGeo removes only 500000.
                            sigarea = this.CalcEllipseArea(pointCollection, centerL, 0);
                        }
                        //矢径数量大于6位
                        else if ((((int)x).ToString().Length > 6))
                        {
                            try
                            {
                                // The zone from the false easting is preferred. If stdh does not
                                // convert, the catch takes the leading digits of X instead, so
                                // 38512345.6 gives 38.
                                dh = System.Convert.ToDecimal(stdh);
                            }
                            catch
                            {
                                int xx = (int)x;
                                dh = System.Convert.ToDecimal(xx.ToString().Substring(0, xx.ToString().Length - 6));
                            }
                            sigarea = this.CalcEllipseArea(pointCollection, centerL, dh);
                        }

                        // Signed part areas are added before Math.Abs, so rings traced in opposite
                        // directions offset each other.
                        area = area + sigarea;
                    }
                }
                else
                {
                    // A geometry that is not a collection runs the same zone selection as each
                    // part above, so the two copies must change together.
                    pointCollection = pGeometry as IPointCollection;
                    double x = pointCollection.get_Point(0).X;
                    if ((((int)x).ToString().Length <= 6))
                    {
                        sigarea = this.CalcEllipseArea(pointCollection, centerL, 0);
                    }
                    else if ((((int)x).ToString().Length > 6))
                    {
                        try
                        {
                            dh = System.Convert.ToDecimal(stdh);
                        }
                        catch
                        {
                            int xx = (int)x;
                            dh = System.Convert.ToDecimal(xx.ToString().Substring(0, xx.ToString().Length - 6));
                        }
                        sigarea = this.CalcEllipseArea(pointCollection, centerL, dh);
                    }
                    area = area + sigarea;
                }
                // The total stays decimal across all parts and becomes a double only here.
                return System.Convert.ToDouble(Math.Abs(area));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 投影面积计算

        /// <summary>
        /// CenterL arrives in degrees and is converted to radians once, because ComputeXYGeo adds
        /// it to a longitude in radians.
        /// </summary>
        public decimal CalcEllipseArea(IPointCollection PointCollection, decimal CenterL, decimal DH)
        {
            try
            {
                CenterL = TransDegreeToArc(CenterL);
                decimal area = 0;
                IPoint pPoint = null;
                IPoint pPoint1 = null;
                int PoiCount = PointCollection.PointCount;
                for (int j = 0; j < PoiCount - 1; j++)
                {
                    pPoint = PointCollection.get_Point(j);
                    pPoint1 = PointCollection.get_Point(j + 1);
                    // Vertices pass through ExtendMethd.RoundWithZero with 4 before use. The loop
                    // does not wrap, so a ring's closing edge counts only when its last point
                    // repeats its first.
                    area = area + TrapeziaAreawWithPoint(ExtendMethd.RoundWithZero(System.Convert.ToDecimal(pPoint.X), 4),
                                                         ExtendMethd.RoundWithZero(System.Convert.ToDecimal(pPoint.Y), 4),
                                                         ExtendMethd.RoundWithZero(System.Convert.ToDecimal(pPoint1.X), 4),
                                                         ExtendMethd.RoundWithZero(System.Convert.ToDecimal(pPoint1.Y), 4),
                                                         CenterL, DH);
                }
                return area;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  根据两点经纬度计算梯形面积公里数
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="x1"></param>
        /// <param name="y2"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        public decimal TrapeziaAreawWithPoint(decimal x1, decimal y1, decimal x2, decimal y2, decimal CenterL, decimal DH)
        {
            // Here x1, y1, x2 and y2 are plane vertex coordinates, with X possibly carrying a zone
            // prefix, and are converted to geographic values piece by piece below.
            decimal _x1d = 0;
            decimal _y1d = 0;
            decimal _x2d = 0;
            decimal _y2d = 0;
            decimal sigarea = 0;
            // This is the edge length in plane units. A zero-length edge returns 0 before bitsum
            // could become 0 and the divisions below fail.
            double sigdistance = System.Math.Sqrt(System.Convert.ToDouble((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)));
            if (sigdistance <= 0)
            {
                return sigarea;
            }
            // bitsum = ceiling(length/70) pieces, each at most 70 units long: a 150-unit edge
            // gives ceil(2.14) = 3 pieces of 50, and a 70-unit edge gives 1.
            int bitsum = System.Convert.ToInt32(System.Math.Ceiling(sigdistance / 70));
            decimal sig_x = (x2 - x1) / bitsum;
            decimal sig_y = (y2 - y1) / bitsum;

            for (int i = 0; i < bitsum; i++)
            {
                // Arguments are swapped into ComputeXYGeo's order: the stepped Y is passed as x
                // and the stepped X as y, and latitude comes back in _y1d and longitude in _x1d.
                // Each piece inverts both of its ends, so interior points are converted twice.
                this.ComputeXYGeo(ExtendMethd.RoundWithZero(y1 + i * sig_y, 4), ExtendMethd.RoundWithZero(x1 + i * sig_x, 4), out _y1d, out _x1d, CenterL, DH);
                this.ComputeXYGeo(ExtendMethd.RoundWithZero(y1 + (i + 1) * sig_y, 4), ExtendMethd.RoundWithZero(x1 + (i + 1) * sig_x, 4), out _y2d, out _x2d, CenterL, DH);
                // ComputeXYGeo returns arc seconds, so dividing by 3600 gives degrees before the
                // radian conversion that TrapeziaArea needs.
                _x1d = TransDegreeToArc(_x1d / 3600);
                _y1d = TransDegreeToArc(_y1d / 3600);
                _x2d = TransDegreeToArc(_x2d / 3600);
                _y2d = TransDegreeToArc(_y2d / 3600);
                sigarea = sigarea + TrapeziaArea(_y1d, _x1d, _y2d, _x2d);
            }
            return sigarea;
        }

        /// <summary>
        /// 计算微分梯形面积
        /// </summary>
        /// <returns></returns>
        public decimal TrapeziaArea(decimal B1, decimal L1, decimal B2, decimal L2)
        {
            // All four inputs are radians: DL is the mean longitude, DB half the latitude
            // difference and Bm the mean latitude.
            decimal DL = (L2 + L1) / 2 - decimal.Zero; //经差
            decimal DB = (B2 - B1) / 2;
            decimal Bm = (B2 + B1) / 2;
            decimal[] DQJF = new decimal[5];
            decimal bx = Convert.ToDecimal(Math.Cos(Convert.ToDouble(Bm)));
            // The first term is ParamA·sin(DB)·cos(Bm); the higher terms multiply DB and Bm by 3,
            // 5, 7 and 9.
            DQJF[0] = ParamA * Convert.ToDecimal(Math.Sin(Convert.ToDouble(DB))) * bx;
            DQJF[1] = ParamB * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)3 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)3 * Bm)));
            DQJF[2] = ParamC * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)5 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)5 * Bm)));
            DQJF[3] = ParamD * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)7 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)7 * Bm)));
            DQJF[4] = ParamE * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)9 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)9 * Bm)));
            // Example: B1 = 0 and B2 = 0.02 give DB = 0.01 and Bm = 0.01. The result scales with
            // 2·b²·DL, and its sign follows B2 − B1, so vertex order sets the sign that Math.Abs
            // later removes.
            return 2 * bRadius * bRadius * DL * (DQJF[0] - DQJF[1] + DQJF[2] - DQJF[3] + DQJF[4]);
        }
        #endregion

        #region   投影带面积计算

        /// <summary>
        /// 计算带面积
        /// </summary>
        /// <param name="PointCollection"></param>
        /// <returns></returns>

        public decimal CalcTFArea(IPointCollection PointCollection)
        {
            try
            {
                // Null or empty input returns 0 instead of throwing.
                if (PointCollection == null || PointCollection.PointCount == 0)
                {
                    return 0;
                }
                decimal area = 0;
                IPoint pPoint = null;
                IPoint pPoint1 = null;
                int PoiCount = PointCollection.PointCount;
                for (int j = 0; j < PoiCount - 1; j++)
                {
                    pPoint = PointCollection.get_Point(j);
                    pPoint1 = PointCollection.get_Point(j + 1);


                    // Point j+1 supplies B1 and L1, and point j supplies B2 and L2. Latitudes are
                    // converted to radians here, but longitudes stay in degrees, which TFArea's
                    // minute scaling expects.
                    area = area + TFArea(
                        TransDegreeToArc(System.Convert.ToDecimal(pPoint1.Y)),
                        System.Convert.ToDecimal(pPoint1.X),
                        TransDegreeToArc(System.Convert.ToDecimal(pPoint.Y)),
                        System.Convert.ToDecimal(pPoint.X)
                        );
                }
                return area;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 计算大地面积函数
        /// </summary>
        /// <param name="B1"></param>
        /// <param name="L1"></param>
        /// <param name="B2"></param>
        /// <param name="L2"></param>
        /// <returns></returns>
        public decimal
            TFArea(decimal B1, decimal L1, decimal B2, decimal L2)
        {
            // DL is the mean longitude in minutes (degrees × 60). The factor 4·DL·π/21600 below
            // equals twice the mean in radians: a 1° mean gives 4·60·π/21600 ≈ 0.0349 = 2 ×
            // 0.01745, so the result matches TrapeziaArea.
            decimal DL = (L2 + L1) / 2 * 60; //经差
            decimal DB = (B2 - B1) / 2;
            decimal Bm = (B2 + B1) / 2;
            decimal[] DQJF = new decimal[5];
            decimal bx = Convert.ToDecimal(Math.Cos(Convert.ToDouble(Bm)));
            DQJF[0] = ParamA * bx * Convert.ToDecimal(Math.Sin(Convert.ToDouble(DB)));

            DQJF[1] = ParamB * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)3 * DB))) *
                      Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)3 * Bm)));
            DQJF[2] = ParamC * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)5 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)5 * Bm)));

            DQJF[3] = ParamD * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)7 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)7 * Bm)));



            DQJF[4] = ParamE * Convert.ToDecimal(Math.Sin(Convert.ToDouble((decimal)9 * DB))) * Convert.ToDecimal(Math.Cos(Convert.ToDouble((decimal)9 * Bm)));

            // The series bracket copies TrapeziaArea's, so changes to one must be mirrored in the
            // other.
            return (4 * bRadius * bRadius * DL * Pi / 21600) * (DQJF[0] - DQJF[1] + DQJF[2] - DQJF[3] + DQJF[4]);
        }

        #endregion


        #region 两坐标转化方式

        public void ComputeXYGeo(decimal x, decimal y, out decimal B, out decimal L, decimal center, decimal DH)
        {
            // Removes the 500000 offset and DH millions: y = 20500250.0 with DH = 20 leaves y0 =
            // 250, while DH = 0 removes only 500000.
            decimal y0 = y - 500000 - DH * 1000000;
            // beta is x scaled by k0; BF adds cos(beta) times the odd sine series in k1..k4 and is
            // the base latitude corrected below.
            decimal beta = k0 * x;
            decimal sinBeta = Convert.ToDecimal(Math.Sin(Convert.ToDouble(beta)));
            decimal cosBeta = Convert.ToDecimal(Math.Cos(Convert.ToDouble(beta)));

            decimal BF = beta + (cosBeta) * (
                      k1 * (sinBeta) -
                      k2 * (sinBeta) * (sinBeta) * (sinBeta) +
                      k3 * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) -
                      k4 * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta));
            decimal tanBf = Convert.ToDecimal(Math.Tan(Convert.ToDouble(BF)));
            decimal cosBf = Convert.ToDecimal(Math.Cos(Convert.ToDouble(BF)));
            decimal vv = (cosBf) * ParaE2 * (cosBf);
            decimal rr = Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(1 + vv)));
            // mm divides by bRadius and rr, so a zero bRadius throws DivideByZeroException; xx is
            // y0 in units of mm.
            decimal mm = aRadius * aRadius / bRadius / rr;
            decimal xx = y0 / mm;
            decimal tt = rr * tanBf * rr;
            decimal tt2 = tanBf * tanBf;
            decimal c1 = 1 / (Convert.ToDecimal(Math.Cos(Convert.ToDouble(BF))));

            // Only even powers of xx correct BF, so B is symmetric about the central meridian and
            // equals BF when y0 is 0.
            B = BF - xx * tt * xx / 2 + (5.0M + 3.0M * tt2 + vv - 9.0M * vv * tt2) * xx * tt * xx * xx * xx / 24 -
                                        (61.0M + 90.0M * tt2 + 45.0M * tt2 * tt2) * xx * tt * xx * xx * xx * xx * xx / 720;

            // Odd powers of xx scaled by c1, plus center in radians, give L; at y0 = 0 L equals
            // center, and mirrored y0 values give longitudes mirrored about it.
            L = c1 * xx - (1 + 2 * tt2 + vv) * c1 * xx * xx * xx / 6 + (5.0M + 28.0M * tt2 + 24.0M * tt2 * tt2 + 6.0M * vv + 8.0M * vv * tt2) *
                c1 * xx * xx * xx * xx * xx / 120 + center;
            // Both results leave in arc seconds after ExtendMethd.RoundWithZero with 6, which is
            // why TrapeziaAreawWithPoint divides by 3600.
            B = ExtendMethd.RoundWithZero(TransArcToDegree(B) * 3600, 6);
            L = ExtendMethd.RoundWithZero(TransArcToDegree(L) * 3600, 6);


        }

        /// <summary>
        /// 计算大地坐标
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <param name="center"></param>
        /// <param name="B"></param>
        /// <param name="L"></param>
        public void ComputeXYGeo2(decimal x, decimal y, out decimal B, out decimal L, decimal center, decimal DH)
        {
            // Repeats ComputeXYGeo except for the output units, so keep the series in both copies
            // identical.
            decimal y0 = y - 500000 - DH * 1000000;
            decimal beta = k0 * x;
            decimal sinBeta = Convert.ToDecimal(Math.Sin(Convert.ToDouble(beta)));
            decimal cosBeta = Convert.ToDecimal(Math.Cos(Convert.ToDouble(beta)));

            decimal BF = beta + (cosBeta) * (
                      k1 * (sinBeta) -
                      k2 * (sinBeta) * (sinBeta) * (sinBeta) +
                      k3 * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) -
                      k4 * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta) * (sinBeta));
            decimal tanBf = Convert.ToDecimal(Math.Tan(Convert.ToDouble(BF)));
            decimal cosBf = Convert.ToDecimal(Math.Cos(Convert.ToDouble(BF)));
            decimal vv = (cosBf) * ParaE2 * (cosBf);
            decimal rr = Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(1 + vv)));
            decimal mm = aRadius * aRadius / bRadius / rr;
            decimal xx = y0 / mm;
            decimal tt = rr * tanBf * rr;
            decimal tt2 = tanBf * tanBf;
            decimal c1 = 1 / (Convert.ToDecimal(Math.Cos(Convert.ToDouble(BF))));
            B = BF - xx * tt * xx / 2 + (5.0M + 3.0M * tt2 + vv - 9.0M * vv * tt2) * xx * tt * xx * xx * xx / 24 -
                                        (61.0M + 90.0M * tt2 + 45.0M * tt2 * tt2) * xx * tt * xx * xx * xx * xx * xx / 720;

            L = c1 * xx - (1 + 2 * tt2 + vv) * c1 * xx * xx * xx / 6 + (5.0M + 28.0M * tt2 + 24.0M * tt2 * tt2 + 6.0M * vv + 8.0M * vv * tt2) *
                c1 * xx * xx * xx * xx * xx / 120 + center;
            // Results stay in degrees here rather than seconds: B = 0.5 rad gives about 28.647890.
            B = ExtendMethd.RoundWithZero(TransArcToDegree(B), 6);
            L = ExtendMethd.RoundWithZero(TransArcToDegree(L), 6);


        }


        public void getB(decimal y1, decimal bf, decimal center, out decimal B, out decimal L)
        {
            B = 0;
            L = 0;

        }
        #endregion




        /// <summary>
        /// 弧度转化
        /// </summary>
        /// <param name="arc"></param>
        /// <returns></returns>
        public decimal TransArcToDegree(decimal arc)
        {
            // Uses the decimal Pi field cast from Math.PI, so precision matches a double despite
            // decimal arithmetic.
            return (arc * 180) / Pi;
        }

        /// <summary>
        /// 度转为弧度
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public decimal TransDegreeToArc(decimal degree)
        {
            // Inverse of TransArcToDegree: 180 degrees gives Pi, and 90 gives Pi/2.
            return (degree * Pi) / 180;
        }
    }
}
