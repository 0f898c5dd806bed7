// Stand-in for ArcGIS Engine: Carto map and active view (property holders).
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IMap
    {
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IActiveView
    {
        IMap FocusMap { get; }
    }

    public class MapClass : IMap, IActiveView
    {
        public ISpatialReference SpatialReference { get; set; }
        public IMap FocusMap => this;
    }
}
