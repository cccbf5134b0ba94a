/*
 * Defines the GaltaLia product. The constructor supplies an InstanceFactory and adds the Hong Kong
 * stock market to ToDynamicMarket. Two maps pick the sub-page class for each quotation layout key,
 * one in ordinary form and one in Level2 form. Two CEF dispatch handlers are also registered. The
 * display name comes from ApplicationSpecial, and most of the sub-page classes are defined in
 * SubpagesSpecials.cs.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Common;

namespace Product.B2B.GaltaLia
{
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {
            // This runs after the base constructor has received the factory.
            ToDynamicMarket.Add(Markets.HongkongStock);
        }
        public override string DisplayName => ApplicationSpecial.ProductName;
        /// <summary>
        /// This map is built anew on each read, and the three New Three Board keys share one class.
        /// A repeated key would make the initializer throw on access.
        /// </summary>
        protected override Dictionary<string, Type> SpecialSubPageTypes => new Dictionary<string, Type>() {
            { QuotationLayoutKeys.SHSZ, typeof(ChinaMarketStockSubPageSpecial) }, 
            { QuotationLayoutKeys.Bonds, typeof(BondsSubPageSpecial) },
            { QuotationLayoutKeys.Fund, typeof(FundSubPageSpecial) },
            { QuotationLayoutKeys.REITs, typeof(REITsSubPageSpecial) },
            { QuotationLayoutKeys.hongkong, typeof(HongkongSubPageSpecial) }, 
            { QuotationLayoutKeys.HSGT, typeof(HsgtSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoard, typeof(NewThreeBoardSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoardIndex, typeof(NewThreeBoardSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoardT, typeof(NewThreeBoardSubPageSpecial) },
        };
        /// <summary>
        /// This is the Level2 counterpart of the map above. SHSZ, Bonds, Fund, REITs and hongkong
        /// get Level2 classes, while HSGT and the three New Three Board keys reuse the same classes
        /// as the ordinary map.
        /// </summary>
        protected override Dictionary<string, Type> SpecialL2SubPageTypes => new Dictionary<string, Type>() {
            { QuotationLayoutKeys.SHSZ, typeof(Level2ChinaMarketStockSubPageSpecial) },
            { QuotationLayoutKeys.Bonds, typeof(Level2BondsSubPageSpecial) }, 
            { QuotationLayoutKeys.Fund, typeof(Level2FundSubPageSpecial) },
            { QuotationLayoutKeys.REITs, typeof(Level2REITsSubPageSpecial) },
            { QuotationLayoutKeys.hongkong, typeof(HongkongSubPageL2Special) }, 
            { QuotationLayoutKeys.HSGT, typeof(HsgtSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoard, typeof(NewThreeBoardSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoardIndex, typeof(NewThreeBoardSubPageSpecial) },
            { QuotationLayoutKeys.NewThreeBoardT, typeof(NewThreeBoardSubPageSpecial) },
        };
        /// <summary>
        /// 注册 Cef 特殊消息处理器
        /// </summary>
        protected override void RegisterSepcialCefDispatch()
        {
            CefWinformBrowser.RegisterNewDispatch(DispatchType.WebTradeInterface, typeof(WebTradeDispatch));
            //问卷调查
            CefWinformBrowser.RegisterNewDispatch(DispatchType.Questionnaire_extend, typeof(QuestionnaireExtendDispatcher));
        }
    }
}
