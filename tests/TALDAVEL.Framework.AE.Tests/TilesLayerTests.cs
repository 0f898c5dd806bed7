/*
 * Builds a fresh SQLite tile store in a temporary directory for each test instance, since xUnit
 * constructs the class once per test, then checks how KOTilesLayer reads its metadata, stitches
 * tiles in GetImage, draws onto a GDI display and survives a persist-stream round trip. Every
 * layer goes through Open, which records it so Dispose can release it before the directory is
 * deleted. Coordinates in the tests are offsets from the tile origin X0, Y0, so expected tiles
 * follow from simple division by the tile width in metres.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace TALDAVEL.Framework.AE.Tests
{
    // [F] KOTilesLayer over a small tile database: 3 levels of 256-pixel tiles, 1 m per pixel at level 0.
    public class TilesLayerTests : IDisposable
    {
        /// <summary>
        /// X0, Y0 is the top-left tile origin and rows grow southward: level-0 row 1 spans Y0 - 256
        /// down to Y0 - 512, and column 1 spans X0 + 256 to X0 + 512.
        /// </summary>
        const double X0 = 39500000, Y0 = 3400000;
        const int Size = 256;
        /// <summary>
        /// Scale for 1 m per pixel at 96 pixels per inch, an inch being 0.0254 m: 96 / 0.0254 is
        /// about 3779.5. It is stored with the round-trip format so the exact double is read back.
        /// </summary>
        static readonly double Scale0 = 1 * 96 / 0.0254;
        // OGC names the layer renames: DATUM "Xian_1980" -> "D_Xian_1980", Transverse_Mercator -> Gauss_Kruger.
        const string OgcWkt = "PROJCS[\"Xian_1980_3_Degree_GK_Zone_39\",GEOGCS[\"GCS_Xian_1980\",DATUM[\"Xian_1980\",SPHEROID[\"Xian_1980\",6378140.0,298.257]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",39500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        static readonly Color A = Color.FromArgb(255, 200, 0, 0), B = Color.FromArgb(255, 0, 200, 0), C = Color.FromArgb(255, 0, 0, 200);

        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tiles_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly List<KOTilesLayer> layers = new List<KOTilesLayer>();
        readonly string db;

        public TilesLayerTests()
        {
            // Bounds: 2 x 2 tiles of level 0; tile (row 1, column 1) is missing.
            db = Path.Combine(dir, "tiles.db");
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                Exec(conn, "create table metadata(name text, value text)");
                Exec(conn, "create table tiles(zoom_level integer, tile_row integer, tile_column integer, tile_data blob)");
                var meta = new Dictionary<string, string>
                {
                    ["Size"] = Size.ToString(), ["Level"] = "3", ["Scale"] = Scale0.ToString("R"), ["Resolution"] = "1",
                    ["Projection"] = OgcWkt, ["Bounds"] = $"{X0},{Y0 - 512},{X0 + 512},{Y0}", ["Origin"] = $"{X0},{Y0}"
                };
                foreach (var kv in meta) Exec(conn, "insert into metadata values(@a, @b)", kv.Key, kv.Value);
                // Level 0 holds three of the four tiles in the bounds, level 1 holds none and
                // level 2 only row 0, column 0, so most level-2 requests come back as missing
                // tiles.
                Exec(conn, "insert into tiles values(0, 0, 0, @a)", Png(A));
                Exec(conn, "insert into tiles values(0, 0, 1, @a)", Png(B));
                Exec(conn, "insert into tiles values(0, 1, 0, @a)", Png(C));
                Exec(conn, "insert into tiles values(2, 0, 0, @a)", Png(B));
            }
        }

        public void Dispose()
        {
            // Layers are disposed and the connection pools cleared so no pooled handle keeps
            // tiles.db open; a delete that still fails with IOException is ignored so cleanup
            // never fails a test.
            foreach (var l in layers) l.Dispose();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static void Exec(SQLiteConnection conn, string sql, params object[] args)
        {
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                if (args.Length > 0) cmd.Parameters.AddWithValue("@a", args[0]);
                if (args.Length > 1) cmd.Parameters.AddWithValue("@b", args[1]);
                cmd.ExecuteNonQuery();
            }
        }

        static byte[] Png(Color color)
        {
            using (var bmp = new Bitmap(Size, Size))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A null path opens the shared test database; each layer is recorded so Dispose releases
        /// it even when an assertion throws first.
        /// </summary>
        KOTilesLayer Open(string path = null)
        {
            var layer = KOTilesLayer.CreateInstance(path ?? db);
            layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Arguments are offsets in metres from X0, Y0, so negative y values lie south of the
        /// origin, inside the bounds; sr is attached only when a caller passes one.
        /// </summary>
        IEnvelope Env(double xmin, double ymin, double xmax, double ymax, ISpatialReference sr = null) =>
            new EnvelopeClass { XMin = X0 + xmin, YMin = Y0 + ymin, XMax = X0 + xmax, YMax = Y0 + ymax, SpatialReference = sr };

        static void SameColor(Color expected, Color actual) => Assert.Equal(expected.ToArgb(), actual.ToArgb());

        [Fact]
        public void CreateInstance_ReadsBoundsAndProjection()
        {
            KOTilesLayer layer = Open();
            Assert.True(layer.Visible);
            Assert.Equal(db, layer.DBPath);
            // All three extents must equal the stored Bounds and carry the layer's own spatial
            // reference instance.
            foreach (IEnvelope e in new[] { layer.Extent, layer.FullExtent, layer.AreaOfInterest })
            {
                Assert.Equal(new[] { X0, Y0 - 512, X0 + 512, Y0 }, new[] { e.XMin, e.YMin, e.XMax, e.YMax });
                Assert.Same(layer.SpatialReference, e.SpatialReference);
            }
            Assert.IsAssignableFrom<IProjectedCoordinateSystem>(layer.SpatialReference);
            // The expected reference is the OGC text with the renames listed above, and with
            // double quotes turned into single quotes before parsing.
            string esriWkt = OgcWkt.Replace("DATUM[\"Xian_1980\"", "DATUM[\"D_Xian_1980\"").Replace("Transverse_Mercator", "Gauss_Kruger");
            Assert.True(GeoDBAPI.SpatialReferenceCompare(layer.SpatialReference, GeoDBAPI.CreteSpatialReference(esriWkt.Replace('"', '\''))));
        }

        [Fact]
        public void CreateInstance_MissingFile_LoadsNothing()
        {
            KOTilesLayer layer = Open(Path.Combine(dir, "none.db"));
            Assert.Equal(string.Empty, layer.DBPath);
            Assert.Null(layer.Extent);
            Assert.Null(layer.SpatialReference);
            // Issue [J] 9: the layer is not valid, and drawing it draws nothing.
            Assert.False(layer.Valid);
            var (bmp, white) = DrawOnDisplay(layer, esriDrawPhase.esriDPGeography);
            SameColor(white, bmp.GetPixel(75, 25));
        }

        [Fact]
        public void GetImage_StitchesTilesOfLevel()
        {
            // Full bounds at level 0 give a 2 x 2 grid of 256-pixel tiles stitched into 512 x 512,
            // with the top-left tile's corner as Origin; the missing tile's area stays
            // transparent, alpha 0.
            TilesImage ti = Open().GetImage(Env(0, -512, 512, 0), 0);
            Assert.Equal(4, ti.ImgCount);
            Assert.Equal(1, ti.NullImgCount);
            Assert.Equal(1, ti.Resolution);
            Assert.Equal(X0, ti.Origin.X);
            Assert.Equal(Y0, ti.Origin.Y);
            Assert.Equal(new Size(512, 512), ti.Img.Size);
            SameColor(A, ti.Img.GetPixel(10, 10));
            SameColor(B, ti.Img.GetPixel(300, 10));
            SameColor(C, ti.Img.GetPixel(10, 300));
            Assert.Equal(0, ti.Img.GetPixel(300, 300).A);
        }

        [Fact]
        public void GetImage_LastLevelForMinusOneOrPastLast_PartialEnvelope()
        {
            KOTilesLayer layer = Open();
            // -1 and 7, the latter past the last of levels 0..2, both resolve to level 2.
            foreach (int level in new[] { -1, 7 })
            {
                // Level 2: 0.25 m per pixel, 64 m per tile; the envelope (70 m, 100..170 m down) covers columns 1..2, rows 1..2.
                TilesImage ti = layer.GetImage(Env(70, -170, 140, -100), level);
                Assert.Equal(0.25, ti.Resolution);
                Assert.Equal(4, ti.ImgCount);
                Assert.Equal(4, ti.NullImgCount);
                // Origin is the top-left of tile (row 1, column 1), 64 m east and south of X0, Y0;
                // all four tiles count as missing because level 2 stores only tile (0, 0).
                Assert.Equal(X0 + 64, ti.Origin.X);
                Assert.Equal(Y0 - 64, ti.Origin.Y);
                Assert.Equal(new Size(512, 512), ti.Img.Size);
            }
            // With no level the pixel is B, which at x 10..60 only level 2 stores (level 0 has A
            // there), so the default reads the last level; the envelope fits inside that one 64 m
            // tile.
            TilesImage first = layer.GetImage(Env(10, -60, 60, -10));
            Assert.Equal(1, first.ImgCount);
            Assert.Equal(0, first.NullImgCount);
            SameColor(B, first.Img.GetPixel(100, 100));
        }

        [Fact]
        public void GetImage_OutsideBoundsOrNull_GivesNull()
        {
            KOTilesLayer layer = Open();
            // An envelope 1000 m north-east of the origin misses the bounds entirely and gives
            // null rather than an empty image, as does a null envelope.
            Assert.Null(layer.GetImage(Env(1000, 1000, 1100, 1100), 0));
            Assert.Null(layer.GetImage(null, 0));
        }

        // A 100 x 100 pixel display over 512 m: 5.12 m a pixel, the bounds' left half lies west of the tiles.
        (Bitmap, Color) DrawOnDisplay(KOTilesLayer layer, esriDrawPhase phase)
        {
            var bmp = new Bitmap(100, 100);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                IDisplay display = new SimpleDisplayClass();
                display.DisplayTransformation.DeviceFrame = new tagRECT { right = 100, bottom = 100 };
                // X0 lands on pixel column 50; pixel (75, 25) maps to X0 + 128, Y0 - 128, inside
                // tile A, and (75, 75) to Y0 - 384, inside tile C.
                display.DisplayTransformation.VisibleBounds = Env(-256, -512, 256, 0, layer.SpatialReference);
                // The display draws through the raw device context, so the handle is released only
                // after FinishDrawing.
                IntPtr hdc = g.GetHdc();
                display.StartDrawing(hdc.ToInt64(), 0);
                layer.Draw(phase, display, null);
                display.FinishDrawing();
                g.ReleaseHdc(hdc);
            }
            return (bmp, Color.White);
        }

        [Fact]
        public void Draw_PutsTilesWhereTheDisplayTransformationSays()
        {
            var (bmp, white) = DrawOnDisplay(Open(), esriDrawPhase.esriDPGeography);
            SameColor(A, bmp.GetPixel(75, 25));
            SameColor(C, bmp.GetPixel(75, 75));
            SameColor(white, bmp.GetPixel(25, 25));
            SameColor(white, bmp.GetPixel(25, 75));
        }

        [Fact]
        public void Draw_NothingWhenHiddenOrOtherPhase()
        {
            KOTilesLayer layer = Open();
            var (bmp, white) = DrawOnDisplay(layer, esriDrawPhase.esriDPAnnotation);
            SameColor(white, bmp.GetPixel(75, 25));
            layer.Visible = false;
            (bmp, white) = DrawOnDisplay(layer, esriDrawPhase.esriDPGeography);
            SameColor(white, bmp.GetPixel(75, 25));
        }

        [Fact]
        public void SaveLoad_ThroughPersistStream_ReopensDatabase()
        {
            KOTilesLayer layer = Open();
            layer.Name = "影像";
            IStream stream = new MemoryBlobStreamClass();
            ((IPersistStream)layer).Save(stream, 0);

            // A default-constructed layer has no database until Load reads the saved path and
            // reopens it; it joins layers so Dispose closes its connection too.
            var loaded = new KOTilesLayer();
            layers.Add(loaded);
            ((IPersistStream)loaded).Load(stream);
            Assert.Equal(db, loaded.DBPath);
            Assert.Equal("影像", loaded.Name);
            Assert.Equal(X0 + 512, loaded.Extent.XMax);
            Assert.Equal(1, loaded.GetImage(Env(0, -512, 512, 0), 0).NullImgCount);
        }

        [Fact]
        public void Visible_RaisesVisibilityChangedOnce_DisposeClosesConnection()
        {
            KOTilesLayer layer = Open();
            var seen = new List<bool>();
            layer.VisibilityChanged += v => seen.Add(v);
            // Setting the same value twice raises the event only for the real change from true to
            // false, and that change marks the drawing properties dirty.
            layer.Visible = false;
            layer.Visible = false;
            Assert.Equal(new[] { false }, seen);
            Assert.True(layer.DrawingPropsDirty);

            // After Dispose, GetImage still returns a TilesImage for an envelope inside the
            // bounds, but with no image and no tiles, unlike the null given outside them; the
            // fixture's Dispose disposes this layer again.
            layer.Dispose();
            TilesImage ti = layer.GetImage(Env(0, -512, 512, 0), 0);
            Assert.Null(ti.Img);
            Assert.Equal(0, ti.ImgCount);
        }
    }
}
