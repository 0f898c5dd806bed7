/*
 * Extension methods on ArcObjects geometries that compute ellipsoidal area and convert between
 * geometries and JSON or WKB. GetEllipseArea picks a spheroid from the spatial reference name and
 * passes the geometry to a coordinate object from CoordinateFactory, while GetEllipseAreaForGlob
 * always uses the single ICoordinate2 from CreateCoordinateGlod. The JSON methods create COM
 * reader, writer and converter objects inside a ComReleaser scope, and the WKB methods go through
 * IGeometryFactory3 on a new GeometryEnvironment. Failures reach the caller as exceptions, except
 * the -1 area returned for an unrecognized spatial reference.
 */
using System;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using stdole;


namespace TALDAVEL.Framework.AE.ExtensionMethod
{
    public static class IPolygonExtension
    {
        /// <summary>
        /// 计算椭圆的面积
        /// </summary>
        /// <param name="polygon"></param>
        /// <returns></returns>
        public static double GetEllipseArea(this IGeometry polygon)
        {
            try
            {
                // Upper-casing makes the name checks below case-insensitive; a geometry without a
                // spatial reference fails here and the exception propagates.
                string sname = polygon.SpatialReference.Name.ToUpper();
                 // This default instance is replaced in every matching branch, and the unmatched
                 // branch returns before it could be used.
                 TALDAVEL.Framework.AE.GaussCalculate.ICoordinate coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinate();
                // Branches are tested in order and the first substring hit wins; for example a
                // name such as "GCS_XIAN_1980" selects the Xian 80 spheroid, and both underscore
                // and no-underscore spellings are accepted.
                if (sname.Contains("XIAN_1980") || sname.Contains("XIAN1980"))
                {
                    coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinate(TALDAVEL.Framework.AE.GaussCalculate.Spheroid.SphXian80);
                }
                else if (sname.Contains("BEIJING_1954") || sname.Contains("BEIJING1954"))
                {
                    coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinate(TALDAVEL.Framework.AE.GaussCalculate.Spheroid.SphBeijing54);
                }
                else if (sname.Contains("WGS_1984") || sname.Contains("WGS1984"))
                {
                    coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinate(TALDAVEL.Framework.AE.GaussCalculate.Spheroid.SphWGS84);
                }
                else if (sname.Contains("CGCS_2000") || sname.Contains("CGCS2000"))
                {
                    coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinate(TALDAVEL.Framework.AE.GaussCalculate.Spheroid.SphCGCS2000);
                }
                else
                {
                    // -1 marks an unsupported spheroid, so callers must treat a negative area as
                    // "not computed" rather than as a size.
                    return -1;
                }

                // Rounds to two decimals with midpoints away from zero, so an exact 0.125 becomes
                // 0.13 where the default banker's rounding would give 0.12.
                return Math.Round(coord.CalculateTerranArea(polygon), 2, MidpointRounding.AwayFromZero);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 计算椭圆的面积
        /// </summary>
        /// <param name="polygon"></param>
        /// <returns></returns>
        public static double GetEllipseAreaForGlob(this IGeometry polygon)
        {
            try
            {
                string sname = polygon.SpatialReference.Name.ToUpper();
                // No spheroid is chosen here; the same coordinate object is used whatever the
                // geometry's spatial reference is.
                TALDAVEL.Framework.AE.GaussCalculate.ICoordinate2 coord = TALDAVEL.Framework.AE.GaussCalculate.CoordinateFactory.CreateCoordinateGlod();
                return Math.Round(coord.CalculateTerranArea(polygon), 2, MidpointRounding.AwayFromZero);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将Geometry 转换为JSON
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static String ToJson(this IGeometry geometry)
        {
            try
            {
                // Empty geometries and those without a spatial reference are rejected before any
                // COM object is created.
                if (geometry == null || geometry.IsEmpty || geometry.SpatialReference == null)
                {
                    throw new Exception("图形或坐标参考为空，无法转换！");
                }
                // Every object registered with ManageLifetime is released when the using block
                // exits, including on the return path.
                using (ComReleaser comRelease = new ComReleaser())
                {
                    JSONConverterGeometry pJsonCover = new JSONConverterGeometryClass();
                    comRelease.ManageLifetime(pJsonCover);
                    IJSONWriter pJsonWriter = new JSONWriterClass();
                    // Switches the writer to an in-memory string buffer; this must happen before
                    // WriteGeometry so GetStringBuffer has output to read.
                    pJsonWriter.WriteToString();
                    comRelease.ManageLifetime(pJsonWriter);
                    pJsonCover.WriteGeometry(pJsonWriter, null, geometry, false);
                    // The writer's buffer is a byte array, decoded here as UTF-8 to produce the
                    // JSON text.
                    return Encoding.UTF8.GetString(pJsonWriter.GetStringBuffer());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将JSON字符串转换为Geometry
        /// </summary>
        /// <param name="pStrJSON">JSON字符串</param>
        /// <param name="AllowSimplify">是否验证图形并简化</param>
        /// <param name="geometryType">转换的图形类型</param>
        /// <returns></returns>
        public static IGeometry ToGeometry(this String pStrJSON, bool AllowSimplify = true, esriGeometryType geometryType = esriGeometryType.esriGeometryPolygon)
        {
            try
            {
                using (ComReleaser comRelease = new ComReleaser())
                {
                    IJSONReader jSONReader = new JSONReaderClass();
                    comRelease.ManageLifetime(jSONReader);
                    jSONReader.ReadFromString(pStrJSON);
                    JSONConverterGeometry jsonConverter = new JSONConverterGeometryClass();
                    comRelease.ManageLifetime(jsonConverter);
                    // The caller's geometryType decides what is read, defaulting to polygon, so
                    // JSON for points or lines needs the matching type passed in.
                    IGeometry geometry = jsonConverter.ReadGeometry(jSONReader, geometryType, false, false);
                    // An empty or null result throws instead of being returned, so callers never
                    // receive an empty geometry.
                    if (geometry == null || geometry.IsEmpty)
                    {
                        throw new Exception("转换后图形为空！");
                    }
                    if (AllowSimplify)
                    {
                        // Simplify runs only when the geometry is not already simple, so valid
                        // input is returned unchanged.
                        ITopologicalOperator topologicalOperator = geometry as ITopologicalOperator;
                        if (!topologicalOperator.IsSimple)
                        {
                            topologicalOperator.Simplify();
                        }
                    }
                    // The geometry was not registered with the ComReleaser, so it stays usable
                    // after the reader and converter are released.
                    return geometry;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将Geometry 转换为WKB
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static byte[] ToWKB(this IGeometry geometry)
        {
            try
            {
                (geometry as ITopologicalOperator).Simplify();
                // The Simplify call just above modifies the caller's geometry in place, so the WKB
                // encodes the simplified shape and the input stays simplified afterwards.
                IGeometryFactory3 gf = new GeometryEnvironmentClass() as IGeometryFactory3;
                // The "as" cast yields null if the factory's variant is not a byte array.
                return gf.CreateWkbVariantFromGeometry(geometry) as byte[];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将WKB字符串转换为Geometry
        /// </summary>
        /// <param name="wkb"></param>
        /// <returns></returns>
        public static IGeometry ToGeometry(this byte[] wkb)
        {
            try
            {
                IGeometry geometry;
                int size = wkb.GetLength(0);//字节数
                IGeometryFactory3 gf = new GeometryEnvironmentClass() as IGeometryFactory3;
                // The out arguments receive the decoded geometry and the count of bytes the
                // factory read, replacing the length stored just above.
                gf.CreateGeometryFromWkbVariant(wkb, out geometry, out size);
                return geometry;
            }
            catch (Exception ex)
            {
                // Any failure, including a null array, is rethrown as a plain Exception whose
                // message is this prefix plus the original message.
                throw new Exception("WKB格式转IGeometry异常：" + ex.Message);
            }
        }
    }
}
