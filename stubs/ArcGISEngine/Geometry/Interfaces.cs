// Stand-in for ArcGIS Engine: ESRI.ArcGIS.Geometry enumerations and interfaces (only what TALDAVEL.Framework.AE uses).
namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Only these members are declared; the real enumeration also has others, such as
    /// esriGeometryMultiPatch, which code cannot name when built against this stub.
    /// </summary>
    public enum esriGeometryType
    {
        esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3, esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5, esriGeometryPath = 6, esriGeometryAny = 7, esriGeometryRing = 11, esriGeometryLine = 13,
        esriGeometryCircularArc = 14, esriGeometryBezier3Curve = 15, esriGeometryEllipticArc = 16, esriGeometryBag = 17
    }

    /// <summary>
    /// The real enumeration also has 2.5- and 3-dimensional members, which this stub lacks.
    /// </summary>
    public enum esriGeometryDimension
    {
        esriGeometryNoDimension = -1, esriGeometry0Dimension = 1, esriGeometry1Dimension = 2, esriGeometry2Dimension = 4
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        esriGeometryDimension Dimension { get; }
        ISpatialReference SpatialReference { get; set; }
        bool IsEmpty { get; }
        IEnvelope Envelope { get; }
    }

    /// <summary>
    /// Only planar X and Y exist here; the real IPoint also has Z, M, PutCoords and QueryCoords.
    /// </summary>
    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        void Intersect(IEnvelope other);
    }

    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
    }

    public interface ISegment : ICurve { }

    public interface ILine : ISegment
    {
        void PutCoords(IPoint from, IPoint to);
    }

    public interface IRing : ICurve { }

    public interface IPolycurve : ICurve
    {
        void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex);
    }

    public interface IPolyline : IPolycurve { }

    public interface IPolygon : IPolycurve { }

    public interface IPolygon4 : IPolygon
    {
        IGeometryBag ExteriorRingBag { get; }
        IGeometryBag get_InteriorRingBag(IRing exteriorRing);
    }

    public interface IGeometryBag : IGeometry { }

    public interface IArea
    {
        double Area { get; }
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        void AddPoint(IPoint p);
        void AddPoint(IPoint p, ref object before, ref object after);
        void UpdatePoint(int i, IPoint p);
        void SetPointCollection(IPointCollection newPoints);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry inGeometry);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
        void AddGeometries(int count, ref IGeometry newGeometries);
    }

    public interface ISegmentCollection
    {
        int SegmentCount { get; }
        ISegment get_Segment(int i);
        void AddSegment(ISegment inSegment, ref object before, ref object after);
        void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments);
    }

    public interface IPointArray
    {
        int Count { get; }
        IPoint get_Element(int index);
        void Add(IPoint p);
    }

    public interface IConstructMultipoint
    {
        void ConstructDivideEqual(ICurve curve, int numPoints);
    }

    /// <summary>
    /// The real interface also has Clip, ConvexHull and SymmetricDifference, which are not declared
    /// here.
    /// </summary>
    public interface ITopologicalOperator
    {
        bool IsKnownSimple { get; }
        bool IsSimple { get; }
        void Simplify();
        IGeometry Boundary { get; }
        IGeometry Buffer(double distance);
        void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom);
        IGeometry Difference(IGeometry other);
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry Union(IGeometry other);
    }

    public interface ITopologicalOperator2 : ITopologicalOperator { }

    public interface ITopologicalOperator3 : ITopologicalOperator2
    {
        new bool IsKnownSimple { get; set; }
    }

    public interface ITopologicalOperator4 : ITopologicalOperator3 { }

    /// <summary>
    /// Only three predicates are declared; the real interface also has Within, Disjoint, Crosses
    /// and Overlaps.
    /// </summary>
    public interface IRelationalOperator
    {
        bool Contains(IGeometry other);
        bool Equals(IGeometry other);
        bool Touches(IGeometry other);
    }

    public interface IEnumGeometry
    {
        int Count { get; }
        IGeometry Next();
        void Reset();
    }

    public interface IGeometryFactory
    {
        IGeometry CreateGeometryFromEnumerator(IEnumGeometry enumGeometry);
    }

    public interface IGeometryFactory3 : IGeometryFactory
    {
        object CreateWkbVariantFromGeometry(IGeometry geometry);
        void CreateGeometryFromWkbVariant(object wkb, out IGeometry outGeometry, out int bytesRead);
    }

    public interface IBufferConstruction
    {
        IGeometry Buffer(IGeometry inGeometry, double distance);
    }

    public interface IJSONReader
    {
        void ReadFromString(string json);
    }

    public interface IJSONWriter
    {
        void WriteToString();
        byte[] GetStringBuffer();
    }

    public interface ISpatialReference
    {
        string Name { get; }
        int FactoryCode { get; }
        void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax);
    }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        double FalseEasting { get; }
        double get_CentralMeridian(bool inDegrees);
    }

    public interface IGeographicCoordinateSystem : ISpatialReference { }

    public interface IUnknownCoordinateSystem : ISpatialReference { }

    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
        void SetDefaultXYResolution();
    }

    public interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
        double ZTolerance { get; set; }
        double MTolerance { get; set; }
        void SetDefaultXYTolerance();
    }

    public interface IControlPrecision2
    {
        bool IsHighPrecision { get; set; }
    }

    public interface IPRJSpatialReferenceGEN
    {
        void ExportSpatialReferenceToPRJ(out string prjString, out int bytesWritten);
    }

    public interface ISpatialReferenceFactory
    {
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        void CreateESRISpatialReference(string prj, out ISpatialReference spatialReference, out int bytesRead);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int factoryCode);
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int factoryCode);
    }

    public interface ISpatialReferenceFactory2 : ISpatialReferenceFactory
    {
        ISpatialReference CreateSpatialReference(int factoryCode);
    }
}
