/*
 * Shows today's southbound fund flow. One NewLGTPack in DataMode.South carries two per-exchange
 * lines and a net-buy line. The base class LgtFundRevisonToday declares the axes, the main series
 * and the index lists as properties, and the get-only overrides here are assigned in the
 * constructor. The constructor then adds the axes, the pack and the response pipelines, and
 * finishes with InitTemplate and InitEvent. InitTemplate sets the template's label texts and the
 * fund-type selector, whose choice is written to config on every change.
 */
using System;
using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Charting;
using GalvoLin.Abstractions;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Context;
using Weldalio.Widgets.Templates;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Sdk;
using Weldalio.DataModel;
using System.Collections.ObjectModel;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 港股通资金-港股通界面
    /// </summary>
    public class SouthFundRevisonToday : LgtFundRevisonToday
    {
        private PolyLineSeriesVisual lineSeries2;
        private PolyLineSeriesVisual lineSeries3;
        /// <summary>
        /// Get-only overrides can be assigned only in the constructor below.
        /// </summary>
        protected override DateTimeAxis axisX { get; }

        protected override ContinuousAxis axisY { get; }

        protected override List<string> HSGTSpecificIndexes { get; }

        protected override List<string> CloseStateSpecificIndexes { get; }

        protected override PolyLineSeriesVisual lineSeries { get; }

        /// <summary>
        /// Sends show event 25345 with two strings. isFirst picks the second one: "港股通资金" when
        /// true, "港股通净买入" when false.
        /// </summary>
        protected override void SendCbsaInfo(bool isFirst = true)
        {
            Weldalio.Sdk.WeldalioBratenor.Current.SendShow(25345, new string[] { "港股通资金小窗", isFirst ? "港股通资金" : "港股通净买入" });
        }


        public SouthFundRevisonToday() : base(true)
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}", null),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}亿", null),
                SplitNum = 3
            };

            lineSeries2 = new PolyLineSeriesVisual
            {
                Name = "港股通(沪)",
                BrushKey = BrushKeys.Orange6,
                SeriesType = QuoteFields.hgt_money
            };

            lineSeries3 = new PolyLineSeriesVisual
            {
                Name = "港股通(深)",
                BrushKey = BrushKeys.DarkBlue8,
                SeriesType = QuoteFields.sgt_money
            };

            HSGTSpecificIndexes = new List<string>
            {
                "ggt_quota_balance",//额度使用
                "ggt_net_buy",//资金流入
                "ggt_turnover",//成交额
                "ggt_turnover_increase",//成交增加
            };

            CloseStateSpecificIndexes = new List<string>{
                "ggt_trade_status",//港股通交易状态（0：盘前交易、1：早市交易、2：交易暂停、3：午市交易、4：收市竞价、5：盘后交易、6：收盘）
                "ggt_trade_status_msg",//港股通暂停活动类型
            };

            lineSeries = new PolyLineSeriesVisual
            {
                Name = "净买入",
                BrushKey = BrushKeys.Cyan6,
                SeriesType = QuoteFields.lgt_money
            };

            Name = "港股通资金";

            // The pack holds the three lines in this order: 沪, 深, then net buy.
            lgtpack = new NewLGTPack(new SeriesVisual[] { lineSeries2, lineSeries3, lineSeries });
            lgtpack.Direction = DataMode.South;
            AddYAxis(axisY);
            AddXAxis(axisX);
            // Tick times run from 9:20 to 16:10, with 10:30, 11:30, 14:00 and 15:30 in between.
            // The pipeline is kept in _netInflowAxisx and added only after the pack and the other
            // two pipelines.
            _netInflowAxisx = new XAxisNormalTimeLine(axisX)
            {
                TimeOffsetSplits = new List<TimeOffset>()
                {
                    new TimeOffset(9,20),
                    new TimeOffset(10,30),
                    new TimeOffset(11,30),
                    new TimeOffset(14, 0),
                    new TimeOffset(15,30),
                    new TimeOffset(16,10),
                }
            };
            AddSeriesPack(lgtpack);

            AddResponsePipline(new DataHeaderDefaultPipline());

            AddResponsePipline(new NotRecoveragePipeline());

            SelfNodeName = "SouthRevisonToday";
            lgtpack.ReplyParse = ReplyParseType.NetBuy;

            AddResponsePipline(_netInflowAxisx);

            InitTemplate();
            InitEvent();
        }

        protected void InitTemplate()
        {
            var template = new LGTRevisionTemplate(this) { Description = "港股通，是指投资者委托内地证券公司，经由上交所和深交所向香港联合交易所进行申报，买卖沪港通规定范围内的香港联合交易所上市的股票，所以也叫南向资金。\r\n净买入 = 买入成交额 - 卖出成交额\r\n净流入 = 当日限额 - 当日余额\r\n净流入包含成交净买额和申报未成交两部分\r\n" };
            ChartTemplate = template;
            template.sLGTTransVolDiff = " 港股通成交额（沪+深）： ";
            template.sHGTTransVolDiff = " 港股通（沪）成交额： ";
            template.sSGTTransVolDiff = " 港股通（深）成交额： ";
            template.sHSGTAjustment = "港股通当日额度余额大于或等于30%时，显示“额度充足”；小于30%时，实时公布额度余额。";
            template.sHGTBalance = " 港股通（沪）当日余额：";
            template.sSGTBalance = " 港股通（深）当日余额：";
            template.sExchangeFlow = string.Empty;
            LGTViewModel.HeadDescText = string.Empty;
            // The list order fixes the indexes used below: 0 is 港股通余额 and 1 is 港股通净买入.
            LGTViewModel.FundTypes = new ObservableCollection<string>()
            {
                "港股通余额"
                ,"港股通净买入"
            };
            // An empty value from GetDefaultShow falls back to "1", which selects index 1. Any
            // value other than "1" selects index 0.
            string type = GetDefaultShow();
            //默认净买入
            if (string.IsNullOrEmpty(type))
                type = "1";
            LGTViewModel.SelectedIndex = type == "1" ? 1 : 0;
            // Every change is saved with SetConfig under "Select" as the index text, for example
            // "0" or "1". Only index 0 also sends the show event with isFirst true and awaits
            // UpdateLGTFundsUI here.
            LGTViewModel.SelectedChanged += async args =>
            {
                SetConfig("Select", args.ToString());
                if (args == 0)
                {
                    SendCbsaInfo();
                    await UpdateLGTFundsUI();
                }
            };
        }
    }
}
