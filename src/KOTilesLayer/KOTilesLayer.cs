/*
 * Displays a raster tile pyramid stored in a SQLite file as a map layer, and can also return a
 * stitched image of an area. LoadFromDB reads the metadata table once and derives the per-level
 * scales and resolutions, the spatial reference, the extent and the tile origin. It then keeps the
 * connection open for the layer's lifetime. Draw and the public GetImage both turn an envelope
 * into a block of tile rows and columns, fetch each tile through the private per-tile GetImage,
 * and paste them into one bitmap. Save writes the database path and the name, and Load reads them
 * back and reopens the same file.
 */
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using TALDAVEL.Framework.AE;
using System;
using System.Drawing;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Data.SQLite;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;


namespace TALDAVEL.Framework.AE
{
    /// <summary>
    /// KOTilesLayer
    /// </summary>
    [ComVisible(true)]
    [Guid("31358431-EB28-48D1-9430-0B0A14936C03")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("KOTilesLayer.KOTilesLayer")]
    public class KOTilesLayer : ILayer, IGeoDataset, ILayerDrawingProperties , ILayerEvents_Event, IDisposable,  IPersistStream, IPersist
    {
        /// <summary>
        /// TileSize 512x512
        /// </summary>
        private int TileSize = 512;
        /// <summary>
        ///FullExtent for dataset
        /// </summary>
        public IEnvelope FullExtent { get; set; }
        /// <summary>
        /// database file path
        /// </summary>
        public string DBPath = string.Empty;
        /// <summary>
        /// layer visible
        /// </summary>
        private Boolean visible = true;
        private RasterLayerClass s;
        IRasterStretch ir;
        /// <summary>
        /// The filter is applied to the display in Draw; transparency 255 leaves tiles fully
        /// opaque.
        /// </summary>
        public KOTilesLayer() {
            disFilter = new TransparencyDisplayFilterClass();
            this.disFilter.BackgroundRGB = 0;
            this.disFilter.Flags = esriDisplayFilterFlags.esriDisplayFilterSchemaOnly;
            this.disFilter.Transparency = 255;
        }

        /// <summary>
        /// Returns a layer even when the file does not exist; such a layer has no connection, so
        /// Valid is false and Draw does nothing.
        /// </summary>
        public static KOTilesLayer CreateInstance(string dbpath)
        {
            KOTilesLayer layer = new KOTilesLayer();
            if (System.IO.File.Exists(dbpath))
            {
                layer.LoadFromDB(dbpath);
            }
            return layer;
        }

