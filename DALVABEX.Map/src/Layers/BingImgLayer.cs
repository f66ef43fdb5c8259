/*
 * Shows Bing aerial tiles as an ArcGIS tiled layer in Web Mercator. Initialize declares the tile
 * scheme the map uses to choose level, row and column, and GetTileUrl turns those into a quadkey
 * URL. The constructor calls Initialize so the scheme exists before the layer is added to a map.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using System.Text;

namespace DALVABEX.Map.Layers
{
    /// <summary>
    /// Bing影像底图（Web墨卡托切片，按quadkey取图）
    /// </summary>
    public class BingImgLayer : TiledMapServiceLayer
    {
        /// <summary>
        /// Half the world's width in Web Mercator metres; the full extent is the square from
        /// -Corner to Corner.
        /// </summary>
        const double Corner = 20037508.3427892;
        const int TileSize = 256, LevelCount = 20;

        public BingImgLayer()
        {
            Initialize();
        }

        public override void Initialize()
        {
            FullExtent = new Envelope(-Corner, -Corner, Corner, Corner);
            SpatialReference = new SpatialReference(3857);
            // 切片方案：256×256，原点为左上角，每级分辨率减半
            TileInfo = new TileInfo
            {
                Width = TileSize,
                Height = TileSize,
                Origin = new MapPoint(-Corner, Corner) { SpatialReference = SpatialReference },
                Lods = new Lod[LevelCount]
            };
            // Level 0 covers the whole width with one tile: 40075016.69 / 256 ≈ 156543.03 m per
            // pixel, halved at each of the 20 levels.
            double resolution = Corner * 2 / TileSize;
            for (int i = 0; i < LevelCount; i++, resolution /= 2)
                TileInfo.Lods[i] = new Lod { Resolution = resolution };
            base.Initialize();
        }

        public override string GetTileUrl(int level, int row, int col)
        {
            // 第level级的quadkey：每级由行列各取一位组成
            StringBuilder quadKey = new StringBuilder();
            // Example: level 3, row 5 (101), col 3 (011). Reading from the high bit, the digits
            // are 0+2, 1+0 and 1+2, so the quadkey is "213".
            for (int i = level; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                quadKey.Append((char)('0' + ((col & mask) != 0 ? 1 : 0) + ((row & mask) != 0 ? 2 : 0)));
            }
            // (row + col) % 4 spreads the tile requests over four numbered hosts.
            return string.Format("http://ecn.t{0}.tiles.virtualearth.net/tiles/a{1}.jpeg?g=0", (row + col) % 4, quadKey);
        }
    }
}
