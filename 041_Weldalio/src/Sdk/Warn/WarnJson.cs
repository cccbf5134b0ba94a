/*
 * Turns each WarnDataModel in the list, in order, into one JsonData entry, copying app name and
 * build time onto the entry and the alert details into its nested DataInfo; neither constructor
 * sets del, so it stays an empty string.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.Warn
{
    public class WarnJson //一次推送报警内容
    {
        public List<JsonData> data = new();
        public string del = string.Empty;

        public WarnJson(List<WarnDataModel> WarnDataList)
        {
            foreach (var item in WarnDataList)
            {
                var jsonData = new JsonData();
                jsonData.appname = item.AppName;
                jsonData.buildtime = item.BuildTime;
                jsonData.datainfo.comment = item.comment;
                // mode is computed by item.GetMode() rather than copied from a field, and
                // stockcode is the Code of item.security converted with ToString.
                jsonData.datainfo.mode = item.GetMode();
                jsonData.datainfo.stockcode = item.security.Code.ToString();
                jsonData.datainfo.stockname = item.CodeName;
                jsonData.datainfo.templates = item.templates;
                jsonData.datainfo.type = item.type;
                jsonData.datainfo.userid = item.UserId;
                jsonData.datainfo.value = item.value;
                jsonData.datainfo.warnId = item.WarnId;
                data.Add(jsonData);
            }
        }

        public WarnJson()
        {
        }
    }

    public class JsonData
    {
        /// <summary>
        /// The default happ survives only for a JsonData built outside the list constructor, which
        /// always overwrites appname with item.AppName.
        /// </summary>
        public string appname = "happ";
        public string buildtime = string.Empty;
        public DataInfo datainfo = new();
    }

    public class DataInfo
    {
        public string comment = string.Empty;
        public string mode = string.Empty;
        public string stockcode = string.Empty;
        public string stockname = string.Empty;
        public string templates = string.Empty;
        public string type = string.Empty;
        public string userid = string.Empty;
        public string value = string.Empty;
        public string warnId = string.Empty;
    }
}
