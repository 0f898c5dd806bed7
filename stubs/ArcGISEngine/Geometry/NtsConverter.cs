// Stand-in for ArcGIS Engine: the one converter between the stand-in's geometries and NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    internal static class NtsConverter
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public static Nts.Geometry ToNts(IGeometry g)
        {
            if (g == null || g.IsEmpty) return Factory.CreateGeometryCollection();
            switch (g)
            {
                case PointClass p: return Factory.CreatePoint(new Nts.Coordinate(p.X, p.Y));
                case MultipointClass m: return Factory.CreateMultiPointFromCoords(m.Pts.Select(C).ToArray());
                case EnvelopeClass e: return Factory.ToGeometry(new Nts.Envelope(e.XMin, e.XMax, e.YMin, e.YMax));
                case LineClass l: return Factory.CreateLineString(new[] { C(l.FromPoint), C(l.ToPoint) });
                case CurvePartBase c: return Line(c.Pts);
                case PolylineClass pl:
                    var lines = pl.Parts.Where(x => x.Pts.Count >= 2).Select(x => Line(x.Pts)).ToArray();
                    return lines.Length == 1 ? (Nts.Geometry)lines[0] : Factory.CreateMultiLineString(lines);
                case PolygonClass pg:
                    var polys = GroupRings(pg.Parts.Cast<Ring>().ToList())
                        .Select(kv => Factory.CreatePolygon(LinearRing(kv.Key), kv.Value.Select(LinearRing).ToArray())).ToArray();
                    return polys.Length == 1 ? (Nts.Geometry)polys[0] : Factory.CreateMultiPolygon(polys);
                case GeometryBag b: return Factory.CreateGeometryCollection(b.Items.Select(ToNts).ToArray());
            }
            throw new NotSupportedException("Geometry type not supported: " + g.GetType().Name);
        }

        public static IGeometry FromNts(Nts.Geometry g, ISpatialReference sr)
        {
            esriGeometryType t;
            switch (g.Dimension)
            {
                case Nts.Dimension.Surface: t = esriGeometryType.esriGeometryPolygon; break;
                case Nts.Dimension.Curve: t = esriGeometryType.esriGeometryPolyline; break;
                case Nts.Dimension.Point: t = g is Nts.Point ? esriGeometryType.esriGeometryPoint : esriGeometryType.esriGeometryMultipoint; break;
                default:
                    t = g is Nts.Point ? esriGeometryType.esriGeometryPoint : g is Nts.MultiPoint ? esriGeometryType.esriGeometryMultipoint
                        : g is Nts.ILineal ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
                    break;
            }
            return FromNts(g, sr, t);
        }

        public static IGeometry FromNts(Nts.Geometry g, ISpatialReference sr, esriGeometryType type)
        {
            var parts = Flatten(g).ToList();
            switch (type)
            {
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryEnvelope:
                    var pg = new PolygonClass { SpatialReference = sr };
                    foreach (var poly in parts.OfType<Nts.Polygon>().Where(x => !x.IsEmpty))
                    {
                        pg.Parts.Add(MakeRing(poly.ExteriorRing.Coordinates, true));
                        foreach (var h in poly.InteriorRings) pg.Parts.Add(MakeRing(h.Coordinates, false));
                    }
                    pg.IsKnownSimple = true;
                    return pg;
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryPath:
                case esriGeometryType.esriGeometryRing:
                case esriGeometryType.esriGeometryLine:
                    var pl = new PolylineClass { SpatialReference = sr };
                    foreach (var ls in parts.OfType<Nts.LineString>().Where(x => !x.IsEmpty))
                        pl.Parts.Add(new PathClass { Pts = ls.Coordinates.Select(P).ToList() });
                    return pl;
                case esriGeometryType.esriGeometryPoint:
                    var pts = parts.OfType<Nts.Point>().Where(x => !x.IsEmpty).ToList();
                    if (pts.Count <= 1)
                    {
                        var p = pts.Count == 1 ? P(pts[0].Coordinate) : new PointClass();
                        p.SpatialReference = sr;
                        return p;
                    }
                    return new MultipointClass { Pts = pts.Select(x => P(x.Coordinate)).ToList(), SpatialReference = sr };
                case esriGeometryType.esriGeometryMultipoint:
                    return new MultipointClass { Pts = parts.OfType<Nts.Point>().Where(x => !x.IsEmpty).Select(x => P(x.Coordinate)).ToList(), SpatialReference = sr };
                case esriGeometryType.esriGeometryBag:
                    var bag = new GeometryBagClass { SpatialReference = sr };
                    foreach (var x in parts) bag.Items.Add(FromNts(x, sr));
                    return bag;
            }
            throw new NotSupportedException("Geometry type not supported: " + type);
        }

        public static IGeometry Clone(IGeometry g)
        {
            return g == null ? null : ((GeometryBase)g).CloneGeometry();
        }

        private static IEnumerable<Nts.Geometry> Flatten(Nts.Geometry g)
        {
            if (g is Nts.GeometryCollection gc) { foreach (var x in gc.Geometries) foreach (var y in Flatten(x)) yield return y; }
            else yield return g;
        }

        private static Nts.Coordinate C(IPoint p) { return new Nts.Coordinate(p.X, p.Y); }
        private static PointClass P(Nts.Coordinate c) { return new PointClass { X = c.X, Y = c.Y }; }

        private static Nts.LineString Line(List<PointClass> pts)
        {
            return Factory.CreateLineString(pts.Select(C).ToArray());
        }

        private static Nts.Coordinate[] Closed(List<PointClass> pts)
        {
            var cs = pts.Select(C).ToList();
            if (cs.Count > 0 && !cs[0].Equals2D(cs[cs.Count - 1])) cs.Add(cs[0].Copy());
            while (cs.Count < 4 && cs.Count > 0) cs.Add(cs[0].Copy());
            return cs.ToArray();
        }

        internal static Nts.LinearRing LinearRing(Ring r) { return Factory.CreateLinearRing(Closed(r.Pts)); }

        internal static Nts.Polygon RingPolygon(Ring r) { return Factory.CreatePolygon(LinearRing(r)); }

        private static Ring MakeRing(Nts.Coordinate[] cs, bool exterior)
        {
            var ring = new RingClass { Pts = cs.Select(P).ToList() };
            if ((ring.SignedArea() <= 0) != exterior) ring.Pts.Reverse();
            return ring;
        }

        internal static bool SameRing(Ring a, Ring b)
        {
            return a != null && b != null && a.Pts.Count == b.Pts.Count && a.Pts.Zip(b.Pts, (p, q) => p.SameXY(q)).All(x => x);
        }

        // Exterior rings with their holes, by nesting (a ring inside an odd number of rings is a hole of the innermost one).
        internal static List<KeyValuePair<Ring, List<Ring>>> GroupRings(List<Ring> rings)
        {
            // Rings with fewer than three distinct points are dropped here. Shells and holes are
            // then told apart by nesting alone, and ring orientation is never consulted.
            // ArcObjects instead takes clockwise rings as exterior and counterclockwise ones as
            // interior.
            var usable = rings.Where(r => r.Pts.Select(p => (p.X, p.Y)).Distinct().Count() >= 3).ToList();
            var polys = usable.ToDictionary(r => r, RingPolygon);
            var ordered = usable.OrderByDescending(r => Math.Abs(polys[r].Area)).ToList();
            var result = new List<KeyValuePair<Ring, List<Ring>>>();
            var placed = new List<Ring>();
            var isShell = new Dictionary<Ring, bool>();
            foreach (var r in ordered)
            {
                var inner = polys[r].InteriorPoint;
                var containers = placed.Where(o => polys[o].Contains(inner) && polys[o].Area >= polys[r].Area).ToList();
                var parent = containers.OrderBy(o => polys[o].Area).FirstOrDefault();
                bool shell = containers.Count % 2 == 0 || parent == null || !isShell[parent];
                isShell[r] = shell;
                if (shell) result.Add(new KeyValuePair<Ring, List<Ring>>(r, new List<Ring>()));
                else result.First(kv => kv.Key == parent).Value.Add(r);
                placed.Add(r);
            }
            return rings.Where(r => result.Any(kv => kv.Key == r)).Select(r => result.First(kv => kv.Key == r)).ToList();
        }

        // Cut: split by the polyline; pieces left of the cutter go to left, the others to right.
        internal static void Cut(GeometryBase g, IPolyline cutter, out IGeometry left, out IGeometry right)
        {
            var a = g.Nts();
            var c = ToNts(cutter);
            var pieces = new List<Nts.Geometry>();
            esriGeometryType type;
            if (g.Dimension == esriGeometryDimension.esriGeometry2Dimension)
            {
                type = esriGeometryType.esriGeometryPolygon;
                var noded = a.Boundary.Union(c);
                var pz = new NetTopologySuite.Operation.Polygonize.Polygonizer();
                pz.Add(noded);
                foreach (var p in pz.GetPolygons())
                    if (a.Contains(p.InteriorPoint)) pieces.Add(p);
            }
            else if (g.Dimension == esriGeometryDimension.esriGeometry1Dimension)
            {
                type = esriGeometryType.esriGeometryPolyline;
                pieces.AddRange(Flatten(a.Difference(c)).OfType<Nts.LineString>().Where(x => !x.IsEmpty));
            }
            else throw new ArgumentException("A point cannot be cut.");
            if (pieces.Count < 2) throw new InvalidOperationException("The cutter does not cut the geometry.");
            var lefts = new List<Nts.Geometry>(); var rights = new List<Nts.Geometry>();
            foreach (var p in pieces) (SideOf(c, p) > 0 ? lefts : rights).Add(p);
            left = FromNts(NetTopologySuite.Operation.Union.UnaryUnionOp.Union(lefts) ?? Factory.CreateGeometryCollection(), g.SpatialReference, type);
            right = FromNts(NetTopologySuite.Operation.Union.UnaryUnionOp.Union(rights) ?? Factory.CreateGeometryCollection(), g.SpatialReference, type);
        }

        private static double SideOf(Nts.Geometry cutter, Nts.Geometry piece)
        {
            var pt = piece is Nts.LineString ls && ls.NumPoints >= 2
                ? new Nts.Coordinate((ls.GetCoordinateN(0).X + ls.GetCoordinateN(1).X) / 2, (ls.GetCoordinateN(0).Y + ls.GetCoordinateN(1).Y) / 2)
                : piece.InteriorPoint.Coordinate;
            double best = double.MaxValue, side = 0;
            foreach (var line in Flatten(cutter).OfType<Nts.LineString>())
                for (int i = 1; i < line.NumPoints; i++)
                {
                    var s = new NetTopologySuite.Geometries.LineSegment(line.GetCoordinateN(i - 1), line.GetCoordinateN(i));
                    var d = s.Distance(pt);
                    if (d < best) { best = d; side = (s.P1.X - s.P0.X) * (pt.Y - s.P0.Y) - (s.P1.Y - s.P0.Y) * (pt.X - s.P0.X); }
                }
            return side;
        }
    }
}
