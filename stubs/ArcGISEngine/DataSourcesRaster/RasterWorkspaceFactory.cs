// Stand-in for ArcGIS Engine: the raster workspace factory gives a plain folder workspace from the geodatabase registry.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public class RasterWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Raster);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Raster, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Raster);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }
}
