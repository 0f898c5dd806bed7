/*
 * Holds the settings for one processing run in a single serializable object: input and output
 * feature class paths, up to three feature layers, tolerance, coordinate systems, join and
 * statistics options, and nested transformation values. Each layer object is stored as a string
 * through GeoDBAPI.SerialzedPersist. The properties typed as interfaces carry XmlIgnore, so an
 * XmlSerializer round trip writes only the strings and paths. The layer getters rebuild the object
 * from that string on every read, so the string is the state that a deserialized instance carries.
 */
using TALDAVEL.Framework.AE.GPHelper;

namespace TALDAVEL.Framework.AE.GPHelper
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.DataInteroperabilityTools;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class GPParamClass
    {
        private string strFirstFeatureLayer;
        private string strSecondFeatureLayer;
        private string strThirdFeatureLayer;
        private IFeatureLayer  secondFeatureLayer;
        private IFeatureLayer  thirdFeatureLayer;
        private IFeatureLayer firstFeatureLayer;
        public List<string> ListInFeatureClassPath { get; set; }

        public string FirstFeatureClassPath { get; set; }
        public string SecondFeatureClassPath { get; set; }
        [XmlIgnore]
        public IFeatureClass FirstFeatureClass
        {
            get
            {
                // Reads FirstFeatureLayer, so each access deserializes the stored string again; a
                // null layer gives a null class through the ?. operator.
                return FirstFeatureLayer?.FeatureClass;
            }
        }
        [XmlIgnore]
        public IFeatureClass SecondFeatureClass
        {
            get
            {
                return SecondFeatureLayer?.FeatureClass;
            }
        }


        /// <summary>
        /// This string is the persisted form of FirstFeatureLayer, and setting it directly changes
        /// what the next FirstFeatureLayer read returns.
        /// </summary>
        public string StrFirstFeatureLayer
        {
            get { return strFirstFeatureLayer; }
            set { strFirstFeatureLayer = value; }
        }

        [XmlIgnore]
        public IFeatureLayer FirstFeatureLayer
        {
            get
            {
                // The field is overwritten from the string on every get, so the instance handed to
                // the setter is not what comes back; the as cast yields null when the rebuilt
                // object is not an IFeatureLayer.
                firstFeatureLayer = GeoDBAPI.DeSerialzedPersist(strFirstFeatureLayer) as IFeatureLayer;
                return firstFeatureLayer;
            }
            set 
            {
                firstFeatureLayer = value;
                // Keeping the string is what lets the layer survive XML serialization, which skips
                // the object itself.
                strFirstFeatureLayer = GeoDBAPI.SerialzedPersist(value);
            }
        }

        /// <summary>
        /// Unlike FirstFeatureLayer, this layer has no string form, so XML serialization drops it.
        /// </summary>
        [XmlIgnore]
        public IFeatureLayer FirstFeatureLayer2
        {
            get; set;
        }


        public string StrSecondFeatureLayer
        {
            get { return strSecondFeatureLayer; }
            set { strSecondFeatureLayer = value; }
        }
        [XmlIgnore]
        public IFeatureLayer SecondFeatureLayer
        {
            get
            {
                secondFeatureLayer = GeoDBAPI.DeSerialzedPersist(strSecondFeatureLayer) as IFeatureLayer;
                return secondFeatureLayer;
            } set
            {
                secondFeatureLayer = value;
                // Writing through StrSecondFeatureLayer has the same effect as assigning the field
                // directly, because that setter does nothing else.
                StrSecondFeatureLayer = GeoDBAPI.SerialzedPersist(value);
            }
        }


        public string StrThirdFeatureLayer
        {
            get { return strThirdFeatureLayer; }
            set { strThirdFeatureLayer = value; }
        }
        [XmlIgnore]
        public IFeatureLayer ThirdFeatureLayer
        {
            get
            {
                thirdFeatureLayer = GeoDBAPI.DeSerialzedPersist(strThirdFeatureLayer) as IFeatureLayer;
                return thirdFeatureLayer;
            }
            set
            {
                thirdFeatureLayer = value;
                StrThirdFeatureLayer = GeoDBAPI.SerialzedPersist(value);
            }
        }
        public string OutFeatureClassPath { get; set; }
        public string Tolerance { get; set; }
        public string PreserveAttributes { get; set; }
        public string LableFeature { get; set; }
        public List<string> ListDissolveFiledName { get; set; }
        public int InputCoordinateSystemCode { get; set; }

        public string InputCoordinateSystem { get; set; }

        /// <summary>
        /// Not serialized; only the InputCoordinateSystem string and the InputCoordinateSystemCode
        /// integer next to it are written.
        /// </summary>
        [XmlIgnore]
        public ISpatialReference InputSpatialReference { get; set; }
        public string OutputCoordinateSystem { get; set; }
        public string Match_option { get; set; }
        public bool IsGetOutPutFeature { get; set; }
        public ProjectParamtersClass ParamtersClass { get; set; }
        public bool quxiaoxianfenge { get; set; }

        public string Inside { get; set; }

        public object Statistics_Fields { get; set; }

        public string Where_clause { get; set; }

        public EnumGPType GPType { get; set; }
        public string FcName { get; set; }

        public string Overlap_type { get; set; }

        public string Search_radius { get; set; }

        public string Join_type { get; set; }

        public  bool  JOIN_ONE_TO_ONE { get; set; }

        public string TempGDBPath { get; set; }

        public string Join_Attributes { get; set; }

        public string XZQDM { get; set; }
    }

    /// <summary>
    /// Carries a named custom geographic transformation made of a code, a name, three translations,
    /// three rotations and a scale factor; GPParamClass holds it in ParamtersClass, so it
    /// serializes along with the run settings.
    /// </summary>
    public class ProjectParamtersClass
    {

        public string CustomGeographicTransformationName { get; set; }

        public string CustomGeographicTransformationMethod { get; set; }


        public int Code { get; set; }
        public string Name { get; set; }

        public double XTranslation { get; set; }
        public double YTranslation { get; set; }
        public double ZTranslation { get; set; }
        public double XRotate { get; set; }
        public double YRotate { get; set; }
        public double ZRotate { get; set; }

        public double ScaleFactor { get; set; }
    }
}
