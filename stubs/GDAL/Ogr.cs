// Replacement for GDAL's OGR bindings: see Gdal.cs.
using OSGeo.GDAL;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OSGeo.OGR
{
    public enum wkbGeometryType
    {
        wkbUnknown = 0, wkbPoint = 1, wkbLineString = 2, wkbPolygon = 3, wkbMultiPoint = 4, wkbMultiLineString = 5,
        wkbMultiPolygon = 6, wkbGeometryCollection = 7, wkbNone = 100, wkbLinearRing = 101,
        wkbPoint25D = -2147483647, wkbLineString25D = -2147483646, wkbPolygon25D = -2147483645,
    }

    public enum FieldType { OFTInteger = 0, OFTReal = 2, OFTString = 4, OFTDate = 9, OFTInteger64 = 12 }

    internal static class OgrNative
    {
        const string Lib = Native.Lib;
        [DllImport(Lib)] public static extern void OGRRegisterAll();
        [DllImport(Lib)] public static extern IntPtr GDALOpenEx(string path, uint flags, IntPtr drivers, IntPtr options, IntPtr siblings);
        [DllImport(Lib)] public static extern IntPtr GDALGetDriverByName(string name);
        [DllImport(Lib)] public static extern IntPtr GDALCreate(IntPtr driver, string path, int xSize, int ySize, int bands, int type, string[] options);
        [DllImport(Lib)] public static extern int GDALDatasetGetLayerCount(IntPtr ds);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetGetLayer(IntPtr ds, int i);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetGetLayerByName(IntPtr ds, string name);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetCreateLayer(IntPtr ds, string name, IntPtr srs, int type, string[] options);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetGetRootGroup(IntPtr ds);
        [DllImport(Lib)] public static extern IntPtr GDALGroupGetGroupNames(IntPtr group, IntPtr options);
        [DllImport(Lib)] public static extern IntPtr GDALGroupGetVectorLayerNames(IntPtr group, IntPtr options);
        [DllImport(Lib)] public static extern IntPtr GDALGroupOpenGroup(IntPtr group, string name, IntPtr options);
        [DllImport(Lib)] public static extern void GDALGroupRelease(IntPtr group);
        [DllImport(Lib)] public static extern int OGR_L_GetGeomType(IntPtr layer);
        [DllImport(Lib)] public static extern IntPtr OGR_L_GetName(IntPtr layer);
        [DllImport(Lib)] public static extern void OGR_L_ResetReading(IntPtr layer);
        [DllImport(Lib)] public static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);
        [DllImport(Lib)] public static extern long OGR_L_GetFeatureCount(IntPtr layer, int force);
        [DllImport(Lib)] public static extern IntPtr OGR_L_GetLayerDefn(IntPtr layer);
        [DllImport(Lib)] public static extern int OGR_L_CreateField(IntPtr layer, IntPtr field, int approxOk);
        [DllImport(Lib)] public static extern int OGR_FD_GetFieldCount(IntPtr defn);
        [DllImport(Lib)] public static extern IntPtr OGR_FD_GetFieldDefn(IntPtr defn, int i);
        [DllImport(Lib)] public static extern IntPtr OGR_Fld_GetNameRef(IntPtr field);
        [DllImport(Lib)] public static extern int OGR_Fld_GetType(IntPtr field);
        [DllImport(Lib)] public static extern IntPtr OGR_Fld_Create(string name, int type);
        [DllImport(Lib)] public static extern void OGR_Fld_Destroy(IntPtr field);
        [DllImport(Lib)] public static extern IntPtr OGR_F_GetGeometryRef(IntPtr feature);
        [DllImport(Lib)] public static extern void OGR_F_Destroy(IntPtr feature);
        [DllImport(Lib)] public static extern int OGR_G_GetGeometryCount(IntPtr geometry);
        [DllImport(Lib)] public static extern IntPtr OGR_G_GetGeometryRef(IntPtr geometry, int i);
        [DllImport(Lib)] public static extern int OGR_G_GetPointCount(IntPtr geometry);
        [DllImport(Lib)] public static extern void OGR_G_GetPointZM(IntPtr geometry, int i, out double x, out double y, out double z, out double m);
        [DllImport(Lib)] public static extern void OGR_G_DestroyGeometry(IntPtr geometry);
    }

    public static class Ogr
    {
        const uint GDAL_OF_UPDATE = 0x01, GDAL_OF_VECTOR = 0x04;

        public static void RegisterAll() { OgrNative.OGRRegisterAll(); }

        /// <summary>Opens a vector data source; null when no driver can open it.</summary>
        public static DataSource Open(string path, int update)
        {
            IntPtr handle = OgrNative.GDALOpenEx(path, GDAL_OF_VECTOR | (update != 0 ? GDAL_OF_UPDATE : 0), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return handle == IntPtr.Zero ? null : new DataSource(handle);
        }

        public static string LastError() { return Native.LastError(); }

        public static Driver GetDriverByName(string name)
        {
            IntPtr driver = OgrNative.GDALGetDriverByName(name);
            return driver == IntPtr.Zero ? null : new Driver(driver);
        }
    }

    public class Driver
    {
        readonly IntPtr _handle;
        internal Driver(IntPtr handle) { _handle = handle; }

        /// <summary>Creates a vector data source; null when the driver can't.</summary>
        public DataSource CreateDataSource(string path, string[] options)
        {
            IntPtr handle = OgrNative.GDALCreate(_handle, path, 0, 0, 0, 0, options);
            return handle == IntPtr.Zero ? null : new DataSource(handle);
        }
    }

    public class DataSource : IDisposable
    {
        IntPtr _handle;
        internal DataSource(IntPtr handle) { _handle = handle; }
        public int GetLayerCount() { return OgrNative.GDALDatasetGetLayerCount(_handle); }
        public Layer GetLayerByIndex(int i) { return Layer.Wrap(OgrNative.GDALDatasetGetLayer(_handle, i), this); }
        public Layer GetLayerByName(string name) { return Layer.Wrap(OgrNative.GDALDatasetGetLayerByName(_handle, name), this); }

        public Layer CreateLayer(string name, OSR.SpatialReference srs, wkbGeometryType type, string[] options)
        {
            return Layer.Wrap(OgrNative.GDALDatasetCreateLayer(_handle, name, srs == null ? IntPtr.Zero : srs.Handle, (int)type, options), this);
        }

        /// <summary>Top of the data source's hierarchy (feature datasets of a file geodatabase); null where the driver has none.</summary>
        public Group GetRootGroup()
        {
            IntPtr group = OgrNative.GDALDatasetGetRootGroup(_handle);
            return group == IntPtr.Zero ? null : new Group(group);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero) Native.GDALClose(_handle);
            _handle = IntPtr.Zero;
        }
    }

    public class Group : IDisposable
    {
        IntPtr _handle;
        internal Group(IntPtr handle) { _handle = handle; }
        public List<string> GetGroupNames() { return Native.Strings(OgrNative.GDALGroupGetGroupNames(_handle, IntPtr.Zero)); }
        public List<string> GetVectorLayerNames() { return Native.Strings(OgrNative.GDALGroupGetVectorLayerNames(_handle, IntPtr.Zero)); }

        public Group OpenGroup(string name)
        {
            IntPtr group = OgrNative.GDALGroupOpenGroup(_handle, name, IntPtr.Zero);
            return group == IntPtr.Zero ? null : new Group(group);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero) OgrNative.GDALGroupRelease(_handle);
            _handle = IntPtr.Zero;
        }
    }

    public class Layer : IDisposable
    {
        readonly IntPtr _handle;
        // a layer lives as long as its data source
        readonly DataSource _owner;
        Layer(IntPtr handle, DataSource owner) { _handle = handle; _owner = owner; }
        internal static Layer Wrap(IntPtr handle, DataSource owner) { return handle == IntPtr.Zero ? null : new Layer(handle, owner); }

        public string GetName() { return Marshal.PtrToStringAnsi(OgrNative.OGR_L_GetName(_handle)); }
        public wkbGeometryType GetGeomType() { return (wkbGeometryType)OgrNative.OGR_L_GetGeomType(_handle); }
        public void ResetReading() { OgrNative.OGR_L_ResetReading(_handle); }
        public long GetFeatureCount(int force) { return OgrNative.OGR_L_GetFeatureCount(_handle, force); }

        public Feature GetNextFeature()
        {
            IntPtr feature = OgrNative.OGR_L_GetNextFeature(_handle);
            return feature == IntPtr.Zero ? null : new Feature(feature);
        }

        /// <summary>
        /// Takes a name and a type and throws ApplicationException on failure, where GDAL's binding
        /// takes a FieldDefn and an approx flag and returns the error code.
        /// </summary>
        public void CreateField(string name, FieldType type)
        {
            IntPtr field = OgrNative.OGR_Fld_Create(name, (int)type);
            int error = OgrNative.OGR_L_CreateField(_handle, field, 1);
            OgrNative.OGR_Fld_Destroy(field);
            if (error != 0) throw new ApplicationException(Native.LastError());
        }

        /// <summary>Names and types of the attribute fields.</summary>
        public List<KeyValuePair<string, FieldType>> GetFields()
        {
            // GDAL's binding has no such method on a layer, and fields are read there through the
            // layer definition.
            var result = new List<KeyValuePair<string, FieldType>>();
            IntPtr defn = OgrNative.OGR_L_GetLayerDefn(_handle);
            for (int i = 0; i < OgrNative.OGR_FD_GetFieldCount(defn); i++)
            {
                IntPtr field = OgrNative.OGR_FD_GetFieldDefn(defn, i);
                result.Add(new KeyValuePair<string, FieldType>(Marshal.PtrToStringAnsi(OgrNative.OGR_Fld_GetNameRef(field)), (FieldType)OgrNative.OGR_Fld_GetType(field)));
            }
            return result;
        }

        public void Dispose() { }
    }

    public class Feature : IDisposable
    {
        IntPtr _handle;
        internal Feature(IntPtr handle) { _handle = handle; }
        /// <summary>
        /// A feature without geometry gives a Geometry over a zero handle here, where GDAL's
        /// binding gives null.
        /// </summary>
        public Geometry GetGeometryRef() { return new Geometry(OgrNative.OGR_F_GetGeometryRef(_handle), false); }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero) OgrNative.OGR_F_Destroy(_handle);
            _handle = IntPtr.Zero;
        }
    }

    public class Geometry : IDisposable
    {
        IntPtr _handle;
        readonly bool _owned;
        internal Geometry(IntPtr handle, bool owned) { _handle = handle; _owned = owned; }

        public int GetGeometryCount() { return OgrNative.OGR_G_GetGeometryCount(_handle); }
        public Geometry GetGeometryRef(int i) { return new Geometry(OgrNative.OGR_G_GetGeometryRef(_handle, i), false); }
        public int GetPointCount() { return OgrNative.OGR_G_GetPointCount(_handle); }

        public void GetPoint(int i, double[] point)
        {
            OgrNative.OGR_G_GetPointZM(_handle, i, out double x, out double y, out double z, out double m);
            point[0] = x;
            point[1] = y;
            if (point.Length > 2) point[2] = z;
        }

        public void Dispose()
        {
            if (_owned && _handle != IntPtr.Zero) OgrNative.OGR_G_DestroyGeometry(_handle);
            _handle = IntPtr.Zero;
        }

        ~Geometry() { Dispose(); }
    }
}

