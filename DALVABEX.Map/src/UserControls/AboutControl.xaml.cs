/*
 * Shows the program name and the version of the executing assembly in the About panel.
 */
using System.Reflection;

namespace DALVABEX.Map.UserControls
{
    /// <summary>
    /// 关于：程序名称与版本
    /// </summary>
    public partial class AboutControl : System.Windows.Controls.UserControl
    {
        public AboutControl()
        {
            InitializeComponent();
            NameText.Text = "影像数据服务";
            VersionText.Text = "版本 " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
