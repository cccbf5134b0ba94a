/*
 * Sends trade business events to APM: a call count, a failure with its code and message, or a
 * duration. Each is tagged with the broker company, the counter and the last four characters of
 * the account. The three reports share the apm_error type and differ by business name. Each uses
 * the BusinessType description as subname.
 */
using Weldalio.Core.DataModel.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Company;
using System.Text.Json.Nodes;

namespace Weldalio.Util;


public class APMTradeBusiness
{
    /// <summary>
    /// Nothing is reported when the account's company or counter cannot be found.
    /// </summary>
    public static void AddCount(BrokerAccount account, BusinessType method)
    {
        var dic = new JsonObject();
        var company = CompanyCollection.GetCompany(account);
        var counter = CompanyCollection.GetCounter(account);

        if (company == null || counter == null)
        {
            return;
        }

        dic.Add("companyName", company.CompanyName);
        dic.Add("counterName", counter.CounterName);
        dic.Add("counterType", counter.CounterType.ToString());
        dic.Add("tradeAccount", GetAccountEnd(account));
        
        var data = dic.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "TradeBusiness", method.GetDescription(), "0", data, "");
    }

    /// <summary>
    /// The numeric error code becomes the record's error code, and the message goes into the
    /// payload as errorMsg.
    /// </summary>
    public static void AddFailed(BrokerAccount account, BusinessType method, int errorCode, string errorMsg)
    {
        var dic = new JsonObject();
        var company = CompanyCollection.GetCompany(account);
        var counter = CompanyCollection.GetCounter(account);

        if (company == null || counter == null)
        {
            return;
        }

        dic.Add("companyName", company.CompanyName);
        dic.Add("counterName", counter.CounterName);
        dic.Add("counterType", counter.CounterType.ToString());
        dic.Add("tradeAccount", GetAccountEnd(account));
        dic.Add("errorMsg", errorMsg);

        var data = dic.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "TradeFailed", method.GetDescription(), errorCode.ToString(), data, "");
    }

    /// <summary>
    /// timeCost is sent as given, with no unit conversion here.
    /// </summary>
    public static void AddTimeCost(int timeCost, BrokerAccount account, BusinessType method)
    {
        var dic = new JsonObject();
        var company = CompanyCollection.GetCompany(account);
        var counter = CompanyCollection.GetCounter(account);

        if (company == null || counter == null)
        {
            return;
        }

        dic.Add("timeCost", timeCost);
        dic.Add("companyName", company.CompanyName);
        dic.Add("counterName", counter.CounterName);
        dic.Add("counterType", counter.CounterType.ToString());
        dic.Add("tradeAccount", GetAccountEnd(account));

        var data = dic.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "TradeTimeCost", method.GetDescription(), "0", data, "");
    }

    /// <summary>
    /// Only the tail of the account ID is sent: "12345678" gives "5678", while a shorter ID such as
    /// "123" is returned whole.
    /// </summary>
    private static string GetAccountEnd(BrokerAccount account)
    {
        int endLength = 4;

        var accountID = account.AccountID;
        if (accountID.Length < endLength)
        {
            return accountID;
        }
        return accountID.Substring((accountID.Length - endLength), endLength); 
    }
}
