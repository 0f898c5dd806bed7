// Stand-in for ArcGIS Engine: one run of a stand-in tool: inputs resolved from layers, classes, value tables, paths or
// "'a';'b';" lists; outputs written (overwritten) at their path in a workspace; messages; environment values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal partial class GPToolRun
    {
        // layers made by MakeFeatureLayer, usable by name as later inputs (as in a geoprocessing session)
        internal static readonly Dictionary<string, IFeatureLayer> Layers = new Dictionary<string, IFeatureLayer>(StringComparer.OrdinalIgnoreCase);

        private readonly Geoprocessor gp;
        private readonly List<string> messages;

        internal GPToolRun(Geoprocessor gp, List<string> messages)
        {
            this.gp = gp;
            this.messages = messages;
        }

        public object Output { get; set; }
        public bool OverwriteOutput { get { return gp.OverwriteOutput; } }

        public void Message(string text) { messages.Add(text); }

        public void Fail(string text) { throw new GPToolException(text); }

        // ---- inputs ----

        public static List<string> SplitList(object value)
        {
            return (value as string ?? "").Split(';').Select(s => s.Trim().Trim('\'', '"').Trim())
                .Where(s => s.Length > 0).ToList();
        }

        public List<IFeatureClass> InputFeatureClasses(object value)
        {
            List<IFeatureClass> list = new List<IFeatureClass>();
            if (value is IFeatureClass) list.Add((IFeatureClass)value);
            else if (value is IFeatureLayer) list.Add(LayerClass((IFeatureLayer)value));
            else if (value is GpValueTableObjectClass)
                foreach (object row in ((GpValueTableObjectClass)value).Rows) list.AddRange(InputFeatureClasses(row));
            else if (value is string)
                foreach (string item in SplitList(value)) list.Add(OpenFeatureClass(item));
            else Fail("ERROR 000735: Input Features: Value is required.");
            if (list.Count == 0) Fail("ERROR 000735: Input Features: Value is required.");
            return list;
        }

        public IFeatureClass InputFeatureClass(object value)
        {
            List<IFeatureClass> list = InputFeatureClasses(value);
            if (list.Count != 1) Fail("ERROR 000366: Invalid geometry type: one input expected, " + list.Count + " given.");
            return list[0];
        }

        public ITable InputTable(object value)
        {
            if (value is ITable) return (ITable)value;
            if (value is IFeatureLayer) return LayerClass((IFeatureLayer)value) as ITable;
            List<string> items = SplitList(value);
            if (items.Count != 1) Fail("ERROR 000732: Input Table: Dataset " + value + " does not exist or is not supported");
            IFeatureLayer layer;
            if (Layers.TryGetValue(items[0], out layer)) return LayerClass(layer) as ITable;
            string name;
            IWorkspace ws = ResolveWorkspace(items[0], false, out name, out _);
            ITable table = null;
            if (ws != null)
            {
                try { table = ((IFeatureWorkspace)ws).OpenTable(name); } catch { table = null; }
                if (table == null) try { table = ((IFeatureWorkspace)ws).OpenFeatureClass(name) as ITable; } catch { table = null; }
            }
            if (table == null) Fail("ERROR 000732: Input Table: Dataset " + items[0] + " does not exist or is not supported");
            return table;
        }

        private IFeatureClass LayerClass(IFeatureLayer layer)
        {
            if (layer.FeatureClass == null) Fail("ERROR 000732: Input Features: the layer has no data source.");
            return layer.FeatureClass;
        }

        public IFeatureClass OpenFeatureClass(string path)
        {
            IFeatureLayer layer;
            if (Layers.TryGetValue(path, out layer)) return LayerClass(layer);
            string name;
            IWorkspace ws = ResolveWorkspace(path, false, out name, out _);
            IFeatureClass fc = null;
            if (ws != null) try { fc = ((IFeatureWorkspace)ws).OpenFeatureClass(name); } catch { fc = null; }
            if (fc == null) Fail("ERROR 000732: Input Features: Dataset " + path + " does not exist or is not supported");
            return fc;
        }

        // Splits path into workspace / [feature dataset /] name. Workspaces: registered ones, *.gdb, *.mdb, or a folder (shapefiles).
        public IWorkspace ResolveWorkspace(string path, bool create, out string name, out string dataset)
        {
            name = null;
            dataset = null;
            string p = path.Replace('\\', '/').TrimEnd('/');
            int cut = p.LastIndexOf('/');
            if (cut <= 0) return null;
            name = p.Substring(cut + 1);
            string parent = p.Substring(0, cut);
            IWorkspace ws = OpenWorkspace(parent, false);
            if (ws == null)
            {
                int cut2 = parent.LastIndexOf('/');
                if (cut2 > 0)
                {
                    string grand = parent.Substring(0, cut2);
                    IWorkspace gws = WorkspaceRegistry.Find(grand);
                    string ext = Path.GetExtension(grand).ToLowerInvariant();
                    if (gws == null && (ext == ".gdb" || ext == ".mdb")) gws = OpenWorkspace(grand, create);
                    if (gws != null)
                    {
                        dataset = parent.Substring(cut2 + 1);
                        ws = gws;
                    }
                }
                if (ws == null) ws = OpenWorkspace(parent, create);
            }
            if (ws != null && dataset == null && IsFolder(parent) && name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);
            return ws;
        }

        private static bool IsFolder(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext != ".gdb" && ext != ".mdb";
        }

        public IWorkspace OpenWorkspace(string path, bool create)
        {
            IWorkspace ws = WorkspaceRegistry.Find(path);
            if (ws != null) return ws;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            IWorkspaceFactory factory = ext == ".gdb" ? new FileGDBWorkspaceFactoryClass()
                : ext == ".mdb" ? (IWorkspaceFactory)new AccessWorkspaceFactoryClass() : new ShapefileWorkspaceFactoryClass();
            bool exists = ext == ".mdb" ? File.Exists(path) : Directory.Exists(path);
            if (!exists && create && ext != "")
            {
                string dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir)) return null;
                factory.Create(dir, Path.GetFileName(path), null, 0);
                exists = true;
            }
            return exists ? factory.OpenFromFile(path, 0) : null;
        }

        // ---- outputs ----

        public IFeatureClass CreateFeatureClass(object outPath, IFields fields, esriGeometryType type, ISpatialReference sr)
        {
            string path = outPath as string;
            if (string.IsNullOrWhiteSpace(path)) Fail("ERROR 000735: Output Feature Class: Value is required.");
            string name, dataset;
            IWorkspace ws = ResolveWorkspace(path, true, out name, out dataset);
            if (ws == null) Fail("ERROR 000210: Cannot create output " + path);
            DeleteExisting(ws, name, esriDatasetType.esriDTFeatureClass, path);
            string shapeName = ShapeFieldName(fields);
            if (dataset != null)
            {
                IFeatureDataset fds = FindFeatureDataset(ws, dataset) ?? ((IFeatureWorkspace)ws).CreateFeatureDataset(dataset, sr);
                return fds.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, shapeName, "");
            }
            return ((IFeatureWorkspace)ws).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, shapeName, "");
        }

        public ITable CreateTable(object outPath, IFields fields)
        {
            string path = outPath as string;
            if (string.IsNullOrWhiteSpace(path)) Fail("ERROR 000735: Output Table: Value is required.");
            string name, dataset;
            IWorkspace ws = ResolveWorkspace(path, true, out name, out dataset);
            if (ws == null || dataset != null) Fail("ERROR 000210: Cannot create output " + path);
            if (name.EndsWith(".dbf", StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 4);
            DeleteExisting(ws, name, esriDatasetType.esriDTTable, path);
            return ((IFeatureWorkspace)ws).CreateTable(name, fields, null, null, "");
        }

        private void DeleteExisting(IWorkspace ws, string name, esriDatasetType kind, string path)
        {
            object existing = null;
            try
            {
                IWorkspace2 ws2 = ws as IWorkspace2;
                if (ws2 == null || ws2.get_NameExists(esriDatasetType.esriDTFeatureClass, name) || ws2.get_NameExists(esriDatasetType.esriDTTable, name))
                    existing = kind == esriDatasetType.esriDTTable ? (object)((IFeatureWorkspace)ws).OpenTable(name) : ((IFeatureWorkspace)ws).OpenFeatureClass(name);
            }
            catch { existing = null; }
            if (existing == null) return;
            if (!OverwriteOutput) Fail("ERROR 000725: Output: Dataset " + path + " already exists.");
            ((IDataset)existing).Delete();
        }

        private static IFeatureDataset FindFeatureDataset(IWorkspace ws, string name)
        {
            IEnumDataset e = ws.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            e.Reset();
            for (IDataset d = e.Next(); d != null; d = e.Next())
                if (string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)) return d as IFeatureDataset;
            return null;
        }

        private static string ShapeFieldName(IFields fields)
        {
            for (int i = 0; i < fields.FieldCount; i++)
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry) return fields.get_Field(i).Name;
            return "SHAPE";
        }

        // ---- schema helpers ----

        // OBJECTID + SHAPE of the given type and spatial reference.
        public static IFieldsEdit NewFields(esriGeometryType type, ISpatialReference sr)
        {
            IFieldsEdit fields = new FieldsClass();
            AddField(fields, "OBJECTID", esriFieldType.esriFieldTypeOID, 0);
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = type;
            def.SpatialReference_2 = sr;
            IFieldEdit shape = new FieldClass();
            shape.Name_2 = "SHAPE";
            shape.Type_2 = esriFieldType.esriFieldTypeGeometry;
            shape.GeometryDef_2 = (IGeometryDef)def;
            fields.AddField((IField)shape);
            return fields;
        }

        // Adds a field under a name not yet taken (NAME, NAME_1, ...); returns the name used.
        public static string AddField(IFieldsEdit fields, string name, esriFieldType type, int length, string alias = null)
        {
            string unique = name;
            for (int i = 1; ((IFields)fields).FindField(unique) >= 0; i++) unique = name + "_" + i;
            IFieldEdit f = new FieldClass();
            f.Name_2 = unique;
            f.Type_2 = type;
            if (type == esriFieldType.esriFieldTypeString) f.Length_2 = length > 0 ? length : 255;
            f.AliasName_2 = alias ?? unique;
            f.IsNullable_2 = true;
            fields.AddField((IField)f);
            return unique;
        }

        public static bool IsAttribute(IField f)
        {
            return f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry && f.Editable;
        }

        // Copies the attribute fields of a class; returns (source index, output name) pairs.
        public static List<KeyValuePair<int, string>> CopyFields(IFieldsEdit fields, IFeatureClass source)
        {
            List<KeyValuePair<int, string>> map = new List<KeyValuePair<int, string>>();
            for (int i = 0; i < source.Fields.FieldCount; i++)
            {
                IField f = source.Fields.get_Field(i);
                if (IsAttribute(f)) map.Add(new KeyValuePair<int, string>(i, AddField(fields, f.Name, f.Type, f.Length, f.AliasName)));
            }
            return map;
        }

        public static string ClassName(IFeatureClass fc)
        {
            string name = ((IDataset)fc).Name;
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }

        public static esriGeometryType GeometryType(IFeatureClass fc)
        {
            return fc.Fields.get_Field(fc.Fields.FindField(fc.ShapeFieldName)).GeometryDef.GeometryType;
        }

        public static ISpatialReference SpatialReference(IFeatureClass fc)
        {
            return (fc as IGeoDataset)?.SpatialReference;
        }

        // ---- features and geometry ----

        public static List<IFeature> Features(IFeatureClass fc, IQueryFilter filter = null)
        {
            List<IFeature> list = new List<IFeature>();
            IFeatureCursor cursor = fc.Search(filter, false);
            for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) list.Add(f);
            return list;
        }

        public static NtsGeometry Nts(IFeature feature)
        {
            NtsGeometry g = NtsConverter.ToNts(feature.Shape);
            if (!g.IsEmpty && !g.IsValid) g = NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(g);
            return g;
        }

        public static int Dimension(esriGeometryType type)
        {
            return type == esriGeometryType.esriGeometryPolygon ? 2 : type == esriGeometryType.esriGeometryPolyline ? 1 : 0;
        }

        public static esriGeometryType TypeOfDimension(int dimension)
        {
            return dimension == 2 ? esriGeometryType.esriGeometryPolygon : dimension == 1 ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPoint;
        }

        // The parts of g of the given dimension (polygons, lines or points), merged into one geometry.
        public static NtsGeometry OfDimension(NtsGeometry g, int dimension)
        {
            List<NtsGeometry> parts = new List<NtsGeometry>();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                NtsGeometry part = g.GetGeometryN(i);
                if (part is NetTopologySuite.Geometries.GeometryCollection && !(part is NetTopologySuite.Geometries.MultiPoint)
                    && !(part is NetTopologySuite.Geometries.MultiLineString) && !(part is NetTopologySuite.Geometries.MultiPolygon))
                    parts.Add(OfDimension(part, dimension));
                else if ((int)part.Dimension == dimension && !part.IsEmpty) parts.Add(part);
            }
            parts.RemoveAll(p => p.IsEmpty);
            if (parts.Count == 0) return g.Factory.CreateGeometryCollection();
            return parts.Count == 1 ? parts[0] : NetTopologySuite.Operation.Union.UnaryUnionOp.Union(parts);
        }

        public static NtsGeometry UnionAll(IEnumerable<NtsGeometry> geometries)
        {
            List<NtsGeometry> list = geometries.Where(g => g != null && !g.IsEmpty).ToList();
            return list.Count == 0 ? NetTopologySuite.Geometries.GeometryFactory.Default.CreateGeometryCollection()
                : NetTopologySuite.Operation.Union.UnaryUnionOp.Union(list);
        }

        public static IGeometry ToShape(NtsGeometry g, ISpatialReference sr, esriGeometryType type)
        {
            return NtsConverter.FromNts(g, sr, type);
        }

        // Stores a new feature with the shape and values (output field name -> value; null values left unset).
        public static IFeature AddFeature(IFeatureClass fc, IGeometry shape, IEnumerable<KeyValuePair<string, object>> values)
        {
            IFeature f = fc.CreateFeature();
            f.Shape = shape;
            if (values != null)
                foreach (KeyValuePair<string, object> v in values)
                {
                    int i = fc.Fields.FindField(v.Key);
                    if (i >= 0 && v.Value != null && !(v.Value is DBNull)) f.set_Value(i, v.Value);
                }
            f.Store();
            return f;
        }

        // Linear distance from a GP linear unit ("10 Meters", "0.5 Kilometers", "10"); NaN when blank or unreadable.
        public static double LinearUnit(object value)
        {
            string s = (value as string ?? (value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))).Trim();
            if (s.Length == 0) return double.NaN;
            string[] parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double d;
            if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return double.NaN;
            string unit = parts.Length > 1 ? parts[1].ToLowerInvariant() : "";
            // Only kilometers, centimeters, millimeters, feet and miles are converted here; any
            // other unit word, such as Yards, Inches or NauticalMiles, leaves the number as it
            // was, so "3 Yards" gives 3 in this stub, unlike ArcGIS, which converts those units
            // too.
            if (unit.StartsWith("kilometer")) d *= 1000;
            else if (unit.StartsWith("centimeter")) d /= 100;
            else if (unit.StartsWith("millimeter")) d /= 1000;
            else if (unit.StartsWith("feet") || unit.StartsWith("foot")) d *= 0.3048;
            else if (unit.StartsWith("mile")) d *= 1609.344;
            return d;
        }
    }
}
