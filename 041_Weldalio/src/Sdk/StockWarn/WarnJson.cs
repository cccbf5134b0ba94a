/*
 * Defines the shapes of JSON payloads for formula warnings. WarnJson's list constructor turns each
 * WarnData into a JsonData with a nested DataInfo, one entry per input item. ResultJson does the
 * same for WarnMessage items into ResultJsonData, and also stamps the current date and the
 * controller's last warn mode. The parameterless constructors marked JsonConstructor let
 * System.Text.Json rebuild these objects from JSON, leaving the defaults below for any missing
 * fields.
 */
namespace Weldalio.Sdk.StockWarn;

using System.Collections.Generic;
using System.Text.Json.Serialization;

//当前是公式预警格式，发送至统一后台服务器
public class WarnJson
{
    [JsonConstructor]
    public WarnJson()
    {
    }
    /// <summary>
    /// Copies field by field, keeping the input order; a null list throws when the foreach starts,
    /// and an empty list leaves Data empty.
    /// </summary>
    public WarnJson(List<WarnData> WarnDataList)
    {
        foreach (WarnData One in WarnDataList)
        {
            var dataJson = new JsonData() { AppName = One.AppName, BuildTime = One.BuildTime };
            dataJson.DataInfo.Comment = One.comment;
            dataJson.DataInfo.Mode = One.Mode;
            // Code is a non-string value on Security, so it is turned into text here for the
            // payload.
            dataJson.DataInfo.StockCode = One.Security.Code.ToString();
            dataJson.DataInfo.StockName = One.CodeName;
            dataJson.DataInfo.Templates = One.templates;
            dataJson.DataInfo.Type = One.type;
            dataJson.DataInfo.UserId = One.UserId;
            dataJson.DataInfo.Value = One.value;
            dataJson.LastTime = One.lasttime;
            dataJson.MobileId = One.Mobileid;
            dataJson.OPER = One.OPER;
            dataJson.PcId = One.pcid;
            dataJson.PlatForm = One.platform;
            this.Data.Add(dataJson);
        }
    }
    public List<JsonData> Data { get; set; } = new List<JsonData>();
}
public class JsonData
{
    /// <summary>
    /// These defaults are sent unchanged whenever a caller or incoming JSON does not set the field.
    /// </summary>
    public string AppName { get; set; } = "happ";
    public string BuildTime { get; set; } = string.Empty;
    public DataInfo DataInfo { get; set; } = new DataInfo();
    public string LastTime { get; set; } = string.Empty;
    public string MobileId { get; set; } = string.Empty;
    public string OPER { get; set; } = "0";
    public string PcId { get; set; } = string.Empty;
    public string PlatForm { get; set; } = "pc";
}

public class DataInfo
{
    public string Comment { get; set; } = string.Empty;
    public string Mode { get; set; } = string.Empty;
    public string StockCode { get; set; } = string.Empty;
    public string StockName { get; set; }  = string.Empty;
    public string Templates { get; set; }  = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}


//当前是公式预警格式，发送至统一后台服务器
public class ResultJson
{
    internal ResultJson(List<WarnMessage> WarnesultDataList)
    {
        // DateTime.Today is midnight of the local date, formatted with the current culture.
        Del = System.DateTime.Today.ToString();
        // Reads shared state from the WarnController singleton, so the mode reflects whatever warn
        // mode was last set there when this object is built.
        Mode = WarnController.TransferWarnModeString(WarnController.Instance.LastWarnMode, true);
        foreach (WarnMessage One in WarnesultDataList)
        {
            var dataJson = new ResultJsonData() { ReusltName = One.ReusltName, ResultType = One.ResultType, Comment = One.Comment, 
                ResultValue = One.ResultValue, StrTime = One.StrTime,StockName=One.StockName,Stockmarket=One.Stockmarket,StockCode=One.StockCode};
            Data.Add(dataJson);

        }
    }

    /// <summary>
    /// With this constructor, Del and Mode have no initializer and stay null unless the JSON
    /// supplies them.
    /// </summary>
    [JsonConstructor]
    public ResultJson()
    {
    }
    public List<ResultJsonData> Data { get; set; } = new List<ResultJsonData>();

    public string Del { get; set; }

    public string Mode { get; set; }
}

public class ResultJsonData
{
    public string ReusltName { get; set; } = string.Empty;

    public string ResultType { get; set; } = string.Empty;

    public string Comment { get; set; } = string.Empty;

    public string ResultValue { get; set; } = string.Empty;

    public string StrTime { get; set; } = string.Empty;
    public string StockName { get; set; } = string.Empty;
    public string Stockmarket { get; set; } = string.Empty;
    public string StockCode { get; set; } = string.Empty;
}
