/*
 * Runs the sign-in window. On construction it resets the shared cookie container, fills in a saved
 * account, empties the Cache folder and fetches a captcha image in the background. Login_Click
 * reads the fields on the UI thread and then runs Login on a worker thread. Login either opens
 * MainWindow anonymously or checks the captcha and signs in through GsUserControl, sending every
 * UI change back through the Dispatcher. The captcha fetch, the check and the web sign-in all pass
 * AppConstant.CookieContainer by ref, so they share one session.
 */
using DALVABEX.Control;
using DALVABEX.Map.Templetes;
using DALVABEX.Model;
using DALVABEX.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Net;
namespace DALVABEX.Map.Pages
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        GsUserControl _gsUserControl = new GsUserControl();
        /// <summary>
        /// File name, without extension, of the last captcha image fetched. It is written on a
        /// worker thread and later read by Login.
        /// </summary>
        private string captchaCode;
        private string _userName, _psw, _validateCode;
        public LoginWindow()
        {
            try
            {
                // Created before Init, so the first captcha request starts a fresh session.
                AppConstant.CookieContainer = new CookieContainer();
                this.InitializeComponent();
                Init();
            }
            catch (Exception ex)
            {
                // A failure here only shows a message, and the window is still created.
                MessageBox.Show(ex.StackTrace + ";" + ex.Message);
            }

        }
        /// <summary>
        /// 回车登录事件
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // While a sign-in runs the login button is disabled, and Enter starts none either.
            if (e.Key == Key.Return && LoginBtn.IsEnabled)
                this.Login_Click(null, null);
        }

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the primary mouse button is not down, and that is ignored.
                this.DragMove();
            }
            catch (Exception)
            {
                //IGNORE
            }
        }

        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ends the whole process, not just this window.
            Environment.Exit(0);
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressBar(true);
            // The input is read here on the UI thread, because the worker thread in Login must not
            // touch the controls.
            _userName = UserNameText.Text.Trim();
            _psw = PswText.Password.Trim();
            _validateCode = ValidateCode.Text.Trim();
            Task.Run(() =>
            {
                Login();
            }).ContinueWith(x =>
            {
                // A sign-in that throws, as on a network failure, ends like a failed one.
                if (x.IsFaulted)
                    this.Dispatcher.Invoke(() => { ShowProgressBar(false); MessageBox.Show("登录失败，您也可以不输入账号密码直接匿名登录"); });
                // Only the faulted case is handled here. On a normal return Login has already
                // hidden the progress bar itself.
                x.Dispose();
            });
        }

        private void ValidateImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeValidateCode();
        }

        #region Methods

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            var users = _gsUserControl.GetDBUserList();
            // Only users with Type 0 fill the fields, and the first such user wins.
            var hasSavedUser = users.Any(x => x.Type == 0);
            if (hasSavedUser)
            {
                var user = users.FirstOrDefault(x => x.Type == 0);
                // Init runs from the constructor on the UI thread, so this Invoke runs inline.
                this.Dispatcher.Invoke(() =>
                {
                    UserNameText.Text = user.UserName;
                    PswText.Password = user.Psw;
                });
            }
            #region 清楚cache文件夹下的数据
            string path = string.Format("{0}Cache", AppDomain.CurrentDomain.BaseDirectory);
            // Only files at the top level of BaseDirectory plus "Cache" are removed. If that
            // folder does not exist, GetFiles throws into the constructor's catch, and no captcha
            // is fetched.
            var files = System.IO.Directory.GetFiles(path);
            for (int i = 0; i < files.Length; i++)
            {
                System.IO.File.Delete(files[i]);
            }
            #endregion
            ChangeValidateCode();
        }
        /// <summary>
        /// 异步更换验证码
        /// </summary>
        private void ChangeValidateCode()
        {

            Task.Run(() =>
              {
                  string img = _gsUserControl.GetLoginValidateImg(ref AppConstant.CookieContainer);
                  // For an image path ending in "abcd.png", captchaCode becomes "abcd".
                  captchaCode = System.IO.Path.GetFileNameWithoutExtension(img);
                  ValidateImg.Dispatcher.BeginInvoke(new Action(() =>
                  {
                      // new Uri(img) needs an absolute path or URI to succeed.
                      ValidateImg.Source = new BitmapImage(new Uri(img));
                  }));
              }).ContinueWith(x =>
              {
                  if (x.IsFaulted)
                      this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("验证码获取失败")));
                  // Clicking the image calls this again, replacing both the image and captchaCode.
                  x.Dispose();
              });
        }
        /// <summary>
        /// 校验验证码
        /// </summary>
        private bool CheackValidate(string code)
        {
            // Sends the typed code together with captchaCode and the session cookies.
            return _gsUserControl.CheackValidate(code, captchaCode, ref AppConstant.CookieContainer);

        }
        /// <summary>
        /// 登录
        /// </summary>
        private void Login()
        {
            GSUser user = null;
            // No account and no password: anonymous sign-in, as the failure message offers.
            if (_userName.Length == 0 && _psw.Length == 0)
            {
                this.Dispatcher.Invoke(() => { ShowProgressBar(false); this.Hide(); new MainWindow().Show(); });
                return;
            }
            // The web sign-in is attempted only after the captcha check passes. A wrong code
            // returns without calling LoginWeb and leaves the fields as typed.
            if (CheackValidate(_validateCode))
            {
                // A null user means the server refused the sign-in and is reported like any other
                // failure.
                user = _gsUserControl.LoginWeb(_userName, _psw, captchaCode, ref AppConstant.CookieContainer);
                this.Dispatcher.Invoke(() =>
                {
                    ShowProgressBar(false);
                    if (user == null)
                    {
                        MessageBox.Show("登录失败，您也可以不输入账号密码直接匿名登录");
                    }
                    else
                    {
                        this.Hide();
                        MainWindow mainWindow = new MainWindow(user);
                        mainWindow.Show();
                    }
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    ShowProgressBar(false);
                    MessageBox.Show("验证码错误");
                });
            }
        }
        /// <summary>
        /// 显示进度条
        /// </summary>
        private void ShowProgressBar(bool show)
        {
            // Hidden keeps the bar's layout space, so the form does not shift while it shows.
            ProgressBar.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            UserNameText.IsEnabled = !show;
            PswText.IsEnabled = !show;
            LoginBtn.IsEnabled = !show;
        }
        #endregion
    }
}
