// Stand-in for ArcGIS Engine: ESRI.ArcGIS.ADF.ComReleaser releases only real COM objects.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.ADF
{
    public class ComReleaser : IDisposable
    {
        private readonly List<object> managed = new List<object>();

        public void ManageLifetime(object o)
        {
            if (o != null) managed.Add(o);
        }

        public static void ReleaseCOMObject(object o)
        {
            if (o != null && Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
        }

        public void Dispose()
        {
            foreach (object o in managed) ReleaseCOMObject(o);
            managed.Clear();
        }
    }
}
