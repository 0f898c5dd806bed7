/*
 * Static helpers for ArcGIS Engine geometry and feature editing: overlay operations (intersect,
 * difference, union, cut), spatial tests, breaking polygons into lines or parts, merging and
 * splitting features, finding features near a point or shape, and turning curves into straight
 * segments. Most geometry methods call Simplify on their inputs before using ITopologicalOperator
 * or IRelationalOperator, so the geometry objects callers pass in are changed in place.
 * Higher-level methods build on lower ones: IsInterSect, GetInterArea and Identify2 all go through
 * InterSect, and SplitFeature and MergeFeature use FeatureCopy to make new feature buffers.
 * Several methods release COM objects with ComReleaser after use, so a released object must not be
 * touched again.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.SystemUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// 空间查询接口
    /// </summary>
    public static class FeatureAPI
    {
        #region 拓扑线
        #region 多边形转线

        /// <summary>
        /// 图层转线
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public static List<IGeometry> FeatureToLine(IFeature pFeature)
        {
            // Starts empty, so a null feature or a feature with no shape gives an empty list
            // rather than null.
            List<IGeometry> poLines = new List<IGeometry>();
            try
            {
                if (pFeature != null && pFeature.Shape != null)
                {
                    // ShapeCopy is used so that the Simplify inside PolygonToLine works on a clone
                    // and leaves the feature's stored shape as it is.
                    poLines = PolygonToLine(pFeature.ShapeCopy);
                }

                return poLines;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 多边形转线
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static List<IGeometry> PolygonToLine(IGeometry pGeometry)
        {
            List<IGeometry> poLines = new List<IGeometry>();
            try
            {
                // Only polygons are converted; any other geometry type, or null, gives an empty
                // list.
                if (pGeometry != null && pGeometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    ITopologicalOperator poTopo = pGeometry as ITopologicalOperator;
                    if (poTopo == null)
                        return poLines;
                    // Simplify is needed before reading the ring bags, so that rings are correctly
                    // grouped into exterior and interior rings; it changes the caller's geometry
                    // in place.
                    poTopo.Simplify();
                    GeometryBag poGeometryBag = (GeometryBag)(poTopo as IPolygon4).ExteriorRingBag;

                    if (poGeometryBag == null)
                        return poLines;
                    IGeometryCollection pGeoCollection = (IGeometryCollection)poGeometryBag;

                    // The output keeps each exterior ring immediately followed by its own holes.
                    // For example, a polygon with one outer ring and one hole gives two polylines:
                    // the outer boundary, then the hole.
                    for (int j = 0; j < pGeoCollection.GeometryCount; j++)
                    {
                        IGeometry pTempGemoty = pGeoCollection.get_Geometry(j);
                        poLines.Add(PolygonToPolyline(pTempGemoty));

                        // get_InteriorRingBag only returns the holes that belong to this exterior
                        // ring, so holes are never matched to the wrong outer ring.
                        IGeometryBag innerRingBag = (poTopo as IPolygon4).get_InteriorRingBag(pTempGemoty as IRing);
                        if (innerRingBag != null)
                        {
                            IGeometryCollection innerCollection = innerRingBag as IGeometryCollection;
                            if (innerCollection != null)
                            {
                                for (int k = 0; k < innerCollection.GeometryCount; k++)
                                {
                                    IGeometry gbn = innerCollection.get_Geometry(k);
                                    poLines.Add(PolygonToPolyline(gbn));
                                }
                            }
                        }

                    }
                }

                return poLines;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 多边形几何体转线
        /// </summary>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        static IGeometry PolygonToPolyline(IGeometry pGeo)
        {
            try
            {
                // Only objects of the Ring class are handled; anything else, such as a non-ring
                // geometry, gives null instead of a polyline.
                if (pGeo == null) return null;
                Ring commonRing = pGeo as Ring;
                if (commonRing == null) return null;
                IPointCollection pPntCol = commonRing as IPointCollection;
                IGeometryCollection pNewGeoCol = new PolylineClass();

                // Each pair of consecutive vertices becomes its own one-segment path, starting at
                // index 1 so that i - 1 is always valid. For example, a closed square ring stored
                // as 5 points (the last repeating the first) gives a polyline with 4 separate
                // paths.
                for (int i = 1; i < pPntCol.PointCount; i++)
                {
                    ILine line = new LineClass();
                    // The line takes the ring's spatial reference so that its coordinates are read
                    // in the same system.
                    line.SpatialReference = pGeo.SpatialReference;

                    // Only vertex coordinates are used, so a curved ring segment is replaced by
                    // the straight chord between its end points.
                    line.PutCoords(pPntCol.get_Point(i - 1), pPntCol.get_Point(i));
                    ISegment segment = line;
                    ISegmentCollection pSegCol = new PathClass();
                    object obj = Type.Missing;
                    pSegCol.AddSegment(segment, ref obj, ref obj);

                    pNewGeoCol.AddGeometry(pSegCol as IGeometry, ref obj, ref obj);
                }
                // A ring with fewer than two points gives an empty polyline.
                return pNewGeoCol as IGeometry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 两个几何体的交集

        /// <summary>
        /// 两个几何体交集
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry InterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry pGeo = null;
                // Both inputs must be non-null; pGeo2 must also support ITopologicalOperator,
                // because it is simplified directly.
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator topo = pGeo1 as ITopologicalOperator;

                if (topo != null)
                {
                    topo.Simplify();
                    (pGeo2 as ITopologicalOperator).Simplify();
                    // The output dimension follows the lowest-dimension input. Any point gives a
                    // 0-dimension result; otherwise any polyline gives a 1-dimension result;
                    // otherwise (for example, polygon with polygon) pGeo2's own dimension is used.
                    // So polygon with polyline gives a polyline of the overlapping parts, not an
                    // area.
                    if (pGeo1.GeometryType == esriGeometryType.esriGeometryPoint || pGeo2.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        pGeo = topo.Intersect(pGeo2, esriGeometryDimension.esriGeometry0Dimension);
                    }
                    else if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolyline || pGeo2.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        pGeo = topo.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    }
                    else
                    {
                        pGeo = topo.Intersect(pGeo2, pGeo2.Dimension);
                    }

                    // The result is simplified too, so callers such as IsInterSect and
                    // GetInterArea can rely on IsEmpty and Area being consistent.
                    if (pGeo != null)
                        (pGeo as ITopologicalOperator).Simplify();

                    return pGeo;
                }

                // Reached when pGeo1 does not support ITopologicalOperator; callers treat this the
                // same as no overlap.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 两个几何体的差集

        /// <summary>
        /// Returns pGeo1 minus pGeo2, after simplifying pGeo1 in place. It returns null when either
        /// input is null or pGeo1 has no topological operator. The result is simplified before it
        /// is returned.
        /// </summary>
        public static IGeometry Difference(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator topo = pGeo1 as ITopologicalOperator;

                if (topo != null)
                {
                    topo.Simplify();
                    var pGeo = topo.Difference(pGeo2);
                    (pGeo as ITopologicalOperator).Simplify();

                    return pGeo;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 用线切割几何体
        /// <summary>
        /// 用线切割几何体
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static List<IGeometry> CutGeometry(IGeometry pGeo1, IPolyline pGeo2)
        {
            // The list holds zero to two parts: the left and right pieces of pGeo1 split by the
            // polyline. An empty list means null input, a non-topological pGeo1, or that neither
            // side produced any geometry.
            List<IGeometry> geoList = new List<IGeometry>();
            try
            {
                if (pGeo1 == null || pGeo2 == null) return geoList;
                ITopologicalOperator topo = pGeo1 as ITopologicalOperator;

                if (topo != null)
                {
                    topo.Simplify();
                    IGeometry leftGeo = null;
                    IGeometry rightGeo = null;
                    // Cut writes the pieces to the two out parameters. Empty pieces are filtered
                    // out below, so callers never get an empty geometry back.
                    topo.Cut(pGeo2, out leftGeo, out rightGeo);
                    if (leftGeo != null && !leftGeo.IsEmpty)
                    {
                        geoList.Add(leftGeo);
                    }
                    if (rightGeo != null && !rightGeo.IsEmpty)
                    {
                        geoList.Add(rightGeo);
                    }
                }
                return geoList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 几何体相交(仅包括面相交)
        /// <summary>
        /// 两个几何体是否相交
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsInterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            IGeometry pGeo = null;
            try
            {
                // The overlap comes from InterSect, so its dimension rule applies: two polygons
                // are tested by area overlap, while a polygon and a polyline are tested by shared
                // linework.
                pGeo = InterSect(pGeo1, pGeo2);
                if (pGeo == null || pGeo.IsEmpty)
                    return false;
                // A result with no dimension counts as a hit only if it has an area. Empty or
                // dimensionless results give false.
                if (pGeo.Dimension == esriGeometryDimension.esriGeometryNoDimension && !(pGeo is IArea))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The intersection result is released whatever the outcome. The inputs are not
                // released; they stay owned by the caller but have been simplified.
                if (pGeo != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pGeo);
            }
        }
        #endregion

        #region 两个几何体是否邻接

        /// <summary>
        /// 两个几何体是否相邻
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsAdjacent(IGeometry pGeo1, IGeometry pGeo2)
        {
            bool result = false;
            IGeometry pGeo = null;
            try
            {
                // Touches is true when the shapes share boundary but not interior. pGeo1 must
                // support IRelationalOperator, otherwise the call fails on null.
                result = (pGeo1 as IRelationalOperator).Touches(pGeo2);
                if (result)
                {
                    ITopologicalOperator topo = pGeo1 as ITopologicalOperator;
                    if (topo != null)
                    {

                        topo.Simplify();

                        (pGeo2 as ITopologicalOperator).Simplify();


                        // Touching alone also covers contact at a single corner. Asking for a
                        // 1-dimension intersection keeps only shared edges of non-zero length, so
                        // two squares that meet only at one corner give an empty result and are
                        // not adjacent.
                        pGeo = topo.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);

                        if (pGeo == null)
                        {
                            result = false;
                        }
                        else if (pGeo.IsEmpty)
                        {
                            result = false;
                        }
                    }
                }
                // If pGeo1 has no topological operator, the plain Touches result is returned
                // without the edge check.
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pGeo != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pGeo);
            }
        }
        #endregion

        #endregion

        #region 包含点的图形在点集的下标

        /// <summary>
        /// 包含点的图形在点集的下标
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        public static int IsInterSect(IPoint pPoint, IGeometry pGeo)
        {
            // Returns a vertex index, not a part index. The value is the position j within the
            // first part that has a vertex matching pPoint, or -1 if no vertex matches. Both
            // arguments must be non-null, because IsEmpty is read before any null check.
            int index = -1;
            if (pPoint.IsEmpty || pGeo.IsEmpty)
                return index;
            IGeometryCollection pGeoColl = pGeo as IGeometryCollection;
            if (pGeoColl != null)
            {
                for (int i = 0; i < pGeoColl.GeometryCount; i++)
                {
                    // Each part must expose IPointCollection, such as a path or ring; other kinds
                    // of part would leave pPointCol null.
                    IPointCollection pPointCol = pGeoColl.get_Geometry(i) as IPointCollection;
                    for (int j = 0; j < pPointCol.PointCount; j++)
                    {
                        ITopologicalOperator topo = pPointCol.get_Point(j) as ITopologicalOperator;
                        if (topo != null)
                        {
                            // Intersecting a vertex with the point at the point's own dimension is
                            // non-empty only when the two coincide.
                            IGeometry tempGeo = topo.Intersect(pPoint, pPoint.Dimension);
                            if (tempGeo != null && !tempGeo.IsEmpty)
                            {
                                index = j;
                                break;
                            }
                        }
                    }
                    // Stops at the first match, so when a point sits on vertices in several parts,
                    // the earliest part and the earliest vertex win.
                    if (index != -1)
                        break;
                }
            }
            return index;
        }
        #endregion

        #region 获取相交后的面积
        /// <summary>
        /// Returns the area of overlap of the two geometries. Both inputs are released right after
        /// intersecting, so the caller must not use pGeo1 or pGeo2 after this call.
        /// </summary>
        public static double GetInterArea(IGeometry pGeo1, IGeometry pGeo2)
        {
            IGeometry pSingle = InterSect(pGeo1, pGeo2);
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pGeo1);
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pGeo2);
            if (pSingle == null || pSingle.IsEmpty)
                return 0;
            IArea area = pSingle as IArea;
            // Overlaps smaller than 1 square unit in the geometry's units count as 0. For example,
            // an overlap of 0.4 returns 0 and an overlap of 12.5 returns 12.5.
            if (area == null || area.Area < 1)
                return 0;
            double ret = area.Area;
            // The intersection is released only on the path that returns a real area.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pSingle);
            return ret;
        }
        #endregion

        #region 几何体包含
        /// <summary>
        /// 几何体包含(仅包括面包含)
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsContains(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                // Each geometry is simplified only if it is not already known to be simple, so
                // geometries that are already simple are not reprocessed.
                ITopologicalOperator topo = pGeo1 as ITopologicalOperator;
                if (topo != null && !topo.IsKnownSimple)
                {
                    topo.Simplify();
                }
                ITopologicalOperator topo2 = pGeo2 as ITopologicalOperator;
                if (topo2 != null && !topo2.IsKnownSimple)
                {
                    topo2.Simplify();
                }
                IRelationalOperator pRelOper = pGeo1 as IRelationalOperator;
                if (pRelOper != null)
                {
                    // Contains is true only when pGeo2 lies entirely inside pGeo1. It returns
                    // false when pGeo1 has no relational operator.
                    return pRelOper.Contains(pGeo2);
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 两个多边形交点长度
        /// <summary>
        /// Returns the length of the boundary the two polygons share, taken from their 1-dimension
        /// intersection. iPolygon1 must support ITopologicalOperator, and the intersection must
        /// come back as a polyline, for Length to be read.
        /// </summary>
        public static double LengthOfSide(IGeometry iPolygon1, IGeometry iPolygon2)
        {
            IPolyline pline = (iPolygon1 as ITopologicalOperator).Intersect(iPolygon2, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
            return pline.Length;
        }
        #endregion

        #region 图斑拷贝
        /// <summary>
        /// Makes a new, unsaved feature buffer in the source's own feature class and fills it with
        /// the source's attributes. The buffer is returned typed as IFeature; nothing is written to
        /// the table until the caller stores it.
        /// </summary>
        public static IFeature FeatureCopy(IFeature source, List<string> ignoreFields = null)
        {
            try
            {
                IFeatureBuffer pTarFeatureBuffer = ((IFeatureClass)source.Class).CreateFeatureBuffer();
                FeatureCopy(source, pTarFeatureBuffer, ignoreFields);
                return pTarFeatureBuffer as IFeature;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static void FeatureCopy(IFeature source, IFeatureBuffer target, List<string> ignoreFields = null)
        {
            // Walks the target's fields and looks each one up by name in the source, so fields are
            // matched by name, not by position.
            for (int i = 0; i < target.Fields.FieldCount; i++)
            {
                IField field = target.Fields.get_Field(i);
                // Only editable fields are written, so fields the buffer does not allow to be set
                // are never assigned. Names in ignoreFields are skipped even when editable.
                if (field.Editable)
                {
                    if (!(ignoreFields != null && ignoreFields.Contains(field.Name)))
                    {
                        int index = source.Fields.FindField(field.Name);
                        if (index > -1)
                        {
                            try
                            {
                                // A value that cannot be assigned to one field is dropped, and
                                // copying goes on with the next field, so a single bad field does
                                // not stop the copy.
                                target.set_Value(i, source.get_Value(index));
                            }
                            catch
                            {
                                //ignore
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 合并图斑
        public static IFeature MergeFeature(List<IFeature> features)
        {
            try
            {
                if (features == null || features.Count == 0)
                    return null;
                // A single feature is returned as is, not copied, so callers get back the very
                // object they passed in.
                if (features.Count == 1)
                    return features[0];
                IFeature mainFeature = features[0];
                // The merged result takes its attributes from the first feature in the list; the
                // others give only their shapes.
                IFeature targetFeature = FeatureCopy(mainFeature);
                ITopologicalOperator2 poTopo = mainFeature.Shape as ITopologicalOperator2;
                // Features are compared by reference, so only the first feature object itself is
                // skipped; any other entry, including a second reference to an equal feature, is
                // unioned in.
                foreach (IFeature feature in features)
                {
                    if (feature != mainFeature)
                    {
                        (feature.Shape as ITopologicalOperator).Simplify();
                        poTopo.Simplify();
                        // Each union yields a new geometry, and the running result is carried
                        // forward. The shapes of the other features are simplified before each
                        // union; Simplify is called on the objects returned by their Shape
                        // property.
                        poTopo = poTopo.Union(feature.Shape) as ITopologicalOperator2;
                    }
                }
                if (!poTopo.IsSimple)
                    poTopo.Simplify();
                // The merged shape goes onto the unsaved copy, so none of the input features are
                // changed or deleted here.
                targetFeature.Shape = poTopo as IGeometry;
                return targetFeature;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 合并几何体
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometry MergeGeometry(List<IGeometry> pGeometry)
        {
            try
            {
                if (pGeometry == null || pGeometry.Count == 0)
                    return null;
                // A single geometry is returned as the same instance, without simplifying it.
                if (pGeometry.Count == 1)
                    return pGeometry[0];
                IGeometry mainGeometry = pGeometry[0];
                // The first geometry starts the running union; it and every other geometry must
                // support ITopologicalOperator2.
                ITopologicalOperator2 poTopo = mainGeometry as ITopologicalOperator2;
                foreach (IGeometry iGeometry in pGeometry)
                {
                    if (iGeometry != mainGeometry)
                    {
                        (iGeometry as ITopologicalOperator2).Simplify();
                        poTopo.Simplify();
                        // Each step unions the running result with the next geometry, so the order
                        // of the list affects only the intermediate results, not which areas end
                        // up covered.
                        poTopo = poTopo.Union(iGeometry) as ITopologicalOperator2;
                    }
                }
                if (!poTopo.IsSimple)
                    poTopo.Simplify();
                return poTopo as IGeometry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 图层分割
        public static List<IFeature> SplitFeature(IFeature features, IPolyline splitLine)
        {
            // Only polygons and polylines can be cut; other types throw before any work is done.
            if (features.Shape.GeometryType != esriGeometryType.esriGeometryPolygon && features.Shape.GeometryType != esriGeometryType.esriGeometryPolyline)
            {
                throw new Exception("无法分割除面和线之外的图形");
            }

            List<IFeature> featureList = new List<IFeature>();

            ITopologicalOperator4 topo = features.Shape as ITopologicalOperator4;
            try
            {
                IGeometry leftGeo;
                IGeometry rightGeo;
                // Cut is inside the try, so if the cut throws, the catch below returns the
                // original feature on its own.
                topo.Cut(splitLine, out leftGeo, out rightGeo);
                if (!leftGeo.IsEmpty)
                {
                    // Each non-empty side becomes an unsaved copy of the feature with all
                    // attributes and the side's shape; the original feature is not changed.
                    IFeature targetFeature = FeatureCopy(features);
                    targetFeature.Shape = leftGeo;
                    featureList.Add(targetFeature);
                }
                if (!rightGeo.IsEmpty)
                {
                    IFeature targetFeature = FeatureCopy(features);
                    targetFeature.Shape = rightGeo;
                    featureList.Add(targetFeature);
                }
            }
            catch
            {
                // On failure the result is just the original feature, so a count of 1 means the
                // feature was not split.
                featureList.Add(features);
                return featureList;
            }

            return featureList;
        }

        /// <summary>
        /// 分割图斑
        /// </summary>
        /// <param name="features"></param>
        /// <param name="splitLine"></param>
        /// <returns></returns>
        public static List<IFeature> SplitFeature(List<IFeature> features, IPolyline splitLine, out List<IFeature> splitedList)
        {
            List<IFeature> featureList = new List<IFeature>();
            // splitedList gets every input feature that was cut into more than one piece, so
            // callers can delete or replace those originals after storing the new pieces.
            splitedList = new List<IFeature>();
            foreach (var feature in features)
            {
                List<IFeature> splitedRetList = SplitFeature(feature, splitLine);
                // The returned list mixes unsaved copies (for features that were cut) with the
                // original objects (for features the line did not split).
                featureList.AddRange(splitedRetList);
                if (splitedRetList.Count > 1)
                {
                    splitedList.Add(feature);
                }
            }
            return featureList;
        }
        #endregion

        #region 线从点处打断
        /// <summary>
        /// 线从点处打断，多条以后最多有一个polyline
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pLine"></param>
        /// <returns></returns>
        public static List<IPolyline> SplitLineAtPoint(IPoint pPoint, IPolyline pLine)
        {
            List<IPolyline> polylines = new List<IPolyline>();
            // polyline refers to the same object as pLine, so the split below changes the caller's
            // polyline in place.
            IPolycurve polyline = pLine;

            bool splitHappened;
            int newPartIndex, newSegmentIndex;

            // The false argument means the point is not projected onto the line, and the true
            // argument makes the split start a new part instead of only adding a vertex.
            polyline.SplitAtPoint(pPoint, false, true, out splitHappened, out newPartIndex, out newSegmentIndex);
            if (splitHappened)
            {
                IGeometryCollection pGeometries = (IGeometryCollection)polyline;
                // Every part of the polyline becomes its own single-path polyline. A line that
                // already had several parts gives those parts as well, not just the two pieces at
                // the point.
                for (int j = 0; j < pGeometries.GeometryCount; j++)
                {
                    IGeometry pGeometry = new PolylineClass();
                    IGeometryCollection pGeometryCollection = (IGeometryCollection)pGeometry;
                    IGeometry pPath = pGeometries.get_Geometry(j);
                    pGeometryCollection.AddGeometries(1, ref pPath);
                    polylines.Add(pGeometryCollection as IPolyline);
                }
            }
            else
            {
                // When no split happens (for example, the point is not on the line), the input
                // polyline is returned unchanged as the only item.
                polylines.Add(pLine);
            }
            return polylines;
        }
        #endregion

        #region 吸附

        /// <summary>
        /// 吸附功能
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pLayers"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static List<IFeature> Snapping(IPoint pPoint, List<IFeatureLayer> pLayers, int buffer = 5)
        {
            List<IFeature> iFeatures = new List<IFeature>();
            try
            {
                if (pPoint != null && pLayers != null)
                {
                    foreach (IFeatureLayer pFeatureLayer in pLayers)
                    {
                        IIdentify pIdentify = pFeatureLayer as IIdentify;
                        if (pIdentify != null)
                        {
                            // The search area is the envelope of a circle of radius buffer around
                            // the point, in the point's map units. For example, a point at (100,
                            // 200) with buffer 5 searches the square from (95, 195) to (105, 205).
                            IGeometry pGeo = (pPoint as ITopologicalOperator).Buffer(buffer).Envelope;
                            // Every layer is searched separately and all hits are added to one
                            // list, so a feature found in two layers appears twice.
                            IArray array = pIdentify.Identify(pGeo);
                            if (array != null)
                            {
                                for (int i = 0; i < array.Count; i++)
                                {
                                    IRowIdentifyObject rioBase = (array.get_Element(i) as IRowIdentifyObject);
                                    if (rioBase != null)
                                    {
                                        IFeature tempFeature = rioBase.Row as IFeature;
                                        iFeatures.Add(tempFeature);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return iFeatures;
        }

        /// <summary>
        /// 吸附功能
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayers"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static List<IFeature> Snapping(IGeometry pGeo, List<IFeatureLayer> pLayers, double buffer = 0.0001)
        {
            List<IFeature> iFeatures = new List<IFeature>();
            try
            {
                // Returns an empty list for null or empty geometry, or no layers, instead of null.
                if (pGeo == null || pGeo.IsEmpty || pLayers == null)
                    return iFeatures;

                foreach (IFeatureLayer pFeatureLayer in pLayers)
                {
                    IIdentify pIdentify = pFeatureLayer as IIdentify;
                    if (pIdentify != null)
                    {
                        ITopologicalOperator pTopology = pGeo as ITopologicalOperator;
                        if (pTopology != null)
                        {
                            // The input is simplified in place, and this repeats for every layer.
                            // The emptiness check after it matters because Simplify can leave a
                            // bad geometry empty.
                            pTopology.Simplify();

                            if (pGeo != null && !pGeo.IsEmpty)
                            {
                                // The default buffer of 0.0001 widens the shape very slightly
                                // before taking its envelope, so a shape lying exactly on a
                                // boundary still finds the feature. The search area is this
                                // bounding box, not the exact shape.
                                IGeometry pGeometry = pTopology.Buffer(buffer).Envelope;
                                if (pGeometry != null && !pGeometry.IsEmpty)
                                {
                                    pTopology = pGeometry as ITopologicalOperator;
                                    if (pTopology != null)
                                    {
                                        pTopology.Simplify();
                                    }

                                    // Each row hit in this box is added without testing the real
                                    // geometry, so features near the shape's bounding box can also
                                    // be returned.
                                    IArray array = pIdentify.Identify(pGeometry);
                                    if (array != null)
                                    {
                                        if (array.Count > 0)
                                        {
                                            for (int i = 0; i < array.Count; i++)
                                            {
                                                IRowIdentifyObject rioBase = (array.get_Element(i) as IRowIdentifyObject);
                                                if (rioBase != null)
                                                {
                                                    IFeature tempFeature = rioBase.Row as IFeature;
                                                    iFeatures.Add(tempFeature);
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
                throw ex;
            }
            return iFeatures;
        }
        #endregion

        #region 获取几何图形相交的图斑集合
        /// <summary>
        /// 点击到的图斑集合
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayer"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static List<IFeature> Identify(IGeometry pGeo, ILayer pLayer, double buffer = 0.0001)
        {
            List<IFeature> iFeatures = new List<IFeature>();
            try
            {
                if (pGeo != null && !pGeo.IsEmpty && pLayer != null)
                {
                    IIdentify pIdentify = pLayer as IIdentify;
                    if (pIdentify == null)
                        return iFeatures;
                    // The geometry is passed to Identify unchanged and every returned row is
                    // added, with no further geometry test.
                    IArray array = pIdentify.Identify(pGeo);
                    if (array == null)
                        return iFeatures;
                    for (int i = 0; i < array.Count; i++)
                    {
                        IRowIdentifyObject rioBase = (array.get_Element(i) as IRowIdentifyObject);
                        if (rioBase != null)
                        {
                            IFeature tempFeature = rioBase.Row as IFeature;
                            iFeatures.Add(tempFeature);
                        }
                    }
                    // The identify array is released once its rows have been read. The features
                    // taken from it stay in use by the caller.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(array);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return iFeatures;
        }


        public static List<IFeature> Identify2(IGeometry pGeo, ILayer pLayer)
        {
            List<IFeature> iFeatures = new List<IFeature>();
            try
            {
                if (pGeo != null && !pGeo.IsEmpty && pLayer != null)
                {
                    IIdentify pIdentify = pLayer as IIdentify;
                    if (pIdentify == null)
                        return iFeatures;
                    IArray array = pIdentify.Identify(pGeo);
                    if (array == null)
                        return iFeatures;
                    for (int i = 0; i < array.Count; i++)
                    {
                        IRowIdentifyObject rioBase = (array.get_Element(i) as IRowIdentifyObject);
                        if (rioBase != null)
                        {
                            IFeature tempFeature = rioBase.Row as IFeature;
                            // Identify's hits are filtered by a true intersection test. ShapeCopy
                            // keeps the Simplify done inside InterSect off the stored shape, but
                            // pGeo itself is simplified on every call.
                            IGeometry tempGeo = InterSect(tempFeature.ShapeCopy, pGeo);
                            if (tempGeo != null && !tempGeo.IsEmpty)
                            {
                                iFeatures.Add(tempFeature);
                                // The intersection geometry is released only for features that are
                                // kept; empty results are left to the runtime.
                                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(tempGeo);
                            }
                        }
                    }
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(array);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return iFeatures;
        }
        #endregion

        #region 按外圆环进行打散多部件图形
        /// <summary>
        /// Splits a polygon into one polygon for each exterior ring, each keeping its own holes and
        /// the input's spatial reference. It returns null, not an empty list, for null, empty or
        /// non-topological input, or when no part is produced.
        /// </summary>
        public static List<IGeometry> DissolveGeometryByRing(IGeometry pGeometry)
        {
            try
            {
                var pSpatialReference = pGeometry == null ? null : pGeometry.SpatialReference;
                List<IGeometry> iGeometryList = null;
                if (pGeometry == null)
                {
                    return null;
                }

                if (pGeometry.IsEmpty)
                {
                    return null;
                }
                ITopologicalOperator poTopo = pGeometry as ITopologicalOperator;

                if (poTopo == null)
                {
                    return null;
                }
                // Simplify is done before reading the rings so each hole is grouped under the
                // right exterior ring. Emptiness is checked again afterwards because Simplify can
                // leave nothing.
                poTopo.Simplify();
                if (pGeometry.IsEmpty)
                {
                    return null;
                }
                // The cast to IPolygon4 means the input must be a polygon; other geometry types
                // fail here and the exception goes to the caller.
                GeometryBag poGeometryBag = (GeometryBag)(poTopo as IPolygon4).ExteriorRingBag;

                if (poGeometryBag == null)
                {
                    return null;
                }

                IGeometryCollection pGeoCollection = (IGeometryCollection)poGeometryBag;

                for (int j = 0; j < pGeoCollection.GeometryCount; j++)
                {
                    IGeometryCollection geometry = new PolygonClass();
                    IGeometry pTempGemoty = pGeoCollection.get_Geometry(j);
                    if (pTempGemoty == null)
                        continue;
                    geometry.AddGeometry(pTempGemoty);
                    // Only holes inside this outer ring are added, so the parts that come back
                    // never share holes.
                    IGeometryBag innnerRingBag = (poTopo as IPolygon4).get_InteriorRingBag(pTempGemoty as IRing);
                    if (innnerRingBag != null)
                    {
                        IGeometryCollection innerCollection = innnerRingBag as IGeometryCollection;
                        if (innerCollection != null)
                        {
                            for (int k = 0; k < innerCollection.GeometryCount; k++)
                            {
                                IGeometry gbn = innerCollection.get_Geometry(k);
                                if (gbn == null)
                                    continue;
                                geometry.AddGeometry(gbn);
                            }
                            // A part is added to the result only inside this branch, that is, when
                            // an interior ring bag came back for its exterior ring, even if that
                            // bag holds no rings.
                            if (iGeometryList == null)
                                iGeometryList = new List<IGeometry>();
                            (geometry as IGeometry).SpatialReference = pSpatialReference;
                            iGeometryList.Add(geometry as IGeometry);
                        }
                    }
                }

                return iGeometryList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 多条线几何体生成多边形几何体
        public static IGeometry ConstructPolygonFromPolyline(IPolyline pPolyline)
        {
            IGeometry pGeometry = null;
            try
            {
                // An empty polygon, not null, is returned for a null or empty polyline.
                IGeometryCollection pPolygon = new PolygonClass();
                if (pPolyline == null || pPolyline.IsEmpty)
                    return pPolygon as IGeometry;

                IGeometryCollection pTempGeoCol = pPolyline as IGeometryCollection;
                ISegmentCollection pSegColl = null;
                ISegment pSegment = null;
                object Missing = Type.Missing;

                // Each path of the polyline becomes one ring, with its segments copied in the same
                // order, so a polyline of 3 paths gives a polygon of 3 rings.
                for (int i = 0; i < pTempGeoCol.GeometryCount; i++)
                {
                    ISegmentCollection pTempSegCol = pTempGeoCol.get_Geometry(i) as ISegmentCollection;
                    pSegColl = new RingClass();
                    for (int j = 0; j < pTempSegCol.SegmentCount; j++)
                    {
                        pSegment = pTempSegCol.get_Segment(j);
                        pSegColl.AddSegment(pSegment, ref Missing, ref Missing);
                    }
                    pPolygon.AddGeometry(pSegColl as IGeometry, ref Missing, ref Missing);
                }

                pGeometry = pPolygon as IGeometry;

                if (pGeometry != null && !pGeometry.IsEmpty)
                {
                    ITopologicalOperator pTopology = pGeometry as ITopologicalOperator;
                    // Simplify is run only when the polygon is not known to be simple; it puts
                    // rings into a valid polygon form before the result is returned.
                    if (!pTopology.IsKnownSimple)
                        pTopology.Simplify();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return pGeometry;
        }
        #endregion

        #region 多部件拆分为单部件
        /// <summary>
        /// Breaks each multipart feature into single-part features and writes them at once: the
        /// first part replaces the original's shape and each other part goes to a new feature in
        /// the same class. Features that are neither polygons nor polylines are left alone.
        /// </summary>
        public static void SplitMultipartFeature(List<IFeature> SelectedFeature)
        {
            try
            {
                foreach (IFeature SelectedFT in SelectedFeature)
                {
                    // Work is done on a copy of the shape, so the original geometry is replaced
                    // only by the explicit Shape assignments below.
                    IGeometry pTempGeometry = SelectedFT.ShapeCopy;
                    ITopologicalOperator poTopo = pTempGeometry as ITopologicalOperator;
                    if (poTopo != null)
                    {
                        poTopo.Simplify();
                        if (SelectedFT.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPolygon)
                        {
                            // For polygons, a part means one exterior ring plus the holes inside
                            // it, so a hole never becomes a feature of its own.
                            var pPolygonBag = ((GeometryBag)((IPolygon4)poTopo).ExteriorRingBag);

                            if (pPolygonBag != null)
                            {
                                IGeometryCollection pGeometryCollection = (IGeometryCollection)pPolygonBag;
                                for (int i = 0; i < pGeometryCollection.GeometryCount; i++)
                                {
                                    IGeometryCollection geometry = new PolygonClass();
                                    IGeometry pTempGemoty = pGeometryCollection.get_Geometry(i);

                                    if (pTempGemoty != null && !pTempGemoty.IsEmpty)
                                    {
                                        geometry.AddGeometry(pTempGemoty);
                                        IGeometryBag innnerRingBag = (poTopo as IPolygon4).get_InteriorRingBag(pTempGemoty as IRing);
                                        if (innnerRingBag != null)
                                        {
                                            IGeometryCollection innerCollection = innnerRingBag as IGeometryCollection;
                                            if (innerCollection != null)
                                            {
                                                for (int j = 0; j < innerCollection.GeometryCount; j++)
                                                {
                                                    IGeometry gbn = innerCollection.get_Geometry(j);
                                                    if (gbn != null && !gbn.IsEmpty)
                                                    {
                                                        geometry.AddGeometry(gbn);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (geometry is IGeometry && !(geometry as IGeometry).IsEmpty)
                                    {
                                        // The first exterior ring (i == 0) keeps the original
                                        // feature's row; every other ring gets a new row.
                                        if (i == 0)
                                        {
                                            SelectedFT.Shape = geometry as IGeometry;
                                            SelectedFT.Store();
                                        }
                                        else
                                        {
                                            IFeature NewFT = (SelectedFT.Class as IFeatureClass).CreateFeature();
                                            (SelectedFT as IFeatureEdit).SplitAttributes(NewFT);
                                            (geometry as IGeometry).SpatialReference = SelectedFT.ShapeCopy.SpatialReference;
                                            NewFT.Shape = geometry as IGeometry;
                                            NewFT.Store();
                                        }
                                    }
                                }
                            }
                        }
                        else if (SelectedFT.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPolyline)
                        {
                            IGeometryCollection pGeometryCollection = pTempGeometry as IGeometryCollection;
                            int nPartsCount = pGeometryCollection.GeometryCount;
                            // Single-part polylines are skipped and are neither changed nor
                            // stored.
                            if (nPartsCount > 1)
                            {
                                //第一步 给删除添加新的要素 去除第零部分 从第一部分开始
                                for (int i = 1; i < nPartsCount; i++)
                                {
                                    IFeature NewFT = (SelectedFT.Class as IFeatureClass).CreateFeature();
                                    (SelectedFT as IFeatureEdit).SplitAttributes(NewFT);
                                    IGeometry pGeometry = pGeometryCollection.get_Geometry(i);
                                    IPointCollection pPointCollection = pGeometry as IPointCollection;
                                    IPointCollection pNewPointCollection = new PolylineClass();
                                    // Each part is rebuilt from its vertices into a fresh
                                    // polyline, so every segment of the copy is a straight line
                                    // between consecutive vertices.
                                    for (int j = 0; j < pPointCollection.PointCount; j++)
                                    {
                                        pNewPointCollection.AddPoint(pPointCollection.get_Point(j));
                                    }
                                    pGeometry = pNewPointCollection as IGeometry;
                                    pGeometry.SpatialReference = SelectedFT.ShapeCopy.SpatialReference;
                                    NewFT.Shape = pGeometry;
                                    NewFT.Store();
                                }
                                //第二步 把第零部分添加为新的几何体给它

                                IGeometry pFirstGeometry = pGeometryCollection.get_Geometry(0);

                                IPointCollection pPointCol = pFirstGeometry as IPointCollection;
                                IPointCollection pNewPointCol = new PolylineClass();
                                for (int i = 0; i < pPointCol.PointCount; i++)
                                {
                                    pNewPointCol.AddPoint(pPointCol.get_Point(i));
                                }
                                pFirstGeometry = pNewPointCol as IGeometry;
                                pFirstGeometry.SpatialReference = SelectedFT.ShapeCopy.SpatialReference;
                                // The original feature takes part 0 only after parts 1 onward are
                                // stored as new features; Store is called even if part 0 came out
                                // empty, in which case the old shape stays.
                                if (pFirstGeometry != null && !pFirstGeometry.IsEmpty)
                                {
                                    SelectedFT.Shape = pFirstGeometry;
                                }
                                SelectedFT.Store();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 几何体转Polyline
        /// <summary>
        /// 如果几何体是椭圆形或者是曲线，先将其转换为折线
        /// </summary>
        /// <param name="newGeometry"></param>
        /// <returns></returns>
        public static bool ArcToPolyline(ref IGeometry newGeometry)
        {
            bool isCircle = false;
            try
            {
                if (newGeometry == null || newGeometry.IsEmpty)
                    return false;

                // Only geometries made of segments (polylines and polygons) are handled; points
                // and other shapes return false without any change.
                ISegmentCollection pSegCollection = newGeometry as ISegmentCollection;
                if (pSegCollection == null || pSegCollection.SegmentCount <= 0)
                    return false;

                // SegmentCount is read again on each pass because a replacement can insert several
                // segments. The inserted pieces are straight lines, so they do not match the curve
                // test when the loop reaches them.
                for (int iSeg = 0; iSeg < pSegCollection.SegmentCount; iSeg++)
                {
                    ISegment pSegement = pSegCollection.get_Segment(iSeg);
                    if (pSegement.GeometryType == esriGeometryType.esriGeometryCircularArc || pSegement.GeometryType == esriGeometryType.esriGeometryBezier3Curve || pSegement.GeometryType == esriGeometryType.esriGeometryEllipticArc)
                    {
                        isCircle = true;
                        // A curve is cut into pieces of about 70 units or less. For example, an
                        // arc of length 150 gives ceil(150 / 70) = 3, which is passed to
                        // ConstructDivideEqual, and the curve is replaced by straight segments
                        // through the points it makes.
                        if (pSegCollection.get_Segment(iSeg).Length > 70)
                        {
                            int newPartCount = (int)Math.Ceiling(pSegement.Length / 70);
                            ICurve pCurve = pSegement;
                            IPointCollection pPointColl = new PolylineClass();
                            IConstructMultipoint pNewGeo = new MultipointClass();
                            pNewGeo.ConstructDivideEqual(pCurve, newPartCount);
                            pPointColl.SetPointCollection(pNewGeo as IPointCollection);
                            //更改点集合
                            pSegCollection.ReplaceSegmentCollection(iSeg, 1, pPointColl as ISegmentCollection);
                        }
                        else
                        {
                            // A curve of 70 units or less is replaced by one straight segment from
                            // its start to its end point.
                            IPolyline newLineSegement = new PolylineClass();
                            newLineSegement.FromPoint = pSegement.FromPoint;
                            newLineSegement.ToPoint = pSegement.ToPoint;
                            newLineSegement.SpatialReference = newGeometry.SpatialReference;
                            pSegCollection.ReplaceSegmentCollection(iSeg, 1, newLineSegement as ISegmentCollection);
                        }
                    }
                }
                if (isCircle)
                {
                    // The replacements were made on the caller's own geometry, so this assignment
                    // points at the same object, which is then simplified if needed.
                    newGeometry = pSegCollection as IGeometry;
                    ITopologicalOperator pTopology = newGeometry as ITopologicalOperator;
                    if (!pTopology.IsKnownSimple)
                        pTopology.Simplify();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // True means at least one circular, elliptic or Bezier segment was found and replaced.
            return isCircle;
        }
        #endregion

        #region 比较几何图形是否相等
        /// <summary>
        /// 比较几何图形是否相等
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool GetEqual(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Both inputs are simplified in place if needed before comparing.
            ITopologicalOperator topo = pGeo1 as ITopologicalOperator;
            if (topo != null && !topo.IsKnownSimple)
            {
                topo.Simplify();
            }
            ITopologicalOperator topo2 = pGeo2 as ITopologicalOperator;
            if (topo2 != null && !topo2.IsKnownSimple)
            {
                topo2.Simplify();
            }
            IRelationalOperator pRelOper = pGeo1 as IRelationalOperator;
            // IRelationalOperator.Equals compares the shapes spatially, not by reference. It
            // returns false when pGeo1 has no relational operator.
            return (pRelOper != null && pRelOper.Equals(pGeo2));
        }
        #endregion

        #region 几何图形的并集
        /// <summary>
        /// 两个几何体并集
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry Union(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Returns the union of the two geometries, after simplifying pGeo1 in place. It
            // returns null when either input is null or pGeo1 cannot do topological operations.
            // The result is simplified before it is returned.
            try
            {
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator topo = pGeo1 as ITopologicalOperator;

                if (topo != null)
                {
                    topo.Simplify();
                    var pGeo = topo.Union(pGeo2);
                    (pGeo as ITopologicalOperator).Simplify();

                    return pGeo;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
