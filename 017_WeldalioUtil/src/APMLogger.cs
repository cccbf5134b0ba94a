/*
 * Collects exceptions, error messages and HTTP outcomes, turns each into a JSON payload and passes
 * it to APMImport.AddApmLog under a fixed log category and type. Exceptions reported through the
 * Quote or Trade entry points are first written to the local fatal log. They then go into a
 * bounded static queue. A background loop, started by the static constructor, drains that queue
 * every 200 ms. It drops any exception whose first 190 characters of text were already uploaded,
 * then builds the APM record in AddException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Weldalio.Util;

/// <summary>
/// APM上报
/// </summary>
public class APMLogger
{
    /// <summary>
    /// Shared by callers on any thread and by the drain loop, which is why it is a concurrent
    /// queue.
    /// </summary>
    private static ConcurrentQueue<ExceptionInfomation> _queueException = new ConcurrentQueue<ExceptionInfomation>();
    /// <summary>
    /// Holds the first 190 characters of every exception text already uploaded, for the life of the
    /// process.
    /// </summary>
    private static HashSet<string> _errors = new HashSet<string>();
    private static readonly int _maxExceptionCount = 500;
    private static readonly int _uploadInterval = 200;
    /// <summary>
    /// Once set, every later AddExceptionQueue call returns at once; nothing in this class clears
    /// it.
    /// </summary>
    private static bool _isQueueFull = false;
    /// <summary>
    /// Runs the first time any member of APMLogger is used, so the drain loop exists before
    /// anything is queued; its returned task is not awaited.
    /// </summary>
    static APMLogger()
    {
        CreateConsumeExceptionTask();
    }

    /// <summary>
    /// Loops with no exit: sleeps 200 ms, then empties the queue, so an exception is uploaded
    /// roughly within one interval of being queued.
    /// </summary>
    public static async Task CreateConsumeExceptionTask()
    {
        await Task.Run(async () =>
        {
            while (true)
            {
                await Task.Delay(_uploadInterval);
                // Drains everything present, including items enqueued during the drain, before
                // sleeping again.
                while (_queueException.TryDequeue(out var info))
                {
                    UploadExceptionToAPM(info.Exception, info.Subname, info.AuxiliaryInfo);
                }
            }
        });
    }

    /// <summary>
    /// Enqueues while fewer than 500 items wait. The 501st attempt sets the full flag and reports
    /// the backlog once, locally and as a business error.
    /// </summary>
    private static void AddExceptionQueue(Exception ex, string subname, string auxiliaryInfo = "")
    {
        if (_isQueueFull)
        {
            return;
        }
        if (_queueException.Count < _maxExceptionCount)
        {
            _queueException.Enqueue(new(){ AuxiliaryInfo = auxiliaryInfo,Exception = ex, Subname = subname });
        }
        else
        {
            if(!_isQueueFull)
            {
                _isQueueFull = true;
                LogHelper.Quote.LogInfo("AddExceptionQueue : ExceptionQueue Full");
                APMBussinessLog.APMBussinessError("APMExceptionQueueFull", "APMUploadException", "异常上报消息队列堆积");
            }
        }
    }

    /// <summary>
    /// Null exceptions are ignored. Otherwise the full exception text is logged as fatal to the
    /// Quote log, prefixed by the auxiliary info when given, and then queued for upload.
    /// </summary>
    public static void AddQuoteExceptionAndLocal(Exception ex, string subname, string auxiliaryInfo = "")
    {
        if (ex == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(auxiliaryInfo))
        {
            LogHelper.Quote.LogFatal($"fullCallstack:{ex}");
        }
        else
        {
            LogHelper.Quote.LogFatal($"Auxiliary ErrorInfo:{auxiliaryInfo} \r\n fullCallstack:{ex}");
        }

        AddExceptionQueue(ex, subname, auxiliaryInfo);
    }

    /// <summary>
    /// Same as the Quote variant, but writes the fatal entry to the Trade log.
    /// </summary>
    public static void AddTradeExceptionAndLocal(Exception ex, string subname, string auxiliaryInfo = "")
    {
        if (ex == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(auxiliaryInfo))
        {
            LogHelper.Trade.LogFatal($"fullCallstack:{ex}");
        }
        else
        {
            LogHelper.Trade.LogFatal($"Auxiliary ErrorInfo:{auxiliaryInfo} \r\n fullCallstack:{ex}");
        }

        AddExceptionQueue(ex, subname, auxiliaryInfo);
    }

    /// <summary>
    /// Bypasses the queue, the duplicate check and the local log, building and sending the record
    /// synchronously on the caller's thread.
    /// </summary>
    public static void AddUnhandledException(string bussiness, string subname, Exception ex)
    {
        AddException(bussiness, subname, ex);
    }

    private static void UploadExceptionToAPM(Exception ex, string subname, string auxiliaryInfo = "")
    {
        if (ex == null)
        {
            return;
        }
        // KeyNotFoundException instances are never uploaded from the queue.
        if (ex is System.Collections.Generic.KeyNotFoundException)
        {
            return;
        }
        string fullstack = ex.ToString();
        // For example, a 500-character exception text yields its first 190 characters as the key;
        // two exceptions that share those characters upload only once.
        string keystack = fullstack.Length > 190 ? fullstack.Substring(0, 190) : fullstack;
        if (!_errors.Contains(keystack))
        {
            _errors.Add(keystack);
            AddException("Exception", subname, ex, auxiliaryInfo);
        }
    }

    /// <summary>
    /// Builds one JSON record with the message, type, source, auxiliary info, a 190-character head
    /// and the full text, plus the inner exception when present. Any failure while building or
    /// sending is logged to the Quote log instead of propagating.
    /// </summary>
    public static void AddException(string bussiness, string subname, Exception exception, string auxiliaryInfo = "")
    {
        if (exception == null)
        {
            return;
        }
        try
        {
            var dic = new JsonObject();
            dic.Add("LogTime", DateTime.Now.ToString());
            var ex = exception;
            dic.Add("Message", ex.Message);
            dic.Add("Type", ex.GetType().ToString());
            dic.Add("Source", ex.Source);
            dic.Add("AuxiliaryInfo", auxiliaryInfo);
            string fullstack = ex.ToString();
            string keystack = fullstack.Length > 190 ? fullstack.Substring(0, 190) : fullstack;
            dic.Add("CallstackHead", keystack);
            dic.Add("ToString", fullstack);
            if (ex.InnerException != null)
            {
                dic.Add("InnerException", ex.InnerException.ToString());
            }

            // The first line of the exception text and its lowercase MD5 give a short key that
            // groups reports of the same exception.
            string mdkstack = GetKeyStack(exception);
            string md5 = MD5CSharp.GetMD5String(mdkstack).ToLower();
            dic.Add("KeyCallstacka", mdkstack);
            dic.Add("featureMd5a", md5);
            dic.Add("ProductVersion", ApplicationHelper.GetExeVersion());
            string data = dic.ToJsonString();
            APMImport.AddApmLog("pc-exception", "apm_exception", bussiness, subname, "", data, "");
        }
        catch(Exception ae)
        {
            LogHelper.Quote.LogFatal(ae.ToString());
        }
    }

    /// <summary>
    /// Stores msgs under keys msg, msg1, msg2 and msg3 in order; with five or more messages only
    /// the first four are kept, and with none only LogTime is sent.
    /// </summary>
    public static void AddErrorLog(string bussiness, string subName, string errorCode = "", params string[] msgs)
    {
        var dic = new JsonObject();
        dic.Add("LogTime", DateTime.Now.ToString());
        for (int i = 0; i < msgs.Length; i++)
        {
            var key = i == 0 ? "msg" : "msg" + i.ToString();
            dic.Add(key, msgs[i]);
            // The check runs after adding, so the loop stops once index 3 has been written.
            if(i >= 3)
            {
                break;
            }
        }
        string data = dic.ToJsonString();
        APMImport.AddApmLog("pc-bussiness", "apm_error", bussiness, subName, errorCode, data, "");
    }

    /// <summary>
    /// Returns the text before the first newline of the exception text, or the whole text if it has
    /// none.
    /// </summary>
    private static string GetKeyStack(Exception ex)
    {
        return ex.ToString()?.Split('\n').FirstOrDefault();
    }

    /// <summary>
    /// Builds HTTP reports that all start from a body holding proxyVersion and the url, then add
    /// fields for the specific event.
    /// </summary>
    public class HTTP
    {
        private static JsonObject CreateHttpBody(string url)
        {
            var dic = new JsonObject()
            {
                { "proxyVersion" , "1.0" },
                { "url" , url    }
            };
            return dic;
        }

        /// <summary>
        /// A null request adds nothing, so the report keeps only the url and errMsg. Missing
        /// content length counts as 0, and missing host, URI or user agent become empty strings.
        /// </summary>
        private static void AddHttpRequest(HttpRequestMessage request, JsonObject json, int timeOut)
        {

            if (request == null)
            {
                return;
            }

            json.Add("ContentLength", request.Content?.Headers.ContentLength ?? 0);
            json.Add("Host", request.RequestUri?.Host ?? string.Empty);
            // KeepAlive is true unless the ConnectionClose header is explicitly true; an unset
            // header counts as keep-alive.
            json.Add("KeepAlive", !(request.Headers.ConnectionClose ?? false));
            json.Add("Method", request.Method.ToString() ?? string.Empty);
            json.Add("ProtocolVersion", request.Version.ToString());
            json.Add("RequestUri", request.RequestUri?.ToString() ?? string.Empty);
            json.Add("Timeout", timeOut);
            json.Add("UserAgent", request.Headers.UserAgent?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Sends a bare hit count for the url with error code "0".
        /// </summary>
        public static void AddHttpCount(string url)
        {
            var dic = CreateHttpBody(url);
            var data = dic.ToJsonString();
            APMImport.AddApmLog("pc-http", "apm_count", "Http", "Count", "0", data, "");
        }

        /// <summary>
        /// Records a successful request's duration and host; extData is passed through unchanged to
        /// AddApmLog.
        /// </summary>
        public static void AddHttpTimeCost(string url, int timeCost, string host, string bussiness, string subName = "", string extData = "")
        {
            var dic = CreateHttpBody(url);
            dic.Add("timeCost", timeCost);
            dic.Add("Host", host);
            var data = dic.ToJsonString();
            APMImport.AddApmLog("pc-http", "apm_http_ok", bussiness, subName, "0", data, extData);
        }

        /// <summary>
        /// The caller's errorCode becomes the record's error code, and the subname is left empty.
        /// </summary>
        public static void AddHttpErrorLog(string url, string errorCode, string errorMsg, HttpRequestMessage webRequest, string bussiness, int timeOut)
        {
            var dic = CreateHttpBody(url);
            dic.Add("errMsg", errorMsg);
            AddHttpRequest(webRequest, dic, timeOut);
            var data = dic.ToJsonString();
            APMImport.AddApmLog("pc-http", "apm_http_error_request", bussiness, "", errorCode, data, "");
        }

        /// <summary>
        /// Unlike the error log, the error code is left empty and the type is apm_http_timeout.
        /// </summary>
        public static void AddHttpTimeout(string url, string errorMsg, HttpRequestMessage webRequest, string bussiness, int timeOut)
        {
            var dic = CreateHttpBody(url);
            dic.Add("errMsg", errorMsg);
            AddHttpRequest(webRequest, dic, timeOut);
            var data = dic.ToJsonString();
            APMImport.AddApmLog("pc-http", "apm_http_timeout", bussiness, "", "", data, "");
        }
    }
}
