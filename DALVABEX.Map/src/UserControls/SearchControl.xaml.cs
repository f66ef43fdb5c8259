/*
 * Collects the search conditions, runs the image search off the UI thread and offers each result
 * for download. Drawing is handed to the map through events raised by the rectangle, polygon and
 * shapefile buttons. Search itself reads the outline from AppConstant.SearchPolygonStr rather than
 * from those events. Results go back to the map through showGSCloudExtent, and a download joins
 * the shared list and starts at once.
 */
using DALVABEX.Control;
using DALVABEX.Model;
using DALVABEX.Service.Service.GeometryService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DALVABEX.Map.UserControls
{
    //地图添加高分矩形框
    public delegate void ShowGSCloudExtent(List<GSCloud> items);
    //进行地图绘制：2矩形，3多边形
    public delegate void DrawGeometry(int type);
    //按坐标绘制多边形
    public delegate void DrawPolygon(List<double[]> pts);

    /// <summary>
    /// 影像检索：范围、数据集、日期、云量，检索结果可下载
    /// </summary>
    public partial class SearchControl : System.Windows.Controls.UserControl
    {
        public event ShowGSCloudExtent showGSCloudExtent;
        public event DrawGeometry drawGeomety;
        public event DrawPolygon drawPolygon;

        GsCloudControl _gsCloudControl = new GsCloudControl();

        public SearchControl()
        {
            InitializeComponent();
            // The default period is the last year up to today.
            BeginDate.SelectedDate = DateTime.Today.AddYears(-1);
            EndDate.SelectedDate = DateTime.Today;
            //每次显示时重新读取数据集目录（设置按钮会更新本地库）
            Loaded += (s, e) => DataSetTree.ItemsSource = _gsCloudControl.GetGSDataSetTree();
        }

        private void Rectangle_Click(object sender, RoutedEventArgs e)
        {
            // The events are optional; with no handler the buttons do nothing.
            if (drawGeomety != null) drawGeomety(2);
        }

        private void Polygon_Click(object sender, RoutedEventArgs e)
        {
            if (drawGeomety != null) drawGeomety(3);
        }

        //以shp文件第一个要素为检索范围
        private void Shp_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Shapefile|*.shp" };
            if (dialog.ShowDialog() != true) return;
            string type;
            var features = new GeometryStructService().GetShpPoints(dialog.FileName, out type);
            // Only polygon shapefiles with at least one feature are accepted.
            if (type != "polygon" || features.Count == 0)
            {
                MessageText.Text = "请选择面状shp文件";
                return;
            }
            if (drawPolygon != null) drawPolygon(features[0]);
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            var dataSet = DataSetTree.SelectedItem as GSDataSet;
            if (string.IsNullOrEmpty(AppConstant.SearchPolygonStr) || dataSet == null)
            {
                MessageText.Text = "请先绘制检索范围并选择数据集";
                return;
            }
            // The values are read on the UI thread, because the controls cannot be read from the
            // pool task.
            string polygon = AppConstant.SearchPolygonStr;
            // An empty begin date means no lower limit, and an empty end date means today.
            DateTime begin = BeginDate.SelectedDate ?? DateTime.MinValue, end = EndDate.SelectedDate ?? DateTime.Today;
            double cloud = CloudSlider.Value;
            SearchBtn.IsEnabled = false;
            MessageText.Text = "检索中…";
            // ContinueWith runs on the pool, so Dispatcher.Invoke brings the handling back to the
            // UI thread; the button stays disabled until then, which keeps searches from
            // overlapping.
            Task.Run(() => _gsCloudControl.SearchGSCloud(polygon, dataSet.dataid, begin, end, cloud)).ContinueWith(t => Dispatcher.Invoke(() =>
            {
                SearchBtn.IsEnabled = true;
                var items = t.IsFaulted ? new List<GSCloud>() : t.Result;
                // The task wraps failures in an AggregateException, so its inner message is shown;
                // the list and the map extents are then cleared with an empty result.
                MessageText.Text = t.IsFaulted ? t.Exception.InnerException.Message : string.Format("共{0}条", items.Count);
                ResultList.ItemsSource = items;
                if (showGSCloudExtent != null) showGSCloudExtent(items);
            }));
        }

        //下载影像：加入下载列表并开始下载
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            var scene = (GSCloud)((FrameworkElement)sender).DataContext;
            // A scene whose id is already in the list is not added again.
            if (AppConstant.DownloadProgressList.Any(x => x.DataId == scene.id)) return;
            var file = new DownloadFile
            {
                DataId = scene.id,
                FileName = scene.dataid + ".tar.gz",
                FileSize = scene.filesize ?? 0,
                Url = _gsCloudControl.GetDownloadUrl(scene),
                SavePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download"),
                IconSource = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "FileIcon", "zip.png"))),
            };
            AppConstant.DownloadProgressList.Add(file);
            // As a new task, any stored row with this DataId is replaced and the file is written
            // from the start.
            new DALVABEX.Control.DownloadControl().Download(file, false, true);
            MessageText.Text = "已加入下载列表：" + file.FileName;
        }
    }
}
