/*
 * Builds ArcObjects feature renderers from a symbol dictionary and a parallel label list, using
 * either class breaks on a numeric field or unique values of one field. The i-th dictionary entry
 * is paired with labels[i], so labels needs at least as many items as symbols.
 */
using DALVABEX.Service.IService.IRenderService;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using System.Collections.Generic;
using System.Linq;

namespace DALVABEX.Service.Service.RenderService
{
    public class FeatureLayerRenderService : IFeatureLayerRenderService
    {
        public IFeatureRenderer CreateClassBreaksRender(string field, Dictionary<double, ISymbol> symbols, List<string> labels)
        {
            IClassBreaksRenderer classBreaksRenderer = new ClassBreaksRendererClass();
            classBreaksRenderer.Field = field;
            // Each key is the upper bound of its class, taken in dictionary enumeration order; for
            // example, keys 10, 50 and 100 give classes up to 10, 10–50 and 50–100.
            classBreaksRenderer.BreakCount = symbols.Count;
            classBreaksRenderer.SortClassesAscending = true;
            for (int i = 0; i < symbols.Count; i++)
            {
                classBreaksRenderer.Symbol[i] = symbols.ElementAt(i).Value;
                classBreaksRenderer.Break[i] = symbols.ElementAt(i).Key;
                classBreaksRenderer.Label[i] = labels[i];
                classBreaksRenderer.Description[i] = labels[i];
            }
            return classBreaksRenderer as IFeatureRenderer;
        }

        public IFeatureRenderer CreateUniqueRender(string field,Dictionary<string,ISymbol> symbols, List<string> labels)
        {
            IUniqueValueRenderer uniqueValueRenderer = new UniqueValueRendererClass();
            uniqueValueRenderer.FieldCount = 1;
            uniqueValueRenderer.set_Field(0, field);
            for (int i = 0; i < symbols.Count; i++)
            {
                // The empty heading string leaves the value ungrouped under a blank heading.
                uniqueValueRenderer.AddValue(symbols.ElementAt(i).Key, "", symbols.ElementAt(i).Value);
                uniqueValueRenderer.set_Label(symbols.ElementAt(i).Key, labels[i]);
            }
            return uniqueValueRenderer as IFeatureRenderer;
        }
    }
}
