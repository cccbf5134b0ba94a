/*
 * A lazily created singleton turns widget exceptions into monitoring records and queues them in
 * one upload store, which UploadNow flushes. WidgetApmProcess builds each record from the widget
 * info, the exception and an optional extra payload. IsEnable gates every public call.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Metadata;

namespace Weldalio.Sdk.Apm
{
    public class StatisticApmCenter
    {
        public bool IsEnable
        {
            get;
            set;
        } = true;
        private StatisticApmCenter()
        {

        }
        public static StatisticApmCenter Instance { get => _internal.Value; }

        public void GenerateWidgetApmInfo(WidgetStatisticInfo info, Exception ex)
        {
            if (IsEnable)
            {
                // Delegates with a null string as the extra payload.
                GenerateWidgetApmInfo<string>(info, ex, null);
            }
        }

        public void GenerateWidgetApmInfo<extroInfoT>(WidgetStatisticInfo info, Exception ex, extroInfoT extroInfo)
        {
            if (IsEnable)
            {
                var apm = WidgetApmProcess.CreateStatisticInfo(info, ex, extroInfo);
                // A null record is neither logged nor queued.
                if (apm != null)
                {
                    if (NewProtocol.IsOpenApmLog)
                    {
                        // Messages over 51 characters are cut to their first 50. A message of
                        // exactly 51 characters stays whole, and one of 60 becomes 50.
                        var exMessage = ex.Message.Length > 51 ? ex.Message.Substring(0, 50) : ex.Message;
                        Weldalio.Core.Protocols.Logger.Error($"【ApmLog】{info.WidgetName}-{info.Business}-{info.Message}:{exMessage}");
                    }
                    _upload.AddRecord(apm);
                }
            }
        }
        public void UploadNow()
        {
            if (IsEnable)
            {
                _upload.UploadNow();
            }
        }
        private readonly UploadStorageCenter _upload = new UploadStorageCenter();
        /// <summary>
        /// The Lazy factory runs once, on first access to Instance, and the default Lazy mode makes
        /// that first creation thread-safe.
        /// </summary>
        private static readonly Lazy<StatisticApmCenter> _internal = new Lazy<StatisticApmCenter>(() => new StatisticApmCenter());
    }

    internal static class ApmConsts
    {
        public static readonly string ExceptionMessage = "Message";
        public static readonly string WidgetException = "WidgetException";
        public static readonly string ExceptionStack = "Stack";
        public static readonly string extra = "Extra";
    }

}
