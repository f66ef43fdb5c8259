/*
 * Holds the state of one download task for a bound view. Setting IconSource, FileName, FileSize,
 * ProgressValue, Speed or Status stores the value and then raises PropertyChanged with that
 * property's name, so the view refreshes. TaskIntPtr, DataId, Url and SavePath are plain
 * auto-properties that raise nothing. Each notifying setter raises the event even when the new
 * value equals the old one.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;


namespace DALVABEX.Model
{
    /// <summary>
    /// 下载文件模型（支持通知界面改变）
    /// </summary>
    public class DownloadFile : INotifyPropertyChanged
    {
        /// <summary>
        /// Members number 0 to 3 in declared order, so Error is 1, Stop 2 and Complete 3. Status is
        /// a long, so it is compared with these through a cast.
        /// </summary>
        public enum DownloadStatus
        {
            Downloading = 0,//下载中
            Error,          //下载出错
            Stop,           //下载暂停中
            Complete,       //下载完成
        }
        //文件任务句柄
        public IntPtr TaskIntPtr { get; set; }


        private ImageSource iconSource;
        //图标
        public ImageSource IconSource
        {
            get
            {
                return iconSource;
            }
            set
            {
                iconSource = value;
                ProgressPropertyChanged("IconSource");
            }
        }

        private string fileName;
        //保存文件名
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                ProgressPropertyChanged("FileName");
            }
        }

        private double fileSize;

        //文件大小
        public double FileSize
        {
            get
            {
                return fileSize;
            }

            set
            {
                fileSize = value;
                ProgressPropertyChanged("FileSize");
            }
        }



        private double progressValue;

        //下载进度条
        public double ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                // Any double is stored as given; nothing limits it to the range of a progress bar.
                progressValue = value;
                ProgressPropertyChanged("ProgressValue");
            }
        }

        //数据库Id
        public long DataId { get; set; }

        //文件下载URI
        public string Url { get; set; }

        //文件保存目录
        public string SavePath { get; set; }

        private double speed;

        //下载速度
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
                ProgressPropertyChanged("Speed");
            }
        }

        private long status;
        //下载状态
        public long Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                ProgressPropertyChanged("Status");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The name passed must match the
        /// property exactly, or a binding to it won't refresh.
        /// </summary>
        private void ProgressPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