        #region LoadFileFromDB
        private BaseCustomLayer b;
        /// <summary>
        /// SQLite connection object
        /// </summary>
        private SQLiteConnection conn;
        /// <summary>
        /// LOD
        /// </summary>
        private int Level;
        /// <summary>
        /// scales per level
        /// </summary>
        private double[] Scales;
        /// <summary>
        /// resolution per level
        /// </summary>
        private double[] Resolutions;
        /// <summary>
        /// tile origin
        /// </summary>
        private IPoint Origin;
        /// <summary>
        /// Expects metadata rows named Size, Level, Scale, Resolution, Projection, Bounds and
        /// Origin. If any of these is missing, Select returns an empty array and the indexing
        /// throws. The opened connection is stored in conn and reused by every tile query until
        /// Dispose.
        /// </summary>
        private void LoadFromDB(string dbpath)
        {
            if (!File.Exists(dbpath))
            {
                throw new FileNotFoundException("数据未找到", dbpath);
            }

            DBPath = dbpath;
            string conString = "Data Source=" + dbpath;
            conn = new SQLiteConnection(conString);
            conn.Open();
            DataTable dt = new DataTable();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from metadata", conn))
            {
                using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                {
                    sda.Fill(dt);
                }
            }
            this.TileSize = Convert.ToInt32(dt.Select("name='Size'")[0]["value"]);

            this.Level = Convert.ToInt32(dt.Select("name='Level'")[0]["value"]);
            double s = Convert.ToDouble(dt.Select("name='Scale'")[0]["value"]);//level 0
            double r = Convert.ToDouble(dt.Select("name='Resolution'")[0]["value"]);//level0
            // Only level 0 is stored, and each further level halves it. For example, Scale
            // 1000000, Resolution 256 and Level 3 give scales 1000000, 500000 and 250000 and
            // resolutions 256, 128 and 64.
            Scales = new double[this.Level];
            Resolutions = new double[this.Level];
            for (int i=0;i<this.Level;i++)
            {
                Scales[i] = s / Math.Pow(2, i);
                Resolutions[i] = r / Math.Pow(2, i);
            }
            string projWkt = dt.Select("name='Projection'")[0]["value"].ToString();
            // Renames the datum and the projection in the WKT to the names the ESRI spatial
            // reference factory is given here, before the spatial reference is created.
            projWkt=projWkt.Replace("DATUM[\"Xian_1980\"", "DATUM[\"D_Xian_1980\"").Replace("Transverse_Mercator", "Gauss_Kruger");
            SpatialReferenceEnvironmentClass enc = new SpatialReferenceEnvironmentClass();
            int iRtn = 0;
            ISpatialReference sr;
            enc.CreateESRISpatialReference(projWkt, out sr, out iRtn);
            this.SpatialReference = sr;
            
            // Bounds holds xmin,ymin,xmax,ymax in that order. Separate envelope objects are built,
            // so clipping or changing one leaves the other unchanged.
            string[] xys = dt.Select("name='Bounds'")[0]["value"].ToString().Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries);
            this.AreaOfInterest = new EnvelopeClass()
            {
                XMin = Convert.ToDouble(xys[0]),
                YMin = Convert.ToDouble(xys[1]),
                XMax = Convert.ToDouble(xys[2]),
                YMax = Convert.ToDouble(xys[3]),
                SpatialReference = sr
            };
            this.FullExtent = new EnvelopeClass()
            {
                XMin = Convert.ToDouble(xys[0]),
                YMin = Convert.ToDouble(xys[1]),
                XMax = Convert.ToDouble(xys[2]),
                YMax = Convert.ToDouble(xys[3]),
                SpatialReference = sr
            };
            // Origin is the top-left corner of the tile grid: columns count right from Origin.X
            // and rows count down from Origin.Y.
            string[] origin = dt.Select("name='Origin'")[0]["value"].ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            this.Origin = new PointClass()
            {
                X = Convert.ToDouble(origin[0]),
                Y = Convert.ToDouble(origin[1]),
                SpatialReference = sr
            };
            this.Visible = true;
        }
        #endregion
        public IEnvelope AreaOfInterest
        {
            get;
            set;
        }
        public bool Cached
        {
            get;
            set;
        }
        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="DrawPhase"></param>
        /// <param name="Display"></param>
        /// <param name="TrackCancel"></param>
        public void Draw(esriDrawPhase DrawPhase, ESRI.ArcGIS.Display.IDisplay Display, ITrackCancel TrackCancel)
        {
            // A layer that never loaded a database has no connection and draws nothing.
            if (!this.Visible || !this.Valid)
                return;
            if (DrawPhase == esriDrawPhase.esriDPGeography)
            {
                Display.Filter = disFilter;
                Display.StartDrawing(Display.hDC, 0);
                try
                {
                    // The scale is normalised to 96 DPI, the same basis GetImage uses to convert
                    // ground units to pixels.
                    using (Graphics gc = Graphics.FromHdc(new System.IntPtr(Display.hDC)))
                    GetImage(Display.DisplayTransformation.FittedBounds, gc, Display.DisplayTransformation.ScaleRatio * 96 / Display.DisplayTransformation.Resolution);
                }
                finally
                {
                    Display.FinishDrawing();
                }
            }
          
        }

