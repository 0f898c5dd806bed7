using ESRI.ArcGIS.Geometry;

namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// 定义高斯坐标空间
    /// 高斯投影面积计算思路:每个图斑按投影的东、西边界进行切割形成若干个10分秒的梯形,然后将所有梯形的投影椭球面积相加
    /// </summary>
    public interface ICoordinate
    {
        /// <summary>
        /// 计算地类面积
        /// </summary>
        /// <param name="pGeometry">待计算的图形</param>
        /// <returns></returns>
        double CalculateTerranArea(IGeometry pGeometry);
        /// <summary>
        /// 计算椭圆的面积方法。
        /// </summary>
        /// <param name="PointCollection">点集合</param>
        /// <param name="CenterL">原点</param>
        /// <param name="BH">BH高度</param>
        /// <returns>面积</returns>
        decimal CalcEllipseArea(IPointCollection PointCollection, decimal CenterL, decimal BH);
        /// <summary>
        /// 计算MAPX投影梯形的面积
        /// </summary>
        /// <param name="B">第一个点纬度</param>
        /// <param name="L">第一个点经度</param>
        /// <param name="B1">第二个点纬度</param>
        /// <param name="L1">第二个点经度</param>
        /// <returns>面积</returns>
        decimal TrapeziaArea(decimal B, decimal L, decimal B1, decimal L1);
        /// <summary>
        /// 高斯投影坐标计算经纬度
        /// </summary>
        /// <param name="x">坐标X值</param>
        /// <param name="y">坐标Y值</param>
        /// <param name="B">纬度</param>
        /// <param name="L">经度</param>
        /// <param name="center">中央子午线</param>
        /// <param name="BH">梯度带(投影带为B,增加带为BH)</param>
        void ComputeXYGeo(decimal x, decimal y, out decimal B, out decimal L, decimal center, decimal BH);
        /// <summary>
        /// 计算纬度的方法。
        /// </summary>
        /// <param name="y1">点Y坐标</param>
        /// <param name="bf">原点纬度</param>
        /// <param name="center">原点经度</param>
        /// <param name="B">纬度</param>
        /// <param name="L">经度</param>
        void getB(decimal y1, decimal bf, decimal center, out decimal B, out decimal L);
        /// <summary>
        /// 将弧度转化为度
        /// </summary>
        /// <param name="arc">弧度值</param>
        /// <returns>角度</returns>
        decimal TransArcToDegree(decimal arc);
        /// <summary>
        /// 将角度转化为弧度
        /// </summary>
        /// <param name="degree">角度值</param>
        /// <returns>弧度</returns>
        decimal TransDegreeToArc(decimal degree);
    }

    /// <summary>
    /// This has the same members as ICoordinate, except CalcEllipseArea, which takes only the
    /// points and no central meridian or band value. GetEllipseAreaForGlob obtains it from
    /// CreateCoordinateGlod and never checks the spatial reference name. Because of that, it cannot
    /// be swapped for an ICoordinate without supplying CenterL and BH. It also cannot stand in for
    /// the datum selection done in GetEllipseArea.
    /// </summary>
    public interface ICoordinate2
    {
        /// <summary>
        /// 计算地类面积
        /// </summary>
        /// <param name="pGeometry">待计算的图形</param>
        /// <returns></returns>
        double CalculateTerranArea(IGeometry pGeometry);
        /// <summary>
        /// 计算椭圆的面积方法。
        /// </summary>
        /// <param name="PointCollection">点集合</param>
        /// <returns>面积</returns>
        decimal CalcEllipseArea(IPointCollection PointCollection);
        /// <summary>
        /// 计算MAPX投影梯形的面积
        /// </summary>
        /// <param name="B">第一个点纬度</param>
        /// <param name="L">第一个点经度</param>
        /// <param name="B1">第二个点纬度</param>
        /// <param name="L1">第二个点经度</param>
        /// <returns>面积</returns>
        decimal TrapeziaArea(decimal B, decimal L, decimal B1, decimal L1);
        /// <summary>
        /// 高斯投影坐标计算经纬度
        /// </summary>
        /// <param name="x">坐标X值</param>
        /// <param name="y">坐标Y值</param>
        /// <param name="B">纬度</param>
        /// <param name="L">经度</param>
        /// <param name="center">中央子午线</param>
        /// <param name="BH">梯度带(投影带为B,增加带为BH)</param>
        void ComputeXYGeo(decimal x, decimal y, out decimal B, out decimal L, decimal center, decimal BH);
        /// <summary>
        /// 计算纬度的方法。
        /// </summary>
        /// <param name="y1">点Y坐标</param>
        /// <param name="bf">原点纬度</param>
        /// <param name="center">原点经度</param>
        /// <param name="B">纬度</param>
        /// <param name="L">经度</param>
        void getB(decimal y1, decimal bf, decimal center, out decimal B, out decimal L);
        /// <summary>
        /// 将弧度转化为度
        /// </summary>
        /// <param name="arc">弧度值</param>
        /// <returns>角度</returns>
        decimal TransArcToDegree(decimal arc);
        /// <summary>
        /// 将角度转化为弧度
        /// </summary>
        /// <param name="degree">角度值</param>
        /// <returns>弧度</returns>
        decimal TransDegreeToArc(decimal degree);
    }
    
}
