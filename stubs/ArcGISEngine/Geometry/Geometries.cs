// Stand-in for ArcGIS Engine: points, envelopes, lines, rings, paths, polylines, polygons, multipoints and geometry bags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.Geometry
{
    public class PointClass : GeometryBase, IPoint
    {
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override bool IsEmpty { get { return double.IsNaN(X) || double.IsNaN(Y); } }
        internal override IEnumerable<PointClass> Points() { yield return this; }
        internal override GeometryBase CloneGeometry() { return Copy(this, SpatialReference); }
        internal static PointClass Copy(IPoint p, ISpatialReference sr)
        {
            if (p == null) return null;
            return new PointClass { X = p.X, Y = p.Y, SpatialReference = sr };
        }
        internal bool SameXY(IPoint o) { return o != null && X == o.X && Y == o.Y; }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope, IArea
    {
        public double XMin { get; set; } = double.NaN;
        public double YMin { get; set; } = double.NaN;
        public double XMax { get; set; } = double.NaN;
        public double YMax { get; set; } = double.NaN;
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override bool IsEmpty { get { return double.IsNaN(XMin) || double.IsNaN(YMin) || double.IsNaN(XMax) || double.IsNaN(YMax); } }
        private void SetEmpty() { XMin = YMin = XMax = YMax = double.NaN; }
        internal void PutCoords(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = Math.Min(xMin, xMax); XMax = Math.Max(xMin, xMax); YMin = Math.Min(yMin, yMax); YMax = Math.Max(yMin, yMax);
        }
        public void Intersect(IEnvelope other)
        {
            if (IsEmpty || other == null || other.IsEmpty || other.XMin > XMax || other.XMax < XMin || other.YMin > YMax || other.YMax < YMin) { SetEmpty(); return; }
            PutCoords(Math.Max(XMin, other.XMin), Math.Max(YMin, other.YMin), Math.Min(XMax, other.XMax), Math.Min(YMax, other.YMax));
        }
        public override IEnvelope Envelope { get { return (IEnvelope)CloneGeometry(); } }
        public double Area { get { return IsEmpty ? 0 : (XMax - XMin) * (YMax - YMin); } }
        internal override IEnumerable<PointClass> Points()
        {
            if (IsEmpty) yield break;
            yield return new PointClass { X = XMin, Y = YMin };
            yield return new PointClass { X = XMax, Y = YMax };
        }
        internal override GeometryBase CloneGeometry() { return new EnvelopeClass { XMin = XMin, YMin = YMin, XMax = XMax, YMax = YMax, SpatialReference = SpatialReference }; }
    }

    public class LineClass : GeometryBase, ILine
    {
        private PointClass from = new PointClass(), to = new PointClass();
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryLine; } }
        public override bool IsEmpty { get { return from.IsEmpty || to.IsEmpty; } }
        public IPoint FromPoint { get { return PointClass.Copy(from, SpatialReference); } set { from = PointClass.Copy(value, null); } }
        public IPoint ToPoint { get { return PointClass.Copy(to, SpatialReference); } set { to = PointClass.Copy(value, null); } }
        public double Length { get { return IsEmpty ? 0 : Math.Sqrt((to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y)); } }
        public void PutCoords(IPoint from, IPoint to) { FromPoint = from; ToPoint = to; }
        internal override IEnumerable<PointClass> Points() { yield return from; yield return to; }
        internal override GeometryBase CloneGeometry() { return new LineClass { from = PointClass.Copy(from, null), to = PointClass.Copy(to, null), SpatialReference = SpatialReference }; }
    }

    public abstract class CurvePartBase : GeometryBase, ICurve, IPointCollection, ISegmentCollection
    {
        internal List<PointClass> Pts = new List<PointClass>();
        public override bool IsEmpty { get { return Pts.Count == 0; } }
        internal override IEnumerable<PointClass> Points() { return Pts; }
        internal override GeometryBase CloneGeometry()
        {
            var c = (CurvePartBase)Activator.CreateInstance(GetType());
            c.Pts = Pts.Select(p => PointClass.Copy(p, null)).ToList();
            c.SpatialReference = SpatialReference;
            return c;
        }
        internal override void Assign(IGeometry other)
        {
            var pc = other as IPointCollection;
            Pts = new List<PointClass>();
            if (pc != null) for (int i = 0; i < pc.PointCount; i++) Pts.Add(PointClass.Copy(pc.get_Point(i), null));
        }
        public double Length
        {
            get { double l = 0; for (int i = 1; i < Pts.Count; i++) l += Dist(Pts[i - 1], Pts[i]); return l; }
        }
        internal static double Dist(IPoint a, IPoint b) { return Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)); }
        public IPoint FromPoint
        {
            get { return Pts.Count == 0 ? new PointClass { SpatialReference = SpatialReference } : PointClass.Copy(Pts[0], SpatialReference); }
            set { if (Pts.Count == 0) Pts.Add(PointClass.Copy(value, null)); else Pts[0] = PointClass.Copy(value, null); }
        }
        public IPoint ToPoint
        {
            get { return Pts.Count == 0 ? new PointClass { SpatialReference = SpatialReference } : PointClass.Copy(Pts[Pts.Count - 1], SpatialReference); }
            set { if (Pts.Count < 2) Pts.Add(PointClass.Copy(value, null)); else Pts[Pts.Count - 1] = PointClass.Copy(value, null); }
        }

        public int PointCount { get { return Pts.Count; } }
        public IPoint get_Point(int i) { return PointClass.Copy(Pts[i], SpatialReference); }
        public void AddPoint(IPoint p) { Pts.Add(PointClass.Copy(p, null)); }
        public void AddPoint(IPoint p, ref object before, ref object after)
        {
            if (before is int b) Pts.Insert(b, PointClass.Copy(p, null));
            else if (after is int a) Pts.Insert(a + 1, PointClass.Copy(p, null));
            else AddPoint(p);
        }
        public void UpdatePoint(int i, IPoint p) { Pts[i] = PointClass.Copy(p, null); }
        public void SetPointCollection(IPointCollection newPoints) { Assign((IGeometry)newPoints); }

        public int SegmentCount { get { return Math.Max(0, Pts.Count - 1); } }
        public ISegment get_Segment(int i)
        {
            var l = new LineClass { SpatialReference = SpatialReference };
            l.PutCoords(Pts[i], Pts[i + 1]);
            return l;
        }
        internal void AddSegment(ISegment inSegment)
        {
            if (Pts.Count == 0 || !Pts[Pts.Count - 1].SameXY(inSegment.FromPoint)) Pts.Add(PointClass.Copy(inSegment.FromPoint, null));
            Pts.Add(PointClass.Copy(inSegment.ToPoint, null));
        }
        /// <summary>
        /// The before and after arguments are ignored here, so the segment is always appended after
        /// the part's last point. In ArcGIS Engine these arguments choose where the segment is
        /// inserted.
        /// </summary>
        public void AddSegment(ISegment inSegment, ref object before, ref object after) { AddSegment(inSegment); }
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments)
        {
            var pc = newSegments as IPointCollection;
            var repl = new List<PointClass>();
            for (int i = 0; pc != null && i < pc.PointCount; i++) repl.Add(PointClass.Copy(pc.get_Point(i), null));
            Pts.RemoveRange(index, goingAway + 1);
            Pts.InsertRange(index, repl);
        }
        internal double SignedArea()
        {
            double a = 0;
            for (int i = 0; i < Pts.Count; i++) { var p = Pts[i]; var q = Pts[(i + 1) % Pts.Count]; a += p.X * q.Y - q.X * p.Y; }
            return a / 2;
        }
    }

    public class Ring : CurvePartBase, IRing, IArea
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryRing; } }
        public double Area { get { return Math.Abs(SignedArea()); } }
    }

    public class RingClass : Ring { }

    public class PathClass : CurvePartBase
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPath; } }
    }

    public abstract class PolycurveBase : GeometryBase, IPolycurve, IPointCollection, IGeometryCollection, ISegmentCollection
    {
        internal List<CurvePartBase> Parts = new List<CurvePartBase>();
        internal abstract CurvePartBase NewPart();
        internal bool HasZeroLengthSegment { get { return Parts.Any(p => Enumerable.Range(1, Math.Max(0, p.Pts.Count - 1)).Any(i => p.Pts[i].SameXY(p.Pts[i - 1]))); } }
        public override bool IsEmpty { get { return Parts.All(p => p.Pts.Count == 0); } }
        internal override IEnumerable<PointClass> Points() { return Parts.SelectMany(p => p.Pts); }
        internal override GeometryBase CloneGeometry()
        {
            var c = (PolycurveBase)Activator.CreateInstance(GetType());
            c.Parts = Parts.Select(p => (CurvePartBase)p.CloneGeometry()).ToList();
            c.SpatialReference = SpatialReference;
            return c;
        }
        internal override void Assign(IGeometry other)
        {
            Parts = new List<CurvePartBase>();
            var pc = other as PolycurveBase;
            if (pc != null) foreach (var p in pc.Parts) AddPart(p);
            IsKnownSimple = false;
        }
        internal void AddPart(IGeometry g)
        {
            if (g == null) return;
            if (g is PolycurveBase pc) { foreach (var p in pc.Parts) AddPart(p); return; }
            var part = NewPart();
            if (g is EnvelopeClass e)
            {
                if (e.IsEmpty) return;
                foreach (var xy in new[] { (e.XMin, e.YMin), (e.XMin, e.YMax), (e.XMax, e.YMax), (e.XMax, e.YMin), (e.XMin, e.YMin) })
                    part.Pts.Add(new PointClass { X = xy.Item1, Y = xy.Item2 });
            }
            else part.Pts = ((GeometryBase)g).Points().Select(p => PointClass.Copy(p, null)).ToList();
            Parts.Add(part);
        }
        public double Length { get { return Parts.Sum(p => p.Length); } }
        public IPoint FromPoint
        {
            get { return Parts.Count == 0 ? new PointClass { SpatialReference = SpatialReference } : PointClass.Copy(Parts[0].FromPoint, SpatialReference); }
            set { if (Parts.Count == 0) Parts.Add(NewPart()); Parts[0].FromPoint = value; }
        }
        public IPoint ToPoint
        {
            get { return Parts.Count == 0 ? new PointClass { SpatialReference = SpatialReference } : PointClass.Copy(Parts[Parts.Count - 1].ToPoint, SpatialReference); }
            set { if (Parts.Count == 0) Parts.Add(NewPart()); Parts[Parts.Count - 1].ToPoint = value; }
        }

        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex)
        {
            splitHappened = false; newPartIndex = -1; newSegmentIndex = -1;
            double tol = 1e-9;
            var tsr = SpatialReference as ISpatialReferenceTolerance;
            if (tsr != null && tsr.XYTolerance > 0) tol = tsr.XYTolerance;
            double best = double.MaxValue; int bp = -1, bs = -1; double bx = 0, by = 0;
            for (int pi = 0; pi < Parts.Count; pi++)
            {
                var pts = Parts[pi].Pts;
                for (int i = 1; i < pts.Count; i++)
                {
                    double ax = pts[i - 1].X, ay = pts[i - 1].Y, dx = pts[i].X - ax, dy = pts[i].Y - ay;
                    double len2 = dx * dx + dy * dy;
                    double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((splitPoint.X - ax) * dx + (splitPoint.Y - ay) * dy) / len2));
                    double px = ax + t * dx, py = ay + t * dy;
                    double d = Math.Sqrt((px - splitPoint.X) * (px - splitPoint.X) + (py - splitPoint.Y) * (py - splitPoint.Y));
                    if (d < best) { best = d; bp = pi; bs = i; bx = px; by = py; }
                }
            }
            if (bp < 0 || (!projectOnto && best > tol)) return;
            var part = Parts[bp];
            int at = bs;
            var np = new PointClass { X = bx, Y = by };
            if (part.Pts[bs - 1].SameXY(np)) at = bs - 1;
            else if (part.Pts[bs].SameXY(np)) { }
            else part.Pts.Insert(bs, np);
            if (at <= 0 || at >= part.Pts.Count - 1)
            {
                splitHappened = false;
                return;
            }
            if (createPart)
            {
                var second = NewPart();
                second.Pts = part.Pts.Skip(at).Select(p => PointClass.Copy(p, null)).ToList();
                part.Pts = part.Pts.Take(at + 1).ToList();
                Parts.Insert(bp + 1, second);
                newPartIndex = bp + 1; newSegmentIndex = 0;
            }
            else { newPartIndex = bp; newSegmentIndex = at; }
            splitHappened = true;
        }

        // IPointCollection over all parts
        public int PointCount { get { return Parts.Sum(p => p.Pts.Count); } }
        private (CurvePartBase, int) Locate(int i)
        {
            foreach (var p in Parts) { if (i < p.Pts.Count) return (p, i); i -= p.Pts.Count; }
            throw new ArgumentOutOfRangeException("index");
        }
        public IPoint get_Point(int i) { var l = Locate(i); return PointClass.Copy(l.Item1.Pts[l.Item2], SpatialReference); }
        public void AddPoint(IPoint p)
        {
            if (Parts.Count == 0) Parts.Add(NewPart());
            Parts[Parts.Count - 1].Pts.Add(PointClass.Copy(p, null));
            IsKnownSimple = false;
        }
        public void AddPoint(IPoint p, ref object before, ref object after)
        {
            if (before is int b) { var l = Locate(b); l.Item1.Pts.Insert(l.Item2, PointClass.Copy(p, null)); }
            else if (after is int a) { var l = Locate(a); l.Item1.Pts.Insert(l.Item2 + 1, PointClass.Copy(p, null)); }
            else AddPoint(p);
        }
        public void UpdatePoint(int i, IPoint p) { var l = Locate(i); l.Item1.Pts[l.Item2] = PointClass.Copy(p, null); }
        public void SetPointCollection(IPointCollection newPoints)
        {
            Parts.Clear();
            var part = NewPart();
            for (int i = 0; i < newPoints.PointCount; i++) part.Pts.Add(PointClass.Copy(newPoints.get_Point(i), null));
            Parts.Add(part);
        }

        // IGeometryCollection (parts)
        public int GeometryCount { get { return Parts.Count; } }
        public IGeometry get_Geometry(int index) { Parts[index].SpatialReference = SpatialReference; return Parts[index]; }
        public void AddGeometry(IGeometry inGeometry) { AddPart(inGeometry); IsKnownSimple = false; }
        /// <summary>
        /// Only before is honoured here: it moves the new parts to that part index. An after index
        /// falls through to appending at the end, whereas ArcGIS Engine inserts the geometry after
        /// the given part.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            if (before is int b) { var n = Parts.Count; AddPart(inGeometry); var moved = Parts.Skip(n).ToList(); Parts.RemoveRange(n, moved.Count); Parts.InsertRange(b, moved); }
            else AddGeometry(inGeometry);
        }
        /// <summary>
        /// The count argument is ignored here, and only the single geometry passed by reference is
        /// added. In ArcGIS Engine this call reads count geometries from an array that starts at
        /// that reference.
        /// </summary>
        public void AddGeometries(int count, ref IGeometry newGeometries) { AddGeometry(newGeometries); }

        // ISegmentCollection over all parts
        public int SegmentCount { get { return Parts.Sum(p => p.SegmentCount); } }
        private (CurvePartBase, int) LocateSegment(int i)
        {
            foreach (var p in Parts) { if (i < p.SegmentCount) return (p, i); i -= p.SegmentCount; }
            throw new ArgumentOutOfRangeException("index");
        }
        public ISegment get_Segment(int i) { var l = LocateSegment(i); var s = l.Item1.get_Segment(l.Item2); s.SpatialReference = SpatialReference; return s; }
        /// <summary>
        /// Both before and after are ignored in this stub, and the segment is always appended to
        /// the last part. ArcGIS Engine uses them as the insertion position.
        /// </summary>
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(NewPart());
            Parts[Parts.Count - 1].AddSegment(inSegment);
        }
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments)
        {
            var l = LocateSegment(index); l.Item1.ReplaceSegmentCollection(l.Item2, goingAway, newSegments);
        }
    }

    public class PolylineClass : PolycurveBase, IPolyline
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        internal override CurvePartBase NewPart() { return new PathClass(); }
        public override bool IsSimple { get { return Parts.All(p => p.Pts.Count >= 2) && !HasZeroLengthSegment; } }
        public override void Simplify()
        {
            foreach (var p in Parts)
                p.Pts = p.Pts.Where((q, i) => i == 0 || !q.SameXY(p.Pts[i - 1])).ToList();
            Parts.RemoveAll(p => p.Pts.Count < 2);
            IsKnownSimple = true;
        }
    }

    public class PolygonClass : PolycurveBase, IPolygon4, IArea
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        internal override CurvePartBase NewPart() { return new RingClass(); }
        // the engine's rules beside validity: outer rings clockwise, holes counter-clockwise, no zero-length segment
        public override bool IsSimple
        {
            get
            {
                return IsEmpty || Nts().IsValid && !HasZeroLengthSegment
                    && NtsConverter.GroupRings(Parts.Cast<Ring>().ToList()).All(g => g.Key.SignedArea() < 0 && g.Value.All(h => h.SignedArea() > 0));
            }
        }
        public override void Simplify()
        {
            if (!IsEmpty) Assign(Result(NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(Nts()), esriGeometryType.esriGeometryPolygon));
            IsKnownSimple = true;
        }
        public double Area { get { return IsEmpty ? 0 : Nts().Area; } }
        public IGeometryBag ExteriorRingBag
        {
            get
            {
                var bag = new GeometryBagClass { SpatialReference = SpatialReference };
                foreach (var g in NtsConverter.GroupRings(Parts.Cast<Ring>().ToList())) { g.Key.SpatialReference = SpatialReference; bag.Items.Add(g.Key); }
                return bag;
            }
        }
        public IGeometryBag get_InteriorRingBag(IRing exteriorRing)
        {
            var bag = new GeometryBagClass { SpatialReference = SpatialReference };
            foreach (var g in NtsConverter.GroupRings(Parts.Cast<Ring>().ToList()))
                if (ReferenceEquals(g.Key, exteriorRing) || NtsConverter.SameRing(g.Key, exteriorRing as Ring))
                    foreach (var h in g.Value) { h.SpatialReference = SpatialReference; bag.Items.Add(h); }
            return bag;
        }
    }

    public class MultipointClass : GeometryBase, IPointCollection, IGeometryCollection, IConstructMultipoint
    {
        internal List<PointClass> Pts = new List<PointClass>();
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryMultipoint; } }
        public override bool IsEmpty { get { return Pts.Count == 0; } }
        internal override IEnumerable<PointClass> Points() { return Pts; }
        internal override GeometryBase CloneGeometry() { return new MultipointClass { Pts = Pts.Select(p => PointClass.Copy(p, null)).ToList(), SpatialReference = SpatialReference }; }
        internal override void Assign(IGeometry other) { Pts = ((GeometryBase)other).Points().Select(p => PointClass.Copy(p, null)).ToList(); }
        public override bool IsSimple { get { return Pts.Select(p => (p.X, p.Y)).Distinct().Count() == Pts.Count; } }
        public override void Simplify()
        {
            Pts = Pts.GroupBy(p => (p.X, p.Y)).Select(g => g.First()).ToList();
            IsKnownSimple = true;
        }
        public int PointCount { get { return Pts.Count; } }
        public IPoint get_Point(int i) { return PointClass.Copy(Pts[i], SpatialReference); }
        public void AddPoint(IPoint p) { Pts.Add(PointClass.Copy(p, null)); }
        /// <summary>
        /// Only before is honoured here. An after index is ignored and the point is appended,
        /// unlike ArcGIS Engine, which inserts the point after that index.
        /// </summary>
        public void AddPoint(IPoint p, ref object before, ref object after)
        {
            if (before is int b) Pts.Insert(b, PointClass.Copy(p, null)); else AddPoint(p);
        }
        public void UpdatePoint(int i, IPoint p) { Pts[i] = PointClass.Copy(p, null); }
        public void SetPointCollection(IPointCollection newPoints) { Pts.Clear(); for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i)); }
        public int GeometryCount { get { return Pts.Count; } }
        public IGeometry get_Geometry(int index) { return get_Point(index); }
        public void AddGeometry(IGeometry inGeometry) { foreach (var p in ((GeometryBase)inGeometry).Points()) AddPoint(p); }
        /// <summary>
        /// The before and after arguments are ignored here, and every point of the geometry is
        /// appended at the end. ArcGIS Engine inserts at the given position.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { AddGeometry(inGeometry); }
        /// <summary>
        /// The count argument is ignored here, and only the one referenced geometry is added,
        /// whereas ArcGIS Engine takes count geometries from the array that starts there.
        /// </summary>
        public void AddGeometries(int count, ref IGeometry newGeometries) { AddGeometry(newGeometries); }
        public void ConstructDivideEqual(ICurve curve, int numPoints)
        {
            Pts.Clear();
            SpatialReference = curve.SpatialReference;
            var line = NtsConverter.ToNts(curve);
            var idx = new NetTopologySuite.LinearReferencing.LengthIndexedLine(line);
            int n = Math.Max(numPoints, 2);
            for (int i = 0; i < n; i++)
            {
                var c = idx.ExtractPoint(line.Length * i / (n - 1));
                Pts.Add(new PointClass { X = c.X, Y = c.Y });
            }
        }
    }

    public class GeometryBag : GeometryBase, IGeometryBag, IGeometryCollection
    {
        internal List<IGeometry> Items = new List<IGeometry>();
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryBag; } }
        public override bool IsEmpty { get { return Items.All(g => g == null || g.IsEmpty); } }
        internal override IEnumerable<PointClass> Points() { return Items.OfType<GeometryBase>().SelectMany(g => g.Points()); }
        internal override GeometryBase CloneGeometry() { return new GeometryBagClass { Items = Items.Select(NtsConverter.Clone).ToList(), SpatialReference = SpatialReference }; }
        public int GeometryCount { get { return Items.Count; } }
        public IGeometry get_Geometry(int index) { return Items[index]; }
        public void AddGeometry(IGeometry inGeometry) { Items.Add(inGeometry); }
        /// <summary>
        /// Only before is honoured here. An after index is ignored and the geometry is appended,
        /// unlike ArcGIS Engine, which inserts it after that position.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            if (before is int b) Items.Insert(b, inGeometry); else Items.Add(inGeometry);
        }
        /// <summary>
        /// The count argument is ignored here, and just the one referenced geometry is added to the
        /// bag. ArcGIS Engine reads count geometries from the array that begins at that reference.
        /// </summary>
        public void AddGeometries(int count, ref IGeometry newGeometries) { Items.Add(newGeometries); }
    }

    public class GeometryBagClass : GeometryBag { }

    public class PointArrayClass : IPointArray
    {
        private readonly List<IPoint> items = new List<IPoint>();
        public int Count { get { return items.Count; } }
        public IPoint get_Element(int index) { return items[index]; }
        public void Add(IPoint p) { items.Add(p); }
    }

    public class GeometryEnvironmentClass : IGeometryFactory3
    {
        public IGeometry CreateGeometryFromEnumerator(IEnumGeometry enumGeometry)
        {
            var bag = new GeometryBagClass();
            enumGeometry.Reset();
            for (var g = enumGeometry.Next(); g != null; g = enumGeometry.Next())
            {
                if (bag.SpatialReference == null) bag.SpatialReference = g.SpatialReference;
                bag.Items.Add(g);
            }
            return bag;
        }
        public object CreateWkbVariantFromGeometry(IGeometry geometry) { return new NetTopologySuite.IO.WKBWriter().Write(NtsConverter.ToNts(geometry)); }
        public void CreateGeometryFromWkbVariant(object wkb, out IGeometry outGeometry, out int bytesRead)
        {
            var bytes = (byte[])wkb;
            outGeometry = NtsConverter.FromNts(new NetTopologySuite.IO.WKBReader().Read(bytes), null);
            bytesRead = bytes.Length;
        }
    }

    public class BufferConstructionClass : IBufferConstruction
    {
        public IGeometry Buffer(IGeometry inGeometry, double distance) { return ((ITopologicalOperator)inGeometry).Buffer(distance); }
    }
}
