using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using NPOI.HSSF.UserModel;
using TALDAVEL.Framework.AE.Enum;
using TALDAVEL.Framework.AE.GPHelper;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // [E2] conversion and data-management tools through GeoprocessorHelper.
    public class ConversionToolsTests
    {
        /// <summary>
        /// Every test shape is placed relative to these offsets, so small local coordinates become
        /// values near the 39500000 false easting of Zone39Prj.
        /// </summary>
        const double X0 = 39500000, Y0 = 3300000;
        const string Zone39Prj = "PROJCS[\"CGCS2000_3_Degree_GK_Zone_39\",GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",39500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes into its own fresh folder
        /// and the fixed class names below never collide.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gp2_" + Guid.NewGuid().ToString("N"))).FullName;

        // ---- fixture: classes made through src/ ----
        string Gdb(string name = "in")
        {
            string p = Path.Combine(dir, name + ".gdb");
            // The database is created only on first use, so repeated Gdb("out") calls within one
            // test return the same database.
            if (!Directory.Exists(p)) GeoDBAPI.CreateLocalWorkspace(p);
            return p;
        }

        IFeatureClass NewClass(string name, esriGeometryType type, int wkid, params (IGeometry shape, string dlmc)[] rows)
        {
            // Classes always go into the default "in" database; output databases come from Gdb
            // with another name.
            IFeatureClassAPI fc = new WorkspaceAPI(Gdb(), WorkspaceTypeEnum.GDBFile).CreateFeatureClass(name, GeoDBAPI.CreteSpatialReference(wkid), type);
            fc.AddField("DLMC", esriFieldType.esriFieldTypeString, "地类名称");
            foreach (var r in rows)
                fc.AddFeature(new List<K_Field> {
                    new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = r.shape },
                    new K_Field { Name = "DLMC", Type = esriFieldType.esriFieldTypeString, Value = r.dlmc } });
            return fc.FeatureClass;
        }

        // A and B share an edge, C stands apart.
        IFeatureClass Parcels(string name = "parcels") => NewClass(name, esriGeometryType.esriGeometryPolygon, 4527,
            (Square(0, 0, 100), "水田"), (Square(100, 0, 100), "旱地"), (Square(300, 0, 100), "林地"));

        string PathOf(string name) => Path.Combine(Gdb(), name);

        /// <summary>
        /// xy holds x, y pairs relative to X0/Y0. An odd count throws on the missing y.
        /// </summary>
        static IGeometry Shape(IPointCollection pc, double[] xy)
        {
            for (int i = 0; i < xy.Length; i += 2) pc.AddPoint(new PointClass { X = X0 + xy[i], Y = Y0 + xy[i + 1] });
            return (IGeometry)pc;
        }
        static IGeometry Poly(params double[] xy) => Shape(new PolygonClass(), xy);
        static IGeometry Line(params double[] xy) => Shape(new PolylineClass(), xy);
        /// <summary>
        /// Corners run clockwise from the lower left, the exterior-ring order. An s-by-s square has
        /// area s², so 100 gives 10000.
        /// </summary>
        static IGeometry Square(double x, double y, double s) => Poly(x, y, x, y + s, x + s, y + s, x + s, y);

        static IFeatureClass Open(string ws, string name, WorkspaceTypeEnum type = WorkspaceTypeEnum.GDBFile)
            => new WorkspaceAPI(ws, type).OpenFeatureClass(name).FeatureClass;
        static List<IFeature> All(IFeatureClass fc) => new FeatureClassAPI(fc).QueryFeatures(null);
        static object Val(IRow row, string field) => row.get_Value(row.Fields.FindField(field));
        static double Length(IEnumerable<IFeature> fs) => fs.Sum(f => ((IPolyline)f.Shape).Length);
        static IPoint Pt(IFeature f) => (IPoint)f.Shape;

        // ---- FeatureClassToFeatureClass ----
        [Fact]
        public void FeatureClassToFeatureClass_PathWithWhereClause_CopiesMatchingIntoGdb()
        {
            Parcels();
            // Only 水田 matches, so one 100 × 100 square with area 10000 is copied.
            GeoprocessorHelper.FeatureClassToFeatureClass(PathOf("parcels"), Gdb("out"), "paddy", "DLMC = '水田'");
            var copied = All(Open(Gdb("out"), "paddy"));
            Assert.Equal("水田", Val(Assert.Single(copied), "DLMC"));
            Assert.Equal(10000, ((IArea)copied[0].Shape).Area, 3);
        }

        [Fact]
        public void FeatureClassToFeatureClass_ParamFormWithLayer_LandsInFeatureDataset()
        {
            IFeatureClass src = Parcels();
            string gdb = Gdb("out");
            ((IFeatureWorkspace)new WorkspaceAPI(gdb, WorkspaceTypeEnum.GDBFile).CurrentWorkspace).CreateFeatureDataset("ds", GeoDBAPI.CreteSpatialReference(4527));
            // The where clause drops the 林地 parcel, leaving 2 of 3. The output path names the
            // feature dataset created just above.
            var p = new GPParamClass { OutFeatureClassPath = Path.Combine(gdb, "ds"), FcName = "copy", Where_clause = "DLMC <> '林地'", IsGetOutPutFeature = true };
            p.FirstFeatureLayer2 = new FeatureLayerClass { FeatureClass = src };
            IFeatureLayer layer = null;
            GeoprocessorHelper.FeatureClassToFeatureClass(p, ref layer);
            Assert.Equal(2, All(layer.FeatureClass).Count);
            Assert.Equal("ds", layer.FeatureClass.FeatureDataset.Name);
            Assert.Equal(2, All(Open(gdb, "copy")).Count);
        }

        [Fact]
        public void FeatureClassToFeatureClass2_ClassIntoFolder_ReturnsShapefileLayer()
        {
            // A plain folder as the output workspace yields a shapefile, which is reopened below
            // through a shapefile workspace.
            IFeatureLayer layer = GeoprocessorHelper.FeatureClassToFeatureClass2(Parcels(), dir, "parcels_shp");
            Assert.Equal(3, All(layer.FeatureClass).Count);
            Assert.Equal(3, All(Open(dir, "parcels_shp", WorkspaceTypeEnum.ShapeFile)).Count);
        }

        // ---- workspace copies with outputCoordinateSystem ----
        [Fact]
        public void FeatureClassToGeodatabase_EachInputUnderItsName_ProjectedToWkid()
        {
            // This point is 117.5E 30N in wkid 4490.
            NewClass("pts", esriGeometryType.esriGeometryPoint, 4490, (new PointClass { X = 117.5, Y = 30 }, "a"));
            NewClass("pts2", esriGeometryType.esriGeometryPoint, 4490, (new PointClass { X = 117, Y = 30 }, "b"));
            GeoprocessorHelper.FeatureClassToGeodatabase(new List<string> { PathOf("pts"), PathOf("pts2") }, Gdb("out"), "4527");
            IFeatureClass pts = Open(Gdb("out"), "pts");
            Assert.Equal(4527, ((IGeoDataset)pts).SpatialReference.FactoryCode);
            IPoint p = Pt(All(pts)[0]);
            // These are the same expected values as in the Zone39Prj test, whose central meridian
            // is 117 and false easting is 39500000.
            Assert.Equal(39548243.45, p.X, 0.01);
            Assert.Equal(3320218.65, p.Y, 0.01);
            // pts2 lies on longitude 117, the central meridian, so its X is the false easting
            // alone.
            Assert.Equal(39500000, Pt(All(Open(Gdb("out"), "pts2"))[0]).X, 3);
        }

        [Fact]
        public void FeatureClassToSHPfile_InputsIntoFolder_WithPrjText()
        {
            Parcels();
            NewClass("pts", esriGeometryType.esriGeometryPoint, 4490, (new PointClass { X = 117.5, Y = 30 }, "a"));
            string folder = Directory.CreateDirectory(Path.Combine(dir, "shp")).FullName;
            // The projection is passed as WKT text rather than a wkid. The name inside that text
            // is checked below.
            GeoprocessorHelper.FeatureClassToSHPfile(new List<string> { PathOf("parcels"), PathOf("pts") }, folder, Zone39Prj);
            Assert.Equal(3, All(Open(folder, "parcels", WorkspaceTypeEnum.ShapeFile)).Count);
            IFeatureClass pts = Open(folder, "pts", WorkspaceTypeEnum.ShapeFile);
            Assert.Equal("CGCS2000_3_Degree_GK_Zone_39", ((IGeoDataset)pts).SpatialReference.Name);
            Assert.Equal(39548243.45, Pt(All(pts)[0]).X, 0.01);
        }

        [Fact]
        public void TableToGeodatabase_CopiesTableRows()
        {
            IFieldsEdit fields = new FieldsClass();
            IFieldEdit oid = new FieldClass(); oid.Name_2 = "OBJECTID"; oid.Type_2 = esriFieldType.esriFieldTypeOID; fields.AddField(oid);
            IFieldEdit name = new FieldClass(); name.Name_2 = "QLR"; name.Type_2 = esriFieldType.esriFieldTypeString; fields.AddField(name);
            ITableAPI table = new WorkspaceAPI(Gdb(), WorkspaceTypeEnum.GDBFile).CreateTable("owners", (IFields)fields);
            table.AddRow(new Dictionary<string, object> { { "QLR", "张三" } });
            table.AddRow(new Dictionary<string, object> { { "QLR", "李四" } });
            GeoprocessorHelper.TableToGeodatabase(new List<string> { PathOf("owners") }, Gdb("out"));
            var rows = new WorkspaceAPI(Gdb("out"), WorkspaceTypeEnum.GDBFile).OpenTable("owners").GetData("QLR = '李四'");
            Assert.Equal(1, rows.Rows.Count);
        }

        [Fact]
        public void TableToExcel_OneWorkbookPerInput_HeaderAndRows()
        {
            Parcels(); Parcels("parcels2");
            GeoprocessorHelper.TableToExcel(new List<string> { PathOf("parcels"), PathOf("parcels2") }, dir);
            using (var fs = File.OpenRead(Path.Combine(dir, "parcels_Excel.xls")))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                // LastRowNum is zero-based: header row 0 plus the three parcel rows gives 3.
                Assert.Equal(3, sheet.LastRowNum);
                // The position of the DLMC column is looked up from the header rather than
                // assumed.
                var header = Enumerable.Range(0, sheet.GetRow(0).LastCellNum).Select(i => sheet.GetRow(0).GetCell(i).StringCellValue).ToList();
                int dlmc = header.IndexOf("DLMC");
                Assert.True(dlmc >= 0);
                Assert.Equal("水田", sheet.GetRow(1).GetCell(dlmc).StringCellValue);
            }
            // Each input gets its own workbook, named "<class>_Excel.xls".
            Assert.True(File.Exists(Path.Combine(dir, "parcels2_Excel.xls")));
        }

        // ---- coverage and QuickExport: workspaces at the output path ----
        [Fact]
        public void FeatureClassToCoverage_WritesWorkspace_FailureThrowsMessages()
        {
            Parcels();
            string cov = Path.Combine(dir, "cov");
            GeoprocessorHelper.FeatureClassToCoverage(PathOf("parcels"), cov);
            // The output folder is read back through a shapefile workspace.
            Assert.Equal(3, All(Open(cov, "parcels", WorkspaceTypeEnum.ShapeFile)).Count);
            // A missing input must surface as an exception that names that input.
            var ex = Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.FeatureClassToCoverage(PathOf("nothere"), Path.Combine(dir, "cov2")));
            Assert.Contains("nothere", ex.Message);
            Assert.DoesNotContain("$", ex.Message);
        }

        [Fact]
        public void ExportData_QuickExport_WritesWorkspace_FailureThrows()
        {
            IFeatureClass fc = Parcels();
            string outWs = Path.Combine(dir, "export");
            GeoprocessorHelper.ExportData(fc, outWs, "SHAPEFILE");
            Assert.Equal(3, All(Open(outWs, "parcels", WorkspaceTypeEnum.ShapeFile)).Count);
            var ex = Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.ExportData(PathOf("nothere"), outWs, "SHAPEFILE"));
            Assert.Contains("nothere", ex.Message);
        }

        // ---- Project, FeatureToPoint, AddXY ----
        [Fact]
        public void ProjectGP_Cgcs2000ToGaussZone39()
        {
            NewClass("pts", esriGeometryType.esriGeometryPoint, 4490, (new PointClass { X = 117.5, Y = 30 }, "a"));
            // The class holds 4490 data, so 4527 is passed first as the target and 4490 as the
            // source.
            GeoprocessorHelper.ProjectGP(new Geoprocessor(), PathOf("pts"), PathOf("pts_39"), GeoDBAPI.CreteSpatialReference(4527), GeoDBAPI.CreteSpatialReference(4490));
            IPoint p = Pt(All(Open(Gdb(), "pts_39"))[0]);
            Assert.Equal(39548243.45, p.X, 0.01);
            Assert.Equal(3320218.65, p.Y, 0.01);
        }

        [Fact]
        public void FeatureToPointGP_CentroidOrInside_ThroughExecuteAsync()
        {
            // The L is made of two bars: 0..2 × 0..10 (area 20) and 2..10 × 0..2 (area 16), for a
            // total of 36.
            IFeatureClass l = NewClass("lshape", esriGeometryType.esriGeometryPolygon, 4527, (Poly(0, 0, 0, 10, 2, 10, 2, 2, 10, 2, 10, 0), "L"));
            // Issue [J] 12: the message notifications of the asynchronous run do not stop it.
            Assert.True(Task.Run(() => GeoprocessorHelper.FeatureToPointGP(new Geoprocessor(), PathOf("lshape"), PathOf("centroid"))).Wait(60000));
            GeoprocessorHelper.FeatureToPointGP(new Geoprocessor(), l, PathOf("inside"), "INSIDE");
            IPoint c = Pt(Assert.Single(All(Open(Gdb(), "centroid"))));
            // Centroid x = (20·1 + 16·6)/36 = 116/36 ≈ 3.22, and y = (20·5 + 16·1)/36 gives the
            // same value. That point lies outside the L, so the INSIDE run must yield a different
            // point.
            Assert.Equal(X0 + 116.0 / 36, c.X, 6);
            Assert.Equal(Y0 + 116.0 / 36, c.Y, 6);
            IFeature inside = Assert.Single(All(Open(Gdb(), "inside")));
            Assert.Equal("L", Val(inside, "DLMC"));
            // The INSIDE point keeps the polygon's attributes and must fall within the polygon,
            // unlike the centroid above.
            Assert.True(((IRelationalOperator)All(l)[0].Shape).Contains(inside.Shape));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AddXYCoordinates_FillsPointXY_BothWays(bool async)
        {
            IFeatureClass pts = NewClass("pts", esriGeometryType.esriGeometryPoint, 4527, (new PointClass { X = X0, Y = Y0 }, "a"));
            // The test runs once with async true and once with false. Both runs must leave the
            // fields filled by the time the call returns.
            GeoprocessorHelper.AddXYCoordinates(new Geoprocessor(), pts, async);
            IFeature f = All(pts)[0];
            Assert.Equal(X0, Convert.ToDouble(Val(f, "POINT_X")), 6);
            Assert.Equal(Y0, Convert.ToDouble(Val(f, "POINT_Y")), 6);
        }

        // ---- lines ----
        [Fact]
        public void FeatureToLine_ListWithAttributes()
        {
            Parcels();
            // PreserveAttributes is passed as a string, not a bool.
            var p = new GPParamClass { ListInFeatureClassPath = new List<string> { PathOf("parcels") }, OutFeatureClassPath = PathOf("lines"), PreserveAttributes = "true", IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.FeatureToLine(p, ref layer);
            var lines = All(layer.FeatureClass);
            // Each square outline is 400 long, and 3 × 400 = 1200, so the edge shared by A and B
            // is kept once for each parcel here.
            Assert.Equal(400, Length(lines.Where(f => "水田".Equals(Val(f, "DLMC")))), 6);
            Assert.Equal(1200, Length(lines), 6);
        }

        [Fact]
        public void PolygonToLine_SharedEdgeOnce()
        {
            IFeatureClass parcels = Parcels();
            var p = new GPParamClass { FirstFeatureClassPath = PathOf("parcels"), OutFeatureClassPath = PathOf("outline"), IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.PolygonToLine(p, ref layer);
            var lines = All(layer.FeatureClass);
            // 1100 = 1200 − 100, so the shared 100-long edge appears only once.
            Assert.Equal(1100, Length(lines), 6);
            // That single line is the shared edge, the only line with a parcel on both sides.
            Assert.Single(lines, f => Convert.ToInt32(Val(f, "LEFT_FID")) >= 0 && Convert.ToInt32(Val(f, "RIGHT_FID")) >= 0);
            // Issue [I] 2: LEFT_FID is the parcel left of each line's direction, -1 where none is.
            foreach (IFeature line in lines)
            {
                IPoint a = ((IPointCollection)line.Shape).get_Point(0), b = ((IPointCollection)line.Shape).get_Point(1);
                // The midpoint of the first segment is moved by the segment rotated 90°
                // counterclockwise, (−dy, dx) divided by 100, which points left. For a 100-long
                // edge that shift is 1 unit.
                IPoint left = new PointClass { X = (a.X + b.X) / 2 - (b.Y - a.Y) / 100, Y = (a.Y + b.Y) / 2 + (b.X - a.X) / 100 };
                // The result is -1 when no parcel holds the point. Single would throw if two
                // parcels did, which the non-overlapping parcels rule out.
                int parcel = All(parcels).Where(f => ((IRelationalOperator)f.Shape).Contains(left)).Select(f => f.OID).DefaultIfEmpty(-1).Single();
                Assert.Equal(parcel, Convert.ToInt32(Val(line, "LEFT_FID")));
            }
        }

        [Fact]
        public void UnsplitLine_MergesConnectedLinesByField()
        {
            // The two "a" segments meet at x = 10 and merge into one 20-long line. "b" stays
            // apart, giving 2 lines.
            NewClass("roads", esriGeometryType.esriGeometryPolyline, 4527,
                (Line(0, 0, 10, 0), "a"), (Line(10, 0, 20, 0), "a"), (Line(20, 0, 30, 0), "b"));
            var p = new GPParamClass { FirstFeatureClassPath = PathOf("roads"), OutFeatureClassPath = PathOf("roads_u"), ListDissolveFiledName = new List<string> { "DLMC" }, IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.UnsplitLine(p, ref layer);
            var lines = All(layer.FeatureClass);
            Assert.Equal(2, lines.Count);
            Assert.Equal(20, Length(lines.Where(f => "a".Equals(Val(f, "DLMC")))), 6);
        }

        [Fact]
        public void LineTools_OwnErrorTextOrGeoprocessorMessages()
        {
            IFeatureLayer layer = null;
            // A missing output path is rejected with the helper's own text before any tool runs.
            var noOut = Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.FeatureToLine(new GPParamClass { ListInFeatureClassPath = new List<string> { "x" } }, ref layer));
            Assert.Equal("请添加输出路径", noOut.Message);
            var unsplit = Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.UnsplitLine(new GPParamClass { FirstFeatureClassPath = PathOf("x") }, ref layer));
            Assert.Equal("请添加输出路径", unsplit.Message);
            // When the tool itself fails, the geoprocessor messages naming the input pass through,
            // not the helper's wrapper text.
            var failed = Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.PolygonToLine(new GPParamClass { FirstFeatureClassPath = PathOf("nothere"), OutFeatureClassPath = PathOf("o") }, ref layer));
            Assert.Contains("nothere", failed.Message);
            Assert.DoesNotContain("面转线异常", failed.Message);
        }

        // ---- multipart, merge, append ----
        [Fact]
        public void MultipartToSinglePath_SplitsParts()
        {
            // Two disjoint 10 × 10 squares form one polygon. Each part should come out with area
            // 100 and the source DLMC.
            IGeometry two = ((ITopologicalOperator)Square(0, 0, 10)).Union(Square(20, 0, 10));
            IFeatureClass fc = NewClass("multi", esriGeometryType.esriGeometryPolygon, 4527, (two, "水田"));
            var p = new GPParamClass { OutFeatureClassPath = PathOf("single"), IsGetOutPutFeature = true };
            p.FirstFeatureLayer = new FeatureLayerClass { FeatureClass = fc };
            IFeatureLayer layer = null;
            GeoprocessorHelper.MultipartToSinglePath(p, ref layer);
            var parts = All(layer.FeatureClass);
            Assert.Equal(2, parts.Count);
            Assert.All(parts, f => Assert.Equal("水田", Val(f, "DLMC")));
            Assert.All(parts, f => Assert.Equal(100, ((IArea)f.Shape).Area, 6));
            // Issue [H] 1: a path without a layer reaches the path branch.
            p = new GPParamClass { FirstFeatureClassPath = PathOf("multi"), OutFeatureClassPath = PathOf("single2"), IsGetOutPutFeature = true };
            GeoprocessorHelper.MultipartToSinglePath(p, ref layer);
            Assert.Equal(2, All(layer.FeatureClass).Count);
        }

        [Fact]
        public void MergeAnalysis_NewClassWithAllInputs()
        {
            Parcels(); Parcels("parcels2");
            var p = new GPParamClass { ListInFeatureClassPath = new List<string> { PathOf("parcels"), PathOf("parcels2") }, OutFeatureClassPath = PathOf("merged"), IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.MergeAnalysis(p, ref layer);
            Assert.Equal(6, All(layer.FeatureClass).Count);
            // Merge leaves its inputs untouched, so the source still has 3 features.
            Assert.Equal(3, All(Open(Gdb(), "parcels")).Count);
        }

        [Fact]
        public void AppendAnalysis_IntoExistingTarget()
        {
            Parcels(); Parcels("parcels2");
            // The target is the existing parcels class, so its 3 features plus the 3 appended give
            // 6.
            var p = new GPParamClass { ListInFeatureClassPath = new List<string> { PathOf("parcels2") }, OutFeatureClassPath = PathOf("parcels"), IsGetOutPutFeature = true };
            IFeatureLayer layer = null;
            GeoprocessorHelper.AppendAnalysis(p, ref layer);
            Assert.Equal(6, All(Open(Gdb(), "parcels")).Count);
            Assert.Equal(6, All(layer.FeatureClass).Count);
        }

        // ---- repair and check ----
        IFeatureClass Broken() => NewClass("broken", esriGeometryType.esriGeometryPolygon, 4527,
            (Poly(0, 0, 10, 10, 10, 0, 0, 10), "bowtie"), (new PolygonClass(), "empty"), (Square(50, 50, 10), "ok"));

        /// <summary>
        /// The bowtie's edges cross at (5,5), forming two triangles of area 25 each, so the
        /// repaired shape has area 50. The empty polygon is the row that deleteNull removes,
        /// leaving 2 instead of 3.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 3)]
        public void RepairGeo_RepairsShapes_DeleteNullDropsEmpty(bool deleteNull, int left)
        {
            IFeatureClass fc = Broken();
            GeoprocessorHelper.RepairGeo(fc, deleteNull);
            var fs = All(fc);
            Assert.Equal(left, fs.Count);
            IGeometry bowtie = fs.First(f => "bowtie".Equals(Val(f, "DLMC"))).Shape;
            Assert.True(((ITopologicalOperator)bowtie).IsSimple);
            Assert.Equal(50, ((IArea)bowtie).Area, 6);
        }

        [Fact]
        public void CheckGeometry_TableRowPerProblem()
        {
            Broken();
            var p = new GPParamClass { ListInFeatureClassPath = new List<string> { PathOf("broken") }, OutFeatureClassPath = PathOf("check"), IsGetOutPutFeature = true };
            ITable table = null;
            GeoprocessorHelper.CheckGeometry(p, ref table);
            var rows = new TableAPI(table).GetData("");
            // Two problem rows are expected, one for the bowtie and one for the empty shape; the
            // square adds none.
            Assert.Equal(2, rows.Rows.Count);
            Assert.All(rows.Rows.Cast<System.Data.DataRow>(), r => Assert.EndsWith("broken", r["CLASS"].ToString()));
            Assert.Equal(2, new WorkspaceAPI(Gdb(), WorkspaceTypeEnum.GDBFile).OpenTable("check").GetData("").Rows.Count);
        }

        [Fact]
        public void CheckGeometry_RequiresInputsAndOutput()
        {
            ITable table = null;
            // Each message belongs to its own missing parameter: inputs in the first call, the
            // output path in the second.
            Assert.Equal("请输入要检查的图层！", Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.CheckGeometry(new GPParamClass { OutFeatureClassPath = PathOf("c") }, ref table)).Message);
            Assert.Equal("请选择输出结果路径！", Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.CheckGeometry(new GPParamClass { ListInFeatureClassPath = new List<string> { "a" } }, ref table)).Message);
        }
    }
}
