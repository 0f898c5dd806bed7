/*
 * Creates a file geodatabase in the folder from the first argument or a new temporary one, adds a
 * polygon feature class with spatial reference 4527 and a DLMC text field, and fills it with two
 * squares through AddParcel. It then loads the features into a DataTable, fetches each one again
 * by OBJECTID to print its ellipse area, and runs the intersect helper with the same class as both
 * inputs, printing the output's feature count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.AE;
using TALDAVEL.Framework.AE.ExtensionMethod;
using TALDAVEL.Framework.AE.GPHelper;

// Makes a file geodatabase with two land parcels, prints their areas and intersects the class with itself.
class Program
{
    static void Main(string[] args)
    {
        // Without an argument, a GUID in "N" form (32 hex digits, no hyphens) makes the folder
        // name unique, so repeated runs never meet an existing demo.gdb.
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "taldavel_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        IWorkspaceAPI workspace = GeoDBAPI.CreateLocalWorkspace(Path.Combine(folder, "demo.gdb"));
        IFeatureClassAPI parcels = workspace.CreateFeatureClass("DLTB", GeoDBAPI.CreteSpatialReference(4527), esriGeometryType.esriGeometryPolygon);
        parcels.AddField("DLMC", esriFieldType.esriFieldTypeString, "地类名称");
        AddParcel(parcels, "水田", 39500000, 3320000);
        // This square starts 50 units east of the first, so the two 100-unit squares overlap in a
        // 50 by 100 strip.
        AddParcel(parcels, "旱地", 39500050, 3320000);

        DataTable table;
        parcels.QueryFeaturesToDataTable(null, 0, out table);
        foreach (DataRow row in table.Rows)
        {
            IGeometry shape = parcels.GetFeature(Convert.ToInt32(row["OBJECTID"])).Shape;
            Console.WriteLine("{0}: {1:F2} m2", row["DLMC"], shape.GetEllipseArea());
        }

        GPParamClass param = new GPParamClass
        {
            FirstFeatureClassPath = Path.Combine(folder, "demo.gdb", "DLTB"),
            SecondFeatureClassPath = Path.Combine(folder, "demo.gdb", "DLTB"),
            OutFeatureClassPath = Path.Combine(folder, "demo.gdb", "DLTB_Intersect"),
            IsGetOutPutFeature = true
        };
        IFeatureLayer output = null;
        // The next line dereferences output, so the helper must hand back a layer through this ref
        // argument.
        GeoprocessorHelper.IntersectAnalysis(param, ref output);
        Console.WriteLine("Intersect features: {0}", output.FeatureClass.FeatureCount(null));
    }

    static void AddParcel(IFeatureClassAPI parcels, string dlmc, double x, double y)
    {
        // Doubled braces are literal braces for string.Format; the ring runs (x,y), (x,y+100),
        // (x+100,y+100), (x+100,y) and back to (x,y), so x=39500000, y=3320000 closes a square
        // reaching 39500100, 3320100.
        IGeometry square = string.Format("{{\"rings\":[[[{0},{1}],[{0},{2}],[{3},{2}],[{3},{1}],[{0},{1}]]],\"spatialReference\":{{\"wkid\":4527}}}}",
            x, y, y + 100, x + 100).ToGeometry();
        parcels.AddFeature(new List<K_Field>
        {
            new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = square },
            new K_Field { Name = "DLMC", Type = esriFieldType.esriFieldTypeString, Value = dlmc }
        });
    }
}
