/*
 * Builds empty feature classes, either in a new in-memory workspace or as a shapefile in a folder
 * on disk. Both public methods open a workspace and pass it to one shared private builder. The
 * builder turns a name-to-type map into attribute fields, appends a geometry field named SHAPE
 * with the given spatial reference and geometry type, and creates a simple feature class. Each
 * in-memory call creates its own workspace named by a new GUID, so separate calls get separate
 * workspaces.
 */
using DALVABEX.Service.IService.IDataService;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.IO;

namespace DALVABEX.Service.Service.DataService
{
    public class DataCreateService : IDataCreateService
    {
        public IFeatureClass CreateMemoryFeatureClass(ISpatialReference spatialReference, esriGeometryType geometryType, Dictionary<string, esriFieldType> fieldsDic)
        {
            // The GUID names both the in-memory workspace and the feature class inside it.
            string classId = Guid.NewGuid().ToString();
            IWorkspaceFactory workspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.InMemoryWorkspaceFactoryClass();
            // Create returns only a workspace name; opening it through IName yields the usable
            // workspace.
            IWorkspaceName workspaceName = workspaceFactory.Create("", classId, null, 0);
            IName name = (IName)workspaceName;
            IWorkspace memoryWorkSpace = (IWorkspace)name.Open();
            return CreateFeatureClass(spatialReference, geometryType, fieldsDic, classId, memoryWorkSpace);
        }

        /// <summary>
        /// shpPath should include the file name, whose extension is dropped to give the class name;
        /// for example, out/roads.shp gives folder out and class roads.
        /// </summary>
        public IFeatureClass CreateShpFeatureClass(ISpatialReference spatialReference, esriGeometryType geometryType, Dictionary<string, esriFieldType> fieldsDic,string shpPath)
        {
            string shpDirPath = Path.GetDirectoryName(shpPath);
            string shpName = Path.GetFileNameWithoutExtension(shpPath);
            IWorkspaceFactory workspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
            // The shapefile workspace is the folder of shpPath, so the shapefile lands at shpPath.
            IWorkspace shpWorkSpace = workspaceFactory.OpenFromFile(shpDirPath, 0);
            return CreateFeatureClass(spatialReference, geometryType, fieldsDic, shpName, shpWorkSpace);
           
        }

        private IFeatureClass CreateFeatureClass(ISpatialReference spatialReference, esriGeometryType geometryType, Dictionary<string, esriFieldType> fieldsDic,string name,IWorkspace workspace)
        {
            IFields fields = new FieldsClass();
            IFieldsEdit fieldsEdit = (IFieldsEdit)fields;
            // Each entry becomes one field with only its name and type set, so length and other
            // properties keep their defaults; fields follow dictionary enumeration order.
            foreach (var item in fieldsDic)
            {
                IField field = new FieldClass();
                IFieldEdit fieldEdit = (IFieldEdit)field;
                fieldEdit.Name_2 = item.Key;
                fieldEdit.Type_2 = item.Value;
                fieldsEdit.AddField(field);
            }

            // HasZ and HasM are off, so the class stores plain 2D shapes in the given spatial
            // reference.
            IGeometryDef geometryDef = new GeometryDefClass();
            IGeometryDefEdit pGeometryDefEdit = (IGeometryDefEdit)geometryDef;
            pGeometryDefEdit.AvgNumPoints_2 = 5;
            pGeometryDefEdit.GeometryType_2 = geometryType;
            pGeometryDefEdit.GridCount_2 = 1;
            pGeometryDefEdit.HasM_2 = false;
            pGeometryDefEdit.HasZ_2 = false;
            pGeometryDefEdit.SpatialReference_2 = spatialReference;

            IField geometryField = new FieldClass();
            IFieldEdit geometryFieldEdit = (IFieldEdit)geometryField;
            geometryFieldEdit.Name_2 = "SHAPE";
            geometryFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            geometryFieldEdit.GeometryDef_2 = pGeometryDefEdit;
            geometryFieldEdit.IsNullable_2 = true;
            geometryFieldEdit.Required_2 = true;
            fieldsEdit.AddField(geometryField);

            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;
            // "SHAPE" must match the geometry field name set above; the class is created as a
            // simple feature type with no CLSID, extension or config keyword.
            return featureWorkspace.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
        }
    }
}
