// Stand-in for ArcGIS Engine: a bitmap-backed display (draws into the HDC of a System.Drawing graphics) and its transformation.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public enum esriDisplayFilterFlags
    {
        esriDisplayFilterSchemaOnly = 1
    }

    public interface IDisplayFilter
    {
    }

    public interface ITransparencyDisplayFilter : IDisplayFilter
    {
        int BackgroundRGB { get; set; }
        esriDisplayFilterFlags Flags { get; set; }
        short Transparency { get; set; }
    }

    public class TransparencyDisplayFilterClass : ITransparencyDisplayFilter
    {
        public int BackgroundRGB { get; set; }
        public esriDisplayFilterFlags Flags { get; set; }
        public short Transparency { get; set; }
    }

    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public interface IDisplayTransformation
    {
        IEnvelope VisibleBounds { get; set; }
        IEnvelope FittedBounds { get; }
        tagRECT DeviceFrame { get; set; }
        double Resolution { get; set; }
        double ScaleRatio { get; }
    }

    public class DisplayTransformationClass : IDisplayTransformation
    {
        public IEnvelope VisibleBounds { get; set; }
        public tagRECT DeviceFrame { get; set; }
        public double Resolution { get; set; } = 96;

        private int PixelWidth => Math.Max(1, DeviceFrame.right - DeviceFrame.left);
        private int PixelHeight => Math.Max(1, DeviceFrame.bottom - DeviceFrame.top);

        public IEnvelope FittedBounds
        {
            get
            {
                IEnvelope v = VisibleBounds;
                if (v == null) return null;
                double w = v.XMax - v.XMin, h = v.YMax - v.YMin;
                double upp = Math.Max(w / PixelWidth, h / PixelHeight);
                double cx = (v.XMin + v.XMax) / 2, cy = (v.YMin + v.YMax) / 2;
                double fw = upp * PixelWidth / 2, fh = upp * PixelHeight / 2;
                return new EnvelopeClass { XMin = cx - fw, YMin = cy - fh, XMax = cx + fw, YMax = cy + fh, SpatialReference = v.SpatialReference };
            }
        }

        // Map units (meters) per pixel turned into a scale at Resolution dots per inch.
        public double ScaleRatio
        {
            get
            {
                IEnvelope f = FittedBounds;
                // Map units are always taken as meters in this stub, whereas ArcGIS accounts for
                // the units of the display transformation.
                return f == null ? 0 : (f.XMax - f.XMin) / PixelWidth * Resolution / 0.0254;
            }
        }
    }

    public interface IDisplay
    {
        long hDC { get; }
        IDisplayFilter Filter { get; set; }
        IDisplayTransformation DisplayTransformation { get; set; }
        void StartDrawing(long hDC, short cacheID);
        void FinishDrawing();
    }

    public class SimpleDisplayClass : IDisplay
    {
        private int depth;
        public long hDC { get; private set; }
        public IDisplayFilter Filter { get; set; }
        public IDisplayTransformation DisplayTransformation { get; set; } = new DisplayTransformationClass();

        public void StartDrawing(long hDC, short cacheID)
        {
            this.hDC = hDC;
            depth++;
        }

        public void FinishDrawing()
        {
            if (depth > 0) depth--;
        }
    }
}
