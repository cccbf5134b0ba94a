/*
 * Reports trade login outcomes to APM: success, failure and retry results, each carrying company,
 * counter and a combined account key. It also reports the time taken from DoLogin to
 * MainWindowShown. MarkLoginStep records stopwatch stamps per step, and each DoLogin restarts the
 * timing. At MainWindowShown, the timings are posted and both the stopwatch and the recorded steps
 * are reset. So each login measures from its own DoLogin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Company;
using System.Diagnostics;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace Weldalio.Util;
/// <summary>
/// APM上报
/// </summary>
public static class APMTradeLogin
{
    private static Stopwatch _stopwatch = new();
    private static Dictionary<TradeLoginStep, long> _dicTradeLoginTime = new();

    public static void TradeLoginSuccess(string userId, string companyName, Counter counter)
    {
        // The key joins the user, company and counter with pipes, for example "u1|A|C1".
        string uniqueAccound = $"{userId}|{companyName}|{counter.CounterName}";

        var dic = new JsonObject()
        {
            { "companyName", companyName },
            { "counterName", counter.CounterName },
            { "uniqueAccount", uniqueAccound },
            { "counterType", counter.CounterType.ToString() },
        };

        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-login", "login_result", "TradeLogin", "TradeLoginSuccess", "0", data, "");
    }

    /// <summary>
    /// company and counter are dereferenced directly, so both are required.
    /// </summary>
    public static void TradeLoginFailed(string userId, string errorModule, string errorCode, string errorMsg, ICompany company, Counter counter, string address)
    {
        string uniqueAccound = $"{userId}|{company.CompanyName}|{counter.CounterName}";

        var dic = new JsonObject()
        {
            { "failedModule", errorModule },
            { "msg", errorMsg },
            { "companyID", company.CompanyID },
            { "companyName", company.CompanyName },
            { "counterType", counter.CounterType.ToString() },
            { "counterName", counter.CounterName },
            { "address", address },
            { "uniqueAccount", uniqueAccound },
        };
        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-login", "login_result", "TradeLogin", "TradeLoginFailed", errorCode, data, "");
    }

    /// <summary>
    /// An error code of "0" marks the retry as a success and omits msg; any other code records
    /// failed plus the message.
    /// </summary>
    public static void TradeLoginRetry(string userId, string errorCode, string errorMsg, ICompany company, Counter counter, string address)
    {
        string uniqueAccound = $"{userId}|{company.CompanyName}|{counter.CounterName}";

        var dic = new JsonObject();
        dic.Add("result", errorCode == "0" ? "success" : "failed");
        if (errorCode != "0")
        {
            dic.Add("msg", errorMsg);
        }
        dic.Add("companyID", company.CompanyID);
        dic.Add("companyName", company.CompanyName);
        dic.Add("counterType", counter.CounterType.ToString());
        dic.Add("counterName", counter.CounterName);
        dic.Add("address", address);
        dic.Add("uniqueAccount", uniqueAccound);

        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-login", "login_result", "TradeLogin", "TradeLoginRetry", errorCode, data, "");
    }

    /// <summary>
    /// A MainWindowShown with no steps recorded is ignored, so a second window-shown event after a
    /// cleared cycle sends nothing.
    /// </summary>
    public static void MarkLoginStep(TradeLoginStep step, ICompany? company = null, Counter? counter = null, string? account = null, string? address = null)
    {
        if (step == TradeLoginStep.MainWindowShown)
        {
            if (!_dicTradeLoginTime.Any())
            {
                return;
            }
        }
        // DoLogin always restarts from zero; other steps only start the stopwatch if it is not
        // already running.
        if (!_stopwatch.IsRunning || step == TradeLoginStep.DoLogin)
        {
            _stopwatch.Restart();
        }
        _dicTradeLoginTime[step] = _stopwatch.ElapsedMilliseconds;
        if (step == TradeLoginStep.MainWindowShown)
        {
            PostTradeLoginTimeCost(company, counter, account, address);
            _stopwatch.Stop();
            // Clearing after the post makes the next cycle start empty, which the check on
            // MainWindowShown relies on.
            _dicTradeLoginTime.Clear();
        }
    }

    /// <summary>
    /// Fewer than four recorded steps send nothing. If any of the five looked-up steps is missing,
    /// or company or counter is null, an exception is thrown, caught and written to the Quote error
    /// log.
    /// </summary>
    public static void PostTradeLoginTimeCost(ICompany? company, Counter? counter, string? account, string? address)
    {
        try
        {
            if (_dicTradeLoginTime.Count < 4)
            {
                return;
            }
            var dic = new JsonObject()
            {
                { "LoginTimeCost", _dicTradeLoginTime[TradeLoginStep.MainWindowShown] - _dicTradeLoginTime[TradeLoginStep.DoLogin] },
                { "LoginStart", _dicTradeLoginTime[TradeLoginStep.DoLogin] },
                { "CounterInited", _dicTradeLoginTime[TradeLoginStep.CounterInited] },
                { "ContractInited", _dicTradeLoginTime[TradeLoginStep.ContractInited] },
                { "MainWindowShown", _dicTradeLoginTime[TradeLoginStep.MainWindowShown] },

                 { "CompanyID", company!.CompanyID },
                { "CompanyName", company.CompanyName },
                { "CounterType", counter!.CounterType.ToString() },
                { "CounterName", counter.CounterName },
                { "Address", address },
            };

            string data = dic.ToJsonString();
            APMImport.AddApmLog("pc-login", "apm_login_timecost", "Login", "TradeLoginTime", "0", data, "");
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"APMTradeLogin PostTradeLoginTimeCost: {ex}");
        }
    }
}
