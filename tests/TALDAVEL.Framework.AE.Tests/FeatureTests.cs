using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.AE.Model;
using Xunit;
using static ESRI.ArcGIS.Geodatabase.esriFieldType;
using static ESRI.ArcGIS.Geometry.esriGeometryType;
using static ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum;

namespace TALDAVEL.Framework.AE.Tests
{
    // [C2] features and tables: FeatureClassAPI, TableAPI, feature operations and edit sessions.
    public class FeatureTests : IDisposable
    {
        const double X0 = 39500000, Y0 = 3300000;
        /// <summary>
        /// Each test instance gets a fresh folder, and Dispose removes it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "feat_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly IWorkspaceAPI api;

        public FeatureTests()
        {
            api = GeoDBAPI.CreateLocalWorkspace(Path.Combine(dir, "f.gdb"));
        }

        /// <summary>
        /// A still-locked file leaves the folder behind rather than failing the test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        static ISpatialReference Sr() => GeoDBAPI.CreteSpatialReference(4527);

        static IGeometry Square(double x, double y, double s)
        {
            IPointCollection pc = new PolygonClass();
            foreach (var (dx, dy) in new[] { (0, 0), (0, s), (s, s), (s, 0) }) pc.AddPoint(new PointClass { X = X0 + x + dx, Y = Y0 + y + dy });
            ((IGeometry)pc).SpatialReference = Sr();
            return (IGeometry)pc;
        }

        static IPolyline Line(params (double x, double y)[] points)
        {
            IPointCollection pc = new PolylineClass();
            foreach (var (x, y) in points) pc.AddPoint(new PointClass { X = X0 + x, Y = Y0 + y });
            ((IGeometry)pc).SpatialReference = Sr();
            return (IPolyline)pc;
        }

        static K_Field KF(string name, esriFieldType type, object value) => new K_Field { Name = name, Type = type, Value = value };

        static void Add(IFeatureClassAPI fc, IGeometry shape, object dlmc, object area) => fc.AddFeature(new List<K_Field> {
            KF("SHAPE", esriFieldTypeGeometry, shape), KF("DLMC", esriFieldTypeString, dlmc), KF("AREA", esriFieldTypeDouble, area) });

        // 1: 0..100 水田 5; 2: 100..200 水田 20; 3: 300..400 旱地 30.
        IFeatureClassAPI Parcels(string name = "DLTB")
        {
            IFeatureClassAPI fc = api.CreateFeatureClass(name, Sr(), esriGeometryPolygon);
            fc.AddField("DLMC", esriFieldTypeString, "地类名称");
            fc.AddField("AREA", esriFieldTypeDouble, "面积");
            Add(fc, Square(0, 0, 100), "水田", 5.0);
            Add(fc, Square(100, 0, 100), "水田", 20.0);
            Add(fc, Square(300, 0, 100), "旱地", 30.0);
            return fc;
        }

        static object V(IRowBuffer row, string field) => row.get_Value(row.Fields.FindField(field));
        static double Area(IGeometry g) => ((IArea)g).Area;
        static int[] Oids(IEnumerable<IFeature> fs) => fs.Select(f => f.OID).OrderBy(i => i).ToArray();

        [Fact]
        public void AddFeature_FromFeatureAndFromFields_AddFeatureAndReturn()
        {
            IFeatureClassAPI fc = Parcels();
            // No SHAPE is given. The call still reports true even though no value lands: DLMC is
            // DBNull, and AREA, sent as a string to a double field, stays DBNull. The new feature
            // is OID 4.
            Assert.True(fc.AddFeature(new List<K_Field> { KF("DLMC", esriFieldTypeString, DBNull.Value), KF("AREA", esriFieldTypeString, "7") }));
            IFeature skipped = fc.GetFeature(4);
            Assert.Equal(DBNull.Value, V(skipped, "DLMC"));
            Assert.Equal(DBNull.Value, V(skipped, "AREA"));
            IFeatureClassAPI other = api.CreateFeatureClass("Other", Sr(), esriGeometryPolygon);
            other.AddField("DLMC", esriFieldTypeString, "");
            other.AddField("AREA", esriFieldTypeInteger, "");
            other.AddFeature(new List<K_Field> { KF("SHAPE", esriFieldTypeGeometry, Square(0, 0, 10)), KF("DLMC", esriFieldTypeString, "林地"), KF("AREA", esriFieldTypeInteger, 9) });
            IFeature source = other.GetFeature(1);
            // DLMC carries over from Other, but Other's integer AREA does not reach the double
            // AREA here and stays DBNull. The shape is a 10 × 10 square, so its area is 100.
            Assert.True(fc.AddFeature(source));
            IFeature copied = fc.GetFeature(5);
            Assert.Equal(("林地", (object)DBNull.Value), (V(copied, "DLMC"), V(copied, "AREA")));
            Assert.Equal(100, Area(copied.Shape), 6);
            IFeature stored = fc.AddFeatureAndReturn(source);
            // A second copy of the same source gets the next OID.
            Assert.Equal(6, stored.OID);
            Assert.Equal("林地", V(fc.GetFeature(6), "DLMC"));
        }

