using ESRI.ArcGIS.Geometry;

namespace DALVABEX.Service.IService.ICoordService
{
    /// <summary>
    /// Three overloads share the name CreateSpatialReference and differ by argument type:
    /// definition text, projected enum, geographic enum. A file path passed as a string picks the
    /// text overload, not the file one.
    /// </summary>
    public interface ISpatialReferenceService
    {
        /// <summary>
        /// 根据正确的prj创建空间参考
        /// </summary>
        /// <param name="prj">prj标示字符串</param>
        /// <returns>空间参考</returns>
        ISpatialReference CreateSpatialReference(string prj);

        /// <summary>
        ///根据投影坐标系类型创建空间参考（参见枚举esriSRProjCSType）
        /// </summary>
        /// <param name="type">枚举esriSRProjCSType值</param>
        /// <returns>空间参考</returns>
        ISpatialReference CreateSpatialReference(esriSRProjCSType type);

        /// <summary>
        /// 根据地理坐标系类型创建空间参考（参见枚举esriSRGeoCSType）
        /// </summary>
        /// <param name="type">枚举esriSRGeoCSType类型值</param>
        /// <returns>空间参考</returns>
        ISpatialReference CreateSpatialReference(esriSRGeoCSType type);

        /// <summary>
        /// 根据prj文件创建空间参考
        /// </summary>
        /// <param name="prjFilePath">prj文件路径</param>
        /// <returns>空间参考</returns>
        ISpatialReference CreateSpatialReferenceFromPrjFile(string prjFilePath);
    }
}
