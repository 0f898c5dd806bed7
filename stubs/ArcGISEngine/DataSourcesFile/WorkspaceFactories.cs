// Stand-in for ArcGIS Engine: shapefile and CAD workspace factories over the in-memory registry (any existing folder opens).
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Shapefile);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Shapefile, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Shapefile);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    public class CadWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Cad);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Cad, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Cad);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }
}