        /// <summary>
        /// Chooses a level for the display scale, fetches the tiles covering the visible area, and
        /// draws the mosaic at its screen position. The unclipped envelope is still used for the
        /// pixel offset, because it is the edge of the visible screen.
        /// </summary>
        private void GetImage(IEnvelope envelope, Graphics gc, double scale)
        {
            if (envelope == null)
                return;

            IEnvelope ext = new EnvelopeClass()
            {
                SpatialReference = envelope.SpatialReference,
                XMax = envelope.XMax,
                XMin = envelope.XMin,
                YMax = envelope.YMax,
                YMin = envelope.YMin
            };
            // The shared spatial reference is copied onto FullExtent before Intersect, so the clip
            // happens in one reference. When the comparison does not report a match, the view is
            // not clipped at all.
            if (GeoDBAPI.SpatialReferenceCompare(ext.SpatialReference, this.FullExtent.SpatialReference))
            {
                FullExtent.SpatialReference = ext.SpatialReference;
                ext.Intersect(FullExtent);
                if (ext.IsEmpty)
                    return;
            }

            // Scales decrease as the index grows, so this picks the first level whose scale is
            // below the display scale, which is the coarsest level finer than the view. With
            // scales 1000000, 500000 and 250000, a view scale of 600000 picks index 1. A view
            // scale of 100000 matches nothing and falls back to the last, finest level.
            int Index = -1;
            for(int i=0;i<this.Scales.Length;i++)
            {
                if(scale>this.Scales[i])
                {
                    Index = i;
                    break;
                }
            }
            if (Index < 0)
                Index = this.Scales.Length - 1;
            // xRes is the ground width of one tile at the chosen level.
            double xRes = Resolutions[Index] * TileSize;

            // The end indices are rounded to 4 decimals before Ceiling, so floating noise such as
            // 4.0000000001 does not add an extra row or column. For example, with origin X 0, xRes
            // 512, XMin 1000 and XMax 2048, SX is 1 and EX is 4, giving columns 1 to 3.
            int SX = (int)Math.Floor((ext.XMin - Origin.X) / xRes);
            int EX = (int)Math.Ceiling(Math.Round((ext.XMax - Origin.X) / xRes, 4));

            int SY = (int)Math.Floor((Origin.Y - ext.YMax) / xRes);
            int EY = (int)Math.Ceiling(Math.Round((Origin.Y - ext.YMin) / xRes, 4));

            // The bitmap is exactly (EX-SX) by (EY-SY) tiles, with tile (SY,SX) at pixel 0,0.
            using (Bitmap bmp = new Bitmap((EX - SX) * TileSize, (EY - SY) * TileSize))
            {
                using (Graphics gs = Graphics.FromImage(bmp))
                {
                        gs.Clear(Color.Transparent);
                        bool hasData=false;
                        for (int i = SY; i < EY; i++)
                        {
                            for (int j = SX; j < EX; j++)
                            {
                                Image img = GetImage(Index, i, j);
                                if (img != null)
                                {
                                    hasData = true;
                                    gs.DrawImage(img, (j - SX) * TileSize, (i - SY) * TileSize);
                                    img.Dispose();
                                    img = null;
                                }
                            }
                        }
                        if (hasData)
                        {
                            double transX = (this.Origin.X - envelope.XMin) / (scale * 0.0254 / 96);//displayedBounds对象的左边缘X坐标
                            double transY = (envelope.YMax - this.Origin.Y) / (scale * 0.0254 / 96);//displayedBounds对象的上边缘Y坐标
                            // mRes is the on-screen pixel size of one tile: the tile's pixels
                            // times the ratio of the level scale to the view scale. A level at
                            // 500000 drawn at 600000 gives 512 × 0.833, about 426.7 px.
                            double mRes = this.Scales[Index] / scale * TileSize;

                            // The mosaic's top-left corner is the grid origin's screen position
                            // plus SX columns and SY rows of mRes pixels each.
                            double destX = transX + mRes * SX;
                            double destY = transY + mRes * SY;
                            double destH = mRes * (EY - SY);
                            double destW = mRes * (EX - SX);
                            
                            gc.DrawImage(bmp, (float)destX, (float)destY, (float)destW, (float)destH);
                        }
                }
               
            }
          
        }

        /// <summary>
        /// Builds a mosaic at a chosen level rather than one picked by scale; -1 or any value at or
        /// above Level selects the finest level. The caller owns the returned bitmap and must
        /// dispose it. Null is returned only for a null envelope or one outside FullExtent. If an
        /// exception occurs, the partly filled TilesImage is returned instead.
        /// </summary>
        public TilesImage GetImage(IEnvelope envelope,int pLevel=-1)
        {
            TilesImage ti=new TilesImage();
            try
            {
                if (envelope == null)
                    return null;
                int LodIndex = pLevel;
                if (LodIndex == -1 || LodIndex >= this.Level)
                    LodIndex = this.Level - 1;

                IEnvelope ext = new EnvelopeClass()
                {
                    SpatialReference = envelope.SpatialReference,
                    XMax = envelope.XMax,
                    XMin = envelope.XMin,
                    YMax = envelope.YMax,
                    YMin = envelope.YMin
                };
                ext.Intersect(FullExtent);
                if (ext.IsEmpty)
                    return null;
                double xRes = this.Resolutions[LodIndex] * TileSize;

                int SX = (int)Math.Floor((ext.XMin - Origin.X) / xRes);
                int EX = (int)Math.Ceiling(Math.Round((ext.XMax - Origin.X) / xRes, 4));

                int SY = (int)Math.Floor((Origin.Y - ext.YMax) / xRes);
                int EY = (int)Math.Ceiling(Math.Round((Origin.Y - ext.YMin) / xRes, 4));

                // This bitmap is not disposed here because it is handed to the caller through
                // ti.Img.
                Bitmap bmp = new Bitmap((EX - SX) * TileSize, (EY - SY) * TileSize);
                int ImageEmptyCount = 0;
                int tileCount = 0;
               
                using (Graphics gs = Graphics.FromImage(bmp))
                {
                    gs.Clear(Color.Transparent);

                    for (int i = SY; i < EY; i++)
                    {
                        for (int j = SX; j < EX; j++)
                        {
                            tileCount++;
                            Image img = GetImage(LodIndex, i, j);
                            if (img != null)
                            {
                                gs.DrawImage(img, (j - SX) * TileSize, (i - SY) * TileSize);
                                img.Dispose();
                                img = null;
                            }
                            else
                            {
                                ImageEmptyCount++;
                            }
                        }
                    }
                }
                  
                // ImgCount and NullImgCount let a caller tell how much of the block had tiles. For
                // example, 6 tiles with 2 missing gives 6 and 2.
                ti.ImgCount = tileCount;
                ti.NullImgCount = ImageEmptyCount;

                // The geographic position of the bitmap's top-left pixel, which is the grid origin
                // moved SX tiles right and SY tiles down. Together with Resolution, it lets a
                // caller georeference the image.
                ti.Origin = new PointClass();
                ti.Origin.X = Origin.X + SX * TileSize * Resolutions[LodIndex];
                ti.Origin.Y = Origin.Y - SY * TileSize * Resolutions[LodIndex];
                ti.Origin.SpatialReference = this.SpatialReference;
                ti.Resolution = Resolutions[LodIndex];

                ti.Img = bmp;
                return ti;
            }
            catch (Exception)
            {
                return ti;
            }
            
        }

