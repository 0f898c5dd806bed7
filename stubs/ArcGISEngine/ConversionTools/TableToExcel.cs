// Stand-in for ArcGIS Engine: the TableToExcel geoprocessing tool (parameters as src/ sets them; run by GPToolRun.Conversion).
namespace ESRI.ArcGIS.ConversionTools
{
    public class TableToExcel : ESRI.ArcGIS.Geoprocessor.GPToolBase
    {
        public object Input_Table { get; set; }
        public object Output_Excel_File { get; set; }
        internal override void Run(ESRI.ArcGIS.Geoprocessor.GPToolRun run) { run.RunTableToExcel(this); }
    }
}
