// Stand-in for ArcGIS Engine: shapefile and CAD workspace factories over the in-memory registry (any existing folder opens).
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public ShapefileWorkspaceFactoryClass() : base(WorkspaceKind.Shapefile) { }
    }

    public class CadWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public CadWorkspaceFactoryClass() : base(WorkspaceKind.Cad) { }
    }
}
