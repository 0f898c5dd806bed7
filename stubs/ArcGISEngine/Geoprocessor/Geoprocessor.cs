// Stand-in for ArcGIS Engine: the managed Geoprocessor. Execute runs a stand-in tool (GPToolBase) through a GPToolRun;
// a failure leaves esriJobFailed and the messages (no exception), as src/ checks the result's Status.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
    public class Geoprocessor
    {
        private readonly Dictionary<string, object> environment = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private List<string> messages = new List<string>();

        public bool OverwriteOutput { get; set; }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<ToolExecutedEventArgs> ToolExecuted;

        public int MessageCount { get { return messages.Count; } }

        public string GetMessage(int index) { return messages[index]; }

        /// <summary>
        /// This stub ignores severity and joins every message with a newline, unlike ArcGIS Engine,
        /// which returns only the messages at the requested severity.
        /// </summary>
        public string GetMessages(ref object severity) { return string.Join("\n", messages); }

        public void SetEnvironmentValue(string name, object value) { environment[name] = value; }

        internal object GetEnvironmentValue(string name)
        {
            object v;
            return environment.TryGetValue(name, out v) ? v : null;
        }

        /// <summary>
        /// trackCancel is ignored here, so the run cannot be cancelled. A failed tool also comes
        /// back as a result marked esriJobFailed, unlike ArcGIS Engine, whose Execute throws a
        /// COMException when the tool fails.
        /// </summary>
        public object Execute(IGPProcess process, ITrackCancel trackCancel)
        {
            GPResult result = new GPResult();
            Run(process, result);
            return result;
        }

        public IGeoProcessorResult ExecuteAsync(IGPProcess process)
        {
            GPResult result = new GPResult { Status = esriJobStatus.esriJobExecuting };
            Task.Run(() =>
            {
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(result, ProgressChangedType.Progress));
                Run(process, result);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(result, ProgressChangedType.Message));
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(result,
                    result.Status == esriJobStatus.esriJobSucceeded ? ProgressChangedType.Succeeded : ProgressChangedType.Failed));
                ToolExecuted?.Invoke(this, new ToolExecutedEventArgs(result));
            });
            return result;
        }

        internal void Run(IGPProcess process, GPResult result)
        {
            string name = process == null ? "(null)" : process.GetType().Name;
            List<string> msgs = new List<string> { "Executing: " + name, "Start Time: " + DateTime.Now.ToString("F") };
            messages = msgs;
            GPToolRun run = new GPToolRun(this, msgs);
            try
            {
                GPToolBase tool = process as GPToolBase;
                if (tool == null) run.Fail("ERROR 000816: The tool is not valid.");
                tool.Run(run);
                msgs.Add("Succeeded at " + DateTime.Now.ToString("F"));
                result.Output = run.Output;
                result.Messages = msgs;
                result.Status = esriJobStatus.esriJobSucceeded;
            }
            catch (Exception ex)
            {
                msgs.Add(ex is GPToolException ? ex.Message : "ERROR 999999: Error executing function. " + ex.Message);
                msgs.Add("Failed to execute (" + name + ").");
                msgs.Add("Failed at " + DateTime.Now.ToString("F"));
                result.Messages = msgs;
                result.Status = esriJobStatus.esriJobFailed;
            }
        }
    }

    internal class GPToolException : Exception
    {
        public GPToolException(string message) : base(message) { }
    }
}
