// Stand-in for ArcGIS Engine: the overlay, buffer, dissolve, spatial join, selection and layer tools, computed with NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using NetTopologySuite.Operation.Buffer;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal partial class GPToolRun
    {
        // A piece of an overlay result: its geometry and, per input, the feature it comes from (null: none).
        private class Piece
        {
            public NtsGeometry G;
            public IFeature[] Src;
        }

        // Output attributes of an overlay: per input its FID field (or null) and copied fields.
        private class OverlaySchema
        {
            public List<string> Fid = new List<string>();
            public List<List<KeyValuePair<int, string>>> Maps = new List<List<KeyValuePair<int, string>>>();
        }

        private class InputSet
        {
            public IFeatureClass Fc;
            public List<IFeature> Features;
            public List<NtsGeometry> Shapes;
            public int Dim;
        }

        private static InputSet Load(IFeatureClass fc)
        {
            InputSet s = new InputSet { Fc = fc, Features = Features(fc), Dim = Dimension(GeometryType(fc)) };
            s.Shapes = s.Features.Select(Nts).ToList();
            return s;
        }

        private static OverlaySchema Schema(IFieldsEdit fields, List<InputSet> inputs, object joinAttributes, bool fid)
        {
            string mode = (joinAttributes as string ?? "ALL").Trim().ToUpperInvariant();
            OverlaySchema schema = new OverlaySchema();
            foreach (InputSet input in inputs)
            {
                schema.Fid.Add(fid && mode != "NO_FID" ? AddField(fields, "FID_" + ClassName(input.Fc), esriFieldType.esriFieldTypeInteger, 0) : null);
                schema.Maps.Add(mode == "ONLY_FID" ? new List<KeyValuePair<int, string>>() : CopyFields(fields, input.Fc));
            }
            return schema;
        }

        private IFeatureClass WritePieces(object outPath, List<InputSet> inputs, OverlaySchema schema, IFieldsEdit fields,
            IEnumerable<Piece> pieces, int dim)
        {
            ISpatialReference sr = SpatialReference(inputs[0].Fc);
            esriGeometryType type = TypeOfDimension(dim);
            List<Piece> list = pieces.ToList();
            IFeatureClass output = CreateFeatureClass(outPath, (IFields)fields, type, sr);
            int count = 0;
            foreach (Piece p in list)
            {
                NtsGeometry g = OfDimension(p.G, dim);
                if (g.IsEmpty || (dim == 2 && g.Area <= 0)) continue;
                List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
                for (int k = 0; k < inputs.Count; k++)
                {
                    IFeature src = p.Src[k];
                    if (schema.Fid[k] != null) values.Add(new KeyValuePair<string, object>(schema.Fid[k], src == null ? -1 : src.OID));
                    if (src != null)
                        foreach (KeyValuePair<int, string> m in schema.Maps[k])
                            values.Add(new KeyValuePair<string, object>(m.Value, src.get_Value(m.Key)));
                }
                AddFeature(output, ToShape(g, sr, type), values);
                count++;
            }
            Message(count + " features written to " + outPath);
            Output = output;
            return output;
        }

        private static Piece NewPiece(NtsGeometry g, int n, int k, IFeature f)
        {
            Piece p = new Piece { G = g, Src = new IFeature[n] };
            if (k >= 0) p.Src[k] = f;
            return p;
        }

        private static Piece With(Piece p, NtsGeometry g, int k, IFeature f)
        {
            Piece q = new Piece { G = g, Src = (IFeature[])p.Src.Clone() };
            if (k >= 0) q.Src[k] = f;
            return q;
        }

        private List<InputSet> LoadAll(object value)
        {
            return InputFeatureClasses(value).Select(Load).ToList();
        }

        private void RequirePolygons(IEnumerable<InputSet> inputs, string role)
        {
            if (inputs.Any(i => i.Dim != 2)) Fail("ERROR 000365: Invalid geometry type: " + role + " must be polygon features.");
        }

        // ---- Intersect ----
        internal void RunIntersect(Intersect tool)
        {
            List<InputSet> inputs = LoadAll(tool.in_features);
            if (inputs.Count < 2) Message("WARNING: Intersect of a single input.");
            int dim = inputs.Min(i => i.Dim);
            string outType = (tool.output_type as string ?? "INPUT").Trim().ToUpperInvariant();
            if (outType == "LINE") dim = Math.Min(dim, 1);
            else if (outType == "POINT") dim = 0;
            int n = inputs.Count;
            List<Piece> pieces = inputs[0].Features.Select((f, i) => NewPiece(inputs[0].Shapes[i], n, 0, f)).ToList();
            for (int k = 1; k < n; k++)
            {
                List<Piece> next = new List<Piece>();
                foreach (Piece p in pieces)
                    for (int j = 0; j < inputs[k].Features.Count; j++)
                    {
                        NtsGeometry b = inputs[k].Shapes[j];
                        // Shapes are intersected exactly, with no cluster tolerance, whereas
                        // ArcGIS overlay tools snap vertices within the XY tolerance, so slivers
                        // and piece counts can differ.
                        if (!p.G.EnvelopeInternal.Intersects(b.EnvelopeInternal) || !p.G.Intersects(b)) continue;
                        NtsGeometry g = OfDimension(p.G.Intersection(b), dim);
                        if (!g.IsEmpty) next.Add(With(p, g, k, inputs[k].Features[j]));
                    }
                pieces = next;
            }
            IFieldsEdit fields = NewFields(TypeOfDimension(dim), SpatialReference(inputs[0].Fc));
            WritePieces(tool.out_feature_class, inputs, Schema(fields, inputs, tool.join_attributes, true), fields, pieces, dim);
        }

        // ---- Union ----
        internal void RunUnion(Union tool)
        {
            List<InputSet> inputs = LoadAll(tool.in_features);
            RequirePolygons(inputs, "Input Features");
            int n = inputs.Count;
            List<Piece> pieces = inputs[0].Features.Select((f, i) => NewPiece(inputs[0].Shapes[i], n, 0, f)).ToList();
            for (int k = 1; k < n; k++)
            {
                InputSet input = inputs[k];
                NtsGeometry all = UnionAll(input.Shapes);
                NtsGeometry before = UnionAll(pieces.Select(p => p.G));
                List<Piece> next = new List<Piece>();
                foreach (Piece p in pieces)
                {
                    for (int j = 0; j < input.Features.Count; j++)
                        if (p.G.Intersects(input.Shapes[j])) next.Add(With(p, OfDimension(p.G.Intersection(input.Shapes[j]), 2), k, input.Features[j]));
                    next.Add(With(p, OfDimension(p.G.Difference(all), 2), -1, null));
                }
                for (int j = 0; j < input.Features.Count; j++)
                    next.Add(NewPiece(OfDimension(input.Shapes[j].Difference(before), 2), n, k, input.Features[j]));
                pieces = next.Where(p => !p.G.IsEmpty).ToList();
            }
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolygon, SpatialReference(inputs[0].Fc));
            WritePieces(tool.out_feature_class, inputs, Schema(fields, inputs, tool.join_attributes, true), fields, pieces, 2);
        }

        // ---- Identity ----
        internal void RunIdentity(Identity tool)
        {
            InputSet a = Load(InputFeatureClass(tool.in_features));
            InputSet b = Load(InputFeatureClass(tool.identity_features));
            RequirePolygons(new[] { b }, "Identity Features");
            NtsGeometry allB = UnionAll(b.Shapes);
            List<Piece> pieces = new List<Piece>();
            for (int i = 0; i < a.Features.Count; i++)
            {
                for (int j = 0; j < b.Features.Count; j++)
                    if (a.Shapes[i].Intersects(b.Shapes[j]))
                    {
                        Piece p = NewPiece(OfDimension(a.Shapes[i].Intersection(b.Shapes[j]), a.Dim), 2, 0, a.Features[i]);
                        p.Src[1] = b.Features[j];
                        pieces.Add(p);
                    }
                pieces.Add(NewPiece(OfDimension(a.Shapes[i].Difference(allB), a.Dim), 2, 0, a.Features[i]));
            }
            List<InputSet> inputs = new List<InputSet> { a, b };
            IFieldsEdit fields = NewFields(TypeOfDimension(a.Dim), SpatialReference(a.Fc));
            WritePieces(tool.out_feature_class, inputs, Schema(fields, inputs, tool.join_attributes, true), fields, pieces, a.Dim);
        }

        // ---- SymDiff ----
        internal void RunSymDiff(SymDiff tool)
        {
            InputSet a = Load(InputFeatureClass(tool.in_features));
            InputSet b = Load(InputFeatureClass(tool.update_features));
            RequirePolygons(new[] { a, b }, "Input and Update Features");
            NtsGeometry allA = UnionAll(a.Shapes), allB = UnionAll(b.Shapes);
            List<Piece> pieces = new List<Piece>();
            for (int i = 0; i < a.Features.Count; i++) pieces.Add(NewPiece(a.Shapes[i].Difference(allB), 2, 0, a.Features[i]));
            for (int j = 0; j < b.Features.Count; j++) pieces.Add(NewPiece(b.Shapes[j].Difference(allA), 2, 1, b.Features[j]));
            List<InputSet> inputs = new List<InputSet> { a, b };
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolygon, SpatialReference(a.Fc));
            WritePieces(tool.out_feature_class, inputs, Schema(fields, inputs, tool.join_attributes, true), fields, pieces, 2);
        }

        // ---- Erase / Clip: the input's features minus / within the other features; the input's attributes ----
        internal void RunErase(Erase tool) { EraseOrClip(tool.in_features, tool.erase_features, tool.out_feature_class, true); }

        internal void RunClip(Clip tool) { EraseOrClip(tool.in_features, tool.clip_features, tool.out_feature_class, false); }

        private void EraseOrClip(object inFeatures, object otherFeatures, object outPath, bool erase)
        {
            InputSet a = Load(InputFeatureClass(inFeatures));
            List<InputSet> others = LoadAll(otherFeatures);
            if (others.Any(o => o.Dim < a.Dim))
                Fail("ERROR 000365: Invalid geometry type: the " + (erase ? "erase" : "clip") + " features must be of the input's dimension or higher.");
            NtsGeometry all = UnionAll(others.SelectMany(o => o.Shapes));
            List<Piece> pieces = new List<Piece>();
            for (int i = 0; i < a.Features.Count; i++)
            {
                NtsGeometry g = erase ? a.Shapes[i].Difference(all) : a.Shapes[i].Intersection(all);
                pieces.Add(NewPiece(g, 1, 0, a.Features[i]));
            }
            List<InputSet> inputs = new List<InputSet> { a };
            IFieldsEdit fields = NewFields(TypeOfDimension(a.Dim), SpatialReference(a.Fc));
            WritePieces(outPath, inputs, Schema(fields, inputs, "ALL", false), fields, pieces, a.Dim);
        }

        // ---- Buffer ----
        internal void RunBuffer(ESRI.ArcGIS.AnalysisTools.Buffer tool)
        {
            InputSet a = Load(InputFeatureClass(tool.in_features));
            double distance = LinearUnit(tool.buffer_distance_or_field);
            int distanceField = -1;
            if (double.IsNaN(distance))
            {
                distanceField = a.Fc.Fields.FindField((tool.buffer_distance_or_field as string ?? "").Trim());
                if (distanceField < 0) Fail("ERROR 000728: Distance [value or field] " + tool.buffer_distance_or_field + " is not a linear unit or a field of the input.");
            }
            string side = (tool.line_side as string ?? "FULL").Trim().ToUpperInvariant();
            string end = (tool.line_end_type as string ?? "ROUND").Trim().ToUpperInvariant();
            string dissolve = (tool.dissolve_option as string ?? "NONE").Trim().ToUpperInvariant();
            List<string> dissolveFields = SplitList(tool.dissolve_field);
            if (side != "FULL" && a.Dim == 2 && side != "OUTSIDE_ONLY") Fail("ERROR 000944: Line side " + side + " is for line input only.");
            if (side == "OUTSIDE_ONLY" && a.Dim != 2) Fail("ERROR 000944: OUTSIDE_ONLY is for polygon input only.");

            List<NtsGeometry> buffers = new List<NtsGeometry>();
            List<double> distances = new List<double>();
            for (int i = 0; i < a.Features.Count; i++)
            {
                double d = distanceField >= 0 ? Convert.ToDouble(a.Features[i].get_Value(distanceField) is DBNull ? 0 : a.Features[i].get_Value(distanceField), CultureInfo.InvariantCulture) : distance;
                BufferParameters bp = new BufferParameters { EndCapStyle = end == "FLAT" ? EndCapStyle.Flat : EndCapStyle.Round };
                NtsGeometry g;
                if ((side == "LEFT" || side == "RIGHT") && a.Dim == 1)
                {
                    bp.IsSingleSided = true;
                    g = BufferOp.Buffer(a.Shapes[i], side == "LEFT" ? Math.Abs(d) : -Math.Abs(d), bp);
                }
                else
                {
                    g = BufferOp.Buffer(a.Shapes[i], d, bp);
                    if (side == "OUTSIDE_ONLY") g = g.Difference(a.Shapes[i]);
                }
                buffers.Add(g);
                distances.Add(d);
            }

            ISpatialReference sr = SpatialReference(a.Fc);
            IFieldsEdit fields = NewFields(esriGeometryType.esriGeometryPolygon, sr);
            List<KeyValuePair<int, string>> copied = new List<KeyValuePair<int, string>>();
            string buffDist = null, origFid = null;
            if (dissolve == "NONE")
            {
                copied = CopyFields(fields, a.Fc);
                buffDist = AddField(fields, "BUFF_DIST", esriFieldType.esriFieldTypeDouble, 0);
                origFid = AddField(fields, "ORIG_FID", esriFieldType.esriFieldTypeInteger, 0);
            }
            else if (dissolve == "LIST")
            {
                if (dissolveFields.Count == 0) Fail("ERROR 000735: Dissolve Field(s): Value is required for LIST.");
                foreach (string name in dissolveFields)
                {
                    int idx = a.Fc.Fields.FindField(name);
                    if (idx < 0) Fail("ERROR 000728: Field " + name + " does not exist within table");
                    IField f = a.Fc.Fields.get_Field(idx);
                    copied.Add(new KeyValuePair<int, string>(idx, AddField(fields, f.Name, f.Type, f.Length, f.AliasName)));
                }
            }
            else if (dissolve != "ALL") Fail("ERROR 000800: The value " + dissolve + " is not a member of NONE | ALL | LIST.");

            IFeatureClass output = CreateFeatureClass(tool.out_feature_class, (IFields)fields, esriGeometryType.esriGeometryPolygon, sr);
            if (dissolve == "NONE")
            {
                for (int i = 0; i < a.Features.Count; i++)
                {
                    if (buffers[i].IsEmpty) continue;
                    List<KeyValuePair<string, object>> values = copied.Select(m => new KeyValuePair<string, object>(m.Value, a.Features[i].get_Value(m.Key))).ToList();
                    values.Add(new KeyValuePair<string, object>(buffDist, distances[i]));
                    values.Add(new KeyValuePair<string, object>(origFid, a.Features[i].OID));
                    AddFeature(output, ToShape(buffers[i], sr, esriGeometryType.esriGeometryPolygon), values);
                }
            }
            else
            {
                foreach (IGrouping<string, int> group in Enumerable.Range(0, a.Features.Count).GroupBy(i => GroupKey(a.Features[i], copied)))
                {
                    NtsGeometry g = UnionAll(group.Select(i => buffers[i]));
                    if (g.IsEmpty) continue;
                    IFeature first = a.Features[group.First()];
                    AddFeature(output, ToShape(g, sr, esriGeometryType.esriGeometryPolygon),
                        copied.Select(m => new KeyValuePair<string, object>(m.Value, first.get_Value(m.Key))));
                }
            }
            Output = output;
        }

        private static string GroupKey(IFeature f, List<KeyValuePair<int, string>> fields)
        {
            return string.Join("\u0001", fields.Select(m => Convert.ToString(f.get_Value(m.Key), CultureInfo.InvariantCulture)));
        }

        // ---- Dissolve ----
        internal void RunDissolve(Dissolve tool)
        {
            InputSet a = Load(InputFeatureClass(tool.in_features));
            ISpatialReference sr = SpatialReference(a.Fc);
            esriGeometryType type = GeometryType(a.Fc);
            IFieldsEdit fields = NewFields(type, sr);
            List<KeyValuePair<int, string>> keys = new List<KeyValuePair<int, string>>();
            foreach (string name in SplitList(tool.dissolve_field))
            {
                int idx = a.Fc.Fields.FindField(name);
                if (idx < 0) Fail("ERROR 000728: Field " + name + " does not exist within table");
                IField f = a.Fc.Fields.get_Field(idx);
                keys.Add(new KeyValuePair<int, string>(idx, AddField(fields, f.Name, f.Type, f.Length, f.AliasName)));
            }
            List<Tuple<int, string, string>> stats = new List<Tuple<int, string, string>>();
            foreach (string item in StatisticsItems(tool.statistics_fields))
            {
                string[] parts = item.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2) Fail("ERROR 000800: Statistics Field(s): " + item + " is not \"FIELD STATISTIC\".");
                int idx = a.Fc.Fields.FindField(parts[0]);
                if (idx < 0) Fail("ERROR 000728: Field " + parts[0] + " does not exist within table");
                string stat = parts[1].ToUpperInvariant();
                IField f = a.Fc.Fields.get_Field(idx);
                esriFieldType t;
                switch (stat)
                {
                    case "COUNT": t = esriFieldType.esriFieldTypeInteger; break;
                    case "SUM": case "MEAN": case "RANGE": case "STD": t = esriFieldType.esriFieldTypeDouble; break;
                    case "MIN": case "MAX": case "FIRST": case "LAST": t = f.Type; break;
                    default: Fail("ERROR 000800: The statistic " + stat + " is not a member of SUM | MEAN | MIN | MAX | RANGE | STD | COUNT | FIRST | LAST."); return;
                }
                stats.Add(Tuple.Create(idx, stat, AddField(fields, stat + "_" + f.Name, t, f.Length)));
            }
            bool single = (tool.multi_part as string ?? "MULTI_PART").Trim().ToUpperInvariant() == "SINGLE_PART";

            IFeatureClass output = CreateFeatureClass(tool.out_feature_class, (IFields)fields, type, sr);
            int dim = a.Dim;
            foreach (IGrouping<string, int> group in Enumerable.Range(0, a.Features.Count).GroupBy(i => GroupKey(a.Features[i], keys)))
            {
                NtsGeometry g = UnionAll(group.Select(i => a.Shapes[i]));
                if (dim == 1 && !g.IsEmpty)
                {
                    NetTopologySuite.Operation.Linemerge.LineMerger merger = new NetTopologySuite.Operation.Linemerge.LineMerger();
                    merger.Add(g);
                    g = g.Factory.BuildGeometry(merger.GetMergedLineStrings());
                }
                if (g.IsEmpty) continue;
                IFeature first = a.Features[group.First()];
                List<KeyValuePair<string, object>> values = keys.Select(m => new KeyValuePair<string, object>(m.Value, first.get_Value(m.Key))).ToList();
                foreach (Tuple<int, string, string> s in stats)
                    values.Add(new KeyValuePair<string, object>(s.Item3, Statistic(group.Select(i => a.Features[i].get_Value(s.Item1)).ToList(), s.Item2)));
                List<NtsGeometry> parts = single && dim > 0 ? Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).ToList() : new List<NtsGeometry> { g };
                foreach (NtsGeometry part in parts) AddFeature(output, ToShape(part, sr, type), values);
            }
            Output = output;
        }

        private static IEnumerable<string> StatisticsItems(object value)
        {
            if (value == null) return new string[0];
            if (value is string) return ((string)value).Split(';').Select(s => s.Trim()).Where(s => s.Length > 0);
            if (value is System.Collections.IEnumerable)
                return ((System.Collections.IEnumerable)value).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture).Trim()).Where(s => s.Length > 0);
            return new[] { value.ToString() };
        }

        private static object Statistic(List<object> values, string stat)
        {
            List<object> present = values.Where(v => v != null && !(v is DBNull)).ToList();
            if (stat == "COUNT") return present.Count;
            if (stat == "FIRST") return values.Count > 0 ? values[0] : null;
            if (stat == "LAST") return values.Count > 0 ? values[values.Count - 1] : null;
            if (present.Count == 0) return null;
            if (stat == "MIN") return present.OrderBy(v => v, Comparer<object>.Create(CompareValues)).First();
            if (stat == "MAX") return present.OrderBy(v => v, Comparer<object>.Create(CompareValues)).Last();
            List<double> d = present.Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();
            switch (stat)
            {
                case "SUM": return d.Sum();
                case "MEAN": return d.Average();
                case "RANGE": return d.Max() - d.Min();
                default:
                    double mean = d.Average();
                    return Math.Sqrt(d.Sum(x => (x - mean) * (x - mean)) / d.Count);
            }
        }

        private static int CompareValues(object x, object y)
        {
            if (x is string || y is string) return string.CompareOrdinal(x.ToString(), y.ToString());
            if (x is DateTime && y is DateTime) return ((DateTime)x).CompareTo((DateTime)y);
            return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
        }

        // ---- spatial relations shared by SpatialJoin and SelectLayerByLocation: does `feature` stand in `relation` to `other`? ----
        private static readonly string[] Relations = { "INTERSECT", "INTERSECT_3D", "WITHIN_A_DISTANCE", "WITHIN_A_DISTANCE_3D", "WITHIN_A_DISTANCE_GEODESIC",
            "CONTAINS", "COMPLETELY_CONTAINS", "CONTAINS_CLEMENTINI", "WITHIN", "COMPLETELY_WITHIN", "WITHIN_CLEMENTINI",
            "ARE_IDENTICAL_TO", "BOUNDARY_TOUCHES", "SHARE_A_LINE_SEGMENT_WITH", "CROSSED_BY_THE_OUTLINE_OF", "HAVE_THEIR_CENTER_IN", "CLOSEST" };

        private string Relation(object value)
        {
            string r = (value as string ?? "").Trim().ToUpperInvariant();
            if (r.Length == 0) return "INTERSECT";
            if (!Relations.Contains(r)) Fail("ERROR 000800: The value " + r + " is not a member of " + string.Join(" | ", Relations) + ".");
            return r;
        }

        private static NtsGeometry Outline(NtsGeometry g) { return g.Dimension == NetTopologySuite.Geometries.Dimension.Surface ? g.Boundary : g; }

        private static bool Related(NtsGeometry feature, NtsGeometry other, string relation, double distance)
        {
            if (feature.IsEmpty || other.IsEmpty) return false;
            switch (relation)
            {
                // The 3D and geodesic variants share the planar 2D tests here, ignoring z values
                // and the earth's curvature, unlike ArcGIS Engine.
                case "INTERSECT": case "INTERSECT_3D":
                    return distance > 0 ? feature.IsWithinDistance(other, distance) : feature.Intersects(other);
                case "WITHIN_A_DISTANCE": case "WITHIN_A_DISTANCE_3D": case "WITHIN_A_DISTANCE_GEODESIC": case "CLOSEST":
                    return feature.IsWithinDistance(other, Math.Max(distance, 0));
                // CONTAINS_CLEMENTINI shares the CONTAINS test here, so an other feature lying
                // wholly on this one's boundary counts as contained; in ArcGIS the Clementini
                // variant does not match that case.
                case "CONTAINS": case "CONTAINS_CLEMENTINI": return feature.Covers(other);
                case "COMPLETELY_CONTAINS": return feature.Contains(other) && !other.Intersects(feature.Boundary);
                // WITHIN_CLEMENTINI likewise shares the WITHIN test, so a feature lying wholly on
                // the other's boundary counts as within, which the ArcGIS Clementini variant does
                // not match.
                case "WITHIN": case "WITHIN_CLEMENTINI": return feature.CoveredBy(other);
                case "COMPLETELY_WITHIN": return other.Contains(feature) && !feature.Intersects(other.Boundary);
                case "ARE_IDENTICAL_TO": return feature.EqualsTopologically(other);
                case "BOUNDARY_TOUCHES": return feature.Intersects(other) && Outline(feature).Intersects(Outline(other));
                case "SHARE_A_LINE_SEGMENT_WITH":
                    return !OfDimension(Outline(feature).Intersection(Outline(other)), 1).IsEmpty;
                case "CROSSED_BY_THE_OUTLINE_OF": return feature.Intersects(Outline(other));
                case "HAVE_THEIR_CENTER_IN":
                    NtsGeometry center = feature.Dimension == NetTopologySuite.Geometries.Dimension.Surface ? feature.InteriorPoint : feature.Centroid;
                    return distance > 0 ? center.IsWithinDistance(other, distance) : other.Covers(center);
            }
            return false;
        }

        private static double SearchDistance(object value)
        {
            double d = LinearUnit(value);
            return double.IsNaN(d) ? 0 : d;
        }

        // ---- SpatialJoin ----
        internal void RunSpatialJoin(SpatialJoin tool)
        {
            InputSet t = Load(InputFeatureClass(tool.target_features));
            InputSet j = Load(InputFeatureClass(tool.join_features));
            string joinType = (tool.join_type as string ?? "").Trim().ToUpperInvariant();
            object match = tool.match_option;
            // A relation name in join_type is accepted here and used as the match option, where
            // ArcGIS Engine rejects any value but KEEP_ALL or KEEP_COMMON.
            if (joinType != "" && joinType != "KEEP_ALL" && joinType != "KEEP_COMMON")
            {
                if (!Relations.Contains(joinType)) Fail("ERROR 000800: The value " + joinType + " is not a member of KEEP_ALL | KEEP_COMMON.");
                if (string.IsNullOrWhiteSpace(match as string)) match = joinType;
                Message("WARNING: join_type " + joinType + " read as the match option; all target features kept.");
            }
            bool keepAll = joinType != "KEEP_COMMON";
            string relation = Relation(match);
            double distance = SearchDistance(tool.search_radius);
            string op = (tool.join_operation as string ?? "JOIN_ONE_TO_ONE").Trim().ToUpperInvariant();
            if (op != "JOIN_ONE_TO_ONE" && op != "JOIN_ONE_TO_MANY") Fail("ERROR 000800: The value " + op + " is not a member of JOIN_ONE_TO_ONE | JOIN_ONE_TO_MANY.");
            bool oneToMany = op == "JOIN_ONE_TO_MANY";

            ISpatialReference sr = SpatialReference(t.Fc);
            esriGeometryType type = GeometryType(t.Fc);
            IFieldsEdit fields = NewFields(type, sr);
            string joinCount = AddField(fields, "Join_Count", esriFieldType.esriFieldTypeInteger, 0);
            string targetFid = AddField(fields, "TARGET_FID", esriFieldType.esriFieldTypeInteger, 0);
            string joinFid = oneToMany ? AddField(fields, "JOIN_FID", esriFieldType.esriFieldTypeInteger, 0) : null;
            List<KeyValuePair<int, string>> tFields = CopyFields(fields, t.Fc);
            List<KeyValuePair<int, string>> jFields = CopyFields(fields, j.Fc);
            IFeatureClass output = CreateFeatureClass(tool.out_feature_class, (IFields)fields, type, sr);

            for (int i = 0; i < t.Features.Count; i++)
            {
                List<int> matches = Enumerable.Range(0, j.Features.Count).Where(k => Related(t.Shapes[i], j.Shapes[k], relation, distance)).ToList();
                if (relation == "CLOSEST" && matches.Count == 0 && distance <= 0 && j.Features.Count > 0)
                    matches.Add(Enumerable.Range(0, j.Features.Count).OrderBy(k => t.Shapes[i].Distance(j.Shapes[k])).First());
                if (relation == "CLOSEST" && matches.Count > 1)
                    matches = new List<int> { matches.OrderBy(k => t.Shapes[i].Distance(j.Shapes[k])).First() };
                if (matches.Count == 0 && !keepAll) continue;
                List<int?> rows = oneToMany && matches.Count > 0 ? matches.Select(k => (int?)k).ToList() : new List<int?> { matches.Count > 0 ? matches[0] : (int?)null };
                foreach (int? k in rows)
                {
                    List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
                    {
                        new KeyValuePair<string, object>(joinCount, oneToMany ? (k == null ? 0 : 1) : matches.Count),
                        new KeyValuePair<string, object>(targetFid, t.Features[i].OID)
                    };
                    if (joinFid != null) values.Add(new KeyValuePair<string, object>(joinFid, k == null ? -1 : j.Features[k.Value].OID));
                    values.AddRange(tFields.Select(m => new KeyValuePair<string, object>(m.Value, t.Features[i].get_Value(m.Key))));
                    if (k != null) values.AddRange(jFields.Select(m => new KeyValuePair<string, object>(m.Value, j.Features[k.Value].get_Value(m.Key))));
                    AddFeature(output, t.Features[i].ShapeCopy, values);
                }
            }
            Output = output;
        }

        // ---- selections: the output is the input with a filter selecting the chosen features by OID ----
        private object Selected(object layer, IFeatureClass fc, IEnumerable<int> oids)
        {
            List<int> list = oids.ToList();
            IQueryFilter filter = new QueryFilterClass();
            filter.WhereClause = fc.OIDFieldName + " IN (" + (list.Count == 0 ? "-1" : string.Join(",", list)) + ")";
            Message(list.Count + " features selected.");
            if (layer is IFeatureSelection) ((IFeatureSelection)layer).SelectionSet = new GdbSelectionSet(list);
            return new GPSelection(layer is IFeatureLayer ? layer : fc, filter);
        }

        private void CheckSelectionType(object value)
        {
            string s = (value as string ?? "NEW_SELECTION").Trim().ToUpperInvariant();
            if (s != "NEW_SELECTION" && s != "ADD_TO_SELECTION" && s != "SUBSET_SELECTION" && s != "REMOVE_FROM_SELECTION" && s != "SWITCH_SELECTION" && s != "CLEAR_SELECTION")
                Fail("ERROR 000800: The value " + s + " is not a member of NEW_SELECTION | ADD_TO_SELECTION | REMOVE_FROM_SELECTION | SUBSET_SELECTION | SWITCH_SELECTION | CLEAR_SELECTION.");
            if (s != "NEW_SELECTION") Message("WARNING: the stand-in keeps no earlier selection; " + s + " starts from none.");
        }

        internal void RunSelectLayerByLocation(SelectLayerByLocation tool)
        {
            CheckSelectionType(tool.selection_type);
            InputSet a = Load(InputFeatureClass(tool.in_layer));
            List<InputSet> selecting = LoadAll(tool.select_features);
            string relation = Relation(tool.overlap_type);
            double distance = SearchDistance(tool.search_distance);
            List<NtsGeometry> others = selecting.SelectMany(s => s.Shapes).ToList();
            IEnumerable<int> oids = Enumerable.Range(0, a.Features.Count)
                .Where(i => others.Any(o => Related(a.Shapes[i], o, relation, distance))).Select(i => a.Features[i].OID);
            Output = Selected(tool.in_layer, a.Fc, oids);
        }

        internal void RunSelectLayerByAttribute(SelectLayerByAttribute tool)
        {
            CheckSelectionType(tool.selection_type);
            IFeatureClass fc = InputFeatureClass(tool.in_layer_or_view);
            string where = tool.where_clause as string;
            List<int> oids = new List<int>();
            if ((tool.selection_type as string ?? "").Trim().ToUpperInvariant() != "CLEAR_SELECTION")
            {
                IQueryFilter filter = null;
                if (!string.IsNullOrWhiteSpace(where))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = where;
                }
                try { oids = Features(fc, filter).Select(f => f.OID).ToList(); }
                catch (Exception ex) { Fail("ERROR 000358: Invalid expression " + where + " (" + ex.Message + ")"); }
            }
            Output = Selected(tool.in_layer_or_view, fc, oids);
        }

        // ---- MakeFeatureLayer: a layer named out_layer over the input, usable by that name in later tools ----
        internal void RunMakeFeatureLayer(MakeFeatureLayer tool)
        {
            IFeatureClass fc = InputFeatureClass(tool.in_features);
            string name = tool.out_layer as string;
            if (string.IsNullOrWhiteSpace(name)) Fail("ERROR 000735: Output Layer: Value is required.");
            IFeatureLayer layer = new FeatureLayerClass();
            layer.FeatureClass = fc;
            layer.Name = name;
            lock (Layers) Layers[name] = layer;
            Output = layer;
        }
    }
}