namespace OSGeo.OSR
{
    public class SpatialReference : IDisposable
    {
        const string Lib = Native.Lib;
        [DllImport(Lib)] static extern IntPtr OSRNewSpatialReference(string wkt);
        [DllImport(Lib)] static extern void OSRDestroySpatialReference(IntPtr srs);
        [DllImport(Lib)] static extern int OSRImportFromEPSG(IntPtr srs, int code);
        [DllImport(Lib)] static extern int OSRImportFromESRI(IntPtr srs, string[] prj);
        [DllImport(Lib)] static extern int OSRAutoIdentifyEPSG(IntPtr srs);
        [DllImport(Lib)] static extern IntPtr OSRGetAuthorityCode(IntPtr srs, string key);
        [DllImport(Lib)] static extern IntPtr OSRGetName(IntPtr srs);
        [DllImport(Lib)] static extern int OSRIsProjected(IntPtr srs);
        [DllImport(Lib)] static extern IntPtr OSRFindMatches(IntPtr srs, IntPtr options, out int count, out IntPtr confidences);
        [DllImport(Lib)] static extern void OSRFreeSRSArray(IntPtr list);
        [DllImport(Lib)] static extern void VSIFree(IntPtr memory);
        [DllImport(Lib)] static extern IntPtr OSRClone(IntPtr srs);

