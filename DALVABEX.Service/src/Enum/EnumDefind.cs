/*
 * Enumerations the data services use to pick an ArcSDE database back end, to label listed datasets
 * and to choose a workspace factory.
 */
namespace DALVABEX.Service.Enum
{

    /// <summary>
    /// SDE数据库类型枚举
    /// </summary>
    public enum SDETypeEnum
    {
        SQLServer,
        Oracle,
        PostgreSQL
    }

    /// <summary>
    /// 图层类型枚举
    /// </summary>
    public enum LayerTypeEnum
    {
        dataSet,
        PointLayer,
        PolygonLayer,
        PolylineLayer,
        FeatureLayer,
        RasterLayer,
        Other
    }

    /// <summary>
    /// 工作空间类型枚举
    /// </summary>
    public enum WorkspaceTypeEnum
    {
        Mdb,
        GeoDatabase,
        SDE
    }
}
