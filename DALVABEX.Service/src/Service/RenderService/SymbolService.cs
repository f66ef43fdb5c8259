/*
 * Creates display symbols: picture markers from an image file, solid fill and solid line symbols
 * from colours, or a symbol looked up by name in a style file. The fill symbol takes a simple line
 * symbol as its outline. A symbol from the line factory can therefore be cast back to
 * ISimpleLineSymbol and used as a polygon border.
 */
using DALVABEX.Service.IService.IRenderService;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using System;
using System.IO;

namespace DALVABEX.Service.Service.RenderService
{
    public class SymbolService : ISymbolService
    {
        public ISymbol CreatePictureMarkerSymbol(string imgPath,int size)
        {
            IPictureMarkerSymbol pictureSym =new PictureMarkerSymbolClass();
            esriIPictureType picType = esriIPictureType.esriIPicturePNG;
            // The picture type follows the extension, ignoring case: .BMP, .PNG and .GIF map to
            // their own types, and anything else, including .jpg or no extension, is loaded as
            // JPEG.
            switch (Path.GetExtension(imgPath).ToUpper())
            {
                case ".BMP":
                    picType = esriIPictureType.esriIPictureBitmap;
                    break;
                case ".PNG":
                    picType = esriIPictureType.esriIPicturePNG;
                    break;
                case ".GIF":
                    picType = esriIPictureType.esriIPictureGIF;
                    break;
                default:
                    picType = esriIPictureType.esriIPictureJPG;
                    break;
            }
            pictureSym.CreateMarkerSymbolFromFile(picType, imgPath);

            pictureSym.Angle = 0;
            pictureSym.BitmapTransparencyColor = new RgbColorClass() { Transparency = 0 };
            pictureSym.Size = size;
            pictureSym.XOffset = 0;
            pictureSym.YOffset = 0;

            return pictureSym as ISymbol;
        }

        public ISymbol CreateSimpleFillSymbol(IRgbColor fillColor,ISimpleLineSymbol lineSymbol)
        {
            ISimpleFillSymbol fillSymbol = new SimpleFillSymbolClass();
            fillSymbol.Color = fillColor;
            fillSymbol.Style = esriSimpleFillStyle.esriSFSSolid;//确定符号样式:esriSFSCross="十"交叉线, esriSFSSolid="实心".
            fillSymbol.Outline = lineSymbol;
            return fillSymbol as ISymbol;
        }

        public ISymbol CreateSimpleLinelSymbol(IRgbColor lineColor, int width)
        {
            // Width is taken as an int, so fractional line widths cannot be requested through this
            // method.
            ISimpleLineSymbol lineSymbol = new SimpleLineSymbolClass
            {
                Style = esriSimpleLineStyle.esriSLSSolid,
                Color = lineColor,
                Width = width,
            };
            return lineSymbol as ISymbol;
        }

        public ISymbol GetSymbolFromStyleFile(string stylePath, string className,string symbolName)
        {
            IStyleGallery styleGallery = new StyleGalleryClass();
            IStyleGalleryStorage styleStorage = styleGallery as IStyleGalleryStorage;
            // The style file is added to the gallery so that get_Items can read from it, and it is
            // removed again before the method returns.
            styleStorage.AddFile(stylePath);//引用样式库文件路径

            // The empty category argument lists items of every category within className.
            IEnumStyleGalleryItem itemEnum = styleGallery.get_Items(className, stylePath, "");//className:"Point Symbols" "Line Symbols" "Fill Symbols"

            ISymbol resultSymbol = null;

            IStyleGalleryItem styleItem = itemEnum.Next();
            while (styleItem != null)
            {
                // Names are compared exactly and case-sensitively, and the first match wins; null
                // is returned if nothing matches or if the matching item is not an ISymbol.
                if (styleItem.Name ==symbolName)
                {
                    resultSymbol = styleItem.Item as ISymbol;
                    break;
                }
                styleItem = itemEnum.Next();
            }
            styleStorage.RemoveFile(stylePath);
            styleGallery = null;
            styleStorage = null;
            styleItem=null;
            return resultSymbol;
        }
    }
}
