// Stand-in for ArcObjects' ESRI.ArcGIS.Geometry (the GIS engine can't be had): points, rings,
// paths, lines, polygons and polylines keep the points they are given; relations and distance
// hand on to NetTopologySuite; spatial references to GDAL's OSR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3,
        esriGeometryPolygon = 4, esriGeometryLine = 13, esriGeometryPath = 6, esriGeometryRing = 11,
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        void PutCoords(double x, double y);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int index);
        /// <summary>
        /// The implementations here ignore before and after and always append the point. ArcObjects
        /// instead inserts it before or after the index that is passed.
        /// </summary>
        void AddPoint(IPoint point, ref object before, ref object after);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry geometry, ref object before, ref object after);
    }

    public interface ISegment : IGeometry
    {
        IPoint FromPoint { get; }
        IPoint ToPoint { get; }
    }

    public interface ILine : ISegment
    {
        void PutCoords(IPoint from, IPoint to);
    }

    public interface ISegmentCollection
    {
        int SegmentCount { get; }
        void AddSegment(ISegment segment, ref object before, ref object after);
    }

    public interface Ring : IGeometry, IPointCollection { }
    public interface IPolygon : IGeometry { void SimplifyPreserveFromTo(); }
    public interface IPolyline : IGeometry { void SimplifyNetwork(); }

    public interface IRelationalOperator
    {
        bool Contains(IGeometry other);
        bool Crosses(IGeometry other);
        bool Touches(IGeometry other);
    }

    public interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
    }

    /// <summary>Relations and distance through NetTopologySuite.</summary>
    public abstract class GeometryBase : IGeometry, IRelationalOperator, IProximityOperator
    {
        protected static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();
        public abstract esriGeometryType GeometryType { get; }
        public ISpatialReference SpatialReference { get; set; }
        internal abstract Nts.Geometry ToNts();

        internal static Nts.Coordinate[] Coords(IEnumerable<IPoint> points)
        {
            return points.Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray();
        }

        static Nts.Geometry Of(IGeometry geometry)
        {
            var own = geometry as GeometryBase;
            if (own == null) throw new ArgumentException("not a geometry of this engine");
            return own.ToNts();
        }

        public bool Contains(IGeometry other) { return ToNts().Contains(Of(other)); }
        public bool Crosses(IGeometry other) { return ToNts().Crosses(Of(other)); }
        public bool Touches(IGeometry other) { return ToNts().Touches(Of(other)); }
        public double ReturnDistance(IGeometry other) { return ToNts().Distance(Of(other)); }
    }

    public class PointClass : GeometryBase, IPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public void PutCoords(double x, double y) { X = x; Y = y; }
        internal override Nts.Geometry ToNts() { return Factory.CreatePoint(new Nts.Coordinate(X, Y)); }
    }

    /// <summary>A sequence of points: the body of a ring and of a path.</summary>
    public abstract class PointSequence : GeometryBase, IPointCollection
    {
        protected readonly List<IPoint> Points = new List<IPoint>();
        public int PointCount { get { return Points.Count; } }
        public IPoint get_Point(int index) { return Points[index]; }
        public void AddPoint(IPoint point, ref object before, ref object after) { Points.Add(point); }
    }

    public class RingClass : PointSequence, Ring
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryRing; } }

        /// <summary>Closes the ring when its last point is not its first.</summary>
        internal void Close()
        {
            if (Points.Count > 2 && (Points[0].X != Points.Last().X || Points[0].Y != Points.Last().Y))
                Points.Add(new PointClass { X = Points[0].X, Y = Points[0].Y, SpatialReference = Points[0].SpatialReference });
        }

        internal override Nts.Geometry ToNts()
        {
            var coords = Coords(Points).ToList();
            if (!coords[0].Equals2D(coords.Last())) coords.Add(coords[0]);
            return Factory.CreateLinearRing(coords.ToArray());
        }
    }

    public class PathClass : PointSequence, ISegmentCollection
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPath; } }
        public int SegmentCount { get { return Math.Max(0, Points.Count - 1); } }

        public void AddSegment(ISegment segment, ref object before, ref object after)
        {
            var last = Points.LastOrDefault();
            if (last == null || last.X != segment.FromPoint.X || last.Y != segment.FromPoint.Y) Points.Add(segment.FromPoint);
            Points.Add(segment.ToPoint);
        }

        internal override Nts.Geometry ToNts() { return Factory.CreateLineString(Coords(Points)); }
    }

    public class LineClass : GeometryBase, ILine
    {
        public IPoint FromPoint { get; private set; }
        public IPoint ToPoint { get; private set; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryLine; } }
        public void PutCoords(IPoint from, IPoint to) { FromPoint = from; ToPoint = to; }
        internal override Nts.Geometry ToNts() { return Factory.CreateLineString(Coords(new[] { FromPoint, ToPoint })); }
    }

    /// <summary>Polygons hold rings, polylines hold paths; both give their points in order.</summary>
    public abstract class PartsGeometry : GeometryBase, IGeometryCollection, IPointCollection
    {
        protected readonly List<PointSequence> Parts = new List<PointSequence>();
        public int GeometryCount { get { return Parts.Count; } }
        public IGeometry get_Geometry(int index) { return Parts[index]; }

        /// <summary>
        /// Before and after are ignored and the part is always appended, unlike ArcObjects, which
        /// inserts it at the index that is passed.
        /// </summary>
        public void AddGeometry(IGeometry geometry, ref object before, ref object after)
        {
            Parts.Add((PointSequence)geometry);
        }

        List<IPoint> All { get { return Parts.SelectMany(p => Enumerable.Range(0, p.PointCount).Select(p.get_Point)).ToList(); } }
        public int PointCount { get { return All.Count; } }
        public IPoint get_Point(int index) { return All[index]; }
        public void AddPoint(IPoint point, ref object before, ref object after) { Parts.Last().AddPoint(point, ref before, ref after); }
    }

    public class PolygonClass : PartsGeometry, IPolygon
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }

        /// <summary>
        /// Here this only closes each open ring. ArcObjects' simplify also fixes ring orientation
        /// and self-intersections, so a ring drawn the wrong way round or crossing itself stays as
        /// it was given.
        /// </summary>
        public void SimplifyPreserveFromTo()
        {
            foreach (RingClass ring in Parts) ring.Close();
        }

        /// <summary>
        /// Every ring becomes its own polygon and overlapping ones are unioned. So a ring inside
        /// another adds to the area rather than cutting a hole, as an inner ring does in
        /// ArcObjects.
        /// </summary>
        internal override Nts.Geometry ToNts()
        {
            var polygons = Parts.Select(r => Factory.CreatePolygon((Nts.LinearRing)r.ToNts())).ToArray();
            return polygons.Length == 1 ? (Nts.Geometry)polygons[0] : Factory.CreateMultiPolygon(polygons).Union();
        }
    }

    public class PolylineClass : PartsGeometry, IPolyline
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        /// <summary>
        /// Empty here, so the paths stay as they were given. ArcObjects' SimplifyNetwork rewrites
        /// the polyline's segments into a simple form.
        /// </summary>
        public void SimplifyNetwork() { }

        internal override Nts.Geometry ToNts()
        {
            var lines = Parts.Select(p => (Nts.LineString)p.ToNts()).ToArray();
            return lines.Length == 1 ? (Nts.Geometry)lines[0] : Factory.CreateMultiLineString(lines);
        }
    }

    public interface ISpatialReference
    {
        string Name { get; }
        int FactoryCode { get; }
    }

    public interface ISpatialReferenceFactory
    {
        ISpatialReference CreateESRISpatialReferenceFromPRJ(string prj);
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        ISpatialReference CreateProjectedCoordinateSystem(int code);
        ISpatialReference CreateGeographicCoordinateSystem(int code);
    }

    /// <summary>A spatial reference parsed by GDAL: its name, its EPSG code (0 when none is found) and GDAL's own object.</summary>
    public class SpatialReferenceClass : ISpatialReference
    {
        public string Name { get; internal set; }
        public int FactoryCode { get; internal set; }
        internal OSGeo.OSR.SpatialReference Osr { get; set; }
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        public ISpatialReference CreateESRISpatialReferenceFromPRJ(string prj)
        {
            return Make(srs => srs.ImportFromESRI(prj.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            return CreateESRISpatialReferenceFromPRJ(File.ReadAllText(prjFile));
        }

        public ISpatialReference CreateProjectedCoordinateSystem(int code) { return Make(srs => srs.ImportFromEPSG(code), true); }

        public ISpatialReference CreateGeographicCoordinateSystem(int code) { return Make(srs => srs.ImportFromEPSG(code), false); }

        static ISpatialReference Make(Action<OSGeo.OSR.SpatialReference> import, bool? projected = null)
        {
            var srs = new OSGeo.OSR.SpatialReference("");
            import(srs);
            if (projected.HasValue && projected.Value != (srs.IsProjected() != 0))
                throw new ArgumentException("the code is not of a " + (projected.Value ? "projected" : "geographic") + " coordinate system");
            if (srs.AutoIdentifyEPSG() != 0)
            {
                var match = srs.FindBestMatch(out int confidence);
                if (match != null && confidence >= 70) srs = match;
            }
            int.TryParse(srs.GetAuthorityCode(null), out int code);
            return new SpatialReferenceClass { Name = srs.GetName(), FactoryCode = code, Osr = srs };
        }
    }

    /// <summary>Projected coordinate systems; the value is the EPSG code.</summary>
    public enum esriSRProjCSType
    {
        esriSRProjCS_WGS1984UTM_50N = 32650,
        esriSRProjCS_WGS1984WebMercatorMajorAuxSphere = 3857,
    }

    /// <summary>Geographic coordinate systems; the value is the EPSG code.</summary>
    public enum esriSRGeoCSType
    {
        esriSRGeoCS_WGS1984 = 4326,
        esriSRGeoCS_Beijing1954 = 4214,
    }
}
