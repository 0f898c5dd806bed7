// Stand-in for ArcGIS Engine: esriSystem interfaces, enums and small classes used by src/.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object unk);
    }

    public class ArrayClass : IArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object unk) => items.Add(unk);
    }

    public interface IVariantArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object element);
    }

    public class VarArrayClass : IVariantArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object element) => items.Add(element);
    }

    public interface IClone
    {
        IClone Clone();
    }

    public interface IName
    {
        object Open();
    }

    public interface ITrackCancel
    {
    }

    public class UID
    {
    }

    public enum esriUnits
    {
        esriUnknownUnits = 0,
        esriMeters = 9,
        esriDecimalDegrees = 10
    }

    public struct _ULARGE_INTEGER
    {
        public ulong QuadPart;
    }
}
