/*
 * Exercises layer-level helpers against a file geodatabase that each test instance creates in its
 * own temp folder. Covered here are identify and snap queries by geometry, engine edit sessions,
 * feature dataset and annotation class creation, in-memory layers, XML round trips of layers and
 * values, and hook helper accessors. The constructor opens the workspace and Dispose deletes the
 * whole folder, so every test starts with no classes. Parcels always writes a class with the same
 * name, so each test that uses it calls it once. Square, Names, Entities and Hook build the
 * shapes, sorted name lists, field definitions and map hooks the assertions compare against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using TALDAVEL.Framework.AE.ExtensionMethod;
using TALDAVEL.Framework.AE.GPHelper;
using TALDAVEL.Framework.AE.Model;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // [D] layers, engine editor, annotation classes, XML persistence and the hook helper.
    public class LayerTests : IDisposable
    {
        /// <summary>
        /// Offsets added to every corner Square produces, so all x/y values the tests pass are
        /// relative to (X0, Y0).
        /// </summary>
        const double X0 = 39500000, Y0 = 3300000;
        /// <summary>
        /// Projection text written to a .prj file for the annotation test; its False_Easting equals
        /// X0.
        /// </summary>
        const string Zone39Prj = "PROJCS[\"CGCS2000_3_Degree_GK_Zone_39\",GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",39500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets a folder
        /// named with a fresh GUID and geodatabases never collide.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "layer_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string gdb;
        readonly IWorkspace ws;

        public LayerTests()
        {
            gdb = Path.Combine(dir, "d.gdb");
            // The workspace is shared by every helper call in the test and must exist before any
            // Parcels call.
            ws = GeoDBAPI.CreateLocalWorkspace(gdb).CurrentWorkspace;
        }

        public void Dispose()
        {
            // Deletion is recursive; only IOException is swallowed, so other failures during
            // cleanup still surface.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds an axis-aligned square of side s with lower-left corner (X0+x, Y0+y). Example:
        /// Square(100, 0, 100) spans X0+100..X0+200 and Y0..Y0+100.
        /// </summary>
        static IGeometry Square(double x, double y, double s)
        {
            IPointCollection pc = new PolygonClass();
            // Corners go (0,0), (0,s), (s,s), (s,0), a clockwise ring, which is the outer-ring
            // orientation ArcObjects uses.
            foreach (var (dx, dy) in new[] { (0, 0), (0, s), (s, s), (s, 0) }) pc.AddPoint(new PointClass { X = X0 + x + dx, Y = Y0 + y + dy });
            ((IGeometry)pc).SpatialReference = GeoDBAPI.CreteSpatialReference(4527);
            return (IGeometry)pc;
        }

        // A (0..100) and B (100..200) share an edge.
        IFeatureLayer Parcels()
        {
            IFeatureClassAPI fc = new WorkspaceAPI(ws).CreateFeatureClass("parcels", GeoDBAPI.CreteSpatialReference(4527), esriGeometryType.esriGeometryPolygon);
            fc.AddField("DLMC", esriFieldType.esriFieldTypeString, "地类名称");
            // Each tuple becomes one feature whose SHAPE and DLMC values are matched to fields by
            // name through K_Field entries.
            foreach (var (shape, dlmc) in new[] { (Square(0, 0, 100), "A"), (Square(100, 0, 100), "B") })
                fc.AddFeature(new List<K_Field> {
                    new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = shape },
                    new K_Field { Name = "DLMC", Type = esriFieldType.esriFieldTypeString, Value = dlmc } });
            // The layer's display name differs from the class name parcels, and later assertions
            // tell the two apart after round trips.
            return new FeatureLayerClass { Name = "地类图斑", FeatureClass = fc.FeatureClass };
        }

        // the OLE compound file signature a map document starts with
        static readonly byte[] MxdBytes = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// Sorting the DLMC values makes the assertions independent of the order in which a query
        /// returns rows.
        /// </summary>
        static string[] Names(IEnumerable<IFeature> fs) => fs.Select(f => (string)f.get_Value(f.Fields.FindField("DLMC"))).OrderBy(s => s).ToArray();

        /// <summary>
        /// BZ is nullable text of length 50 with an alias, and DJ is a nullable integer with
        /// default "1". Tests check that the alias and the default reach the classes created from
        /// these.
        /// </summary>
        static List<DataTypeEntity> Entities() => new List<DataTypeEntity> {
            new DataTypeEntity { DataName = "BZ", FieldAliasName = "备注", DataType = esriFieldType.esriFieldTypeString, Length = 50, AllowNull = true },
            new DataTypeEntity { DataName = "DJ", DataType = esriFieldType.esriFieldTypeInteger, Length = 4, DefaultValue = "1", AllowNull = true } };

        /// <summary>
        /// The map carries the same spatial reference code as the parcels, so helpers that read the
        /// focus map's projection get that code.
        /// </summary>
        static IHookHelper Hook() => new HookHelperClass { Hook = new MapControlClass { Map = new MapClass { SpatialReference = GeoDBAPI.CreteSpatialReference(4527) } } };

        // ---- Identify and snapping ----
        [Fact]
        public void Identify_FeaturesTheGeometryMeets_Identify2_OnlyNonEmptyIntersections()
        {
            IFeatureLayer layer = Parcels();
            // Square(50,10,100) spans x 50..150 and crosses the shared edge at x = 100, so it
            // overlaps both A and B.
            Assert.Equal(new[] { "A", "B" }, Names(FeatureAPI.Identify(Square(50, 10, 100), layer)));
            // This square starts exactly at B's right edge x = 200, so it only touches B.
            IGeometry touchingB = Square(200, 0, 100);
            Assert.Equal(new[] { "B" }, Names(FeatureAPI.Identify(touchingB, layer)));
            // Identify counts a boundary touch as a hit, while Identify2 needs a non-empty
            // intersection and returns nothing here.
            Assert.Empty(FeatureAPI.Identify2(touchingB, layer));
            // Square(10,10,20) lies wholly inside A.
            Assert.Equal(new[] { "A" }, Names(FeatureAPI.Identify2(Square(10, 10, 20), layer)));
            // A null layer or an empty polygon gives an empty result rather than an exception.
            Assert.Empty(FeatureAPI.Identify(touchingB, null));
            Assert.Empty(FeatureAPI.Identify2(new PolygonClass(), layer));
        }

        [Fact]
        public void Snapping_FeaturesWithinTheBufferEnvelope()
        {
            var layers = new List<IFeatureLayer> { Parcels() };
            // The point is 5 right of B's edge at x = 200, and with distance 10 its envelope
            // reaches back to x = 195, so it finds B only.
            Assert.Equal(new[] { "B" }, Names(FeatureAPI.Snapping(new PointClass { X = X0 + 205, Y = Y0 + 50 }, layers, 10)));
            // At x = 250 the envelope spans 240..260, clear of both parcels.
            Assert.Empty(FeatureAPI.Snapping(new PointClass { X = X0 + 250, Y = Y0 + 50 }, layers, 10));
            // Square(98,20,5) spans x 98..103 across the shared edge, so even a tiny distance
            // finds both parcels.
            Assert.Equal(new[] { "A", "B" }, Names(FeatureAPI.Snapping(Square(98, 20, 5), layers, 0.0001)));
            // The empty geometry call uses the default distance; the null layer list also gives an
            // empty result.
            Assert.Empty(FeatureAPI.Snapping(new PolygonClass(), layers));
            Assert.Empty(FeatureAPI.Snapping(Square(90, 20, 5), null));
        }

        // ---- Engine editor ----
        [Fact]
        public void EngineEditor_TargetLayerOnlyWhileEditing_CompactRefused()
        {
            IFeatureLayer layer = Parcels();
            // With no edit session open, setting the target layer throws the message checked next.
            var ex = Assert.Throws<Exception>(() => GeoDBAPI.SetTargetLayer(layer));
            Assert.Equal("请先开启编辑，然后再进行操作", ex.Message);
            try
            {
                Assert.True(GeoDBAPI.BeginEngineEdited(new MapClass(), (IFeatureWorkspace)ws, new List<ILayer> { layer }));
                GeoDBAPI.SetTargetLayer(layer);
                // A separately created EngineEditorClass sees the target layer because the engine
                // editor is a singleton.
                Assert.Same(layer, ((IEngineEditLayers)new EngineEditorClass()).TargetLayer);
                // Compacting the workspace is refused while the session is open.
                Assert.Equal("请先停止编辑！", Assert.Throws<Exception>(() => GeoDBAPI.CompactAccessDataBaseByWorkspace(ws)).Message);
            }
            finally
            {
                // Stopping without saving in finally keeps the singleton editor from staying in an
                // edit session for later tests, even when an assertion fails.
                new EngineEditorClass().StopEditing(false);
            }
        }

        // Issue [I] 5: the engine editor drives the workspace's edit session and operations.
        [Fact]
        public void EngineEditor_DrivesTheWorkspaceEditSession()
        {
            IFeatureLayer layer = Parcels();
            var editor = new EngineEditorClass();
            Action add = () => new FeatureClassAPI(layer.FeatureClass).AddFeature(new List<K_Field> {
                new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = Square(300, 0, 10) } });
            try
            {
                GeoDBAPI.BeginEngineEdited(new MapClass(), (IFeatureWorkspace)ws, new List<ILayer> { layer });
                Assert.True(GeoDBAPI.IsBeingEdited((IFeatureWorkspace)ws));
                // AbortOperation discards the row just added, so the count stays at the original
                // 2.
                add();
                editor.AbortOperation();
                Assert.Equal(2, layer.FeatureClass.FeatureCount(null));
                // Wrapping the add in an explicit operation keeps it in the session, giving 3.
                editor.StartOperation();
                add();
                editor.StopOperation();
                Assert.Equal(3, layer.FeatureClass.FeatureCount(null));
            }
            finally
            {
                // StopEditing(false) drops every edit made in the session.
                editor.StopEditing(false);
            }
            Assert.False(GeoDBAPI.IsBeingEdited((IFeatureWorkspace)ws));
            // After the session ends, the class holds only the 2 original parcels, although the
            // committed operation had counted 3 while editing.
            Assert.Equal(2, layer.FeatureClass.FeatureCount(null));
        }

        // ---- Feature datasets and annotation classes ----
        [Fact]
        public void CreateFeatureDataset_TakesFocusMapProjection()
        {
            // The dataset takes its spatial reference from the hook's focus map, so its factory
            // code matches the one set in Hook.
            IFeatureDataset ds = GeoDBAPI.CreateFeatureDataset(ws, "DS", Hook());
            Assert.Equal("DS", ds.Name);
            Assert.Equal(4527, ((IGeoDataset)ds).SpatialReference.FactoryCode);
        }

        [Fact]
        public void CreateAnnotationFeatureClass_InNewDataset_WithEntityFields()
        {
            // The projection goes to a file because the helper takes a .prj path.
            string prj = Path.Combine(dir, "zone39.prj");
            File.WriteAllText(prj, Zone39Prj);
            // Creates dataset ZJDS and annotation class DLZJ inside it, with the entity fields
            // appended.
            IFeatureClass fc = GeoDBAPI.CreateAnnotationFeatureClass(ws, "ZJDS", "DLZJ", Entities(), Hook(), prj);
            Assert.Equal(esriFeatureType.esriFTAnnotation, fc.FeatureType);
            Assert.Equal("ZJDS", fc.FeatureDataset.Name);
            Assert.Equal("备注", fc.Fields.get_Field(fc.FindField("BZ")).AliasName);
            Assert.True(fc.FindField("DJ") >= 0);
            // A null workspace makes the helper throw.
            Assert.Throws<Exception>(() => GeoDBAPI.CreateAnnotationFeatureClass(null, "X", "Y", Entities(), Hook(), prj));
        }

        [Fact]
        public void CreateAnnotationFeatureClass2_AndStandard_AddSetFieldZJFields()
        {
            IFeatureDataset ds = GeoDBAPI.CreateFeatureDataset(ws, "DS2", Hook());
            // CreateAnnotationFeatureClass2 puts the class into an existing dataset, while
            // CreateStandardAnnotationClass puts it at the workspace root with no dataset.
            IFeatureClass inDs = GeoDBAPI.CreateAnnotationFeatureClass2(new WorkspaceAPI(ws), ds, "ZJ2", Entities(), null);
            Assert.Equal("DS2", inDs.FeatureDataset.Name);
            IFeatureClass root = GeoDBAPI.CreateStandardAnnotationClass((IFeatureWorkspace)ws, "ZJ3", Entities(), null);
            Assert.Null(root.FeatureDataset);
            foreach (IFeatureClass fc in new[] { inDs, root })
            {
                Assert.Equal(esriFeatureType.esriFTAnnotation, fc.FeatureType);
                IField dj = fc.Fields.get_Field(fc.FindField("DJ"));
                Assert.Equal(esriFieldType.esriFieldTypeInteger, dj.Type);
                // Convert.ToString compares the default as text, whatever object type the field
                // returns for it.
                Assert.Equal("1", Convert.ToString(dj.DefaultValue));
            }
            // A WorkspaceAPI constructed without a workspace makes the helper throw.
            Assert.Throws<Exception>(() => GeoDBAPI.CreateAnnotationFeatureClass2(new WorkspaceAPI(), ds, "ZJ4", Entities(), null));
        }

        [Fact]
        public void CreateFeatureClassAnno_DefaultSymbolsAndProperties()
        {
            // Starts from the standard annotation required fields and appends BZ as built by
            // SetFieldZJ.
            IFieldsEdit fields = (IFieldsEdit)new AnnotationFeatureClassDescriptionClass().RequiredFields;
            fields.AddField(GeoDBAPI.SetFieldZJ(Entities()[0]));
            var factory = new WorkspaceFactory();
            // Reference scale 2000 and class name ANNO. The null arguments leave symbols and
            // properties to the factory's defaults.
            IFeatureClass fc = factory.CreateFeatureClassAnno(ws, null, null, fields, GeoDBAPI.CreteSpatialReference(4527), 2000, "ANNO", null, null);
            Assert.Equal(esriFeatureType.esriFTAnnotation, fc.FeatureType);
            Assert.True(fc.FindField("BZ") >= 0);
            // An empty name with no spatial reference returns null instead of a class.
            Assert.Null(factory.CreateFeatureClassAnno(ws, null, null, fields, null, 2000, "", null, null));
        }

        // ---- In-memory layer ----
        [Fact]
        public void CreateFeatureLayerInmemeory_AliasNamedLayerOverMemoryClass()
        {
            IFeatureClass parcels = Parcels().FeatureClass;
            // The memory class copies the parcels' fields, DLMC included, and the layer takes the
            // alias as its Name.
            IFeatureLayer layer = GeoDBAPI.CreateFeatureLayerInmemeory("mem", "内存图层", GeoDBAPI.CreteSpatialReference(4527), esriGeometryType.esriGeometryPolygon, parcels.Fields);
            Assert.Equal("内存图层", layer.Name);
            IFeatureClass fc = layer.FeatureClass;
            Assert.Equal(esriGeometryType.esriGeometryPolygon, fc.ShapeType);
            Assert.True(fc.FindField("DLMC") >= 0);
            new FeatureClassAPI(fc).AddFeature(new List<K_Field> {
                new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = Square(0, 0, 10) },
                new K_Field { Name = "DLMC", Type = esriFieldType.esriFieldTypeString, Value = "M" } });
            // A null filter returns every row, here only the one just added.
            Assert.Equal(new[] { "M" }, Names(new FeatureClassAPI(fc).QueryFeatures(null)));
        }

        // ---- XML persistence ----
        [Fact]
        public void SerialzedPersist_LayerRoundTripsToSameClass()
        {
            IFeatureLayer layer = Parcels();
            // Non-default visibility and scale range give the round trip something to prove.
            layer.Visible = false;
            layer.MinimumScale = 50000;
            layer.MaximumScale = 500;
            string xml = GeoDBAPI.SerialzedPersist(layer);
            var back = (IFeatureLayer)GeoDBAPI.DeSerialzedPersist(xml);
            Assert.Equal("地类图斑", back.Name);
            // Issue [I] 6: visibility and scale range come back with the layer.
            Assert.False(back.Visible);
            Assert.Equal(new[] { 50000, 500.0 }, new[] { back.MinimumScale, back.MaximumScale });
            Assert.Equal("parcels", ((IDataset)back.FeatureClass).Name);
            Assert.Equal(2, back.FeatureClass.FeatureCount(null));
            // Text that is not XML deserializes to null.
            Assert.Null(GeoDBAPI.DeSerialzedPersist("not xml at all"));
            // XML made by SerialzedXMLSer for a string also gives null, so the two serialized
            // formats are not interchangeable.
            Assert.Null(GeoDBAPI.DeSerialzedPersist(GeoDBAPI.SerialzedXMLSer("plain")));
        }

        [Fact]
        public void SerialzedXMLSer_RoundTrips_ForeignTextGivesNull()
        {
            // Values come back equal to what went in, for both a double and a string.
            Assert.Equal(12.5, GeoDBAPI.DeSerialzedXMLSer(GeoDBAPI.SerialzedXMLSer(12.5)));
            Assert.Equal("地类", GeoDBAPI.DeSerialzedXMLSer(GeoDBAPI.SerialzedXMLSer("地类")));
            // A layer survives this format too, with its class reference still resolvable.
            var layer = (IFeatureLayer)GeoDBAPI.DeSerialzedXMLSer(GeoDBAPI.SerialzedXMLSer(Parcels()));
            Assert.Equal("parcels", ((IDataset)layer.FeatureClass).Name);
            // Well-formed XML this serializer did not produce gives null, and so does non-XML JSON
            // text.
            Assert.Null(GeoDBAPI.DeSerialzedXMLSer("<foo/>"));
            Assert.Null(GeoDBAPI.DeSerialzedXMLSer("{}"));
        }

        [Fact]
        public void GPParamClass_LayerPropertiesStoreXmlText()
        {
            IFeatureLayer layer = Parcels();
            // Setting a layer property stores that layer's persist XML in the matching Str
            // property.
            var p = new GPParamClass { FirstFeatureLayer = layer, SecondFeatureLayer = layer, ThirdFeatureLayer = layer };
            Assert.Equal(GeoDBAPI.SerialzedPersist(layer), p.StrFirstFeatureLayer);
            Assert.Equal(p.StrFirstFeatureLayer, p.StrSecondFeatureLayer);
            Assert.Equal(p.StrFirstFeatureLayer, p.StrThirdFeatureLayer);
            // The class properties are read back through that XML and resolve to the parcels
            // class.
            Assert.Equal("parcels", ((IDataset)p.FirstFeatureClass).Name);
            Assert.Equal("parcels", ((IDataset)p.SecondFeatureClass).Name);
            Assert.Equal("地类图斑", p.ThirdFeatureLayer.Name);
        }

        // ---- Hook helper ----
        class Tool : ITool { }

        [Fact]
        public void HookHelperExtension_MapControl()
        {
            string mxd = Path.Combine(dir, "a.mxd"), txt = Path.Combine(dir, "a.txt"), textMxd = Path.Combine(dir, "text.mxd");
            // Two files carry the signature bytes, one under a .txt name. The third has an .mxd
            // name but text content.
            File.WriteAllBytes(mxd, MxdBytes);
            File.WriteAllBytes(txt, MxdBytes);
            File.WriteAllText(textMxd, "not a map document");
            var tool = new Tool();
            var control = new MapControlClass { CustomProperty = "cp", DocumentFilename = mxd, CurrentTool = tool };
            IHookHelper hook = new HookHelperClass { Hook = control };
            Assert.True(hook.CheckMxFile(mxd));
            // The false cases each fail on one point: a missing file, a wrong extension, or
            // content without the signature.
            Assert.False(hook.CheckMxFile(Path.Combine(dir, "missing.mxd")));
            Assert.False(hook.CheckMxFile(txt));
            // Issue [I] 7: a text file named .mxd is not a map document.
            Assert.False(hook.CheckMxFile(textMxd));
            Assert.Equal("cp", hook.GetCustomProperty());
            Assert.Equal(mxd, hook.GetDocumentFilename());
            // Called on the control, GetCurrMapTool returns the tool; called through the hook
            // helper, it gives null.
            Assert.Same(tool, control.GetCurrMapTool());
            Assert.Null(hook.GetCurrMapTool());
        }

        [Fact]
        public void HookHelperExtension_PageLayoutToolbarAndNull()
        {
            string mxd = Path.Combine(dir, "b.mxd");
            File.WriteAllBytes(mxd, MxdBytes);
            // A page layout control hook answers the file check, custom property and filename the
            // same way a map control does.
            IHookHelper page = new HookHelperClass { Hook = new PageLayoutControlClass { CustomProperty = 7, DocumentFilename = mxd } };
            Assert.True(page.CheckMxFile(mxd));
            Assert.Equal(7, page.GetCustomProperty());
            Assert.Equal(mxd, page.GetDocumentFilename());

            // A toolbar hook has a custom property but no document, so the file check fails and
            // the filename is null.
            IHookHelper bar = new HookHelperClass { Hook = new ToolbarControlClass { CustomProperty = "bar" } };
            Assert.Equal("bar", bar.GetCustomProperty());
            Assert.False(bar.CheckMxFile(mxd));
            Assert.Null(bar.GetDocumentFilename());

            // A null helper and one with no hook behave alike: false and nulls, with no exception,
            // so these extension methods accept a null receiver.
            foreach (IHookHelper none in new[] { null, new HookHelperClass() })
            {
                Assert.False(none.CheckMxFile(mxd));
                Assert.Null(none.GetCustomProperty());
                Assert.Null(none.GetDocumentFilename());
            }
        }
    }
}
