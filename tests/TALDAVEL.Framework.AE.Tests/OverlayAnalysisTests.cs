/*
 * Runs the geoprocessing overlay helpers against small polygon and line classes built once per
 * test class in a temp file geodatabase. OverlayFixture creates the inputs in its constructor,
 * gives out their catalog paths through PathOf and fresh output locations through NewOutput, and
 * deletes the whole temp root on dispose. Each test packs paths or layers into a GPParamClass and
 * calls a helper that fills a ref layer. It then checks counts, areas and carried attributes that
 * follow from the fixture's coordinates. Failure tests check that tool errors reach the caller
 * inside each helper's own message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using TALDAVEL.Framework.AE;
using TALDAVEL.Framework.AE.ExtensionMethod;
using TALDAVEL.Framework.AE.GPHelper;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // Inputs made once through src/ in a temp file gdb: P = square (0,0)-(10,10) "水田"; Q = square (5,0)-(15,10);
    // D = three adjacent squares D1 (0-10, 水田), D2 (20-30, 水田), D3 (10-20, 旱地); L = a line (0,0)-(100,0).
    public class OverlayFixture : IDisposable
    {
        /// <summary>
        /// Every input and output is written beneath this one root, so Dispose removes them all.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "gp1_" + Guid.NewGuid().ToString("N"));
        public string Gdb { get; }
        /// <summary>
        /// The classes are exposed directly so tests can pass them as they are or wrap them with
        /// Layer.
        /// </summary>
        public IFeatureClass P, Q, D, L;

        public OverlayFixture()
        {
            Directory.CreateDirectory(root);
            Gdb = Path.Combine(root, "in.gdb");
            IWorkspaceAPI ws = GeoDBAPI.CreateLocalWorkspace(Gdb);
            // All four inputs share one spatial reference, so overlays between them need no
            // reprojection.
            ISpatialReference sr = GeoDBAPI.CreteSpatialReference(4549);
            // P spans x 0..10 and Q spans x 5..15, both y 0..10, so they overlap in a 5 by 10
            // strip of area 50.
            P = Make(ws, sr, "P", esriGeometryType.esriGeometryPolygon, new[] { "DLMC" }, new object[] { Rect(0, 10), "水田" });
            Q = Make(ws, sr, "Q", esriGeometryType.esriGeometryPolygon, new[] { "ZLDM" }, new object[] { Rect(5, 15), "Q1" });
            // In x order the tiles are D1 0..10, D3 10..20 and D2 20..30. D1 and D2 share DLMC but
            // do not touch, and every TBMJ is 100.
            D = Make(ws, sr, "D", esriGeometryType.esriGeometryPolygon, new[] { "BH", "DLMC", "TBMJ" },
                new object[] { Rect(0, 10), "D1", "水田", 100.0 }, new object[] { Rect(20, 30), "D2", "水田", 100.0 },
                new object[] { Rect(10, 20), "D3", "旱地", 100.0 });
            // The line is parsed from Esri JSON, with the ToGeometry arguments selecting polyline
            // geometry.
            L = Make(ws, sr, "L", esriGeometryType.esriGeometryPolyline, new[] { "BH" },
                new object[] { "{\"paths\":[[[0,0],[100,0]]]}".ToGeometry(true, esriGeometryType.esriGeometryPolyline), "L1" });
        }

        private static IGeometry Rect(double x0, double x1)
        {
            // Braces are doubled to escape string.Format. The ring runs (x0,0), (x0,10), (x1,10),
            // (x1,0) and back to start, clockwise. Example: Rect(5,15) covers x 5..15, y 0..10.
            return string.Format("{{\"rings\":[[[{0},0],[{0},10],[{1},10],[{1},0],[{0},0]]]}}", x0, x1).ToGeometry();
        }

        /// <summary>
        /// Text fields are added for every name except TBMJ, which is double. In each row, row[0]
        /// is the shape and row[i+1] is the value for fields[i], so a row needs fields.Length + 1
        /// entries.
        /// </summary>
        private static IFeatureClass Make(IWorkspaceAPI ws, ISpatialReference sr, string name, esriGeometryType type, string[] fields, params object[][] rows)
        {
            IFeatureClassAPI api = ws.CreateFeatureClass(name, sr, type);
            foreach (string f in fields)
                api.AddField(f, f == "TBMJ" ? esriFieldType.esriFieldTypeDouble : esriFieldType.esriFieldTypeString, f);
            foreach (object[] row in rows)
            {
                List<K_Field> values = new List<K_Field> { new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = row[0] } };
                for (int i = 0; i < fields.Length; i++)
                    values.Add(new K_Field { Name = fields[i], Type = fields[i] == "TBMJ" ? esriFieldType.esriFieldTypeDouble : esriFieldType.esriFieldTypeString, Value = row[i + 1] });
                api.AddFeature(values);
            }
            return api.FeatureClass;
        }

        /// <summary>
        /// Joins with a forward slash into a catalog path such as root/in.gdb/P.
        /// </summary>
        public string PathOf(IFeatureClass fc) { return Gdb + "/" + ((IDataset)fc).Name; }

        /// <summary>
        /// Each call makes a new GUID folder and returns a path to the named class inside out.gdb
        /// there. The out.gdb is only named here, not created.
        /// </summary>
        public string NewOutput(string name = "out")
        {
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "out.gdb") + "/" + name;
        }

        /// <summary>
        /// Only IOException is swallowed during recursive deletion.
        /// </summary>
        public void Dispose() { try { Directory.Delete(root, true); } catch (IOException) { } }

        public static IFeatureLayer Layer(IFeatureClass fc)
        {
            // The layer is named after its class.
            return new FeatureLayerClass { FeatureClass = fc, Name = ((IDataset)fc).Name };
        }
    }

    public class OverlayAnalysisTests : IClassFixture<OverlayFixture>
    {
        private readonly OverlayFixture fx;

        /// <summary>
        /// xUnit injects the one fixture shared by all tests in this class, so the inputs are built
        /// once.
        /// </summary>
        public OverlayAnalysisTests(OverlayFixture fixture) { fx = fixture; }

        private static List<IFeature> Rows(IFeatureLayer layer) { return new FeatureClassAPI(layer.FeatureClass).QueryFeatures(null); }

        private static object Value(IFeature f, string field) { return f.get_Value(f.Fields.FindField(field)); }

        /// <summary>
        /// Planar area in the units of the fixture's spatial reference.
        /// </summary>
        private static double Area(IFeature f) { return ((IArea)f.Shape).Area; }

        /// <summary>
        /// Path-based parameters with a new output per call. IsGetOutPutFeature is set so the
        /// helper fills the ref layer.
        /// </summary>
        private GPParamClass Paths(IFeatureClass first, IFeatureClass second)
        {
            return new GPParamClass { FirstFeatureClassPath = fx.PathOf(first), SecondFeatureClassPath = fx.PathOf(second), OutFeatureClassPath = fx.NewOutput(), IsGetOutPutFeature = true };
        }

        /// <summary>
        /// Layer-based parameters; second may be null for single-input tools such as Buffer.
        /// </summary>
        private GPParamClass Layers(IFeatureClass first, IFeatureClass second)
        {
            GPParamClass p = new GPParamClass { OutFeatureClassPath = fx.NewOutput(), IsGetOutPutFeature = true };
            p.FirstFeatureLayer = OverlayFixture.Layer(first);
            if (second != null) p.SecondFeatureLayer = OverlayFixture.Layer(second);
            return p;
        }

        [Fact]
        public void IntersectAnalysis_TwoPaths_GivesTheOverlapWithAttributesOfBoth()
        {
            GPParamClass p = Paths(fx.P, fx.Q);
            IFeatureLayer layer = null;
            GeoprocessorHelper.IntersectAnalysis(p, ref layer);
            // The P/Q overlap is one feature of area 50, carrying DLMC from P and ZLDM from Q.
            IFeature f = Rows(layer).Single();
            Assert.Equal(50, Area(f), 6);
            Assert.Equal("水田", Value(f, "DLMC"));
            Assert.Equal("Q1", Value(f, "ZLDM"));
            // Intersect adds one FID_ field per input; positive values show each piece came from a
            // real feature in both.
            Assert.True(Convert.ToInt32(Value(f, "FID_P")) > 0 && Convert.ToInt32(Value(f, "FID_Q")) > 0);
            // The output class takes the last segment of the output path as its name.
            Assert.Equal("out", ((IDataset)layer.FeatureClass).Name);
        }

        [Fact]
        public void IntersectAnalysis_Layers_GoThroughTheValueTable()
        {
            IFeatureLayer layer = null;
            // Against Q (x 5..15), D1 overlaps on 5..10 and D3 on 10..15, each of area 50. D2 at
            // 20..30 misses Q.
            GeoprocessorHelper.IntersectAnalysis(Layers(fx.D, fx.Q), ref layer);
            Assert.Equal(new[] { "D1", "D3" }, Rows(layer).Select(f => (string)Value(f, "BH")).OrderBy(s => s));
            Assert.All(Rows(layer), f => Assert.Equal(50, Area(f), 6));
        }

        [Fact]
        public void IntersectAnalysis2_OnlyFid_KeepsOnlyTheFidFields()
        {
            IFeatureLayer layer = null;
            // The extra arguments are cluster tolerance, output type and join attributes. ONLY_FID
            // drops the inputs' own attribute fields.
            GeoprocessorHelper.IntersectAnalysis2(Paths(fx.P, fx.Q), ref layer, "0.0001", "INPUT", "ONLY_FID");
            IFields fields = layer.FeatureClass.Fields;
            Assert.True(fields.FindField("FID_P") >= 0 && fields.FindField("FID_Q") >= 0);
            Assert.Equal(-1, fields.FindField("DLMC"));
        }

        [Fact]
        public void GetIntersectLayer_WritesTheNamedClassInTheGdb()
        {
            // The directory part of a fresh output path is the out.gdb to write into.
            string gdb = Path.GetDirectoryName(fx.NewOutput());
            // Inputs can mix a class and a layer. The .shp suffix is dropped inside the gdb,
            // giving class PQ.
            IFeatureLayer layer = GeoprocessorHelper.GetIntersectLayer(new object[] { fx.P, OverlayFixture.Layer(fx.Q) }, "PQ.shp", gdb);
            Assert.Equal("PQ", ((IDataset)layer.FeatureClass).Name);
            Assert.Equal(50, Area(Rows(layer).Single()), 6);
        }

        [Fact]
        public void UnionAnalysis_TwoPaths_GivesOverlapAndTheRestOfEach()
        {
            IFeatureLayer layer = null;
            // Union splits P and Q into P-only x 0..5, shared 5..10 and Q-only 10..15, each of
            // area 50. A piece outside an input gets -1 in that input's FID field.
            GeoprocessorHelper.UnionAnalysis(Paths(fx.P, fx.Q), ref layer);
            List<IFeature> rows = Rows(layer);
            Assert.Equal(3, rows.Count);
            Assert.All(rows, f => Assert.Equal(50, Area(f), 6));
            Assert.Single(rows, f => Convert.ToInt32(Value(f, "FID_Q")) == -1 && (string)Value(f, "DLMC") == "水田");
            Assert.Single(rows, f => Convert.ToInt32(Value(f, "FID_P")) == -1 && (string)Value(f, "ZLDM") == "Q1");
        }

        [Fact]
        public void UnionAnalysis_ListOfPathsOrLayers_AndOnlyFid()
        {
            // Inputs can also come as a list of paths. With ONLY_FID the output has no ZLDM.
            GPParamClass p = new GPParamClass { ListInFeatureClassPath = new List<string> { fx.PathOf(fx.P), fx.PathOf(fx.Q) }, OutFeatureClassPath = fx.NewOutput(), IsGetOutPutFeature = true, Join_Attributes = "ONLY_FID" };
            IFeatureLayer layer = null;
            GeoprocessorHelper.UnionAnalysis(p, ref layer);
            Assert.Equal(3, Rows(layer).Count);
            Assert.Equal(-1, layer.FeatureClass.Fields.FindField("ZLDM"));

            layer = null;
            // D1 splits at x 5 and D3 at x 15, while D2 stays whole, giving 5 pieces. Q lies
            // inside D's extent, so no Q-only piece appears and the total area stays 300.
            GeoprocessorHelper.UnionAnalysis(Layers(fx.D, fx.Q), ref layer);
            Assert.Equal(5, Rows(layer).Count);
            Assert.Equal(300, Rows(layer).Sum(Area), 6);
        }

        [Fact]
        public void EraseClipIdentitySymDiff_GiveTheStandardOverlays()
        {
            IFeatureLayer erase = null, clip = null, identity = null, symDiff = null;
            // All four helpers run with P as the input layer and Q as the second layer.
            GeoprocessorHelper.EraseAnalysis(Layers(fx.P, fx.Q), ref erase);
            GeoprocessorHelper.ClipAnalysis(Layers(fx.P, fx.Q), ref clip);
            GeoprocessorHelper.IdentifyAnalysis(Layers(fx.P, fx.Q), ref identity);
            GeoprocessorHelper.SymmetricalDifferenceAnalysis(Layers(fx.P, fx.Q), ref symDiff);

            // Erase keeps the part of P outside Q, x 0..5, with P's attributes only.
            IFeature e = Rows(erase).Single();
            Assert.Equal(50, Area(e), 6);
            Assert.Equal("水田", Value(e, "DLMC"));
            Assert.Equal(-1, erase.FeatureClass.Fields.FindField("ZLDM"));
            // Clip keeps P inside Q, which starts at x 5.
            Assert.Equal(5, Rows(clip).Single().Shape.Envelope.XMin, 6);
            // Identity keeps all of P split at x 5: one piece with Q's ZLDM and one without, read
            // as null or empty, totalling 100.
            Assert.Equal(new[] { "", "Q1" }, Rows(identity).Select(f => Value(f, "ZLDM") as string ?? "").OrderBy(s => s));
            Assert.Equal(100, Rows(identity).Sum(Area), 6);
            // Symmetrical difference keeps the P-only and Q-only pieces, 50 each.
            Assert.Equal(2, Rows(symDiff).Count);
            Assert.Equal(100, Rows(symDiff).Sum(Area), 6);
        }

        // Issue [H] 1: given paths and no layers, the helpers reach their path branches and their own messages.
        [Fact]
        public void EraseAnalysis_TwoPaths_GivesTheErasedAreas_NoInputGivesItsOwnMessage()
        {
            IFeatureLayer erase = null;
            GeoprocessorHelper.EraseAnalysis(Paths(fx.D, fx.Q), ref erase);
            // Erasing Q from D leaves D1 x 0..5 (50), D3 x 15..20 (50) and D2 untouched (100).
            Assert.Equal(new[] { 50.0, 50, 100 }, Rows(erase).Select(f => Math.Round(Area(f), 6)).OrderBy(a => a));
            // With no layers and no input paths, Clip throws its own message instead of reaching
            // the geoprocessor.
            Exception ex = Assert.Throws<Exception>(() => GeoprocessorHelper.ClipAnalysis(new GPParamClass { OutFeatureClassPath = fx.NewOutput() }, ref erase));
            Assert.Equal("缺少图层", ex.Message);
        }

        [Fact]
        public void Outputs_GoToAFeatureDatasetOrAShapefileFolder_AndAreOverwritten()
        {
            GPParamClass p = Paths(fx.P, fx.Q);
            // A segment between the gdb and the class name places the output in a feature dataset
            // named DS.
            p.OutFeatureClassPath = Path.GetDirectoryName(fx.NewOutput()) + "/DS/er";
            IFeatureLayer layer = null;
            GeoprocessorHelper.IntersectAnalysis(p, ref layer);
            // A second run into the same path overwrites the first, so there is still a single
            // row.
            GeoprocessorHelper.IntersectAnalysis(p, ref layer);
            Assert.Equal("DS", ((IDataset)layer.FeatureClass.FeatureDataset).Name);
            Assert.Single(Rows(layer));

            // The parent of a fresh gdb is a plain folder. A .shp output there becomes a shapefile
            // whose workspace is that folder.
            string folder = Path.GetDirectoryName(Path.GetDirectoryName(fx.NewOutput()));
            p.OutFeatureClassPath = folder + "/clip.shp";
            GeoprocessorHelper.IntersectAnalysis(p, ref layer);
            Assert.Equal("clip", ((IDataset)layer.FeatureClass).Name);
            Assert.Equal(folder, ((IDataset)layer.FeatureClass).Workspace.PathName);
        }

        [Fact]
        public void BufferAnalysis_DistanceInMeters_DissolveAllOrNone()
        {
            GPParamClass p = Layers(fx.D, null);
            // A bare number is taken as the distance, read here as meters.
            p.Tolerance = "10";
            IFeatureLayer all = null, none = null;
            // Left at its default, the dissolve merges every buffer into one feature.
            GeoprocessorHelper.BufferAnalysis(p, ref all);
            p.OutFeatureClassPath = fx.NewOutput();
            GeoprocessorHelper.BufferAnalysis(p, ref none, "NONE");

            // D tiles a 30 by 10 rectangle. A dissolved buffer of 10 adds side strips of
            // 2*10*(30+10) = 800 to the 300, and four quarter circles make one circle of π*10² ≈
            // 314.16, about 1414.16 in total.
            double expected = 30 * 10 + 2 * 10 * (30 + 10) + Math.PI * 100;
            // The result may fall slightly short of the exact figure but never exceed it.
            Assert.InRange(Area(Rows(all).Single()), expected - 3, expected);
            // NONE keeps one buffer per input feature, and each records distance 10 in BUFF_DIST.
            Assert.Equal(3, Rows(none).Count);
            Assert.All(Rows(none), f => Assert.Equal(10.0, Convert.ToDouble(Value(f, "BUFF_DIST"))));
        }

        [Fact]
        public void BufferAnalysis_LineSideAndEndType_AsGiven()
        {
            GPParamClass p = Layers(fx.L, null);
            p.Tolerance = "10 Meters";
            IFeatureLayer layer = null;
            // Arguments are NONE dissolve, an empty argument, LEFT side and FLAT ends. The
            // 100-long line gives a 100 by 10 rectangle of area 1000.
            GeoprocessorHelper.BufferAnalysis(p, ref layer, "NONE", "", "LEFT", "FLAT");
            IFeature f = Rows(layer).Single();
            Assert.Equal(1000, Area(f), 3);
            // Left of a line running toward +x is the +y side, so nothing lies below y = 0 beyond
            // rounding.
            Assert.True(f.Shape.Envelope.YMin >= -1e-9);
        }

        [Fact]
        public void BufferAnalysis_WithoutOutputPath_Throws()
        {
            GPParamClass p = Layers(fx.P, null);
            // With no output path, the helper's own message ends up wrapped inside its failure
            // prefix.
            p.OutFeatureClassPath = null;
            IFeatureLayer layer = null;
            Exception ex = Assert.Throws<Exception>(() => GeoprocessorHelper.BufferAnalysis(p, ref layer));
            Assert.StartsWith("缓冲区建立失败:", ex.Message);
            Assert.Contains("缓冲分析输出图层路径为空", ex.Message);
        }

        [Fact]
        public void DissolveAnalysis_ByField_SinglePartSplits_MultiPartKeeps_WithStatistics()
        {
            // Dissolves D by DLMC, summing TBMJ into SUM_TBMJ.
            GPParamClass p = new GPParamClass { FirstFeatureClassPath = fx.PathOf(fx.D), OutFeatureClassPath = fx.NewOutput(), IsGetOutPutFeature = true, ListDissolveFiledName = new List<string> { "DLMC" }, Statistics_Fields = "TBMJ SUM" };
            IFeatureLayer single = null, multi = null;
            // Single-part is the default, so the two non-touching paddy squares stay apart and D
            // yields 3 features.
            GeoprocessorHelper.DissolveAnalysis(p, ref single);
            p.OutFeatureClassPath = fx.NewOutput();
            // Passing true allows multipart, so D1 and D2 merge into one feature of area 200 with
            // TBMJ sum 200.
            GeoprocessorHelper.DissolveAnalysis(p, ref multi, true);

            Assert.Equal(3, Rows(single).Count);
            IFeature paddy = Rows(multi).Single(f => (string)Value(f, "DLMC") == "水田");
            Assert.Equal(2, Rows(multi).Count);
            Assert.Equal(200.0, Convert.ToDouble(Value(paddy, "SUM_TBMJ")));
            Assert.Equal(200, Area(paddy), 6);

            // Issue [J] 10: a failed dissolve reaches the caller.
            p.ListDissolveFiledName = new List<string> { "NOSUCHFIELD" };
            // An unknown dissolve field surfaces as an exception whose message names that field.
            Assert.Contains("NOSUCHFIELD", Assert.Throws<Exception>(() => GeoprocessorHelper.DissolveAnalysis(p, ref single)).Message);
        }

        [Fact]
        public void SpatialJoinAnalysis_OneToOneCounts_SearchRadius_OneToMany()
        {
            // One-to-one INTERSECT counts the Q features each D row meets. D2 at x 20..30 lies 5
            // away from Q's edge at 15.
            GPParamClass p = Layers(fx.D, fx.Q);
            p.Join_type = "INTERSECT";
            p.JOIN_ONE_TO_ONE = true;
            IFeatureLayer oneToOne = null, radius = null, oneToMany = null;
            GeoprocessorHelper.SpatialJoinAnalysis(p, ref oneToOne);
            Dictionary<string, int> counts = Rows(oneToOne).ToDictionary(f => (string)Value(f, "BH"), f => Convert.ToInt32(Value(f, "Join_Count")));
            Assert.Equal(new Dictionary<string, int> { { "D1", 1 }, { "D2", 0 }, { "D3", 1 } }, counts);

            p.OutFeatureClassPath = fx.NewOutput();
            // A radius of 6 bridges that gap of 5, so every D row counts 1.
            p.Search_radius = "6";
            GeoprocessorHelper.SpatialJoinAnalysis(p, ref radius);
            Assert.All(Rows(radius), f => Assert.Equal(1, Convert.ToInt32(Value(f, "Join_Count"))));

            // With Q as the target joined to D, one-to-many output gives one row per matching D
            // feature, D1 and D3.
            GPParamClass m = Layers(fx.Q, fx.D);
            m.Join_type = "INTERSECT";
            m.Match_option = "INTERSECT";
            GeoprocessorHelper.SpatialJoinAnalysis(m, ref oneToMany);
            Assert.Equal(new[] { "D1", "D3" }, Rows(oneToMany).Select(f => (string)Value(f, "BH")).OrderBy(s => s));
        }

        [Fact]
        public void SelectLayerByLocation_CarriesTheSelectionInTheResult()
        {
            // FirstFeatureLayer2 is the layer the selection runs on, and the result layer resolves
            // to D's class object itself.
            GPParamClass p = new GPParamClass { FirstFeatureLayer2 = OverlayFixture.Layer(fx.D), SecondFeatureLayer = OverlayFixture.Layer(fx.Q), Overlap_type = "INTERSECT", IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.SelectLayerByLocationAnalysis(p, ref layer);
            Assert.Same(fx.D, layer.FeatureClass);

            // Running the tool directly: no D square lies within Q, so the decoded filter selects
            // none.
            SelectLayerByLocation tool = new SelectLayerByLocation { in_layer = OverlayFixture.Layer(fx.D), select_features = fx.PathOf(fx.Q), overlap_type = "WITHIN", selection_type = "NEW_SELECTION" };
            IGeoProcessorResult result = GeoprocessorHelper.ExcuteGeoprocessor(new Geoprocessor(), tool);
            IFeatureClass fc; IQueryFilter filter;
            new GPUtilitiesClass().DecodeFeatureLayer((IGPValue)result.GetOutput(0), out fc, out filter);
            Assert.Empty(new FeatureClassAPI(fc).QueryFeatures(filter));
            // INTERSECT with 6 Meters also reaches D2, selecting all 3.
            tool.overlap_type = "INTERSECT";
            tool.search_distance = "6 Meters";
            result = GeoprocessorHelper.ExcuteGeoprocessor(new Geoprocessor(), tool);
            new GPUtilitiesClass().DecodeFeatureLayer((IGPValue)result.GetOutput(0), out fc, out filter);
            Assert.Equal(3, new FeatureClassAPI(fc).QueryFeatures(filter).Count);
        }

        [Fact]
        public void SelectLayerByAttribute_SelectsByWhereClause_BadClauseFails()
        {
            GPParamClass p = new GPParamClass { FirstFeatureLayer2 = OverlayFixture.Layer(fx.D), Where_clause = "DLMC = '水田'" };
            // The clause picks DLMC '水田', which is D1 and D2.
            GeoprocessorHelper.SelectLayerByAttributeAnalysis(p);

            // Issue [I] 1: the selection is left in the caller's layer.
            ISelectionSet selection = ((IFeatureSelection)p.FirstFeatureLayer2).SelectionSet;
            // The IDs enumerator returns -1 after the last object id.
            IEnumIDs ids = selection.IDs;
            List<string> selected = new List<string>();
            for (int oid = ids.Next(); oid != -1; oid = ids.Next()) selected.Add((string)Value(fx.D.GetFeature(oid), "BH"));
            Assert.Equal(new[] { "D1", "D2" }, selected.OrderBy(s => s));
            Assert.Equal(2, selection.Count);

            // An invalid clause surfaces as the helper's prefix followed by the tool's failure
            // text naming the tool.
            p.Where_clause = "NOSUCHFIELD = 1";
            Exception ex = Assert.Throws<Exception>(() => GeoprocessorHelper.SelectLayerByAttributeAnalysis(p));
            Assert.StartsWith("空间选取发生异常：", ex.Message);
            Assert.Contains("SelectLayerByAttribute", ex.Message);
        }

        [Fact]
        public void MakeFeatureLayer_ResultDecodesToTheInputClass()
        {
            // OutFeatureClassPath serves here as the name of the new layer, not as a storage path.
            GPParamClass p = new GPParamClass { FirstFeatureClassPath = fx.PathOf(fx.Q), OutFeatureClassPath = "q_layer", IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.MakeFeatureLayer(p, ref layer);
            Assert.Same(fx.Q, layer.FeatureClass);

            // Issue [J] 11: a failed make-layer reaches the caller.
            p.FirstFeatureClassPath = fx.Gdb + "/NoSuchClass";
            Assert.Contains("NoSuchClass", Assert.Throws<Exception>(() => GeoprocessorHelper.MakeFeatureLayer(p, ref layer)).Message);
        }

        [Fact]
        public void ExcuteGeoprocessor_FailedTool_Throws()
        {
            // Clip with a nonexistent input fails inside the tool, and ExcuteGeoprocessor reports
            // it with its fixed message.
            Clip tool = new Clip { in_features = fx.Gdb + "/NoSuchClass", clip_features = fx.PathOf(fx.Q), out_feature_class = fx.NewOutput() };
            Exception ex = Assert.Throws<Exception>(() => GeoprocessorHelper.ExcuteGeoprocessor(new Geoprocessor(), tool));
            Assert.Equal("调用工具异常！", ex.Message);
        }

        // The project's own toolboxes (Resource/*.tbx) are not part of it: the code's check for them must answer.
        [Fact]
        public void ToolboxTools_WithoutTheirToolbox_Throw()
        {
            // Each helper throws its fixed message when its toolbox is absent.
            Assert.Equal("未找到线状地物转面工具！", Assert.Throws<Exception>(() => GeoprocessorHelper.XZDWToPolygon(fx.PathOf(fx.L), fx.PathOf(fx.D), 1, fx.PathOf(fx.P), true, fx.Gdb)).Message);
            Assert.Equal("未找到图斑预处理工具！", Assert.Throws<Exception>(() => GeoprocessorHelper.BGTBYCL(Paths(fx.P, fx.Q))).Message);
        }

        [Fact]
        public void FailingTool_ReachesTheCallerWithTheGeoprocessorMessages()
        {
            GPParamClass p = Paths(fx.P, fx.Q);
            // Only the first input is broken. The message is the helper's prefix followed by the
            // geoprocessor's execution log, and the ref layer stays null.
            p.FirstFeatureClassPath = fx.Gdb + "/NoSuchClass";
            IFeatureLayer layer = null;
            Exception ex = Assert.Throws<Exception>(() => GeoprocessorHelper.IntersectAnalysis(p, ref layer));
            Assert.StartsWith("相交发生异常：$Executing: Intersect", ex.Message);
            Assert.Contains("NoSuchClass", ex.Message);
            Assert.Null(layer);
        }

        [Fact]
        public void ExcuteInGDB_RunsTheNamedTool_OtherTypesThrow()
        {
            string outPath = fx.NewOutput("inter");
            // The first argument picks the tool. The last argument asks for the output to be
            // returned as a layer.
            IFeatureLayer layer = GeoprocessorHelper.ExcuteInGDB("Intersect", Paths(fx.P, fx.Q), outPath, true);
            Assert.Equal("inter", ((IDataset)layer.FeatureClass).Name);
            Assert.Equal(50, Area(Rows(layer).Single()), 6);

            string disPath = fx.NewOutput("dis");
            GPParamClass d = new GPParamClass { FirstFeatureClassPath = fx.PathOf(fx.D), ListDissolveFiledName = new List<string> { "DLMC" } };
            // Without that flag the call returns null but still writes the class, with 3 features
            // because dissolve stays single-part.
            Assert.Null(GeoprocessorHelper.ExcuteInGDB("Dissolve", d, disPath));
            Assert.Equal(3, GeoDBAPI.GetWorkspaceByPath(Path.GetDirectoryName(disPath)).OpenFeatureClass("dis").QueryFeatures(null).Count);

            // Tool names the method does not run, such as these two, throw.
            Assert.Throws<Exception>(() => GeoprocessorHelper.ExcuteInGDB("Default", Paths(fx.P, fx.Q), fx.NewOutput()));
            Assert.Throws<Exception>(() => GeoprocessorHelper.ExcuteInGDB("Get20XDLTB", Paths(fx.P, fx.Q), fx.NewOutput()));
        }
    }
}