        [Fact]
        public void QueryFeatures_GetFeature_GetFields()
        {
            IFeatureClassAPI fc = Parcels();
            // Only OID 2 is 水田 with AREA 20 > 10.
            Assert.Equal(new[] { 2 }, Oids(fc.QueryFeatures(GeoDBAPI.CreateQueryFilter("DLMC = '水田' AND AREA > 10"))));
            Assert.Equal(new[] { 1, 2, 3 }, Oids(fc.QueryFeatures(null)));
            // A blank where clause yields no filter at all; a null filter queries everything, as
            // the line above shows.
            Assert.Null(GeoDBAPI.CreateQueryFilter(" "));
            Assert.Equal("旱地", V(fc.GetFeature(3), "DLMC"));
            // Fields come back in creation order, which puts DLMC at index 2.
            Assert.Equal(new[] { ("OBJECTID", esriFieldTypeOID), ("SHAPE", esriFieldTypeGeometry), ("DLMC", esriFieldTypeString), ("AREA", esriFieldTypeDouble) },
                fc.GetFields().Select(f => (f.Name, f.Type)));
            Assert.Equal("地类名称", fc.GetFields()[2].AliasName);
        }

        [Fact]
        public void SpatialFilters_IntersectsCutAndRelation()
        {
            IFeatureClassAPI fc = Parcels();
            // The 50..150 square overlaps parcels 1 and 2 by 50 × 100 = 5000 each. With true, the
            // results are clipped to that overlap.
            ISpatialFilter overlap = GeoDBAPI.CreateSpatialFilter(Square(50, 0, 100), esriSpatialRelIntersects, null);
            Assert.Equal(new[] { 1, 2 }, Oids(fc.SpatialFilterQueryFeatures(overlap)));
            Assert.All(fc.SpatialFilterQueryFeatures(overlap, true), f => Assert.Equal(5000, Area(f.Shape), 6));
            // The 250..350 square reaches parcel 3 only, and the where clause must still hold.
            Assert.Equal(new[] { 3 }, Oids(fc.SpatialFilterQueryFeatures(GeoDBAPI.CreateSpatialFilter(Square(250, 0, 100), esriSpatialRelIntersects, "DLMC = '旱地'"))));
            // A Relation filter with an empty relation string is rejected.
            Assert.Equal("创建空间过滤器失败！", Assert.Throws<Exception>(() => GeoDBAPI.CreateSpatialFilter(Square(0, 0, 1), esriSpatialRelRelation, "")).Message);
            // This square only touches parcel 2 at x = 200 and parcel 3 at x = 300.
            IGeometry touching = Square(200, 0, 100);
            Assert.Equal(new[] { 2, 3 }, Oids(fc.SpatialFilterQueryFeatures(GeoDBAPI.CreateSpatialFilter(touching, esriSpatialRelIntersects, ""))));
            // Intersects counts boundary contact, while DE-9IM "T********" requires the interiors
            // to meet, so a touching square finds nothing.
            Assert.Empty(fc.SpatialFilterQueryFeatures(GeoDBAPI.CreateSpatialFilter(touching, esriSpatialRelRelation, "", "T********")));
            // The 190..210 square enters parcel 2's interior by 10 and meets nothing else.
            Assert.Equal(new[] { 2 }, Oids(fc.SpatialFilterQueryFeatures(GeoDBAPI.CreateSpatialFilter(Square(190, 0, 20), esriSpatialRelRelation, "", "T********"))));
        }

