/*
 * Converts between ArcObjects geometries and plain point lists, and reads vertex coordinates from
 * a shapefile through GDAL/OGR. Polygons travel as a dictionary from ring index to that ring's
 * points, and polylines as one flat point list. CreatePolygon and GetPolygonPoints use the same
 * dictionary shape, so the output of one can be fed to the other. The shapefile reader returns one
 * list of x,y pairs per feature and reports the layer's geometry kind through an out string.
 */
using DALVABEX.Service.IService.IGeometryService;
using ESRI.ArcGIS.Geometry;
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Collections.Generic;

namespace DALVABEX.Service.Service.GeometryService
{
    public class GeometryStructService : IGeometryStructService
    {
        public IPolygon CreatePolygon(Dictionary<int, List<IPoint>> pointsDic)
        {
            IGeometryCollection geometryColl = new PolygonClass();
            // Type.Missing fills the optional before/after arguments, so each point and ring is
            // appended at the end.
            object nonParam = Type.Missing;
            // Each dictionary entry becomes one ring, in enumeration order; the integer keys
            // themselves are not used, only that order.
            foreach (var item in pointsDic)
            {
                List<IPoint> ipntArr = item.Value;
                Ring ring = new RingClass();
                foreach (IPoint ipoint in ipntArr)
                {
                    ((IPointCollection)ring).AddPoint(ipoint, ref nonParam, ref nonParam);
                }
                geometryColl.AddGeometry(ring as IGeometry, ref nonParam, ref nonParam);
            }
            IPolygon polygon = geometryColl as IPolygon;
            // SimplifyPreserveFromTo makes the rings topologically valid and may reorient or alter
            // them, so the returned rings need not match the input point for point.
            polygon.SimplifyPreserveFromTo();
            return polygon;
        }

        public IPolyline CreatePolyline(List<IPoint> points)
        {
            IGeometryCollection geometryColl = new PolylineClass();

            // All segments go into one path, so the result is a single-part polyline; with fewer
            // than two points no segment is added and the path stays empty.
            ISegmentCollection segCol = new PathClass();
            object missing = Type.Missing;
            // One line for each pair of neighbouring points.
            for (int i = 0; i < points.Count-1; i++)
            {
                ILine line = new LineClass();
                line.PutCoords(points[i], points[i + 1]);
                ISegment segmentLine = line as ISegment;
                segCol.AddSegment(segmentLine, ref missing, ref missing);
            }

            geometryColl.AddGeometry(segCol as IGeometry, ref missing, ref missing);
            IPolyline polyline=geometryColl as IPolyline;
            // SimplifyNetwork can remove degenerate or overlapping segments, so the vertex count
            // may drop.
            polyline.SimplifyNetwork();
            return polyline;
        }

        public Dictionary<int, List<IPoint>> GetPolygonPoints(IPolygon polygon)
        {
            Dictionary<int, List<IPoint>> pointsDic = new Dictionary<int, List<IPoint>>();
            // Each part of the polygon is read as a ring and keyed by its index, starting at 0.
            IGeometryCollection geometryColl = polygon as IGeometryCollection;
            for (int i = 0; i < geometryColl.GeometryCount; i++)
            {
                List<IPoint> points = new List<IPoint>();
                IGeometry geometry = geometryColl.get_Geometry(i);
                Ring ring = geometry as Ring;
                for (int j = 0; j < ((IPointCollection)ring).PointCount; j++)
                {
                    IPoint point = ((IPointCollection)ring).get_Point(j);
                    points.Add(point);
                }
                pointsDic.Add(i, points);
            }
            return pointsDic;
        }

        public List<IPoint> GetPolylinePoints(IPolyline polyline)
        {
            List<IPoint> points = new List<IPoint>();
            // The point collection spans all parts in order, so a multi-part polyline comes back
            // as one flat list with no break between parts.
            IPointCollection pointCol = polyline as IPointCollection;
            for (int i = 0; i < pointCol.PointCount; i++)
            {
                IPoint point = pointCol.get_Point(i);
                points.Add(point);
            }
            return points;
        }

        public List<List<double[]>> GetShpPoints(string shpPath,out string type)
        {
            List<List<double[]>> features = new List<List<double[]>>();
            type="";
            // Drivers must be registered before Ogr.Open can recognise the shapefile.
            Ogr.RegisterAll();
            Gdal.SetConfigOption("GDAL_FILENAME_IS_UTF8", "YES");
            Gdal.SetConfigOption("SHAPE_ENCODING", "");
            // The shapefile is only read, so it is opened read-only.
            DataSource ds = Ogr.Open(shpPath, 0);
            Layer layer = ds.GetLayerByIndex(0);
            wkbGeometryType geoType = layer.GetGeomType();
            // Only single-part 2D point, line and polygon layers set type; every other case,
            // including the multi and 25D kinds, leaves it as the empty string set above.
            switch (geoType)
            {
                case wkbGeometryType.wkbUnknown:
                    break;
                case wkbGeometryType.wkbPoint:
                    type = "point";
                    break;
                case wkbGeometryType.wkbLineString:
                    type = "polyline";
                    break;
                case wkbGeometryType.wkbPolygon:
                    type = "polygon";
                    break;
                case wkbGeometryType.wkbMultiPoint:
                    break;
                case wkbGeometryType.wkbMultiLineString:
                    break;
                case wkbGeometryType.wkbMultiPolygon:
                    break;
                case wkbGeometryType.wkbGeometryCollection:
                    break;
                case wkbGeometryType.wkbLinearRing:
                    break;
                case wkbGeometryType.wkbNone:
                    break;
                case wkbGeometryType.wkbPoint25D:
                    break;
                case wkbGeometryType.wkbLineString25D:
                    break;
                case wkbGeometryType.wkbPolygon25D:
                    break;
                default:
                    break;
            }
            layer.ResetReading();
            Feature feature = layer.GetNextFeature();
            while (feature != null)
            {
                List<double[]> pointList = new List<double[]>();
                // A point or line yields its own points, a polygon its outer ring; a multi-part
                // shape yields its first part.
                Geometry geometry = feature.GetGeometryRef();
                while (geometry.GetGeometryCount() > 0) geometry = geometry.GetGeometryRef(0);
                for (int j = 0; j < geometry.GetPointCount(); j++)
                {
                    // Each vertex becomes a two-element array, x then y.
                    double[] pointArr = new double[2];
                    geometry.GetPoint(j,pointArr);
                    pointList.Add(pointArr);
                }
                features.Add(pointList);
                // Each feature is disposed once its points are copied, before the next one is
                // fetched.
                feature.Dispose();
                feature = layer.GetNextFeature();
            }
            ds.Dispose();
            layer.Dispose();
            ds = null;
            layer = null;
            return features;
        }
    }
}
