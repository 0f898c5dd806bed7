// Stand-in for ArcGIS Engine: the raster workspace factory gives a plain folder workspace from the geodatabase registry.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public class RasterWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public RasterWorkspaceFactoryClass() : base(WorkspaceKind.Raster) { }
    }
}
