// Stand-in for ArcObjects' ESRI.ArcGIS.Carto and the raster types of Geodatabase and
// DataSourcesRaster (the GIS engine can't be had): layers and renderers keep what they are
// given; a raster's bands and statistics are read through GDAL.
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>
    /// Holder for the engine's named indexed properties, so that <c>Symbol[i] = …</c> keeps its form;
    /// the values are kept by index, in order.
    /// </summary>
    public class Indexed<T>
    {
        readonly SortedDictionary<int, T> _values = new SortedDictionary<int, T>();
        public T this[int index]
        {
            get { return _values.TryGetValue(index, out T value) ? value : default(T); }
            set { _values[index] = value; }
        }
        public int Count { get { return _values.Count; } }
    }

    /// <summary>Holder for a property indexed by heading and class, as <c>Label[0, i] = …</c>.</summary>
    public class Indexed2<T>
    {
        readonly Dictionary<Tuple<int, int>, T> _values = new Dictionary<Tuple<int, int>, T>();
        public T this[int heading, int index]
        {
            get { return _values.TryGetValue(Tuple.Create(heading, index), out T value) ? value : default(T); }
            set { _values[Tuple.Create(heading, index)] = value; }
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IRaster { }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRasterBandCollection
    {
        int Count { get; }
        IRasterBand Item(int index);
    }

    public interface IRasterBand
    {
        /// <summary>Counts of 256 equal bins between Minimum and Maximum; null until computed.</summary>
        double[] Histogram { get; }
        double Minimum { get; }
        double Maximum { get; }
        void ComputeStatsAndHist();
    }

    /// <summary>A raster dataset opened by GDAL.</summary>
    public class Raster : IRaster, IRasterBandCollection
    {
        public string Path { get; private set; }
        public Raster(string path)
        {
            OSGeo.GDAL.Gdal.AllRegister();
            using (var dataset = OSGeo.GDAL.Gdal.Open(path, OSGeo.GDAL.Access.GA_ReadOnly)) Count = dataset.RasterCount;
            Path = path;
        }
        public int Count { get; private set; }
        public IRasterBand Item(int index) { return new RasterBand(Path, index + 1); }
    }

    public class RasterBand : IRasterBand
    {
        readonly string _path;
        readonly int _number;
        internal RasterBand(string path, int number) { _path = path; _number = number; }
        public double[] Histogram { get; private set; }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }

        public void ComputeStatsAndHist()
        {
            using (var dataset = OSGeo.GDAL.Gdal.Open(_path, OSGeo.GDAL.Access.GA_ReadOnly))
            {
                var band = dataset.GetRasterBand(_number);
                var values = new double[band.XSize * band.YSize];
                band.ReadRaster(0, 0, band.XSize, band.YSize, values, band.XSize, band.YSize, 0, 0);
                var minMax = new double[2];
                band.ComputeRasterMinMax(minMax, 0);
                Minimum = minMax[0];
                Maximum = minMax[1];
                var histogram = new double[256];
                double width = (Maximum - Minimum) / 256;
                foreach (double v in values)
                    histogram[width == 0 ? 0 : Math.Min(255, (int)((v - Minimum) / width))]++;
                Histogram = histogram;
            }
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public interface IFeatureLayer
    {
        IFeatureClass FeatureClass { get; set; }
        string Name { get; set; }
    }

    public class FeatureLayerClass : IFeatureLayer
    {
        public IFeatureClass FeatureClass { get; set; }
        public string Name { get; set; }
    }

    public interface IFeatureRenderer { }

    public interface IClassBreaksRenderer : IFeatureRenderer
    {
        string Field { get; set; }
        int BreakCount { get; set; }
        bool SortClassesAscending { get; set; }
        Indexed<ISymbol> Symbol { get; }
        Indexed<double> Break { get; }
        Indexed<string> Label { get; }
        Indexed<string> Description { get; }
    }

    public class ClassBreaksRendererClass : IClassBreaksRenderer
    {
        public string Field { get; set; }
        public int BreakCount { get; set; }
        public bool SortClassesAscending { get; set; }
        public Indexed<ISymbol> Symbol { get; } = new Indexed<ISymbol>();
        public Indexed<double> Break { get; } = new Indexed<double>();
        public Indexed<string> Label { get; } = new Indexed<string>();
        public Indexed<string> Description { get; } = new Indexed<string>();
    }

    public interface IUniqueValueRenderer : IFeatureRenderer
    {
        int FieldCount { get; set; }
        void set_Field(int index, string field);
        string get_Field(int index);
        void AddValue(string value, string heading, ISymbol symbol);
        int ValueCount { get; }
        string get_Value(int index);
        ISymbol get_Symbol(string value);
        void set_Label(string value, string label);
        string get_Label(string value);
    }

    public class UniqueValueRendererClass : IUniqueValueRenderer
    {
        readonly Dictionary<int, string> _fields = new Dictionary<int, string>();
        readonly List<string> _values = new List<string>();
        readonly Dictionary<string, ISymbol> _symbols = new Dictionary<string, ISymbol>();
        readonly Dictionary<string, string> _labels = new Dictionary<string, string>();
        public int FieldCount { get; set; }
        public void set_Field(int index, string field) { _fields[index] = field; }
        public string get_Field(int index) { return _fields[index]; }

        public void AddValue(string value, string heading, ISymbol symbol)
        {
            if (!_values.Contains(value)) _values.Add(value);
            _symbols[value] = symbol;
        }

        public int ValueCount { get { return _values.Count; } }
        public string get_Value(int index) { return _values[index]; }
        public ISymbol get_Symbol(string value) { return _symbols[value]; }
        public void set_Label(string value, string label) { _labels[value] = label; }
        public string get_Label(string value) { return _labels[value]; }
    }

    public interface IRasterRenderer
    {
        IRaster Raster { get; set; }
        void Update();
    }

    public interface IRasterLayer
    {
        IRaster Raster { get; }
        IRasterRenderer Renderer { get; set; }
        void CreateFromFilePath(string path);
    }

    public class RasterLayerClass : IRasterLayer
    {
        public IRaster Raster { get; private set; }
        public IRasterRenderer Renderer { get; set; }
        public void CreateFromFilePath(string path) { Raster = new Raster(path); }
    }

    public interface IRasterClassifyUIProperties
    {
        UID ClassificationMethod { get; set; }
    }

    public interface IRasterClassifyColorRampRenderer
    {
        int ClassCount { get; set; }
        Indexed<ISymbol> Symbol { get; }
        Indexed<double> Break { get; }
        Indexed<string> Label { get; }
        Indexed<string> Description { get; }
    }

    /// <summary>Update classifies the first band into ClassCount equal intervals from its statistics: break 0 is the minimum, break i + 1 ends class i; set breaks replace them.</summary>
    public class RasterClassifyColorRampRendererClass : IRasterClassifyColorRampRenderer, IRasterRenderer, IRasterClassifyUIProperties
    {
        public int ClassCount { get; set; }
        public Indexed<ISymbol> Symbol { get; } = new Indexed<ISymbol>();
        public Indexed<double> Break { get; } = new Indexed<double>();
        public Indexed<string> Label { get; } = new Indexed<string>();
        public Indexed<string> Description { get; } = new Indexed<string>();
        /// <summary>
        /// ClassificationMethod is only stored in this stub and Update always uses equal intervals,
        /// unlike the engine's renderer, which classifies by the chosen method.
        /// </summary>
        public UID ClassificationMethod { get; set; }
        public IRaster Raster { get; set; }

        public void Update()
        {
            if (Break.Count > 0 || ClassCount == 0) return;
            var band = ((IRasterBandCollection)Raster).Item(0);
            if (band.Histogram == null) band.ComputeStatsAndHist();
            for (int i = 0; i <= ClassCount; i++)
                Break[i] = band.Minimum + (band.Maximum - band.Minimum) * i / ClassCount;
        }
    }

    public interface IRasterUniqueValueRenderer
    {
        int HeadingCount { get; set; }
        void set_ClassCount(int heading, int count);
        int get_ClassCount(int heading);
        void AddValue(int heading, int index, object value);
        object get_Value(int heading, int index);
        Indexed2<ISymbol> Symbol { get; }
        Indexed2<string> Label { get; }
    }

    public class RasterUniqueValueRendererClass : IRasterUniqueValueRenderer, IRasterRenderer
    {
        readonly Dictionary<int, int> _classCounts = new Dictionary<int, int>();
        readonly Indexed2<object> _values = new Indexed2<object>();
        public int HeadingCount { get; set; }
        public void set_ClassCount(int heading, int count) { _classCounts[heading] = count; }
        public int get_ClassCount(int heading) { return _classCounts[heading]; }
        public void AddValue(int heading, int index, object value) { _values[heading, index] = value; }
        public object get_Value(int heading, int index) { return _values[heading, index]; }
        public Indexed2<ISymbol> Symbol { get; } = new Indexed2<ISymbol>();
        public Indexed2<string> Label { get; } = new Indexed2<string>();
        public IRaster Raster { get; set; }
        /// <summary>
        /// Update does nothing in this stub, unlike the engine's, which applies the renderer's
        /// settings to its raster.
        /// </summary>
        public void Update() { }
    }
}
