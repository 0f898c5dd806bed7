// Stand-in for ArcGIS Engine: ESRI JSON geometry reading and writing ({"x","y"}, {"points"}, {"paths"}, {"rings"} with "spatialReference").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Geometry
{
    public class JSONReaderClass : IJSONReader
    {
        internal object Value;
        public void ReadFromString(string json) { int pos = 0; Value = Json.Read(json ?? "", ref pos); }
    }

    public class JSONWriterClass : IJSONWriter
    {
        internal StringBuilder Buffer = new StringBuilder();
        public void WriteToString() { Buffer.Clear(); }
        public byte[] GetStringBuffer() { return Encoding.UTF8.GetBytes(Buffer.ToString()); }
    }

    public class JSONConverterGeometry
    {
        /// <summary>
        /// The name and writeZM arguments are ignored, so no property name and no Z or M values are
        /// ever written. Only IPoint, IEnvelope and this stub's own multipoint, polyline and
        /// polygon classes are accepted; any other geometry throws NotSupportedException.
        /// </summary>
        public void WriteGeometry(IJSONWriter writer, object name, IGeometry geometry, bool writeZM)
        {
            var sb = ((JSONWriterClass)writer).Buffer;
            sb.Append('{');
            switch (geometry)
            {
                case IPoint p: sb.Append("\"x\":").Append(Json.Num(p.X)).Append(",\"y\":").Append(Json.Num(p.Y)); break;
                case MultipointClass m: sb.Append("\"points\":").Append(Json.Coords(m.Pts)); break;
                case PolylineClass pl: sb.Append("\"paths\":[").Append(string.Join(",", pl.Parts.Select(x => Json.Coords(x.Pts)))).Append(']'); break;
                case PolygonClass pg: sb.Append("\"rings\":[").Append(string.Join(",", pg.Parts.Select(x => Json.Coords(x.Pts)))).Append(']'); break;
                case IEnvelope e:
                    sb.Append("\"xmin\":").Append(Json.Num(e.XMin)).Append(",\"ymin\":").Append(Json.Num(e.YMin))
                      .Append(",\"xmax\":").Append(Json.Num(e.XMax)).Append(",\"ymax\":").Append(Json.Num(e.YMax));
                    break;
                default: throw new NotSupportedException("Geometry type not supported in JSON: " + geometry.GeometryType);
            }
            var sr = geometry.SpatialReference;
            if (sr != null)
            {
                sb.Append(",\"spatialReference\":{");
                if (sr.FactoryCode > 0) sb.Append("\"wkid\":").Append(sr.FactoryCode);
                else sb.Append("\"wkt\":").Append(Json.Str(SpatialReferenceWkt.ToWkt(sr)));
                sb.Append('}');
            }
            sb.Append('}');
        }

        /// <summary>
        /// The geometryType, hasZ and hasM arguments are ignored. The shape is picked only by which
        /// key the object holds, tried in the order x, points, paths, rings, xmin, and no Z or M
        /// values are read. In ArcObjects, geometryType tells the converter what to read.
        /// </summary>
        public IGeometry ReadGeometry(IJSONReader reader, esriGeometryType geometryType, bool hasZ, bool hasM)
        {
            var o = ((JSONReaderClass)reader).Value as Dictionary<string, object>;
            if (o == null) throw new ArgumentException("JSON text is not a geometry object.");
            ISpatialReference sr = null;
            if (o.TryGetValue("spatialReference", out object srv) && srv is Dictionary<string, object> srd)
            {
                // A WKID that FromWkid cannot build becomes an UnknownCoordinateSystemClass that
                // keeps only the code, not a projected or geographic system.
                if (srd.TryGetValue("wkid", out object w) && w is double wd) sr = SpatialReferenceWkt.FromWkid((int)wd) ?? new UnknownCoordinateSystemClass { FactoryCode = (int)wd };
                else if (srd.TryGetValue("wkt", out object t) && t is string ts) sr = SpatialReferenceWkt.Parse(ts);
            }
            IGeometry g;
            if (o.ContainsKey("x"))
            {
                var p = new PointClass();
                if (o["x"] is double x && o["y"] is double y) { p.X = x; p.Y = y; }
                g = p;
            }
            else if (o.ContainsKey("points")) g = new MultipointClass { Pts = Points(o["points"]) };
            else if (o.ContainsKey("paths"))
            {
                var pl = new PolylineClass();
                foreach (var part in (List<object>)o["paths"]) pl.Parts.Add(new PathClass { Pts = Points(part) });
                g = pl;
            }
            else if (o.ContainsKey("rings"))
            {
                var pg = new PolygonClass();
                foreach (var part in (List<object>)o["rings"]) pg.Parts.Add(new RingClass { Pts = Points(part) });
                g = pg;
            }
            else if (o.ContainsKey("xmin"))
            {
                var e = new EnvelopeClass();
                e.PutCoords((double)o["xmin"], (double)o["ymin"], (double)o["xmax"], (double)o["ymax"]);
                g = e;
            }
            else throw new ArgumentException("JSON text is not a geometry object.");
            g.SpatialReference = sr;
            return g;
        }

        private static List<PointClass> Points(object coords)
        {
            return ((List<object>)coords).Cast<List<object>>().Select(c => new PointClass { X = (double)c[0], Y = (double)c[1] }).ToList();
        }
    }

    public class JSONConverterGeometryClass : JSONConverterGeometry { }

    internal static class Json
    {
        public static string Num(double v) { return v.ToString("R", CultureInfo.InvariantCulture); }
        public static string Coords(IEnumerable<PointClass> pts) { return "[" + string.Join(",", pts.Select(p => "[" + Num(p.X) + "," + Num(p.Y) + "]")) + "]"; }
        public static string Str(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        public static object Read(string s, ref int pos)
        {
            Ws(s, ref pos);
            if (pos >= s.Length) throw new FormatException("Unexpected end of JSON.");
            char c = s[pos];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                pos++; Ws(s, ref pos);
                if (s[pos] == '}') { pos++; return d; }
                while (true)
                {
                    Ws(s, ref pos);
                    var key = (string)Read(s, ref pos);
                    Ws(s, ref pos); Expect(s, ref pos, ':');
                    d[key] = Read(s, ref pos);
                    Ws(s, ref pos);
                    if (s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return d;
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                pos++; Ws(s, ref pos);
                if (s[pos] == ']') { pos++; return l; }
                while (true)
                {
                    l.Add(Read(s, ref pos));
                    Ws(s, ref pos);
                    if (s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return l;
                }
            }
            if (c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (s[pos] != '"')
                {
                    if (s[pos] == '\\')
                    {
                        pos++;
                        char e = s[pos];
                        if (e == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(pos + 1, 4), 16)); pos += 4; }
                        else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
                    }
                    else sb.Append(s[pos]);
                    pos++;
                }
                pos++;
                return sb.ToString();
            }
            int start = pos;
            while (pos < s.Length && "+-.eE0123456789truefalsnNa".IndexOf(s[pos]) >= 0) pos++;
            var tok = s.Substring(start, pos - start);
            if (tok == "true") return true;
            if (tok == "false") return false;
            if (tok == "null") return null;
            if (tok == "NaN") return double.NaN;
            double v;
            if (!double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) throw new FormatException("Bad JSON near position " + start);
            return v;
        }

        private static void Ws(string s, ref int pos) { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }
        private static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c) throw new FormatException("Expected '" + c + "' in JSON at position " + pos);
            pos++;
        }
    }
}
