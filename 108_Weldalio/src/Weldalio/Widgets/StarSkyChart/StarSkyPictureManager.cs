/*
 * Holds one shared instance that builds the chart's menu trees and tracks the current securities.
 * The private constructor runs once, through the double-checked lock in Instance. It parses six
 * embedded JSON menu definitions, then replaces the NetProfit and OperatingIncome children with
 * quarter entries built from the server time at that moment. Assigning Securities raises
 * CurSecurityChanged with the new collection. MaketStarsSkyBlock gives a widget its block at once
 * and fills its securities later from a market request.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Text.Json;
using Weldalio.Widgets.StarSkyChart.Dto;
using System.Collections;

namespace Weldalio.Widgets.StarSkyChart
{
    public class StarSkyPictureManager
    {
        private static StarSkyPictureManager _current;
        private static readonly object _lockObject = new();

        /// <summary>
        /// Receives the same collection reference that was just assigned to Securities.
        /// </summary>
        public delegate void StarSkySecurityChangedHandler(ICollection<Security> securities);
        //待处理标的
        private ICollection<Security> _securities { get; set; } = new List<Security>();
        /// <summary>
        /// 标的变更事件
        /// </summary>
        public StarSkySecurityChangedHandler CurSecurityChanged { get; set; }
        /// <summary>
        /// 更色菜单信息
        /// </summary>
        public CoordinateMenuItemDto RisePercentageMenuInfo { get; set; }
        /// <summary>
        /// 异动大小菜单信息
        /// </summary>
        public CoordinateMenuItemDto ChangeHandsMenuInfo { get; set; }
        /// <summary>
        /// 市值菜单信息
        /// </summary>
        public CoordinateMenuItemDto MarketValueMenuInfo { get; set; }
        /// <summary>
        /// 市盈率菜单信息
        /// </summary>
        public CoordinateMenuItemDto PERatioMenuInfo { get; set; }
        /// <summary>
        /// 净利润菜单信息
        /// </summary>
        public CoordinateMenuItemDto NetProfitMenuInfo { get; set; }
        /// <summary>
        /// 营业收入菜单信息
        /// </summary>
        public CoordinateMenuItemDto OperatingIncomeInfo { get; set; }

        public bool IsColorClean { get; set; } = true;

        /// <summary>
        /// Each string deserializes into a CoordinateMenuItemDto. Keys match property names
        /// exactly, as System.Text.Json requires by default, and numeric MenuType values bind to
        /// the enum by value. No string sets WenCaiQuestion, so it stays null.
        /// </summary>
        private readonly string _risePercentage = "{\"Header\":\"StarSky.RisePercentage\",\"MenuType\":1,\"QuoteFieldId\":null,\"NodeItems\":[{\"Header\":\"StarSky.RisePercentage.rise_percentage\",\"MenuType\":0,\"QuoteFieldId\":199112,\"NodeItems\":null},{\"Header\":\"StarSky.RisePercentage.ZHANGDIFU_5D\",\"MenuType\":0,\"QuoteFieldId\":3250,\"NodeItems\":null},{\"Header\":\"StarSky.RisePercentage.ZHANGDIFU_10D\",\"MenuType\":0,\"QuoteFieldId\":3251,\"NodeItems\":null},{\"Header\":\"StarSky.RisePercentage.ZHANGDIFU_20D\",\"MenuType\":0,\"QuoteFieldId\":3252,\"NodeItems\":null}]}";
        private readonly string _changeHands = "{\"Header\":\"StarSky.ChangeHands\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":[{\"Header\":\"StarSky.ChangeHands.ChangeHands_Percentage\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null},{\"Header\":\"StarSky.ChangeHands.ChangeHands_5D\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null},{\"Header\":\"StarSky.ChangeHands.ChangeHands_10D\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null},{\"Header\":\"StarSky.ChangeHands.ChangeHands_20D\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null}]}";
        private readonly string _marketValue = "{\"Header\":\"StarSky.MarketValue\",\"MenuType\":3,\"QuoteFieldId\":null,\"NodeItems\":[{\"Header\":\"StarSky.MarketValue.CirculatingValue\",\"MenuType\":0,\"QuoteFieldId\":3475914,\"NodeItems\":null},{\"Header\":\"StarSky.MarketValue.AllValue\",\"MenuType\":0,\"QuoteFieldId\":3541450,\"NodeItems\":null}]}";
        private readonly string _pERatio = "{\"Header\":\"StarSky.PERatio\",\"MenuType\":4,\"QuoteFieldId\":null,\"NodeItems\":[{\"Header\":\"StarSky.PERatio.StaticPE\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null},{\"Header\":\"StarSky.PERatio.DynamicPE\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null},{\"Header\":\"StarSky.PERatio.TTMPE\",\"MenuType\":0,\"QuoteFieldId\":null,\"NodeItems\":null}]}";
        /// <summary>
        /// These two have null NodeItems in JSON; LoadStarSkyMenuListConfig fills them in after
        /// parsing.
        /// </summary>
        private readonly string _netProfit = "{\"Header\":\"StarSky.NetProfit\",\"MenuType\":5,\"QuoteFieldId\":null,\"NodeItems\":null}";
        private readonly string _operatingIncome = "{\"Header\":\"StarSky.OperatingIncome\",\"MenuType\":6,\"QuoteFieldId\":null,\"NodeItems\":null}";

        #region 构造函数

        private StarSkyPictureManager()
        {
            LoadStarSkyMenuListConfig();
        }

        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test stops a
        /// thread that waited on the lock from building a second instance.
        /// </summary>
        public static StarSkyPictureManager Instance
        {
            get
            {
                if (_current == null)
                {
                    lock (_lockObject)
                    {
                        if (_current == null)
                        {
                            _current = new StarSkyPictureManager();
                        }
                    }
                }
                return _current;
            }
        }

        public ICollection<Security> Securities
        {
            get
            {
                return _securities;
            }
            // The handler runs synchronously on the setting thread; assigning null passes null to
            // it.
            set
            {
                _securities = value;
                CurSecurityChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        private void LoadStarSkyMenuListConfig()
        {
            RisePercentageMenuInfo = LoadMenuConfig(_risePercentage);

            ChangeHandsMenuInfo = LoadMenuConfig(_changeHands);

            MarketValueMenuInfo = LoadMenuConfig(_marketValue);

            PERatioMenuInfo = LoadMenuConfig(_pERatio);

            NetProfitMenuInfo = LoadMenuConfig(_netProfit);

            OperatingIncomeInfo = LoadMenuConfig(_operatingIncome);

            // This must follow the loads above, because it writes into the objects they return.
            NetProfitMenuInfo.NodeItems = AddFinanceMenu(Dto.StarSkyMenuType.NetProfit);

            OperatingIncomeInfo.NodeItems = AddFinanceMenu(Dto.StarSkyMenuType.OperatingIncome);
        }

        private CoordinateMenuItemDto LoadMenuConfig(string configStr)
        {
            // Malformed text throws JsonException. That happens inside the constructor, so the
            // Instance access fails and _current stays null for the next attempt.
            return JsonSerializer.Deserialize<CoordinateMenuItemDto>(configStr);
        }

        #endregion

        #region 菜单项构建

        /// <summary>
        /// Builds four leaf items for the four quarters before the current one, newest first. For
        /// example, in month 5 of year Y the headers are Y Q1, then Y-1 Q4, Q3 and Q2, each
        /// followed by str. The server time is read once, when the singleton is built.
        /// </summary>
        private List<CoordinateMenuItemDto> AddFinanceMenu(Dto.StarSkyMenuType menuType)
        {
            var time = Weldalio.Sdk.NewProtocol.DataCenter.ServerTimeV2;
            var baseItemMenu = new List<CoordinateMenuItemDto>();
            var curYear = time.Year.ToString();
            var lastYear = (time.Year - 1).ToString();
            string str = string.Empty;
            string enStr = string.Empty;
            // Any other menu type leaves both strings empty, so headers hold only the year and
            // quarter.
            if (menuType == Dto.StarSkyMenuType.NetProfit)
            {
                str = Theme.Languages.GetCurrentLanguageText("净利同比", false, false);
                // enStr goes verbatim into WenCaiQuestion, while str comes from the language
                // lookup and goes into Header.
                enStr = "净利润同比增长率";
            }

            if (menuType == Dto.StarSkyMenuType.OperatingIncome)
            {
                str = Theme.Languages.GetCurrentLanguageText("营收同比", false, false);
                enStr = "营业收入同比增长率";
            }
            List<(string Header, string wenCaiQuestion)> quarterHeaders = null;
            //0101-0401
            if (time.Month >= 1 && time.Month < 4)
            {
                quarterHeaders = new List<(string Header, string wenCaiQuestion)> {
                    (Header: $"{lastYear}Q4{str}", wenCaiQuestion: $"{lastYear}第四季度{enStr}"),
                    (Header: $"{lastYear}Q3{str}", wenCaiQuestion: $"{lastYear}第三季度{enStr}"),
                    (Header: $"{lastYear}Q2{str}", wenCaiQuestion: $"{lastYear}第二季度{enStr}"),
                    (Header: $"{lastYear}Q1{str}", wenCaiQuestion: $"{lastYear}第一季度{enStr}"),
                };
            }
            //0401-0701
            else if (time.Month >= 4 && time.Month < 7)
            {
                quarterHeaders = new List<(string Header, string wenCaiQuestion)>{
                    (Header: $"{curYear}Q1{str}", wenCaiQuestion: $"{curYear}第一季度{enStr}"),
                    (Header: $"{lastYear}Q4{str}", wenCaiQuestion: $"{lastYear}第四季度{enStr}"),
                    (Header: $"{lastYear}Q3{str}", wenCaiQuestion: $"{lastYear}第三季度{enStr}"),
                    (Header: $"{lastYear}Q2{str}", wenCaiQuestion: $"{lastYear}第二季度{enStr}"),
                };
            }
            //0701-1001
            else if (time.Month >= 7 && time.Month < 10)
            {
                quarterHeaders = new List<(string Header, string wenCaiQuestion)>{
                    (Header: $"{curYear}Q2{str}", wenCaiQuestion: $"{curYear}第二季度{enStr}"),
                    (Header: $"{curYear}Q1{str}", wenCaiQuestion: $"{curYear}第一季度{enStr}"),
                    (Header: $"{lastYear}Q4{str}", wenCaiQuestion: $"{lastYear}第四季度{enStr}"),
                    (Header: $"{lastYear}Q3{str}", wenCaiQuestion: $"{lastYear}第三季度{enStr}")
                };
            }
            //1001-0101
            else
            {
                quarterHeaders = new List<(string Header, string wenCaiQuestion)>{
                    (Header: $"{curYear}Q3{str}", wenCaiQuestion: $"{curYear}第三季度{enStr}"),
                    (Header: $"{curYear}Q2{str}", wenCaiQuestion: $"{curYear}第二季度{enStr}"),
                    (Header: $"{curYear}Q1{str}", wenCaiQuestion: $"{curYear}第一季度{enStr}"),
                    (Header: $"{lastYear}Q4{str}", wenCaiQuestion: $"{lastYear}第四季度{enStr}"),
                };
            }
            // Items carry only Header and WenCaiQuestion; MenuType keeps its default value and
            // QuoteFieldId stays null.
            foreach (var item in quarterHeaders)
            {
                baseItemMenu.Add(new Dto.CoordinateMenuItemDto
                {
                    Header = item.Header,
                    WenCaiQuestion = item.wenCaiQuestion
                });
            }
            return baseItemMenu;
        }
        #endregion

        /// <summary>
        /// The widget must implement both IBlockSettable and ISecuritiesSettable, or a cast throws
        /// InvalidCastException. The block is set at once. Securities arrive later in the callback,
        /// with entries for which Security.IsNullOrBad is true removed.
        /// </summary>
        public void MaketStarsSkyBlock(Weldalio.Sdk.ModuleModel.Widget starsSkyWidget, Block block)
        {
            ((IBlockSettable)starsSkyWidget).Block = block;
            new RequestSecuritiy(block).RequestNewMarketIni((__, data) =>
            {
                // The callback expects data to be MarketSecurities; any other type makes the
                // as-cast null, and reading securities then throws NullReferenceException.
                List<Security> securities = ((data as MarketSecurities).securities.Where(x=> !Security.IsNullOrBad(x))).ToList();
                ((ISecuritiesSettable)starsSkyWidget).Securities = securities;
            });
        }
    }
}
