// Stand-in for ArcGIS Engine: raised by Geoprocessor.ExecuteAsync when the tool has run.
using System;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
    public class ToolExecutedEventArgs : EventArgs
    {
        internal ToolExecutedEventArgs(IGeoProcessorResult2 result) { GPResult = result; }

        public IGeoProcessorResult2 GPResult { get; }
    }
}
