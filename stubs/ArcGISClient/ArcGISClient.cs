// Plain stand-in for the WPF mapping runtime (ESRI.ArcGIS.Client, .Local, .Geometry, .Symbols),
// which can't be had: the types and members that the program's map window uses, enough to
// build. It keeps what it is given and draws nothing; the licence call grants nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client")]

namespace ESRI.ArcGIS.Client
{
    public static class ArcGISRuntime
    {
        /// <summary>Takes the licence strings; this stand-in licenses nothing.</summary>
        public static void SetLicense(string standardLicense, string[] extensionLicenses) { }
        public static void Initialize() { }
    }

    public abstract class Layer : DependencyObject { }

    /// <summary>A layer of tiles, each fetched from the address that GetTileUrl gives.</summary>
    public abstract class TiledMapServiceLayer : Layer
    {
        public Envelope FullExtent { get; protected set; }
        public SpatialReference SpatialReference { get; protected set; }
        public TileInfo TileInfo { get; protected set; }
        public virtual void Initialize() { }
        public abstract string GetTileUrl(int level, int row, int col);
    }

    /// <summary>A tiling scheme: tile size, the top-left origin, one Lod per level.</summary>
    public class TileInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public MapPoint Origin { get; set; }
        public Lod[] Lods { get; set; }
    }

    public class Lod
    {
        public double Resolution { get; set; }
    }

    public class LayerCollection : ObservableCollection<Layer> { }

    /// <summary>The map: its layers and its extent; screen points map linearly onto the extent.</summary>
    public class Map : Control
    {
        public LayerCollection Layers { get; } = new LayerCollection();
        public bool IsLogoVisible { get; set; }
        public Envelope Extent { get; set; }

        public void Zoom(double factor)
        {
            double cx = (Extent.XMin + Extent.XMax) / 2, cy = (Extent.YMin + Extent.YMax) / 2;
            double hw = (Extent.XMax - Extent.XMin) / 2 / factor, hh = (Extent.YMax - Extent.YMin) / 2 / factor;
            Extent = new Envelope(cx - hw, cy - hh, cx + hw, cy + hh);
        }

        /// <summary>
        /// The screen point is mapped straight onto Extent, with none of the map rotation that the
        /// real Map takes into account. Before layout, a zero ActualWidth or ActualHeight is taken
        /// as 1 pixel.
        /// </summary>
        public MapPoint ScreenToMap(Point screen)
        {
            double w = Math.Max(1, ActualWidth), h = Math.Max(1, ActualHeight);
            return new MapPoint(Extent.XMin + screen.X / w * (Extent.XMax - Extent.XMin), Extent.YMax - screen.Y / h * (Extent.YMax - Extent.YMin));
        }
    }

    public class Graphic
    {
        public Geometry.Geometry Geometry { get; set; }
        public Symbol Symbol { get; set; }
        public bool Selected { get; set; }
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class GraphicMouseEventArgs : EventArgs
    {
        public Graphic Graphic { get; set; }
    }

    public class GraphicMouseButtonEventArgs : GraphicMouseEventArgs { }

    public class GraphicsLayer : Layer
    {
        public ObservableCollection<Graphic> Graphics { get; } = new ObservableCollection<Graphic>();
        public event EventHandler<GraphicMouseButtonEventArgs> MouseLeftButtonDown;
        public event EventHandler<GraphicMouseEventArgs> MouseMove;
    }

    public enum DrawMode { None, Point, Polyline, Polygon, Rectangle, Freehand }

    public class DrawEventArgs : EventArgs
    {
        public Geometry.Geometry Geometry { get; set; }
    }

    /// <summary>The drawing tool of a map; DrawComplete is raised with each finished shape.</summary>
    public class Draw
    {
        public Draw(Map map) { Map = map; }
        public Map Map { get; private set; }
        public LineSymbol LineSymbol { get; set; }
        public FillSymbol FillSymbol { get; set; }
        public DrawMode DrawMode { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Never raised here, so no finished shape ever reaches a handler. The real Draw raises it
        /// when the user completes a shape on the map while IsEnabled is set.
        /// </summary>
        public event EventHandler<DrawEventArgs> DrawComplete;
    }
}

namespace ESRI.ArcGIS.Client.Local
{
    /// <summary>A map service over a map package; without the local runtime it completes its start with an error.</summary>
    public class LocalMapService
    {
        public LocalMapService(string path) { Path = path; }
        public string Path { get; private set; }
        public event EventHandler<AsyncCompletedEventArgs> StartCompleted;

        public void Start()
        {
            Exception error = File.Exists(Path) ? (Exception)new NotSupportedException("no local map runtime") : new FileNotFoundException(Path);
            if (StartCompleted != null) StartCompleted(this, new AsyncCompletedEventArgs(error, false, null));
        }
    }

    public class ArcGISLocalDynamicMapServiceLayer : Layer
    {
        public ArcGISLocalDynamicMapServiceLayer(LocalMapService service) { Service = service; }
        public LocalMapService Service { get; private set; }
    }
}

namespace ESRI.ArcGIS.Client.Geometry
{
    public class SpatialReference
    {
        public SpatialReference() { }
        public SpatialReference(int wkid) { WKID = wkid; }
        public int WKID { get; set; }
    }

    public abstract class Geometry
    {
        public SpatialReference SpatialReference { get; set; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint() { }
        public MapPoint(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Envelope : Geometry
    {
        public Envelope(double xmin, double ymin, double xmax, double ymax) { XMin = xmin; YMin = ymin; XMax = xmax; YMax = ymax; }
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
    }

    public class PointCollection : ObservableCollection<MapPoint> { }

    public class Polygon : Geometry
    {
        public ObservableCollection<PointCollection> Rings { get; set; } = new ObservableCollection<PointCollection>();
    }
}

namespace ESRI.ArcGIS.Client.Symbols
{
    public abstract class Symbol { }

    public class LineSymbol : Symbol
    {
        public Brush Color { get; set; }
        public double Width { get; set; }
    }

    public class FillSymbol : Symbol
    {
        public Brush Fill { get; set; }
        public Brush BorderBrush { get; set; }
    }

    public class SimpleFillSymbol : FillSymbol { }
}
