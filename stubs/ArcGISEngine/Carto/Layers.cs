// Stand-in for ArcGIS Engine: Carto layer interfaces and FeatureLayerClass.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriDrawPhase
    {
        esriDPGeography = 1,
        esriDPAnnotation = 2,
        esriDPSelection = 4
    }

    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Valid { get; }
        bool Cached { get; set; }
        bool ShowTips { get; set; }
        double MaximumScale { get; set; }
        double MinimumScale { get; set; }
        IEnvelope AreaOfInterest { get; }
        ISpatialReference SpatialReference { get; set; }
        int SupportedDrawPhases { get; }
        void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel);
        string get_TipText(double x, double y, double Tolerance);
    }

    public interface ILayerDrawingProperties
    {
        bool DrawingPropsDirty { get; set; }
    }

    public delegate void ILayerEvents_VisibilityChangedEventHandler(bool currentState);

    public interface ILayerEvents_Event
    {
        event ILayerEvents_VisibilityChangedEventHandler VisibilityChanged;
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
    }

    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
    }

    public interface IIdentify
    {
        IArray Identify(IGeometry pGeom);
    }

    public interface IRowIdentifyObject
    {
        object Row { get; }
    }

    public class RowIdentifyObject : IRowIdentifyObject
    {
        public object Row { get; set; }
    }

    public class FeatureLayerClass : IFeatureLayer, IIdentify, ILayerDrawingProperties, ILayerEvents_Event, IFeatureSelection
    {
        private bool visible = true;
        private ISpatialReference spatialReference;
        public IFeatureClass FeatureClass { get; set; }
        public ISelectionSet SelectionSet { get; set; } = new GdbSelectionSet(new List<int>());
        public string Name { get; set; }
        public bool Valid => FeatureClass != null;
        public bool Cached { get; set; }
        public bool ShowTips { get; set; }
        public double MaximumScale { get; set; }
        public double MinimumScale { get; set; }
        public bool DrawingPropsDirty { get; set; }
        public int SupportedDrawPhases => (int)esriDrawPhase.esriDPGeography;
        public event ILayerEvents_VisibilityChangedEventHandler VisibilityChanged;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                DrawingPropsDirty = true;
                VisibilityChanged?.Invoke(value);
            }
        }

        public IEnvelope AreaOfInterest => (FeatureClass as IGeoDataset)?.Extent;

        public ISpatialReference SpatialReference
        {
            get => spatialReference ?? (FeatureClass as IGeoDataset)?.SpatialReference;
            set => spatialReference = value;
        }

        /// <summary>
        /// Empty in this stub: nothing is drawn, whereas the ArcGIS layer renders its features on
        /// the display.
        /// </summary>
        public void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel)
        {
        }

        /// <summary>
        /// Always an empty tip in this stub; ArcGIS returns text of the feature found at the point.
        /// </summary>
        public string get_TipText(double x, double y, double Tolerance) => "";

        public IArray Identify(IGeometry pGeom)
        {
            IArray array = new ArrayClass();
            if (FeatureClass == null || pGeom == null || pGeom.IsEmpty) return array;
            ISpatialFilter filter = new SpatialFilterClass();
            filter.Geometry = pGeom;
            filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
            IFeatureCursor cursor = FeatureClass.Search(filter, false);
            IFeature feature;
            while ((feature = cursor.NextFeature()) != null)
                array.Add(new RowIdentifyObject { Row = feature });
            return array;
        }
    }

    public class RasterLayerClass
    {
    }

    public interface IRasterStretch
    {
    }
}
