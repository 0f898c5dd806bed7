// Stand-in for ArcGIS Engine: the engine editor, one edit state per process shared by every EngineEditorClass;
// it drives the edit session and operations of the workspace it edits.
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Controls
{
    public enum esriEngineEditState
    {
        esriEngineStateNotEditing = 0,
        esriEngineStateEditing = 1,
        esriEngineStateEditingUnfocused = 2
    }

    public interface IEngineEditor
    {
        esriEngineEditState EditState { get; }
        void StartEditing(IWorkspace workspace, IMap map);
        void StartOperation();
        void StopOperation();
        void AbortOperation();
        void StopEditing(bool saveChanges);
    }

    public interface IEngineEditLayers
    {
        IFeatureLayer TargetLayer { get; }
        void SetTargetLayer(IFeatureLayer layer, int subtype);
    }

    public class EngineEditorClass : IEngineEditor, IEngineEditLayers
    {
        private static readonly object Gate = new object();
        private static esriEngineEditState state;
        private static IWorkspace workspace;
        private static IMap map;
        private static IFeatureLayer targetLayer;
        private static bool inOperation;

        public esriEngineEditState EditState { get { lock (Gate) return state; } }
        public IFeatureLayer TargetLayer { get { lock (Gate) return targetLayer; } }

        public void StartEditing(IWorkspace workspace, IMap map)
        {
            lock (Gate)
            {
                EngineEditorClass.workspace = workspace;
                EngineEditorClass.map = map;
                (workspace as IWorkspaceEdit)?.StartEditing(true);
                state = esriEngineEditState.esriEngineStateEditing;
            }
        }

        public void StartOperation()
        {
            lock (Gate)
            {
                inOperation = state == esriEngineEditState.esriEngineStateEditing;
                if (inOperation) (workspace as IWorkspaceEdit)?.StartEditOperation();
            }
        }

        public void StopOperation()
        {
            lock (Gate)
            {
                if (inOperation) (workspace as IWorkspaceEdit)?.StopEditOperation();
                inOperation = false;
            }
        }

        public void AbortOperation()
        {
            lock (Gate)
            {
                if (inOperation) (workspace as IWorkspaceEdit)?.AbortEditOperation();
                inOperation = false;
            }
        }

        public void StopEditing(bool saveChanges)
        {
            lock (Gate)
            {
                (workspace as IWorkspaceEdit)?.StopEditing(saveChanges);
                state = esriEngineEditState.esriEngineStateNotEditing;
                workspace = null;
                map = null;
                targetLayer = null;
                inOperation = false;
            }
        }

        public void SetTargetLayer(IFeatureLayer layer, int subtype)
        {
            // The subtype argument is ignored in this stub, whereas ArcGIS also sets it as the
            // target subtype.
            lock (Gate) targetLayer = layer;
        }
    }
}
