using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace DALVABEX.Service.IService.IRenderService
{
    /// <summary>
    /// 栅格图层渲染服务类
    /// </summary>
    public interface IRasterLayerRenderService
    {
        /// <summary>
        /// 创建栅格唯一值渲染
        /// </summary>
        /// <param name="layer">栅格</param>
        /// <param name="symbols">唯一值符号字典,<字段值，符号></param>
        /// <param name="labels">标题列表,注意顺序</param>
        /// <returns>渲染要素图层</returns>
        IRasterLayer CreateUniqueRender(IRasterLayer layer, Dictionary<double, ISymbol> symbols, List<string> labels);

        /// <summary>
        /// 创建栅格分段渲染
        /// </summary>
        /// <param name="layer">栅格</param>
        /// <param name="symbols">符号字典,<断点，符号></param>
        /// <param name="labels">标题列表,注意顺序</param>
        /// <returns>渲染要素图层</returns>
        IRasterLayer CreateClassBreaksRender(IRasterLayer layer, Dictionary<double, ISymbol> symbols, List<string> labels);
    }
}
