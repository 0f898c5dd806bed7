// Stand-in for ArcGIS Engine: progress event of Geoprocessor.ExecuteAsync.
using System;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
    public enum ProgressChangedType
    {
        Failed,
        Message,
        Progress,
        Succeeded
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        internal ProgressChangedEventArgs(IGeoProcessorResult2 result, ProgressChangedType type)
        {
            GPResult = result;
            ProgressChangedType = type;
        }

        public IGeoProcessorResult2 GPResult { get; }
        public ProgressChangedType ProgressChangedType { get; }
    }
}
