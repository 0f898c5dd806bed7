// Stand-in for ArcGIS Engine: feature classes and tables keeping their rows in a System.Data.DataTable.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public class FeatureClass : IFeatureClass, ITable, IDataset, IGeoDataset, IGeoDatasetSchemaEdit, ISchemaLock, IFeatureClassLoad
    {
        internal readonly GdbWorkspace ws;
        internal readonly GdbFeatureDataset ds;
        internal readonly FieldsClass fields;
        internal readonly bool spatial;
        internal readonly object Owner;
        internal DataTable Data;
        internal int nextOid = 1;
        private readonly GdbIndexes indexes = new GdbIndexes();
        private string browseName, aliasName;

        internal FeatureClass(GdbWorkspace ws, GdbFeatureDataset ds, string name, IFields source, esriFeatureType type, bool spatial)
        {
            this.ws = ws; this.ds = ds; Name = name; FeatureType = type; this.spatial = spatial;
            fields = source is FieldsClass own ? own.Copy() : new FieldsClass();
            if (!(source is FieldsClass) && source != null) for (int i = 0; i < source.FieldCount; i++) fields.AddField(Field.From(source.get_Field(i)));
            if (!fields.list.Any(f => f.Type == esriFieldType.esriFieldTypeOID))
                fields.list.Insert(0, new FieldClass { Name = ws.Kind == WorkspaceKind.Shapefile ? "FID" : "OBJECTID", Type = esriFieldType.esriFieldTypeOID, IsNullable = false, Required = true });
            if (!spatial) fields.list.RemoveAll(f => f.Type == esriFieldType.esriFieldTypeGeometry);
            else if (!fields.list.Any(f => f.Type == esriFieldType.esriFieldTypeGeometry))
                fields.AddField(new FieldClass { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass() });
            if (spatial && ShapeField.GeometryDef == null) ((Field)ShapeField).GeometryDef = new GeometryDefClass();
            if (spatial && ds != null && ds.SpatialReference != null) ((GeometryDefClass)ShapeField.GeometryDef).SpatialReference = ds.SpatialReference;
            Data = new DataTable(name) { CaseSensitive = true };
            foreach (var f in fields.list) Data.Columns.Add(f.Name, ColumnType(f.Type));
            indexes.Add(new GdbIndex("FDO_" + OIDFieldName, fields.get_Field(OidIndex)));
            if (spatial) indexes.Add(new GdbIndex("FDO_" + ShapeFieldName, ShapeField));
            Owner = spatial ? (object)this : new GdbTable(this);
        }

        private static Type ColumnType(esriFieldType t)
        {
            switch (t)
            {
                case esriFieldType.esriFieldTypeOID: case esriFieldType.esriFieldTypeInteger: return typeof(int);
                case esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
                case esriFieldType.esriFieldTypeSingle: return typeof(float);
                case esriFieldType.esriFieldTypeDouble: return typeof(double);
                case esriFieldType.esriFieldTypeString: case esriFieldType.esriFieldTypeGUID: case esriFieldType.esriFieldTypeGlobalID: case esriFieldType.esriFieldTypeXML: return typeof(string);
                case esriFieldType.esriFieldTypeDate: return typeof(DateTime);
                default: return typeof(object);
            }
        }

        internal int OidIndex => fields.list.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID);
        internal int ShapeIndex => fields.list.FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry);
        private IField ShapeField => ShapeIndex < 0 ? null : fields.list[ShapeIndex];

        public string Name { get; private set; }
        public string BrowseName { get => browseName ?? Name; set => browseName = value; }
        public string AliasName { get => aliasName ?? Name; internal set => aliasName = value; }
        public string Category => ws.Category(spatial ? "Feature Class" : "Table");
        public esriDatasetType Type => spatial ? esriDatasetType.esriDTFeatureClass : esriDatasetType.esriDTTable;
        public IWorkspace Workspace => ws;
        public IEnumDataset Subsets => new DatasetEnum(new List<IDataset>());
        public IFields Fields => fields;
        public IIndexes Indexes => indexes;
        public string OIDFieldName => fields.get_Field(OidIndex).Name;
        public string ShapeFieldName => ShapeField?.Name ?? "";
        public esriGeometryType ShapeType => ShapeField?.GeometryDef?.GeometryType ?? esriGeometryType.esriGeometryNull;
        public esriFeatureType FeatureType { get; }
        public IFeatureDataset FeatureDataset => ds;
        public ISpatialReference SpatialReference => ShapeField?.GeometryDef?.SpatialReference;
        public IEnvelope Extent => Envelope(Shapes(), SpatialReference);
        /// <summary>
        /// The flag is only stored and read back; nothing in this stub checks it, while ArcGIS uses
        /// load-only mode to defer index and spatial index upkeep during bulk loads.
        /// </summary>
        public bool LoadOnlyMode { get; set; }

        public int FindField(string name) => fields.FindField(name);
        public bool CanRename() => true;
        /// <summary>
        /// Schema locks are not tracked here, so this call never fails, whereas ArcGIS takes the
        /// requested shared or exclusive lock and throws when another lock conflicts.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }

        public void Rename(string name)
        {
            name = ws.CleanName(name);
            var other = ws.FindCore(name);
            if (string.IsNullOrEmpty(name) || (other != null && other != this) || ws.FindDataset(name) != null) throw new Exception("Cannot rename to " + name);
            Name = name; browseName = null; Data.TableName = name;
        }

        public void Delete() => ws.Remove((IDataset)Owner);

        public void AddField(IField field)
        {
            if (field == null || string.IsNullOrWhiteSpace(field.Name)) throw new ArgumentException("The field has no name.");
            if (FindField(field.Name) >= 0) throw new Exception("The field " + field.Name + " already exists.");
            var f = Field.From(field);
            fields.AddField(f);
            Data.Columns.Add(f.Name, ColumnType(f.Type));
        }

        public void DeleteField(IField field)
        {
            int i = FindField(field?.Name);
            if (i < 0) throw new Exception("Field not found.");
            if (i == OidIndex || i == ShapeIndex) throw new Exception("A required field cannot be deleted.");
            fields.list.RemoveAt(i);
            Data.Columns.RemoveAt(i);
        }

        /// <summary>
        /// Only the index's description is added to the list; no index is built, and every query
        /// still scans all rows, unlike ArcGIS, which builds the index on the stored data.
        /// </summary>
        public void AddIndex(IIndex index) { if (index != null && !indexes.list.Contains(index)) indexes.Add(index); }
        public void DeleteIndex(IIndex index) => indexes.list.Remove(index);

        public void AlterSpatialReference(ISpatialReference spatialReference)
        {
            if (!spatial) return;
            var def = ShapeField.GeometryDef as GeometryDefClass ?? GeometryDefClass.Copy(ShapeField.GeometryDef);
            def.SpatialReference = spatialReference;
            ((Field)ShapeField).GeometryDef = def;
            foreach (var g in Shapes()) g.SpatialReference = spatialReference;
        }

        internal IEnumerable<IGeometry> Shapes() => ShapeIndex < 0 ? Enumerable.Empty<IGeometry>() : Data.Select().Select(r => r[ShapeIndex] as IGeometry).Where(g => g != null);

        internal static IEnvelope Envelope(IEnumerable<IGeometry> shapes, ISpatialReference sr)
        {
            var env = new Nts.Envelope();
            foreach (var g in shapes) env.ExpandToInclude(NtsConverter.ToNts(g).EnvelopeInternal);
            var e = new EnvelopeClass { SpatialReference = sr };
            if (!env.IsNull) { e.XMin = env.MinX; e.YMin = env.MinY; e.XMax = env.MaxX; e.YMax = env.MaxY; }
            return e;
        }

        internal static IGeometry Copy(IGeometry g) => g == null ? null : NtsConverter.FromNts(NtsConverter.ToNts(g), g.SpatialReference, g.GeometryType);

        internal object ToColumn(int i, object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (i == ShapeIndex)
            {
                var g = Copy(v as IGeometry);
                if (g != null && g.SpatialReference == null) g.SpatialReference = SpatialReference;
                return (object)g ?? DBNull.Value;
            }
            var type = Data.Columns[i].DataType;
            if (type == typeof(object) || type.IsInstanceOfType(v)) return v;
            return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        internal object[] NewValues()
        {
            var vals = new object[fields.FieldCount];
            for (int i = 0; i < vals.Length; i++) vals[i] = i == OidIndex ? DBNull.Value : ToColumn(i, fields.list[i].DefaultValue);
            return vals;
        }

        internal DataRow Find(int oid)
        {
            int k = OidIndex;
            foreach (DataRow r in Data.Rows) if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && (int)r[k] == oid) return r;
            return null;
        }

        private void Commit() { if (!ws.editing) Data.AcceptChanges(); }

        internal int InsertValues(object[] vals)
        {
            var dr = Data.NewRow();
            for (int i = 0; i < Math.Min(vals.Length, Data.Columns.Count); i++) if (i != OidIndex) dr[i] = ToColumn(i, vals[i]);
            int oid = nextOid++;
            dr[OidIndex] = oid;
            Data.Rows.Add(dr);
            Commit();
            return oid;
        }

        internal void UpdateValues(int oid, object[] vals)
        {
            var dr = Find(oid) ?? throw new Exception("A requested row object could not be located: " + oid);
            for (int i = 0; i < Math.Min(vals.Length, Data.Columns.Count); i++) if (i != OidIndex) dr[i] = ToColumn(i, vals[i]);
            Commit();
        }

        internal void DeleteRow(int oid)
        {
            Find(oid)?.Delete();
            Commit();
        }

        internal GdbRow MakeRow(DataRow dr)
        {
            var vals = dr.ItemArray;
            int s = ShapeIndex;
            if (s >= 0) vals[s] = vals[s] is IGeometry g ? Copy(g) : null;
            return new GdbRow(this, (int)dr[OidIndex], vals);
        }

        /// <summary>
        /// Where clauses are run as System.Data.DataTable expressions, not by a database's SQL
        /// engine, so only that expression syntax works. Quoted names become bracketed columns and
        /// != becomes &lt;&gt;: "NAME" != 'x' turns into [NAME] &lt;&gt; 'x'.
        /// </summary>
        internal static string Sql(string where)
        {
            where = Regex.Replace(where, "\"([^\"]+)\"", "[$1]");
            return where.Replace("!=", "<>");
        }

        internal List<DataRow> Select(IQueryFilter filter)
        {
            string where = filter?.WhereClause;
            var rows = (string.IsNullOrWhiteSpace(where) ? Data.Select() : Data.Select(Sql(where))).OrderBy(r => (int)r[OidIndex]).ToList();
            if (filter is ISpatialFilter sf && sf.Geometry != null && !sf.Geometry.IsEmpty && ShapeIndex >= 0)
            {
                var q = NtsConverter.ToNts(sf.Geometry);
                rows = rows.Where(r => r[ShapeIndex] is IGeometry g && Relate(sf, q, NtsConverter.ToNts(g))).ToList();
            }
            return rows;
        }

        private static bool Relate(ISpatialFilter f, Nts.Geometry q, Nts.Geometry g)
        {
            switch (f.SpatialRel)
            {
                case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects:
                case esriSpatialRelEnum.esriSpatialRelIndexIntersects: return q.EnvelopeInternal.Intersects(g.EnvelopeInternal);
                case esriSpatialRelEnum.esriSpatialRelTouches: return q.Touches(g);
                case esriSpatialRelEnum.esriSpatialRelOverlaps: return q.Overlaps(g);
                case esriSpatialRelEnum.esriSpatialRelCrosses: return q.Crosses(g);
                case esriSpatialRelEnum.esriSpatialRelWithin: return q.Within(g);
                case esriSpatialRelEnum.esriSpatialRelContains: return q.Contains(g);
                case esriSpatialRelEnum.esriSpatialRelRelation: return q.Relate(g, f.SpatialRelDescription);
                default: return q.Intersects(g);
            }
        }

        public IFeature CreateFeature()
        {
            var vals = NewValues();
            return new GdbRow(this, InsertValues(vals), vals);
        }

        public IFeatureBuffer CreateFeatureBuffer() => new GdbRow(this, -1, NewValues());
        /// <summary>
        /// A missing OID raises a plain System.Exception here, where ArcGIS raises a COMException.
        /// </summary>
        public IFeature GetFeature(int oid) => MakeRow(Find(oid) ?? throw new Exception("A requested row object could not be located: " + oid));
        /// <summary>
        /// The buffering flag is ignored: each InsertFeature or InsertRow on the returned cursor
        /// writes the row at once, while ArcGIS may hold buffered rows until Flush.
        /// </summary>
        public IFeatureCursor Insert(bool useBuffering) => new GdbCursor(this, null);
        /// <summary>
        /// The recycling flag is ignored: each NextFeature builds a new row object, whereas a
        /// recycling cursor in ArcGIS hands back the same object for every row.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling) => new GdbCursor(this, Select(filter));
        public int FeatureCount(IQueryFilter filter) => Select(filter).Count;

        IRow ITable.CreateRow() => CreateFeature();
        IRowBuffer ITable.CreateRowBuffer() => CreateFeatureBuffer();
        IRow ITable.GetRow(int oid) => GetFeature(oid);
        ICursor ITable.Insert(bool useBuffering) => new GdbCursor(this, null);
        ICursor ITable.Search(IQueryFilter queryFilter, bool recycling) => new GdbCursor(this, Select(queryFilter));
    }

    internal class GdbTable : ITable, IObjectClass, IDataset, ISchemaLock, IFeatureClassLoad
    {
        internal readonly FeatureClass core;
        internal GdbTable(FeatureClass core) { this.core = core; }
        private ITable T => core;
        public IFields Fields => core.Fields;
        public IIndexes Indexes => core.Indexes;
        public string OIDFieldName => core.OIDFieldName;
        public string AliasName => core.AliasName;
        public string Name => core.Name;
        public string BrowseName { get => core.BrowseName; set => core.BrowseName = value; }
        public string Category => core.Category;
        public esriDatasetType Type => esriDatasetType.esriDTTable;
        public IWorkspace Workspace => core.Workspace;
        public IEnumDataset Subsets => core.Subsets;
        public bool LoadOnlyMode { get => core.LoadOnlyMode; set => core.LoadOnlyMode = value; }
        public int FindField(string name) => core.FindField(name);
        public void AddField(IField field) => core.AddField(field);
        public void DeleteField(IField field) => core.DeleteField(field);
        public void AddIndex(IIndex index) => core.AddIndex(index);
        public void DeleteIndex(IIndex index) => core.DeleteIndex(index);
        public IRow CreateRow() => T.CreateRow();
        public IRowBuffer CreateRowBuffer() => T.CreateRowBuffer();
        public IRow GetRow(int oid) => T.GetRow(oid);
        public ICursor Insert(bool useBuffering) => T.Insert(useBuffering);
        public ICursor Search(IQueryFilter queryFilter, bool recycling) => T.Search(queryFilter, recycling);
        public bool CanRename() => true;
        public void Rename(string name) => core.Rename(name);
        public void Delete() => core.Delete();
        /// <summary>
        /// Like the feature class, this ignores schema lock requests, where ArcGIS would take the
        /// lock or throw on a conflict.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }
    }

    internal class GdbRow : IFeature, IFeatureBuffer, IFeatureEdit
    {
        internal readonly FeatureClass cls;
        internal object[] values;
        private int oid;
        private bool deleted;

        internal GdbRow(FeatureClass cls, int oid, object[] values) { this.cls = cls; this.oid = oid; this.values = values; if (oid >= 0) values[cls.OidIndex] = oid; }

        private object[] Vals { get { if (values.Length < cls.fields.FieldCount) Array.Resize(ref values, cls.fields.FieldCount); return values; } }
        public IFields Fields => cls.Fields;
        public object get_Value(int index) => Vals[index] ?? DBNull.Value;
        public void set_Value(int index, object value) { if (index == cls.OidIndex) throw new InvalidOperationException("The field is not editable."); Vals[index] = index == cls.ShapeIndex ? value : cls.ToColumn(index, value); }
        public int OID => oid;
        public IObjectClass Class => (IObjectClass)cls.Owner;
        public IGeometry Shape { get => cls.ShapeIndex < 0 ? null : Vals[cls.ShapeIndex] as IGeometry; set { if (cls.ShapeIndex >= 0) Vals[cls.ShapeIndex] = value; } }
        public IGeometry ShapeCopy => FeatureClass.Copy(Shape);

        public void Store()
        {
            if (deleted) return;
            if (oid < 0) { oid = cls.InsertValues(Vals); values[cls.OidIndex] = oid; }
            else cls.UpdateValues(oid, Vals);
        }

        public void Delete()
        {
            if (oid >= 0) cls.DeleteRow(oid);
            deleted = true;
        }

        public void SplitAttributes(IFeature feature)
        {
            for (int i = 0; i < feature.Fields.FieldCount; i++)
            {
                var f = feature.Fields.get_Field(i);
                if (!f.Editable || f.Type == esriFieldType.esriFieldTypeGeometry || f.Type == esriFieldType.esriFieldTypeOID) continue;
                int k = Fields.FindField(f.Name);
                if (k >= 0) feature.set_Value(i, get_Value(k));
            }
        }

        internal object[] ValuesFor(FeatureClass target)
        {
            if (target == cls) return Vals;
            var vals = target.NewValues();
            for (int i = 0; i < vals.Length; i++)
            {
                var f = target.fields.list[i];
                int k = f.Type == esriFieldType.esriFieldTypeGeometry ? cls.ShapeIndex : Fields.FindField(f.Name);
                if (k >= 0 && i != target.OidIndex) vals[i] = get_Value(k);
            }
            return vals;
        }
    }

    internal class GdbCursor : ICursor, IFeatureCursor
    {
        private readonly FeatureClass cls;
        private readonly List<DataRow> rows;
        private int pos;
        private GdbRow current;

        internal GdbCursor(FeatureClass cls, List<DataRow> rows) { this.cls = cls; this.rows = rows; }

        public IFields Fields => cls.Fields;
        public int FindField(string name) => cls.FindField(name);

        public IFeature NextFeature()
        {
            current = null;
            while (rows != null && pos < rows.Count && current == null)
            {
                var r = rows[pos++];
                if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && r.Table == cls.Data) current = cls.MakeRow(r);
            }
            return current;
        }

        public IRow NextRow() => NextFeature();

        public object InsertFeature(IFeatureBuffer buffer) => InsertRow(buffer);

        public object InsertRow(IRowBuffer buffer)
        {
            object[] vals;
            if (buffer is GdbRow r) vals = r.ValuesFor(cls);
            else
            {
                vals = cls.NewValues();
                for (int i = 0; i < vals.Length; i++) { int k = buffer.Fields.FindField(cls.fields.list[i].Name); if (k >= 0 && i != cls.OidIndex) vals[i] = buffer.get_Value(k); }
            }
            return cls.InsertValues(vals);
        }

        /// <summary>
        /// Does nothing, because rows are already written when they are inserted, unlike an ArcGIS
        /// buffered insert cursor, which writes pending rows here.
        /// </summary>
        public void Flush() { }
    }

    internal class GdbIndex : IIndex
    {
        internal GdbIndex(string name, IField field) { Name = name; var f = new FieldsClass(); f.AddField(field); Fields = f; }
        public string Name { get; }
        public IFields Fields { get; }
    }

    internal class GdbIndexes : IIndexes
    {
        internal readonly List<IIndex> list = new List<IIndex>();
        internal void Add(IIndex index) => list.Add(index);
        public int IndexCount => list.Count;
        public IEnumIndex FindIndexesByFieldName(string fieldName)
            => new IndexEnum(list.Where(i => i.Fields.FindField(fieldName) >= 0).ToList());
    }

    internal class IndexEnum : IEnumIndex
    {
        private readonly List<IIndex> list; private int i;
        internal IndexEnum(List<IIndex> list) { this.list = list; }
        public void Reset() => i = 0;
        public IIndex Next() => i < list.Count ? list[i++] : null;
    }

    // A selection by OID; each IDs is a new enumeration over it, giving -1 at the end.
    internal class GdbSelectionSet : ISelectionSet, IEnumIDs
    {
        private readonly List<int> oids; private int i;
        internal GdbSelectionSet(List<int> oids) { this.oids = oids; }
        public int Count => oids.Count;
        public IEnumIDs IDs => new GdbSelectionSet(oids);
        public void Reset() => i = 0;
        public int Next() => i < oids.Count ? oids[i++] : -1;
    }

    public class EnumFeatureGeometryClass : IEnumGeometry, IEnumGeometryBind
    {
        private List<IGeometry> shapes = new List<IGeometry>();
        private int i;

        public void BindGeometrySource(IQueryFilter outputFilter, object source)
        {
            var fc = source as FeatureClass ?? (source as GdbTable)?.core ?? throw new ArgumentException("The source is not a feature class.");
            shapes = fc.Select(outputFilter).Select(r => fc.MakeRow(r).Shape).Where(g => g != null).ToList();
            i = 0;
        }

        public int Count => shapes.Count;
        public IGeometry Next() => i < shapes.Count ? shapes[i++] : null;
        public void Reset() => i = 0;
    }
}
