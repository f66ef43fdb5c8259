/*
 * Builds ArcObjects spatial references from four kinds of input: a PRJ string, a projected
 * coordinate system code, a geographic coordinate system code, or a PRJ file path. Each method
 * creates its own SpatialReferenceEnvironment factory and returns the factory's result directly.
 * No state is shared, so the methods can be called in any order. Errors raised by the factory are
 * not caught and reach the caller.
 */
using DALVABEX.Service.IService.ICoordService;
using ESRI.ArcGIS.Geometry;

namespace DALVABEX.Service.Service.CoordService
{
    /// <summary>
    /// 空间参考服务类，负责创建空间参考
    /// </summary>
    public class SpatialReferenceService : ISpatialReferenceService
    {
        #region ISpatialReferenceService 成员

        /// <summary>
        /// 根据正确的prj创建空间参考
        /// </summary>
        /// <param name="prj">prj标示字符串</param>
        /// <returns>空间参考</returns>
        public ISpatialReference CreateSpatialReference(string prj)
        {
            ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            // The argument must be the text of a PRJ definition, not a file path;
            // CreateSpatialReferenceFromPrjFile is the method that takes a path.
            return pSpatialReferenceFactory.CreateESRISpatialReferenceFromPRJ(prj);
        }

        /// <summary>
        ///根据投影坐标系类型创建空间参考（参见枚举esriSRProjCSType）
        /// </summary>
        /// <param name="type">枚举esriSRProjCSType值</param>
        /// <returns>空间参考</returns>
        public ISpatialReference CreateSpatialReference(esriSRProjCSType type)
        {
            ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            // The enum value is cast to int because the factory takes the numeric code of the
            // coordinate system.
            return pSpatialReferenceFactory.CreateProjectedCoordinateSystem((int)type);
        }

        /// <summary>
        /// 根据地理坐标系类型创建空间参考（参见枚举esriSRGeoCSType）
        /// </summary>
        /// <param name="type">枚举esriSRGeoCSType类型值</param>
        /// <returns>空间参考</returns>
        public ISpatialReference CreateSpatialReference(esriSRGeoCSType type)
        {
            
            ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            // Works the same way as the projected overload, but returns a geographic coordinate
            // system.
            return pSpatialReferenceFactory.CreateGeographicCoordinateSystem((int)type);
        }
        /// <summary>
        /// 根据prj文件创建空间参考
        /// </summary>
        /// <param name="prjFilePath">prj文件路径</param>
        /// <returns>空间参考</returns>
        public ISpatialReference CreateSpatialReferenceFromPrjFile(string prjFilePath)
        {
            ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            return pSpatialReferenceFactory.CreateESRISpatialReferenceFromPRJFile(prjFilePath);
        }

        #endregion
    }
}
