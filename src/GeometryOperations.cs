using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 常用的ARCGIS几何关系运算。
    /// 包括：相交、外部交、内部交、内部包含、外部包含、包含（包括内部和外部）、覆盖、边界等等。
    /// </summary>
    public class GeometryOperations
    {
        /// <summary>
        /// 简单验证面要素的几何要素合法性（是否有轻微交叉）。
        /// </summary>
        /// <param name="pgeo"></param>
        /// <returns></returns>
        public static bool RuleTopoSingleCheckerIPolygon(IGeometry pgeo)
        {
            ITopologicalOperator3 pto = pgeo as ITopologicalOperator3;
            // Clearing IsKnownSimple makes IsSimple re-check the geometry instead of trusting a
            // cached simple flag, so slight self-intersections are actually detected.
            pto.IsKnownSimple = false;
            return pto.IsSimple;
        }
        /// <summary>
        /// 根据传人的条件和输入的要素类生成一个几何集合。
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static IGeometry CreateGeometryFromEnumerator(IFeatureClass featureClass, IQueryFilter filter)
        {
            IEnumGeometry enumGeom = new EnumFeatureGeometryClass();
            IEnumGeometryBind enumGeomBind = enumGeom as IEnumGeometryBind;
            IGeometryFactory geomFactory = new GeometryEnvironmentClass() as IGeometryFactory;
            // The result is built from every feature of the class that matches the filter.
            enumGeomBind.BindGeometrySource(filter, featureClass);
            if (enumGeom == null)
                return null;
            return geomFactory.CreateGeometryFromEnumerator(enumGeom);
        }
        /// <summary>
        /// 传入一组要素链表，返回对这组要素进行所有几何操作后的几何对象
        /// </summary>
        /// <param name="listFeature"></param>
        /// <returns></returns>
        public static IGeometry GetFeatureUnionZoom(IList<IFeature> listFeature)
        {
            IGeometry shp = null;
            if (shp == null && listFeature != null && listFeature.Count != 0)
            {
                // A missing or empty first feature makes the whole result null, even when later
                // features have shapes. Later empty features are merely skipped.
                if (listFeature[0].ShapeCopy == null || listFeature[0].ShapeCopy.IsEmpty)//要素存在
                    return shp;
                IGeometry geoCopy = listFeature[0].ShapeCopy;//第一个
                ITopologicalOperator curTopo = geoCopy as ITopologicalOperator;
                for (int i = 1; i <= listFeature.Count - 1; i++)
                {
                    IGeometry nextShape = listFeature[i].ShapeCopy;
                    if (nextShape == null || nextShape.IsEmpty)
                        continue;
                    geoCopy = curTopo.Union(nextShape);
                    // Union returns a new geometry, so the operator must be re-taken from it
                    // before the next step.
                    curTopo = geoCopy as ITopologicalOperator;
                }
                // The result takes the spatial reference of the first feature's shape.
                geoCopy.SpatialReference = listFeature[0].Shape.SpatialReference;
                shp = geoCopy;
            }
            return shp;
        }
        /// <summary>
        /// 传入一组要素链表和缓冲值，返回对这组要素部局后进行所有几何操作后的几何对象
        /// </summary>
        /// <param name="listFeature"></param>
        /// <param name="pBuffer"></param>
        /// <returns></returns>
        public static IGeometry GetFeatureBoundaryUnionZoom(IList<IFeature> listFeature, double pBuffer)
        {
            IGeometry shp = null;
            if (shp == null && listFeature != null && listFeature.Count != 0)
            {
                IGeometry geoCopy = GetFeatureBoundary(listFeature[0], pBuffer);//第一个
                if (geoCopy == null)
                    return shp;
                IGeometry myGv = null;
                ITopologicalOperator curTopo = geoCopy as ITopologicalOperator;
                for (int i = 1; i <= listFeature.Count - 1; i++)//从第二个开始
                {
                    myGv = GetFeatureBoundary(listFeature[i], pBuffer);
                    // Any feature that is shapeless or not a polygon aborts the whole union and
                    // returns null.
                    if (myGv == null)
                        return shp;
                    geoCopy = curTopo.Union(myGv);
                    curTopo = geoCopy as ITopologicalOperator;
                }
                geoCopy.SpatialReference = listFeature[0].Shape.SpatialReference;
                shp = geoCopy;
            }
            return shp;
        }
        /// <summary>
        /// 传入一个要素和缓冲值，返回一个几何体
        /// </summary>
        /// <param name="pFeature"></param>
        /// <param name="pBuffer"></param>
        /// <returns></returns>
        public static IGeometry GetFeatureBoundary(IFeature pFeature, double pBuffer)
        {
            IGeometry shp = pFeature.ShapeCopy;//克隆素有者的几何副本
            if (shp == null)//要素存在
                return null;
            if (shp.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                // A polygon boundary is a polyline, so buffering it gives a band of pBuffer width
                // around the outline. With a zero buffer the bare polyline is returned.
                return GetBuffer((shp as ITopologicalOperator).Boundary, pBuffer);
            }
            return null;
        }
        /// <summary>
        /// 根据点集合，创建一个面
        /// </summary>
        /// <param name="pPointArray"></param>
        /// <param name="pSpatialReference"></param>
        /// <returns></returns>
        public static IGeometry CreatePolygonFeatures(IPointArray pPointArray, ISpatialReference pSpatialReference = null)
        {
            IPointArray myPArray = new PointArrayClass();
            for (int i = 0; i <= pPointArray.Count - 1; i++)
            {
                if (pSpatialReference == null)
                {
                    IPoint pinsertpoint1 = pPointArray.get_Element(i);
                    myPArray.Add(pinsertpoint1);
                }
                else
                {
                    //判断转换到的坐标是否在基准定义的范围内，在则保存，否则不保存
                    if (ValidateXYDomain(pPointArray.get_Element(i), pSpatialReference))
                    {
                        IPoint pinsertpoint = pPointArray.get_Element(i);
                        myPArray.Add(pinsertpoint);
                    }
                }
            }
            // If any point fell outside the XY domain, the method returns null rather than
            // building a partial shape. Without a spatial reference the counts always match.
            if (pPointArray.Count != myPArray.Count)
                return null;
            IPointCollection pPointCollection = new ESRI.ArcGIS.Geometry.PolygonClass();
            for (int i = 0; i <= myPArray.Count - 1; i++)
            {
                object missing = System.Type.Missing;
                object missing1 = System.Type.Missing;
                pPointCollection.AddPoint(myPArray.get_Element(i), ref missing, ref missing1);
            }
            // Repeating the first point closes the ring, so myPArray must hold at least one point.
            IPoint myPoint = myPArray.get_Element(0);
            object o = System.Type.Missing;
            object o2 = System.Type.Missing;
            pPointCollection.AddPoint(myPoint, ref o, ref o2);
            return pPointCollection as IPolygon;
        }
        /// <summary>
        /// 根据点集合，创建一个线
        /// </summary>
        /// <param name="pPointArray"></param>
        /// <param name="pSpatialReference"></param>
        /// <returns></returns>
        public static IGeometry CreatePolyLineFeatures(IPointArray pPointArray, ISpatialReference pSpatialReference = null)
        {
            IPointArray myPArray = new PointArrayClass();
            for (int i = 0; i <= pPointArray.Count - 1; i++)
            {
                if (pSpatialReference == null)
                {
                    IPoint pinsertpoint1 = pPointArray.get_Element(i);
                    myPArray.Add(pinsertpoint1);
                }
                else
                {
                    //判断转换到的坐标是否在基准定义的范围内，在则保存，否则不保存
                    if (ValidateXYDomain(pPointArray.get_Element(i), pSpatialReference))
                    {
                        IPoint pinsertpoint = pPointArray.get_Element(i);
                        myPArray.Add(pinsertpoint);
                    }
                }
            }
            if (pPointArray.Count != myPArray.Count)
                return null;
            IPointCollection pPointCollection = new ESRI.ArcGIS.Geometry.PolylineClass();
            for (int i = 0; i <= myPArray.Count - 1; i++)
            {
                object missing = System.Type.Missing;
                object missing1 = System.Type.Missing;
                pPointCollection.AddPoint(myPArray.get_Element(i), ref missing, ref missing1);
            }
            return pPointCollection as ESRI.ArcGIS.Geometry.IGeometry;
        }
        /// <summary>
        /// 验证指定的坐标点是否在基准指定的区域内
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pSpatialReference"></param>
        /// <returns></returns>
        private static bool ValidateXYDomain(IGeometry pGeo, ISpatialReference pSpatialReference)
        {
            double dminX, dmaxX, dminY, dmaxY;
            pSpatialReference.GetDomain(out dminX, out dmaxX, out dminY, out dmaxY);
            // A point exactly on a domain limit still counts as inside; it is rejected only if it
            // falls strictly beyond a limit.
            if (pGeo.Envelope.XMin < dminX || pGeo.Envelope.YMin < dminY || pGeo.Envelope.XMax > dmaxX || pGeo.Envelope.YMax > dmaxY)
            {
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// 根据一个几何和缓冲值创建一个缓冲区几何体
        /// </summary>
        /// <param name="curGeo"></param>
        /// <param name="bufferValue"></param>
        /// <returns></returns>
        public static IGeometry GetBuffer(IGeometry curGeo, double bufferValue)
        {
            // A zero distance returns the same instance without building a buffer.
            if (bufferValue == 0)
                return curGeo;
            IBufferConstruction bufferCon = new BufferConstructionClass();
            IGeometry bufferGeo = null;
            for (double i = bufferValue; i < bufferValue + 0.3; i++)
            {
                try
                {
                    bufferGeo = bufferCon.Buffer(curGeo, i);//创建缓冲区
                    // The buffer constructor is released right after its single use.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(bufferCon);
                    return bufferGeo;
                }
                catch (Exception ep)
                {
                    throw ep;
                }
            }
            return curGeo;
        }
        #region 平行线画法
        /// <summary>
        /// 获取与p0(x1,y1),p1(x1,y2),p2(x2,y2)三点所在直线的平行线（同侧） p1为参考点
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static IPoint getParallelPoint(IPoint p0, IPoint p1, IPoint p2, double distance)//distance 输入参数，为p0到p1的距离
        {
            double ax, ay, bx, by;
            double k1, k2, k3, k;//k1:p1到p2直线斜率，k2:p0到p1直线斜率，k3：p1到pi直线斜率，k为k2和k1夹角的角平分线的斜率
            double x, y;

            //计算出AB直线与BC直线之间的夹角的角平分线直线AT
            ay = p2.Y - p1.Y;
            ax = p2.X - p1.X;
            by = p1.Y - p0.Y;//p0,p1,p2
            bx = p1.X - p0.X;

            // A vertical segment has no finite slope, so its direction is set to ±π/2 from the
            // sign of dy.
            if (ax == 0)
            {
                k1 = Math.PI / 2;
                if (ay < 0)
                    k1 = -k1;
            }
            else
                k1 = Math.Atan(ay / ax);

            if (bx == 0)
            {
                k2 = Math.PI / 2;
                if (by < 0)
                    k2 = -k2;
            }
            else
                k2 = Math.Atan(by / bx);

            // Atan only returns values in (−π/2, π/2), so π is added when dx is negative to get
            // the full direction of travel.
            if (p2.X < p1.X)
                k1 = k1 + Math.PI;
            if (p1.X < p0.X)
                k2 = k2 + Math.PI;

            // k1 is the direction of p1→p2 and k2 that of p0→p1, so k3 = (k1 + k2 − π) / 2 is the
            // bisector of the corner at p1. For a straight eastward run, k1 = k2 = 0 gives k =
            // −π/2 and k3 = −π/2, so the point lands at p1 + (0, distance), on the left of travel.
            k = (k2 - k1 - Math.PI) / 2;
            k3 = k1 + k;

            //distancePB确保PI-m==distancep0P1
            double distancePB = distance / Math.Sin(k);
            double sina = Math.Sin(k3);
            double cosa = Math.Cos(k3);
            y = p1.Y + distancePB * sina;
            x = p1.X + distancePB * cosa;
            return new PointClass()
            {
                X = x,
                Y = y
            };
        }
        /// <summary>
        ///  计算新坐标点
        /// </summary>
        /// <param name="A">原坐标</param>
        /// <param name="distance"></param>
        /// <param name="angle">相扰于坐标点的角度</param>
        /// <returns></returns>
        public static IPoint GetPoint(IPoint A, double distance, double angle)
        {
            IPoint newPoint = null;
            // The angle is measured clockwise from north (+Y). For example, angle 90 with distance
            // 5 gives (A.X + 5, A.Y), and angle 0 gives (A.X, A.Y + 5).
            double oriAngle = (180 - angle) * Math.PI / 180;
            newPoint = new PointClass();
            newPoint.X = A.X + distance * Math.Sin(oriAngle);
            newPoint.Y = A.Y - distance * Math.Cos(oriAngle);
            return newPoint;
        }
        /// <summary>
        ///   求两坐标点角度
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double getAngle(IPoint p1, IPoint p2)
        {
            //直角三角形较长边
            double sidex = p2.X - p1.X;
            //直角三角形较短边
            double sidey = p2.Y - p1.Y;
            //直角三角形弧边长度
            double sidez = Math.Sqrt(Math.Pow(sidex, 2) + Math.Pow(sidey, 2));
            //直角三角形弧度
            double j = Math.Acos(sidex / sidez);
            //直角三角形角度
            double angle = 180 / (Math.PI / j);

            // Acos only yields 0..180, so the sign comes from dy. The result is counterclockwise
            // from +X in (−180, 180]; for example, (0,0)→(0,−1) gives −90. Coincident points make
            // sidez zero and produce NaN.
            if (sidey < 0)//负角度
            {
                angle = -angle;
            }
            else if (sidey == 0 && sidex < 0)//180度
            {
                angle = 180;
            }
            return angle;
        }
        /// <summary>
        ///  平行线画法，根据点集画平行线
        /// </summary>
        /// <param name="points">点集</param>
        /// <param name="pDistance">平行线距离</param>
        /// <param name="pOutPoints">输出结果</param>
        public static void PointsFromParalleLine(IPointCollection points, double pDistance, ref IPointCollection pOutPoints)
        {
            // pOutPoints must already hold at least as many points as the input, because
            // UpdatePoint only replaces existing vertices. The input is expected to have at least
            // two points.
            if (pOutPoints == null) return;
            for (int i = 0; i < points.PointCount; i++)
            {
                double angle = 0;

                IPoint myPoint = points.get_Point(i);

                if (i == points.PointCount - 1)//最后一个点
                    angle = getAngle(points.get_Point(i - 1), points.get_Point(i));
                else
                    angle = getAngle(points.get_Point(i), points.get_Point(i + 1));

                // Negating the counterclockwise-from-east angle turns it into the
                // clockwise-from-north bearing of the left-hand normal, matching the side that
                // getParallelPoint offsets to.
                myPoint = GetPoint(points.get_Point(i), pDistance, -angle);

                // From the third point onward, the corner at i−1 is recomputed from the bisector
                // of (i−2, i−1, i), overwriting the earlier perpendicular offset at that index.
                if (i > 1)
                {
                    myPoint = getParallelPoint(points.get_Point(i - 2), points.get_Point(i - 1), points.get_Point(i), pDistance);
                    pOutPoints.UpdatePoint(i - 1, myPoint);
                }
                // Only indices 0, 1 and the last point get a plain perpendicular shift. Index 1 is
                // overwritten again at i = 2, so every interior vertex ends up as a bisector
                // corner.
                if (i == points.PointCount - 1 || i <= 1)//如果是第一个点或者最后一个点，平移==修改坐标点
                {
                    myPoint = GetPoint(points.get_Point(i), pDistance, -angle);
                    pOutPoints.UpdatePoint(i, myPoint);
                }
            }
        }
        #endregion
    }

}
