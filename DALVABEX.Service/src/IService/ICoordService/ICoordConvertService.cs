namespace DALVABEX.Service.IService.ICoordService
{
    /// <summary>
    /// 坐标转换服务借口
    /// </summary>
    public interface ICoordConvertService
    {
        /// <summary>
        /// 经纬度点转XY平面坐标点
        /// </summary>
        /// <param name="lat">纬度</param>
        /// <param name="lon">经度</param>
        /// <returns>
        /// double数组：X、Y
        /// </returns>
        double[] LonLatToXY(double lon, double lat);

        /// <summary>
        /// X,Y平面坐标转经纬度点
        /// </summary>
        /// <param name="lon">平面横坐标</param>
        /// <param name="lat">平面纵坐标</param>
        /// <returns>double数组 经度，纬度</returns>
        double[] XYToLonLat(double lon, double lat);
    }
}
