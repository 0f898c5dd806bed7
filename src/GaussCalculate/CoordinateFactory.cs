/*
 * Creates ellipsoid-specific coordinate calculators and builds a lookup table of three-degree
 * zones. CoordinateFactory maps each listed Spheroid value to its ICoordinate class and uses
 * SphCGCS2000 when no value is given. CoordinateHelper fills a static list on its first read and
 * returns the cached list afterwards. Each CoordinateReferenceMapping derives its longitude range
 * from its central meridian and band width.
 */
using System.Collections.Generic;

namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// 工厂
    /// </summary>
    public class CoordinateFactory
    {
        /// <summary>
        /// 创建坐标系统
        /// </summary>
        /// <param name="s">椭球类型</param>
        /// <returns></returns>
        public static ICoordinate CreateCoordinate(Spheroid s)
        {
            switch (s)
            {
                case Spheroid.SphBeijing54:
                    return new SphBeijing54();
                case Spheroid.SphWGS84:
                    return new SphWGS84();
                case Spheroid.SphXian80:
                    return new SphXian80();
                case Spheroid.SphCGCS2000:
                    return new SphCGCS2000();
                default:
                    // Any Spheroid value not listed above yields null, so callers must check the
                    // result before using it.
                    return null;
            }
        }
        /// <summary>
        /// 创建坐标系统
        /// </summary>
        /// <returns></returns>
        public static ICoordinate CreateCoordinate()
        {
            // The parameterless overload always returns the CGCS2000 class, the same as passing
            // Spheroid.SphCGCS2000.
            return new SphCGCS2000();
        }


        /// <summary>
        /// 创建坐标系统
        /// </summary>
        /// <returns></returns>
        public static ICoordinate2 CreateCoordinateGlod()
        {
            return new SphCGCS2000Glod();
        }


    }

    /// <summary>
    /// 坐标系对应表
    /// </summary>
    public class CoordinateHelper
    {
        /// <summary>
        /// 坐标系列表
        /// </summary>
        private static List<CoordinateReferenceMapping> _ListCoordinateReference;
        /// <summary>
        /// 坐标系列表
        /// </summary>
        public static List<CoordinateReferenceMapping> ListCoordinateReference
        {
            get
            {

                // Every read goes through LisCoordinate, which returns the cached list after the
                // first call, so all callers share and can modify one list instance.
                return LisCoordinate();
            }
        }



        private static List<CoordinateReferenceMapping> LisCoordinate()
        {
            try
            {
                if (_ListCoordinateReference != null)
                {
                    return _ListCoordinateReference;
                }
                _ListCoordinateReference = new List<CoordinateReferenceMapping>();
                int j = 0;
                // Runs for i from 25 to 45, giving 21 entries: i=25 gives WKID 4513 with central
                // meridian 75, and i=45 gives WKID 4533 with central meridian 135.
                for (int i = 25; i < 46; i++)
                {
                    CoordinateReferenceMapping coordinateReferenceMapping = new CoordinateReferenceMapping();
                    coordinateReferenceMapping.WKID = 4513 + j;
                    coordinateReferenceMapping.Central_Meridian = i * 3;
                    coordinateReferenceMapping.DK = 3.0;
                    j++;
                    _ListCoordinateReference.Add(coordinateReferenceMapping);
                }

            }
            catch (System.Exception ex)
            {

                throw ex;
            }

            return _ListCoordinateReference;

        }

    }

    /// <summary>
    /// 坐标系转换结构
    /// </summary>
    public class CoordinateReferenceMapping
    {

        public int WKID { get; set; }
        /// <summary>
        /// 带宽
        /// </summary>
        public double DK { get; set; }

        /// <summary>
        /// 中央子午线
        /// </summary>
        public double Central_Meridian { get; set; }

        public double MaxX
        {
            get
            {
                // For central meridian 75 and DK 3 this gives 76.5, the eastern edge of the band;
                // MinX gives 73.5.
                return this.Central_Meridian + this.DK / 2;
            }
        }

        public double MinX
        {
            get
            {
                return this.Central_Meridian - this.DK / 2;
            }
        }
    }
}
