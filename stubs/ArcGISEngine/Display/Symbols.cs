// Stand-in for ArcGIS Engine: Display symbols and colors (property holders).
using System.Collections.Generic;
using stdole;

namespace ESRI.ArcGIS.Display
{
    public enum esriTextCase { esriTCNormal = 0, esriTCLowercase = 1, esriTCAllCaps = 2 }
    public enum esriTextHorizontalAlignment { esriTHALeft = 0, esriTHACenter = 1, esriTHARight = 2, esriTHAFull = 3 }
    public enum esriTextVerticalAlignment { esriTVATop = 0, esriTVACenter = 1, esriTVABaseline = 2, esriTVABottom = 3 }

    /// <summary>
    /// IColor has no members in this stub, unlike ArcObjects, where it carries properties such as
    /// RGB and Transparency.
    /// </summary>
    public interface IColor
    {
    }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    /// <summary>
    /// ISymbol is empty here, unlike ArcObjects, where it declares drawing members such as Draw,
    /// SetupDC and ResetDC.
    /// </summary>
    public interface ISymbol
    {
    }

    public interface ITextSymbol : ISymbol
    {
        IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Angle { get; set; }
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
    }

    public class TextSymbolClass : ITextSymbol
    {
        public IFontDisp Font { get; set; } = new StdFontClass();
        public IColor Color { get; set; } = new RgbColorClass();
        public double Angle { get; set; }
        public bool RightToLeft { get; set; }
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        public esriTextVerticalAlignment VerticalAlignment { get; set; }
        public double CharacterSpacing { get; set; }
        public esriTextCase Case { get; set; }
    }

    public interface ISymbolIdentifier2
    {
        int ID { get; }
    }

    public interface ISymbolCollection
    {
        void set_Symbol(int id, ISymbol symbol);
    }

    public interface ISymbolCollection2 : ISymbolCollection
    {
        void AddSymbol(ISymbol symbol, string name, out ISymbolIdentifier2 symbolID);
    }

    public class SymbolCollectionClass : ISymbolCollection2
    {
        private class Entry : ISymbolIdentifier2
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public ISymbol Symbol { get; set; }
        }

        private readonly SortedDictionary<int, Entry> entries = new SortedDictionary<int, Entry>();
        public void set_Symbol(int id, ISymbol symbol) => entries[id] = new Entry { ID = id, Symbol = symbol, Name = "" };

        public void AddSymbol(ISymbol symbol, string name, out ISymbolIdentifier2 symbolID)
        {
            int id = 0;
            while (entries.ContainsKey(id)) id++;
            var e = new Entry { ID = id, Name = name, Symbol = symbol };
            entries[id] = e;
            symbolID = e;
        }
    }
}
