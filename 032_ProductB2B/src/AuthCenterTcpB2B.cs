/*
 * Implements the TCP authentication-center client that turns an account and password into a user
 * token. Setting AuthCenterUrlList resolves each configured host into endpoints stored in the
 * shared B2BSpeedAuthEndPoint list. AuthAsync calls AuthCoreAsync, which returns an unexpired
 * passport cached on disk per user and business type, or else asks GetAuthPassportAsync for a new
 * one and saves it. GetAuthPassportAsync builds the login and password query strings from the
 * Helper settings and machine data, sends them to an endpoint, and wraps the decoded reply into a
 * UserTokenB2B. AuthAsync then carries an existing level-2 passport from the current token over to
 * the new one, renewing it when expired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;


namespace Product.B2B
{
    /// <summary>
    /// Tcp协议的认证中心B2B版本
    /// </summary>
    internal class AuthCenterTcpB2B : IAuthCenterB2BManager
    {
        /// <summary>
        /// 将用户名转换为通行证路径，通行证路径下存储的有账户通行证和资源通行证的配置文件
        /// </summary>
        public static string PassportFloder
        {
            get
            {
                // Reading this property creates the per-user cache folder when it is missing, so
                // callers can write into it at once. The path is CachePath followed directly by
                // the user name and a backslash.
                string passportdir = B2BProduct.Config.CachePath + NewProtocol.UserName + @"\";
                if (!Directory.Exists(passportdir))
                    Directory.CreateDirectory(passportdir);
                return passportdir;
            }
        }

        /// <summary>
        /// 通行证请求帮助
        /// </summary>
        public WeituoHelper Helper { get; set; }

        /// <summary>
        /// 认证中心的URL，将用于所有的操作如果有多个请使用URLSLIST
        /// </summary>
        public string AuthCenterUrl { get; set; }

        private List<AuthCenterItemB2B> authCenterUrlList;
        public List<AuthCenterItemB2B> AuthCenterUrlList
        {
            get => authCenterUrlList;
            // The setter does the DNS work synchronously on the calling thread. Each assignment
            // adds to the shared endpoint list rather than replacing it.
            set
            {
                authCenterUrlList = value;
                SetSocketIPEndPointsAsync(authCenterUrlList);
            }
        }
        #region 新模式（DNS解析+InitWorker模式）

        private static void SetSocketIPEndPointsAsync(List<AuthCenterItemB2B> urlList)
        {
            // Items whose host is missing or fails to resolve are skipped. Any other exception is
            // logged and leaves the shared list unchanged, because the add step is never reached.
            try
            {
                var ipEndPoints = new List<B2BAuthEndPoint>();
                foreach (var item in urlList)
                {
                    var ipEndpointItem = AuthCenterItemB2B.GetHostIPEndPoints(item);
                    if (ipEndpointItem != null)
                    {
                        ipEndPoints.AddRange(ipEndpointItem);
                    }
                }
                
                AddIPEndPointList(ipEndPoints);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }
        private static void AddIPEndPointList(List<B2BAuthEndPoint> iPEndPoints)
        {
            if (iPEndPoints == null || !iPEndPoints.Any())
            {
                return;
            }

            B2BSpeedAuthEndPoint.IPEndPointList.AddRange(iPEndPoints);
        }
        #endregion


        /// <summary>
        /// 认证接口，该接口将用于登录系统的验证接口获取到验证结果即能决定能否登录了系统
        /// </summary>
        /// <param name="loginToken">认证登录令牌，用以描述用户名，登录方式，密码等信息</param>
        public async Task<AuthTokenV1> AuthAsync(AuthLoginTokenV1 loginToken)
        {
            ProgramStartLogger.AddLog("AuthAsync start!");
            // AuthCoreAsync returns null on a blank account or on any failure. The
            // null-conditional checks below let that null pass through to the caller.
            AuthTokenV1 currentToken = await AuthCoreAsync(loginToken.Account, loginToken.AccountToken);
            if (currentToken?.Info != null)
            {
                // The typed credentials are recorded on the token, also when it came from the
                // local cache.
                currentToken.Info.InputPassword = loginToken.AccountToken;
                currentToken.Info.InputUserName = loginToken.Account;
            }

            // Applies only when the token already in use holds a level-2 passport. A valid one is
            // moved onto the new token; an expired one is requested again, either with session ids
            // read from the new passport or with the stored level-2 account, depending on
            // L2LoginTypes. With any other login type the new token keeps the B2CPassport it
            // already had.
            IAuthPassport authPassport = (NewProtocol.CurrentToken?.AuthPassport as AuthPassportB2B)?.B2CPassport;
            if (authPassport != null)
            {
                var passport = currentToken?.AuthPassport as AuthPassportB2B;
                if (passport != null)
                {
                    if (authPassport.IsExpired)
                    {
                        if (Level2UserInfo.Instanse.L2LoginTypes == L2LoginTypes.BySessionId)
                        {
                            // TryGetValue leaves userid or sessionid null when the key is absent,
                            // and they are passed on as they are.
                            currentToken.AuthPassport.PassportValueDictionary.TryGetValue("l2_userId", out var userid);
                            currentToken.AuthPassport.PassportValueDictionary.TryGetValue("l2_sessionId", out var sessionid);

                            passport.B2CPassport = await Level2UserInfo.Instanse.RequestL2PassportBySessionAsync(userid, sessionid);
                        }
                        else if (Level2UserInfo.Instanse.L2LoginTypes == L2LoginTypes.ByAccount)
                        {
                            passport.B2CPassport = await Level2UserInfo.Instanse.RequestL2PassportByAccountAsync(Level2UserInfo.Instanse.Level2UserName, Level2UserInfo.Instanse.Level2UserPassword);
                        }
                    }
                    else
                    {
                        passport.B2CPassport = authPassport;
                    }
                }
            }
            ProgramStartLogger.AddLog("AuthAsync end!");

            return currentToken;
        }
        /// <summary>
        /// 获取本地通行证信息，如果获得成功通行证没过期则返回对应的通行证信息否则返回null
        /// </summary>
        /// <param name="passportPath">本地账户通行证保存地址</param>
        /// <returns></returns>
        private AuthTokenV1 GetLocalPassport(string passportPath)
        {
            // Reads Helper from the shared manager instance rather than from this object.
            var helper = AuthCenterB2BManager.Manager.Helper;
            //不支持的业务，则直接返回、不读取本地
            if (helper.comm_type == VerifyType.DynamicToken)
            {
                return null;
            }

            if (helper.IsAutoLoginLevel2())
            {
                return null;
            }

            if (File.Exists(passportPath))
            {
                //当通行证以日期作为过期标识时，我们只进行过期验证。
                Logger.Info("本地通行证存在，将尝试本地通行证");
                try
                {
                    UserTokenB2B userTokenV1 = new UserTokenB2B();
                    userTokenV1.ImportConfig(XElement.Load(passportPath));
                    // A cached token counts only if its passport has a signvalid value that
                    // IsDateExpired reports as not expired. A readable file without that key is
                    // kept on disk but ignored.
                    if (userTokenV1.AuthPassport.PassportValueDictionary.TryGetValue("signvalid", out var signValidStr) && !AuthPassportB2B.IsDateExpired(signValidStr))
                    {
                        return userTokenV1;
                    }
                }
                catch (Exception er)
                {
                    Logger.Info("Import passport error." + er.ToString());
                    // A file that cannot be loaded is deleted, so the next successful server login
                    // writes a fresh one.
                    File.Delete(passportPath);
                }
            }

            return null;
        }

        /// <summary>
        /// 通行证验证，用于验证认证中心的用户名和密码
        /// </summary>
        /// <param name="account">用户名</param>
        /// <param name="password">密码</param>
        private async Task<AuthTokenV1> AuthCoreAsync(string account, string password)
        {
            ProgramStartLogger.AddLog("AuthCoreAsync start!");
            if (string.IsNullOrWhiteSpace(account))
            {
                return null;
            }
            try
            {
                #region 优先判定本地账户通行证是否存在且有效， 如果有效则直接连接ECS认证系统。
                // The file name includes the business-type id, so each login mode has its own
                // cache file; for example, id 3 gives tcppassport.Type3.bin in the user's folder.
                string passportPath = PassportFloder + string.Format("tcppassport.Type{0}.bin", Helper.YwlbTypesId);
                ProgramStartLogger.AddLog("before GetLocalPassport ");
                var localPassport = GetLocalPassport(passportPath);
                ProgramStartLogger.AddLog("after GetLocalPassport ");
                if (localPassport != null)
                {
                    return localPassport;
                }
            #endregion

                var authConfig = await GetAuthPassportAsync(account, password);
                if (authConfig == null)
                {
                    return null;
                }

                #region 保存通行证
                ProgramStartLogger.AddLog("before save passport ");
                // The token is written only when its info, passport and public key all report not
                // IsBad. A failed save is only logged, and the token is still returned.
                if (!authConfig.Info.IsBad && !authConfig.AuthPassport.IsBad && !authConfig.AuthPublicKey.IsBad)
                {
                    try
                    {
                        authConfig.ExportConfig().Save(passportPath);
                    }
                    catch (Exception er)
                    {
                        Logger.Info("Save passport error." + er.ToString());
                    }
                }
                ProgramStartLogger.AddLog("after save passport ");
                #endregion
                return authConfig;
            }
            catch (Exception er)
            {
                Logger.Error("AuthAsync异常： " + er.ToString());
                return null;
            }
        }

        private static string GetTxmm(WeituoHelper helper)
        {
            string wt_txmm = string.Empty;
            // LocalAuthCode sends an empty communication password, and every other verification
            // type sends comm_pwd.
            if (helper.comm_type == VerifyType.LocalAuthCode)
            {
                wt_txmm = string.Empty;
            }
            else
            {
                wt_txmm = helper.comm_pwd;
            }
            return wt_txmm;
        }
        private static string GetDynpwd(WeituoHelper helper)
        {
            string dynpwd = string.Empty;
            // Dynamic token and UKey send comm_pwd as the dynamic password. So a dynamic-token
            // login puts the same value in both wt_txmm and dynpwd, while LocalAuthCode sends it
            // in neither.
            if (helper.comm_type == VerifyType.DynamicToken || helper.comm_type == VerifyType.UKey)
            {
                dynpwd = helper.comm_pwd;
            }
            else
            {
                dynpwd = string.Empty;
            }
            return dynpwd;
        }

        private static string GetDynpwd2()
        {
            return string.Empty;
        }

        /// <summary>
        /// 对中文进行URL编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string GetEncodeStr(string str)
        {
            // Converts the text to GB2312 bytes before URL-encoding, so non-ASCII characters
            // become percent-encoded GB2312 bytes rather than UTF-8.
            return System.Web.HttpUtility.UrlEncode(System.Text.Encoding.GetEncoding("GB2312").GetBytes(str));
        }


        /// <summary>
        /// 获取通行证
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        public async static Task<UserTokenB2B> GetAuthPassportAsync(string account, string password)
        {
            try
            {
                ProgramStartLogger.AddLog("GetAuthPassportAsync start!");
                // Helper must already be set on the shared manager, because every login setting
                // below is read from it.
                WeituoHelper helper = AuthCenterB2BManager.Manager.Helper;
                string strHardwareCode = Utility.Instance.GetHardwareCode();
                Logger.Info("Hardware Code:" + strHardwareCode);
                string dynpwdtype = "";
                // The enum's integer value is sent as a single character, so a value of 65 would
                // be sent as "A"; account_type is encoded the same way. LocalAuthCode also appends
                // the crypt name and auth-code flags to this field.
                if (helper.comm_type == VerifyType.LocalAuthCode)
                {
                    dynpwdtype = ((char)(int)helper.comm_type).ToString() + "&crypt_name=AC&authcode=1";
                }
                else
                {
                    dynpwdtype = ((char)(int)helper.comm_type).ToString();
                }
                //用于进行ECS认证的基本数据
                string strCurrentLoginType = string.Format(
                       "sup=2&lg_account={0}&lg_account_type={1}&login_mode={2}&yyb_id={3}&dynpwdtype={4}",
                       account,//用户名
                       ((char)(int)helper.account_type).ToString(),//帐号类型
                       helper.YwlbTypesId,//登录方式
                       helper.deptid,//营业部编号
                       dynpwdtype);//动态密码类型
                string strSecList = "client=" + "exe" + "&securities=" + GetEncodeStr("示例远航版") + "&qsid=" + "800" + "&pro=" + "E02";
                string strClientStrEx = "version=" + Helpers.GetExeVersion() + "&cpuid=" + Utility.Instance.GetProcessorId() +
                    "&macinfo=" + Utility.Instance.GetMacAddress(":") + "&hddinfo=" + Utility.Instance.HDDInfo +
                    "&computername=" + GetEncodeStr(Utility.Instance.GetHostName()) +
                    "&publicip=" + Utility.Instance.GetPublicIP() +
                    "&localip=" + Utility.Instance.GetLocalIP().Replace('.', '_') +
                    "&volume_lable=" + Utility.Instance.GetDiskVolume(Utility.Instance.GetSystemDrive()) +
                    "&volume_name=" + GetEncodeStr(Utility.Instance.GetVolumeName(Utility.Instance.GetSystemDrive()))
                    + "&hardwarecode=" + System.Web.HttpUtility.UrlEncode(strHardwareCode);
                // The three parts are joined with '&' into one query string sent as the login
                // data. The password fields travel separately in szPwd.
                string szOtherData = strCurrentLoginType + "&" + strSecList + "&" + strClientStrEx;

                if (helper.IsAutoLoginLevel2())
                {
                    szOtherData += "&check_level2_account=1";
                }
                // The special string is appended with no separator added here, so it must begin
                // with its own '&'.
                if (AuthCenterB2BManager.AuthCenterSpecial != null)
                {
                    szOtherData = szOtherData + AuthCenterB2BManager.AuthCenterSpecial.GetSpecialAuthStr();
                }
                Logger.Info("Login Request:" + szOtherData);
                string wt_txmm = GetTxmm(helper);
                string dynpwd = GetDynpwd(helper);
                string dynpwd2 = GetDynpwd2();
                // The account is repeated in the password payload alongside the trading password,
                // the communication password and both dynamic passwords.
                string szPwd = "wt_jymm=" + password + "&wt_txmm=" + wt_txmm + "&dynpwd=" + dynpwd + "&dynpwd2=" + dynpwd2 + "&lg_account=" + account;
                ProgramStartLogger.AddLog("GetAuthPassportAsync make userinfo end!");
                #region 新模式
                byte[] data = null;

                // A preselected endpoint for this business type is tried once, with no fallback.
                // Otherwise the speed-ordered endpoints are tried in turn until one returns data,
                // with each null reply logged.
                B2BAuthEndPoint chooseAuthEndPoint = B2BSpeedAuthEndPoint.GetChooseAuthEndPoint(helper.YwlbTypesId);
                if (chooseAuthEndPoint != null)
                {
                    data = await HcryptEncryptSocket.StartSendDataTask(chooseAuthEndPoint.IPEndPoint, szOtherData, szPwd);
                }
                else
                {
                    var sortedIpEndPoints = await B2BSpeedAuthEndPoint.OrderSpeedIPEndPointGetIPEndPoints(helper.YwlbTypesId);
                    foreach (var ipEnd in sortedIpEndPoints)
                    {
                        data = await HcryptEncryptSocket.StartSendDataTask(ipEnd, szOtherData, szPwd);
                        
                        if (data != null)
                        {
                            break;
                        }
                        
                        Logger.Warning($"{ipEnd} 通行证回包为null");
                    }
                }

                // No reply from any endpoint gives a null result, which AuthCoreAsync turns into a
                // failed login.
                if (data == null)
                {
                    Logger.Error("通行证回包为null");
                    return null;
                }
                #endregion

                int errorCode = 0;
                string errorMessage = "请求成功";
                // The defaults 0 and the success text stay in place unless OnSessionNotify changes
                // them through its ref arguments. The decrypted reply is then reduced to the
                // passport text.
                string strMsg = PassportParser.ParseRspContent(HcryptBentchsession.OnSessionNotify(data, ref errorCode, ref errorMessage));
                Logger.Debug("通行证内容 AuthPassport Msg length : " + (strMsg?.Length ?? 0));
                ProgramStartLogger.AddLog("GetAuthPassportAsync before Load passport!");

                // Wraps the reply in a UserToken XML shape so the existing loaders can parse it.
                // The same code and message go into all three sections, and the passport text into
                // both the session item and the passport item. The public key and signatures are
                // left empty.
                string strtoken = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?><UserToken><AuthPublicKeyV1><do_rsa><ret code=""{0}"" msg=""{1}"" />      <item pubkey="""" />    </do_rsa>  </AuthPublicKeyV1>  <AuthSessionV1>    <verify>      <ret code=""{2}"" msg=""{3}"" />      <item passport=""{4}"" signature="""" />    </verify>  </AuthSessionV1>  <AuthPassportV1>    <verify>      <ret code=""{5}"" msg=""{6}"" />      <item passport=""{7}"" signature="""" />    </verify>  </AuthPassportV1></UserToken>", errorCode, errorMessage, errorCode, errorMessage, strMsg, errorCode, errorMessage, strMsg);
                // Each loader receives its section's first child element, the do_rsa or verify
                // node, as a string.
                AuthPassportB2B passport = AuthPassportB2B.LoadFromAuthCenterResponse(XElement.Parse(strtoken).Element("AuthPassportV1").FirstNode.ToString());
                AuthInfoB2B authinfo = AuthInfoB2B.LoadFromAuthCenterResponse(XElement.Parse(strtoken).Element("AuthSessionV1").FirstNode.ToString());
                AuthPublicKeyV1 authpubkey = AuthPublicKeyV1.LoadFromAuthCenterResponse(XElement.Parse(strtoken).Element("AuthPublicKeyV1").FirstNode.ToString());
                ProgramStartLogger.AddLog("GetAuthPassportAsync after Load passport!");
                UserTokenB2B adtr = new UserTokenB2B();
                adtr.AuthPublicKey = authpubkey;
                adtr.Info = authinfo;
                adtr.AuthPassport = passport;
                // A nonzero code is only logged. The token is still returned carrying that code,
                // and AuthCoreAsync saves it only if none of its parts report IsBad.
                if (errorCode == 0)
                {
                    #region 解析通行证服务信息
                    try
                    {
                        // M_ServerInfoJson is URL-decoded, Base64-decoded and read as UTF-8 only
                        // so it can be logged. A missing key or bad encoding is caught here and
                        // does not fail the login.
                        byte[] buff = Convert.FromBase64String(Utility.Instance.DecodeUrl(passport.PassportValueDictionary["M_ServerInfoJson"]));
                        string jsonstr = "";
                        if (buff.Length > 0)
                        {
                            jsonstr = System.Text.Encoding.UTF8.GetString(buff);
                        }
                        Logger.Info(jsonstr);
                    }
                    catch (Exception er)
                    {
                        Logger.Error("解析通行证服务信息异常。" + er.ToString());
                    }
                    #endregion
                }
                else
                {
                    Logger.Error((string.Format("通行证获取失败，{0}={1}, {2}={3}", "errorCode", errorCode, "errorMessage", errorMessage)));
                }
                ProgramStartLogger.AddLog("GetAuthPassportAsync end!");
                return adtr;
            }
            catch (Exception er)
            {
                Weldalio.Core.Protocols.Logger.Error("获取通行证时发生异常,异常信息:" + er.ToString());
                return null;
            }
        }
    }
}
