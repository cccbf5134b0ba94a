/*
 * Sends login telemetry to APM: DTOs describe login failures, stage timings, DNS resolution errors
 * and auth-center calls, and two reporters turn them into JSON logs or metrics. LoginApmMonitor's
 * static methods take LoginApmInfo or LoginTimeApmInfo and copy their fields into
 * LoginELKData-based records before serializing them. LoginPostLogToApmService is a single
 * instance that handles DNS errors through PostToElk and HTTP tracking through
 * LoginErrorPostLogToApm. Every reporter returns early when the APM performance API is
 * unavailable, so none of them posts anything in that state.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using DNSResolve;
using Weldalio.Api.Quotes.Trace;
using System.Net;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 登录失败上报Apm
    /// </summary>
    public class LoginApmInfo
    {
        /// <summary>
        /// A public field, not a property; reporters copy it via ToString into
        /// LoginELKData.ThirdType.
        /// </summary>
        public ThirdLoginType ThirdType;
        public string UserName
        {
            get;
            set;
        }
        /// <summary>
        /// Its enum name becomes the sub-name argument of the fail and number logs.
        /// </summary>
        public LoginFailPhase SubName {
            get;
            set;
        }
        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode
        {
            get;
            set;
        } = "0";
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get;
            set;
        }
        /// <summary>
        /// Type:Function, 方法/类的名称
        /// </summary>
        public string ErrorFunc
        {
            get;
            set;
        }
        /// <summary>
        /// Type:Container. 上下文对象
        /// </summary>
        public string ExtData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Input to LoginTimePostLogToApm; only the three module fields and Time are copied into the
    /// JSON payload, while ExtData is passed alongside it and the error fields are not read there.
    /// </summary>
    public class LoginTimeApmInfo
    {
        public string ModuleType
        {
            get;
            set;
        }
        public string SubModuleType
        {
            get;
            set;
        }
        public string ModuleName
        {
            get;
            set;
        }
        public long Time
        {
            get;
            set;
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode
        {
            get;
            set;
        } = "0";
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get;
            set;
        }
        /// <summary>
        /// Type:Container. 上下文对象
        /// </summary>
        public string ExtData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 登录Es日志
    /// </summary>
    public class LoginELKData
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string LoginAccount
        {
            get;
            set;
        }
        /// <summary>
        /// 登录方式
        /// </summary>
        public string ThirdType
        {
            get;
            set;
        }
        /// <summary>
        /// 错误码
        /// </summary>
        public string Code
        {
            get;
            set;
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get;
            set;
        }
        /// <summary>
        /// 页面错误信息
        /// </summary>
        public string Message
        {
            get;
            set;
        }
        /// <summary>
        /// Type:Function, 方法/类的名称
        /// </summary>
        public string ErrorFunc
        {
            get;
            set;
        }
        /// <summary>
        /// 登录流程耗时
        /// </summary>
        public long Time
        {
            get;
            set;
        }
        /// <summary>
        /// Filled from HttpsManager.UserConfigSwitch by the login fail and login number logs; the
        /// other reporters leave it null.
        /// </summary>
        public string HttpsUserStatus
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Dns解析Es日志 DnsResolveType = DomainResolveIPV4 || DomainResolveIPV6,
    /// </summary>
    public class LoginDNSELKData : LoginELKData
    {
        /// <summary>
        /// Set from the enum name of the DNS error's Type.
        /// </summary>
        public string DnsResolveType
        {
            get;
            set;
        }
        /// <summary>
        /// 解析时间
        /// </summary>
        public string ResolveDomainTime
        {
            get;
            set;
        }
        /// <summary>
        /// Type:Container. 解析域名
        /// </summary>
        public string Domain
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 鉴权API日志
    /// </summary>
    public class LoginAuthCenterELKData : LoginELKData
    {
        /// <summary>
        /// API名称
        /// </summary>
        public string TrackName
        {
            get;
            set;
        }
        /// <summary>
        /// URL地址
        /// </summary>
        public string Url
        {
            get;
            set;
        }
        /// <summary>
        /// Path, Auth and StatusCode are copied from TrackInfo, Auth as its ToString text.
        /// </summary>
        public string Path
        {
            get;
            set;
        }
        public string Auth
        {
            get;
            set;
        }
        public string StatusCode
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Has no access modifier, so it is internal; only the module time log uses it.
    /// </summary>
    class LoginTimeELKData : LoginELKData
    {
        public string ModuleType
        {
            get;
            set;
        }
        public string SubModuleType
        {
            get;
            set;
        }
        public string ModuleName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Single shared instance that reports DNS errors and HTTP tracking results for login.
    /// </summary>
    public class LoginPostLogToApmService : ILoginPostLogToApmService, IDnsElkHandler
    {
        /// <summary>
        /// Must be set to a non-empty name before PostToElk posts anything; LoginErrorPostLogToApm
        /// takes its account as a parameter instead.
        /// </summary>
        public string LoginAccountName = string.Empty;
        private static LoginPostLogToApmService _intance;
        public static LoginPostLogToApmService Intance
        {
            get
            {
                return _intance;
            }
        }
        /// <summary>
        /// Creates the shared instance once, when the type is first used.
        /// </summary>
        static LoginPostLogToApmService()
        {
            if (_intance == null)
            {
                _intance = new LoginPostLogToApmService();
            }
        }

        /// <summary>
        /// Forwards the metric unchanged when APM is available.
        /// </summary>
        public void PostCustomMetricToApm(string module, string metricName, string data)
        {
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            ApmReport.PerformanceMonitor.PostCustomMetricToApm(module, metricName, data);
        }

        /// <summary>
        /// Maps a DNS resolution error into LoginDNSELKData; the resolve status is sent both as its
        /// name in Code and as its integer value in the status argument.
        /// </summary>
        public void PostToElk(ErrorMessage errorMessage)
        {
            
            if (errorMessage == null || string.IsNullOrEmpty(LoginAccountName))
                return;
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            LoginDNSELKData data = new LoginDNSELKData()
            {
                LoginAccount = LoginAccountName,
                DnsResolveType = errorMessage.Type.ToString(),
                ResolveDomainTime = errorMessage.ResolveDomainTime.ToString(),
                Domain = errorMessage.Domain,
                ErrorFunc = errorMessage.FuncName,
                ErrorMsg = errorMessage.Message,
                Code = errorMessage.DnsResolveStatus.ToString()
            };
           
            ApmReport.PerformanceMonitor.PostLogToApm("pc-telnorexin", "apm_dnsResolve", "LoginDNSResolve",
                LoginFailPhase.LoginDNSResolve.ToString(), ((int)errorMessage.DnsResolveStatus).ToString(), JsonSerializer.Serialize(data), "");
        }

        /// <summary>
        /// Takes one of two paths: a request with a URL and a status that parses as HttpStatusCode
        /// goes to the HTTP request counters; anything else is logged as an auth-center record with
        /// every tracking field.
        /// </summary>
        public void LoginErrorPostLogToApm(TrackInfo ampInfo, string AccountName)
        {
            if (ampInfo == null || string.IsNullOrEmpty(AccountName))
                return;
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            try
            {
                HttpStatusCode httpsStatus;
                // Enum.TryParse accepts both names such as OK and numeric text such as 404, and
                // numeric text parses even when no enum member has that value.
                if (!string.IsNullOrEmpty(ampInfo.Url) && Enum.TryParse<HttpStatusCode>(ampInfo.StatusCode, out httpsStatus))
                {
                    ApmReport.Http.AddRequestCountLog(ampInfo.Url, "http", "none", "");
                    // The range runs from 200 to 300 inclusive; 408 goes to the timeout log, and
                    // any other status, such as 404 or 500, goes to the error log with its numeric
                    // code.
                    if (httpsStatus >= HttpStatusCode.OK && httpsStatus <= HttpStatusCode.MultipleChoices)
                    {
                        ApmReport.Http.AddRequestOKLog(ampInfo.Url,
                            ampInfo.ElapsedMilliseconds, ampInfo.Message, "none", "");
                    }
                    else if (httpsStatus == HttpStatusCode.RequestTimeout)
                    {
                        ApmReport.Http.AddRequestTimeoutLog(ampInfo.Url,
                         ((int)HttpStatusCode.RequestTimeout).ToString(), ampInfo.Message, "none", "");
                    }
                    else
                    {
                        // This branch reports ErrorMessage, whereas the OK branch reports Message
                        // with the elapsed time.
                        ApmReport.Http.AddRequestErrorLog(ampInfo.Url,
                         ((long)httpsStatus).ToString(), ampInfo.ErrorMessage, "none", "");
                    }
                }
                else
                {                    
                     // Reached when the URL is empty or the status text does not parse; the raw
                     // StatusCode string is both stored and passed as the status argument.
                     LoginAuthCenterELKData data = new LoginAuthCenterELKData()
                        {
                            LoginAccount = AccountName,
                            Time = ampInfo.ElapsedMilliseconds,
                            ErrorFunc = ampInfo.Method,
                            TrackName = ampInfo.Name,
                            Message = ampInfo.Message,
                            ErrorMsg = ampInfo.ErrorMessage,
                            Code = ampInfo.Code,
                            StatusCode = ampInfo.StatusCode,
                            Url = ampInfo.Url,
                            Path = ampInfo.Path,
                            Auth = ampInfo.Auth.ToString()
                        };
                        ApmReport.PerformanceMonitor.PostLogToApm("pc-telnorexin", "apm_authCenter", "LoginAuthCenter",
                           LoginFailPhase.LoginAuthCenter.ToString(), ampInfo.StatusCode, JsonSerializer.Serialize(data), "");
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or posting is logged with its stack trace instead
                // of reaching the caller.
                Weldalio.Core.Protocols.Logger.Error("LoginErrorPostLogToApm：" + ex.Message + " " + ex.StackTrace, true);
            }
        }
    }

	/// <summary>
	/// Static reporters for login stages, failures, module timings and login counts.
	/// </summary>
	public static class LoginApmMonitor
    {
        /// <summary>
        /// Sends only the stage name, as JSON like {"stage":"Fail"}.
        /// </summary>
        public static void PostLoginStageMetricToApm(LoginStage stage)
        {
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("stage", stage.ToString());
            ApmReport.PerformanceMonitor.PostCustomMetricToApm("weldalio_login_stage", "apm_client_pc_weldalio_login_stage",
              JsonSerializer.Serialize(dict));
        }

        /// <summary>
        /// ampInfo must be non-null; an empty UserName skips the report. ErrorCode falls back to
        /// "0" when never set.
        /// </summary>
        public static void LoginFailPostLogToApm(LoginApmInfo ampInfo)
        {
            if (string.IsNullOrEmpty(ampInfo.UserName))
                return;
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            // Records the Fail stage metric before the failure log, so each reported failure also
            // counts as a stage event.
            LoginApmMonitor.PostLoginStageMetricToApm(LoginStage.Fail);

            LoginELKData data = new LoginELKData() {
                LoginAccount = ampInfo.UserName,
                ThirdType = ampInfo.ThirdType.ToString(),
                ErrorFunc = ampInfo.ErrorFunc, ErrorMsg = ampInfo.ErrorMsg, HttpsUserStatus = Core.Common.HttpsManager.UserConfigSwitch.ToString()};

            ApmReport.PerformanceMonitor.PostLogToApm("pc-login", "apm_login_fail", "Login",
                ampInfo.SubName.ToString(), ampInfo.ErrorCode,JsonSerializer.Serialize(data) , ampInfo.ExtData);
        }

        public static void LoginTimePostLogToApm(LoginTimeApmInfo timeInfo)
        {
            if (timeInfo == null)
                return;
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            // The account and error fields stay null in this payload; only the module fields and
            // Time are set.
            LoginTimeELKData data = new LoginTimeELKData() { ModuleType = timeInfo.ModuleType, SubModuleType = timeInfo.SubModuleType, ModuleName = timeInfo.ModuleName, Time = timeInfo.Time };
            ApmReport.PerformanceMonitor.PostLogToApm("pc-telnorexin", "apm_login_time", "Login",
                "ModuleTime", "", JsonSerializer.Serialize(data), timeInfo.ExtData);
        }

        /// <summary>
        /// Same payload as the failure log but under apm_login_number and without the stage metric.
        /// </summary>
        public static void LoginNumberPostLogToApm(LoginApmInfo ampInfo)
        {
            if (string.IsNullOrEmpty(ampInfo.UserName))
                return;
            if (!ApmReport.HxPerfMonApi.IsAvailable)
                return;
            LoginELKData data = new LoginELKData() {
                LoginAccount = ampInfo.UserName,
                ThirdType = ampInfo.ThirdType.ToString(),
                ErrorFunc = ampInfo.ErrorFunc, ErrorMsg = ampInfo.ErrorMsg, HttpsUserStatus = Core.Common.HttpsManager.UserConfigSwitch.ToString() };
            ApmReport.PerformanceMonitor.PostLogToApm("pc-login", "apm_login_number", "Login",
                ampInfo.SubName.ToString(), ampInfo.ErrorCode, JsonSerializer.Serialize(data), ampInfo.ExtData);
        }
    }
}
