// Stand-in for ArcGIS Engine: the result object returned by Geoprocessor.Execute / ExecuteAsync.
using System.Collections.Generic;

namespace ESRI.ArcGIS.Geoprocessing
{
    internal class GPResult : IGeoProcessorResult2
    {
        public esriJobStatus Status { get; set; } = esriJobStatus.esriJobNew;
        public List<string> Messages { get; set; } = new List<string>();
        public object Output { get; set; }

        public int MessageCount { get { return Messages.Count; } }
        public string GetMessage(int index) { return Messages[index]; }
        /// <summary>
        /// Severity is ignored here; ArcGIS Engine returns only messages of that severity.
        /// </summary>
        public string GetMessages(int severity) { return string.Join("\n", Messages); }

        public object GetOutput(int index)
        {
            if (index != 0 || Output == null) throw new System.ArgumentOutOfRangeException(nameof(index), "The result has no output " + index + ".");
            return new GPValue(Output);
        }
    }
}
