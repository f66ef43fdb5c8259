/*
 * Carries out the login steps against the server: fetching a captcha image, checking the typed
 * code and posting the credentials. Accounts that log in are saved locally and listed by
 * GetDBUserList. Every call uses the caller's CookieContainer, so the captcha and the login happen
 * in the same server session. The code from the captcha response header is the captchaCode passed
 * to the later calls.
 */
using DALVABEX.Model;
using DataAccessService.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace DALVABEX.Control
{
    /// <summary>
    /// 用户登录：本地保存的账号、验证码、登录
    /// </summary>
    public class GsUserControl
    {
        SqliteService _sqliteService = new SqliteService();

        /// <summary>
        /// 本地库中保存的账号
        /// </summary>
        public List<GSUser> GetDBUserList()
        {
            return _sqliteService.GetList<GSUser>(null);
        }

        /// <summary>
        /// 获取验证码图片，以验证码编号命名保存到Cache文件夹，返回文件全路径
        /// </summary>
        public string GetLoginValidateImg(ref CookieContainer cookie)
        {
            var request = GsWeb.Create("captcha", cookie);
            using (var response = request.GetResponse())
            {
                // The captcha code comes from this response header; it names the image file and is
                // sent back later as captchaCode.
                string code = response.Headers["X-Captcha-Code"];
                // The Cache folder is not created here, and File.Create throws if it is missing.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache", code + ".png");
                using (var file = File.Create(path)) response.GetResponseStream().CopyTo(file);
                return path;
            }
        }

        /// <summary>
        /// 校验输入的验证码是否与验证码编号对应
        /// </summary>
        public bool CheackValidate(string code, string captchaCode, ref CookieContainer cookie)
        {
            // Only a body of exactly "true" counts as a match; a failed request (null) or any
            // other text gives false.
            return GsWeb.Post("captcha/check", cookie, "captchaCode", captchaCode, "code", code) == "true";
        }

        /// <summary>
        /// 登录，成功时返回账号并以Type 0保存到本地库，失败返回null
        /// </summary>
        public GSUser LoginWeb(string userName, string psw, string captchaCode, ref CookieContainer cookie)
        {
            string json = GsWeb.Post("login", cookie, "userName", userName, "psw", psw, "captchaCode", captchaCode);
            // Null means the server refused the login or could not be reached.
            if (json == null) return null;
            GSUser user = JsonConvert.DeserializeObject<GSUser>(json);
            // The typed password and Type 0 are set on the account before it is stored.
            user.Psw = psw;
            user.Type = 0;
            // The stored account is matched by UserName, so a repeat login updates that row by its
            // Id instead of adding another.
            var saved = GsWeb.Query<GSUser>("select * from GSUser where UserName=@name", "@name", user.UserName).FirstOrDefault();
            if (saved == null)
                _sqliteService.AddItem(user, "Id");
            else
                _sqliteService.UpdateItem(user, "Id", saved.Id.ToString());
            return user;
        }
    }
}
