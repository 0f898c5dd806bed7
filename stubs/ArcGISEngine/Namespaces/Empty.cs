// Stand-in for ArcGIS Engine: namespaces that src/ only imports.
namespace ESRI.ArcGIS.Version { public class VersionManager { } }
