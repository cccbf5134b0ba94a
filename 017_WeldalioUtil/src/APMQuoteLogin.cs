/*
 * Reports the quote login to APM: its success or failure, and how long it took from the DoLogin
 * step to MainWindowShown. MarkLoginStep stamps each step with the milliseconds shown on a shared
 * stopwatch. When MainWindowShown arrives, it posts the timings and stops the stopwatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using System.Diagnostics;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace Weldalio.Util;
/// <summary>
/// APM上报
/// </summary>
public static class APMQuoteLogin
{
    private static Stopwatch _stopwatch = new();
    /// <summary>
    /// Keeps the latest stamp per step; marking a step again overwrites it.
    /// </summary>
    private static Dictionary<QuoteLoginStep, long> _dicQuoteLoginTime = new();

    /// <summary>
    /// APMInit is called with the user identity before the success record is logged.
    /// </summary>
    public static void QuoteLoginSuccess(string userID, string userName, string userAccount)
    {
        APMImport.APMInit(userID, userName, userAccount);
        var dic = new JsonObject()
        {
            {"loginAccount", userName }
        };
        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-login", "login_result", "QuoteLogin", "QuoteLoginSuccess", "0", data, "");
    }

    public static void QuoteLoginFailed(string userName, string errorModule, string errorCode, string errorMsg, string address)
    {
        var dic = new JsonObject()
        {
            { "loginAccount", userName },
            { "failedModule", errorModule },
            { "msg", errorMsg },
            { "address", address }
        };

        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-login", "login_result", "QuoteLogin", "QuoteLoginFailed", errorCode, data, "");
    }

    /// <summary>
    /// The stopwatch starts on the first mark and is never reset here. After it stops at
    /// MainWindowShown, a later Start resumes from the stopped value rather than zero.
    /// </summary>
    public static void MarkLoginStep(QuoteLoginStep step, string userID = "", string userName = "", string userAccount = "")
    {
        if (!_stopwatch.IsRunning)
        {
            _stopwatch.Start();
        }
        // If DoLogin is at 200 ms and MainWindowShown at 2700 ms, the posted LoginTimeCost is
        // 2500.
        _dicQuoteLoginTime[step] = _stopwatch.ElapsedMilliseconds;
        if (step == QuoteLoginStep.MainWindowShown)
        {
            PostQuoteLoginTimeCost(userID, userName, userAccount);
            _stopwatch.Stop();
        }
    }

    /// <summary>
    /// All four steps DoLogin, AuthEnd, ServerConnected and MainWindowShown must have been marked.
    /// A missing one throws on lookup, and the exception is caught and written to the Quote error
    /// log, so nothing is sent.
    /// </summary>
    public static void PostQuoteLoginTimeCost(string userID, string userName, string userAccount)
    {
        try
        {
            APMImport.APMInit(userID, userName, userAccount);
            var dic = new JsonObject()
            {
                { "LoginTimeCost", _dicQuoteLoginTime[QuoteLoginStep.MainWindowShown] - _dicQuoteLoginTime[QuoteLoginStep.DoLogin] },
                { "LoginStart", _dicQuoteLoginTime[QuoteLoginStep.DoLogin] },
                { "AuthEnd", _dicQuoteLoginTime[QuoteLoginStep.AuthEnd] },
                { "ServerConnected", _dicQuoteLoginTime[QuoteLoginStep.ServerConnected] },
                { "MainWindowShown", _dicQuoteLoginTime[QuoteLoginStep.MainWindowShown] },
            };

            string data = dic.ToJsonString();
            APMImport.AddApmLog("pc-login", "apm_login_timecost", "Login", "QuoteLoginTime", "0", data, "");
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"APMQuoteLogin PostQuoteLoginTimeCost: {ex}");
        }
    }
}
