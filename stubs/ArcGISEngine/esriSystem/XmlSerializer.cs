// Stand-in for ArcGIS Engine: XMLSerializerClass / XMLPersistedObjectClass. A feature layer is written as its name, visibility, scale
// range, workspace path and class name and reopened from the workspace registry; IPersistStream objects as their stream; other values as their XML text.
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IXMLPersistedObject
    {
        object Object { get; set; }
    }

    public class XMLPersistedObjectClass : IXMLPersistedObject
    {
        public object Object { get; set; }
    }

    public interface IXMLSerializer
    {
        string SaveToString(object obj, object environment, object flags);
        object LoadFromString(string xml, object environment, object flags);
    }

    public class XMLSerializerClass : IXMLSerializer
    {
        /// <summary>
        /// This stub ignores environment and flags and writes its own element layout rather than
        /// the ArcGIS Engine XML schema. Only this stub's LoadFromString reads that layout back,
        /// whereas ArcGIS Engine honours its serializer flags and environment.
        /// </summary>
        public string SaveToString(object obj, object environment, object flags) => ToXml(obj).ToString(SaveOptions.DisableFormatting);

        /// <summary>
        /// Unlike ArcGIS Engine, which reads its own schema, this reads only this stub's element
        /// names and throws FormatException on any other root element.
        /// </summary>
        public object LoadFromString(string xml, object environment, object flags) => FromXml(XElement.Parse(xml));

        private static XElement ToXml(object obj)
        {
            switch (obj)
            {
                case null:
                    return new XElement("Null");
                case IXMLPersistedObject po:
                    return new XElement("XMLPersistedObject", ToXml(po.Object));
                case IFeatureLayer layer:
                    IDataset ds = (IDataset)layer.FeatureClass;
                    return new XElement("FeatureLayer", new XElement("Name", layer.Name), new XElement("Visible", layer.Visible),
                        new XElement("MinimumScale", layer.MinimumScale), new XElement("MaximumScale", layer.MaximumScale),
                        new XElement("WorkspacePath", ds.Workspace.PathName), new XElement("ClassName", ds.Name));
                case IPersistStream ps:
                    var blob = new MemoryBlobStreamClass();
                    ps.Save(blob, 0);
                    return new XElement("PersistStream", new XAttribute("type", obj.GetType().AssemblyQualifiedName), Convert.ToBase64String(blob.Data.ToArray()));
                case IConvertible c:
                    return new XElement("Value", new XAttribute("type", obj.GetType().AssemblyQualifiedName), c.ToString(CultureInfo.InvariantCulture));
                default:
                    var ser = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                    var sw = new StringWriter();
                    ser.Serialize(sw, obj);
                    return new XElement("Object", new XAttribute("type", obj.GetType().AssemblyQualifiedName), sw.ToString());
            }
        }

        private static object FromXml(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "Null":
                    return null;
                case "XMLPersistedObject":
                    return new XMLPersistedObjectClass { Object = e.HasElements ? FromXml((XElement)e.FirstNode) : null };
                case "FeatureLayer":
                    string path = (string)e.Element("WorkspacePath");
                    IFeatureWorkspace fws = WorkspaceRegistry.Find(path) as IFeatureWorkspace
                        ?? throw new InvalidOperationException("Workspace not open: " + path);
                    return new FeatureLayerClass { Name = (string)e.Element("Name"), Visible = (bool)e.Element("Visible"), MinimumScale = (double)e.Element("MinimumScale"),
                        MaximumScale = (double)e.Element("MaximumScale"), FeatureClass = fws.OpenFeatureClass((string)e.Element("ClassName")) };
                case "PersistStream":
                    var ps = (IPersistStream)Activator.CreateInstance(Type.GetType((string)e.Attribute("type"), true));
                    var blob = new MemoryBlobStreamClass();
                    byte[] bytes = Convert.FromBase64String(e.Value);
                    blob.Data.Write(bytes, 0, bytes.Length);
                    ps.Load(blob);
                    return ps;
                case "Value":
                    Type t = Type.GetType((string)e.Attribute("type"), true);
                    return t.IsEnum ? Enum.Parse(t, e.Value) : Convert.ChangeType(e.Value, t, CultureInfo.InvariantCulture);
                case "Object":
                    var ser = new System.Xml.Serialization.XmlSerializer(Type.GetType((string)e.Attribute("type"), true));
                    return ser.Deserialize(new StringReader(e.Value));
                default:
                    throw new FormatException("Not an XMLSerializer document: " + e.Name);
            }
        }
    }
}
