// Stand-in for ArcGIS Engine: the FeatureClassToShapefile geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class FeatureClassToShapefile : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object Input_Features { get; set; }
        public object Output_Folder { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunFeatureClassToShapefile(this); }
    }
}
