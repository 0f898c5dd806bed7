/*
 * Exercises WorkspaceAPI, WorkspaceFactory, GeoDBAPI and DataTypeEntity against file, personal,
 * shapefile, SQLite and SDE workspaces created under a per-instance temporary directory that
 * Dispose deletes. Each test builds its own workspace through P, then creates datasets, classes
 * and tables and checks names, field order, shape types, spatial references and paths. Sr supplies
 * the coordinate system for the classes, Prj is its PRJ text for the calls that take a string, and
 * Fields builds the main fields plus extra ones. The class belongs to the GDB serial collection,
 * which xUnit runs with parallelization disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.AE.Enum;
using TALDAVEL.Framework.AE.Model;
using Xunit;
using static ESRI.ArcGIS.Geodatabase.esriFieldType;
using static ESRI.ArcGIS.Geometry.esriGeometryType;
using static ESRI.ArcGIS.Geodatabase.esriDatasetType;
using static TALDAVEL.Framework.AE.Enum.WorkspaceTypeEnum;

namespace TALDAVEL.Framework.AE.Tests
{
    // Tests reading the engine editor's process-wide state (Compact) must not run beside the [D] editor tests.
    [CollectionDefinition("GDB serial", DisableParallelization = true)]
    public class GdbSerialCollection { }

    // [C1] workspaces and schema on the stand-in geodatabase.
    [Collection("GDB serial")]
    public class WorkspaceTests : IDisposable
    {
        /// <summary>
        /// Initialised once for the class; classes built from it report a false easting of
        /// 39500000.
        /// </summary>
        static readonly string Prj = PrjOf(Sr());
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ws_" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// An IOException from files still held open is swallowed so cleanup never fails a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        string P(string name) => Path.Combine(dir, name);

        static ISpatialReference Sr() => GeoDBAPI.CreteSpatialReference(4527);

        static string PrjOf(ISpatialReference sr)
        {
            ((IPRJSpatialReferenceGEN)sr).ExportSpatialReferenceToPRJ(out string prj, out int _);
            return prj;
        }

        /// <summary>
        /// Each extra field gets length 50; with esriGeometryNull no SHAPE field is produced, as
        /// the table tests show, so the same helper serves tables.
        /// </summary>
        static IFields Fields(esriGeometryType type, params (string name, esriFieldType type)[] extra)
        {
            IFieldsEdit fields = new FieldsClass();
            GeoDBAPI.CreateMainField(fields, type, Sr());
            foreach (var (n, t) in extra) fields.AddField(new FieldClass { Name_2 = n, Type_2 = t, Length_2 = 50 });
            return fields;
        }

        static string[] Names(IFields fields) => Enumerable.Range(0, fields.FieldCount).Select(i => fields.get_Field(i).Name).ToArray();

        /// <summary>
        /// DLMC is a non-nullable string with an alias and a default, AREA a nullable double with
        /// precision 2; the tests read these settings back from the created fields.
        /// </summary>
        static List<DataTypeEntity> Entities() => new List<DataTypeEntity>
        {
            new DataTypeEntity { DataName = "DLMC", FieldAliasName = "地类名称", DataType = esriFieldTypeString, Length = 60, AllowNull = false, DefaultValue = "水田" },
            new DataTypeEntity { DataName = "AREA", DataType = esriFieldTypeDouble, Length = 15, Precision = 2, AllowNull = true },
        };

        [Fact]
        public void GetWorkspaceFactory_GivesAFactoryPerType_NullForDefault()
        {
            // Every enum value gets a factory except Default, which gets null.
            foreach (WorkspaceTypeEnum t in System.Enum.GetValues(typeof(WorkspaceTypeEnum)))
                Assert.Equal(t == Default, WorkspaceFactory.GetWorkspaceFactory(t) == null);
        }

        [Fact]
        public void WorkspaceAPI_OpensEachConnectionType_MissingOrBlankLeavesNull()
        {
            GeoDBAPI.CreateLocalWorkspace(P("a.gdb"));
            GeoDBAPI.CreateLocalWorkspace(P("a.mdb"));
            // A zero-byte file is enough for the SQLite type to give a workspace.
            File.WriteAllText(P("s.sqlite"), "");
            Assert.Equal(esriWorkspaceType.esriFileDatabaseWorkspace, new WorkspaceAPI(P("a.gdb"), GDBFile).CurrentWorkspace.Type);
            Assert.Equal(esriWorkspaceType.esriLocalDatabaseWorkspace, new WorkspaceAPI(P("a.mdb"), MDBFile).CurrentWorkspace.Type);
            Assert.NotNull(new WorkspaceAPI(dir, ShapeFile).CurrentWorkspace);
            Assert.NotNull(new WorkspaceAPI(P("s.sqlite"), SQLite).CurrentWorkspace);
            // The SDE properties are later written one per line to c.sde, and opening that file
            // must return the very workspace opened from the string; the random server name ties
            // the match to this connection.
            string server = "gis" + Guid.NewGuid().ToString("N");
            string conn = "SERVER=" + server + ";INSTANCE=5151;USER=sde;PASSWORD=pw;VERSION=sde.DEFAULT";
            IWorkspace sde = new WorkspaceAPI(conn, SDEConn).CurrentWorkspace;
            Assert.Equal(esriWorkspaceType.esriRemoteDatabaseWorkspace, sde.Type);
            Assert.Equal(server, sde.ConnectionProperties.GetProperty("SERVER"));
            File.WriteAllLines(P("c.sde"), conn.Split(';'));
            Assert.Same(sde, new WorkspaceAPI(P("c.sde"), SDEFile).CurrentWorkspace);
            // Missing files and a blank path give a null workspace instead of throwing.
            Assert.Null(new WorkspaceAPI(P("none.gdb"), GDBFile).CurrentWorkspace);
            Assert.Null(new WorkspaceAPI(P("none.mdb"), MDBFile).CurrentWorkspace);
            Assert.Null(new WorkspaceAPI(" ", ShapeFile).CurrentWorkspace);
        }

        [Fact]
        public void LocalWorkspaces_CreateGetDeleteClose()
        {
            // The instance CreateLocalWorkspace returns an IWorkspace, the static GeoDBAPI one an
            // IWorkspaceAPI; both pick the type from the extension and return null for .txt.
            var api = new WorkspaceAPI();
            IWorkspace gdb = api.CreateLocalWorkspace(P("w.gdb"));
            Assert.True(Directory.Exists(P("w.gdb")));
            // Looking up the path again, by extension or through the named factory type, must
            // return the same instance.
            Assert.Same(gdb, api.GetWorkspaceByPath(P("w.gdb")));
            Assert.Same(gdb, api.GetWorkspace<FileGDBWorkspaceFactoryClass>(P("w.gdb")));
            Assert.Null(api.CreateLocalWorkspace(P("w.txt")));
            Assert.Null(GeoDBAPI.CreateLocalWorkspace(P("w.txt")));
            IWorkspaceAPI mdb = GeoDBAPI.CreateWorkspace<AccessWorkspaceFactoryClass>(P("m.mdb"));
            Assert.True(File.Exists(P("m.mdb")));
            Assert.Same(mdb.CurrentWorkspace, GeoDBAPI.GetWorkspaceByPath(P("m.mdb")).CurrentWorkspace);
            Assert.Same(mdb.CurrentWorkspace, GeoDBAPI.GetWorkspace<AccessWorkspaceFactoryClass>(P("m.mdb")).CurrentWorkspace);
            Assert.True(GeoDBAPI.DeleteLocalWorkspace(P("m.mdb")));
            Assert.False(File.Exists(P("m.mdb")));
            Assert.True(api.DeleteLocalWorkspace(P("w.gdb")));
            Assert.False(Directory.Exists(P("w.gdb")));
            // CloseWorkspace still reports true after the .mdb file has been deleted.
            Assert.True(mdb.CloseWorkspace());
        }

        [Fact]
        public void Listing_ClassesDatasetsTablesAndTopologies()
        {
            IWorkspaceAPI api = GeoDBAPI.CreateLocalWorkspace(P("l.gdb"));
            // The dataset keeps its qualified name owner.DS in the listings, yet
            // GetFeatureDatasetByName finds it by DS alone.
            IFeatureDataset ds = ((IFeatureWorkspace)api.CurrentWorkspace).CreateFeatureDataset("owner.DS", Sr());
            api.CreateFeatureClass("InDs", ds, Sr());
            api.CreateFeatureClass("Top", Sr(), esriGeometryPoint);
            api.CreateFeatureClass("Top2", Sr(), esriGeometryPoint);
            api.CreateTable("T", Fields(esriGeometryNull, ("NAME", esriFieldTypeString)));
            // No aliases are set, so each name maps to itself; classes inside the dataset are
            // listed with the top-level ones.
            Dictionary<string, string> names = api.GetFeatureClassName(esriDTFeatureClass);
            Assert.Equal("Top", names["Top"]);
            Assert.Equal("InDs", names["InDs"]);
            // Sorted because listing order is not part of the check.
            Assert.Equal(new[] { "InDs", "Top", "Top2" }, api.GetAllFeatureClass(esriDTFeatureClass).Select(f => ((IDataset)f).Name).OrderBy(n => n));
            Assert.Equal(new[] { "T" }, api.GetPropertyTable(esriDTTable).Keys);
            Assert.Equal(new[] { "owner.DS" }, api.GetDataSetAndFeatureClassName(esriDTFeatureDataset).Keys);
            // Issue [H] 2: a class whose alias is its name is added once.
            Dictionary<string, string> classes = api.GetDataSetAndFeatureClassName(esriDTFeatureClass);
            Assert.Equal("Top", classes["Top"]);
            Assert.Equal("Top2", classes["Top2"]);
            Assert.Same(ds, GeoDBAPI.GetFeatureDatasetByName(api.CurrentWorkspace, "DS"));
            Assert.Null(GeoDBAPI.GetFeatureDatasetByName(api.CurrentWorkspace, "Other"));
            Assert.False(GeoDBAPI.ExistTopology(api.CurrentWorkspace));
            Assert.False(GeoDBAPI.IsExistTopologyFeatureClass(ds));
        }

        [Fact]
        public void WorkspaceAPI_CreateFeatureClassAndTable()
        {
            IWorkspaceAPI api = GeoDBAPI.CreateLocalWorkspace(P("c.gdb"));
            IFeatureDataset ds = ((IFeatureWorkspace)api.CurrentWorkspace).CreateFeatureDataset("DS", Sr());
            // A class made in a dataset without fields gets only OBJECTID and SHAPE, with the
            // requested shape type.
            IFeatureClassAPI inDs = api.CreateFeatureClass("A", ds, Sr(), esriGeometryPolyline);
            Assert.Equal(new[] { "OBJECTID", "SHAPE" }, inDs.GetFields().Select(f => f.Name));
            Assert.Equal(esriGeometryPolyline, inDs.FeatureClass.ShapeType);
            Assert.Same(ds, inDs.FeatureClass.FeatureDataset);
            // A null dataset or spatial reference, and an empty name further down, give null
            // instead of a class.
            Assert.Null(api.CreateFeatureClass("B", (IFeatureDataset)null, Sr()));
            Assert.Null(api.CreateFeatureClass("B", ds, null));
            IFeatureClassAPI withFields = api.CreateFeatureClass("C", Sr(), Fields(esriGeometryPolygon, ("DLMC", esriFieldTypeString)));
            Assert.Equal(new[] { "OBJECTID", "SHAPE", "DLMC" }, Names(withFields.FeatureClass.Fields));
            // Null fields fall back to a polygon class.
            Assert.Equal(esriGeometryPolygon, api.CreateFeatureClass("D", Sr(), (IFields)null).FeatureClass.ShapeType);
            Assert.Equal(esriGeometryPoint, api.CreateFeatureClass("E", Sr(), esriGeometryPoint).FeatureClass.ShapeType);
            Assert.Null(api.CreateFeatureClass("", Sr(), esriGeometryPoint));
            // No SHAPE field for esriGeometryNull, so the table holds OBJECTID and NAME; OpenTable
            // returns the same ITable instance.
            ITableAPI table = api.CreateTable("T", Fields(esriGeometryNull, ("NAME", esriFieldTypeString)));
            Assert.Equal(new[] { "OBJECTID", "NAME" }, Names(table.ITable.Fields));
            Assert.Same(table.ITable, api.OpenTable("T").ITable);
        }

        [Fact]
        public void WorkspaceFactory_CreateFeatureClass_ReplacesCutsAndSkipsFields()
        {
            var fws = (IFeatureWorkspace)GeoDBAPI.CreateLocalWorkspace(P("f.gdb")).CurrentWorkspace;
            IFields Input() => Fields(esriGeometryPolyline, ("LONGFIELDNAME_A", esriFieldTypeString), ("LONGFIELDNAME_B", esriFieldTypeString),
                ("FID_X", esriFieldTypeInteger), ("SE_ANNO_CAD_DATA", esriFieldTypeBlob), ("LAST_EDITED_USER", esriFieldTypeString), ("KIND", esriFieldTypeInteger));
            var factory = new WorkspaceFactory();
            // The second call with the same name replaces the first class, so the workspace then
            // opens the new one.
            IFeatureClass old = factory.CreateFeatureClass(fws, null, Input(), "Out", GDBFile);
            IFeatureClass fc = factory.CreateFeatureClass(fws, null, Input(), "Out", GDBFile);
            Assert.NotSame(old, fc);
            Assert.Same(fc, fws.OpenFeatureClass("Out"));
            // Names longer than 10 characters are cut: LONGFIELDNAME_A becomes LONGFIELDN, and
            // LONGFIELDNAME_B, which would cut to the same name, becomes LONGFIELD1. FID_X,
            // SE_ANNO_CAD_DATA and LAST_EDITED_USER are dropped, KIND is kept and the geometry
            // field is named Shape.
            Assert.Equal(new[] { "OBJECTID", "Shape", "LONGFIELDN", "LONGFIELD1", "KIND" }, Names(fc.Fields));
            Assert.Equal(esriGeometryPolyline, fc.ShapeType);
            // The spatial reference comes from the input shape field, which Fields built with Sr.
            Assert.Equal(39500000, ((IProjectedCoordinateSystem)((IGeoDataset)fc).SpatialReference).FalseEasting);
            Assert.Null(factory.CreateFeatureClass(fws, null, null, "Out", GDBFile));
        }

        [Fact]
        public void GeoDBAPI_CreateFeatureClass_FromEntities_InWorkspaceDatasetAndShapefile()
        {
            IWorkspace ws = GeoDBAPI.CreateLocalWorkspace(P("e.gdb")).CurrentWorkspace;
            // The shape type is given as text, the coordinate system as PRJ text and 0.05 as XY
            // tolerance.
            IFeatureClass fc = GeoDBAPI.CreateFeatureClass(ws, "point", "P", Entities(), null, Prj, 0.05);
            Assert.Equal(esriGeometryPoint, fc.ShapeType);
            IField dlmc = fc.Fields.get_Field(fc.FindField("DLMC"));
            Assert.Equal(("地类名称", 60, false, (object)"水田"), (dlmc.AliasName, dlmc.Length, dlmc.IsNullable, dlmc.DefaultValue));
            IField area = fc.Fields.get_Field(fc.FindField("AREA"));
            Assert.Equal((esriFieldTypeDouble, 2, true), (area.Type, area.Precision, area.IsNullable));
            Assert.Equal(0.05, ((ISpatialReferenceTolerance)((IGeoDataset)fc).SpatialReference).XYTolerance, 9);
            Assert.Equal(39500000, ((IProjectedCoordinateSystem)((IGeoDataset)fc).SpatialReference).FalseEasting);
            // A tolerance of 0 leaves the default XY tolerance of the same coordinate system,
            // compared to 12 decimal places.
            IFeatureClass line = GeoDBAPI.CreateFeatureClass(ws, "line", "L", Entities(), null, Prj, 0);
            var defaults = (ISpatialReferenceTolerance)Sr();
            defaults.SetDefaultXYTolerance();
            Assert.Equal(defaults.XYTolerance, ((ISpatialReferenceTolerance)((IGeoDataset)line).SpatialReference).XYTolerance, 12);
            Assert.True(GeoDBAPI.ExistFeatureClass("L", ws)); // the workspace released by CreateFeatureClass stays usable
            IFeatureDataset ds = ((IFeatureWorkspace)ws).CreateFeatureDataset("DS", Sr());
            // The type text other gives a polygon class; with an empty PRJ it is created inside
            // ds.
            IFeatureClass inDs = GeoDBAPI.CreateFeatureClass(ws, "other", "G", null, null, "", 0, ds);
            Assert.Equal(esriGeometryPolygon, inDs.ShapeType);
            Assert.Same(ds, inDs.FeatureDataset);
            IFeatureClass shp = GeoDBAPI.CreateShapeFeatureClass("polygon", dir, "parcel", Entities(), Prj);
            // The shapefile path is the folder plus the name with .shp; DLMC is found at an index
            // above 0.
            Assert.Equal(Path.Combine(dir, "parcel.shp"), GeoDBAPI.GetFeatureClassCompletePath(shp));
            Assert.True(shp.FindField("DLMC") > 0);
        }

        [Fact]
        public void GeoDBAPI_FieldBuilders_AndEntityLengthLimits()
        {
            IWorkspace ws = GeoDBAPI.CreateLocalWorkspace(P("b.gdb")).CurrentWorkspace;
            IFields props = Fields(esriGeometryPoint, ("NAME", esriFieldTypeString));
            IFeatureClass fc = GeoDBAPI.CreateFeatureClass(ws, "M", "alias", Sr(), esriGeometryPolyline, props);
            // The props fields were built for points, yet the class is a polyline with SHAPE after
            // NAME, so the shape type comes from the argument and SHAPE is placed last.
            Assert.Equal(new[] { "OBJECTID", "NAME", "SHAPE" }, Names(fc.Fields));
            Assert.Equal(esriGeometryPolyline, fc.ShapeType);
            IFieldsEdit main = new FieldsClass();
            // This overload takes the spatial reference before the type; SHAPE sits at index 1.
            GeoDBAPI.CreateMainField(main, Sr(), esriGeometryPoint);
            Assert.Equal(new[] { "OBJECTID", "SHAPE" }, Names(main));
            Assert.Equal(esriGeometryPoint, main.get_Field(1).GeometryDef.GeometryType);
            GeoDBAPI.CreateFields(props, out IFields all);
            // Names in the comma list are left out, so only OBJECTID remains.
            GeoDBAPI.CreateFields(props, ",SHAPE,NAME", out IFields some);
            Assert.Equal(Names(props), Names(all));
            Assert.Equal(new[] { "OBJECTID" }, Names(some));
            // Limits are 254 for strings, 9 for integers and 19 for doubles, and a breach throws a
            // plain Exception; DataType is assigned before Length in each initialiser because the
            // limit depends on the type already set.
            var entity = new DataTypeEntity { DataType = esriFieldTypeString, Length = 254 };
            Assert.Equal("String类型长度最大值为254", Assert.Throws<Exception>(() => entity.Length = 255).Message);
            Assert.Equal("Int类型长度最大值为9", Assert.Throws<Exception>(() => new DataTypeEntity { DataType = esriFieldTypeInteger, Length = 10 }).Message);
            Assert.Equal("Double类型长度最大值为19", Assert.Throws<Exception>(() => new DataTypeEntity { DataType = esriFieldTypeDouble, Length = 20 }).Message);
        }

        [Fact]
        public void DeleteAndFindFeatureClasses_AlsoInsideDatasets()
        {
            IWorkspaceAPI api = GeoDBAPI.CreateLocalWorkspace(P("d.gdb"));
            IWorkspace ws = api.CurrentWorkspace;
            IFeatureDataset ds = ((IFeatureWorkspace)ws).CreateFeatureDataset("DS", Sr());
            api.CreateFeatureClass("InDs", ds, Sr());
            api.CreateFeatureClass("Top", Sr(), esriGeometryPoint);
            api.CreateTable("T", Fields(esriGeometryNull));
            // ExistFeatureClass ignores case and looks inside datasets but does not count tables;
            // ExistsObjectClass counts both tables and feature classes.
            Assert.True(api.ExistFeatureClass("Top"));
            Assert.True(api.ExistFeatureClass("inds"));
            Assert.True(GeoDBAPI.ExistFeatureClass("InDs", ws));
            Assert.False(GeoDBAPI.ExistFeatureClass("T", ws));
            Assert.True(GeoDBAPI.ExistsObjectClass((IFeatureWorkspace)ws, "T"));
            Assert.True(GeoDBAPI.ExistsObjectClass((IFeatureWorkspace)ws, "Top"));
            Assert.False(GeoDBAPI.ExistsObjectClass((IFeatureWorkspace)ws, "None"));
            Assert.True(api.DeleteFeatureClass("InDs"));
            Assert.True(api.DeleteFeatureClass("Top"));
            Assert.False(api.ExistFeatureClass("InDs"));
            Assert.False(GeoDBAPI.ExistFeatureClass("Top", ws));
            // A WorkspaceAPI without a workspace reports false.
            Assert.False(new WorkspaceAPI().DeleteFeatureClass("Top"));
        }

        [Fact]
        public void DatasetSpatialReferences_AndCompletePaths()
        {
            IWorkspaceAPI api = GeoDBAPI.CreateLocalWorkspace(P("r.gdb"));
            IWorkspace ws = api.CurrentWorkspace;
            IFeatureDataset ds = ((IFeatureWorkspace)ws).CreateFeatureDataset("DS", Sr());
            IFeatureClass inDs = api.CreateFeatureClass("InDs", ds, Sr()).FeatureClass;
            IFeatureClass top = api.CreateFeatureClass("Top", Sr(), esriGeometryPoint).FeatureClass;
            ISpatialReference zone40 = GeoDBAPI.CreteSpatialReference(4528);
            // The reference goes to the dataset and to both classes, and the 0.02 tolerance is set
            // on the passed object itself, so the same instance is read back everywhere.
            GeoDBAPI.SetGeoDatasetSpatialReference(ws, zone40, 0.02);
            Assert.Equal(0.02, ((ISpatialReferenceTolerance)zone40).XYTolerance);
            foreach (object d in new object[] { ds, inDs, top }) Assert.Same(zone40, ((IGeoDataset)d).SpatialReference);
            Assert.Same(zone40, GeoDBAPI.GetGeoDatasetSpatialReference(ws));
            // Paths join the workspace path, the dataset name when there is one, and the class
            // name; null gives an empty string.
            Assert.Equal(Path.Combine(P("r.gdb"), "Top"), GeoDBAPI.GetFeatureClassCompletePath(top));
            Assert.Equal(Path.Combine(P("r.gdb"), "DS", "InDs"), GeoDBAPI.GetFeatureClassCompletePath(inDs));
            Assert.Equal("", GeoDBAPI.GetFeatureClassCompletePath(null));
        }

        [Fact]
        public void Compact_AccessDatabaseByWorkspaceOrPath()
        {
            IWorkspace ws = GeoDBAPI.CreateLocalWorkspace(P("k.mdb")).CurrentWorkspace;
            // Compaction by workspace, by path with a null workspace, and by path alone must all
            // leave the file in place; a missing file throws.
            GeoDBAPI.CompactAccessDataBaseByWorkspace(ws);
            GeoDBAPI.CompactAccessDataBaseByWorkspace(null, P("k.mdb"));
            GeoDBAPI.Compact(P("k.mdb"));
            Assert.True(File.Exists(P("k.mdb")));
            Assert.ThrowsAny<Exception>(() => GeoDBAPI.Compact(P("none.mdb")));
        }
    }
}
