// Stand-in for ArcGIS Engine: ESRI WKT reading and writing, WKIDs by rule (4490, 4326, CGCS2000 3-degree GK zones 4513-4554).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Geometry
{
    internal sealed class WktNode
    {
        public string Key;
        public List<object> Args = new List<object>();   // WktNode, or a raw token (quoted text keeps its quotes)

        public string Name { get { return Args.Count > 0 && Args[0] is string s ? s.Trim('"') : ""; } }
        public WktNode Child(string key) { return Args.OfType<WktNode>().FirstOrDefault(n => string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase)); }
        public IEnumerable<WktNode> Children(string key) { return Args.OfType<WktNode>().Where(n => string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase)); }
        public double Number(int i) { return double.Parse((string)Args[i], CultureInfo.InvariantCulture); }

        public double Parameter(string name)
        {
            var p = Children("PARAMETER").FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));
            return p == null ? 0 : p.Number(1);
        }

        // numbers are written in one canonical form, however they were read
        public override string ToString()
        {
            return Key + "[" + string.Join(",", Args.Select(a => a is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)
                ? SpatialReferenceWkt.Num(v) : a.ToString())) + "]";
        }
    }

    internal static class SpatialReferenceWkt
    {
        public static ISpatialReference Parse(string esriWkt)
        {
            var text = (esriWkt ?? "").Trim();
            if (text.IndexOf('[') < 0 && text.IndexOf('(') < 0) throw new ArgumentException("Not a spatial reference text: " + text);
            int pos = 0;
            var node = ReadNode(text, ref pos);
            switch (node.Key.ToUpperInvariant())
            {
                case "PROJCS": return new ProjectedCoordinateSystemClass(node);
                case "GEOGCS": return new GeographicCoordinateSystemClass(node);
                default: return new UnknownCoordinateSystemClass();
            }
        }

        public static string ToWkt(ISpatialReference sr)
        {
            var b = sr as SpatialReferenceBase;
            if (b == null || b.Node == null || b is UnknownCoordinateSystemClass) return "UNKNOWNCS[\"Unknown\"]";
            return b.Node.ToString();
        }

        /// <summary>
        /// Only WKIDs 4490, 4326 and 4513–4554 are built here, and any other code gives null. The
        /// real spatial reference factory covers its full list of codes.
        /// </summary>
        public static ISpatialReference FromWkid(int wkid)
        {
            const string cgcs = "GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
            string wkt = null;
            if (wkid == 4490) wkt = cgcs;
            else if (wkid == 4326) wkt = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
            else if (wkid >= 4513 && wkid <= 4533)
            {
                int zone = wkid - 4488;
                wkt = Gk("CGCS2000_3_Degree_GK_Zone_" + zone, cgcs, zone * 1000000.0 + 500000, zone * 3);
            }
            else if (wkid >= 4534 && wkid <= 4554)
            {
                int cm = 75 + (wkid - 4534) * 3;
                wkt = Gk("CGCS2000_3_Degree_GK_CM_" + cm + "E", cgcs, 500000, cm);
            }
            return wkt == null ? null : Parse(wkt);
        }

        private static string Gk(string name, string gcs, double fe, double cm)
        {
            return "PROJCS[\"" + name + "\"," + gcs + ",PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\"," + Num(fe) + "],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\","
                + Num(cm) + "],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        }

        internal static string Num(double v)
        {
            var s = v.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains(".") || s.Contains("E") ? s : s + ".0";
        }

        /// <summary>
        /// Without an AUTHORITY node, a code is found only for the WGS 1984 and CGCS2000 geographic
        /// systems and for the CGCS2000 3-degree Gauss-Kruger projections; every other system gets
        /// 0. For example, a central meridian of 117 with false easting 39500000 gives zone 39 and
        /// returns 4527. The same meridian with false easting 500000 returns 4534 + 14 = 4548.
        /// </summary>
        internal static int Wkid(WktNode node)
        {
            var auth = node.Child("AUTHORITY");
            if (auth != null && auth.Args.Count > 1 && int.TryParse(((string)auth.Args[1]).Trim('"'), out int code)) return code;
            var key = node.Key.ToUpperInvariant();
            if (key == "GEOGCS") return Gcs(node);
            if (key != "PROJCS") return 0;
            var gcs = node.Child("GEOGCS");
            if (gcs == null || Gcs(gcs) != 4490) return 0;
            var proj = node.Child("PROJECTION");
            var pn = proj == null ? "" : proj.Name.ToUpperInvariant();
            if (pn != "GAUSS_KRUGER" && pn != "TRANSVERSE_MERCATOR") return 0;
            double fe = node.Parameter("False_Easting"), cm = node.Parameter("Central_Meridian");
            if (node.Parameter("False_Northing") != 0 || node.Parameter("Latitude_Of_Origin") != 0) return 0;
            if (cm % 3 != 0) return 0;
            int z = (int)(cm / 3);
            if (fe == z * 1000000.0 + 500000 && z >= 25 && z <= 45) return 4488 + z;
            if (fe == 500000 && cm >= 75 && cm <= 135) return 4534 + (int)(cm - 75) / 3;
            return 0;
        }

        private static int Gcs(WktNode gcs)
        {
            var datum = gcs.Child("DATUM");
            var dn = datum == null ? "" : datum.Name.ToUpperInvariant();
            if (dn.Contains("CHINA_2000") || dn.Contains("CGCS2000") || dn.Contains("CGCS_2000")) return 4490;
            if (dn.Contains("WGS_1984") || dn == "WGS84") return 4326;
            return 0;
        }

        private static WktNode ReadNode(string s, ref int pos)
        {
            SkipWs(s, ref pos);
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_')) pos++;
            var node = new WktNode { Key = s.Substring(start, pos - start) };
            SkipWs(s, ref pos);
            if (pos >= s.Length || (s[pos] != '[' && s[pos] != '(')) throw new ArgumentException("Bad WKT near position " + pos);
            pos++;
            while (true)
            {
                SkipWs(s, ref pos);
                if (pos >= s.Length) throw new ArgumentException("Unterminated WKT");
                char c = s[pos];
                if (c == ']' || c == ')') { pos++; break; }
                if (c == ',') { pos++; continue; }
                if (c == '"')
                {
                    int e = s.IndexOf('"', pos + 1);
                    if (e < 0) throw new ArgumentException("Unterminated WKT text");
                    node.Args.Add(s.Substring(pos, e - pos + 1));
                    pos = e + 1;
                    continue;
                }
                int t = pos;
                while (t < s.Length && s[t] != ',' && s[t] != ']' && s[t] != ')' && s[t] != '[' && s[t] != '(') t++;
                if (t < s.Length && (s[t] == '[' || s[t] == '(')) node.Args.Add(ReadNode(s, ref pos));
                else { node.Args.Add(s.Substring(pos, t - pos).Trim()); pos = t; }
            }
            return node;
        }

        private static void SkipWs(string s, ref int pos) { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }
    }
}