        [Fact]
        public void QueryFeaturesToDataTable_ColumnsSubFieldsAndTrim()
        {
            IFeatureClassAPI fc = Parcels();
            Add(fc, Square(500, 0, 10), "  园地 ", 1.0);
            // SHAPE is left out of the table, and strings are trimmed by default.
            Assert.Equal(4, fc.QueryFeaturesToDataTable(null, 0, out DataTable all));
            Assert.Equal(new[] { ("OBJECTID", typeof(int)), ("DLMC", typeof(string)), ("AREA", typeof(double)) }, all.Columns.Cast<DataColumn>().Select(c => (c.ColumnName, c.DataType)));
            Assert.Equal("园地", all.Rows[3]["DLMC"]);
            IQueryFilter filter = GeoDBAPI.CreateQueryFilter("DLMC <> '旱地'");
            filter.SubFields = "DLMC";
            // With trim false the padding stays, and SubFields narrows the columns to DLMC. Rows
            // 1, 2 and 4 pass the filter.
            Assert.Equal(3, fc.QueryFeaturesToDataTable(filter, 0, out DataTable some, false));
            Assert.Equal(new[] { "DLMC" }, some.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("  园地 ", some.Rows[2]["DLMC"]);
        }

        [Fact]
        public void UpdateFeature_DelFeatures()
        {
            IFeatureClassAPI fc = Parcels();
            IFeature f = fc.GetFeature(1);
            f.set_Value(f.Fields.FindField("DLMC"), "旱地");
            f.Shape = Square(0, 0, 50);
            Assert.True(fc.UpdateFeature(f));
            Assert.Equal("旱地", V(fc.GetFeature(1), "DLMC"));
            Assert.Equal(2500, Area(fc.GetFeature(1).Shape), 6);
            // A feature from another class is refused, and so is null.
            Assert.False(fc.UpdateFeature(Parcels("Other").GetFeature(1)));
            Assert.False(fc.UpdateFeature(null));
            Assert.True(fc.DelFeatures(1));
            Assert.Equal(new[] { 2, 3 }, Oids(fc.QueryFeatures(null)));
            // A deleted OID can no longer be fetched.
            Assert.ThrowsAny<Exception>(() => fc.GetFeature(1));
        }

        [Fact]
        public void Schema_AddDeleteFieldRenameIndexClose()
        {
            IFeatureClassAPI fc = Parcels();
            int count = fc.FeatureClass.Fields.FieldCount;
            Assert.True(fc.AddField(new FieldClass { Name_2 = "BZ", Type_2 = esriFieldTypeString }));
            // A second field named BZ is ignored yet still reported as true, so the field count
            // grows by one only.
            Assert.True(fc.AddField(new FieldClass { Name_2 = "BZ", Type_2 = esriFieldTypeInteger }));
            Assert.Equal(count + 1, fc.FeatureClass.Fields.FieldCount);
            // A blank field name is refused.
            Assert.False(fc.AddField(" ", esriFieldTypeString, "x"));
            Assert.True(fc.AddField("CODE", esriFieldTypeInteger, "代码"));
            Assert.Equal("代码", fc.GetFields().Single(k => k.Name == "CODE").AliasName);
            Assert.True(fc.DeleteField("BZ"));
            Assert.Equal(-1, fc.FeatureClass.FindField("BZ"));
            // Deleting an absent field still reports true.
            Assert.True(fc.DeleteField("NONE"));
            Assert.True(fc.RenameFeatureClass("DLTB2"));
            // Renaming keeps the same class object, and the old name no longer opens.
            Assert.Same(fc.FeatureClass, api.OpenFeatureClass("DLTB2").FeatureClass);
            Assert.Equal("指定的要素类不存在！", Assert.Throws<Exception>(() => api.OpenFeatureClass("DLTB")).Message);
            int indexes = fc.FeatureClass.Indexes.IndexCount;
            // The shape field already has an index, so the index count does not change.
            fc.AddIndex();
            Assert.Equal(indexes, fc.FeatureClass.Indexes.IndexCount);
            Assert.NotNull(fc.FeatureClass.Indexes.FindIndexesByFieldName(fc.FeatureClass.ShapeFieldName).Next());
            Assert.True(fc.CloseFeatureClass());
        }

        [Fact]
        public void FcToFc_MatchesByNameOrAlias_CutsToSpatialFilter()
        {
            IFeatureClassAPI source = Parcels();
            IFeatureClassAPI target = api.CreateFeatureClass("Target", Sr(), esriGeometryPolygon);
            target.AddField("MC", esriFieldTypeString, "地类名称");
            target.AddField("AREA", esriFieldTypeDouble, "");
            // MC is matched to DLMC through the shared alias 地类名称, and AREA is matched by name.
            Assert.True(source.FcToFc(target.FeatureClass, null, false));
            Assert.Equal(new[] { "旱地", "水田", "水田" }, target.QueryFeatures(null).Select(f => (string)V(f, "MC")).OrderBy(s => s));
            // OID 3 comes from parcel 3, with AREA 30.
            Assert.Equal(30.0, V(target.GetFeature(3), "AREA"));
            IFeatureClassAPI cut = api.CreateFeatureClass("Cut", Sr(), esriGeometryPolygon);
            // This is the same 50..150 filter as above with clipping on, so it gives two pieces of
            // 5000 each.
            Assert.True(source.FcToFc(cut.FeatureClass, GeoDBAPI.CreateSpatialFilter(Square(50, 0, 100), esriSpatialRelIntersects, null), true));
            Assert.Equal(2, cut.QueryFeatures(null).Count);
            Assert.All(cut.QueryFeatures(null), f => Assert.Equal(5000, Area(f.Shape), 6));
        }

        [Fact]
        public void TableAPI_AddRowsGetDataDelRow()
        {
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldTypeOID });
            fields.AddField(new FieldClass { Name_2 = "NAME", Type_2 = esriFieldTypeString, Length_2 = 20 });
            fields.AddField(new FieldClass { Name_2 = "NUM", Type_2 = esriFieldTypeInteger });
            api.CreateTable("T", fields);
            ITableAPI table = api.OpenTable("T");
            // The unknown key NONE is ignored rather than failing the add.
            Assert.Equal(1, table.AddRow(new Dictionary<string, object> { { "NAME", "a" }, { "NUM", 1 }, { "NONE", 0 } }));
            var rows = new DataTable();
            rows.Columns.Add("NAME");
            rows.Columns.Add("NUM", typeof(int));
            rows.Columns.Add("EXTRA");
            rows.Rows.Add("b", 2, "x");
            rows.Rows.Add("c", 3, "y");
            // EXTRA has no matching field and is skipped; both rows are still added.
            Assert.Equal(2, table.AddRows(rows));
            DataTable data = table.GetData("NUM > 1");
            Assert.Equal(new[] { "OBJECTID", "NAME", "NUM" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "b", "c" }, data.Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
            Assert.True(table.DelRow(1));
            // Deleting an absent OID reports false.
            Assert.False(table.DelRow(99));
            Assert.Equal(new[] { 2, 3 }, table.GetData(null).Rows.Cast<DataRow>().Select(r => (int)r["OBJECTID"]));
            table.CloseTable();
            Assert.Equal("指定的表不存在！", Assert.Throws<Exception>(() => api.OpenTable("None")).Message);
        }

