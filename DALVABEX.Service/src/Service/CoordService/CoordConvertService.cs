/*
 * Converts between longitude/latitude in degrees and spherical Mercator x/y. The two methods are
 * inverses of each other, and neither keeps any state.
 */
using DALVABEX.Service.IService.ICoordService;
using System;

namespace DALVABEX.Service.Service.CoordService
{
    /// <summary>
    /// 坐标转换类
    /// </summary>
    public class CoordConvertService : ICoordConvertService
    {
        #region ICoordConvertService 成员

        /// <summary>
        /// 经纬度点转XY平面坐标点
        /// </summary>
        /// <param name="lat">纬度</param>
        /// <param name="lon">经度</param>
        /// <returns>
        /// double数组：X、Y
        /// </returns>
        public double[] LonLatToXY(double lon, double lat)
        {
            // 20037508.34 is the x value reached at longitude 180, so x grows linearly with
            // longitude: lon 90 gives 10018754.17.
            double x = lon * 20037508.34 / 180;
            // Gives Mercator y in degrees first. Lat 0 gives log(tan 45°) = 0, while lat -90 makes
            // tan 0 and y negative infinity.
            double y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180);
            y = y * 20037508.34 / 180;

            return new double[] { x, y };
        }
        /// <summary>
        /// X,Y平面坐标转经纬度点
        /// </summary>
        /// <param name="x">平面横坐标</param>
        /// <param name="y">平面纵坐标</param>
        /// <returns>double数组 经度，纬度</returns>
        public double[] XYToLonLat(double x, double y)
        {
            double lng = x / 20037508.34 * 180;
            double lat = y / 20037508.34 * 180;
            // Undoes the step above: y 0 gives exp(0) = 1 and atan 1 = π/4, so lat is 0.
            lat = 180 / Math.PI * (2 * Math.Atan(Math.Exp(lat * Math.PI / 180)) - Math.PI / 2);
            return new double[] { lng, lat };
        }
        #endregion
    }
}