        /// <summary>
        /// Returns null for a missing row, a value that is not a byte array, or an empty blob. The
        /// row is the tile index counted downward from Origin.Y.
        /// </summary>
        private Image GetImage(int level, int row, int column)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(this.conn))
            {
                cmd.CommandText = string.Format("select tile_data from tiles where zoom_level={0} and tile_row ={1} and tile_column={2}", level, row, column);
                object o= cmd.ExecuteScalar();
                if (o != null&&o as byte[]!=null)
                {
                    byte[] buf=(byte[])o;
                    if (buf.Length > 0)
                    {
                        // The stream is left open because an image created with Image.FromStream
                        // needs its stream for as long as the image is used.
                        MemoryStream ms = new MemoryStream();
                        ms.Write(buf, 0, buf.Length);
                        ms.Position = 0;
                        return System.Drawing.Image.FromStream(ms);
                    }
                }
                return null;
            }

        }
      

        public double MaximumScale
        {
            get;
            set;
        }
        public double MinimumScale
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// Event - visibleChanged
        /// </summary>
        public event ILayerEvents_VisibilityChangedEventHandler VisibilityChanged;
        public bool ShowTips
        {
            get;
            set;
        }
        public ISpatialReference SpatialReference
        {
            get;
            set;
        }
        /// <summary>
        /// Only the geography phase is reported, which matches the only phase Draw handles.
        /// </summary>
        public int SupportedDrawPhases
        {
            get
            {
                return (int)esriDrawPhase.esriDPGeography;
            }
        }
        /// <summary>
        /// True from a successful LoadFromDB until Dispose clears the connection.
        /// </summary>
        public bool Valid
        {
            get
            {
                return conn != null;
            }
        }
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                // DrawingPropsDirty is set and VisibilityChanged is raised only on a real change,
                // so assigning the same value does nothing.
                if (visible!=value)
                {
                    this.DrawingPropsDirty = true;
                    visible = value;
                    if (VisibilityChanged != null)
                        VisibilityChanged(visible);
                }
            }
        }
        public string get_TipText(double x, double y, double Tolerance)
        {
            return "";
        }
        /// <summary>
        /// After this, Valid is false and Draw returns at once. A later Load or LoadFromDB opens a
        /// new connection.
        /// </summary>
        public void Dispose()
        {
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }
        }
        public void GetClassID(out Guid pClassID)
        {
            pClassID = this.GetType().GUID;
        }
        public void GetSizeMax(out _ULARGE_INTEGER pcbSize)
        {
            pcbSize = new _ULARGE_INTEGER();
            pcbSize.QuadPart = 0;
        }
        public void IsDirty()
        {
        }
        /// <summary>
        /// Reads values in the same order Save writes them, path then name. If the file no longer
        /// exists, the layer keeps its path and name but stays invalid.
        /// </summary>
        public void Load(IStream pstm)
        {
            VariantStreamIOClass io = new VariantStreamIOClass();
            io.Stream = pstm;
            try
            {
                DBPath = (string)io.Read();
                this.Name = (string)io.Read();
                if (!File.Exists(DBPath))
                    return;
                LoadFromDB(DBPath);

            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(io);
            }
        }
        public void Save(IStream pstm, int fClearDirty)
        {
            VariantStreamIOClass io = new VariantStreamIOClass();
            io.Stream = pstm;
            try
            {
                io.Write(DBPath);
                io.Write(this.Name);
            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(io);
            }
        }
        /// <summary>
        /// Extent and FullExtent are the same object, so changes made through one are seen through
        /// the other.
        /// </summary>
        public IEnvelope Extent
        {
            get
            {
                return FullExtent;
            }
        }
        public bool DrawingPropsDirty
        {
            get;
            set;
        }

        /// <summary>
        /// The filter object is created once in the constructor and given to the display on every
        /// geography draw.
        /// </summary>
        ITransparencyDisplayFilter disFilter;
    }
    
}