        [Fact]
        public void FieldMappingList_GetIndexOfByName()
        {
            IFeatureClassAPI source = Parcels();
            IFeatureClassAPI target = api.CreateFeatureClass("Target", Sr(), esriGeometryPolygon);
            target.AddField("MC", esriFieldTypeString, "");
            var mappings = new List<FieldMapping> { new FieldMapping("DLMC", "MC"), new FieldMapping("NONE", "AREA") };
            new FieldMappingList(source.FeatureClass, target.FeatureClass, mappings).GetIndexOfByName();
            // DLMC is source field 2, after OBJECTID and SHAPE; MC is target field 2 in the same
            // way.
            Assert.Equal((2, 2), (mappings[0].IndexSourceField, mappings[0].IndexTargetField));
            // NONE is not in the source, and the target has no AREA, so both indexes stay -1.
            Assert.Equal((-1, -1), (mappings[1].IndexSourceField, mappings[1].IndexTargetField));
        }

        [Fact]
        public void FeatureToLine_FeatureCopy_MergeFeature()
        {
            IFeatureClassAPI fc = Parcels();
            IFeature first = fc.GetFeature(1), second = fc.GetFeature(2);
            List<IGeometry> lines = FeatureAPI.FeatureToLine(first);
            Assert.Single(lines);
            Assert.Equal(400, ((IPolyline)lines[0]).Length, 6);
            // The listed fields are the ones left out: DLMC comes back null, while AREA keeps 5.
            IFeature copy = FeatureAPI.FeatureCopy(first, new List<string> { "DLMC" });
            Assert.Equal((DBNull.Value, (object)5.0), (V(copy, "DLMC"), V(copy, "AREA")));
            // A single feature is returned as the same instance.
            Assert.Same(first, FeatureAPI.MergeFeature(new List<IFeature> { first }));
            IFeature merged = FeatureAPI.MergeFeature(new List<IFeature> { first, second });
            Assert.Equal(20000, Area(merged.Shape), 6);
            // Attributes come from the first feature, so AREA is 5, not 20.
            Assert.Equal(5.0, V(merged, "AREA"));
            // An empty list gives null.
            Assert.Null(FeatureAPI.MergeFeature(new List<IFeature>()));
        }

