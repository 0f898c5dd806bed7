// Stand-in for ArcGIS Engine: common geometry behaviour; topology, relations and measures go to NetTopologySuite through NtsConverter.
using System;
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Geometry behaviour is shared by the stub types. The envelope comes from the points, and
    /// dimension and result type come from the geometry type. Topological and relational operations
    /// convert to NetTopologySuite and back, and are retried on repaired copies when NTS throws a
    /// topology error.
    /// </summary>
    public abstract class GeometryBase : IGeometry, ITopologicalOperator4, IRelationalOperator
    {
        public virtual ISpatialReference SpatialReference { get; set; }
        public abstract esriGeometryType GeometryType { get; }
        public abstract bool IsEmpty { get; }
        internal abstract IEnumerable<PointClass> Points();
        internal abstract GeometryBase CloneGeometry();
        internal virtual void Assign(IGeometry other) { throw new InvalidOperationException("Geometry cannot be changed in place."); }

        public virtual esriGeometryDimension Dimension
        {
            get
            {
                switch (GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                    case esriGeometryType.esriGeometryMultipoint: return esriGeometryDimension.esriGeometry0Dimension;
                    case esriGeometryType.esriGeometryPolygon:
                    case esriGeometryType.esriGeometryEnvelope: return esriGeometryDimension.esriGeometry2Dimension;
                    case esriGeometryType.esriGeometryBag: return esriGeometryDimension.esriGeometryNoDimension;
                    default: return esriGeometryDimension.esriGeometry1Dimension;
                }
            }
        }

        public virtual IEnvelope Envelope
        {
            get
            {
                var env = new EnvelopeClass { SpatialReference = SpatialReference };
                var pts = Points().Where(p => !p.IsEmpty).ToList();
                if (pts.Count > 0) env.PutCoords(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y));
                return env;
            }
        }

        // ITopologicalOperator
        public bool IsKnownSimple { get; set; }
        /// <summary>
        /// Always true, unlike ArcGIS Engine, which tests the geometry against its simplicity
        /// rules.
        /// </summary>
        public virtual bool IsSimple { get { return true; } }
        /// <summary>
        /// Only marks the geometry as known simple and leaves it unchanged, unlike ArcGIS Engine,
        /// which rewrites the geometry to make it simple.
        /// </summary>
        public virtual void Simplify() { IsKnownSimple = true; }

        internal Nts.Geometry Nts() { return NtsConverter.ToNts(this); }

        internal IGeometry Result(Nts.Geometry g, esriGeometryType type)
        {
            return type == esriGeometryType.esriGeometryAny ? NtsConverter.FromNts(g, SpatialReference) : NtsConverter.FromNts(g, SpatialReference, type);
        }

        // Binary NTS operation; inputs that are not valid are repaired first (the engine accepts non-simple input).
        internal T Op<T>(IGeometry other, Func<Nts.Geometry, Nts.Geometry, T> op)
        {
            Nts.Geometry a = Nts(), b = NtsConverter.ToNts(other);
            try { return op(a, b); }
            catch (NetTopologySuite.Geometries.TopologyException)
            {
                return op(NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(a), NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(b));
            }
        }

        internal esriGeometryType ResultType
        {
            get
            {
                switch (GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                    case esriGeometryType.esriGeometryMultipoint: return esriGeometryType.esriGeometryMultipoint;
                    case esriGeometryType.esriGeometryPolygon:
                    case esriGeometryType.esriGeometryEnvelope: return esriGeometryType.esriGeometryPolygon;
                    case esriGeometryType.esriGeometryBag: return esriGeometryType.esriGeometryAny;
                    default: return esriGeometryType.esriGeometryPolyline;
                }
            }
        }

        public IGeometry Boundary
        {
            get
            {
                var t = Dimension == esriGeometryDimension.esriGeometry2Dimension ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryMultipoint;
                return Result(Nts().Boundary, t);
            }
        }

        public IGeometry Buffer(double distance)
        {
            if (distance <= 0 && Dimension != esriGeometryDimension.esriGeometry2Dimension) return new PolygonClass { SpatialReference = SpatialReference };
            return Result(Nts().Buffer(distance, 32), esriGeometryType.esriGeometryPolygon);
        }

        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) { NtsConverter.Cut(this, cutter, out leftGeom, out rightGeom); }

        public IGeometry Difference(IGeometry other) { return Result(Op(other, (a, b) => a.Difference(b)), ResultType); }

        public IGeometry Union(IGeometry other) { return Result(Op(other, (a, b) => a.Union(b)), ResultType); }

        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            var r = Op(other, (a, b) => a.Intersection(b));
            var t = resultDimension == esriGeometryDimension.esriGeometry0Dimension ? esriGeometryType.esriGeometryMultipoint
                : resultDimension == esriGeometryDimension.esriGeometry1Dimension ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
            return Result(r, t);
        }

        // IRelationalOperator
        public bool Contains(IGeometry other) { return Op(other, (a, b) => a.Contains(b)); }
        public bool Touches(IGeometry other) { return Op(other, (a, b) => a.Touches(b)); }
        public bool Equals(IGeometry other)
        {
            if (other == null) return false;
            return Op(other, (a, b) => a.IsEmpty || b.IsEmpty ? a.IsEmpty && b.IsEmpty : a.EqualsTopologically(b));
        }
    }
}
