// Stand-in for ArcObjects' ESRI.ArcGIS.Geodatabase, esriSystem and the workspace factories of
// DataSourcesGDB and DataSourcesFile (the GIS engine can't be had). File geodatabase, shapefile,
// Access and SDE (PostgreSQL) workspaces hand on to OGR; an in-memory workspace keeps its own
// feature classes.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using OSGeo.OGR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IPropertySet
    {
        void SetProperty(string name, object value);
        object GetProperty(string name);
    }

    public class PropertySetClass : IPropertySet
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetProperty(string name, object value) { _values[name] = value; }
        public object GetProperty(string name) { return _values.TryGetValue(name, out object value) ? value : null; }
    }

    public interface IName { object Open(); }

    /// <summary>A class identifier.</summary>
    public class UID
    {
        public object Value { get; set; }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriDatasetType { esriDTAny = 1, esriDTFeatureDataset = 4, esriDTFeatureClass = 5, esriDTTable = 10, esriDTRasterDataset = 12 }
    public enum esriFeatureType { esriFTSimple = 1 }

    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0, esriFieldTypeInteger = 1, esriFieldTypeSingle = 2, esriFieldTypeDouble = 3,
        esriFieldTypeString = 4, esriFieldTypeDate = 5, esriFieldTypeOID = 6, esriFieldTypeGeometry = 7,
    }

    public interface IDataset
    {
        string Name { get; }
        esriDatasetType Type { get; }
        IEnumDataset Subsets { get; }
    }

    public interface IEnumDataset { IDataset Next(); }

    public interface IWorkspace
    {
        IEnumDataset get_Datasets(esriDatasetType type);
    }

    public interface IWorkspaceName : IName { }

    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string path, int hWnd);
        IWorkspace Open(IPropertySet connection, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connection, int hWnd);
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IFeatureClass : IDataset
    {
        string AliasName { get; }
        IFields Fields { get; }
        esriGeometryType ShapeType { get; }
        int FeatureCount(object queryFilter);
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    public interface IFieldsEdit { void AddField(IField field); }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
        IGeometryDef GeometryDef { get; }
    }

    public interface IFieldEdit
    {
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        bool IsNullable_2 { set; }
        bool Required_2 { set; }
    }

    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
    }

    public interface IGeometryDefEdit : IGeometryDef
    {
        int AvgNumPoints_2 { set; }
        esriGeometryType GeometryType_2 { set; }
        int GridCount_2 { set; }
        bool HasM_2 { set; }
        bool HasZ_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
    }

    public class FieldsClass : IFields, IFieldsEdit
    {
        readonly List<IField> _fields = new List<IField>();
        public int FieldCount { get { return _fields.Count; } }
        public IField get_Field(int index) { return _fields[index]; }
        public int FindField(string name) { return _fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public void AddField(IField field) { _fields.Add(field); }
    }

    public class FieldClass : IField, IFieldEdit
    {
        public string Name { get; private set; }
        public esriFieldType Type { get; private set; }
        public IGeometryDef GeometryDef { get; private set; }
        public bool IsNullable { get; private set; }
        public bool Required { get; private set; }
        public string Name_2 { set { Name = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
        public bool IsNullable_2 { set { IsNullable = value; } }
        public bool Required_2 { set { Required = value; } }
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; private set; }
        public ISpatialReference SpatialReference { get; private set; }
        /// <summary>
        /// AvgNumPoints_2, GridCount_2, HasM_2 and HasZ_2 discard what they are given in this stub,
        /// whereas ArcObjects keeps them on the geometry definition.
        /// </summary>
        public int AvgNumPoints_2 { set { } }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public int GridCount_2 { set { } }
        public bool HasM_2 { set { } }
        public bool HasZ_2 { set { } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
    }

    /// <summary>A dataset of a workspace: a feature class, or a feature dataset holding others.</summary>
    internal class DatasetItem : IDataset
    {
        public string Name { get; set; }
        public esriDatasetType Type { get; set; }
        public List<IDataset> Children { get; set; }
        public IEnumDataset Subsets { get { return Children == null ? null : new EnumDataset(Children); } }
    }

    internal class EnumDataset : IEnumDataset
    {
        readonly IEnumerator<IDataset> _items;
        public EnumDataset(IEnumerable<IDataset> items) { _items = items.ToList().GetEnumerator(); }
        public IDataset Next() { return _items.MoveNext() ? _items.Current : null; }
    }

    /// <summary>A feature class: its fields and shape type, and the OGR layer that holds its features when it has one.</summary>
    public class FeatureClass : IFeatureClass
    {
        static readonly Dictionary<wkbGeometryType, esriGeometryType> Shapes = new Dictionary<wkbGeometryType, esriGeometryType>
        {
            { wkbGeometryType.wkbPoint, esriGeometryType.esriGeometryPoint }, { wkbGeometryType.wkbMultiPoint, esriGeometryType.esriGeometryMultipoint },
            { wkbGeometryType.wkbLineString, esriGeometryType.esriGeometryPolyline }, { wkbGeometryType.wkbMultiLineString, esriGeometryType.esriGeometryPolyline },
            { wkbGeometryType.wkbPolygon, esriGeometryType.esriGeometryPolygon }, { wkbGeometryType.wkbMultiPolygon, esriGeometryType.esriGeometryPolygon },
        };
        static readonly Dictionary<FieldType, esriFieldType> FieldTypes = new Dictionary<FieldType, esriFieldType>
        {
            { FieldType.OFTInteger, esriFieldType.esriFieldTypeInteger }, { FieldType.OFTInteger64, esriFieldType.esriFieldTypeInteger },
            { FieldType.OFTReal, esriFieldType.esriFieldTypeDouble }, { FieldType.OFTString, esriFieldType.esriFieldTypeString },
            { FieldType.OFTDate, esriFieldType.esriFieldTypeDate },
        };

        readonly Layer _layer;
        internal FeatureClass(string name, IFields fields, esriGeometryType shapeType, Layer layer)
        {
            Name = name;
            Fields = fields;
            ShapeType = shapeType;
            _layer = layer;
        }

        /// <summary>The feature class of an OGR layer, its fields read from the layer.</summary>
        internal static FeatureClass Of(Layer layer, string name)
        {
            var fields = new FieldsClass();
            foreach (var f in layer.GetFields())
                fields.AddField(new FieldClass { Name_2 = f.Key, Type_2 = FieldTypes.TryGetValue(f.Value, out esriFieldType t) ? t : esriFieldType.esriFieldTypeString });
            Shapes.TryGetValue((wkbGeometryType)((int)layer.GetGeomType() & 0xff), out esriGeometryType shape);
            // Only the shape field is added to the layer's own fields, and no ObjectID field is
            // made, unlike an ArcObjects feature class, which always has one.
            fields.AddField(new FieldClass { Name_2 = "SHAPE", Type_2 = esriFieldType.esriFieldTypeGeometry });
            return new FeatureClass(name, fields, shape, layer);
        }

        internal static wkbGeometryType ToOgr(esriGeometryType type)
        {
            return Shapes.Where(s => s.Value == type).Select(s => s.Key).DefaultIfEmpty(wkbGeometryType.wkbUnknown).First();
        }

        internal static FieldType ToOgr(esriFieldType type)
        {
            return type == esriFieldType.esriFieldTypeSmallInteger ? FieldType.OFTInteger : type == esriFieldType.esriFieldTypeSingle ? FieldType.OFTReal
                : FieldTypes.Where(f => f.Value == type).Select(f => f.Key).DefaultIfEmpty(FieldType.OFTString).First();
        }

        public string Name { get; private set; }
        public string AliasName { get { return Name; } }
        public esriDatasetType Type { get { return esriDatasetType.esriDTFeatureClass; } }
        public IEnumDataset Subsets { get { return null; } }
        public IFields Fields { get; private set; }
        public esriGeometryType ShapeType { get; private set; }
        /// <summary>
        /// The query filter is ignored, so every feature of the layer is counted, and a class with
        /// no layer, such as an in-memory one, always gives 0. ArcObjects counts only what the
        /// filter selects.
        /// </summary>
        public int FeatureCount(object queryFilter) { return _layer == null ? 0 : (int)_layer.GetFeatureCount(1); }
    }

    /// <summary>A workspace over an OGR data source.</summary>
    public class OgrWorkspace : IWorkspace, IFeatureWorkspace
    {
        DataSource _source;
        readonly string _connection;

        internal OgrWorkspace(string connection, bool update)
            : this(Open(connection, update), connection) { }

        internal OgrWorkspace(DataSource source, string connection)
        {
            _source = source;
            _connection = connection;
            if (_source == null) throw new System.Runtime.InteropServices.COMException("cannot open workspace " + connection + ": " + Ogr.LastError());
        }

        static DataSource Open(string connection, bool update)
        {
            Ogr.RegisterAll();
            return Ogr.Open(connection, update ? 1 : 0);
        }

        public IEnumDataset get_Datasets(esriDatasetType type)
        {
            var group = _source.GetRootGroup();
            List<IDataset> items;
            if (group == null)
                items = Enumerable.Range(0, _source.GetLayerCount()).Select(i => (IDataset)Item(_source.GetLayerByIndex(i).GetName())).ToList();
            else
                using (group) items = Items(group);
            return new EnumDataset(items.Where(d => type == esriDatasetType.esriDTAny || d.Type == type));
        }

        List<IDataset> Items(OSGeo.OGR.Group group)
        {
            var items = group.GetVectorLayerNames().Select(n => (IDataset)Item(n)).ToList();
            foreach (string name in group.GetGroupNames())
                using (var child = group.OpenGroup(name))
                    items.Add(new DatasetItem { Name = name, Type = esriDatasetType.esriDTFeatureDataset, Children = Items(child) });
            return items;
        }

        static DatasetItem Item(string name) { return new DatasetItem { Name = name, Type = esriDatasetType.esriDTFeatureClass }; }

        public IFeatureClass OpenFeatureClass(string name)
        {
            var layer = _source.GetLayerByName(name);
            if (layer == null) throw new System.Runtime.InteropServices.COMException("no feature class " + name);
            return FeatureClass.Of(layer, name);
        }

        /// <summary>
        /// clsid, extClsid, featureType and configKeyword are ignored here, whereas ArcObjects uses
        /// them to set the class behaviour and storage.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            var shape = fields.get_Field(fields.FindField(shapeFieldName)).GeometryDef;
            var srs = shape.SpatialReference as SpatialReferenceClass;
            var layer = _source.CreateLayer(name, srs == null ? null : srs.Osr, FeatureClass.ToOgr(shape.GeometryType), null);
            if (layer == null) throw new System.Runtime.InteropServices.COMException("cannot create " + name + ": " + Ogr.LastError());
            for (int i = 0; i < fields.FieldCount; i++)
                if (fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                    layer.CreateField(fields.get_Field(i).Name, FeatureClass.ToOgr(fields.get_Field(i).Type));
            // written out, as the engine does at once, by closing and opening the source again
            _source.Dispose();
            _source = Open(_connection, true);
            return OpenFeatureClass(name);
        }
    }

    /// <summary>An in-memory workspace: the feature classes created in it.</summary>
    public class InMemoryWorkspace : IWorkspace, IFeatureWorkspace
    {
        readonly Dictionary<string, IFeatureClass> _classes = new Dictionary<string, IFeatureClass>();
        /// <summary>
        /// The type asked for is ignored and every created class is returned, whereas ArcObjects
        /// gives only datasets of that type.
        /// </summary>
        public IEnumDataset get_Datasets(esriDatasetType type) { return new EnumDataset(_classes.Values); }
        /// <summary>
        /// An unknown name throws KeyNotFoundException here rather than the COMException of
        /// ArcObjects.
        /// </summary>
        public IFeatureClass OpenFeatureClass(string name) { return _classes[name]; }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            var shape = fields.get_Field(fields.FindField(shapeFieldName)).GeometryDef;
            // A name already in use replaces the earlier class here instead of failing as in
            // ArcObjects, and the class has no layer, so it never holds features.
            return _classes[name] = new FeatureClass(name, fields, shape.GeometryType, null);
        }
    }

    /// <summary>The name of a workspace, opened when asked.</summary>
    internal class WorkspaceName : IWorkspaceName
    {
        readonly Func<IWorkspace> _open;
        public WorkspaceName(Func<IWorkspace> open) { _open = open; }
        public object Open() { return _open(); }
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>Workspace factories over OGR; what a factory can't do fails as the engine does, with an exception.</summary>
    public abstract class OgrWorkspaceFactory : IWorkspaceFactory
    {
        public virtual IWorkspace OpenFromFile(string path, int hWnd) { return new OgrWorkspace(path, false); }
        /// <summary>
        /// Open by property set and Create both throw for the file geodatabase and Access factories
        /// in this stub, while ArcObjects supports both.
        /// </summary>
        public virtual IWorkspace Open(IPropertySet connection, int hWnd) { throw new NotSupportedException(); }
        public virtual IWorkspaceName Create(string parentDirectory, string name, IPropertySet connection, int hWnd) { throw new NotSupportedException(); }
    }

    public class FileGDBWorkspaceFactoryClass : OgrWorkspaceFactory { }

    public class AccessWorkspaceFactoryClass : OgrWorkspaceFactory { }

    public interface SdeWorkspaceFactory : IWorkspaceFactory { }

    /// <summary>SDE connections: a PostgreSQL instance ("sde:postgresql:" and its server) opens through OGR's PostgreSQL driver; SQL Server and Oracle can't be reached here.</summary>
    public class SdeWorkspaceFactoryClass : OgrWorkspaceFactory, SdeWorkspaceFactory
    {
        public override IWorkspace Open(IPropertySet connection, int hWnd)
        {
            const string prefix = "sde:postgresql:";
            string instance = connection.GetProperty("INSTANCE") as string ?? "";
            string host = instance.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? instance.Substring(prefix.Length) : "";
            if (host.Length == 0)
                throw new System.Runtime.InteropServices.COMException("server unreachable: " + instance);
            string pg = string.Format("PG:host='{0}' dbname='{1}' user='{2}' password='{3}'", host,
                connection.GetProperty("DATABASE"), connection.GetProperty("USER"), connection.GetProperty("PASSWORD"));
            return new OgrWorkspace(pg, true);
        }
    }

    public class InMemoryWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspace OpenFromFile(string path, int hWnd) { throw new NotSupportedException(); }
        public IWorkspace Open(IPropertySet connection, int hWnd) { throw new NotSupportedException(); }

        /// <summary>
        /// parentDirectory, name and connection are ignored, so each call makes a new empty
        /// workspace, and the returned name opens that same workspace every time.
        /// </summary>
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connection, int hWnd)
        {
            var workspace = new InMemoryWorkspace();
            return new WorkspaceName(() => workspace);
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    using ESRI.ArcGIS.DataSourcesGDB;
    using ESRI.ArcGIS.Geodatabase;
    using OSGeo.OGR;

    /// <summary>A shapefile workspace is a folder, opened by OGR's shapefile driver.</summary>
    public class ShapefileWorkspaceFactoryClass : OgrWorkspaceFactory
    {
        /// <summary>A folder that holds no shapefile yet opens as an empty workspace.</summary>
        public override IWorkspace OpenFromFile(string path, int hWnd)
        {
            Ogr.RegisterAll();
            if (Directory.Exists(path) && Directory.GetFiles(path, "*.shp").Length == 0)
                return new OgrWorkspace(Ogr.GetDriverByName("ESRI Shapefile").CreateDataSource(path, null), path);
            return new OgrWorkspace(path, true);
        }
    }
}