        internal IntPtr Handle { get; private set; }
        SpatialReference(IntPtr handle) { Handle = handle; }

        /// <summary>The catalogued reference that best matches this one, with its confidence (0-100); null when none.</summary>
        public SpatialReference FindBestMatch(out int confidence)
        {
            confidence = 0;
            IntPtr list = OSRFindMatches(Handle, IntPtr.Zero, out int count, out IntPtr confidences);
            SpatialReference best = null;
            if (count > 0)
            {
                confidence = Marshal.ReadInt32(confidences);
                best = new SpatialReference(OSRClone(Marshal.ReadIntPtr(list)));
            }
            if (list != IntPtr.Zero) OSRFreeSRSArray(list);
            if (confidences != IntPtr.Zero) VSIFree(confidences);
            return best;
        }

        public SpatialReference(string wkt) { Handle = OSRNewSpatialReference(string.IsNullOrEmpty(wkt) ? null : wkt); }

        public int ImportFromEPSG(int code) { return Check(OSRImportFromEPSG(Handle, code)); }

        /// <summary>Reads an ESRI .prj text, given as its lines.</summary>
        public int ImportFromESRI(string[] prj)
        {
            var lines = new string[prj.Length + 1];
            prj.CopyTo(lines, 0);
            return Check(OSRImportFromESRI(Handle, lines));
        }

        public int AutoIdentifyEPSG() { return OSRAutoIdentifyEPSG(Handle); }
        public string GetAuthorityCode(string key) { return Marshal.PtrToStringAnsi(OSRGetAuthorityCode(Handle, key)); }
        public string GetName() { return Marshal.PtrToStringAnsi(OSRGetName(Handle)); }
        public int IsProjected() { return OSRIsProjected(Handle); }

        static int Check(int error)
        {
            if (error != 0) throw new ApplicationException(Native.LastError());
            return error;
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero) OSRDestroySpatialReference(Handle);
            Handle = IntPtr.Zero;
        }
    }
}
