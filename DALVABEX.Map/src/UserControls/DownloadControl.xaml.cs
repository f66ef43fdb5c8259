/*
 * Binds the download list to the shared AppConstant.DownloadProgressList and lets each row pause
 * or resume its task; DownloadTextConverter turns a status number or byte count into display text.
 * Pausing only sets Status to Stop, which the running transfer checks between reads. Resuming
 * starts a new transfer from the bytes already on disk.
 */
using DALVABEX.Control;
using DALVABEX.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DALVABEX.Map.UserControls
{
    /// <summary>
    /// 下载列表：文件名、大小、进度、速度、状态
    /// </summary>
    public partial class DownloadControl : System.Windows.Controls.UserControl
    {
        public DownloadControl()
        {
            InitializeComponent();
            // This is the same collection SearchControl adds to, so it must be created before this
            // control is built.
            DownloadList.ItemsSource = AppConstant.DownloadProgressList;
        }

        //下载中的任务暂停，其余的继续下载
        private void Toggle_Click(object sender, RoutedEventArgs e)
        {
            var file = (DownloadFile)((FrameworkElement)sender).DataContext;
            // Error and Stop rows both resume from their partial file; Complete rows are left
            // alone.
            if (file.Status == (long)DownloadFile.DownloadStatus.Downloading)
                file.Status = (long)DownloadFile.DownloadStatus.Stop;
            else if (file.Status != (long)DownloadFile.DownloadStatus.Complete)
                new DALVABEX.Control.DownloadControl().Download(file, true, true);
        }
    }

    /// <summary>
    /// 下载状态显示为文字；参数MB时把字节数显示为MB
    /// </summary>
    public class DownloadTextConverter : IValueConverter
    {
        /// <summary>
        /// The status number indexes this array directly; a number outside it is shown as the
        /// number itself.
        /// </summary>
        static readonly string[] Names = { "下载中", "下载出错", "已暂停", "已完成" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 31457280 bytes gives "30.00".
            if ((parameter as string) == "MB") return (System.Convert.ToDouble(value) / 1024 / 1024).ToString("0.00");
            long status = System.Convert.ToInt64(value);
            return status >= 0 && status < Names.Length ? Names[status] : status.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
