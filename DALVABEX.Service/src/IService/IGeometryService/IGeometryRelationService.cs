using ESRI.ArcGIS.Geometry;
namespace DALVABEX.Service.IService.IGeometryService
{
    /// <summary>
    /// Pairwise tests on two geometries, plus their minimum distance. The argument order is part of
    /// the contract: CheckContain's summary speaks of A and B in that order.
    /// </summary>
    public interface IGeometryRelationService
    {
        /// <summary>
        /// 判断几何对象是否包含
        /// </summary>
        /// <param name="geometryA">几何A</param>
        /// <param name="geometryB">几何B</param>
        /// <returns>是否包含</returns>
        bool CheckContain(IGeometry geometryA, IGeometry geometryB);

        /// <summary>
        /// 判断几何对象是否交叉
        /// </summary>
        /// <param name="geometryA">几何A</param>
        /// <param name="geometryB">几何B</param>
        /// <returns>是否交叉</returns>
        bool CheckCross(IGeometry geometryA, IGeometry geometryB);

        /// <summary>
        /// 判断几何对象是否接触
        /// </summary>
        /// <param name="geometryA">几何A</param>
        /// <param name="geometryB">几何B</param>
        /// <returns>是否接触</returns>
        bool CheckTouch(IGeometry geometryA, IGeometry geometryB);

        /// <summary>
        /// 获取两个几何对象的最小距离
        /// </summary>
        /// <param name="geometryA">几何A</param>
        /// <param name="geometryB">几何B</param>
        /// <returns>距离</returns>
        double GetMinDistance(IGeometry geometryA, IGeometry geometryB);

    }
}
