// Stand-in for ArcGIS Engine: in-memory workspaces, the registry keyed by path, feature datasets and name objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Workspaces are kept in memory in a static registry, so each open of the same location
    /// returns the same object. Most kinds are keyed by their lower-cased full path, SDE by its
    /// sorted connection properties without the password, and in-memory workspaces by their name
    /// plus a counter. Factories pass their kind to the registry. Creating a workspace makes its
    /// folder or empty file on disk, while opening checks that the path exists for most kinds. Each
    /// workspace lists its feature classes, tables and feature datasets, and an edit operation
    /// copies every class's data so an abort can restore it.
    /// </summary>
    internal enum WorkspaceKind { FileGdb, Access, Shapefile, Sde, InMemory, Cad, Raster, Sqlite }

    public abstract class WorkspaceFactoryBase : IWorkspaceFactory2
    {
        private readonly WorkspaceKind kind;
        internal WorkspaceFactoryBase(WorkspaceKind kind) { this.kind = kind; }
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Create(parentDirectory, name, kind);
        public IWorkspace OpenFromFile(string fileName, int hWnd) => WorkspaceRegistry.Open(fileName, kind, false);
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) => WorkspaceRegistry.Open(connectionProperties, kind);
        public IPropertySet ReadConnectionPropertiesFromFile(string fileName) => WorkspaceRegistry.ReadProperties(fileName);
    }

    internal static class WorkspaceRegistry
    {
        private static readonly Dictionary<string, GdbWorkspace> map = new Dictionary<string, GdbWorkspace>();
        private static int memoryCount;

        internal static string FullPath(string path)
        {
            string p = path.Replace('\\', '/');
            if (!p.StartsWith("sde:") && !p.StartsWith("in_memory")) { try { p = Path.GetFullPath(p); } catch (Exception) { } }
            return p.Length > 1 ? p.TrimEnd('/') : p;
        }

        internal static string Key(string path) => string.IsNullOrEmpty(path) ? "" : FullPath(path).ToLowerInvariant();

        public static IWorkspace Find(string path)
        {
            lock (map) return map.TryGetValue(Key(path), out var w) ? w : null;
        }

        internal static GdbWorkspace Open(string path, WorkspaceKind kind, bool create)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("Workspace path is empty.");
            string full = FullPath(path), key = full.ToLowerInvariant();
            lock (map)
            {
                if (map.TryGetValue(key, out var ws)) return ws;
                bool file = kind == WorkspaceKind.Access || kind == WorkspaceKind.Sqlite;
                if (create)
                {
                    if (file) { Directory.CreateDirectory(Path.GetDirectoryName(full)); if (!File.Exists(full)) File.WriteAllBytes(full, new byte[0]); }
                    else if (kind != WorkspaceKind.InMemory) Directory.CreateDirectory(full);
                }
                else if (file ? !File.Exists(full) && kind == WorkspaceKind.Access : !Directory.Exists(full) && kind != WorkspaceKind.InMemory)
                    throw new Exception("Failed to open workspace: " + path);
                ws = new GdbWorkspace(kind, full, null);
                map[key] = ws;
                return ws;
            }
        }

        internal static GdbWorkspace Open(IPropertySet props, WorkspaceKind kind)
        {
            if (props == null) throw new ArgumentNullException(nameof(props));
            if (kind != WorkspaceKind.Sde) return Open(props.GetProperty("DATABASE") as string, kind, false);
            var values = ((PropertySetClass)props).values;
            string key = "sde:" + string.Join(";", values.Keys.Where(k => !k.Equals("PASSWORD", StringComparison.OrdinalIgnoreCase))
                .OrderBy(k => k.ToUpperInvariant()).Select(k => k.ToUpperInvariant() + "=" + values[k])).ToLowerInvariant();
            lock (map)
            {
                if (!map.TryGetValue(key, out var ws)) map[key] = ws = new GdbWorkspace(kind, "", props);
                return ws;
            }
        }

        internal static IWorkspaceName Create(string parentDirectory, string name, WorkspaceKind kind)
        {
            if (kind == WorkspaceKind.InMemory)
            {
                lock (map)
                {
                    string key = "in_memory/" + name + "_" + (++memoryCount);
                    var ws = new GdbWorkspace(kind, key, null);
                    map[key.ToLowerInvariant()] = ws;
                    return new GdbWorkspaceName(ws);
                }
            }
            string ext = kind == WorkspaceKind.FileGdb ? ".gdb" : kind == WorkspaceKind.Access ? ".mdb" : null;
            if (ext != null && !name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) name += ext;
            return new GdbWorkspaceName(Open(Path.Combine((parentDirectory ?? "").Replace('\\', '/'), name.Replace('\\', '/')), kind, true));
        }

        internal static IPropertySet ReadProperties(string fileName)
        {
            var ps = new PropertySetClass();
            foreach (string line in File.ReadAllLines(fileName.Replace('\\', '/')))
            {
                int i = line.IndexOf('=');
                if (i > 0) ps.SetProperty(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
            }
            return ps;
        }

        internal static void Remove(GdbWorkspace ws)
        {
            lock (map) foreach (var k in map.Where(p => p.Value == ws).Select(p => p.Key).ToList()) map.Remove(k);
        }
    }

    internal class GdbWorkspaceName : IWorkspaceName, IName
    {
        private readonly GdbWorkspace ws;
        internal GdbWorkspaceName(GdbWorkspace ws) { this.ws = ws; }
        public string PathName => ws.PathName;
        public object Open() => ws;
    }

    internal class WorkspaceProperty : IWorkspaceProperty
    {
        public bool IsSupported { get; set; }
        public object PropertyValue { get; set; }
    }

    internal class GdbWorkspace : IWorkspace2, IFeatureWorkspace, IFeatureWorkspaceAnno, IFeatureWorkspaceManage, IWorkspaceEdit,
        IMultiuserWorkspaceEdit, IDataset, IDatabaseCompact, IWorkspaceProperties
    {
        internal readonly WorkspaceKind Kind;
        internal readonly List<IDataset> items = new List<IDataset>();
        internal bool editing;
        private Dictionary<FeatureClass, Tuple<System.Data.DataTable, int>> operation;
        private string browseName;

        internal GdbWorkspace(WorkspaceKind kind, string path, IPropertySet props)
        {
            Kind = kind; PathName = path; ConnectionProperties = props;
            if (props == null) { ConnectionProperties = new PropertySetClass(); ConnectionProperties.SetProperty("DATABASE", path); }
        }

        public string PathName { get; }
        public IPropertySet ConnectionProperties { get; }

        public esriWorkspaceType Type =>
            Kind == WorkspaceKind.FileGdb ? esriWorkspaceType.esriFileDatabaseWorkspace :
            Kind == WorkspaceKind.Sde ? esriWorkspaceType.esriRemoteDatabaseWorkspace :
            Kind == WorkspaceKind.Cad || Kind == WorkspaceKind.Raster || Kind == WorkspaceKind.Shapefile ? esriWorkspaceType.esriFileSystemWorkspace : esriWorkspaceType.esriLocalDatabaseWorkspace;

        internal string Category(string what)
        {
            switch (Kind)
            {
                case WorkspaceKind.FileGdb: return "File Geodatabase " + what;
                case WorkspaceKind.Access: return "Personal Geodatabase " + what;
                case WorkspaceKind.Shapefile: return what == "Table" ? "dBASE Table" : "Shapefile " + what;
                case WorkspaceKind.Sde: return "SDE " + what;
                default: return what;
            }
        }

        internal IEnumerable<GdbFeatureDataset> Datasets => items.OfType<GdbFeatureDataset>();
        internal IEnumerable<FeatureClass> Cores => items.OfType<FeatureClass>().Concat(items.OfType<GdbTable>().Select(t => t.core)).Concat(Datasets.SelectMany(d => d.classes));

        internal string CleanName(string name)
        {
            name = (name ?? "").Trim();
            if (Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Cad)
                foreach (var ext in new[] { ".shp", ".dbf" }) if (name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 4);
            return name;
        }

        internal static bool SameName(string a, string b)
        {
            if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase)) return true;
            string Last(string s) => s.Substring(s.LastIndexOf('.') + 1);
            return string.Equals(Last(a), Last(b), StringComparison.OrdinalIgnoreCase);
        }

        internal FeatureClass FindCore(string name)
        {
            name = CleanName(name);
            return Cores.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) ?? Cores.FirstOrDefault(c => SameName(c.Name, name));
        }

        internal GdbFeatureDataset FindDataset(string name) =>
            Datasets.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)) ?? Datasets.FirstOrDefault(d => SameName(d.Name, name));

        internal FeatureClass CreateClass(string name, IFields fields, esriFeatureType type, GdbFeatureDataset ds, bool spatial)
        {
            name = CleanName(name);
            if (name.Length == 0) throw new ArgumentException("The name of the new class is empty.");
            if (FindCore(name) != null || FindDataset(name) != null) throw new Exception("A dataset named " + name + " already exists.");
            var fc = new FeatureClass(this, ds, name, fields, type, spatial);
            if (ds != null) ds.classes.Add(fc);
            else items.Add(spatial ? (IDataset)fc : (IDataset)fc.Owner);
            return fc;
        }

        internal void Remove(IDataset d)
        {
            items.Remove(d);
            foreach (var ds in Datasets) ds.classes.Remove(d as FeatureClass);
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => CreateClass(name, fields, featureType, null, true);

        public IFeatureClass OpenFeatureClass(string name)
        {
            var c = FindCore(name);
            if (c == null || !c.spatial) throw new Exception("Feature class not found: " + name);
            return c;
        }

        public ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword)
            => (ITable)CreateClass(name, fields, esriFeatureType.esriFTSimple, null, false).Owner;

        public ITable OpenTable(string name) => (ITable)(FindCore(name) ?? throw new Exception("Table not found: " + name)).Owner;

        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("The name of the new feature dataset is empty.");
            if (FindCore(name) != null || FindDataset(name) != null) throw new Exception("A dataset named " + name + " already exists.");
            var ds = new GdbFeatureDataset(this, name.Trim(), spatialReference);
            items.Add(ds);
            return ds;
        }

        public IFeatureClass CreateAnnotationClass(string name, IFields fields, UID clsid, UID extClsid, string shapeFieldName, string configKeyword,
            IFeatureDataset dstFDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCommit)
            => CreateClass(name, fields, esriFeatureType.esriFTAnnotation, dstFDataset as GdbFeatureDataset, true);

        private List<IDataset> List(esriDatasetType type)
        {
            switch (type)
            {
                case esriDatasetType.esriDTAny: return items.ToList();
                case esriDatasetType.esriDTFeatureDataset: return Datasets.Cast<IDataset>().ToList();
                case esriDatasetType.esriDTFeatureClass: return items.Where(d => d is FeatureClass || d is GdbFeatureDataset).ToList();
                case esriDatasetType.esriDTTable: return items.Where(d => d is GdbTable).ToList();
                default: return new List<IDataset>();
            }
        }

        public IEnumDataset get_Datasets(esriDatasetType datasetType) => new DatasetEnum(List(datasetType));
        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) => new DatasetNameEnum(List(datasetType).Select(d => (IDatasetName)new GdbDatasetName(d)).ToList());

        public bool get_NameExists(esriDatasetType datasetType, string name)
        {
            var c = FindCore(name);
            switch (datasetType)
            {
                case esriDatasetType.esriDTFeatureClass: return c != null && c.spatial;
                case esriDatasetType.esriDTTable: return c != null;
                case esriDatasetType.esriDTFeatureDataset: return FindDataset(name) != null;
                case esriDatasetType.esriDTAny: return c != null || FindDataset(name) != null;
                default: return false;
            }
        }

        /// <summary>
        /// Does nothing with the statement, unlike ArcGIS Engine, which runs the SQL against the
        /// workspace's database.
        /// </summary>
        public void ExecuteSQL(string sqlStmt) { }

        public void DeleteByName(IDatasetName name)
        {
            IDataset d = name is GdbDatasetName n ? n.dataset : (IDataset)FindCore(name.Name)?.Owner ?? FindDataset(name.Name);
            d?.Delete();
        }

        public void StartEditing(bool withUndoRedo)
        {
            if (editing) return;
            foreach (var c in Cores) c.Data.AcceptChanges();
            editing = true;
        }

        public void StopEditing(bool saveEdits)
        {
            foreach (var c in Cores) { if (saveEdits) c.Data.AcceptChanges(); else c.Data.RejectChanges(); }
            editing = false;
            operation = null;
        }

        public void StartEditOperation()
        {
            if (!editing) throw new Exception("The workspace is not being edited.");
            operation = Cores.ToDictionary(c => c, c => Tuple.Create(c.Data.Copy(), c.nextOid));
        }

        public void StopEditOperation() => operation = null;

        public void AbortEditOperation()
        {
            if (operation != null) foreach (var p in operation) { p.Key.Data = p.Value.Item1; p.Key.nextOid = p.Value.Item2; }
            operation = null;
        }

        public bool IsBeingEdited() => editing;
        public void HasEdits(ref bool hasEdits) => hasEdits = editing && Cores.Any(c => c.Data.GetChanges() != null);
        public bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode mode) => Kind == WorkspaceKind.Sde;
        /// <summary>
        /// The session mode is ignored and a plain edit session starts, unlike ArcGIS Engine, where
        /// versioned and non-versioned sessions behave differently.
        /// </summary>
        public void StartMultiuserEditing(esriMultiuserEditSessionMode mode) => StartEditing(false);

        public bool CanCompact() => Kind == WorkspaceKind.Access || Kind == WorkspaceKind.FileGdb;
        /// <summary>
        /// Does nothing, unlike ArcGIS Engine, which compacts the database, even though CanCompact
        /// reports true for file and personal geodatabases.
        /// </summary>
        public void Compact() { }

        /// <summary>
        /// Ignores both the group and the property type and always reports a supported property.
        /// Its value is true only for file geodatabase and SDE workspaces, unlike ArcGIS Engine,
        /// which answers the specific property asked for.
        /// </summary>
        public IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType propertyGroup, int propertyType)
            => new WorkspaceProperty { IsSupported = true, PropertyValue = Kind == WorkspaceKind.FileGdb || Kind == WorkspaceKind.Sde };

        public string Name => Kind == WorkspaceKind.Sde ? "SDE" : Path.GetFileName(PathName);
        public string BrowseName { get => browseName ?? Name; set => browseName = value; }
        string IDataset.Category => Kind == WorkspaceKind.FileGdb ? "File Geodatabase" : Kind == WorkspaceKind.Access ? "Personal Geodatabase" : Kind.ToString();
        esriDatasetType IDataset.Type => esriDatasetType.esriDTContainer;
        public IWorkspace Workspace => this;
        public IEnumDataset Subsets => new DatasetEnum(items.ToList());
        public bool CanRename() => false;
        public void Rename(string name) => throw new NotSupportedException("A workspace cannot be renamed.");

        public void Delete()
        {
            WorkspaceRegistry.Remove(this);
            items.Clear();
            if (Kind == WorkspaceKind.FileGdb && Directory.Exists(PathName)) Directory.Delete(PathName, true);
            if (Kind == WorkspaceKind.Access && File.Exists(PathName)) File.Delete(PathName);
        }
    }

    internal class GdbFeatureDataset : IFeatureDataset, IGeoDataset, IGeoDatasetSchemaEdit, ITopologyContainer, ISchemaLock
    {
        internal readonly GdbWorkspace ws;
        internal readonly List<FeatureClass> classes = new List<FeatureClass>();
        private string browseName;

        internal GdbFeatureDataset(GdbWorkspace ws, string name, ISpatialReference sr) { this.ws = ws; Name = name; SpatialReference = sr; }

        public string Name { get; private set; }
        public string BrowseName { get => browseName ?? Name; set => browseName = value; }
        public string Category => ws.Category("Feature Dataset");
        public esriDatasetType Type => esriDatasetType.esriDTFeatureDataset;
        public IWorkspace Workspace => ws;
        public IEnumDataset Subsets => new DatasetEnum(classes.Cast<IDataset>().ToList());
        public ISpatialReference SpatialReference { get; private set; }
        public IEnvelope Extent => FeatureClass.Envelope(classes.SelectMany(c => c.Shapes()), SpatialReference);
        /// <summary>
        /// Always zero, and get_Topology always throws, so no topology is ever found, unlike ArcGIS
        /// Engine, which lists the topologies held in the feature dataset.
        /// </summary>
        public int TopologyCount => 0;
        public object get_Topology(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public bool CanRename() => true;
        /// <summary>
        /// Ignores the requested lock, unlike ArcGIS Engine, which takes or releases a shared or
        /// exclusive schema lock and can fail when a conflicting lock is held.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }

        public void Rename(string name)
        {
            if (ws.FindDataset(name) != null || ws.FindCore(name) != null) throw new Exception("A dataset named " + name + " already exists.");
            Name = name; browseName = null;
        }

        public void Delete() => ws.items.Remove(this);

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => ws.CreateClass(name, fields, featureType, this, true);

        public void AlterSpatialReference(ISpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
            foreach (var c in classes) c.AlterSpatialReference(spatialReference);
        }
    }

    internal class GdbDatasetName : IDatasetName, IFeatureDatasetName, IName
    {
        internal readonly IDataset dataset;
        internal GdbDatasetName(IDataset dataset) { this.dataset = dataset; }
        public string Name => dataset.Name;
        public esriDatasetType Type => dataset.Type;
        public IEnumDatasetName FeatureClassNames => dataset is GdbFeatureDataset ds
            ? new DatasetNameEnum(ds.classes.Select(c => (IDatasetName)new GdbDatasetName(c)).ToList()) : null;
        public object Open() => dataset;
    }

    internal class DatasetEnum : IEnumDataset
    {
        private readonly List<IDataset> list; private int i;
        internal DatasetEnum(List<IDataset> list) { this.list = list; }
        public void Reset() => i = 0;
        public IDataset Next() => i < list.Count ? list[i++] : null;
    }

    internal class DatasetNameEnum : IEnumDatasetName
    {
        private readonly List<IDatasetName> list; private int i;
        internal DatasetNameEnum(List<IDatasetName> list) { this.list = list; }
        public void Reset() => i = 0;
        public IDatasetName Next() => i < list.Count ? list[i++] : null;
    }
}
