/*
 * Describes the assistant's saved settings for XmlSerializer: a watch_assist root holding a
 * check_node list of named on/off flags and a text_node list of named thresholds, both preloaded
 * with defaults. CheckNode looks items up and updates them by name, with every value kept as a
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.CompositeControl.WatchAssist;
/// <summary>
/// 投资助手配置
/// </summary>
[XmlRoot("watch_assist")]
public class WatchAssistSettingXmlModel
{
    /// <summary>
    /// 复选框
    /// </summary>
    [XmlElement("check_node")]
    public CheckNode CheckNode { get; set; } = new()
    {
        Items = new()
        {
            new WatchAssistItem { Name = "cjyd", Value = "false" },//成交异动
            new WatchAssistItem { Name = "dbmr", Value = "false" },//大笔买入（合并为大笔订单）
            new WatchAssistItem { Name = "dbmc", Value = "false" },//大笔卖出（此项已无用）
            new WatchAssistItem { Name = "tdzdbuy", Value = "true" },//单笔冲涨
            new WatchAssistItem { Name = "tdbdbuy", Value = "true" },//区间放量涨
            new WatchAssistItem { Name = "tdzdsell", Value = "true" },//单笔冲跌
            new WatchAssistItem { Name = "tdbdsell", Value = "true" },//区间放量跌
            new WatchAssistItem { Name = "zsyd", Value = "true" },//走势异动
            new WatchAssistItem { Name = "fztb", Value = "true" },//封涨停板
            new WatchAssistItem { Name = "dkztb", Value = "true" },//打开涨停板
            new WatchAssistItem { Name = "fdtb", Value = "true" },//封跌停板
            new WatchAssistItem { Name = "dkdtb", Value = "true" },//打开跌停板
            new WatchAssistItem { Name = "jsls", Value = "true" },//急速拉升
            new WatchAssistItem { Name = "mldy", Value = "true" },//猛烈打压
            new WatchAssistItem { Name = "gdyd", Value = "false" },//挂单异动
            new WatchAssistItem { Name = "bigbuy", Value = "true" },//大买卖盘（此项已无用）
            new WatchAssistItem { Name = "bigsell", Value = "true" },//大买卖盘（此项已无用）
            new WatchAssistItem { Name = "tractorbuy", Value = "false" },//挂买单拉升（此项已无用）
            new WatchAssistItem { Name = "tractorsell", Value = "false" },//挂卖单打压（此项已无用）
            new WatchAssistItem { Name = "yjwdd", Value = "false" },//一键委托单
            new WatchAssistItem { Name = "yjwyd", Value = "false" }//一键委异动
        }
    };
    /// <summary>
    /// 文本监控
    /// </summary>
    [XmlElement("text_node")]
    public TextNode TextNode { get; set; } = new()
    {
        Items = new()
        {
            new WatchAssistItem { Name = "sel_volume", Value = "400" },
            new WatchAssistItem { Name = "sel_percent", Value = "1.8" }
        }
    };
}

public class CheckNode
{
    /// <summary>
    /// Returns the Value of the first item with the given name, compared case-sensitively. It
    /// returns null when the list is null or no item matches.
    /// </summary>
    public string GetValue(string name)
    {
        if (Items == null)
        {
            return null;
        }

        var item = Items.FirstOrDefault(i => i.Name == name);

        return item?.Value;
    }

    /// <summary>
    /// Updates the first matching item in place or appends a new one, so repeated calls for one
    /// name add at most one item. A null list is replaced with an empty one first.
    /// </summary>
    public void SetValue(string name, string value)
    {
        if (Items == null)
        {
            Items = new();
        }

        var item = Items.FirstOrDefault(i => i.Name == name);

        if (item != null)
        {
            item.Value = value;
        }
        else
        {
            Items.Add(new WatchAssistItem
            {
                Name = name,
                Value = value
            });
        }
    }

    /// <summary>
    /// With no wrapper element, each entry serializes as a repeated item element directly inside
    /// check_node.
    /// </summary>
    [XmlElement("item")]
    public List<WatchAssistItem> Items { get; set; } = new();
}
