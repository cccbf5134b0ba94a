/*
 * Builds a LivePush for notification center messages by copying envelope fields from the whole
 * message, then reading type and time from its data payload. This strategy needs the full message
 * element: its string overload returns false with a null result, so DataParser's typed ParseData
 * gets nothing for this key.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;

using Weldalio.PPC.PushDataModel;

namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.NotificationCenterKey)]
    class LivePushParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jObj, out IParseData result)
        {
            result = null;
            try
            {
                var livePush = new LivePush();

                HandleBaseDatas(livePush, jObj);
                // The data text is parsed as its own document, so data sent either as a nested
                // object or as a string holding an object both work; the using disposes the
                // document when the method ends.
                using var jDoc = JsonDocument.Parse(jObj.GetProperty("data").ToString());
                var data = jDoc.RootElement;
                // type must exist and is kept as text whatever its JSON kind; a missing type
                // throws and fails the parse.
                livePush.ObjectData.Type = data.GetProperty("type").ToString();
                // time must exist, but text that is not an int, such as "12.5", leaves
                // ObjectData.Time unchanged.
                if (int.TryParse(data.GetProperty("time").ToString(), out int time))
                {
                    livePush.ObjectData.Time = time;
                }

                result = livePush;
                return true;
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
            }
            return false;
        }
        public override bool ParseData(string dataStr, out IParseData result)
        {
            result = null;
            return false;
        }
        public override bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor)
        {
            return ParseDataAndPublish<LivePush>(jsonElement, aggragetor);
        }

        /// <summary>
        /// Copies envelope fields from the whole message; key, log_type, id, priority, push_type
        /// and endtime must all be present, or GetProperty throws and the parse fails.
        /// </summary>
        private void HandleBaseDatas(PushDataModelBase Base, JsonElement jObj)
        {
            Base.Key = jObj.GetProperty("key").ToString();
            Base.LogType = jObj.GetProperty("log_type").ToString();
            Base.PushID = jObj.GetProperty("id").ToString();
            Base.AppID = jObj.GetProperty("log_type").ToString();

            // ToString yields raw text for both numbers and strings, so priority 3 or "3" sets 3,
            // while "high" leaves Priority as it was.
            if (int.TryParse(jObj.GetProperty("priority").ToString(), out int priority))
            {
                Base.Priority = priority;
            }
            if (int.TryParse(jObj.GetProperty("push_type").ToString(), out int push_type))
            {
                Base.PushType = push_type;
            }
            if (int.TryParse(jObj.GetProperty("endtime").ToString(), out int endTime))
            {
                Base.EndTime = endTime;
            }
        }
    }
}
