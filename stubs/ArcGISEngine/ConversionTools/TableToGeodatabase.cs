// Stand-in for ArcGIS Engine: the TableToGeodatabase geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class TableToGeodatabase : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object Input_Table { get; set; }
        public object Output_Geodatabase { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunTableToGeodatabase(this); }
    }
}
