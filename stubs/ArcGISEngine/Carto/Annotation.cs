// Stand-in for ArcGIS Engine: Carto annotation property holders and FDOGraphicsLayerFactoryClass.
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IAnnotateLayerProperties
    {
        string Class { get; set; }
        bool FeatureLinked { get; set; }
        bool AddUnplacedToGraphicsContainer { get; set; }
        bool CreateUnplacedElements { get; set; }
        bool DisplayAnnotation { get; set; }
        bool UseOutput { get; set; }
    }

    public interface IAnnotationExpressionEngine
    {
    }

    /// <summary>
    /// An empty marker in this stub that evaluates nothing, whereas the ArcGIS class parses
    /// VBScript label expressions.
    /// </summary>
    public class AnnotationVBScriptEngineClass : IAnnotationExpressionEngine
    {
    }

    public interface ILabelEngineLayerProperties
    {
        ITextSymbol Symbol { get; set; }
        int SymbolID { get; set; }
        IAnnotationExpressionEngine ExpressionParser { get; set; }
        string Expression { get; set; }
        bool IsExpressionSimple { get; set; }
        double Offset { get; set; }
    }

    public interface IAnnotateLayerTransformationProperties
    {
        double ReferenceScale { get; set; }
        esriUnits Units { get; set; }
        double ScaleRatio { get; set; }
    }

    public class LabelEngineLayerPropertiesClass : IAnnotateLayerProperties, ILabelEngineLayerProperties, IAnnotateLayerTransformationProperties
    {
        public string Class { get; set; } = "Default";
        public bool FeatureLinked { get; set; }
        public bool AddUnplacedToGraphicsContainer { get; set; }
        public bool CreateUnplacedElements { get; set; } = true;
        public bool DisplayAnnotation { get; set; } = true;
        public bool UseOutput { get; set; } = true;
        public ITextSymbol Symbol { get; set; } = new TextSymbolClass();
        public int SymbolID { get; set; }
        public IAnnotationExpressionEngine ExpressionParser { get; set; }
        public string Expression { get; set; } = "";
        public bool IsExpressionSimple { get; set; } = true;
        public double Offset { get; set; }
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; }
        public double ScaleRatio { get; set; } = 1;
    }

    public interface IAnnotateLayerPropertiesCollection
    {
        void Add(IAnnotateLayerProperties item);
    }

    public class AnnotateLayerPropertiesCollectionClass : IAnnotateLayerPropertiesCollection
    {
        private readonly List<IAnnotateLayerProperties> items = new List<IAnnotateLayerProperties>();
        public void Add(IAnnotateLayerProperties item) => items.Add(item);
    }

    public interface IGraphicsLayerScale
    {
        double ReferenceScale { get; set; }
        esriUnits Units { get; set; }
    }

    public class GraphicsLayerScaleClass : IGraphicsLayerScale
    {
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; }
    }

    public interface IOverposterProperties
    {
    }

    public class BasicOverposterPropertiesClass : IOverposterProperties
    {
    }

    public interface IAnnotationLayer
    {
    }

    public class FDOGraphicsLayerClass : FeatureLayerClass, IAnnotationLayer
    {
    }

    public interface IAnnotationLayerFactory
    {
        IAnnotationLayer CreateAnnotationLayer(IFeatureWorkspace workspace, IFeatureDataset featureDataset, string name, IGeometryDef geometryDef,
            UID instanceCLSID, IAnnotateLayerPropertiesCollection annoProps, IGraphicsLayerScale referenceScale, ISymbolCollection symbolCollection,
            bool autoCreate, bool updateOnModify, bool useOutput, bool overwriteFeatureClass, IOverposterProperties overposterProperties, string configKeyword);
    }

    public class FDOGraphicsLayerFactoryClass : IAnnotationLayerFactory
    {
        public IAnnotationLayer CreateAnnotationLayer(IFeatureWorkspace workspace, IFeatureDataset featureDataset, string name, IGeometryDef geometryDef,
            UID instanceCLSID, IAnnotateLayerPropertiesCollection annoProps, IGraphicsLayerScale referenceScale, ISymbolCollection symbolCollection,
            bool autoCreate, bool updateOnModify, bool useOutput, bool overwriteFeatureClass, IOverposterProperties overposterProperties, string configKeyword)
        {
            // Only the name, workspace or dataset, geometryDef and overwriteFeatureClass are used
            // here; the annotation properties, reference scale, symbols, flags and config keyword
            // are ignored, whereas ArcGIS stores annotation classes, reference scale and symbols
            // with the new class.
            IFeatureClass featureClass = AnnotationFeatureClassDescriptionClass.Create(workspace, featureDataset, name, null, geometryDef, overwriteFeatureClass);
            return new FDOGraphicsLayerClass { Name = name, FeatureClass = featureClass };
        }
    }
}
