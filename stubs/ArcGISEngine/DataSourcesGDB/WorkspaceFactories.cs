// Stand-in for ArcGIS Engine: geodatabase workspace factories (file, personal, SDE, in-memory, SQLite) over the in-memory registry.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public FileGDBWorkspaceFactoryClass() : base(WorkspaceKind.FileGdb) { }
    }

    public class AccessWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public AccessWorkspaceFactoryClass() : base(WorkspaceKind.Access) { }
    }

    public class SdeWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public SdeWorkspaceFactoryClass() : base(WorkspaceKind.Sde) { }
    }

    public class InMemoryWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public InMemoryWorkspaceFactoryClass() : base(WorkspaceKind.InMemory) { }
    }

    public class SqlWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public SqlWorkspaceFactoryClass() : base(WorkspaceKind.Sqlite) { }
    }
}
