using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace DALVABEX.Service.IService.IGeometryService
{
    /// <summary>
    /// GetPolygonPoints returns the same dictionary shape that CreatePolygon takes, and
    /// GetPolylinePoints and CreatePolyline share List&lt;IPoint&gt;. GetShpPoints reports the
    /// geometry type through its out parameter.
    /// </summary>
    public interface IGeometryStructService
    {

        /// <summary>
        /// 获取多边形顶点数组
        /// </summary>
        /// <param name="polygon">多边形几何对象</param>
        /// <returns>顶点数据</returns>
        Dictionary<int, List<IPoint>> GetPolygonPoints(IPolygon polygon);

        /// <summary>
        /// 获取线面顶点数组
        /// </summary>
        /// <param name="polyline">线几何对象</param>
        /// <returns>顶点数据</returns>
        List<IPoint> GetPolylinePoints(IPolyline polyline);

        /// <summary>
        /// 创建多边形
        /// </summary>
        /// <param name="pointsDic">多边形几何顶点数组</param>
        /// <returns>多边形</returns>
        IPolygon CreatePolygon(Dictionary<int, List<IPoint>> pointsDic);

        /// <summary>
        /// 创建线
        /// </summary>
        /// <param name="points">折线几何顶点数组</param>
        /// <returns>折线</returns>
        IPolyline CreatePolyline(List<IPoint> points);

        /// <summary>
        /// 获取shp的点，反投影转换成经纬度
        /// </summary>
        /// <param name="shpPath">shp绝对路径</param>
        /// <param name="type">几何类型</param>
        /// <returns>点串列表</returns>
        List<List<double[]>> GetShpPoints(string shpPath, out string type);

        
    }
}
