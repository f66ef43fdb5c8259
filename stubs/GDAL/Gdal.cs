// Replacement for GDAL's .NET bindings (OSGeo.GDAL, OSGeo.OGR, OSGeo.OSR), which no registry
// serves. Only the members that DALVABEX.Service and the ArcObjects stand-in call; each hands
// the work on to the native libgdal (Debian's libgdal, found as "gdal") through its C API.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    public enum Access { GA_ReadOnly = 0, GA_Update = 1 }

    internal static class Native
    {
        public const string Lib = "gdal";
        [DllImport(Lib)] public static extern void GDALAllRegister();
        [DllImport(Lib)] public static extern void CPLSetConfigOption(string key, string value);
        [DllImport(Lib)] public static extern IntPtr GDALOpen(string path, int access);
        [DllImport(Lib)] public static extern void GDALClose(IntPtr ds);
        [DllImport(Lib)] public static extern int GDALGetRasterXSize(IntPtr ds);
        [DllImport(Lib)] public static extern int GDALGetRasterYSize(IntPtr ds);
        [DllImport(Lib)] public static extern int GDALGetRasterCount(IntPtr ds);
        [DllImport(Lib)] public static extern IntPtr GDALGetRasterBand(IntPtr ds, int band);
        [DllImport(Lib)] public static extern int GDALGetRasterBandXSize(IntPtr band);
        [DllImport(Lib)] public static extern int GDALGetRasterBandYSize(IntPtr band);
        [DllImport(Lib)] public static extern int GDALRasterIO(IntPtr band, int rw, int x, int y, int xSize, int ySize,
            IntPtr buffer, int bufXSize, int bufYSize, int type, int pixelSpace, int lineSpace);
        [DllImport(Lib)] public static extern int GDALComputeRasterMinMax(IntPtr band, int approxOk, double[] minMax);
        [DllImport(Lib)] public static extern double GDALGetRasterNoDataValue(IntPtr band, out int hasNoData);
        [DllImport(Lib)] public static extern IntPtr CPLGetLastErrorMsg();

        public static string LastError()
        {
            return Marshal.PtrToStringAnsi(CPLGetLastErrorMsg());
        }

        public static List<string> Strings(IntPtr list)
        {
            var result = new List<string>();
            for (int i = 0; list != IntPtr.Zero && Marshal.ReadIntPtr(list, i * IntPtr.Size) != IntPtr.Zero; i++)
                result.Add(Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(list, i * IntPtr.Size)));
            CSLDestroy(list);
            return result;
        }
        [DllImport(Lib)] public static extern void CSLDestroy(IntPtr list);
    }

    public static class Gdal
    {
        public static void AllRegister() { Native.GDALAllRegister(); }

        public static void SetConfigOption(string key, string value) { Native.CPLSetConfigOption(key, value); }

        public static Dataset Open(string path, Access access)
        {
            IntPtr handle = Native.GDALOpen(path, (int)access);
            if (handle == IntPtr.Zero) throw new ApplicationException(Native.LastError());
            return new Dataset(handle);
        }
    }

    public class Dataset : IDisposable
    {
        IntPtr _handle;
        internal Dataset(IntPtr handle) { _handle = handle; }
        public int RasterXSize { get { return Native.GDALGetRasterXSize(_handle); } }
        public int RasterYSize { get { return Native.GDALGetRasterYSize(_handle); } }
        public int RasterCount { get { return Native.GDALGetRasterCount(_handle); } }

        public Band GetRasterBand(int number)
        {
            IntPtr band = Native.GDALGetRasterBand(_handle, number);
            if (band == IntPtr.Zero) throw new ApplicationException(Native.LastError());
            return new Band(band);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero) Native.GDALClose(_handle);
            _handle = IntPtr.Zero;
        }
    }

    public class Band : IDisposable
    {
        const int GDT_Int32 = 5, GDT_Float64 = 7;
        readonly IntPtr _handle;
        internal Band(IntPtr handle) { _handle = handle; }
        public int XSize { get { return Native.GDALGetRasterBandXSize(_handle); } }
        public int YSize { get { return Native.GDALGetRasterBandYSize(_handle); } }

        public CPLErr ReadRaster(int x, int y, int xSize, int ySize, int[] buffer, int bufXSize, int bufYSize, int pixelSpace, int lineSpace)
        {
            return Read(x, y, xSize, ySize, buffer, bufXSize, bufYSize, GDT_Int32, pixelSpace, lineSpace);
        }

        public CPLErr ReadRaster(int x, int y, int xSize, int ySize, double[] buffer, int bufXSize, int bufYSize, int pixelSpace, int lineSpace)
        {
            return Read(x, y, xSize, ySize, buffer, bufXSize, bufYSize, GDT_Float64, pixelSpace, lineSpace);
        }

        CPLErr Read(int x, int y, int xSize, int ySize, Array buffer, int bufXSize, int bufYSize, int type, int pixelSpace, int lineSpace)
        {
            var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (CPLErr)Native.GDALRasterIO(_handle, 0, x, y, xSize, ySize, pin.AddrOfPinnedObject(), bufXSize, bufYSize, type, pixelSpace, lineSpace);
            }
            finally { pin.Free(); }
        }

        public void ComputeRasterMinMax(double[] minMax, int approxOk) { Native.GDALComputeRasterMinMax(_handle, approxOk, minMax); }

        public void GetNoDataValue(out double value, out int hasValue) { value = Native.GDALGetRasterNoDataValue(_handle, out hasValue); }

        /// <summary>
        /// Empty: the native band belongs to its dataset and is freed only when that Dataset is
        /// disposed. After that, this Band's handle must not be used.
        /// </summary>
        public void Dispose() { }
    }

    public enum CPLErr { CE_None = 0, CE_Debug = 1, CE_Warning = 2, CE_Failure = 3, CE_Fatal = 4 }
}
