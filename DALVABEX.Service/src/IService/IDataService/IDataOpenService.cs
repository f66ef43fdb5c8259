using System.Collections.Generic;
using DALVABEX.Service.Enum;
using DALVABEX.Service.Model;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace DALVABEX.Service.IService.IDataService
{
    /// <summary>
    /// The open methods return a layer for one feature class, and GetLayerList lists what a
    /// workspace holds. OpenFromShp takes only a path and names the layer after the file. The
    /// others take the feature class name. In DataOpenService the open methods let errors
    /// propagate, while GetLayerList returns an empty list and a null workspace when the open
    /// fails.
    /// </summary>
    public interface IDataOpenService
    {
        /// <summary>
        /// 打开shp文件
        /// </summary>
        /// <param name="shpPath">绝对路径</param>
        /// <returns>FeatureLayer图层</returns>
        IFeatureLayer OpenFromShp(string shpPath);

        /// <summary>
        /// 打开mdb文件
        /// </summary>
        /// <param name="mdbPath">绝路径</param>
        /// <param name="layerName">图层名</param>
        /// <returns>FeatureLayer图层</returns>
        IFeatureLayer OpenFromMDB(string mdbPath, string layerName);

        /// <summary>
        /// 打开GDB
        /// </summary>
        /// <param name="gdbPath">GDB绝对路径，以.gdb结尾</param>
        /// <param name="layerName">要素类名</param>
        /// <returns>FeatureLayer图层</returns>
        IFeatureLayer OpenFromGDB(string gdbPath, string layerName);

        /// <summary>
        /// 打开SDE数据源
        /// </summary>
        /// <param name="server">服务器名</param>
        /// <param name="userName">用户名</param>
        /// <param name="psw">密码</param>
        /// <param name="dataBaseName">数据库名</param>
        /// <param name="sdeType">SDE类型</param>
        /// <param name="layerName">要素类名</param>
        /// <returns>FeatureLayer图层</returns>
        IFeatureLayer OpenFromSDE(string server, string userName, string psw, string dataBaseName, SDETypeEnum sdeType, string layerName);

        /// <summary>
        /// 打开工作空间下的图层列表
        /// </summary>
        /// <param name="dbPath">工作空间路径</param>
        /// <param name="type">工作空间类型</param>
        /// <param name="workSpace">输出工作空间句柄</param>
        /// <returns>数据集列表</returns>
        List<DataLayer> GetLayerList(string dbPath, WorkspaceTypeEnum type, out IWorkspace workSpace);

        /// <summary>
        /// 打开SDE工作空间下的图层列表
        /// </summary>
        /// <param name="server">服务器名</param>
        /// <param name="userName">用户名</param>
        /// <param name="psw">密码</param>
        /// <param name="dataBaseName">数据库名</param>
        /// <param name="sdeType">数据库类型</param>
        /// <param name="workSpace">输出工作空间句柄</param>
        /// <returns>数据集列表</returns>
        List<DataLayer> GetLayerList(string server, string userName, string psw, string dataBaseName, SDETypeEnum sdeType, out IWorkspace workSpace);


    }
}
