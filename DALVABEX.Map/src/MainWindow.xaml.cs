/*
 * Runs the main window of a WPF desktop map tool: custom title-bar buttons, a tray icon for hiding
 * and restoring, a tab strip of lazily built pages, and an ArcGIS map with several layers. Init,
 * called by both constructors, creates the tray icon, the map layers, the draw tool, the resumed
 * download list and a one-second clock. A shape drawn on the map goes through GetGeometryPoints,
 * XYToLonLat and DrawPolygonByPoints, which store it as a "lon lat,lon lat" string in
 * AppConstant.SearchPolygonStr and switch back to the search page. Search results come back
 * through ShowGSCloudExtent as clickable footprints whose attributes fill the info panel.
 * CreatePolygon turns degree or metre point lists into Web Mercator polygons for every drawing
 * path.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Local;
using System.ComponentModel;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client;
using System.Windows.Media.Animation;
using DALVABEX.Model;
using System.Timers;
using System.Windows.Media.Imaging;
using DALVABEX.Control;
using System.Windows.Input;
using DALVABEX.Map.UserControls;
using ESRI.ArcGIS.Client.Symbols;
using System.Text;
using DALVABEX.Map.Layers;

namespace DALVABEX.Map
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from the window's resources by Init; both close paths end the process from its
        /// Completed handler, so the fade plays before exit.
        /// </summary>
        Storyboard _closeStoryboard;//窗口关闭动画
        /// <summary>
        /// Set only inside the storyboard's Completed handler, just before Environment.Exit.
        /// </summary>
        private bool _isClosed;//是否已关闭
        /// <summary>
        /// Shown while the window is minimised to the tray; its menu and left double-click call
        /// Show, and its exit item calls Close.
        /// </summary>
        private NotifyIcon _notifyIcon;//任务栏icon
        /// <summary>
        /// Written and read only on the UI thread inside Timer_Elapsed.
        /// </summary>
        DateTime _sysDateTime; //系统时间

        /// <summary>
        /// Holds one clickable polygon per search result from ShowGSCloudExtent; cleared on each
        /// new result set.
        /// </summary>
        GraphicsLayer _gsImgGraphicsLayer; //高分影像矩形框
        /// <summary>
        /// Holds at most the last user-drawn search shape, because DrawPolygonByPoints clears it
        /// before adding.
        /// </summary>
        GraphicsLayer _graphicsLayer; //绘制图层
        /// <summary>
        /// Created in InitMap and stays null until then, which is why Map_MouseEnter checks it.
        /// </summary>
        Draw _mapDraw; //地图绘制工具
        /// <summary>
        /// Kept so the full-view button can return the map to the extent set at startup.
        /// </summary>
        Envelope _mapExtent; //地图初始范围

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="user">User</param>
        public MainWindow(GSUser user)
        {
            // InitializeComponent must run first because Init reads the XAML resources and named
            // elements.
            this.InitializeComponent();
            try
            {
                // If Init throws, the message box reports it and the user name is left unset, but
                // the window still opens.
                Init();
                this.UserName.Text = user.Name;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 无参数的构造函数
        /// </summary>
        public MainWindow()
        {
            // Same start-up order as the user constructor, with a fixed label in place of a user
            // name.
            this.InitializeComponent();
            try
            {
                Init();
                this.UserName.Text = "未登录";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #region UI事件

        //窗体移动事件
        private void GridDrag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so it is only used from this mouse-down
            // handler.
            this.DragMove();
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A fresh GsCloudControl is built on each click.
            GsCloudControl gsCloudControl = new GsCloudControl();
            gsCloudControl.UpdateGSDataSets();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If the window ends up larger than the work area in either dimension,
            // Max_MouseLeftButtonDown, which ignores its arguments, fits it to the work area when
            // the other dimension is smaller, or otherwise restores the saved rcnormal.
            if (this.ActualHeight > SystemParameters.WorkArea.Height || this.ActualWidth > SystemParameters.WorkArea.Width)
            {this.WindowState = System.Windows.WindowState.Normal;Max_MouseLeftButtonDown(null, null);}
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The tray icon is hidden before exiting so it does not stay in the notification area
            // after the process ends.
            _notifyIcon.Visible = false;System.Environment.Exit(0);
        }

        /// <summary>
        /// Tray-menu "打开" and left double-click handler; brings the hidden window back into view
        /// and into the taskbar.
        /// </summary>
        private void Show(object sender, EventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Visible;
            this.ShowInTaskbar = true;
            this.Activate();
        }

        private void Hide(object sender, EventArgs e)
        {
            this.ShowInTaskbar = false;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Tray-menu "退出" handler; unlike the close button it asks for no confirmation.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            if (!_isClosed)
            {
                _closeStoryboard.Completed += (o, l) =>
                {
                    _notifyIcon.Visible = false;
                    _isClosed = true;
                    System.Environment.Exit(0);
                };
                _closeStoryboard.Begin();
            }
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InfoGrid.Visibility = System.Windows.Visibility.Hidden;
            // Hidden tabs are collapsed to zero width so only the opened pages take space in the
            // strip; visible ones get 70.
            foreach (TabItem item in this.MainTabControl.Items) item.Width = (item.Visibility == System.Windows.Visibility.Hidden) ? 0 : 70;
        }

        #region 右上角关闭/最大化/最小化事件

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click must not reach the title bar's DragMove: the button is up after the box.
            e.Handled = true;
            // Only a Yes answer plays the close animation; No leaves the window as it is.
            if (System.Windows.MessageBox.Show("是否确认退出？", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (!_isClosed)
                {
                    _closeStoryboard.Completed += (o, l) =>
                    {
                        _notifyIcon.Visible = false;
                        _isClosed = true;
                        Environment.Exit(0);
                    };
                    _closeStoryboard.Begin();
                }
            }
        }

        private void Close_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover shows the fill at full alpha; leaving sets alpha to 0, which makes it
            // transparent.
            this.CloseRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 131, 1, 17));
        }

        private void Close_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.CloseRectangle.Fill = new SolidColorBrush(Color.FromArgb(0, 131, 1, 17));
        }

        private void Max_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MaxRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 131, 1, 17));
        }

        private void Max_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MaxRectangle.Fill = new SolidColorBrush(Color.FromArgb(0, 131, 1, 17));
        }

        private void Max_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _notifyIcon.Visible = false;
            // A window smaller than the work area in either dimension counts as normal and is
            // fitted to the work area; one that fills it in both counts as maximised and goes back
            // to rcnormal.
            if (this.ActualHeight < SystemParameters.WorkArea.Height || this.ActualWidth < SystemParameters.WorkArea.Width)
            {
                // The current bounds are saved only on the way to the maximised state, so
                // restoring returns to the last normal size.
                rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);
                this.Left = 0;
                this.Top = 0;
                Rect rc = System.Windows.SystemParameters.WorkArea;
                this.Width = rc.Width;
                this.Height = rc.Height;
            }
            else
            {
                this.Left = rcnormal.Left;
                this.Top = rcnormal.Top;
                this.Width = rcnormal.Width;
                this.Height = rcnormal.Height;
            }
        }

        /// <summary>
        /// Default Rect until the first maximise stores the normal bounds.
        /// </summary>
        Rect rcnormal; //默认窗口大小

        private void Min_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Minimising hides the window entirely and leaves the tray icon as the only way back.
            this.ShowInTaskbar = false;
            _notifyIcon.Visible = true;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Min_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MinRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 131, 1, 17));
        }

        private void Min_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MinRectangle.Fill = new SolidColorBrush(Color.FromArgb(0, 255, 0, 17));
        }

        #endregion

        #region 菜单事件

        private void MapMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the clicked menu item stays marked as selected.
            DisSelectMenuItems(sender as DALVABEX.Map.Templetes.MenuItem);
            // Tab indexes are fixed: 0 map, 1 search, 2 download, 3 about.
            this.MainTabControl.SelectedIndex = 0;
        }

        private void SearchMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisSelectMenuItems(sender as DALVABEX.Map.Templetes.MenuItem);
            this.SearchTabItem.Visibility = System.Windows.Visibility.Visible;
            this.MainTabControl.SelectedIndex = 1;
            // The page control is built on the first visit only, so its event handlers are also
            // wired just once.
            if (this.SearchGrid.Children.Count == 0)
            {
                SearchControl searchControl = new SearchControl();
                // The search page uses these three callbacks to show result footprints, start a
                // drawing mode and draw a point list as the search shape.
                searchControl.showGSCloudExtent += new ShowGSCloudExtent(ShowGSCloudExtent);
                searchControl.drawGeomety += new DrawGeometry(DrawGeomety);
                searchControl.drawPolygon += new DrawPolygon(DrawPolygonByPoints);
                this.SearchGrid.Children.Add(searchControl);
            }
        }

        private void DownloadMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisSelectMenuItems(sender as DALVABEX.Map.Templetes.MenuItem);
            this.DownloadTabItem.Visibility = System.Windows.Visibility.Visible;
            this.MainTabControl.SelectedIndex = 2;
            // Built once, like the search page.
            if (this.DownloadGrid.Children.Count == 0)
            {
                DALVABEX.Map.UserControls.DownloadControl downloadControl = new DALVABEX.Map.UserControls.DownloadControl();
                this.DownloadGrid.Children.Add(downloadControl);
            }
        }

        private void MsgMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisSelectMenuItems(sender as DALVABEX.Map.Templetes.MenuItem);
            this.AboutTabItem.Visibility = System.Windows.Visibility.Visible;
            this.MainTabControl.SelectedIndex = 3;

            // Built once, like the other pages.
            if (this.AboutGrid.Children.Count == 0)
            {
                AboutControl aboutControl = new AboutControl();
                this.AboutGrid.Children.Add(aboutControl);
            }
        }

        private void DisSelectMenuItems(DALVABEX.Map.Templetes.MenuItem item)
        {
            // Each item in MenuWrapPanel is cast to the template MenuItem, so that panel is
            // expected to hold only those.
            foreach (DALVABEX.Map.Templetes.MenuItem menu in MenuWrapPanel.Children) menu.Selected = (menu == item);
        }

        #endregion

        #region 地图操作

        //地图鼠标移动至某处地理坐标
        private void Map_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Screen position becomes map units, then degrees, shown rounded to two decimals.
            MapPoint mappoint = this.Map.ScreenToMap(e.GetPosition(this.Map));
            double[] p = XYToLonLat(mappoint.X, mappoint.Y);
            this.LonText.Text = Math.Round(p[0], 2).ToString();
            this.LatText.Text = Math.Round(p[1], 2).ToString();
        }

        private void Map_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        { if (_mapDraw != null) this.Cursor = _mapDraw.IsEnabled ? System.Windows.Input.Cursors.Cross : System.Windows.Input.Cursors.Arrow; }

        private void Map_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        { this.Cursor = System.Windows.Input.Cursors.Arrow; }
        #endregion

        private void graphicsLayer_MouseMove(object sender, GraphicMouseEventArgs e)
        {
        }

        //高分矩形框点击事件
        private void graphicsLayer_MouseLeftButtonDown(object sender, GraphicMouseButtonEventArgs e)
        {
            Graphic graphic = e.Graphic;
            // Each click toggles the selection, so several footprints can be selected at once;
            // deselecting any one of them hides the info panel.
            graphic.Selected = !graphic.Selected;
            graphic.Symbol = new SimpleFillSymbol() { BorderBrush = graphic.Selected ? Brushes.Red : Brushes.Blue, Fill = new SolidColorBrush(graphic.Selected ? Color.FromArgb(100, 252, 96, 96) : Color.FromArgb(100, 0, 174, 239)) };
            if (graphic.Selected)
            {
                // The panel is filled only on selection; these keys are the attributes written by
                // ShowGSCloudExtent.
                this.DataidText.Text = graphic.Attributes["dataid"].ToString();
                this.PathText.Text = graphic.Attributes["path"].ToString();
                this.RowText.Text = graphic.Attributes["row"].ToString();
                // A missing date or cloud cover is shown as "未知" instead of being converted to
                // text.
                this.DatadateText.Text = graphic.Attributes["datadate"] == null ? "未知" : graphic.Attributes["datadate"].ToString();
                this.CloudcoverText.Text = graphic.Attributes["cloudcover"] == null ? "未知" : graphic.Attributes["cloudcover"].ToString();
            }
            this.InfoGrid.Visibility = graphic.Selected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = graphic.Selected ? 0 : 1;
            doubleAnimation.To = graphic.Selected ? 1 : 0;
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            // FillBehavior.Stop releases the animated value when the fade ends, so the base
            // Opacity set below is what stays.
            doubleAnimation.FillBehavior = FillBehavior.Stop;
            this.InfoGrid.BeginAnimation(OpacityProperty, doubleAnimation);
            // Without this, the panel would jump back to its earlier opacity when the animation
            // stops.
            this.InfoGrid.Opacity = graphic.Selected ? 1 : 0;
        }

        //地图放大
        private void ZoomIn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Zoom factor 2 zooms in and 0.5 zooms out around the current centre.
            this.Map.Zoom(2);
        }

        //地图缩小
        private void ZoomOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Map.Zoom(0.5);
        }

        //地图全览
        private void FullMapButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Map.Extent = _mapExtent;
        }

        //清空图上的绘图
        private void ClearButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears only the drawn search shape; AppConstant.SearchPolygonStr keeps its last
            // value.
            _graphicsLayer.Graphics.Clear();
        }

        #region MapDraw Event

        //绘画完成事件
        private void Draw_DrawComplete(object sender, DrawEventArgs e)
        {
            // The returned list already ends with its first point again, so a rectangle yields
            // five points.
            List<MapPoint> pts = GetGeometryPoints(e.Geometry);
            List<double[]> pts2 = new List<double[]>();
            for (int i = 0; i < pts.Count; i++)
            {
                MapPoint mappoint = pts[i];
                // Each map point is turned into degrees, so DrawPolygonByPoints finds nothing left
                // to convert.
                double[] p = XYToLonLat(mappoint.X, mappoint.Y);
                pts2.Add(p);
            }
            DrawPolygonByPoints(pts2);
        }

        #endregion
        #endregion

        #region 功能
        //程序初始化
        private void Init()
        {
            // Init must run before any close, tray or timer path, since those use the fields set
            // here.
            _closeStoryboard = Resources["WindowClose"] as Storyboard;
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Text = this.Title;
            _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            _notifyIcon.Visible = false;
            System.Windows.Forms.MenuItem itemOpen = new System.Windows.Forms.MenuItem("打开");
            itemOpen.Click += new EventHandler(Show);
            System.Windows.Forms.MenuItem itemExit = new System.Windows.Forms.MenuItem("退出");
            // The tray exit item uses Close, the animated exit without a confirmation box.
            itemExit.Click += new EventHandler(Close);
            System.Windows.Forms.MenuItem[] menu = new System.Windows.Forms.MenuItem[] { itemOpen, itemExit };
            _notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(menu);
            _notifyIcon.MouseDoubleClick += (o, e) =>
            {
                // Only the left button restores the window; a right click opens the context menu.
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    Show(o, e);
            };

            // The shared list must exist before InitDownloadTasks adds resumed tasks to it and
            // before the download page binds to it.
            AppConstant.DownloadProgressList =new System.Collections.ObjectModel.ObservableCollection<DownloadFile>();

            ///初始化地图
            InitMap();

            ///初始化下载任务
            InitDownloadTasks();
            
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed has to
            // go through the Dispatcher.
            System.Timers.Timer dt = new System.Timers.Timer(1000);
            dt.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            dt.Start();
        }

        //加载Map和初始化地图组件信息
        private void InitMap()
        {
            //设置arcgis授权码
            ESRI.ArcGIS.Client.ArcGISRuntime.SetLicense("YOUR_RUNTIME_STANDARD_LICENSE", new string[] { "YOUR_RUNTIME_3D_LICENSE", "YOUR_RUNTIME_NETWORK_LICENSE", "YOUR_RUNTIME_SPATIAL_LICENSE" });
            // The runtime is initialised before any layer or local service is created below.
            ESRI.ArcGIS.Client.ArcGISRuntime.Initialize();
            this.Map.IsLogoVisible = false;

            //Bing影像底图
            BingImgLayer tiledLayer = new BingImgLayer();
            // Added first, so the imagery is the bottom layer.
            this.Map.Layers.Add(tiledLayer);

            //加载地理图图层
            string localServicePath = string.Format("{0}Data\\China.mpk", AppDomain.CurrentDomain.BaseDirectory);
            // The map package is loaded from the Data folder next to the executable; its layer is
            // added only once the service has started.
            LocalMapService localMapService = new ESRI.ArcGIS.Client.Local.LocalMapService(localServicePath);
            localMapService.StartCompleted += new EventHandler<AsyncCompletedEventArgs>(LocalMapService_StartCompleted);
            // Start runs asynchronously, so the package layer is added after the two graphics
            // layers and ends up last in Layers.
            localMapService.Start();

            //地图绘图图层
            _graphicsLayer = new GraphicsLayer();
            this.Map.Layers.Add(_graphicsLayer);

            //高分影像矩形框图层
            _gsImgGraphicsLayer = new GraphicsLayer();
            // Only the footprint layer responds to clicks; the drawing layer does not.
            _gsImgGraphicsLayer.MouseLeftButtonDown += graphicsLayer_MouseLeftButtonDown;
            _gsImgGraphicsLayer.MouseMove += graphicsLayer_MouseMove;

            this.Map.Layers.Add(_gsImgGraphicsLayer);

            //初始化地图范围
            _mapExtent = new ESRI.ArcGIS.Client.Geometry.Envelope(7556383.44002147, 2238920.68181928, 16183667.2293366, 6433224.68181931);
            // The start extent is in the map's metre units, the same ones CreatePolygon uses.
            this.Map.Extent = _mapExtent;

            //地图范围绘制工具
            _mapDraw = new Draw(this.Map) { LineSymbol = new LineSymbol() { Color = Brushes.Red, Width = 2 }, FillSymbol = new FillSymbol() { Fill = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0)) } };
            // A finished rectangle or polygon goes through Draw_DrawComplete to
            // DrawPolygonByPoints, which also turns the tool off.
            _mapDraw.DrawComplete += new EventHandler<DrawEventArgs>(Draw_DrawComplete);
        }

        /// <summary>
        /// 加载GS下载服务的任务
        /// </summary>
        private void InitDownloadTasks()
        {
            DALVABEX.Control.DownloadControl downloadControl = new DALVABEX.Control.DownloadControl();
            // Each resumed task is listed as stopped and then passed to its own new
            // DownloadControl.
            List<DownloadFile> files = downloadControl.GetResumeTasks();
            foreach (DownloadFile df in files)
            {
                // Only .zip, .hdf, .tgz, .tif and .gz map to an icon path. .gz shares zip.png and
                // .tif uses bmp.png; any other file is listed without an icon.
                df.IconSource = GetFileIcon(System.IO.Path.GetExtension(df.FileName));
                // The status is forced to Stop before the file is added to the shared list.
                df.Status = (long)DownloadFile.DownloadStatus.Stop;
                AppConstant.DownloadProgressList.Add(df);

                DALVABEX.Control.DownloadControl dc = new DALVABEX.Control.DownloadControl();
                dc.Download(df, true, false);
            }
        }

        //获取文件图标
        private BitmapImage GetFileIcon(string extension)
        {
            string strDir = "";
            // ToLower makes the match case-insensitive, so ".ZIP" and ".zip" give the same icon.
            switch (extension.ToLower())
            {
                case ".zip": strDir = string.Format("{0}Images\\FileIcon\\zip.png", AppDomain.CurrentDomain.BaseDirectory); break;
                case ".hdf": strDir = string.Format("{0}Images\\FileIcon\\hdf.png", AppDomain.CurrentDomain.BaseDirectory); break;
                case ".tgz": strDir = string.Format("{0}Images\\FileIcon\\tgz.png", AppDomain.CurrentDomain.BaseDirectory); break;
                case ".tif": strDir = string.Format("{0}Images\\FileIcon\\bmp.png", AppDomain.CurrentDomain.BaseDirectory); break;
                case ".gz": strDir = string.Format("{0}Images\\FileIcon\\zip.png", AppDomain.CurrentDomain.BaseDirectory); break;
                default: break;
            }
            // An unmatched extension leaves strDir empty and yields no icon.
            if (strDir.Length == 0) return null;
            // The Uri is built from an absolute file path under the application's base directory.
            return new BitmapImage(new Uri(strDir));
        }

        //系统时间
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until the UI thread has set the text.
            DateText.Dispatcher.Invoke(new Action(() =>
            {
                // Every tick reads the system clock, so the shown time neither drifts nor misses a
                // clock change.
                _sysDateTime = DateTime.Now;
                DateText.Text = _sysDateTime.ToLongTimeString();
            }));
        }

        //加载地图下层服务
        private void LocalMapService_StartCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The sender is the service started in InitMap; it is wrapped in a dynamic layer and
            // added to the map.
            LocalMapService localMapService = sender as LocalMapService;
            ArcGISLocalDynamicMapServiceLayer layer = new ArcGISLocalDynamicMapServiceLayer(localMapService);
            this.Map.Layers.Add(layer);
        }

        /// <summary>
        /// 地图添加高分矩形框
        /// </summary>
        /// <param name="items"></param>
        private void ShowGSCloudExtent(List<GSCloud> items)
        {
            // Each call replaces every earlier footprint with the new result set.
            _gsImgGraphicsLayer.Graphics.Clear();
            foreach (GSCloud item in items)
            {
                List<double[]> pts = new List<double[]>();
                #region《设置中心点的默认值》

                // Missing corners are filled only when the centre is known, and the filled values
                // are written back into the GSCloud items. With a centre of 116.0, 40.0 the
                // top-left corner becomes 115.1951, 40.9587 and the bottom-right becomes 116.8049,
                // 39.0413.
                if (item.ct_lat != null && item.ct_long != null)
                {
                    if (item.lt_long == null) { item.lt_long = item.ct_long - 0.8049; }
                    if (item.lt_lat == null) { item.lt_lat = item.ct_lat + 0.9587; }

                    if (item.lb_long == null) { item.lb_long = item.ct_long - 0.8049; }
                    if (item.lb_lat == null) { item.lb_lat = item.ct_lat - 0.9587; }

                    if (item.rt_long == null) { item.rt_long = item.ct_long + 0.8049; }
                    if (item.rt_lat == null) { item.rt_lat = item.ct_lat + 0.9587; }

                    if (item.rb_long == null) { item.rb_long = item.ct_long + 0.8049; }
                    if (item.rb_lat == null) { item.rb_lat = item.ct_lat - 0.9587; }
                }
                #endregion

                // The corners are given in lt, rt, rb, lb order. A corner that is still null makes
                // .Value throw InvalidOperationException, which ends the loop with the earlier
                // items already drawn.
                pts.Add(new double[] { item.lt_long.Value, item.lt_lat.Value });
                pts.Add(new double[] { item.rt_long.Value, item.rt_lat.Value });
                pts.Add(new double[] { item.rb_long.Value, item.rb_lat.Value });
                pts.Add(new double[] { item.lb_long.Value, item.lb_lat.Value });

                Polygon polygon = CreatePolygon(pts);
                Graphic graphic = new Graphic()
                {
                    Geometry = polygon,
                    Symbol = new SimpleFillSymbol() { BorderBrush = Brushes.Blue, Fill = new SolidColorBrush(Color.FromArgb(100, 0, 174, 239)) }
                };
                // These attributes are read back by graphicsLayer_MouseLeftButtonDown when the
                // footprint is clicked.
                graphic.Attributes.Add("id", item.id);
                graphic.Attributes.Add("dataid", item.dataid);
                graphic.Attributes.Add("filesize", item.filesize);
                graphic.Attributes.Add("datadate", item.datadate);
                graphic.Attributes.Add("cloudcover", item.cloudcover);
                graphic.Attributes.Add("ct_lat", item.ct_lat);
                graphic.Attributes.Add("ct_long", item.ct_long);
                graphic.Attributes.Add("path", item.path);
                graphic.Attributes.Add("row", item.row);
                this._gsImgGraphicsLayer.Graphics.Add(graphic);
            }
        }

        /// <summary>
        /// 进行地图绘制
        /// </summary>
        /// <param name="type"></param>
        private void DrawGeomety(int type)
        {
            // Only 2 (rectangle) and 3 (polygon) start drawing; any other value, 0 and 1 included,
            // just switches tabs.
            switch (type)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    DrawRectangle();
                    break;
                case 3:
                    DrawPolygon();
                    break;
                default :
                    break;
            }
            // Switches to the map tab so the user can draw there.
            this.MainTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// 开始绘制矩形
        /// </summary>
        private void DrawRectangle()
        {
            _mapDraw.DrawMode = ESRI.ArcGIS.Client.DrawMode.Rectangle;
            // Once enabled, the tool stays on until DrawPolygonByPoints turns it off after a shape
            // is finished.
            _mapDraw.IsEnabled = true;
        }

        /// <summary>
        /// 开始绘制多边形
        /// </summary>
        private void DrawPolygon()
        {
            _mapDraw.DrawMode = ESRI.ArcGIS.Client.DrawMode.Polygon;
            _mapDraw.IsEnabled = true;
        }

        /// <summary>
        /// 绘制多边形
        /// </summary>
        /// <param name="pts"></param>
        private void DrawPolygonByPoints(List<double[]> pts)
        { 
            //将地图绘制转化
            StringBuilder sb = new StringBuilder();
            // Only pairs whose x lies outside ±180 are treated as metres and converted, and the
            // caller's list is updated in place. Pairs inside that range are kept as degrees.
            for (int i = 0; i < pts.Count; i++)
            {
                double[] p = pts[i];
                if (p[0] > 180 || p[0] < -180) 
                { p = XYToLonLat(p[0], p[1]); pts[i]=p; }
                sb.Append(p[0]);
                sb.Append(" ");
                sb.Append(p[1]);
                // Pairs are separated by commas and their two values by a space, e.g. "116.2
                // 40.1,117.3 40.1".
                if (i < pts.Count - 1) sb.Append(",");
            }
            // Stores the shape in the shared search setting; the drawn polygon below is only its
            // display.
            AppConstant.SearchPolygonStr = sb.ToString();

             Graphic drawGraphic = new Graphic()
             {
                Geometry = CreatePolygon(pts),
                Symbol = new SimpleFillSymbol() { BorderBrush = Brushes.Red, Fill = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0)) }
             };
             // Clearing first keeps a single search shape on the map.
             this._graphicsLayer.Graphics.Clear();
             this._graphicsLayer.Graphics.Add(drawGraphic);

            // Turns drawing off, restores the cursor and returns to the search tab for the next
            // step.
            _mapDraw.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            this.MainTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// 创建Polygon
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        private Polygon CreatePolygon(List<double[]> pts)
        {
            ESRI.ArcGIS.Client.Geometry.PointCollection ptsCollection = new ESRI.ArcGIS.Client.Geometry.PointCollection();
            // Only the first pair picks the code for every point: beyond ±180 it is Web Mercator
            // metres, else degrees. Degrees are projected to metres, the map's own units, so the
            // points and the Polygon are tagged 3857.
            int spatialReference = pts[0][0] > 180 || pts[0][0] < -180 ? 3857 : 4326; //根据第一个坐标的取值范围确定坐标系编码
            var coordConvert = new DALVABEX.Service.Service.CoordService.CoordConvertService();
            for (int i = 0; i < pts.Count; i++)
            {
                // A degree pair such as 0, 0 goes through LonLatToXY; metre pairs are used as they
                // are.
                double[] pt = spatialReference == 4326 ? coordConvert.LonLatToXY(pts[i][0], pts[i][1]) : pts[i];
                ptsCollection.Add(new MapPoint() { X = pt[0], Y = pt[1], SpatialReference = new SpatialReference(3857) });
            }
            //闭合坐标对
            ptsCollection.Add(ptsCollection[0]);

            System.Collections.ObjectModel.ObservableCollection<ESRI.ArcGIS.Client.Geometry.PointCollection> pointCollect = new System.Collections.ObjectModel.ObservableCollection<ESRI.ArcGIS.Client.Geometry.PointCollection>();
            // The polygon gets a single ring holding every point.
            pointCollect.Add(ptsCollection);

            return new Polygon() {Rings = pointCollect, SpatialReference = new SpatialReference(3857) };
        }

        /// <summary>
        /// 将画的多边形点集合Polygon
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        private List<MapPoint> GetGeometryPoints(ESRI.ArcGIS.Client.Geometry.Geometry geometry)
        {

            List<MapPoint> points = new List<MapPoint>();
            // The geometry is matched by its runtime type name, so only these two exact types give
            // any points.
            switch (geometry.GetType().Name)
            {
                case "Envelope":
                    Envelope env = geometry as Envelope;
                    // Envelope corners are listed clockwise from the top-left, the same order
                    // ShowGSCloudExtent uses for footprints.
                    points.Add(new MapPoint() { X = env.XMin, Y = env.YMax, SpatialReference = geometry.SpatialReference });
                    points.Add(new MapPoint() { X = env.XMax, Y = env.YMax, SpatialReference = geometry.SpatialReference });
                    points.Add(new MapPoint() { X = env.XMax, Y = env.YMin, SpatialReference = geometry.SpatialReference });
                    points.Add(new MapPoint() { X = env.XMin, Y = env.YMin, SpatialReference = geometry.SpatialReference });
                    break;
                case "Polygon":
                    Polygon polygon = geometry as Polygon;
                    // Only the first ring of a polygon is read.
                    ESRI.ArcGIS.Client.Geometry.PointCollection pts = polygon.Rings[0];
                    foreach (MapPoint pt in pts)
                        points.Add(pt);
                    break;

                default:
                    break;
            }
            // For any other geometry the list is still empty here, so points[0] throws
            // ArgumentOutOfRangeException.
            points.Add(points[0]);
            return points;
        }

        /// <summary>
        /// Inverse spherical Web Mercator: 20037508.34 metres maps to 180°. For example, x =
        /// 20037508.34 gives a longitude of 180, and y = 0 gives lat = 2·atan(e^0) − π/2 = 0.
        /// </summary>
        private double[] XYToLonLat(double x, double y)
        {
            double lon = (x / 20037508.34) * 180;
            double lat = (y / 20037508.34) * 180;
            // The scaled y is run through the inverse Mercator formula to turn it into a true
            // latitude in degrees.
            lat = (180 / Math.PI) * (2 * Math.Atan(Math.Exp(lat * Math.PI / 180)) - Math.PI / 2);
            return new double[] { lon, lat };
        }
        #endregion
    }
}
