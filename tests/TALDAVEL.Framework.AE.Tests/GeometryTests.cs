/*
 * Exercises the geometry helpers on small squares and lines in CGCS2000 zone 39. JSON and WKB
 * conversion, simplicity checks, buffers, overlay, spatial relations, cutting, splitting and ring
 * handling are covered, along with building and comparing spatial references from WKIDs, WKT text
 * and .prj files. Fixtures come from Ring, Square, Line and Pt. All of them except Ring attach the
 * one shared Sr, so comparisons and overlays always meet matching references. Every expected value
 * is derived from these fixed coordinates, and the comments give the arithmetic. File tests write
 * a uniquely named temporary .prj and delete it in a finally block, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.AE.ExtensionMethod;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // [B] geometry on the stand-in: JSON/WKB, GeometryOperations, FeatureAPI geometry methods, GeoDBAPI spatial references.
    public class GeometryTests
    {
        const string Gcs2000 = "GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
        /// <summary>
        /// The false easting is built by concatenation: zone 39 gives "39" + "500000.0", i.e.
        /// 39500000.0, and the central meridian is z * 3, so 117 for zone 39 and 120 for zone 40.
        /// </summary>
        static string Zone(int z) => "PROJCS[\"CGCS2000_3_Degree_GK_Zone_" + z + "\"," + Gcs2000 + ",PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\"," + z + "500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\"," + (z * 3) + ".0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// One shared reference for all fixtures, so tests can check it by identity with
        /// Assert.Same.
        /// </summary>
        static readonly ISpatialReference Sr = GeoDBAPI.CreteSpatialReference(4527);

        /// <summary>
        /// Reads xy as x,y pairs in order and appends each point to target, so it expects an even
        /// count of numbers; it sets no spatial reference.
        /// </summary>
        static IPointCollection Ring(IPointCollection target, params double[] xy)
        {
            for (int i = 0; i < xy.Length; i += 2) target.AddPoint(new PointClass { X = xy[i], Y = xy[i + 1] });
            return target;
        }

        /// <summary>
        /// Vertices go up, then right, then back down, which is clockwise with Y up and closed on
        /// the start point.
        /// </summary>
        static IGeometry Square(double x, double y, double size)
        {
            var g = (IGeometry)Ring(new PolygonClass(), x, y, x, y + size, x + size, y + size, x + size, y, x, y);
            g.SpatialReference = Sr;
            return g;
        }

        static IGeometry Line(params double[] xy)
        {
            var g = (IGeometry)Ring(new PolylineClass(), xy);
            g.SpatialReference = Sr;
            return g;
        }

        static IPoint Pt(double x, double y) => new PointClass { X = x, Y = y, SpatialReference = Sr };

        /// <summary>
        /// Returns the signed area reported by IArea; with clockwise outer rings the squares here
        /// come out positive.
        /// </summary>
        static double Area(IGeometry g) => ((IArea)g).Area;

        /// <summary>
        /// A 10 by 10 square with a 2 by 2 hole running counter-clockwise, so the expected area is
        /// 100 - 4 = 96.
        /// </summary>
        static IGeometry SquareWithHole()
        {
            var g = Square(0, 0, 10);
            var hole = (IGeometry)Ring(new RingClass(), 2, 2, 4, 2, 4, 4, 2, 4, 2, 2);
            ((IGeometryCollection)g).AddGeometry(hole);
            return g;
        }

        [Fact]
        public void Json_PolygonWithHole_RoundTripsAreaAndSpatialReference()
        {
            var polygon = SquareWithHole();
            string json = polygon.ToJson();
            // The output must use the "rings" key and carry the zone's WKID 4527.
            Assert.Contains("\"rings\"", json);
            Assert.Contains("\"wkid\":4527", json);
            var back = json.ToGeometry();
            // An area of 96 shows the hole survived the round trip, not just the outer ring.
            Assert.Equal(96, Area(back), 6);
            Assert.True(GeoDBAPI.SpatialReferenceCompare(Sr, back.SpatialReference));
        }

        [Fact]
        public void Json_SelfIntersectingRing_IsSimplifiedOnlyWithAllowSimplify()
        {
            // The ring crosses itself, forming a bow tie of two triangles.
            string json = "{\"rings\":[[[0,0],[10,10],[10,0],[0,10],[0,0]]],\"spatialReference\":{\"wkid\":4527}}";
            // With simplification turned off, the crossing ring is kept as written and fails the
            // simplicity check.
            Assert.False(GeometryOperations.RuleTopoSingleCheckerIPolygon(json.ToGeometry(false)));
            var simple = json.ToGeometry();
            Assert.True(GeometryOperations.RuleTopoSingleCheckerIPolygon(simple));
            // After simplification, the two triangles of 25 each add up to 50.
            Assert.Equal(50, Area(simple), 6);
        }

        [Fact]
        public void Json_EmptyGeometryOrNoSpatialReference_Throws()
        {
            // An empty polygon is refused even when it has a spatial reference.
            Assert.Equal("图形或坐标参考为空，无法转换！", Assert.ThrowsAny<Exception>(() => new PolygonClass { SpatialReference = Sr }.ToJson()).Message);
            var noSr = Square(0, 0, 1);
            // Clearing the reference on a valid square must give the same refusal message.
            noSr.SpatialReference = null;
            Assert.Equal("图形或坐标参考为空，无法转换！", Assert.ThrowsAny<Exception>(() => noSr.ToJson()).Message);
        }

        [Fact]
        public void Wkb_RoundTripKeepsCoordinates_AndBadBytesThrow()
        {
            var back = SquareWithHole().ToWKB().ToGeometry();
            Assert.Equal(esriGeometryType.esriGeometryPolygon, back.GeometryType);
            Assert.Equal(96, Area(back), 6);
            var env = back.Envelope;
            // The envelope 0,0 to 10,10 shows the coordinates came back unchanged.
            Assert.Equal(new[] { 0.0, 0, 10, 10 }, new[] { env.XMin, env.YMin, env.XMax, env.YMax });
            // Three bytes cannot be parsed, and the thrown message must contain the
            // conversion-failure text.
            Assert.Contains("WKB格式转IGeometry异常", Assert.ThrowsAny<Exception>(() => new byte[] { 1, 2, 3 }.ToGeometry()).Message);
        }

        [Fact]
        public void RuleTopoSingleChecker_BowTieIsNotSimple_SquareIs()
        {
            var bowTie = (IGeometry)Ring(new PolygonClass(), 0, 0, 10, 10, 10, 0, 0, 10, 0, 0);
            Assert.False(GeometryOperations.RuleTopoSingleCheckerIPolygon(bowTie));
            Assert.True(GeometryOperations.RuleTopoSingleCheckerIPolygon(Square(0, 0, 10)));
            // Issue [I] 3: an outer ring run counter-clockwise, a hole run clockwise, a repeated vertex are not simple.
            Assert.True(GeometryOperations.RuleTopoSingleCheckerIPolygon(SquareWithHole()));
            // The same square, but listed counter-clockwise, which the checker treats as not
            // simple.
            Assert.False(GeometryOperations.RuleTopoSingleCheckerIPolygon((IGeometry)Ring(new PolygonClass(), 0, 0, 10, 0, 10, 10, 0, 10, 0, 0)));
            var clockwiseHole = Square(0, 0, 10);
            ((IGeometryCollection)clockwiseHole).AddGeometry((IGeometry)Ring(new RingClass(), 2, 2, 2, 4, 4, 4, 4, 2, 2, 2));
            Assert.False(GeometryOperations.RuleTopoSingleCheckerIPolygon(clockwiseHole));
            // The vertex (0,10) appears twice in a row.
            Assert.False(GeometryOperations.RuleTopoSingleCheckerIPolygon((IGeometry)Ring(new PolygonClass(), 0, 0, 0, 10, 0, 10, 10, 10, 10, 0, 0, 0)));
        }

        [Fact]
        public void GetBuffer_ZeroGivesSameGeometry_TenMetresAroundPointIsACircle()
        {
            var p = Pt(100, 100);
            // A zero distance returns the very same instance, not a copy.
            Assert.Same(p, GeometryOperations.GetBuffer(p, 0));
            var buffer = GeometryOperations.GetBuffer(p, 10);
            Assert.Equal(esriGeometryType.esriGeometryPolygon, buffer.GeometryType);
            // The area may be up to 0.1% below pi times 10 squared but never above it.
            Assert.InRange(Area(buffer), Math.PI * 100 * 0.999, Math.PI * 100);
        }

        [Fact]
        public void CreatePolygonAndPolyLineFeatures_FromPointArray_AndOutsideDomainGiveNull()
        {
            IPointArray points = new PointArrayClass();
            foreach (var xy in new[] { (110.0, 30.0), (110.0, 31.0), (111.0, 31.0), (111.0, 30.0) }) points.Add(new PointClass { X = xy.Item1, Y = xy.Item2 });
            var gcs = GeoDBAPI.CreteSpatialReference(4490);
            // Four points at 110 to 111 longitude and 30 to 31 latitude in the geographic system
            // with WKID 4490.
            var polygon = GeometryOperations.CreatePolygonFeatures(points, gcs);
            var pc = (IPointCollection)polygon;
            // The ring is closed automatically, so four input points become five.
            Assert.Equal(5, pc.PointCount);
            Assert.Equal(pc.get_Point(0).X, pc.get_Point(4).X);
            // The area is in square degrees: a 1 by 1 cell gives 1.
            Assert.Equal(1, Area(polygon), 9);
            // The polyline is left open, so its length is 1 + 1 + 1 = 3.
            Assert.Equal(3, ((IPolyline)GeometryOperations.CreatePolyLineFeatures(points, gcs)).Length, 9);
            // Longitude 200 lies outside the range of that geographic system.
            points.Add(new PointClass { X = 200, Y = 30 });
            Assert.Null(GeometryOperations.CreatePolygonFeatures(points, gcs));
            Assert.Null(GeometryOperations.CreatePolyLineFeatures(points, gcs));
        }

        [Fact]
        public void AngleAndPointHelpers()
        {
            // getAngle returns degrees counter-clockwise from +X: (1,1) gives 45, straight down
            // gives -90, straight left gives 180.
            Assert.Equal(45, GeometryOperations.getAngle(Pt(0, 0), Pt(1, 1)), 9);
            Assert.Equal(-90, GeometryOperations.getAngle(Pt(0, 0), Pt(0, -1)), 9);
            Assert.Equal(180, GeometryOperations.getAngle(Pt(0, 0), Pt(-1, 0)), 9);
            // With an angle of 90, GetPoint moves the point 10 along +X and leaves Y at 100.
            var p = GeometryOperations.GetPoint(Pt(100, 100), 10, 90);
            Assert.Equal(110, p.X, 9);
            Assert.Equal(100, p.Y, 9);
            // Issue [J] 2: a point within the distance of the origin is offset too.
            p = GeometryOperations.GetPoint(Pt(5, 5), 10, 90);
            Assert.Equal(15, p.X, 9);
            Assert.Equal(5, p.Y, 9);
            // Both legs are offset 5 to the left of travel, the first to y = 105 and the second to
            // x = 195, and the returned corner is where they meet, (195, 105).
            var corner = GeometryOperations.getParallelPoint(Pt(100, 100), Pt(200, 100), Pt(200, 200), 5);
            Assert.Equal(195, corner.X, 9);
            Assert.Equal(105, corner.Y, 9);
        }

        [Fact]
        public void PointsFromParalleLine_MovedPointsLieAtTheDistance()
        {
            var line = (IPointCollection)Line(100, 100, 200, 100, 200, 200);
            // The output starts as a copy of the line's vertices and is passed by ref, so the
            // method rewrites it in place.
            IPointCollection output = (IPointCollection)Line(100, 100, 200, 100, 200, 200);
            GeometryOperations.PointsFromParalleLine(line, 5, ref output);
            for (int i = 0; i < output.PointCount; i++)
            {
                var p = output.get_Point(i);
                // The distance to whichever leg is nearer; a point beyond a leg's end gets 1e9
                // added, so that leg cannot count as its nearest.
                double d = Math.Min(Math.Abs(p.Y - 100) + (p.X > 200 ? 1e9 : 0), Math.Abs(p.X - 200) + (p.Y < 100 ? 1e9 : 0));
                Assert.Equal(5, d, 9);
            }
        }

        [Fact]
        public void InterSect_ByDimension()
        {
            // The two squares overlap in 5 to 10 on both axes, area 25. A line crossing x = 5 to
            // 10 inside the square keeps length 5, and a point inside comes back as a point
            // collection.
            Assert.Equal(25, Area(FeatureAPI.InterSect(Square(0, 0, 10), Square(5, 5, 10))), 9);
            Assert.Equal(5, ((IPolyline)FeatureAPI.InterSect(Line(5, 5, 15, 5), Square(0, 0, 10))).Length, 9);
            var hit = FeatureAPI.InterSect(Pt(3, 4), Square(0, 0, 10));
            Assert.False(hit.IsEmpty);
            Assert.Equal(3, ((IPointCollection)hit).get_Point(0).X);
            Assert.True(FeatureAPI.InterSect(Pt(30, 4), Square(0, 0, 10)).IsEmpty);
        }

        [Fact]
        public void DifferenceUnionMerge()
        {
            // Difference: 100 - 25 = 75. Union: 100 + 100 - 25 = 175.
            Assert.Equal(75, Area(FeatureAPI.Difference(Square(0, 0, 10), Square(5, 5, 10))), 9);
            Assert.Equal(175, Area(FeatureAPI.Union(Square(0, 0, 10), Square(5, 5, 10))), 9);
            // The first two squares share the edge x = 10 and merge into one ring, and the third
            // stands apart, giving 300 in area and 2 outer rings.
            var merged = FeatureAPI.MergeGeometry(new List<IGeometry> { Square(0, 0, 10), Square(10, 0, 10), Square(30, 0, 10) });
            Assert.Equal(300, Area(merged), 9);
            Assert.Equal(2, ExteriorRings(merged));
            var single = Square(0, 0, 1);
            // A one-item list returns that item itself.
            Assert.Same(single, FeatureAPI.MergeGeometry(new List<IGeometry> { single }));
        }

        /// <summary>
        /// Counts outer rings only, ignoring holes.
        /// </summary>
        static int ExteriorRings(IGeometry g) => ((IGeometryCollection)((IPolygon4)g).ExteriorRingBag).GeometryCount;

        [Fact]
        public void CutGeometry_SquareByLine_TwoPartsAddUp()
        {
            // A vertical cut at x = 3 splits the 10 by 10 square into 3 by 10 and 7 by 10.
            var parts = FeatureAPI.CutGeometry(Square(0, 0, 10), (IPolyline)Line(3, -5, 3, 15));
            Assert.Equal(2, parts.Count);
            Assert.Equal(new[] { 30.0, 70.0 }, parts.Select(Area).OrderBy(a => a).Select(a => Math.Round(a, 6)));
        }

        [Fact]
        public void Relations_IntersectAdjacentContainsEqual()
        {
            // Squares that only share an edge do not count as intersecting.
            Assert.False(FeatureAPI.IsInterSect(Square(0, 0, 10), Square(10, 0, 10)));
            Assert.True(FeatureAPI.IsInterSect(Square(0, 0, 10), Square(5, 5, 10)));
            Assert.True(FeatureAPI.IsAdjacent(Square(0, 0, 10), Square(10, 0, 10)));
            // Touching at the single corner (10,10) is not adjacency.
            Assert.False(FeatureAPI.IsAdjacent(Square(0, 0, 10), Square(10, 10, 10)));
            Assert.True(FeatureAPI.IsContains(Square(0, 0, 10), Square(2, 2, 3)));
            Assert.False(FeatureAPI.IsContains(Square(0, 0, 10), Square(5, 5, 10)));
            // The same square, also clockwise, but starting at (10,10).
            var sameOtherStart = (IGeometry)Ring(new PolygonClass(), 10, 10, 10, 0, 0, 0, 0, 10, 10, 10);
            Assert.True(FeatureAPI.GetEqual(Square(0, 0, 10), sameOtherStart));
            Assert.False(FeatureAPI.GetEqual(Square(0, 0, 10), Square(0, 0, 11)));
        }

        [Fact]
        public void IsInterSect_PointOnVertex_GivesItsIndex()
        {
            // (10,10) is vertex 2 of Square's ring (0,0), (0,10), (10,10), so its index comes
            // back.
            Assert.Equal(2, FeatureAPI.IsInterSect(Pt(10, 10), Square(0, 0, 10)));
            // An interior point that is not a vertex gives -1.
            Assert.Equal(-1, FeatureAPI.IsInterSect(Pt(5, 5), Square(0, 0, 10)));
        }

        [Fact]
        public void GetInterArea_AndLengthOfSide()
        {
            Assert.Equal(25, FeatureAPI.GetInterArea(Square(0, 0, 10), Square(5, 5, 10)), 9);
            // The real overlap here is 0.5 by 1, area 0.5, and GetInterArea reports it as 0.
            Assert.Equal(0, FeatureAPI.GetInterArea(Square(0, 0, 10), Square(9.5, 9, 10)));
            // The shared edge x = 10 runs from y = 0 to 10.
            Assert.Equal(10, FeatureAPI.LengthOfSide(Square(0, 0, 10), Square(10, 0, 10)), 9);
        }

        [Fact]
        public void SplitLineAtPoint_OneLineBecomesTwo()
        {
            // Splitting at x = 4 on a 10-long line leaves parts of 4 and 6.
            var parts = FeatureAPI.SplitLineAtPoint(Pt(4, 0), (IPolyline)Line(0, 0, 10, 0));
            Assert.Equal(new[] { 4.0, 6.0 }, parts.Select(p => p.Length));
            // A point off the line leaves it as one part.
            Assert.Single(FeatureAPI.SplitLineAtPoint(Pt(4, 3), (IPolyline)Line(0, 0, 10, 0)));
        }

        [Fact]
        public void DissolveGeometryByRing_TwoPartPolygon_KeepsHolesWithShell()
        {
            var polygon = SquareWithHole();
            ((IGeometryCollection)polygon).AddGeometry((IGeometry)Ring(new RingClass(), 20, 0, 20, 5, 25, 5, 25, 0, 20, 0));
            var parts = FeatureAPI.DissolveGeometryByRing(polygon);
            // The hole stays with its shell, which keeps 96, and the extra ring alone gives 25.
            Assert.Equal(new[] { 25.0, 96.0 }, parts.Select(Area).OrderBy(a => a).Select(a => Math.Round(a, 6)));
            Assert.All(parts, p => Assert.Same(Sr, p.SpatialReference));
        }

        [Fact]
        public void ConstructPolygonFromPolyline_AndArcToPolyline()
        {
            // A closed clockwise polyline around the 10 by 10 square.
            var polygon = FeatureAPI.ConstructPolygonFromPolyline((IPolyline)Line(0, 0, 0, 10, 10, 10, 10, 0, 0, 0));
            Assert.Equal(esriGeometryType.esriGeometryPolygon, polygon.GeometryType);
            Assert.Equal(100, Area(polygon), 9);
            // Issue [J] 4: each part of a two-part polyline becomes a ring of its own.
            var twoParts = "{\"paths\":[[[0,0],[0,10],[10,10],[10,0],[0,0]],[[20,0],[20,10],[30,10],[30,0],[20,0]]]}".ToGeometry(true, esriGeometryType.esriGeometryPolyline);
            var rings = (IGeometryCollection)FeatureAPI.ConstructPolygonFromPolyline((IPolyline)twoParts);
            Assert.Equal(2, rings.GeometryCount);
            Assert.Equal(200, Area((IGeometry)rings), 9);
            var square = Square(0, 0, 10);
            var same = square;
            // A square of straight segments has no arcs to convert, so false is returned and the
            // reference still points to the same 5-point geometry.
            Assert.False(FeatureAPI.ArcToPolyline(ref same));
            Assert.Same(square, same);
            Assert.Equal(5, ((IPointCollection)same).PointCount);
        }

        [Fact]
        public void PolygonToLine_OneLinePerRing()
        {
            var lines = FeatureAPI.PolygonToLine(SquareWithHole());
            Assert.Equal(2, lines.Count);
            // The outer ring's perimeter is 40 and the hole's is 8.
            Assert.Equal(new[] { 8.0, 40.0 }, lines.Select(l => ((IPolyline)l).Length).OrderBy(l => l).Select(l => Math.Round(l, 6)));
            // A non-polygon input gives an empty list.
            Assert.Empty(FeatureAPI.PolygonToLine(Line(0, 0, 1, 1)));
        }

        [Fact]
        public void CreteSpatialReference_FromPrjFileWktTextAndWkid()
        {
            // A unique name keeps parallel runs from sharing the file.
            string prj = Path.Combine(Path.GetTempPath(), "z39_" + Guid.NewGuid().ToString("N") + ".prj");
            File.WriteAllText(prj, Zone(39));
            try
            {
                var fromFile = GeoDBAPI.CreteSpatialReference(prj);
                // The WKT is matched to WKID 4527, and the expected XY tolerance is 0.0001.
                Assert.Equal(4527, fromFile.FactoryCode);
                Assert.Equal(0.0001, ((ISpatialReferenceTolerance)fromFile).XYTolerance);
                // WKT written with single quotes is still accepted, and the name is kept.
                var fromText = GeoDBAPI.CreteSpatialReference(Zone(39).Replace("\"", "'"));
                Assert.Equal("CGCS2000_3_Degree_GK_Zone_39", fromText.Name);
                // This overload takes a .prj path as its second argument.
                Assert.True(GeoDBAPI.SpatialReferenceCompare(fromText, prj));
                Assert.True(GeoDBAPI.SpatialReferenceCompare(Sr, fromFile));
                Assert.Equal(117, ((IProjectedCoordinateSystem)Sr).get_CentralMeridian(true));
                Assert.Equal(4527, GeoDBAPI.CreateProjectedCoordinateSystem(prj).FactoryCode);
                // A projected .prj cannot yield a geographic system, so the call throws this
                // message.
                Assert.Equal("创建源坐标系失败!", Assert.ThrowsAny<Exception>(() => GeoDBAPI.CreateGeographicCoordinateSystem(prj)).Message);
            }
            finally { File.Delete(prj); }
        }

        [Fact]
        public void CreateGeographicCoordinateSystem_FromPrjAndWkid()
        {
            string prj = Path.Combine(Path.GetTempPath(), "gcs_" + Guid.NewGuid().ToString("N") + ".prj");
            File.WriteAllText(prj, Gcs2000);
            try
            {
                Assert.Equal(4490, GeoDBAPI.CreateGeographicCoordinateSystem(prj).FactoryCode);
                Assert.Equal("GCS_WGS_1984", GeoDBAPI.CreateGeographicCoordinateSystem(4326).Name);
                // Compares the geographic system from WKID 4490 with one read from the .prj file.
                Assert.True(GeoDBAPI.SpatialReferenceCompare2(GeoDBAPI.CreateGeographicCoordinateSystem(4490), GeoDBAPI.CreteSpatialReference(prj)));
            }
            finally { File.Delete(prj); }
        }

        [Fact]
        public void SpatialReferenceCompare_Zone39AgainstZone40_False_AndByWkid()
        {
            var z40 = GeoDBAPI.CreteSpatialReference(Zone(40));
            Assert.False(GeoDBAPI.SpatialReferenceCompare(Sr, z40));
            Assert.False(GeoDBAPI.SpatialReferenceCompare2(Sr, z40));
            // A reference built from zone 39 WKT equals the WKID-built Sr.
            Assert.True(GeoDBAPI.SpatialReferenceCompare2(Sr, GeoDBAPI.CreteSpatialReference(Zone(39))));
            // Zone 40 is WKID 4528, one above zone 39's 4527.
            Assert.True(GeoDBAPI.SpatialReferenceCompareByWkid(4528, z40));
            Assert.False(GeoDBAPI.SpatialReferenceCompareByWkid(4527, z40));
            // Issue [I] 4: the same numbers written without ".0" compare equal.
            string prj = Path.Combine(Path.GetTempPath(), "z39n_" + Guid.NewGuid().ToString("N") + ".prj");
            // Replace drops ".0" before each closing bracket, e.g. "39500000.0]" becomes
            // "39500000]" and "117.0]" becomes "117]".
            File.WriteAllText(prj, Zone(39).Replace(".0]", "]"));
            try { Assert.True(GeoDBAPI.SpatialReferenceCompare(Sr, prj)); }
            finally { File.Delete(prj); }
        }
    }
}
