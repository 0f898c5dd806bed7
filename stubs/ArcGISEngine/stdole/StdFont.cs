// Stand-in for ArcGIS Engine: stdole font (property holder).
namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
        decimal Size { get; set; }
    }

    public class StdFontClass : IFontDisp
    {
        public string Name { get; set; } = "Arial";
        public decimal Size { get; set; } = 8;
    }
}
