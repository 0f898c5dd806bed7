/*
 * Computes the ellipsoidal area of a polygon given in Gauss projected coordinates.
 * CalculateTerranArea finds the zone number from the false easting or from the coordinates, then
 * passes each ring to CalcEllipseArea. CalcEllipseArea inverts the vertices to latitude and
 * longitude in radians through ComputeXYGeo and getB and adds one TrapeziaArea term per edge.
 * CalcTFArea and TFArea form a second path for points already given in degrees. Both paths depend
 * on ellipsoid constants in protected fields that this class reads but never assigns.
 */
using ESRI.ArcGIS.Geometry;
using System;
namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// aRadius, bRadius, ParaE2 and ParamA to ParamE are never assigned in this class, so a
    /// subclass has to set them before any area is computed.
    /// </summary>
    public abstract class GaussPrjBase : ICoordinate
    {
        //长半轴
        protected decimal aRadius;
        //短半轴
        protected decimal bRadius;
        //参数A到AF
        protected decimal ParaAF;
        //参数1
        protected decimal ParaE1;
        //参数2
        protected decimal ParaE2;
        //参数APB
        protected decimal ParamA;
        protected decimal ParamB;
        protected decimal ParamC;
        protected decimal ParamD;
        protected decimal ParamE;
        //反解计算相关参数
        protected decimal k0 = 0.000000157048687472752M;
        protected decimal k1 = 0.00505250559291393M;
        protected decimal k2 = 0.0000298473350966158M;
        protected decimal k3 = 0.000000241627215981336M;
        protected decimal k4 = 0.00000000222241909461273M;
        /// <summary>
        /// A double literal cast to decimal, so only 14 decimal places of pi reach TransDegreeToArc
        /// and TFArea.
        /// </summary>
        protected decimal Pi = (decimal)3.14159265358979;

        /// <summary>
        /// 计算投影面积
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public double CalculateTerranArea(IGeometry pGeometry)
        {
            IGeometryCollection collection = pGeometry as IGeometryCollection;//转换成多面Collection集合类，将一个polygon当作两个子对象的集合。
            IPointCollection pPointCollection = null;
            decimal TFArea = 0.0M;
            decimal TranArea = 0.0M;//存储传入的点或者面的一个面积
            decimal BaseNumber = 0.0M;

            ISpatialReference spatialReference = pGeometry.SpatialReference;
            // Returns -1 to signal that no area was computed: there is no spatial reference, it is
            // unknown, or it is geographic with coordinates in degrees.
            if (spatialReference == null || spatialReference is UnknownCoordinateSystemClass || spatialReference.Name.ToUpper() == "UNKNOWN" || spatialReference is GeographicCoordinateSystemClass)
            {
                return -1;
            }
            double falseEasting = (spatialReference as IProjectedCoordinateSystem).FalseEasting;
            string BaseNum = "0";
            // The zone prefix is the false easting without its last six digits: 39500000 becomes
            // "39". At 500000 or below, BaseNum stays "0". Between 500001 and 999999 the text has
            // six characters, Substring gives "", Convert.ToDecimal throws, and the catch below
            // takes the prefix from the coordinate instead.
            if (falseEasting > 500000)
            {
                BaseNum = Convert.ToString((int)falseEasting);
                BaseNum = BaseNum.Substring(0, BaseNum.Length - 6);//输入的高斯坐标的带号  
            }

            if (collection != null)
            {
                int GeometryCount = collection.GeometryCount;

                for (int I = 0; I < GeometryCount; I++)
                {
                    pPointCollection = collection.get_Geometry(I) as IPointCollection;
                    // Despite its name, TempY holds the easting of the ring's first point. Its
                    // integer digit count decides the zone: 439000 has six digits and uses zone 0,
                    // while 39439000 has eight and needs a zone number.
                    double TempY = pPointCollection.get_Point(0).X;
                    if (((int)TempY).ToString().Length <= 6)//假如输入的是一个没有带三度带坐标转换投影的高斯坐标
                    {
                        TranArea = CalcEllipseArea(pPointCollection, 0, 0);
                    }
                    else if (((int)TempY).ToString().Length > 6)//输入的点或者面，是带3度带的高斯坐标
                    {
                        // The zone number is found once and reused for later rings; it is looked
                        // up again only while it is still 0.
                        if (BaseNumber == 0)
                        {
                            try
                            {
                                BaseNumber = Convert.ToDecimal(BaseNum);
                            }
                            catch
                            {
                                BaseNumber = Convert.ToDecimal(((int)TempY).ToString().Substring(0, ((int)TempY).ToString().Length - 6));
                                //输入的高斯坐标，减去真东偏移量后的整数位 
                            }
                        }
                        TranArea = CalcEllipseArea(pPointCollection, 0, BaseNumber);//计算面积  标准椭球的计算方式
                    }
                    TFArea += TranArea;
                }
            }
            else
            {
                pPointCollection = pGeometry as IPointCollection;
                double TempY = pPointCollection.get_Point(0).X;
                if (((int)TempY).ToString().Length <= 6)//假如输入的是一个没有带三度带坐标转换投影的高斯坐标
                {
                    TranArea = CalcEllipseArea(pPointCollection, 0, 0);
                }
                else if (((int)TempY).ToString().Length > 6)//输入的点或者面，是带3度带的高斯坐标
                {
                    if (BaseNumber == 0)
                    {
                        try
                        {
                            BaseNumber = Convert.ToDecimal(BaseNum);
                        }
                        catch
                        {
                            BaseNumber = Convert.ToDecimal(((int)TempY).ToString().Substring(0, ((int)TempY).ToString().Length - 6));//输入的高斯坐标，减去真东偏移量后的整数位 
                        }
                    }
                    TranArea = CalcEllipseArea(pPointCollection, 0, BaseNumber);//计算面积  标准椭球的计算方式
                }

                TFArea += TranArea;
            }
            // The sign that ring direction gives is dropped only after all rings are added, and
            // the result is rounded to six places.
            return Convert.ToDouble(Math.Abs(Math.Round(TFArea, 6)));
        }


        /// <summary>
        /// 利用高斯坐标反解经纬度计算椭球面积
        /// </summary>
        /// <param name="PointCollection">点集合</param>
        /// <param name="CenterL">中央子午线度数</param>
        /// <param name="BH">带号</param>
        public decimal CalcEllipseArea(IPointCollection PointCollection, decimal CenterL, decimal BH)//计算是以投影面中央子午线作为起始线计算
        {
            // Converted to radians so that the L values returned by getB are in the same unit as
            // the latitudes.
            CenterL = TransDegreeToArc(CenterL);    //投影中央子午线(带中心子午线)度数的弧度形式，度转弧度。
            decimal EllipseArea = 0;    //存储计算出来一个面积。
            ESRI.ArcGIS.Geometry.IPoint pPoint = null, pPoint1 = null;
            // A collection with fewer than two points adds no edge, so the area is 0.
            int pointCount = PointCollection.PointCount;
            //从第一个点依次计算，循环遍历点
            for (int I = 0; I < (pointCount - 1); I++)
            {

                decimal Area = 0.0M;

                decimal BL;//纬度
                decimal LO;//经度

                decimal BL1;//纬度
                decimal LO1;//经度
                //获取图形起点坐标
                pPoint = PointCollection.get_Point(I);//根据序号获取点图形
                pPoint1 = PointCollection.get_Point(I + 1);
                //计算坐标反解的数据（此方式通过投影和其它坐标系无关）
                ComputeXYGeo(Convert.ToDecimal(pPoint.Y), Convert.ToDecimal(pPoint.X), out BL, out LO, CenterL, BH);
                ComputeXYGeo(Convert.ToDecimal(pPoint1.Y), Convert.ToDecimal(pPoint1.X), out BL1, out LO1, CenterL, BH);
                //获取拆分后每个两点呈直线的面积（判定选出的面需按顺时针方向进行计算，否则面积为负数）不能首尾后前相减
                Area = TrapeziaArea(BL, LO, BL1, LO1);//计算面积（独立的）
                //将拆分后面的累加
                EllipseArea += Area;
            }
            return EllipseArea;
        }


        /// <summary>
        /// 计算梯形面积
        /// </summary>
        /// <param name="B">起始点纬度  单位（弧度秒）</param>
        /// <param name="L">起始点经度</param>
        /// <param name="B1">第二个点纬度  单位（弧度秒）</param>
        /// <param name="L1">第二个点经度</param>
        /// <returns></returns>
        public decimal TrapeziaArea(decimal B, decimal L, decimal B1, decimal L1)
        {
            //存储计算结果
            decimal Area = (decimal)0.0;
            //存储角度差
            decimal BI = (decimal)0.0;              //前后点纬度差
            decimal BH = (decimal)0.0;              //前后点纬度Aver
            decimal BB = (decimal)0.0;

            // BI is half the latitude difference, BH the mean latitude and BB the mean longitude,
            // all in radians.
            BI = (B1 - B) / 2.0M;      //纬度差除以2

            BH = (B1 + B) / 2.0M;      //纬度之和除以2
            BB = (L1 + L) / 2.0M;      //经度之和除以2

            decimal[] TempArray = new decimal[5];//数组中存储中间计算结果
            // TR is 2·b² times the mean longitude, multiplied below by sin(kΔB/2)·cos(kBmean) for
            // k=1,3,5,7,9 with alternating signs. Each such pair equals half of sin(kB1)−sin(kB),
            // so over a closed ring those factors sum to zero. A constant longitude offset, such
            // as passing CenterL 0, therefore leaves the total unchanged.
            decimal TR = (decimal)2.0 * bRadius * BB * bRadius;
            decimal BHArc = Convert.ToDecimal(Math.Cos((double)BH));
            decimal BIArc = Convert.ToDecimal(Math.Sin((double)BI));

            TempArray[0] = TR * ParamA * BHArc * BIArc;
            TempArray[1] = TR * ParamB * Convert.ToDecimal(Math.Sin((double)(3.0M * BI))) * Convert.ToDecimal(Math.Cos((double)(3.0M * BH)));
            TempArray[2] = TR * ParamC * Convert.ToDecimal(Math.Sin((double)(5.0M * BI))) * Convert.ToDecimal(Math.Cos((double)(5.0M * BH)));
            TempArray[3] = TR * ParamD * Convert.ToDecimal(Math.Sin((double)(7.0M * BI))) * Convert.ToDecimal(Math.Cos((double)(7.0M * BH)));
            TempArray[4] = TR * ParamE * Convert.ToDecimal(Math.Sin((double)(9.0M * BI))) * Convert.ToDecimal(Math.Cos((double)(9.0M * BH)));

            Area = TempArray[0] - TempArray[1] + TempArray[2] - TempArray[3] + TempArray[4];

            return Area;
        }


        /// <summary>
        /// 利用高斯坐标反解经纬度N
        /// </summary>
        /// <param name="x">北方向</param>
        /// <param name="y">东方向</param>
        /// <param name="B">返回计算的纬度</param>
        /// <param name="L">返回计算的经度</param>
        /// <param name="center">中央子午线</param>
        /// <param name="BH">带号</param>
        public void ComputeXYGeo(decimal x, decimal y, out decimal B, out decimal L, decimal center, decimal BH)
        {
            //x y 数据类型与标准差一样
            decimal YY = y - (decimal)500000.0 - BH * 1000000;
            // For x=3,000,000 m, beta is about 0.4711 rad; the series below refines this into the
            // footpoint latitude BF.
            decimal beta = k0 * x;
            decimal sinBeta = Convert.ToDecimal(Math.Sin((double)beta));

            decimal BF = beta + Convert.ToDecimal(Math.Cos((double)beta)) *
                             (k1 * sinBeta - k2 * sinBeta * sinBeta * sinBeta
                              + k3 * sinBeta * sinBeta * sinBeta * sinBeta * sinBeta
                              - k4 * sinBeta * sinBeta * sinBeta * sinBeta * sinBeta * sinBeta * sinBeta);
            getB(YY, BF, center, out B, out L);
        }


        /// <summary>
        /// 计算大地纬度和经度  弧度
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="bf"></param>
        /// <param name="center"></param>
        /// <param name="B"></param>
        /// <param name="L"></param>
        public void getB(decimal y1, decimal bf, decimal center, out decimal B, out decimal L)
        {
            decimal K1 = Convert.ToDecimal(Math.Tan((double)bf));
            decimal K2 = Convert.ToDecimal(Math.Cos((double)bf)) * ParaE2 * Convert.ToDecimal(Math.Cos((double)bf));
            decimal K3 = Convert.ToDecimal(Math.Sqrt((double)((decimal)1.0 + K2)));
            // K2 is e'²cos²BF and K3 is sqrt(1+K2), so K4 = a²/b/K3 is the prime-vertical radius
            // of curvature at the footpoint. K5 is the easting in units of that radius, K7 is
            // tan²BF and K6 is tanBF·(1+K2); the B and L series are powers of K5.
            decimal K4 = aRadius * aRadius / bRadius / K3;
            decimal K5 = y1 / K4;
            decimal K6 = K3 * K1 * K3;
            decimal K7 = K1 * K1;
            //下面是反解计算最终计算部方程式
            B = (bf - K5 * K6 * K5 / 2.0M + (5.0M + 3.0M * K7 + K2 - 9.0M * K2 * K7) * K5 * K6 * K5 * K5 * K5 / 24.0M
                - (61.0M + 90.0M * K7 + 45M * K7 * K7) * K5 * K6 * K5 * K5 * K5 * K5 * K5 / 720.0M);

            decimal SecBf = 1.0M / Convert.ToDecimal(Math.Cos((double)bf));
            // The series yields the longitude offset from the central meridian in radians, and
            // center is added to it.
            L = SecBf * K5 - (1 + 2.0M * K7 + K2) * SecBf * K5 * K5 * K5 / 6.0M +
                 (5.0M + 28.0M * K7 + 24.0M * K7 * K7 + 6.0M * K2 + 8.0M * K2 * K7)
                 * SecBf * K5 * K5 * K5 * K5 * K5 / 120.0M + center;

        }

        /// <summary>
        /// 将弧度转换成角秒
        /// </summary>
        /// <param name="arc"></param>
        /// <returns></returns>
        public decimal TransArcToDegree(decimal arc)
        {
            // One radian is 206264.8062471 arc seconds, so 0.001 rad gives 206.264806.
            decimal P = 206264.8062471M;//一弧度对应的角秒数
            return decimal.Round(arc * P, 6);
        }

        /// <summary>
        /// 将度数转换成弧度
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public decimal TransDegreeToArc(decimal degree)
        {
            // 180 degrees gives Pi, and 3 degrees gives about 0.05236.
            return degree * Pi / (decimal)(2.0 * 90.0);
        }

        /// <summary>
        /// 计算投影面积（做一个积分，这个是参考坐标系是sphroid而不是平面）
        /// </summary>
        /// <param name="PointCollection"></param>
        /// <returns></returns>
        public decimal CalcTFArea(IPointCollection PointCollection)
        {
            try
            {
                // A null or empty collection gives 0, and a single point also gives 0 because the
                // loop never runs.
                if (PointCollection == null || PointCollection.PointCount == 0)
                {
                    return decimal.Zero;
                }
                decimal Area = 0;    //存储计算出来一个面积。
                IPoint pPoint = null, pPoint1 = null;
                int pointCount = PointCollection.PointCount;
                for (int I = 0; I < (pointCount - 1); I++)
                {
                    //获取图形起点坐标
                    pPoint = PointCollection.get_Point(I);
                    //获取图形第二个点坐标
                    pPoint1 = PointCollection.get_Point(I + 1);
                    //计算两个点生成的矩形面积之和（衡量不准确）
                    Area = Area +
                       TFArea(TransDegreeToArc(ExtendMethd.RoundWithZero((Convert.ToDecimal(pPoint.Y)), 3)),    // 精度问题，我们保留带零的三位小数
                              ExtendMethd.RoundWithZero((Convert.ToDecimal(pPoint.X)), 3),
                              TransDegreeToArc(ExtendMethd.RoundWithZero((Convert.ToDecimal(pPoint1.Y)), 3)),
                              ExtendMethd.RoundWithZero((Convert.ToDecimal(pPoint1.X)), 3));
                }
                return Area;
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 计算投影面积的一部分，（计算两个点生成的矩形面积）
        /// </summary>
        /// <param name="B1"></param>
        /// <param name="L1"></param>
        /// <param name="B2"></param>
        /// <param name="L2"></param>
        /// <returns></returns>
        public decimal TFArea(decimal B1, decimal L1, decimal B2, decimal L2)
        {
            //存储计算结果
            decimal Area = 0;
            //存储角度差
            decimal SJ = 0;     //前后点纬度差
            decimal SH = 0;     //前后点纬度Aver

            // Mean longitude in arc minutes: a mean of 120 degrees gives 7200.
            decimal BB = (L2 + L1) / 2 * (30.0M * 2.0M);

            SJ = (B2 - B1) / 2;     //纬度差除以2
            SH = (B2 + B1) / 2;     //纬度之和除以2

            decimal[] TempArray = new decimal[5];//数组中存储中间计算结果

            decimal SHArc = Convert.ToDecimal(Math.Cos((double)SH));

            TempArray[0] = ParamA * SHArc * Convert.ToDecimal(Math.Sin((double)SJ));
            TempArray[1] = ParamB * Convert.ToDecimal(Math.Sin((double)(3.0M * SJ))) * Convert.ToDecimal(Math.Cos((double)(3.0M * SH)));
            TempArray[2] = ParamC * Convert.ToDecimal(Math.Sin((double)(5.0M * SJ))) * Convert.ToDecimal(Math.Cos((double)(5.0M * SH)));
            TempArray[3] = ParamD * Convert.ToDecimal(Math.Sin((double)(7.0M * SJ))) * Convert.ToDecimal(Math.Cos((double)(7.0M * SH)));
            TempArray[4] = ParamE * Convert.ToDecimal(Math.Sin((double)(9.0M * SJ))) * Convert.ToDecimal(Math.Cos((double)(9.0M * SH)));


            // BB minutes times Pi/10800 is the mean longitude in radians, so 4·b²·BB·Pi/21600
            // equals 2·b² times that angle, the same factor TR uses in TrapeziaArea.
            Area = (4M) * bRadius * bRadius
                * BB * Pi / 21600.0M
                * (TempArray[0] - TempArray[1] + TempArray[2] - TempArray[3] + TempArray[4]);

            return Area;
        }
    }
}
