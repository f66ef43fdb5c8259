using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace DALVABEX.Service.IService.IDataService
{
    /// <summary>
    /// 数据创建服务接口
    /// </summary>
    public interface IDataCreateService
    {
        /// <summary>
        /// 创建内存中的要素类
        /// </summary>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="geometryType">要素类型</param>
        /// <param name="fields">字段字典<字段名，字段类型></param>
        /// <returns>要素类</returns>
        IFeatureClass CreateMemoryFeatureClass(ISpatialReference spatialReference, esriGeometryType geometryType,
            Dictionary<string, esriFieldType> fields);

        /// <summary>
        /// 创建Shp要素类
        /// </summary>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="geometryType">要素类型</param>
        /// <param name="fields">字段字典<字段名，字段类型></param>
        /// <param name="shpPath">shp文件全路径</param>
        /// <returns></returns>
        IFeatureClass CreateShpFeatureClass(ISpatialReference spatialReference, esriGeometryType geometryType,
            Dictionary<string, esriFieldType> fields, string shpPath);
    }
}
