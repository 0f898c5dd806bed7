// Stand-in for ArcGIS Engine: geodatabase workspace factories (file, personal, SDE, in-memory, SQLite) over the in-memory registry.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class FileGDBWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.FileGdb);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.FileGdb, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.FileGdb);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    public class AccessWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Access);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Access, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Access);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    public class SdeWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Sde);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Sde, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Sde);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    public class InMemoryWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.InMemory);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.InMemory, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.InMemory);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    public class SqlWorkspaceFactoryClass : IWorkspaceFactory2
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, WorkspaceKind.Sqlite);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, WorkspaceKind.Sqlite, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, WorkspaceKind.Sqlite);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }
}
