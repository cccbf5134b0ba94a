/*
 * Builds crash reports from exceptions and sends them either as SMTP mail or as a form POST to an
 * HTTP endpoint. Both senders hash the exception's message plus stack trace with MD5 and check a
 * shared, lock-guarded set of digests. A report whose digest is already recorded is skipped, and
 * each sender records the digest after sending. MakeBody assembles the report text from static
 * user fields, the entry assembly's version, a HealthMoreInfo and the exception. All failures are
 * logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Operations
{
    public static class  HealthReport
    {
        /// <summary>
        /// Global flag read by MakeBody: while true, every report's callstack is prefixed with a
        /// fixed marker.
        /// </summary>
        public static bool IsUIException { get; set; }=false;
        /// <summary>
        /// Hashes the UTF-16 bytes of the input. BitConverter gives "AB-CD-…", and removing the
        /// dashes leaves 32 uppercase hex characters. If hashing throws, for example on a null
        /// input, the result is the MAC address without dashes plus a fixed suffix.
        /// </summary>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                byte[] hashedBytes;
                using (MD5? makeMD5 = MD5.Create())
                {
                    hashedBytes = makeMD5.ComputeHash(Encoding.Unicode.GetBytes(source_string));
                }

                string hashedString = BitConverter.ToString(hashedBytes);
                return string.Join("", hashedString.Split('-'));
            }
            catch (Exception)
            {
                string mac_address = Globals.GetMacAddress();
                return string.Join("", mac_address.Split('-')) + "AABBCCDDEEFFGGHHIIGG";
            }
        }
        /// <summary>
        /// Reads ProductVersion from the file of the entry assembly, not of this library.
        /// </summary>
        public static string GetExeVersion()
        {
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
            return fvi.ProductVersion;
        }
        /// <summary>
        /// Placeholder values that appear in every report body until they are assigned.
        /// </summary>
        public static string CurrentUserId = "UserID";
        public static string CurrentUserName = "Unknow";
        /// <summary>
        /// The ReportId hashes the stack trace plus the formatted time, so the same exception gets
        /// a new id each second. This differs from the dedup digest, which uses message plus trace.
        /// </summary>
        public static string MakeBody(Exception exception, string uploadString, HealthMoreInfo info)
        {
            var s = "Time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            var repordId = "ReportId:" + CaculateMD5(exception.StackTrace + s);
            var userid = "UserID:" + CurrentUserId;
            var user = "User:" + CurrentUserName;
            string stacktrace = exception.StackTrace;
            if (!string.IsNullOrEmpty(exception.Message))
            {
                // The message is joined to the stack trace with no separator between them.
                stacktrace = exception.Message + exception.StackTrace;
            }
            if (IsUIException)
            {
                stacktrace = "WeldalioUIException" + stacktrace;
            }
            if (string.IsNullOrEmpty(uploadString))
            {
                uploadString = "";
            }
            // info must not be null, since BRATENORString is read without a check.
            string callstack = "callstack:" + stacktrace + "\r\nBRATENOR:" + info.BRATENORString + "\r\n";

            string productname = "ProductName:weldalio";
            string productversion = "ProductVersion:" + GetExeVersion();
            string productbuild = "ProductBuild:" + GetExeVersion();
            string exceptioncode = $"ExceptionCode:{exception.HResult}";
            string exceptiontype = $"ExceptionType:{exception.GetType()}";
            string qsid = "QSID:" + Qsid.Current;
            string processworkingset = $"ProcessWorkingSet:{200} MB";
            string operatingsystem = "OperatingSystem:" + info.WindowsVersionName;
            string resolution = "Resolution:" + info.Resolution;
            string dpi = "DPI:" + info.Dpi;
            string computername = "ComputerName:" + System.Environment.MachineName;
            string testuser = "TestUser:" + info.IsTestUser;
            const string newline = "\r\n";
            // The report id is the first line and the callstack block is the last, with one
            // "Key:value" pair per line joined by CRLF.
            return string.Join(newline, new[]
            {
                repordId,
                s, productversion, productbuild, userid, user, productname, exceptioncode, exceptiontype, qsid, processworkingset, operatingsystem,
                resolution, dpi,testuser,computername,callstack
            });
        }
        /// <summary>
        /// Digest used for deduplication: the message, if any, followed by the stack trace. A null
        /// trace appends nothing, so only the message is hashed.
        /// </summary>
        static internal string GetExceptionMd5String(Exception exception)
        {
            //获取md5
            string string_for_md5 = string.Empty;
            if (!string.IsNullOrEmpty(exception.Message))
            {
                string_for_md5 = exception.Message;
            }
            string_for_md5 += exception.StackTrace;
            return CaculateMD5(string_for_md5);
        }
        /// <summary>
        /// Only checks the set and records nothing, so it stays false until a sender has recorded
        /// the digest.
        /// </summary>
        public  static bool IsRepeatException(Exception exception)
        {
            //获取md5
            string stack_trace_md5_string = GetExceptionMd5String(exception);
            //查询是否发送过
            if (IsMd5Sent(stack_trace_md5_string))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// One shared client whose settings are set again on every send.
        /// </summary>
        static System.Net.Mail.SmtpClient smtp_client { get; } = new System.Net.Mail.SmtpClient("smtp.reports.example");
        /// <summary>
        /// Grows for the life of the process. Every read and write locks on the set itself.
        /// </summary>
        static HashSet<string> HasBeenSentStackTracesMd5s { get; } = new HashSet<string>();
        private static bool IsMd5Sent(string md5)
        {
            lock (HasBeenSentStackTracesMd5s)
            {
                return HasBeenSentStackTracesMd5s.Contains(md5);
            }
        }
        private static void MarkMd5Sent(string md5)
        {
            lock (HasBeenSentStackTracesMd5s)
            {
                HasBeenSentStackTracesMd5s.Add(md5);
            }
        }
        /// <summary>
        /// Computes the same digest as GetExceptionMd5String. A null exception throws at the
        /// Message access and ends in the catch, so no mail is built.
        /// </summary>
        public static async Task TrySendToMail(Exception exception, HealthMoreInfo healthInfo, string body = null, string UserName = null, string uploadString = null)
            {
            try
            {
                Logger.Info("发送bugreport", true);
                //获取md5
                string string_for_md5 = string.Empty;
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    string_for_md5 = exception.Message;
                }
                string_for_md5 += exception.StackTrace;
                string stack_trace_md5_string = CaculateMD5(string_for_md5);
                string repordId = "ReportId:" + CaculateMD5(exception.StackTrace + "Time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

                //查询是否发送过
                if (IsMd5Sent(stack_trace_md5_string))
                {
                    Logger.Info("重复bugreport", true);
                    return;
                }
                string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductVersion;
                System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress("bugreport@reports.example", "bugreport");
                System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("bugreport@reports.example");
                System.Net.Mail.MailMessage myMessage = new System.Net.Mail.MailMessage(from, to);
                myMessage.Subject = "[" + repordId + "][weldalio][" + version + "]";

                myMessage.BodyEncoding = System.Text.Encoding.UTF8;
                if (body == null)
                {
                    if (exception != null)
                    {
                        var bodystring = MakeBody(exception, uploadString, healthInfo) ?? "";
                        if (!string.IsNullOrEmpty(UserName))
                        {
                            bodystring = "UserName:" + UserName + "\r\n" + bodystring;
                        }
                        myMessage.Body = bodystring;
                    }
                }
                else
                {
                    var s= MakeBody(exception, uploadString, healthInfo) ?? "";
                    if (!string.IsNullOrEmpty(UserName))
                    {
                        s = "UserName:" + UserName + "\r\n" + s;
                    }
                    myMessage.Body = s;
                }

                // Applied before each send: a 5000 ms timeout, SSL, port 25 and explicit
                // credentials instead of the default ones.
                smtp_client.Timeout = 5000;
                smtp_client.EnableSsl = true;
                smtp_client.Port = 25;
                smtp_client.UseDefaultCredentials = false;
                smtp_client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                NetworkCredential myCredential = new NetworkCredential("bugreport", "SMTP_PASSWORD_PLACEHOLDER");
                smtp_client.Credentials = myCredential;
                var task = smtp_client.SendMailAsync(myMessage);
                // The digest is recorded right after the send starts, before it completes. A send
                // that later fails or times out still suppresses further reports of the same
                // exception.
                MarkMd5Sent(stack_trace_md5_string);
                // Waits for the send or for 5000 ms, whichever ends first. WhenAny does not
                // rethrow, so a failed send is not observed here.
                await Task.WhenAny(task, Task.Delay(smtp_client.Timeout));
            }
            catch (Exception ex)
            {
                // Every failure is only logged, so the returned task completes normally.
                Logger.Info("发送bugreport异常", true);
            }
        }
        private static string BugReportUrl = "http://bugreport.example:8080/api/bugreport";
        /// <summary>
        /// Same dedup check as the mail path, but the report goes out as a form POST.
        /// </summary>
        public static async Task TrySendToApm(Exception exception, HealthMoreInfo healthInfo, string body = null, string UserName = null, string uploadString = null)
        {
            try
            {
                Logger.Info("发送bugreportToApm", true);
                //获取md5
                string string_for_md5 = string.Empty;
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    string_for_md5 = exception.Message;
                }
                string_for_md5 += exception.StackTrace;
                string stack_trace_md5_string_StackTraces = CaculateMD5(string_for_md5);
                string repordId = "ReportId:" + CaculateMD5(exception.StackTrace + "Time:" + DateTime.Now);

                //查询是否发送过
                if (IsMd5Sent(stack_trace_md5_string_StackTraces))
                {
                    Logger.Info("重复bugreport", true);
                    return;
                }
                byte[] bs;
                string main_body = "";
                if (body == null)
                {
                    if (exception != null)
                    {
                        var bodystring = MakeBody(exception, uploadString, healthInfo) ?? "";
                        if (!string.IsNullOrEmpty(UserName))
                        {
                            bodystring = "UserName:" + UserName + "\r\n" + bodystring;
                        }
                        main_body = bodystring;
                    }
                }
                else
                {
                    var s = MakeBody(exception, uploadString, healthInfo) ?? "";
                    if (!string.IsNullOrEmpty(UserName))
                    {
                        s = "UserName:" + UserName + "\r\n" + s;
                    }
                    main_body = s;
                }

                // The body is sent Base64-encoded from UTF-8, so its CRLFs and non-ASCII text
                // travel as one plain form value.
                bs = Encoding.UTF8.GetBytes(main_body);
                HttpContent content = new FormUrlEncodedContent(new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>("from", "weldalio"),
                    new KeyValuePair<string, string>("type", "BugReport"),
                    new KeyValuePair<string, string>("ver", "1"),
                    new KeyValuePair<string, string>("content", Convert.ToBase64String(bs))
                });
                 // The response body is read and discarded. The digest is recorded once the post
                 // returns, even when the response or its content is null.
                 using (HttpResponseMessage response = await Globals.HttpPostAsync(BugReportUrl, content, false))
                 {

                     if (response != null && response.Content != null)
                     {
                         await response.Content.ReadAsByteArrayAsync();
                     }
                     MarkMd5Sent(stack_trace_md5_string_StackTraces);  
                     return;
                 }
               
            }
            catch (Exception ex)
            {
                // Failures, including a null exception, are logged and swallowed, so nothing is
                // recorded and a later call may retry.
                Logger.Info("发送bugreport异常", true);
            }
        }


    }
}
