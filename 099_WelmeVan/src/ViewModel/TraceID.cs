using System.Threading.Tasks;
using WelmeVan.Handler;
using Weldalio.Util;

namespace WelmeVan.ViewModel
{
    /// <summary>
    /// The watchdog's report on the watched application: the managed call stack of
    /// CommonVariable.AppProcess, captured by CallStackHandler, sent as an APM error log.
    /// </summary>
    public class TraceID
    {
        public async Task UploadMessageAsync(string bussiness, string subName, string errorCode)
        {
            string stack = await new CallStackHandler().GetStackString();
            APMLogger.AddErrorLog(bussiness, subName, errorCode, stack);
        }
    }
}
