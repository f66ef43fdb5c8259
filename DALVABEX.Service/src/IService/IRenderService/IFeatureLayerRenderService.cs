using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace DALVABEX.Service.IService.IRenderService
{
    /// <summary>
    /// 要素图层渲染服务类
    /// </summary>
    public interface IFeatureLayerRenderService
    {
        /// <summary>
        /// 创建唯一值渲染
        /// </summary>
        /// <param name="field">渲染字段</param>
        /// <param name="symbols">唯一值符号字典,<字段值，符号></param>
        /// <param name="labels">标题列表,注意顺序</param>
        /// <returns>渲染要素图层</returns>
        IFeatureRenderer CreateUniqueRender(string field, Dictionary<string, ISymbol> symbols, List<string> labels);

        /// <summary>
        /// 创建分段渲染
        /// </summary>
        /// <param name="field">渲染字段</param>
        /// <param name="symbols">符号字典,<断点，符号></param>
        /// <param name="labels">标题列表,注意顺序</param>
        /// <returns>渲染要素图层</returns>
        IFeatureRenderer CreateClassBreaksRender(string field, Dictionary<double, ISymbol> symbols, List<string> labels);
    }
}
