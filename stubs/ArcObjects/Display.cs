// Stand-in for ArcObjects' ESRI.ArcGIS.Display and ESRI.ArcGIS.Framework (the GIS engine can't be
// had): colours and symbols keep what they are given. A style file is read in a plain text form:
// one item per line, TAB-separated, lines starting with # skipped:
//   class (Line Symbols, Fill Symbols)  name  red,green,blue  width
// a line item becomes a simple line symbol, a fill item a simple fill symbol with a solid outline.
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESRI.ArcGIS.Display
{
    public interface ISymbol { }
    public interface IColor { byte Transparency { get; set; } }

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
        public byte Transparency { get; set; } = 255;
    }

    public enum esriIPictureType { esriIPictureBitmap = 0, esriIPictureEMF = 1, esriIPictureGIF = 2, esriIPictureJPG = 3, esriIPicturePNG = 4 }
    public enum esriSimpleFillStyle { esriSFSSolid = 0, esriSFSNull = 1, esriSFSHollow = 1, esriSFSCross = 6 }
    public enum esriSimpleLineStyle { esriSLSSolid = 0, esriSLSDash = 1, esriSLSDot = 2, esriSLSNull = 5 }

    public interface IPictureMarkerSymbol : ISymbol
    {
        void CreateMarkerSymbolFromFile(esriIPictureType type, string file);
        esriIPictureType PictureType { get; }
        string PictureFile { get; }
        double Angle { get; set; }
        IColor BitmapTransparencyColor { get; set; }
        double Size { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
    }

    public class PictureMarkerSymbolClass : IPictureMarkerSymbol
    {
        /// <summary>
        /// This stub only checks that the file exists and then records the type and path.
        /// ArcObjects loads the picture here, but the image is never read in this stub, so a file
        /// that exists but is not a picture of that type still succeeds.
        /// </summary>
        public void CreateMarkerSymbolFromFile(esriIPictureType type, string file)
        {
            if (!File.Exists(file)) throw new FileNotFoundException(file);
            PictureType = type;
            PictureFile = file;
        }

        public esriIPictureType PictureType { get; private set; }
        public string PictureFile { get; private set; }
        public double Angle { get; set; }
        public IColor BitmapTransparencyColor { get; set; }
        public double Size { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }

    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public interface ISimpleLineSymbol : ILineSymbol { esriSimpleLineStyle Style { get; set; } }

    public class SimpleLineSymbolClass : ISimpleLineSymbol
    {
        public IColor Color { get; set; }
        public double Width { get; set; }
        public esriSimpleLineStyle Style { get; set; }
    }

    public interface ISimpleFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        esriSimpleFillStyle Style { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public class SimpleFillSymbolClass : ISimpleFillSymbol
    {
        public IColor Color { get; set; }
        public esriSimpleFillStyle Style { get; set; }
        public ILineSymbol Outline { get; set; }
    }

    public interface IClassifyGEN { UID ClassID { get; } }

    public class EqualIntervalClass : IClassifyGEN
    {
        /// <summary>
        /// ClassID holds a plain name in this stub, where ArcObjects gives the class's GUID string.
        /// </summary>
        public UID ClassID { get; } = new UID { Value = "EqualInterval" };
    }

    public interface IStyleGalleryItem
    {
        string Name { get; }
        string Category { get; }
        object Item { get; }
    }

    public interface IEnumStyleGalleryItem { IStyleGalleryItem Next(); }

    public interface IStyleGallery
    {
        IEnumStyleGalleryItem get_Items(string className, string styleSet, string category);
    }

    public interface IStyleGalleryStorage { void AddFile(string path); void RemoveFile(string path); }

    internal class StyleGalleryItem : IStyleGalleryItem
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public object Item { get; set; }
    }

    internal class EnumStyleGalleryItem : IEnumStyleGalleryItem
    {
        readonly IEnumerator<IStyleGalleryItem> _items;
        public EnumStyleGalleryItem(IEnumerable<IStyleGalleryItem> items) { _items = items.ToList().GetEnumerator(); }
        public IStyleGalleryItem Next() { return _items.MoveNext() ? _items.Current : null; }
    }
}

namespace ESRI.ArcGIS.Framework
{
    using ESRI.ArcGIS.Display;

    /// <summary>Holds the items of the style files added to it, by file and class.</summary>
    public class StyleGalleryClass : IStyleGallery, IStyleGalleryStorage
    {
        readonly Dictionary<string, List<string[]>> _files = new Dictionary<string, List<string[]>>();

        public void AddFile(string path)
        {
            _files[path] = File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t')).ToList();
        }

        public void RemoveFile(string path) { _files.Remove(path); }

        /// <summary>
        /// Category is never used to filter here: every item of the class comes back, stamped with
        /// the category asked for. ArcObjects returns only the items of that category and keeps
        /// each item's own category.
        /// </summary>
        public IEnumStyleGalleryItem get_Items(string className, string styleSet, string category)
        {
            return new EnumStyleGalleryItem(_files.Where(f => string.IsNullOrEmpty(styleSet) || f.Key == styleSet)
                .SelectMany(f => f.Value).Where(i => i[0] == className).Select(i => (IStyleGalleryItem)new StyleGalleryItem
                {
                    Name = i[1],
                    Category = category,
                    Item = Symbol(i[0], i[2], double.Parse(i[3], System.Globalization.CultureInfo.InvariantCulture)),
                }));
        }

        static ISymbol Symbol(string className, string rgb, double width)
        {
            var c = rgb.Split(',').Select(int.Parse).ToArray();
            var line = new SimpleLineSymbolClass { Color = new RgbColorClass { Red = c[0], Green = c[1], Blue = c[2] }, Width = width };
            if (className == "Fill Symbols")
                return new SimpleFillSymbolClass { Color = line.Color, Outline = new SimpleLineSymbolClass { Color = line.Color, Width = width } };
            return line;
        }
    }
}
