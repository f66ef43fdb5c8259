/*
 * Renders a raster file read through GDAL as a downsampled JPEG preview. The method reads the
 * dataset once to choose the output size. It then has GDAL resample one or three bands straight
 * into buffers of that size and stretches each band linearly from its computed minimum and maximum
 * to 0–255. The pixels are written one by one into a bitmap that is saved as JPEG. Rasters with
 * fewer than three bands are drawn in grey from band 1; the others use bands 1 to 3 as colour, and
 * any further bands are ignored.
 */
using DALVABEX.Service.IService.IGeometryService;
using DALVABEX.Service.IService.IImageService;
using DALVABEX.Service.Service.CoordService;
using ESRI.ArcGIS.Geometry;
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DALVABEX.Service.Service.ImageService
{
    /// <summary>
    /// Writes a JPEG thumbnail, at most 800 pixels on its longer side, to the given thumbnail path.
    /// </summary>
    public class ImageCreateService : IImageCreateService
    {
        public bool CreateImgThumbnail(string imgPath, string thumbnailPath)
        {
            //NOTE:.NET 下gdal读取栅格数据和矢量数据常规化方法
            Gdal.AllRegister();
            Gdal.SetConfigOption("GDAL_FILENAME_IS_UTF8", "NO");
            Gdal.SetConfigOption("SHAPE_ENCODING", "");
            Dataset imgDataset = Gdal.Open(imgPath, Access.GA_ReadOnly);
            int newSizeX = imgDataset.RasterXSize;
            int newSizeY = imgDataset.RasterYSize;

            // Only rasters wider or taller than 800 are scaled: the longer side becomes 800, and
            // the other keeps the aspect ratio in integer division. For example, 2000 x 1000 gives
            // 800 x 400, and 1000 x 3000 gives 266 x 800.
            if (imgDataset.RasterXSize > 800 || imgDataset.RasterYSize > 800)
            {

                if (imgDataset.RasterXSize > imgDataset.RasterYSize)
                {
                    newSizeX = 800;
                    newSizeY = newSizeX * imgDataset.RasterYSize / imgDataset.RasterXSize;
                }
                else
                {
                    newSizeY = 800;
                    newSizeX = newSizeY * imgDataset.RasterXSize / imgDataset.RasterYSize;
                }
            }

            // Format32bppRgb has no alpha channel, so every pixel is opaque.
            Bitmap img = new Bitmap(newSizeX, newSizeY, PixelFormat.Format32bppRgb);

            //灰度图 (one band, or two such as grey and alpha)
            if (imgDataset.RasterCount < 3)
            {
                double[] pBG = new double[newSizeX * newSizeY];
                Band imgBand1 = imgDataset.GetRasterBand(1);
                // Passing the full band size as the source and the new size as the buffer makes
                // GDAL resample the band to newSizeX by newSizeY, filled row by row, so pixel (i,
                // j) sits at index i + j * newSizeX.
                imgBand1.ReadRaster(0, 0, imgBand1.XSize, imgBand1.YSize, pBG, newSizeX, newSizeY, 0, 0);
                double[] minAndMax = new double[2];
                // An approx flag of 0 asks GDAL for exact minimum and maximum values rather than
                // an estimate.
                imgBand1.ComputeRasterMinMax(minAndMax, 0);
                double noData = 0;
                int flag;
                imgBand1.GetNoDataValue(out noData, out flag);
                for (int i = 0; i < newSizeX; i++)
                {
                    for (int j = 0; j < newSizeY; j++)
                    {
                        double value = pBG[i + (j * newSizeX)];
                        // NoData pixels, and any value of -999 or below, take the band maximum and
                        // are therefore drawn white.
                        if (noData == value || value <= -999)
                        {
                            value = minAndMax[1];
                        }
                        int red = 255;
                        // A band whose minimum equals its maximum would divide by zero, so it is
                        // drawn all white instead.
                        if (minAndMax[1] != minAndMax[0])
                        {
                            // For example, min 10, max 110 and value 60 give 127.5, which
                            // Convert.ToInt32 rounds to 128.
                            red = Convert.ToInt32((value - minAndMax[0]) * 255 / (minAndMax[1] - minAndMax[0]));
                        }
                        // Clamping keeps the value in the 0–255 range that Color.FromArgb accepts;
                        // values outside the computed minimum and maximum would otherwise fall
                        // outside it.
                        if (red < 0)
                        {
                            red = 0;
                        }
                        if (red > 255)
                        {
                            red = 255;
                        }
                        Color color = Color.FromArgb(red, red, red);
                        img.SetPixel(i, j, color);
                    }
                }
                imgBand1.Dispose();
                imgBand1 = null;
                pBG = null;
            }
            else
            { //NOTE:栅格图像的强化效果,通过提取栅格数据像素值将栅格图像的每个波段的像素值统计到img对象中
                // With three bands or more, bands 1, 2 and 3 become red, green and blue.
                int[] pBR = new int[newSizeX * newSizeY];
                Band imgBand1 = imgDataset.GetRasterBand(1);
                imgBand1.ReadRaster(0, 0, imgDataset.RasterXSize, imgDataset.RasterYSize, pBR, newSizeX, newSizeY, 0, 0);
                double[] minAndMax1 = new double[2];
                imgBand1.ComputeRasterMinMax(minAndMax1, 0);

                int[] pBG = new int[newSizeX * newSizeY];
                Band imgBand2 = imgDataset.GetRasterBand(2);
                imgBand2.ReadRaster(0, 0, imgDataset.RasterXSize, imgDataset.RasterYSize, pBG, newSizeX, newSizeY, 0, 0);
                double[] minAndMax2 = new double[2];
                imgBand2.ComputeRasterMinMax(minAndMax2, 0);

                int[] pBB = new int[newSizeX * newSizeY];
                Band imgBand3 = imgDataset.GetRasterBand(3);
                imgBand3.ReadRaster(0, 0, imgDataset.RasterXSize, imgDataset.RasterYSize, pBB, newSizeX, newSizeY, 0, 0);
                double[] minAndMax3 = new double[2];
                imgBand3.ComputeRasterMinMax(minAndMax3, 0);

                for (int i = 0; i < newSizeX; i++)
                {
                    for (int j = 0; j < newSizeY; j++)
                    {
                        int red = pBR[i + (j * newSizeX)];
                        // The cast truncates toward zero; for example, min 0, max 1000 and value
                        // 500 give 127.5 and then 127.
                        red = (int)(((red - minAndMax1[0]) / (minAndMax1[1] - minAndMax1[0])) * 255);
                        int green = pBG[i + (j * newSizeX)];
                        green = (int)(((green - minAndMax2[0]) / (minAndMax2[1] - minAndMax2[0])) * 255);
                        int blue = pBB[i + (j * newSizeX)];
                        blue = (int)(((blue - minAndMax3[0]) / (minAndMax3[1] - minAndMax3[0])) * 255);
                        if (red > 255)
                        {
                            red = 255;
                        }
                        if (red < 0)
                        {
                            red = 0;
                        }

                        if (green > 255)
                        {
                            green = 255;
                        }
                        if (green < 0)
                        {
                            green = 0;
                        }

                        if (blue > 255)
                        {
                            blue = 255;
                        }
                        if (blue < 0)
                        {
                            blue = 0;
                        }
                        Color color = Color.FromArgb(red, green, blue);
                        img.SetPixel(i, j, color);
                    }
                }
                pBR = null;
                pBG = null;
                pBB = null;
                imgBand1.Dispose();
                imgBand2.Dispose();
                imgBand3.Dispose();
                imgBand1 = null;
                imgBand2 = null;
                imgBand3 = null;
            }
            // The JPEG is written before the dataset and bitmap are released, and GC.Collect then
            // reclaims the large buffers and GDAL wrappers.
            img.Save(thumbnailPath, ImageFormat.Jpeg);
            imgDataset.Dispose();
            img.Dispose();
            imgDataset = null;
            img = null;
            GC.Collect();
            // No path in the method returns false; any failure surfaces as an exception.
            return true;
        }
    }
}
