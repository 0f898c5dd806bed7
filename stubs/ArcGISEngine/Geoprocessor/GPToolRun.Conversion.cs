// Stand-in for ArcGIS Engine: the conversion and data-management tools ([E2]): copies between workspaces, Project (ProjNET),
// TableToExcel (NPOI HSSF), points, lines, parts, merge/append, repair and check of geometries, computed with NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataInteroperabilityTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Linemerge;
using NetTopologySuite.Operation.Valid;
using NPOI.HSSF.UserModel;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal partial class GPToolRun
    {
        // ---- helpers ----

        private static string Text(object v)
        {
            return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
        }

        private static string JoinPath(object folder, object name)
        {
            return Text(folder).Replace('\\', '/').TrimEnd('/') + "/" + Text(name);
        }

        private static IQueryFilter Where(object where)
        {
            return Text(where).Length == 0 ? null : new QueryFilterClass { WhereClause = Text(where) };
        }

        // A spatial reference from an ISpatialReference, a WKID (number or digits), a .prj path or PRJ/ESRI WKT text.
        private ISpatialReference ParseSpatialReference(object value, string what)
        {
            if (value == null || value is ISpatialReference) return (ISpatialReference)value;
            string s = Text(value);
            if (s.Length == 0) return null;
            int wkid;
            ISpatialReference sr = null;
            if (int.TryParse(s, out wkid)) sr = SpatialReferenceWkt.FromWkid(wkid);
            else if (!s.Contains("[") && File.Exists(s)) sr = SpatialReferenceWkt.Parse(File.ReadAllText(s));
            else if (s.Contains("[")) sr = SpatialReferenceWkt.Parse(s.Replace("'", "\""));
            if (sr == null) Fail("ERROR 000622: " + what + ": the spatial reference " + s + " is not valid.");
            return sr;
        }

        private ISpatialReference OutputCoordinateSystem()
        {
            return ParseSpatialReference(gp.GetEnvironmentValue("outputCoordinateSystem"), "outputCoordinateSystem");
        }

        // ESRI WKT as ProjNET reads it: Gauss_Kruger is Transverse_Mercator.
        private static CoordinateSystem ProjNetSystem(ISpatialReference sr)
        {
            string wkt = SpatialReferenceWkt.ToWkt(sr).Replace("\"Gauss_Kruger\"", "\"Transverse_Mercator\"");
            return (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(wkt);
        }

        // The coordinate transform between two references; null when nothing is to be done.
        private Func<NtsGeometry, NtsGeometry> Projector(ISpatialReference from, ISpatialReference to)
        {
            if (from == null || to == null || from is IUnknownCoordinateSystem || to is IUnknownCoordinateSystem) return null;
            string a = SpatialReferenceWkt.ToWkt(from), b = SpatialReferenceWkt.ToWkt(to);
            if (a == b) return null;
            MathTransform mt;
            try { mt = new CoordinateTransformationFactory().CreateFromCoordinateSystems(ProjNetSystem(from), ProjNetSystem(to)).MathTransform; }
            catch (Exception ex) { Fail("ERROR 000605: Cannot project from " + from.Name + " to " + to.Name + ": " + ex.Message); return null; }
            return g =>
            {
                NtsGeometry copy = g.Copy();
                copy.Apply(new ProjectFilter(mt));
                copy.GeometryChanged();
                return copy;
            };
        }

        private class ProjectFilter : ICoordinateSequenceFilter
        {
            private readonly MathTransform mt;
            public ProjectFilter(MathTransform mt) { this.mt = mt; }
            public bool Done { get { return false; } }
            public bool GeometryChanged { get { return true; } }
            public void Filter(CoordinateSequence seq, int i)
            {
                var xy = mt.Transform(seq.GetX(i), seq.GetY(i));
                seq.SetX(i, xy.x);
                seq.SetY(i, xy.y);
            }
        }

        // Copies a feature class (filtered, projected into outSr when given) to outPath; fromSr overrides the input's reference.
        private IFeatureClass CopyFeatureClass(IFeatureClass source, object outPath, object where, ISpatialReference outSr, ISpatialReference fromSr = null)
        {
            ISpatialReference inSr = fromSr ?? SpatialReference(source), sr = outSr ?? inSr;
            esriGeometryType type = GeometryType(source);
            IFieldsEdit fields = NewFields(type, sr);
            List<KeyValuePair<int, string>> map = CopyFields(fields, source);
            List<IFeature> features = Features(source, Where(where));
            Func<NtsGeometry, NtsGeometry> project = Projector(inSr, sr);
            IFeatureClass target = CreateFeatureClass(outPath, (IFields)fields, type, sr);
            foreach (IFeature f in features)
            {
                IGeometry shape = f.Shape == null || f.Shape.IsEmpty ? f.ShapeCopy
                    : ToShape(project == null ? NtsConverter.ToNts(f.Shape) : project(NtsConverter.ToNts(f.Shape)), sr, type);
                AddFeature(target, shape, Values(f, map));
            }
            Message("Copied " + features.Count + " features to " + outPath);
            return target;
        }

        private static IEnumerable<KeyValuePair<string, object>> Values(IRow row, List<KeyValuePair<int, string>> map)
        {
            return map.Select(m => new KeyValuePair<string, object>(m.Value, row.get_Value(m.Key)));
        }

        private IWorkspace FolderWorkspace(object path)
        {
            string p = Text(path).Replace('\\', '/').TrimEnd('/');
            if (p.Length == 0) Fail("ERROR 000735: Output: Value is required.");
            string parent = Path.GetDirectoryName(p);
            if (string.IsNullOrEmpty(parent) || !Directory.Exists(parent)) Fail("ERROR 000210: Cannot create output " + p);
            Directory.CreateDirectory(p);
            return OpenWorkspace(p, false);
        }

        private object CopyAllInto(object inputs, object workspacePath)
        {
            string ws = Text(workspacePath);
            if (ws.Length == 0 || OpenWorkspace(ws.Replace('\\', '/').TrimEnd('/'), false) == null) Fail("ERROR 000732: Output: Dataset " + ws + " does not exist or is not supported");
            ISpatialReference sr = OutputCoordinateSystem();
            foreach (IFeatureClass fc in InputFeatureClasses(inputs)) CopyFeatureClass(fc, JoinPath(ws, ClassName(fc)), null, sr);
            return OpenWorkspace(ws.Replace('\\', '/').TrimEnd('/'), false);
        }

        // ---- conversion tools ----

        internal void RunFeatureClassToFeatureClass(FeatureClassToFeatureClass t)
        {
            IFeatureClass source = InputFeatureClass(t.in_features);
            if (Text(t.out_path).Length == 0 || Text(t.out_name).Length == 0) Fail("ERROR 000735: Output Location / Output Feature Class: Value is required.");
            Output = CopyFeatureClass(source, JoinPath(t.out_path, t.out_name), t.where_clause, OutputCoordinateSystem());
        }

        internal void RunFeatureClassToGeodatabase(FeatureClassToGeodatabase t) { Output = CopyAllInto(t.Input_Features, t.Output_Geodatabase); }

        internal void RunFeatureClassToShapefile(FeatureClassToShapefile t) { Output = CopyAllInto(t.Input_Features, t.Output_Folder); }

        internal void RunFeatureclassToCoverage(FeatureclassToCoverage t)
        {
            string precision = Text(t.precision).ToUpperInvariant();
            if (precision.Length > 0 && precision != "DOUBLE" && precision != "SINGLE") Fail("ERROR 000800: The value " + precision + " is not a member of DOUBLE | SINGLE.");
            List<IFeatureClass> inputs = InputFeatureClasses(t.in_features);
            // Precision is only validated and then goes unused. The outputs are ordinary feature
            // classes in a folder, not the ArcInfo coverage that the real tool builds.
            IWorkspace ws = FolderWorkspace(t.out_cover);
            foreach (IFeatureClass fc in inputs) CopyFeatureClass(fc, JoinPath(t.out_cover, ClassName(fc)), null, null);
            Output = ws;
        }

        internal void RunQuickExport(QuickExport t)
        {
            string output = Text(t.Output);
            int comma = output.IndexOf(',');
            if (comma <= 0 || comma == output.Length - 1) Fail("ERROR 000735: Output Dataset: \"FORMAT,path\" is required.");
            List<IFeatureClass> inputs = InputFeatureClasses(t.Input);
            // Only the path after the first comma is used here. The format named before it is
            // ignored, and each input is copied as an ordinary feature class into that folder. The
            // real Data Interoperability tool converts the data to the named format.
            string path = output.Substring(comma + 1).Trim();
            IWorkspace ws = FolderWorkspace(path);
            foreach (IFeatureClass fc in inputs) CopyFeatureClass(fc, JoinPath(path, ClassName(fc)), null, null);
            Output = ws;
        }

        internal void RunTableToGeodatabase(TableToGeodatabase t)
        {
            string ws = Text(t.Output_Geodatabase);
            if (ws.Length == 0 || OpenWorkspace(ws.Replace('\\', '/').TrimEnd('/'), false) == null) Fail("ERROR 000732: Output Geodatabase: Dataset " + ws + " does not exist or is not supported");
            List<object> items = t.Input_Table is string ? SplitList(t.Input_Table).Cast<object>().ToList() : new List<object> { t.Input_Table };
            foreach (object item in items)
            {
                ITable source = InputTable(item);
                IFieldsEdit fields = new FieldsClass();
                AddField(fields, "OBJECTID", esriFieldType.esriFieldTypeOID, 0);
                List<KeyValuePair<int, string>> map = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < source.Fields.FieldCount; i++)
                {
                    IField f = source.Fields.get_Field(i);
                    if (IsAttribute(f)) map.Add(new KeyValuePair<int, string>(i, AddField(fields, f.Name, f.Type, f.Length, f.AliasName)));
                }
                ITable target = CreateTable(JoinPath(ws, ((IDataset)source).Name), (IFields)fields);
                ICursor cursor = source.Search(null, false);
                for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow())
                {
                    IRow copy = target.CreateRow();
                    foreach (var v in Values(row, map))
                        if (v.Value != null && !(v.Value is DBNull)) copy.set_Value(target.FindField(v.Key), v.Value);
                    copy.Store();
                }
            }
            Output = OpenWorkspace(ws.Replace('\\', '/').TrimEnd('/'), false);
        }

        internal void RunTableToExcel(TableToExcel t)
        {
            ITable table = InputTable(t.Input_Table);
            string file = Text(t.Output_Excel_File).Replace('\\', '/');
            if (file.Length == 0 || !Directory.Exists(Path.GetDirectoryName(file))) Fail("ERROR 000732: Output Excel File: " + file + " cannot be written.");
            List<int> columns = Enumerable.Range(0, table.Fields.FieldCount)
                .Where(i => table.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry && table.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeBlob).ToList();
            HSSFWorkbook book = new HSSFWorkbook();
            var sheet = book.CreateSheet(((IDataset)table).Name);
            var header = sheet.CreateRow(0);
            for (int c = 0; c < columns.Count; c++) header.CreateCell(c).SetCellValue(table.Fields.get_Field(columns[c]).Name);
            ICursor cursor = table.Search(null, false);
            int r = 1;
            for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow(), r++)
            {
                var excelRow = sheet.CreateRow(r);
                for (int c = 0; c < columns.Count; c++)
                {
                    object v = row.get_Value(columns[c]);
                    if (v == null || v is DBNull) continue;
                    if (v is string || v is DateTime || v is Guid || !(v is IConvertible)) excelRow.CreateCell(c).SetCellValue(v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : v.ToString());
                    else excelRow.CreateCell(c).SetCellValue(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                }
            }
            using (FileStream fs = File.Create(file)) book.Write(fs);
            Message("Wrote " + (r - 1) + " rows to " + file);
            Output = file;
        }

        // ---- data management tools ----

        internal void RunProject(Project t)
        {
            IFeatureClass source = InputFeatureClass(t.in_dataset);
            ISpatialReference to = ParseSpatialReference(t.out_coor_system, "Output Coordinate System");
            if (to == null) Fail("ERROR 000735: Output Coordinate System: Value is required.");
            ISpatialReference from = ParseSpatialReference(t.in_coor_system, "Input Coordinate System") ?? SpatialReference(source);
            if (from == null || from is IUnknownCoordinateSystem) Fail("ERROR 000669: Input dataset has an unknown coordinate system.");
            Output = CopyFeatureClass(source, t.out_dataset, null, to, from);
        }

        private delegate IEnumerable<NtsGeometry> Splitter(IFeature feature, NtsGeometry shape);

        // Writes one output feature per piece of each input feature, with the input's attributes and ORIG_FID.
        private IFeatureClass PerFeature(IFeatureClass source, object outPath, esriGeometryType type, Splitter split)
        {
            ISpatialReference sr = SpatialReference(source);
            IFieldsEdit fields = NewFields(type, sr);
            List<KeyValuePair<int, string>> map = CopyFields(fields, source);
            string orig = AddField(fields, "ORIG_FID", esriFieldType.esriFieldTypeInteger, 0);
            List<IFeature> features = Features(source);
            IFeatureClass target = CreateFeatureClass(outPath, (IFields)fields, type, sr);
            foreach (IFeature f in features)
                foreach (NtsGeometry piece in split(f, Nts(f)))
                    AddFeature(target, ToShape(piece, sr, type), Values(f, map).Concat(new[] { new KeyValuePair<string, object>(orig, f.OID) }));
            return target;
        }

        internal void RunFeatureToPoint(FeatureToPoint t)
        {
            bool inside = Text(t.point_location).ToUpperInvariant() == "INSIDE";
            Output = PerFeature(InputFeatureClass(t.in_features), t.out_feature_class, esriGeometryType.esriGeometryPoint,
                (f, g) => g.IsEmpty ? new NtsGeometry[0] : new NtsGeometry[] { inside ? g.InteriorPoint : g.Centroid });
        }

        internal void RunMultipartToSinglepart(MultipartToSinglepart t)
        {
            IFeatureClass source = InputFeatureClass(t.in_features);
            esriGeometryType type = GeometryType(source);
            if (type == esriGeometryType.esriGeometryMultipoint) type = esriGeometryType.esriGeometryPoint;
            Output = PerFeature(source, t.out_feature_class, type,
                (f, g) => Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).Where(p => !p.IsEmpty));
        }

        internal void RunAddXY(AddXY t)
        {
            IFeatureClass fc = InputFeatureClass(t.in_features);
            // Only POINT_X and POINT_Y are added here. The real Add XY tool also writes POINT_Z
            // and POINT_M for z-aware and m-aware data.
            int x = EnsureField(fc, "POINT_X"), y = EnsureField(fc, "POINT_Y");
            foreach (IFeature f in Features(fc))
            {
                NtsGeometry g = NtsConverter.ToNts(f.Shape);
                if (g.IsEmpty) continue;
                // A shape that is not a point gets its centroid here, whereas the real tool
                // accepts only point or multipoint input.
                Point p = g as Point ?? g.Centroid;
                f.set_Value(x, p.X);
                f.set_Value(y, p.Y);
                f.Store();
            }
            Output = fc;
        }

        private static int EnsureField(IFeatureClass fc, string name)
        {
            if (fc.FindField(name) < 0)
            {
                IFieldEdit f = new FieldClass();
                f.Name_2 = name;
                f.AliasName_2 = name;
                f.Type_2 = esriFieldType.esriFieldTypeDouble;
                f.IsNullable_2 = true;
                fc.AddField((IField)f);
            }
            return fc.FindField(name);
        }

        // A line's source: the feature and the class fields it fills.
        private class LineSource
        {
            public IFeature F;
            public NtsGeometry Line;
            public int Input;
        }

        // The noded edges (node to node) of all the given lines.
        private static List<LineString> Edges(IEnumerable<NtsGeometry> lines)
        {
            NtsGeometry noded = UnionAll(lines);
            return Enumerable.Range(0, noded.NumGeometries).Select(noded.GetGeometryN).OfType<LineString>().Where(l => !l.IsEmpty).ToList();
        }

        // Joins edges of one group end to end where they meet at a pseudo node (two edge ends in the whole noded linework).
        private static List<LineString> MergeAtPseudoNodes(IEnumerable<LineString> group, List<LineString> all)
        {
            Dictionary<Coordinate, int> degree = new Dictionary<Coordinate, int>();
            foreach (LineString e in all)
                foreach (Coordinate c in new[] { e.StartPoint.Coordinate, e.EndPoint.Coordinate })
                    degree[c] = degree.TryGetValue(c, out int n) ? n + 1 : 1;
            List<LineString> list = group.ToList();
            for (bool merged = true; merged;)
            {
                merged = false;
                for (int i = 0; i < list.Count && !merged; i++)
                    for (int j = i + 1; j < list.Count && !merged; j++)
                    {
                        LineString joined = Join(list[i], list[j], degree);
                        if (joined != null) { list[i] = joined; list.RemoveAt(j); merged = true; }
                    }
            }
            return list;
        }

        private static LineString Join(LineString a, LineString b, Dictionary<Coordinate, int> degree)
        {
            if (a.IsClosed || b.IsClosed) return null;
            Coordinate[] ca = a.Coordinates, cb = b.Coordinates;
            // head to tail without reversing where the pieces allow it, so the line keeps their direction
            bool aThenB = ca[ca.Length - 1].Equals2D(cb[0]);
            if (!aThenB && cb[cb.Length - 1].Equals2D(ca[0])) { ca = cb; cb = a.Coordinates; }
            else if (!aThenB)
            {
                if (ca[0].Equals2D(cb[0]) || ca[0].Equals2D(cb[cb.Length - 1])) Array.Reverse(ca = (Coordinate[])ca.Clone());
                if (ca[ca.Length - 1].Equals2D(cb[cb.Length - 1])) Array.Reverse(cb = (Coordinate[])cb.Clone());
            }
            if (!ca[ca.Length - 1].Equals2D(cb[0]) || degree[cb[0]] != 2) return null;
            return a.Factory.CreateLineString(ca.Concat(cb.Skip(1)).ToArray());
        }

        private static bool Covers(NtsGeometry line, LineString edge)
        {
            Coordinate a = edge.GetCoordinateN(0), b = edge.GetCoordinateN(1);
            Point mid = edge.Factory.CreatePoint(new Coordinate((a.X + b.X) / 2, (a.Y + b.Y) / 2));
            return line.Distance(mid) < 1e-6;
        }

        private static NtsGeometry Linework(NtsGeometry g)
        {
            return g.Dimension == NetTopologySuite.Geometries.Dimension.Surface ? g.Boundary : g;
        }

        internal void RunFeatureToLine(FeatureToLine t)
        {
            List<IFeatureClass> inputs = InputFeatureClasses(t.in_features);
            bool attributes = Text(t.attributes).ToUpperInvariant() != "NO_ATTRIBUTES";
            ISpatialReference sr = SpatialReference(inputs[0]);
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolyline, sr);
            List<string> fid = new List<string>();
            List<List<KeyValuePair<int, string>>> maps = new List<List<KeyValuePair<int, string>>>();
            List<LineSource> sources = new List<LineSource>();
            for (int i = 0; i < inputs.Count; i++)
            {
                if (attributes)
                {
                    fid.Add(AddField(fields, "FID_" + ClassName(inputs[i]), esriFieldType.esriFieldTypeInteger, 0));
                    maps.Add(CopyFields(fields, inputs[i]));
                }
                Func<NtsGeometry, NtsGeometry> project = Projector(SpatialReference(inputs[i]), sr);
                foreach (IFeature f in Features(inputs[i]))
                {
                    NtsGeometry g = Nts(f);
                    if (g.IsEmpty || g.Dimension == NetTopologySuite.Geometries.Dimension.Point) continue;
                    sources.Add(new LineSource { F = f, Line = Linework(project == null ? g : project(g)), Input = i });
                }
            }
            List<LineString> edges = Edges(sources.Select(s => s.Line));
            IFeatureClass target = CreateFeatureClass(t.out_feature_class, (IFields)fields, esriGeometryType.esriGeometryPolyline, sr);
            if (!attributes)
                foreach (LineString line in MergeAtPseudoNodes(edges, edges)) AddFeature(target, ToShape(line, sr, esriGeometryType.esriGeometryPolyline), null);
            else
                foreach (LineSource s in sources)
                {
                    var values = new List<KeyValuePair<string, object>>();
                    for (int i = 0; i < inputs.Count; i++) values.Add(new KeyValuePair<string, object>(fid[i], i == s.Input ? s.F.OID : -1));
                    foreach (LineString line in MergeAtPseudoNodes(edges.Where(e => Covers(s.Line, e)), edges))
                        AddFeature(target, ToShape(line, sr, esriGeometryType.esriGeometryPolyline), values.Concat(Values(s.F, maps[s.Input])));
                }
            Output = target;
        }

        internal void RunPolygonToLine(PolygonToLine t)
        {
            IFeatureClass source = InputFeatureClass(t.in_features);
            if (GeometryType(source) != esriGeometryType.esriGeometryPolygon) Fail("ERROR 000365: Invalid geometry type: polygons expected.");
            ISpatialReference sr = SpatialReference(source);
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolyline, sr);
            string left = AddField(fields, "LEFT_FID", esriFieldType.esriFieldTypeInteger, 0);
            string right = AddField(fields, "RIGHT_FID", esriFieldType.esriFieldTypeInteger, 0);
            var polygons = Features(source).Select(f => new { F = f, G = Nts(f) }).Where(p => !p.G.IsEmpty).ToList();
            List<LineString> edges = Edges(polygons.Select(p => p.G.Boundary));
            IFeatureClass target = CreateFeatureClass(t.out_feature_class, (IFields)fields, esriGeometryType.esriGeometryPolyline, sr);
            var sides = new List<KeyValuePair<LineString, Tuple<object, object>>>();
            foreach (LineString edge in edges)
            {
                // probe a little to each side of the edge's first segment
                Coordinate a = edge.GetCoordinateN(0), b = edge.GetCoordinateN(1);
                double len = a.Distance(b), d = Math.Min(len / 4, 1e-3);
                double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2, nx = -(b.Y - a.Y) / len * d, ny = (b.X - a.X) / len * d;
                Func<double, double, object> side = (px, py) =>
                {
                    Point probe = edge.Factory.CreatePoint(new Coordinate(px, py));
                    var hit = polygons.FirstOrDefault(p => p.G.Contains(probe));
                    return hit == null ? -1 : hit.F.OID;
                };
                sides.Add(new KeyValuePair<LineString, Tuple<object, object>>(edge, Tuple.Create(side(mx + nx, my + ny), side(mx - nx, my - ny))));
            }
            foreach (var group in sides.GroupBy(e => e.Value))
                foreach (LineString line in MergeAtPseudoNodes(group.Select(e => e.Key), edges))
                    AddFeature(target, ToShape(line, sr, esriGeometryType.esriGeometryPolyline), new[] {
                        new KeyValuePair<string, object>(left, group.Key.Item1), new KeyValuePair<string, object>(right, group.Key.Item2) });
            Output = target;
        }

        internal void RunUnsplitLine(UnsplitLine t)
        {
            IFeatureClass source = InputFeatureClass(t.in_features);
            ISpatialReference sr = SpatialReference(source);
            List<string> keys = SplitList(Text(t.dissolve_field));
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolyline, sr);
            List<int> idx = new List<int>();
            foreach (string k in keys)
            {
                int i = source.FindField(k);
                if (i < 0) Fail("ERROR 000728: Field " + k + " does not exist within table");
                IField f = source.Fields.get_Field(i);
                idx.Add(i);
                AddField(fields, f.Name, f.Type, f.Length, f.AliasName);
            }
            var groups = Features(source).GroupBy(f => string.Join("\u0001", idx.Select(i => Text(f.get_Value(i)))));
            IFeatureClass target = CreateFeatureClass(t.out_feature_class, (IFields)fields, esriGeometryType.esriGeometryPolyline, sr);
            foreach (var group in groups)
            {
                LineMerger merger = new LineMerger();
                merger.Add(Edges(group.Select(Nts).Where(g => !g.IsEmpty)));
                IFeature first = group.First();
                foreach (NtsGeometry line in merger.GetMergedLineStrings())
                    AddFeature(target, ToShape(line, sr, esriGeometryType.esriGeometryPolyline),
                        keys.Select((k, n) => new KeyValuePair<string, object>(source.Fields.get_Field(idx[n]).Name, first.get_Value(idx[n]))));
            }
            Output = target;
        }

        private List<IFeatureClass> ListInputs(object inputs)
        {
            return inputs is string ? SplitList(inputs).Select(OpenFeatureClass).ToList() : InputFeatureClasses(inputs);
        }

        private void AppendInto(IFeatureClass target, IEnumerable<IFeatureClass> inputs)
        {
            ISpatialReference sr = SpatialReference(target);
            esriGeometryType type = GeometryType(target);
            foreach (IFeatureClass fc in inputs)
            {
                if (Dimension(GeometryType(fc)) != Dimension(type)) Fail("ERROR 000366: Invalid geometry type of " + ClassName(fc));
                List<KeyValuePair<int, string>> map = Enumerable.Range(0, fc.Fields.FieldCount)
                    .Where(i => IsAttribute(fc.Fields.get_Field(i)) && target.FindField(fc.Fields.get_Field(i).Name) >= 0)
                    .Select(i => new KeyValuePair<int, string>(i, fc.Fields.get_Field(i).Name)).ToList();
                Func<NtsGeometry, NtsGeometry> project = Projector(SpatialReference(fc), sr);
                foreach (IFeature f in Features(fc))
                {
                    IGeometry shape = f.Shape == null || f.Shape.IsEmpty || project == null ? f.ShapeCopy : ToShape(project(NtsConverter.ToNts(f.Shape)), sr, type);
                    AddFeature(target, shape, Values(f, map));
                }
            }
        }

        internal void RunMerge(Merge t)
        {
            List<IFeatureClass> inputs = ListInputs(t.inputs);
            ISpatialReference sr = SpatialReference(inputs[0]);
            esriGeometryType type = GeometryType(inputs[0]);
            IFieldsEdit fields = NewFields(type, sr);
            foreach (IFeatureClass fc in inputs)
                for (int i = 0; i < fc.Fields.FieldCount; i++)
                {
                    IField f = fc.Fields.get_Field(i);
                    if (IsAttribute(f) && ((IFields)fields).FindField(f.Name) < 0) AddField(fields, f.Name, f.Type, f.Length, f.AliasName);
                }
            IFeatureClass target = CreateFeatureClass(t.output, (IFields)fields, type, sr);
            AppendInto(target, inputs);
            Output = target;
        }

        internal void RunAppend(Append t)
        {
            IFeatureClass target = OpenFeatureClass(Text(t.target));
            List<IFeatureClass> inputs = ListInputs(t.inputs);
            // This test only checks that each input attribute name exists in the target. Field
            // types, and target fields that an input lacks, are not compared, unlike the real TEST
            // option, which requires the schemas to match.
            if (Text(t.schema_type).ToUpperInvariant() == "TEST")
                foreach (IFeatureClass fc in inputs)
                    for (int i = 0; i < fc.Fields.FieldCount; i++)
                        if (IsAttribute(fc.Fields.get_Field(i)) && target.FindField(fc.Fields.get_Field(i).Name) < 0)
                            Fail("ERROR 000466: " + ClassName(fc) + " does not match the schema of target " + ClassName(target));
            AppendInto(target, inputs);
            Output = target;
        }

        internal void RunRepairGeometry(RepairGeometry t)
        {
            IFeatureClass fc = InputFeatureClass(t.in_features);
            bool deleteNull = Text(t.delete_null).ToUpperInvariant() != "FALSE" && Text(t.delete_null).ToUpperInvariant() != "KEEP_NULL";
            ISpatialReference sr = SpatialReference(fc);
            esriGeometryType type = GeometryType(fc);
            foreach (IFeature f in Features(fc))
            {
                NtsGeometry g = NtsConverter.ToNts(f.Shape);
                if (g.IsEmpty)
                {
                    Message("WARNING: feature " + f.OID + ": null geometry" + (deleteNull ? ", deleted" : ""));
                    if (deleteNull) f.Delete();
                    continue;
                }
                if (g.IsValid) continue;
                Message("WARNING: feature " + f.OID + ": " + Problem(g) + ", repaired");
                f.Shape = ToShape(NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(g), sr, type);
                f.Store();
            }
            Output = fc;
        }

        private static string Problem(NtsGeometry g)
        {
            if (g.IsEmpty) return "null geometry";
            TopologyValidationError e = new IsValidOp(g).ValidationError;
            if (e == null) return null;
            // Every topology error other than these three is reported as self intersections. Other
            // categories that the real Check Geometry tool reports, such as incorrect ring
            // ordering, never appear here.
            switch (e.ErrorType)
            {
                case TopologyValidationErrors.RingNotClosed: return "unclosed rings";
                case TopologyValidationErrors.TooFewPoints: return "empty parts";
                case TopologyValidationErrors.InvalidCoordinate: return "bad envelope";
                default: return "self intersections";
            }
        }

        internal void RunCheckGeometry(CheckGeometry t)
        {
            List<object> items = t.in_features is string ? SplitList(t.in_features).Cast<object>().ToList() : new List<object> { t.in_features };
            var problems = new List<object[]>();
            foreach (object item in items)
                foreach (IFeatureClass fc in InputFeatureClasses(item))
                    foreach (IFeature f in Features(fc))
                    {
                        string problem = Problem(NtsConverter.ToNts(f.Shape));
                        if (problem != null) problems.Add(new object[] { item is string ? item : ClassName(fc), f.OID, problem });
                    }
            IFieldsEdit fields = new FieldsClass();
            AddField(fields, "OBJECTID", esriFieldType.esriFieldTypeOID, 0);
            AddField(fields, "CLASS", esriFieldType.esriFieldTypeString, 255);
            AddField(fields, "FEATURE_ID", esriFieldType.esriFieldTypeInteger, 0);
            AddField(fields, "PROBLEM", esriFieldType.esriFieldTypeString, 255);
            ITable table = CreateTable(t.out_table, (IFields)fields);
            foreach (object[] p in problems)
            {
                IRow row = table.CreateRow();
                row.set_Value(table.FindField("CLASS"), p[0]);
                row.set_Value(table.FindField("FEATURE_ID"), p[1]);
                row.set_Value(table.FindField("PROBLEM"), p[2]);
                row.Store();
            }
            Message(problems.Count + " problems found");
            Output = table;
        }
    }
}
