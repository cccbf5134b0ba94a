/*
 * Each method turns one kind of business failure or collected fact into a small JSON object and
 * passes it to APMImport.AddApmLog, always with module "pc-bussiness", log type "apm_error" and an
 * empty error code. Some methods take the business and subname from the caller; the others fix
 * them. When AddApmLog's own checks stop it (library file missing or engine not started), nothing
 * is sent and the caller is not told. Only HttpsToHttp catches exceptions; in the others, a
 * failure while building or posting reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;

namespace Weldalio.Util;

public class APMBussinessLog
{
    /// <summary>
    /// 时K数据为空相关信息
    /// </summary>
    public static void TimeKLineFaild(string bussiness, string subName, string method, Core.Security security, string dataServer,string requestArgs = "")
    {
        // Market and Code are stored as their ToString text. A null security throws
        // NullReferenceException here, before anything is logged.
        var data = new JsonObject();
        data.Add("Method", method);
        data.Add("Market", security.Market.ToString());
        data.Add("Code", security.Code.ToString());
        data.Add("Address", dataServer);
        // RequestArgs is added only when it holds non-whitespace text, so the default "" leaves
        // the key out entirely.
        if (!string.IsNullOrWhiteSpace(requestArgs))
        {
            data.Add("RequestArgs", requestArgs);
        }
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, subName, "", dataString);
    }
    /// <summary>
    /// 保证金查询失败
    /// </summary>
    public static void MarginQueryingFailed(string bussiness, string subName, string symbol, string errorMsg)
    {
        // The symbol is stored under the key "Code", the same key TimeKLineFaild uses for a
        // security code.
        var data = new JsonObject
        {
            { "Code", symbol },
            { "ErrorMsg", errorMsg }
        };
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, subName, "", dataString);

    }

    /// <summary>
    /// 业务相关错误信息
    /// </summary>
    public static void APMBussinessError(string bussiness, string subName, string errorMsg)
    {
        // The object holds only ErrorMsg; the business and subname carry the rest of the context.
        var data = new JsonObject
        {
            { "ErrorMsg", errorMsg }
        };
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, subName, "", dataString);
    }


    /// <summary>
    /// 客户端升级失败: the update address asked and the error, under the caller's business.
    /// </summary>
    public static void ClientUpdateFailed(string bussiness, string address, string errorMsg)
    {
        var data = new JsonObject
        {
            { "Address", address },
            { "ErrorMsg", errorMsg }
        };
        // Subname is passed as "", so the native side receives a lone zero byte for it.
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, "", "", data.ToJsonString());
    }

    /// <summary>
    /// 区块相关信息
    /// </summary>
    public static void BlockFaild(string bussiness, string subName, string method, Core.Block block,string dataServer = "")
    {
        // Address is always present because dataServer defaults to ""; in TimeKLineFaild, by
        // contrast, the optional RequestArgs key is left out when empty.
        var data = new JsonObject
        {
            { "Method", method },
            { "BlockID", block.id },
            { "BlockName", block.name },
            { "Address", dataServer }
        };
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, subName, "", dataString);
    }

    /// <summary>
    /// 行情断链错误信息
    /// </summary>
    public static void QuoteDisconnect(string subName, string groupName, string address)
    {
        var data = new JsonObject
        {
            { "GroupName", groupName },
            { "Address", address }
        };
        var dataString = data.ToJsonString();
        // Here the business is fixed to "QuoteDisconnect" and the caller's value goes in as
        // subname.
        APMImport.AddApmLog("pc-bussiness", "apm_error", "QuoteDisconnect", subName, "", dataString);
    }


    /// <summary>
    /// 行情显示https协议转换问题
    /// </summary>
    public static void HttpsToHttp(string host, string url)
    {
        // An exception while building or posting is handed to APMLogger.AddQuoteExceptionAndLocal
        // under "SSL/TLS" instead of reaching the caller.
        try
        {
            var data = new JsonObject
                       {
                           { "host", host },
                           { "url", url }
                       };
            var dataString = data.ToJsonString();
            APMImport.AddApmLog("pc-bussiness", "apm_error", "Https", "SSL/TLS", "", dataString);
        }
        catch (Exception e)
        {
            APMLogger.AddQuoteExceptionAndLocal(e, "SSL/TLS", "");
        }
    }

    /// <summary>
    /// 系统信息
    /// </summary>
    public static void CollectSystemInfo(string systemVersion, int softwareOnly, string systemName, string cpuName, string phyMemory, string resolution, string dotnetVersion, string qsid)
    {
        // SystemBit reflects the operating system, not the process: a 32-bit process on 64-bit
        // Windows still reports 64.
        var data = new JsonObject
                   {
                       { "SystemVersion", systemVersion },
                       { "SystemBit", (Environment.Is64BitOperatingSystem ? 64 : 32) },
                       { "SoftwareOnly", softwareOnly },
                       { "SystemName", systemName },
                       { "CpuName", cpuName },
                       { "PhyMemory", phyMemory },
                       { "Resolution", resolution },
                       { "DotnetVersion", dotnetVersion },
                       { "ClientQsid", qsid },
                   };
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "SystemInfo", "SystemInfoCollection", "", dataString);
    }


    /// <summary>
    /// 期货自选相关采集日志
    /// </summary>
    public static void CollectFuturesSelfCodeLog(string extraMsg)
    {
        var data = new JsonObject();
        data.Add("ExtraMsg", extraMsg);
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "FuturesSelfStock", "FuturesSelfStockLog", "", dataString);
    }

    /// <summary>
    /// cdn下载问题日志采集
    /// </summary>
    /// <param name="fileKey"></param>
    public static void CdnDownloadLog(string fileKey)
    {
        var data = new JsonObject();
        data.Add("FileKey", fileKey);
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "FuturesCDNDownload", "DownloadLog", "", dataString);
    }

    /// <summary>
    /// 预警采集日志
    /// </summary>
    public static void WarnDataBatchAddLog(int totalCount,int failedCount,string errorMsg)
    {
        // Counts go in as JSON numbers. For example, (10, 2, "") gives
        // {"TotalCount":10,"FailedCount":2}.
        var data = new JsonObject();
        data.Add("TotalCount", totalCount);
        data.Add("FailedCount", failedCount);
        // IsNullOrEmpty is used here, so a whitespace-only message such as "  " is still included.
        if (!string.IsNullOrEmpty(errorMsg))
        {
            data.Add("ErrorMsg", errorMsg);
        }
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", "Warn", "BatchAdd", "", dataString);
    }

    public static void GMSAuthAddLog(string business,string subname,string errorMsg)
    {
        // With a null or empty errorMsg the payload is "{}", and it is still posted.
        var data = new JsonObject();
       
        if (!string.IsNullOrEmpty(errorMsg))
        {
            data.Add("ErrorMsg", errorMsg);
        }
        var dataString = data.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", business, subname, "", dataString);
    }
}
