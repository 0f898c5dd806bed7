/*
 * Checks the library's ellipsoid-area routines against fixed expected values. Squares are built in
 * a Gauss-Kruger zone, a Beijing 1954 zone and a geographic system, measured through
 * GetEllipseArea, GetEllipseAreaForGlob, CalcEllipseArea and CalcTFArea, and each result must land
 * in a window at most two square metres wide. Every test polygon comes from Square, so each test
 * depends on that helper's vertex order and WKT parsing. Systems the area code declines must yield
 * -1, and a last test pins the CGCS2000 zone table and the rounding helpers.
 */
using System;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.AE.ExtensionMethod;
using TALDAVEL.Framework.AE.GaussCalculate;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // [A] Gauss-projection ellipsoid areas (issue 2, section 5).
    public class GaussAreaTests
    {
        /// <summary>
        /// Geographic CGCS2000 WKT, reused inside Zone39 so both share one datum definition.
        /// </summary>
        const string Gcs2000 = "GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
        /// <summary>
        /// False easting 39500000 carries the zone number 39 in front of 500000, so easting
        /// 39500000 lies on the 117 degree central meridian.
        /// </summary>
        const string Zone39 = "PROJCS[\"CGCS2000_3_Degree_GK_Zone_39\"," + Gcs2000 + ",PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",39500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// Its spheroid axis and flattening are the same numbers as Gcs2000's, so the -1 expected
        /// for it is not set by those two values.
        /// </summary>
        const string Utm10 = "PROJCS[\"NAD_1983_UTM_Zone_10N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-123.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// Krasovsky spheroid with zone 20 and central meridian 117; easting 20520000 is thus 20 km
        /// east of the meridian.
        /// </summary>
        const string Beijing54Zone20 = "PROJCS[\"Beijing_1954_GK_Zone_20\",GEOGCS[\"GCS_Beijing_1954\",DATUM[\"D_Beijing_1954\",SPHEROID[\"Krasovsky_1940\",6378245.0,298.3]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",20500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// Expected area of the one-degree cell at longitude 117 to 118, latitude 30 to 31; each
        /// check allows plus or minus 1.
        /// </summary>
        const double CellArea = 10642393438.71;

        /// <summary>
        /// Builds a closed five-vertex square, first up then right, which runs clockwise with Y
        /// pointing up; a null wkt gives an unknown coordinate system instead of a parsed one.
        /// </summary>
        static IPolygon Square(string wkt, double x0, double y0, double size)
        {
            IPointCollection pc = new PolygonClass();
            foreach (var xy in new[] { (x0, y0), (x0, y0 + size), (x0 + size, y0 + size), (x0 + size, y0), (x0, y0) })
                pc.AddPoint(new PointClass { X = xy.Item1, Y = xy.Item2 });
            var polygon = (IPolygon)pc;
            // Every area routine reads the spatial reference, so it must be set before any
            // measurement.
            polygon.SpatialReference = wkt == null ? new UnknownCoordinateSystemClass() : GeoDBAPI.CreteSpatialReference(wkt);
            return polygon;
        }

        [Fact]
        public void GetEllipseArea_OneKmSquareAtZone39CentralMeridian_IsOneSquareKm()
        {
            // A 1000 m square starting on the central meridian must measure within 1 square metre
            // of 1,000,000.
            Assert.InRange(Square(Zone39, 39500000, 3320000, 1000).GetEllipseArea(), 999999, 1000001);
        }

        // Issue [H] 3: Beijing 1954 uses its own footpoint-latitude constants, not Xian 1980's.
        [Fact]
        public void GetEllipseArea_Beijing54Square_UsesBeijing54Constants()
        {
            // The window is only 0.02 wide, so any other constant set moves the result outside it.
            Assert.InRange(Square(Beijing54Zone20, 20520000, 4400000, 1000).GetEllipseArea(), 999989.65, 999989.67);
        }

        [Fact]
        public void GeographicOneDegreeCell_GlobAreaAndGoldEllipseArea_MatchExactEllipsoidArea()
        {
            // In degrees: longitude 117 to 118, latitude 30 to 31.
            var cell = Square(Gcs2000, 117, 30, 1);
            Assert.InRange(cell.GetEllipseAreaForGlob(), CellArea - 1, CellArea + 1);
            // The first part of the polygon is its only ring, taken as a point collection for the
            // ring-based calculator.
            var ring = (IPointCollection)((IGeometryCollection)cell).get_Geometry(0);
            // Math.Abs removes the sign, so ring direction cannot fail the check.
            var area = (double)Math.Abs(CoordinateFactory.CreateCoordinateGlod().CalcEllipseArea(ring));
            Assert.InRange(area, CellArea - 1, CellArea + 1);
        }

        // GaussPrjBase leaves its ellipsoid to a derived class: here CGCS2000's.
        class Cgcs2000Base : GaussPrjBase
        {
            /// <summary>
            /// Sets the coefficients as power series in e up to e^4 in decimal, e.g. ParamA = 1 +
            /// e/2 + 3e^2/8 + 5e^3/16 + 35e^4/128 and ParamE = 5e^4/2304.
            /// </summary>
            public Cgcs2000Base()
            {
                decimal e = 0.0066943800229M;
                bRadius = 6356752.31414036M;
                ParamA = 1 + 0.5M * e + 0.375M * e * e + 0.3125M * e * e * e + 0.2734375M * e * e * e * e;
                ParamB = e / 6 + 0.1875M * e * e + 0.1875M * e * e * e + 0.1822916666666666666666666667M * e * e * e * e;
                ParamC = 0.0375M * e * e + 0.0625M * e * e * e + 0.078125M * e * e * e * e;
                ParamD = 0.0089285714285714285714285714M * e * e * e + 0.01953125M * e * e * e * e;
                ParamE = 0.0021701388888888888888888889M * e * e * e * e;
            }
        }

        // Issue [J] 5: CalcTFArea reads latitudes in degrees, as it reads longitudes.
        [Fact]
        public void GaussPrjBase_CalcTFArea_OneDegreeCell_MatchesExactEllipsoidArea()
        {
            var ring = (IPointCollection)((IGeometryCollection)Square(Gcs2000, 117, 30, 1)).get_Geometry(0);
            // The geographic cell must give the same area here as through the extension methods
            // above.
            Assert.InRange((double)Math.Abs(new Cgcs2000Base().CalcTFArea(ring)), CellArea - 1, CellArea + 1);
        }

        [Fact]
        public void Refusals_UnknownSystemAndForeignDatum_GiveMinusOne()
        {
            // A polygon with an unknown coordinate system must be refused with -1, not measured.
            Assert.Equal(-1, CoordinateFactory.CreateCoordinate(Spheroid.SphCGCS2000).CalculateTerranArea(Square(null, 0, 0, 10)));
            // A UTM square on NAD 1983 must also give -1 from GetEllipseArea.
            Assert.Equal(-1, Square(Utm10, 500000, 3320000, 1000).GetEllipseArea());
        }

        // JOBS [A]: the CGCS2000 3-degree zone table and the rounding helpers the area code uses.
        [Fact]
        public void ZoneTable_MatchesZoneWkids_AndRoundingHelpers()
        {
            var table = CoordinateHelper.ListCoordinateReference;
            // The table holds exactly 21 zones.
            Assert.Equal(21, table.Count);
            var zone39 = table.Find(z => z.WKID == 4527);
            // WKID 4527 spans 115.5 to 118.5, 1.5 degrees either side of its 117 meridian.
            Assert.Equal(new[] { 117, 115.5, 118.5 }, new[] { zone39.Central_Meridian, zone39.MinX, zone39.MaxX });
            // The system built from the same WKID must agree with the table's central meridian.
            Assert.Equal(117, ((IProjectedCoordinateSystem)GeoDBAPI.CreteSpatialReference(zone39.WKID)).get_CentralMeridian(true));
            // 2.345 becomes 2.35, so a midpoint is rounded up, not to the even digit 2.34.
            Assert.Equal(2.35m, 2.345m.RoundWithZero(2));
            // The digit count applies after the leading zeros: 0.000123456 keeps two significant
            // digits, 0.00012.
            Assert.Equal(0.00012, 0.000123456.RoundWithOutZero(2));
            // This variant truncates: 0.000126 gives 0.00012, where rounding would give 0.00013.
            Assert.Equal(0.00012, 0.000126.RoundWithOutZeroNoRound(2));
            // Issue [H] 4: values under 0.0001 are read in fixed-point notation.
            Assert.Equal(0.000012, 0.00001234.RoundWithOutZero(2));
            // Truncation again: 0.00001299 gives 0.000012, not 0.000013.
            Assert.Equal(0.000012, 0.00001299.RoundWithOutZeroNoRound(2));
        }
    }
}