        [Fact]
        public void SplitFeature_ByLine()
        {
            IFeatureClassAPI fc = Parcels();
            IFeature first = fc.GetFeature(1), third = fc.GetFeature(3);
            // The vertical line at x = 50 crosses square 1 fully; parcel 3, at 300..400, is out of
            // reach.
            IPolyline cutter = Line((50, -10), (50, 110));
            List<IFeature> parts = FeatureAPI.SplitFeature(first, cutter);
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => { Assert.Equal(5000, Area(p.Shape), 6); Assert.Equal("水田", V(p, "DLMC")); });
            // A feature the line does not cut comes back alone and unchanged.
            Assert.Equal(new[] { third }, FeatureAPI.SplitFeature(third, cutter));
            // all holds the two halves plus parcel 3, while splited lists only the features that
            // were cut.
            List<IFeature> all = FeatureAPI.SplitFeature(new List<IFeature> { first, third }, cutter, out List<IFeature> splited);
            Assert.Equal(3, all.Count);
            Assert.Equal(new[] { first }, splited);
        }

        [Fact]
        public void SplitMultipartFeature_PolygonsAndPolylines()
        {
            IFeatureClassAPI fc = Parcels();
            // Two disjoint 10 × 10 squares are stored as one feature, OID 4.
            Add(fc, FeatureAPI.Union(Square(600, 0, 10), Square(700, 0, 10)), "坑塘", 2.0);
            FeatureAPI.SplitMultipartFeature(new List<IFeature> { fc.GetFeature(4) });
            List<IFeature> ponds = fc.QueryFeatures(GeoDBAPI.CreateQueryFilter("DLMC = '坑塘'"));
            Assert.Equal(2, ponds.Count);
            Assert.All(ponds, p => { Assert.Equal(100, Area(p.Shape), 6); Assert.Equal(2.0, V(p, "AREA")); });
            IFeatureClassAPI roads = api.CreateFeatureClass("XZDW", Sr(), esriGeometryPolyline);
            roads.AddField("DLMC", esriFieldTypeString, "");
            roads.AddFeature(new List<K_Field> { KF("SHAPE", esriFieldTypeGeometry, FeatureAPI.Union(Line((0, 0), (10, 0)), Line((0, 50), (20, 50)))), KF("DLMC", esriFieldTypeString, "公路") });
            FeatureAPI.SplitMultipartFeature(new List<IFeature> { roads.GetFeature(1) });
            // The parts are 10 and 20 long, and each keeps DLMC.
            Assert.Equal(new[] { 10.0, 20.0 }, roads.QueryFeatures(null).Select(f => Math.Round(((IPolyline)f.Shape).Length, 6)).OrderBy(l => l));
            Assert.All(roads.QueryFeatures(null), f => Assert.Equal("公路", V(f, "DLMC")));
        }

