using ESRI.ArcGIS.Display;

namespace DALVABEX.Service.IService.IRenderService
{
    /// <summary>
    /// 符号化服务类
    /// </summary>
    public interface ISymbolService
    {
        /// <summary>
        /// 创建图片符号
        /// </summary>
        /// <param name="imgPath">图片路径</param>
        /// <param name="size">图片大小（大于等于0）</param>
        /// <returns>图片符号</returns>
        ISymbol CreatePictureMarkerSymbol(string imgPath, int size);
        /// <summary>
        /// 创建线符号
        /// </summary>
        /// <param name="lineColor">线颜色</param>
        /// <param name="width">线宽（大于等于0）</param>
        /// <returns>线符号</returns>
        ISymbol CreateSimpleLinelSymbol(IRgbColor lineColor, int width);

        /// <summary>
        /// 创建面符号
        /// </summary>
        /// <param name="fillColor">填充色</param>
        /// <param name="lineSymbol">边界符号</param>
        /// <returns>面符号</returns>
        ISymbol CreateSimpleFillSymbol(IRgbColor fillColor, ISimpleLineSymbol lineSymbol);

        /// <summary>
        /// 从符号库提取符号
        /// </summary>
        /// <param name="stylePath">符号库路径</param>
        /// <param name="className">符号类名</param>
        /// <param name="symbolName"> 符号名</param>
        /// <returns>符号</returns>
        ISymbol GetSymbolFromStyleFile(string stylePath, string className, string symbolName);
    }
}
