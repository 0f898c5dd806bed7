// Stand-in for ArcGIS Engine: spatial references read from ESRI WKT (PRJ text) and written back; tolerance, resolution, domain as plain state.
using System;
using System.IO;

namespace ESRI.ArcGIS.Geometry
{
    public abstract class SpatialReferenceBase : ISpatialReference, ISpatialReferenceResolution, ISpatialReferenceTolerance, IControlPrecision2, IPRJSpatialReferenceGEN
    {
        internal WktNode Node;
        private double xMin, xMax, yMin, yMax, resolution;

        internal SpatialReferenceBase(WktNode node)
        {
            Node = node;
            FactoryCode = node == null ? 0 : SpatialReferenceWkt.Wkid(node);
            ConstructFromHorizon();
            SetDefaultXYResolution();
            SetDefaultXYTolerance();
            ZTolerance = MTolerance = 0.001;
        }

        internal abstract bool Geographic { get; }
        public virtual string Name { get { return Node == null ? "Unknown" : Node.Name; } }
        public int FactoryCode { get; internal set; }

        public void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = this.xMin; xMax = this.xMax; yMin = this.yMin; yMax = this.yMax;
        }
        internal void SetDomain(double xMin, double xMax, double yMin, double yMax)
        {
            this.xMin = xMin; this.xMax = xMax; this.yMin = yMin; this.yMax = yMax;
        }

        public void ConstructFromHorizon()
        {
            if (Geographic) SetDomain(-180, 180, -90, 90);
            else SetDomain(-1e9, 1e9, -1e9, 1e9);
        }
        /// <summary>
        /// Both defaults here are fixed numbers whatever the system's linear unit; ArcGIS Engine
        /// sets them from the system's unit, so a projected system in feet gets different values.
        /// </summary>
        public void SetDefaultXYResolution() { resolution = Geographic ? 1e-9 : 0.0001; }

        public double XYTolerance { get; set; }
        public double ZTolerance { get; set; }
        public double MTolerance { get; set; }
        public void SetDefaultXYTolerance() { XYTolerance = Geographic ? 8.983152841195214E-09 : 0.001; }

        public bool IsHighPrecision { get; set; } = true;

        public void ExportSpatialReferenceToPRJ(out string prjString, out int bytesWritten)
        {
            prjString = SpatialReferenceWkt.ToWkt(this);
            bytesWritten = prjString.Length;
        }
    }

    public class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem
    {
        public ProjectedCoordinateSystemClass() : this(null) { }
        internal ProjectedCoordinateSystemClass(WktNode node) : base(node) { }
        internal override bool Geographic { get { return false; } }
        public double FalseEasting { get { return Node.Parameter("False_Easting"); } }
        public double get_CentralMeridian(bool inDegrees)
        {
            var cm = Node.Parameter("Central_Meridian");
            return inDegrees ? cm : cm * Math.PI / 180;
        }
    }

    public class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem
    {
        public GeographicCoordinateSystemClass() : this(null) { }
        internal GeographicCoordinateSystemClass(WktNode node) : base(node) { }
        internal override bool Geographic { get { return true; } }
    }

    public class UnknownCoordinateSystemClass : SpatialReferenceBase, IUnknownCoordinateSystem
    {
        public UnknownCoordinateSystemClass() : base(null) { }
        internal override bool Geographic { get { return false; } }
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory2
    {
        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            return SpatialReferenceWkt.Parse(File.ReadAllText(prjFile));
        }

        public void CreateESRISpatialReference(string prj, out ISpatialReference spatialReference, out int bytesRead)
        {
            spatialReference = SpatialReferenceWkt.Parse(prj);
            bytesRead = prj.Length;
        }

        public ISpatialReference CreateSpatialReference(int factoryCode)
        {
            var sr = SpatialReferenceWkt.FromWkid(factoryCode);
            if (sr == null) throw new ArgumentException("The coordinate system WKID " + factoryCode + " is not known.");
            return sr;
        }

        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int factoryCode)
        {
            // A code that is unknown or names a geographic system gives null in this stub, unlike
            // ArcGIS Engine, which raises an error.
            return SpatialReferenceWkt.FromWkid(factoryCode) as IProjectedCoordinateSystem;
        }

        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int factoryCode)
        {
            return SpatialReferenceWkt.FromWkid(factoryCode) as IGeographicCoordinateSystem;
        }
    }
}
