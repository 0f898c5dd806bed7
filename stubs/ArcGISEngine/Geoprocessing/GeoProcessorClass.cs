// Stand-in for ArcGIS Engine: the COM geoprocessor. Execute(name, parameters) runs only the stand-in's own tools
// (by tool name, parameters in the tool's order); toolboxes added by AddToolbox are not part of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessor;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGeoProcessor
    {
        bool OverwriteOutput { get; set; }
        int MessageCount { get; }
        void AddToolbox(string toolbox);
        object Execute(string name, IVariantArray parameters, ITrackCancel trackCancel);
        string GetMessage(int index);
        string GetMessages(ref object severity);
    }

    public class GeoProcessorClass : IGeoProcessor
    {
        private readonly ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
        private readonly List<string> toolboxes = new List<string>();

        public bool OverwriteOutput { get { return gp.OverwriteOutput; } set { gp.OverwriteOutput = value; } }
        public int MessageCount { get { return gp.MessageCount; } }
        public string GetMessage(int index) { return gp.GetMessage(index); }
        public string GetMessages(ref object severity) { return gp.GetMessages(ref severity); }

        /// <summary>
        /// Only stores the name, which nothing reads; ArcGIS Engine loads the toolbox so Execute
        /// can run its tools.
        /// </summary>
        public void AddToolbox(string toolbox) { toolboxes.Add(toolbox); }

        /// <summary>
        /// trackCancel is ignored, so no run can be cancelled, unlike ArcGIS Engine.
        /// </summary>
        public object Execute(string name, IVariantArray parameters, ITrackCancel trackCancel)
        {
            string toolName = name.Split('_')[0];
            Type type = typeof(GPToolBase).Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(GPToolBase))
                && !t.IsAbstract && string.Equals(t.Name, toolName, StringComparison.OrdinalIgnoreCase));
            if (type == null)
                throw new InvalidOperationException("ERROR 000732: Tool " + name + " is not known to the geoprocessor (the stand-in runs its own tools only).");
            GPToolBase tool = (GPToolBase)Activator.CreateInstance(type);
            PropertyInfo[] props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            int count = parameters == null ? 0 : parameters.Count;
            for (int i = 0; i < count && i < props.Length; i++) props[i].SetValue(tool, parameters.get_Element(i));
            GPResult result = new GPResult();
            gp.Run(tool, result);
            return result;
        }
    }
}
