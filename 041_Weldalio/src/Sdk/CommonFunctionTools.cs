/*
 * Defines JSON-mapped shapes for main-contract lists and industry tab data, where JsonProperty
 * attributes bind snake_case keys to the properties. It also has a timer callback wrapper that
 * keeps a failing Action from escaping, and a helper that splits a list into inline and folded
 * items by accumulated width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.Sdk.Apm;
using Newtonsoft.Json;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Sdk
{
    public class MaincontractResult
    {
        public List<MaincontractItemInfo> result { get; set; }
    }
    public class MaincontractItemInfo
    {
        public string contractCode { get; set; }
        public string market { get; set; }
    }

    public class IndustryClass
    {
        public int code { get; set; }
        public string msg { get; set; }
        public IndustryClassData data { get; set; }
    }

    public class IndustryClassData
    {
        [JsonProperty("tab_list")]
        public List<IndustryClassResultItem> TabList { get; set; }
    }

    public class IndustryClassResultItem
    {
        [JsonProperty("sorts")]
        public int Sorts { get; set; }

        [JsonProperty("tab_name")]
        public string TabName { get; set; }

        [JsonProperty("class_option")]
        public string ClassOption { get; set; }

        [JsonProperty("group_option")]
        public string GroupOption { get; set; }

        [JsonProperty("group_dimension")]
        public string GroupDimension { get; set; }

        [JsonProperty("point_sign")]
        public string PointSign { get; set; }

        [JsonProperty("contract_map")]
        public ContractMapItem ContractMap { get; set; }
    }

    public class ContractMapItem
    {
        [JsonProperty("index")]
        public List<Contract> IndexContracts { get; set; }

        [JsonProperty("variety")]
        public List<Contract> VarietyContracts { get; set; }
    }

    public class Contract
    {
        [JsonProperty("market")]
        public string Market { get; set; }

        [JsonProperty("contract")]
        public string ContractCode { get; set; }

        [JsonProperty("sorts")]
        public int Sorts { get; set; }

        [JsonProperty("contract_name")]
        public string ContractName { get; set; }

        [JsonProperty("contract_type")] 
        public string ContractType { get; set; }
    }

    public class TimeCallBackProxy : ITimerCallBackSettable
    {
        private Action _callBack { get; set; }

        public TimeCallBackProxy(Action action)
        {
            _callBack = action;
        }

        public void TimerElapedCallBack()
        {
            try
            {
                // A null action is skipped. Any exception is logged and then reported to the APM
                // center with the delegate target as the widget name, so it does not leave this
                // method.
                _callBack?.Invoke();
            }
            catch (Exception e)
            {
                Logger.Error($"TimerElapedCallBack {e.Message}", true);

                var widgetInfo = new WidgetStatisticInfo() { WidgetName = _callBack?.Target?.ToString(), Business = "TimeCallBackProxy", Message = e.Message };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(widgetInfo, e);
            }
        }
    }

    public class CalculateToolFunc
    {
        /// <summary>
        /// Appends to the given lists and does not clear them. Each item except the last is checked
        /// against the width of the items so far plus the fold control. For example, with TWidth
        /// 50, FoldControlWidth 30, NeedAdaptWidth 160 and five items: item 0 reaches 80 and item 1
        /// reaches 130, so both stay unfolded. Item 2 reaches 180 and items 2 and 3 fold. Unfold is
        /// then [0,1] and fold is [2,3,4].
        /// </summary>
        public static void AdaptFold<T>(List<T> SourceValues, ref List<T> UnfoldValues, ref List<T> FoldValues,
            double NeedAdaptWidth, double TWidth, double FoldControlWidth)
        {
            if (SourceValues.Count <= 0)
                return;

            double w = 0;
            // Stops before the last item, which is placed after the loop without a width check.
            for (int i = 0; i < SourceValues.Count - 1; i++)
            {
                w += TWidth;
                // With a positive TWidth, w only grows, so once one item folds, every later item
                // in the loop folds too.
                if (w + FoldControlWidth > NeedAdaptWidth)
                {
                    FoldValues.Add(SourceValues[i]);
                    continue;
                }

                UnfoldValues.Add(SourceValues[i]);
            }

            // If anything folded, the last item joins the folded items.
            if (FoldValues.Count > 0)
            {
                FoldValues.Add(SourceValues.Last());
                return;
            }

            // If nothing folded, the last item stays inline.
            UnfoldValues.Add(SourceValues.Last());
        }
    }
}
