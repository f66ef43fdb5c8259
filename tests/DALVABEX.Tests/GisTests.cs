/*
 * Checks the GIS services built on ArcObjects: coordinate conversion, spatial references, opening
 * and creating feature classes, building geometry and testing relations, thumbnails, renderers and
 * symbols. Test data is made on the fly: Polygons writes GeoJSON text, the ogr2ogr tool turns it
 * into shapefiles, a file geodatabase or PostgreSQL tables, and Pnm writes PGM and PPM rasters
 * byte by byte. Every file goes into _dir, a fresh temporary folder per instance; xUnit makes a
 * new instance for each fact, so facts share no files. The PostgreSQL facts need a local server
 * that the Pg connection string can reach.
 */
using DALVABEX.Service.Enum;
using DALVABEX.Service.Model;
using DALVABEX.Service.Service.CoordService;
using DALVABEX.Service.Service.DataService;
using DALVABEX.Service.Service.GeometryService;
using DALVABEX.Service.Service.ImageService;
using DALVABEX.Service.Service.RenderService;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DALVABEX.Tests
{
    public class GisTests
    {
        const string Pg = "PG:host=localhost dbname=dalvabex user=dalvabex password=dalvabex";
        /// <summary>
        /// Well-Known Text for WGS 84 UTM zone 50N, used both as a string and as the content of a
        /// .prj file.
        /// </summary>
        const string Utm50Prj = "PROJCS[\"WGS_1984_UTM_Zone_50N\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],"
            + "PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],"
            + "PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// Created along with the instance, so each fact starts with an empty folder.
        /// </summary>
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gis-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A GeoJSON file of polygons, each given as its ring's x y pairs.</summary>
        string Polygons(string name, params double[][] rings)
        {
            // Each ring is a flat array of x y pairs, so Small becomes
            // [[1,1],[1,2],[2,2],[2,1],[1,1]]; rings must repeat their first point because nothing
            // here closes them, and invariant formatting keeps the decimal point a dot in any
            // culture.
            string path = Path.Combine(_dir, name + ".geojson");
            File.WriteAllText(path, "{\"type\":\"FeatureCollection\",\"features\":[" + string.Join(",", rings.Select(r =>
                "{\"type\":\"Feature\",\"properties\":{},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[" +
                string.Join(",", Enumerable.Range(0, r.Length / 2).Select(i => FormattableString.Invariant($"[{r[2 * i]},{r[2 * i + 1]}]"))) + "]]}}")) + "]}");
            return path;
        }

        static void Ogr2Ogr(params string[] args)
        {
            // Each argument is wrapped in quotes so a path with spaces stays a single argument.
            var p = Process.Start(new ProcessStartInfo("ogr2ogr", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false });
            p.WaitForExit();
            // A non-zero exit code fails the fact at once, before any service reads a half-written
            // file.
            Assert.Equal(0, p.ExitCode);
        }

        /// <summary>
        /// A closed 10 by 10 square; Small is a closed 1 by 1 square that lies inside it.
        /// </summary>
        static readonly double[] Square = { 0, 0, 0, 10, 10, 10, 10, 0, 0, 0 };
        static readonly double[] Small = { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 };

        /// <summary>A file geodatabase with "parcels" at the top and "roads" in the feature dataset "transport".</summary>
        string Gdb()
        {
            string gdb = Path.Combine(_dir, "city.gdb");
            // The database is built once per instance; later calls return the same folder without
            // running ogr2ogr again.
            if (Directory.Exists(gdb)) return gdb;
            // parcels gets two features; the next call adds roads, with one feature, through
            // -update, and the layer creation option places it in the transport feature dataset.
            Ogr2Ogr("-f", "OpenFileGDB", gdb, Polygons("p", Square, Small), "-nln", "parcels");
            Ogr2Ogr("-f", "OpenFileGDB", "-update", gdb, Polygons("r", Small), "-nln", "roads", "-lco", "FEATURE_DATASET=transport");
            return gdb;
        }

        static IPoint P(double x, double y) { return new PointClass { X = x, Y = y }; }

        static IPolygon Poly(GeometryStructService s, params double[] xy)
        {
            return s.CreatePolygon(new Dictionary<int, List<IPoint>> { { 0, Enumerable.Range(0, xy.Length / 2).Select(i => P(xy[2 * i], xy[2 * i + 1])).ToList() } });
        }

        [Fact]
        public void CoordConvert_RoundTrip()
        {
            var service = new CoordConvertService();
            double[] xy = service.LonLatToXY(116, 40);
            Assert.Equal(12913060.93, xy[0], 2);
            Assert.Equal(4865942.28, xy[1], 2);
            double[] back = service.XYToLonLat(xy[0], xy[1]);
            Assert.Equal(116, back[0], 9);
            Assert.Equal(40, back[1], 9);
        }

        [Fact]
        public void SpatialReference_FourWays()
        {
            var service = new SpatialReferenceService();
            string prjFile = Path.Combine(_dir, "utm.prj");
            File.WriteAllText(prjFile, Utm50Prj);
            foreach (var sr in new[] { service.CreateSpatialReference(Utm50Prj), service.CreateSpatialReferenceFromPrjFile(prjFile),
                service.CreateSpatialReference(esriSRProjCSType.esriSRProjCS_WGS1984UTM_50N) })
            {
                // The string, the .prj file and the enum must all give the same EPSG code and
                // name.
                Assert.Equal(32650, sr.FactoryCode);
                Assert.Contains("UTM zone 50N", sr.Name);
            }
            var geo = service.CreateSpatialReference(esriSRGeoCSType.esriSRGeoCS_Beijing1954);
            Assert.Equal(new object[] { 4214, "Beijing 1954" }, new object[] { geo.FactoryCode, geo.Name });
            // 4326 is a geographic code, not a projected one, so casting it to the projected enum
            // must make creation throw.
            Assert.ThrowsAny<Exception>(() => service.CreateSpatialReference((esriSRProjCSType)4326));
        }

        [Fact]
        public void DataCreate_MemoryAndShapefileClasses()
        {
            var service = new DataCreateService();
            var sr = new SpatialReferenceService().CreateSpatialReference(esriSRGeoCSType.esriSRGeoCS_WGS1984);
            var fields = new Dictionary<string, esriFieldType> { { "NAME", esriFieldType.esriFieldTypeString }, { "AREA", esriFieldType.esriFieldTypeDouble } };

            var memory = service.CreateMemoryFeatureClass(sr, esriGeometryType.esriGeometryPolygon, fields);
            // Fields keep the dictionary's order, and the geometry field SHAPE is added last.
            Assert.Equal(new[] { "NAME", "AREA", "SHAPE" }, Enumerable.Range(0, memory.Fields.FieldCount).Select(i => memory.Fields.get_Field(i).Name));
            Assert.Equal(esriGeometryType.esriGeometryPolygon, memory.ShapeType);
            // The geometry field carries the spatial reference passed in, here WGS 84.
            Assert.Equal(4326, memory.Fields.get_Field(2).GeometryDef.SpatialReference.FactoryCode);

            var shp = service.CreateShpFeatureClass(sr, esriGeometryType.esriGeometryPolyline, fields, Path.Combine(_dir, "roads.shp"));
            // Creating the shapefile also writes a .prj file beside it.
            Assert.Contains("WGS", File.ReadAllText(Path.Combine(_dir, "roads.prj")));
            var reopened = new DataOpenService().OpenFromShp(Path.Combine(_dir, "roads.shp")).FeatureClass;
            // Reopening shows that the field types survive on disk: string, double, then geometry.
            Assert.Equal(new[] { esriFieldType.esriFieldTypeString, esriFieldType.esriFieldTypeDouble, esriFieldType.esriFieldTypeGeometry },
                Enumerable.Range(0, reopened.Fields.FieldCount).Select(i => reopened.Fields.get_Field(i).Type).ToArray());
            Assert.Equal(esriGeometryType.esriGeometryPolyline, reopened.ShapeType);
        }

        [Fact]
        public void DataOpen_ShapefileGdbAndSde()
        {
            var service = new DataOpenService();
            Ogr2Ogr("-f", "ESRI Shapefile", Path.Combine(_dir, "lots.shp"), Polygons("lots", Square, Small, Square));
            var shp = service.OpenFromShp(Path.Combine(_dir, "lots.shp"));
            // The name is the file name without its extension, and the three written features are
            // all present.
            Assert.Equal(new object[] { "lots", 3 }, new object[] { shp.Name, shp.FeatureClass.FeatureCount(null) });

            var gdb = service.OpenFromGDB(Gdb(), "roads");
            // OpenFromGDB finds roads even though it sits inside the transport feature dataset.
            Assert.Equal(new object[] { "roads", 1, esriGeometryType.esriGeometryPolygon }, new object[] { gdb.Name, gdb.FeatureClass.FeatureCount(null), gdb.FeatureClass.ShapeType });

            Ogr2Ogr("-f", "PostgreSQL", Pg, Polygons("pg", Square, Small), "-nln", "zones", "-overwrite");
            // Opens the zones table that ogr2ogr has just loaded, through an SDE connection to
            // PostgreSQL.
            var sde = service.OpenFromSDE("localhost", "dalvabex", "dalvabex", "dalvabex", SDETypeEnum.PostgreSQL, "zones");
            Assert.Equal(new object[] { "zones", 2 }, new object[] { sde.Name, sde.FeatureClass.FeatureCount(null) });

            Assert.ThrowsAny<Exception>(() => service.OpenFromMDB(Path.Combine(_dir, "none.mdb"), "zones"));
        }

        [Fact]
        public void LayerList_TreeOfGdbAndSde_EmptyOnFailure()
        {
            var service = new DataOpenService();
            // On success the out workspace is set, so callers can go on to open the listed layers.
            var layers = service.GetLayerList(Gdb(), WorkspaceTypeEnum.GeoDatabase, out IWorkspace workspace);
            Assert.NotNull(workspace);
            var parcels = layers.Single(l => l.Name == "parcels");
            // A feature dataset becomes one node of type dataSet whose Child list holds its
            // classes, while top-level classes are FeatureLayer nodes.
            var transport = layers.Single(l => l.Name == "transport");
            Assert.Equal(LayerTypeEnum.FeatureLayer, parcels.LayerType);
            Assert.Equal(LayerTypeEnum.dataSet, transport.LayerType);
            Assert.Equal("roads", transport.Child.Single().Name);
            Assert.Equal(LayerTypeEnum.FeatureLayer, transport.Child.Single().LayerType);

            Ogr2Ogr("-f", "PostgreSQL", Pg, Polygons("pg", Square), "-nln", "districts", "-overwrite");
            var sde = service.GetLayerList("localhost", "dalvabex", "dalvabex", "dalvabex", SDETypeEnum.PostgreSQL, out workspace);
            Assert.Equal(LayerTypeEnum.FeatureLayer, sde.Single(l => l.Name == "districts").LayerType);

            // Failure gives an empty list and a null workspace rather than an exception, whether
            // the path is missing, the workspace type does not match the path, or the server
            // cannot be reached.
            Assert.Empty(service.GetLayerList(Path.Combine(_dir, "none.gdb"), WorkspaceTypeEnum.GeoDatabase, out workspace));
            Assert.Null(workspace);
            Assert.Empty(service.GetLayerList(Path.Combine(_dir, "none.mdb"), WorkspaceTypeEnum.Mdb, out workspace));
            Assert.Empty(service.GetLayerList(Gdb(), WorkspaceTypeEnum.SDE, out workspace));
            Assert.Empty(service.GetLayerList("localhost", "sa", "x", "gis", SDETypeEnum.SQLServer, out workspace));
            Assert.Null(workspace);
        }

        [Fact]
        public void GeometryStruct_PolygonAndPolylineRoundTrip()
        {
            var service = new GeometryStructService();
            // Four corners go in; the ring read back has five points, with the first repeated at
            // the end.
            var polygon = Poly(service, 0, 0, 0, 4, 4, 4, 4, 0);
            var ring = service.GetPolygonPoints(polygon)[0];
            Assert.Equal(new[] { 0.0, 0, 4, 4, 0 }, ring.Select(p => p.X));
            Assert.Equal(new[] { 0.0, 4, 4, 0, 0 }, ring.Select(p => p.Y));

            // A polyline keeps exactly the points given, with no closing point added.
            var line = service.CreatePolyline(new[] { P(0, 0), P(1, 2), P(3, 2) }.ToList());
            Assert.Equal(new[] { 0.0, 1, 3 }, service.GetPolylinePoints(line).Select(p => p.X));
            Assert.Equal(new[] { 0.0, 2, 2 }, service.GetPolylinePoints(line).Select(p => p.Y));
        }

        [Fact]
        public void GetShpPoints_PointsAndTypeOfFeatures()
        {
            string shp = Path.Combine(_dir, "areas.shp");
            Ogr2Ogr("-f", "ESRI Shapefile", shp, Polygons("areas", Square, Small));
            // Each feature is a list of points, and each point enumerates as x then y, so
            // flattening yields the raw coordinate sequence; type names the geometry kind as text.
            var features = new GeometryStructService().GetShpPoints(shp, out string type);
            Assert.Equal("polygon", type);
            Assert.Equal(2, features.Count);
            // The second feature's points match Small in the same order.
            Assert.Equal(Small, features[1].SelectMany(p => p));

            // a polygon with a hole gives its outer ring, a line its own points
            File.WriteAllText(Path.Combine(_dir, "holed.geojson"), "{\"type\":\"Polygon\",\"coordinates\":[[[0,0],[0,10],[10,10],[10,0],[0,0]],[[1,1],[2,1],[2,2],[1,2],[1,1]]]}");
            Ogr2Ogr("-f", "ESRI Shapefile", Path.Combine(_dir, "holed.shp"), Path.Combine(_dir, "holed.geojson"));
            // The polygon with a hole yields only its outer ring, which matches Square.
            Assert.Equal(Square, new GeometryStructService().GetShpPoints(Path.Combine(_dir, "holed.shp"), out type).Single().SelectMany(p => p));
            File.WriteAllText(Path.Combine(_dir, "path.geojson"), "{\"type\":\"LineString\",\"coordinates\":[[0,0],[1,2],[3,2]]}");
            Ogr2Ogr("-f", "ESRI Shapefile", Path.Combine(_dir, "path.shp"), Path.Combine(_dir, "path.geojson"));
            features = new GeometryStructService().GetShpPoints(Path.Combine(_dir, "path.shp"), out type);
            Assert.Equal("polyline", type);
            // A line gives type "polyline" and its own three points.
            Assert.Equal(new[] { 0.0, 0, 1, 2, 3, 2 }, features.Single().SelectMany(p => p));
        }

        [Fact]
        public void GeometryRelation_ContainCrossTouchDistance()
        {
            var s = new GeometryStructService();
            var relation = new GeometryRelationService();
            var big = Poly(s, 0, 0, 0, 10, 10, 10, 10, 0);
            var inner = Poly(s, 1, 1, 1, 2, 2, 2, 2, 1);
            var beside = Poly(s, 10, 0, 10, 5, 15, 5, 15, 0);
            var far = Poly(s, 20, 0, 20, 5, 25, 5, 25, 0);
            // CheckContain asks whether the first geometry contains the second, so swapping the
            // arguments changes the answer.
            Assert.True(relation.CheckContain(big, inner));
            Assert.False(relation.CheckContain(inner, big));
            // A line at y 5 from x -5 to 5 crosses the edge at x 0, while one from x 2 to 5 lies
            // wholly inside and does not cross.
            Assert.True(relation.CheckCross(s.CreatePolyline(new List<IPoint> { P(-5, 5), P(5, 5) }), big));
            Assert.False(relation.CheckCross(s.CreatePolyline(new List<IPoint> { P(2, 5), P(5, 5) }), big));
            // beside shares the edge at x 10 from y 0 to 5 without overlapping, so it touches;
            // inner lies inside and does not.
            Assert.True(relation.CheckTouch(big, beside));
            Assert.False(relation.CheckTouch(big, inner));
            // far starts at x 20 and big ends at x 10, a gap of 10; the point (15,5) lies 5 from
            // the edge at x 10.
            Assert.Equal(10, relation.GetMinDistance(big, far));
            Assert.Equal(5, relation.GetMinDistance(P(15, 5), big));
        }

        /// <summary>A binary PGM (one band) or PPM (three bands) whose values rise along x from 10 (0 reads as no data).</summary>
        string Pnm(string name, int bands, int width, int height)
        {
            string path = Path.Combine(_dir, name);
            using (var file = File.Create(path))
            {
                // The header P5 marks a one-band PGM and P6 a three-band PPM, followed by the size
                // and a maximum value of 255.
                byte[] header = System.Text.Encoding.ASCII.GetBytes($"P{(bands == 1 ? 5 : 6)}\n{width} {height}\n255\n");
                file.Write(header, 0, header.Length);
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        for (int b = 0; b < bands; b++) file.WriteByte((byte)(x * 200 / width + 10 + b * 20));
            }
            return path;
        }

        [Fact]
        public void ImageCreate_ThumbnailSize()
        {
            string thumb = Path.Combine(_dir, "thumb.jpg");
            // Each tuple holds bands, width and height, then the expected thumbnail width and
            // height: 1000 by 500 shrinks to 800 by 400, 300 by 1200 to 200 by 800, and 40 by 20
            // stays as it is, so the longer side is capped at 800, the aspect is kept and small
            // images are not enlarged.
            foreach (var c in new[] { Tuple.Create(1, 1000, 500, 800, 400), Tuple.Create(3, 300, 1200, 200, 800), Tuple.Create(3, 40, 20, 40, 20) })
            {
                Assert.True(new ImageCreateService().CreateImgThumbnail(Pnm("img.pnm", c.Item1, c.Item2, c.Item3), thumb));
                using (var bitmap = new System.Drawing.Bitmap(thumb))
                {
                    Assert.Equal(new[] { c.Item4, c.Item5 }, new[] { bitmap.Width, bitmap.Height });
                    // Band 0 spans only 10 to about 209, so a red value above 220 at the right
                    // edge holds only if the thumbnail stretches the values.
                    Assert.True(bitmap.GetPixel(0, 0).R < 30 && bitmap.GetPixel(bitmap.Width - 1, 0).R > 220);
                }
                File.Delete(thumb);
            }
        }

        /// <summary>
        /// Line symbols of width 1 told apart by their red value, so the assertions can compare
        /// symbols by identity.
        /// </summary>
        static ISymbol Line(int red) { return new SymbolService().CreateSimpleLinelSymbol(new RgbColorClass { Red = red }, 1); }

        [Fact]
        public void FeatureRenderers_KeepFieldValuesSymbolsLabels()
        {
            var service = new FeatureLayerRenderService();
            var symbols = new[] { Line(1), Line(2) };
            // Break keys are the classes' upper bounds in key order, and labels pair with classes
            // by position.
            var breaks = (IClassBreaksRenderer)service.CreateClassBreaksRender("AREA", new Dictionary<double, ISymbol> { { 10, symbols[0] }, { 20, symbols[1] } }, new List<string> { "small", "large" });
            Assert.Equal(new object[] { "AREA", 2, 10.0, 20.0, symbols[0], symbols[1], "small", "large" },
                new object[] { breaks.Field, breaks.BreakCount, breaks.Break[0], breaks.Break[1], breaks.Symbol[0], breaks.Symbol[1], breaks.Label[0], breaks.Label[1] });

            var unique = (IUniqueValueRenderer)service.CreateUniqueRender("KIND", new Dictionary<string, ISymbol> { { "road", symbols[0] }, { "rail", symbols[1] } }, new List<string> { "Road", "Rail" });
            // Symbols and labels are looked up by value, so "rail" gets the second symbol and the
            // second label.
            Assert.Equal(new object[] { "KIND", 2, "road", "rail", symbols[1], "Rail" },
                new object[] { unique.get_Field(0), unique.ValueCount, unique.get_Value(0), unique.get_Value(1), unique.get_Symbol("rail"), unique.get_Label("rail") });
        }

        [Fact]
        public void RasterRenderers_KeepBreaksValuesSymbolsLabels()
        {
            var service = new RasterLayerRenderService();
            var symbols = new[] { Line(1), Line(2) };
            IRasterLayer layer = new RasterLayerClass();
            // A 50 by 10 one-band raster whose values rise from 10 to 206.
            layer.CreateFromFilePath(Pnm("band.pgm", 1, 50, 10));
            service.CreateClassBreaksRender(layer, new Dictionary<double, ISymbol> { { 60, symbols[0] }, { 200, symbols[1] } }, new List<string> { "low", "high" });
            var breaks = (IRasterClassifyColorRampRenderer)layer.Renderer;
            // Two classes need three break values: the first is 10, the raster's lowest value,
            // followed by the dictionary keys 60 and 200; each label serves as both label and
            // description.
            Assert.Equal(new object[] { 2, 10.0, 60.0, 200.0, symbols[1], "high", "high" }, new object[] { breaks.ClassCount, breaks.Break[0], breaks.Break[1], breaks.Break[2], breaks.Symbol[1], breaks.Label[1], breaks.Description[1] });
            // The renderer is bound to the layer's own raster.
            Assert.Same(layer.Raster, ((IRasterRenderer)breaks).Raster);

            service.CreateUniqueRender(layer, new Dictionary<double, ISymbol> { { 0, symbols[0] }, { 4, symbols[1] } }, new List<string> { "none", "four" });
            var unique = (IRasterUniqueValueRenderer)layer.Renderer;
            // Values are stored as given even though the raster holds neither 0 nor 4; value 4
            // sits at class index 1 of band 0 with its symbol and label.
            Assert.Equal(new object[] { 2, 4.0, symbols[1], "four" }, new object[] { unique.get_ClassCount(0), unique.get_Value(0, 1), unique.Symbol[0, 1], unique.Label[0, 1] });
        }

        [Fact]
        public void Symbols_PictureLineFillAndStyleFile()
        {
            var service = new SymbolService();
            foreach (var c in new[] { Tuple.Create("a.bmp", esriIPictureType.esriIPictureBitmap), Tuple.Create("a.png", esriIPictureType.esriIPicturePNG),
                Tuple.Create("a.gif", esriIPictureType.esriIPictureGIF), Tuple.Create("a.jpeg", esriIPictureType.esriIPictureJPG) })
            {
                File.WriteAllText(Path.Combine(_dir, c.Item1), "");
                // The picture type follows the file extension, with .jpeg giving JPG, and the size
                // is kept as given.
                var marker = (IPictureMarkerSymbol)service.CreatePictureMarkerSymbol(Path.Combine(_dir, c.Item1), 12);
                Assert.Equal(new object[] { c.Item2, 12.0 }, new object[] { marker.PictureType, marker.Size });
            }

            var outline = (ISimpleLineSymbol)service.CreateSimpleLinelSymbol(new RgbColorClass { Red = 200 }, 3);
            // Line symbols come out solid, with the colour and width passed in.
            Assert.Equal(new object[] { 200, 3.0, esriSimpleLineStyle.esriSLSSolid }, new object[] { ((IRgbColor)outline.Color).Red, outline.Width, outline.Style });
            var fill = (ISimpleFillSymbol)service.CreateSimpleFillSymbol(new RgbColorClass { Green = 9 }, outline);
            // Fill symbols are solid and keep the very outline object passed in.
            Assert.Equal(new object[] { 9, outline, esriSimpleFillStyle.esriSFSSolid }, new object[] { ((IRgbColor)fill.Color).Green, fill.Outline, fill.Style });

            string style = Path.Combine(_dir, "city.style");
            // Tab-separated rows give class, name, red,green,blue and width, after a header line
            // marked with #.
            File.WriteAllText(style, "# class\tname\tred,green,blue\twidth\nLine Symbols\tRiver\t0,0,255\t2\nFill Symbols\tRiver\t0,128,255\t1\nFill Symbols\tPark\t0,200,0\t1\n");
            // Lookup uses both class and name, so River resolves to different symbols for lines
            // and for fills.
            var park = (ISimpleFillSymbol)service.GetSymbolFromStyleFile(style, "Fill Symbols", "Park");
            Assert.Equal(200, ((IRgbColor)park.Color).Green);
            var river = (ISimpleLineSymbol)service.GetSymbolFromStyleFile(style, "Line Symbols", "River");
            Assert.Equal(new object[] { 255, 2.0 }, new object[] { ((IRgbColor)river.Color).Blue, river.Width });
            // A name missing from the given class gives null, even though Park exists under Fill
            // Symbols.
            Assert.Null(service.GetSymbolFromStyleFile(style, "Line Symbols", "Park"));
        }
    }
}
