/*
 * Builds a widget-exception APM record from a WidgetStatisticInfo, an exception and an optional
 * extra payload of any type. When a token exists it copies the user identity into the info first.
 * It then packs the serialized info into Info and puts the exception message, the stack and the
 * extra payload into the record's Data map.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.Apm
{
    internal static class WidgetApmProcess
    {


        public static ApmStatisticInfo CreateStatisticInfo<extroInfoT>(WidgetStatisticInfo info, Exception ex, extroInfoT extroInfo)
        {
            // Without both the widget info and the exception there is nothing to report, so null
            // is returned and callers must handle that.
            if (info == null || ex == null)
            {
                return null;
            }

            ApmStatisticInfo apmInfo = new ApmStatisticInfo()
            {
                Guid = Guid.NewGuid().ToString(),
                Type = ApmConsts.WidgetException,
                Time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
            };

            // This changes the caller's info object. The user fields are set here, before the
            // object is serialized below, so they appear in Info.
            if (NewProtocol.CurrentToken != null)
            {
                info.UserId = DataCenter.Current.UserToken.UserId;
                info.Account = DataCenter.Current.UserToken.Info.Account;
            }

            if (extroInfo != null)
            {
                ExtraMessage<extroInfoT> extra = new ExtraMessage<extroInfoT>()
                {
                    ExtraInfo = extroInfo
                };
                // The payload is wrapped so it serializes as an object with a single info
                // property, stored under its own Data key.
                apmInfo.Data[ApmConsts.extra] = JsonSerializer.Serialize(extra);
            }

            apmInfo.Info = JsonSerializer.Serialize(info);
            apmInfo.Data[ApmConsts.ExceptionMessage] = ex.Message;
            // An exception that was created but never thrown has an empty stack trace. The
            // placeholder means the stack key is set in both branches.
            if (!String.IsNullOrEmpty(ex.StackTrace))
            {
                apmInfo.Data[ApmConsts.ExceptionStack] = ex.StackTrace;
            }
            else
            {
                apmInfo.Data[ApmConsts.ExceptionStack] = "no StackTrace";
            }

            return apmInfo;

        }

    }

}
