using DALVABEX.Model;
using System.Collections.ObjectModel;
using System.Net;

namespace DALVABEX.Control
{
    /// <summary>
    /// 全局共享状态：服务器会话、下载列表、检索范围
    /// </summary>
    public class AppConstant
    {
        //服务器会话的cookie（登录窗口按ref传递）
        public static CookieContainer CookieContainer;

        //下载任务列表
        public static ObservableCollection<DownloadFile> DownloadProgressList;

        //检索范围，"经度 纬度"坐标对以逗号连接
        public static string SearchPolygonStr;
    }
}