        [Fact]
        public void GeometryOperations_FromEnumeratorUnionAndBoundaries()
        {
            IFeatureClassAPI fc = Parcels();
            IGeometry bag = GeometryOperations.CreateGeometryFromEnumerator(fc.FeatureClass, GeoDBAPI.CreateQueryFilter("DLMC = '水田'"));
            Assert.Equal(2, ((IGeometryCollection)bag).GeometryCount);
            List<IFeature> paddies = fc.QueryFeatures(GeoDBAPI.CreateQueryFilter("DLMC = '水田'"));
            Assert.Equal(20000, Area(GeometryOperations.GetFeatureUnionZoom(paddies)), 6);
            IGeometry outline = GeometryOperations.GetFeatureBoundary(paddies[0], 1);
            // The range fits a band about 2 wide along the 400-long outline: 2 × 400 = 800.
            Assert.InRange(Area(outline), 790, 810);
            IGeometry outlines = GeometryOperations.GetFeatureBoundaryUnionZoom(paddies, 1);
            Assert.InRange(Area(outlines), Area(outline) + 500, 2 * Area(outline) - 100); // the shared edge is covered once
            IFeatureClassAPI roads = api.CreateFeatureClass("XZDW", Sr(), esriGeometryPolyline);
            roads.AddFeature(new List<K_Field> { KF("SHAPE", esriFieldTypeGeometry, Line((0, 0), (10, 0))) });
            // A polyline gives null, and one polyline in the list makes the whole union null.
            Assert.Null(GeometryOperations.GetFeatureBoundary(roads.GetFeature(1), 1));
            Assert.Null(GeometryOperations.GetFeatureBoundaryUnionZoom(new List<IFeature> { paddies[0], roads.GetFeature(1) }, 1));
        }

        [Fact]
        public void EditSessions_GeoDBAPI_KeepOrDropEdits()
        {
            IFeatureClassAPI fc = Parcels();
            var fws = (IFeatureWorkspace)api.CurrentWorkspace;
            Assert.False(GeoDBAPI.IsBeingEdited(fws));
            Assert.True(GeoDBAPI.StartEditing(fws));
            Assert.True(GeoDBAPI.IsBeingEdited(fws));
            Assert.False(GeoDBAPI.HasEdits(fws));
            Assert.True(GeoDBAPI.StartEditOperation(fws));
            Add(fc, Square(800, 0, 10), "林地", 1.0);
            Assert.True(GeoDBAPI.StopEditOperation(fws));
            Assert.True(GeoDBAPI.HasEdits(fws));
            // Stopping with false discards the added feature, leaving 3.
            Assert.True(GeoDBAPI.StopEditing(fws, false));
            Assert.False(GeoDBAPI.IsBeingEdited(fws));
            Assert.Equal(3, fc.QueryFeatures(null).Count);
            GeoDBAPI.StartEditOperation(fws);
            fc.DelFeatures(1);
            // Aborting the operation undoes the delete.
            Assert.True(GeoDBAPI.AbortEditOperation(fws));
            Assert.Equal(new[] { 1, 2, 3 }, Oids(fc.QueryFeatures(null)));
            GeoDBAPI.StartEditOperation(fws);
            fc.DelFeatures(1);
            GeoDBAPI.StopEditOperation(fws);
            // Stopping with true saves, so OID 1 stays deleted and no edits remain pending.
            GeoDBAPI.StopEditing(fws, true);
            Assert.Equal(new[] { 2, 3 }, Oids(fc.QueryFeatures(null)));
            Assert.False(GeoDBAPI.HasEdits(fws));
        }

        [Fact]
        public void EditSessions_WorkspaceFactoryBeginEndEdit()
        {
            IFeatureClassAPI fc = Parcels();
            var ds = (IDataset)fc.FeatureClass;
            Assert.True(WorkspaceFactory.BeginEdit(ds));
            Add(fc, Square(800, 0, 10), "林地", 1.0);
            // Ending with false discards the feature; the default EndEdit below saves it.
            Assert.True(WorkspaceFactory.EndEdit(ds, false));
            Assert.Equal(3, fc.QueryFeatures(null).Count);
            Assert.True(WorkspaceFactory.BeginEdit(ds));
            Add(fc, Square(800, 0, 10), "林地", 1.0);
            Assert.True(WorkspaceFactory.EndEdit(ds));
            Assert.Equal(4, fc.QueryFeatures(null).Count);
            // The session is closed now, yet a further EndEdit still reports true.
            Assert.False(GeoDBAPI.IsBeingEdited((IFeatureWorkspace)ds.Workspace));
            Assert.True(WorkspaceFactory.EndEdit(ds, true));
        }
    }
}
