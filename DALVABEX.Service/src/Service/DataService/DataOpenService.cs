/*
 * Opens vector data from shapefiles, Access and file geodatabases and ArcSDE connections as
 * feature layers. It also lists a workspace's datasets as a DataLayer tree. Each Open method
 * builds a workspace from its source, then passes it through GetFeatureClass and
 * CreateFeatureLayer, so all four share one path from workspace to layer. The two GetLayerList
 * overloads differ only in how the workspace is opened; both walk the top-level datasets and
 * recurse into feature datasets through GetDatasetLayers. Every call opens its own workspace, and
 * only GetLayerList hands it back.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using DALVABEX.Service.IService.IDataService;
using DALVABEX.Service.Enum;
using ESRI.ArcGIS.DataSourcesFile;
using System.IO;
using DALVABEX.Service.Model;
using System.Collections.Generic;

namespace DALVABEX.Service.Service.DataService
{
    public class DataOpenService : IDataOpenService
    {
        #region IDataOpenService 成员

        /// <summary>
        /// The path must point at the .gdb folder itself. The feature class is looked up by
        /// layerName, which also becomes the layer name, and open failures are not caught here.
        /// </summary>
        public IFeatureLayer OpenFromGDB(string gdbPath, string layerName)
        {
            IWorkspaceFactory workspaceFactory = new FileGDBWorkspaceFactoryClass();
            // The second argument is the parent window handle; 0 means none.
            IWorkspace workSpace = workspaceFactory.OpenFromFile(gdbPath, 0);
      
            IFeatureClass featureClass = GetFeatureClass(workSpace, layerName);
            return CreateFeatureLayer(featureClass, layerName);

        }

        /// <summary>
        /// Follows the same path as OpenFromGDB, but opens the .mdb file through the Access
        /// workspace factory.
        /// </summary>
        public IFeatureLayer OpenFromMDB(string mdbPath, string layerName)
        {
            IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();
            IWorkspace workSpace = workspaceFactory.OpenFromFile(mdbPath, 0);

            IFeatureClass featureClass = GetFeatureClass(workSpace, layerName);
            return CreateFeatureLayer(featureClass, layerName);

        }

        /// <summary>
        /// Builds an ArcSDE connection property set, opens the workspace from it and then follows
        /// the same lookup as the file-based openers.
        /// </summary>
        public IFeatureLayer OpenFromSDE(string server, string userName, string psw, string dataBaseName, SDETypeEnum sdeType, string layerName)
        {

            // Starts as the SQL Server prefix, so an enum value outside the three cases keeps it;
            // the default branch changes nothing.
            string instance = "sde:SQLServer:";
            switch (sdeType)
            {
                case SDETypeEnum.Oracle:
                    instance = "sde:oracle11g:";
                    break;
                case SDETypeEnum.SQLServer:
                    instance = "sde:SQLServer:";
                    break;
                case SDETypeEnum.PostgreSQL:
                    instance = "sde:postgresql:";
                    break;
                default:
                    break;
            }
            IPropertySet outSet = new PropertySetClass();
            outSet.SetProperty("SERVER", server);
            // The instance is the prefix plus the server name; for example, SQLServer with server
            // srv gives sde:SQLServer:srv.
            outSet.SetProperty("INSTANCE", instance + server);
            outSet.SetProperty("USER", userName);
            outSet.SetProperty("PASSWORD", psw);
            // Connects to the default version of the geodatabase.
            outSet.SetProperty("VERSION", "SDE.DEFAULT");
            outSet.SetProperty("DATABASE", dataBaseName);
            SdeWorkspaceFactory sdeworkspaceFactory = new SdeWorkspaceFactoryClass();
            // A failed connection throws to the caller, unlike in the SDE overload of
            // GetLayerList.
            IWorkspace workSpace = sdeworkspaceFactory.Open(outSet, 0);
            IFeatureClass featureClass = GetFeatureClass(workSpace, layerName);
            return CreateFeatureLayer(featureClass, layerName);
        }

        /// <summary>
        /// A shapefile workspace is the folder that holds the file, and the feature class is named
        /// after the file without its extension. For example, D:\gis\roads.shp opens folder D:\gis
        /// and class roads, which also names the layer.
        /// </summary>
        public IFeatureLayer OpenFromShp(string shpPath)
        {
            string dir = Path.GetDirectoryName(shpPath);
            string name = Path.GetFileNameWithoutExtension(shpPath);
            IWorkspaceFactory workspaceFactory = new ShapefileWorkspaceFactoryClass();
            IWorkspace workSpace = workspaceFactory.OpenFromFile(dir, 0);
            IFeatureClass featureClass = GetFeatureClass(workSpace, name);
            return CreateFeatureLayer(featureClass, name);
        }

        /// <summary>
        /// 获取要素类
        /// </summary>
        /// <param name="workspace">工作空间</param>
        /// <param name="featureClassName">要素类名</param>
        /// <returns></returns>
        private IFeatureClass GetFeatureClass(IWorkspace workspace, string featureClassName)
        {
            // The workspace must implement IFeatureWorkspace; otherwise the as cast gives null and
            // the next call throws.
            IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
            return featureWorkspace.OpenFeatureClass(featureClassName);
        }

        /// <summary>
        /// 创建要素图层
        /// </summary>
        /// <param name="featureClass">要素类</param>
        /// <param name="layerName">图层名</param>
        /// <returns></returns>
        private IFeatureLayer CreateFeatureLayer(IFeatureClass featureClass, string layerName)
        {
            // Wraps the feature class in a new layer, setting only the class and the name. The
            // name comes from the caller, not from the class.
            IFeatureLayer featureLayer = new FeatureLayerClass()
            {
                FeatureClass = featureClass,
                Name = layerName
            };
            return featureLayer;
        }

        /// <summary>
        /// Lists the top-level datasets of an Access or file geodatabase. If opening fails,
        /// workspace is set to null and an empty list is returned instead of an exception. On
        /// success, the opened workspace is handed out so the caller can open entries from it.
        /// </summary>
        public List<DataLayer> GetLayerList(string dbPath, WorkspaceTypeEnum type, out IWorkspace workspace)
        {
            List<DataLayer> datalayerList = new List<DataLayer>();
            // Stays null for WorkspaceTypeEnum.SDE or any other value. The call inside try then
            // throws and is caught, so the method returns an empty list with workspace null.
            IWorkspaceFactory wsf = null;
            switch (type)
            {
                case WorkspaceTypeEnum.Mdb:
                    wsf = new AccessWorkspaceFactoryClass();
                    break;
                case WorkspaceTypeEnum.GeoDatabase:
                    wsf = new FileGDBWorkspaceFactoryClass();
                    break;
                default:
                    break;
            }
            // Only the open is guarded; errors raised while enumerating datasets below still reach
            // the caller.
            try
            {
               workspace = wsf.OpenFromFile(dbPath, 0);
            }
            catch (Exception)
            {
                workspace = null;
                return datalayerList;
            }
            // esriDTAny asks for datasets of every type; the enumeration ends when Next returns
            // null.
            IEnumDataset subDatasets = workspace.get_Datasets(esriDatasetType.esriDTAny); 
            IDataset dataSet = subDatasets.Next();
            while (dataSet != null)
            {
                DataLayer dLayer = new DataLayer()
                {
                    Name = dataSet.Name,
                   
                };
                // Only feature classes, raster datasets and feature datasets set LayerType. Any
                // other type keeps the enum default, dataSet, with Child left null, so a non-null
                // Child marks a real feature dataset.
                if (dataSet.Type == esriDatasetType.esriDTFeatureClass)
                {
                    dLayer.LayerType = LayerTypeEnum.FeatureLayer;
                }
                else if(dataSet.Type == esriDatasetType.esriDTRasterDataset)
                {
                    dLayer.LayerType = LayerTypeEnum.RasterLayer;
                }
                else if (dataSet.Type == esriDatasetType.esriDTFeatureDataset)
                {
                    dLayer.LayerType = LayerTypeEnum.dataSet;
                    dLayer.Child = GetDatasetLayers(dataSet);
                }
                datalayerList.Add(dLayer);
                dataSet = subDatasets.Next();
            }
            return datalayerList;
        }

        /// <summary>
        /// Performs the same walk as the file overload, with the workspace opened from a property
        /// set built as in OpenFromSDE. A failed connection yields workspace null and an empty
        /// list.
        /// </summary>
        public List<DataLayer> GetLayerList(string server, string userName, string psw, string dataBaseName, SDETypeEnum sdeType, out IWorkspace workSpace)
        {

            List<DataLayer> datalayerList = new List<DataLayer>();
            string instance = "sde:SQLServer:";
            switch (sdeType)
            {
                case SDETypeEnum.Oracle:
                    instance = "sde:oracle11g:";
                    break;
                case SDETypeEnum.SQLServer:
                    instance = "sde:SQLServer:";
                    break;
                case SDETypeEnum.PostgreSQL:
                    instance = "sde:postgresql:";
                    break;
                default:
                    break;
            }
            IPropertySet outSet = new PropertySetClass();
            outSet.SetProperty("SERVER", server);
            outSet.SetProperty("INSTANCE", instance + server);
            outSet.SetProperty("USER", userName);
            outSet.SetProperty("PASSWORD", psw);
            outSet.SetProperty("VERSION", "SDE.DEFAULT");
            outSet.SetProperty("DATABASE", dataBaseName);
            SdeWorkspaceFactory sdeworkspaceFactory = new SdeWorkspaceFactoryClass();
            try
            {
                 workSpace = sdeworkspaceFactory.Open(outSet, 0);
            }
            catch (Exception)
            {
                workSpace = null;
                return datalayerList;
            }
    
            IEnumDataset subDatasets = workSpace.get_Datasets(esriDatasetType.esriDTAny); 
            IDataset dataSet = subDatasets.Next();
            while (dataSet != null)
            {
                DataLayer dLayer = new DataLayer()
                {
                    Name = dataSet.Name
                };
                if (dataSet.Type == esriDatasetType.esriDTFeatureClass)
                {
                    dLayer.LayerType = LayerTypeEnum.FeatureLayer;
                }
                else if (dataSet.Type == esriDatasetType.esriDTRasterDataset)
                {
                    dLayer.LayerType = LayerTypeEnum.RasterLayer;
                }
                else if (dataSet.Type == esriDatasetType.esriDTFeatureDataset)
                {
                    dLayer.LayerType = LayerTypeEnum.dataSet;
                    dLayer.Child = GetDatasetLayers(dataSet);
                }
                datalayerList.Add(dLayer);
                dataSet = subDatasets.Next();
            }
            return datalayerList;
        }


        /// <summary>
        /// Builds the child list of one dataset from its Subsets, classifying each entry as
        /// GetLayerList does and recursing into nested feature datasets. It always returns a list,
        /// which is empty when Subsets is null or has no entries.
        /// </summary>
        private List<DataLayer> GetDatasetLayers(IDataset dataset)
        {
            List<DataLayer> result = new List<DataLayer>();
            IEnumDataset layerSet = dataset.Subsets;
            if (layerSet != null)
            {
                IDataset layerDataset = layerSet.Next();
                while (layerDataset != null)
                {
                    DataLayer dataLayer = new DataLayer()
                    {
                        Name = layerDataset.Name
                    };
                    if (layerDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        dataLayer.LayerType = LayerTypeEnum.FeatureLayer;
                    }
                    else if (layerDataset.Type == esriDatasetType.esriDTRasterDataset)
                    {
                        dataLayer.LayerType = LayerTypeEnum.RasterLayer;
                    }
                    else if (layerDataset.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        dataLayer.LayerType = LayerTypeEnum.dataSet;
                        // Recursion depth follows how deeply feature datasets are nested in the
                        // source.
                        dataLayer.Child = GetDatasetLayers(layerDataset);
                    }
                    result.Add(dataLayer);
                    layerDataset = layerSet.Next();
                }
            }

            return result;
        }

        #endregion
    }
}
