// Stand-in for ArcGIS Engine: hook helper and map/page layout/toolbar controls (property holders).
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.Controls
{
    public interface IHookHelper
    {
        object Hook { get; set; }
        IActiveView ActiveView { get; }
    }

    public class HookHelperClass : IHookHelper
    {
        public object Hook { get; set; }

        public IActiveView ActiveView => ViewOf(Hook);

        private static IActiveView ViewOf(object hook)
        {
            switch (hook)
            {
                case IMapControlDefault m: return m.ActiveView;
                case IPageLayoutControlDefault p: return p.ActiveView;
                case IActiveView v: return v;
                default: return null;
            }
        }
    }

    internal static class MxDocument
    {
        // a map document is an OLE compound file: it starts with this signature
        private static readonly byte[] Signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        public static bool Check(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return false;
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext != ".mxd" && ext != ".mxt" && ext != ".pmf") return false;
            byte[] head = new byte[Signature.Length];
            using (FileStream stream = File.OpenRead(fileName))
                return stream.Read(head, 0, head.Length) == head.Length && head.SequenceEqual(Signature);
        }
    }

    public interface IMapControlDefault
    {
        IMap Map { get; set; }
        IActiveView ActiveView { get; }
        object CustomProperty { get; set; }
        string DocumentFilename { get; set; }
        ITool CurrentTool { get; set; }
        bool CheckMxFile(string fileName);
    }

    public class MapControlClass : IMapControlDefault
    {
        public IMap Map { get; set; } = new MapClass();
        public IActiveView ActiveView => Map as IActiveView;
        public object CustomProperty { get; set; }
        public string DocumentFilename { get; set; }
        public ITool CurrentTool { get; set; }
        public bool CheckMxFile(string fileName) => MxDocument.Check(fileName);
    }

    public interface IPageLayoutControlDefault
    {
        IActiveView ActiveView { get; }
        object CustomProperty { get; set; }
        string DocumentFilename { get; set; }
        bool CheckMxFile(string fileName);
    }

    public class PageLayoutControlClass : IPageLayoutControlDefault
    {
        /// <summary>
        /// In this stub the active view is a map, whereas the ArcGIS page layout control's active
        /// view is its page layout.
        /// </summary>
        public IActiveView ActiveView { get; } = new MapClass();
        public object CustomProperty { get; set; }
        public string DocumentFilename { get; set; }
        public bool CheckMxFile(string fileName) => MxDocument.Check(fileName);
    }

    public interface IToolbarControlDefault
    {
        object CustomProperty { get; set; }
    }

    public class ToolbarControlClass : IToolbarControlDefault
    {
        public object CustomProperty { get; set; }
    }
}
