/*
 * Replaces a raster layer's renderer and returns the same layer it was given. The new renderer is
 * either a classified colour ramp or a unique-value renderer, built from a symbol dictionary and a
 * parallel label list. Both methods work on the first band and compute its statistics and
 * histogram if they are missing. They then configure the renderer and fill its classes from the
 * dictionary between two Update calls.
 */
using DALVABEX.Service.IService.IRenderService;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVABEX.Service.Service.RenderService
{
    public class RasterLayerRenderService : IRasterLayerRenderService
    {
        public IRasterLayer CreateClassBreaksRender(IRasterLayer layer, Dictionary<double, ISymbol> symbols, List<string> labels)
        {
            IRasterClassifyColorRampRenderer renderer = new RasterClassifyColorRampRendererClass();
            IRasterRenderer rendererProp = renderer as IRasterRenderer;
            IRaster raster = layer.Raster;
            IRasterBandCollection rasterBands = raster as IRasterBandCollection;
            IRasterBand band = rasterBands.Item(0);
            // Classification reads the band histogram, so it is computed here only when the band
            // has none.
            if (band.Histogram == null)
            {
                band.ComputeStatsAndHist();
            }

            IClassifyGEN classifyGen = new EqualIntervalClass();

            IRasterClassifyUIProperties classifyUi = renderer as IRasterClassifyUIProperties;

            // Equal interval only seeds the first Update; its breaks are then replaced by the
            // dictionary keys.
            classifyUi.ClassificationMethod = classifyGen.ClassID;
            rendererProp.Raster = raster;
            renderer.ClassCount = symbols.Count;

            // The first Update builds the classes from the raster and ClassCount; the loop then
            // overwrites each one, and the second Update applies those values. Break 0 is the
            // minimum, so class i ends at break i + 1.
            rendererProp.Update();
            for (int i = 0; i < symbols.Count; i++)
            {
                renderer.Symbol[i] = symbols.ElementAt(i).Value;
                // For example, keys 10, 50 and 100 set breaks 1 to 3, while break 0 keeps the
                // computed minimum.
                renderer.Break[i + 1] = symbols.ElementAt(i).Key;
                renderer.Label[i] = labels[i];
                renderer.Description[i] = labels[i];
            }
            rendererProp.Update();
            layer.Renderer = rendererProp;

            return layer;
        }

        public IRasterLayer CreateUniqueRender(IRasterLayer layer, Dictionary<double, ISymbol> symbols, List<string> labels)
        {
            IRasterUniqueValueRenderer renderer = new RasterUniqueValueRendererClass();
            IRasterRenderer rendererProp = renderer as IRasterRenderer;
            IRaster raster = layer.Raster;
            IRasterBandCollection rasterBands = raster as IRasterBandCollection;
            IRasterBand band = rasterBands.Item(0);
            if (band.Histogram == null)
            {
                band.ComputeStatsAndHist();
            }
            // A single heading holds all values, and its class count is set before Update so the
            // renderer has one slot per dictionary entry.
            renderer.HeadingCount = 1;
            renderer.set_ClassCount(0, symbols.Count);
            rendererProp.Raster = raster;
            rendererProp.Update();
            for (int i = 0; i < symbols.Count; i++)
            {
                // Each key is added as class i under heading 0, with its symbol and label set at
                // the same index.
                renderer.AddValue(0,i, symbols.ElementAt(i).Key);
                renderer.Symbol[0, i] = symbols.ElementAt(i).Value;
                renderer.Label[0, i] = labels[i];
            }
            rendererProp.Update();
            layer.Renderer = rendererProp;
            return layer;
        }
    }
}
