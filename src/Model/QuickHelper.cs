using System.Collections.Generic;

namespace TALDAVEL.Framework.AE.Model
{
    public class QuickHelper
    {
        public static List<QuickImpOrExpType> GetDefaultQuickType()
        {
            // Builds the fixed list of three quick import and export formats: E00, ACAD and
            // Coverage. Each entry is a QuickImpOrExpType holding a source kind, a short name and
            // extension text, and a fresh list is returned on every call, so callers may change
            // it.
            List<QuickImpOrExpType> list = new List<QuickImpOrExpType>(){new QuickImpOrExpType(){
                // Each DataExtensions value uses the description|pattern layout of a file dialog
                // filter; the ACAD entry has three such pairs, while Coverage holds a bare name.
                DataType="File/Directory",
                DataSortName ="E00",
                DataExtensions="E00(*.e00)|*.e00"},
            
            new QuickImpOrExpType(){
                DataType="File",
                DataSortName="ACAD",
                DataExtensions ="CAD(*.dxf;*.dwg)|*.dxf;*.dwg|Dwg文件|*.dwg|Dxf文件|*.dxf"
            },
            new QuickImpOrExpType(){
                DataType="File",
                DataSortName ="Coverage",
                DataExtensions ="Coverage"}
            
            };

            return list;
        }
    }

    public class QuickImpOrExpType
    {
        public string DataType { get; set; }

        public string DataSortName { get; set; }

        public string DataExtensions { get; set; }
    }

}
