/*
 * Registers this plugin's field calculators with CalculatorCenter when Run is called. Each
 * instance is created inline and handed to the static CalculatorCenter.RegisterCalculator through
 * one private wrapper. Most calculators take no constructor arguments. The CalculatorCapitalFlow
 * instances are configured at the call site with an output field, a size category, a data-type
 * selector and the exact input fields they read.
 */
using Weldalio.Core;
using Weldalio.Core.Calculator.Calculators;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;
using Weldalio.DataModel.Business;

namespace Weldalio.Calculators
{
    /// <summary>
    /// Implements IPluginLoader with Run as its only public member. The class holds no fields, so
    /// its whole effect is the set of registrations Run performs.
    /// </summary>
    public class CalculatoersPlugin : IPluginLoader
    {
        /// <summary>
        /// Routes every registration through a single call to CalculatorCenter.RegisterCalculator.
        /// It is static because it uses no instance state.
        /// </summary>
        private static void RegisterCalculator(ICalculatorInterface calc)
        {
            CalculatorCenter.RegisterCalculator(calc);
        }
        /// <summary>
        /// Registers calculators in source order. What each one computes lives in its own class;
        /// this method supplies only the instances and, for CalculatorCapitalFlow, their
        /// constructor arguments.
        /// </summary>
        public void Run(IDataAccessor dataAccessor)
        {
            RegisterCalculator(new calculator_calc_mggjj());
            RegisterCalculator(new calculator_calc_mgwfplr());
            RegisterCalculator(new calculator_position_increase_daily());
            // CalculatorCalcZcfzl produces ZCFZBL from FZHJ and ZCZJ.
            RegisterCalculator(new CalculatorCalcZcfzl());
            RegisterCalculator(new calculator_futures_base_price_diff());
            RegisterCalculator(new calculator_futures_sport_price());
            RegisterCalculator(new level2_calculator_commission_ratio());
            RegisterCalculator(new calculator_position_increase_daily());
            RegisterCalculator(new calculator_futures_price_diff());

            // CalculatorAmplitude produces amplitude from high, low and prev_close, as declared in
            // its base constructor call.
            RegisterCalculator(new CalculatorAmplitude());
            RegisterCalculator(new CalculatoCommissionDifference());
            RegisterCalculator(new CalculatorLevel2CommissionDifference());
            RegisterCalculator(new CalculatorInVolume());
            RegisterCalculator(new CalculatorNewInVolume());
            RegisterCalculator(new calculator_commission_ratio());
            RegisterCalculator(new CalculatorRealTurnOverRate());
            RegisterCalculator(new CalculatorDynamicMarketPriceToEarningRatio());
            RegisterCalculator(new CalculatorSnew());
            RegisterCalculator(new CalculatorFutureCommissionDifference());
            RegisterCalculator(new CalculatorFuturesCommissionRatio());
            RegisterCalculator(new CalculatorFuturesRiseAmount());
            RegisterCalculator(new CalculatorFuturesRisePercentage());
            RegisterCalculator(new CalculatorRiseAmount());
            RegisterCalculator(new CalculatorRisePercentage());
            RegisterCalculator(new CalculatorCalcZcfzl());
            RegisterCalculator(new CalculatorFlatCount());
            RegisterCalculator(new CalculatorJLRNew());
            RegisterCalculator(new CalculatorFundOutPrice());
            RegisterCalculator(new CalculatorFundJzRisePercentage());
            RegisterCalculator(new CalculatorFundJzPutPricePercentage());
            RegisterCalculator(new CalculatorOpenClosePosition());
            RegisterCalculator(new CalculatorFundRiseAmount());
            RegisterCalculator(new CalculatorPanHouTransferState());
            RegisterCalculator(new CalculatorAfterMoney());
            RegisterCalculator(new CalculatorIsEarning());
            RegisterCalculator(new CalculatorNotYepEarning());
            RegisterCalculator(new CalculatorIsEarningCYB());
            RegisterCalculator(new CalculatorIsXieyi());
            RegisterCalculator(new CalculatorIsReg());
            RegisterCalculator(new CalculatorTGTQ());
            RegisterCalculator(new CalculatorDefineVoteRightDiff());
            RegisterCalculator(new CalculatorDefineIsReg());
            RegisterCalculator(new calculator_calc_JZCMG());
            RegisterCalculator(new calculator_calc_MGSY());
            RegisterCalculator(new calculator_calc_FUNDTIP());
            RegisterCalculator(new calculator_calc_DPCHZJ());
            RegisterCalculator(new calculator_calc_DPDHZJ());
            RegisterCalculator(new calculator_calc_ADD_DPCHZJ_DPDHZJ());

            // The CalculatorCapitalFlow arguments are: output field,
            // CalculatorCapitalFlowMoneySize, CalculatorCapitalFlowDataType, then the input
            // fields. Every instance lists transaction_amount last. This ALL instance is the only
            // one that reads all four BIGBUYMONEY and all four BIGSELLMONEY fields (indices 1 to
            // 4).
            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.JingLiuRu, CalculatorCapitalFlowMoneySize.ALL, CalculatorCapitalFlowDataType.JingE,
                QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGBUYMONEY3, QuoteFields.BIGBUYMONEY4, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.BIGSELLMONEY3, QuoteFields.BIGSELLMONEY4, QuoteFields.transaction_amount));

            // Big instances read BIGBUYMONEY1, BIGBUYMONEY2, BIGSELLMONEY1, BIGSELLMONEY2 and
            // transaction_amount. The six Big registrations differ only in output field and data
            // type (LiuRu, LiuChu, JingE, JingEZhanbi, ZongE, ZongEZhanbi). A further Big variant
            // would use this same input list.
            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanLiuRu, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.LiuRu,
               QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanLiuChu, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.LiuChu,
               QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanJingE, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.JingE,
               QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanJingEZhanbi, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.JingEZhanbi,
               QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanZongE, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.ZongE,
               QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.DadanZongEZhanbi, CalculatorCapitalFlowMoneySize.Big, CalculatorCapitalFlowDataType.ZongEZhanbi,
                QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.transaction_amount));

            // Medium instances read only index 3 (BIGBUYMONEY3, BIGSELLMONEY3) plus
            // transaction_amount. They cover JingE, JingEZhanbi, ZongE and ZongEZhanbi, with no
            // LiuRu or LiuChu.
            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.ZhongdanJingE, CalculatorCapitalFlowMoneySize.Medium, CalculatorCapitalFlowDataType.JingE,
                QuoteFields.BIGBUYMONEY3, QuoteFields.BIGSELLMONEY3, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.ZhongdanJingEZhanbi, CalculatorCapitalFlowMoneySize.Medium, CalculatorCapitalFlowDataType.JingEZhanbi,
               QuoteFields.BIGBUYMONEY3, QuoteFields.BIGSELLMONEY3, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.ZhongdanZongE, CalculatorCapitalFlowMoneySize.Medium, CalculatorCapitalFlowDataType.ZongE,
               QuoteFields.BIGBUYMONEY3, QuoteFields.BIGSELLMONEY3, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.ZhongdanZongEZhanbi, CalculatorCapitalFlowMoneySize.Medium, CalculatorCapitalFlowDataType.ZongEZhanbi,
               QuoteFields.BIGBUYMONEY3, QuoteFields.BIGSELLMONEY3, QuoteFields.transaction_amount));

            // Small instances read index 4 in the same way, with the same four data types as
            // Medium. The ALL input list is exactly the union of the Big (1, 2), Medium (3) and
            // Small (4) inputs, so changing an index for one size also affects that
            // correspondence.
            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.XiaodanJingE, CalculatorCapitalFlowMoneySize.Small, CalculatorCapitalFlowDataType.JingE,
               QuoteFields.BIGBUYMONEY4, QuoteFields.BIGSELLMONEY4, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.XiaodanJingEZhanbi, CalculatorCapitalFlowMoneySize.Small, CalculatorCapitalFlowDataType.JingEZhanbi,
               QuoteFields.BIGBUYMONEY4, QuoteFields.BIGSELLMONEY4, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.XiaodanZongE, CalculatorCapitalFlowMoneySize.Small, CalculatorCapitalFlowDataType.ZongE,
               QuoteFields.BIGBUYMONEY4, QuoteFields.BIGSELLMONEY4, QuoteFields.transaction_amount));

            RegisterCalculator(new CalculatorCapitalFlow(QuoteFields.XiaodanZongEZhanbi, CalculatorCapitalFlowMoneySize.Small, CalculatorCapitalFlowDataType.ZongEZhanbi,
               QuoteFields.BIGBUYMONEY4, QuoteFields.BIGSELLMONEY4, QuoteFields.transaction_amount));

            // From here on, calculators again take no constructor arguments. As
            // CalculatorAmplitude and CalculatorCalcZcfzl show, such calculators declare their
            // output and input fields through their CalculatorBase constructor call.
            RegisterCalculator(new CalculatorUsaBeforeRiseAmount());
            RegisterCalculator(new CalculatorUsaAfterRiseAmount());
            RegisterCalculator(new CalculatorUsabeforeRisePercentage());
            RegisterCalculator(new CalculatorUsaAfterRisePercentage());
            RegisterCalculator(new CalculatorSecurityBidCount());
            RegisterCalculator(new CalculatorSecurityAskCount());
            RegisterCalculator(new CalculatorIslimitUp());
            RegisterCalculator(new CalculatorIssuingBusiness());
            RegisterCalculator(new CalculatorVoteRightDifference());
            RegisterCalculator(new CalculatorTodayHighestPercentage());
            RegisterCalculator(new CalculatorTodayHighestPercentageDifference());
            // The convertible-bond calculators run from here through
            // CalculatorConvertibleBondsHszt, each registered as its own instance with no shared
            // configuration.
            RegisterCalculator(new CalculatorConvertibleBondsZgjc());
            RegisterCalculator(new CalculatorConvertibleBondsZgjg());

            RegisterCalculator(new CalculatorConvertibleBondsZgyj());
            RegisterCalculator(new CalculatorConvertibleBondsZgzf());
            RegisterCalculator(new CalculatorConvertibleBondsZgzj());
            RegisterCalculator(new CalculatorConvertibleBondsTlkj());
            RegisterCalculator(new CalculatorConvertibleBondsZgdm());
            RegisterCalculator(new CalculatorConvertibleBondsZgzt());
            RegisterCalculator(new CalculatorConvertibleBondsHszt());
            // CalculatorCanRedemption, CalculatorCanSubscription and CalculatorIOPVStatus are
            // registered like the others, with no arguments.
            RegisterCalculator(new CalculatorCanRedemption());
            RegisterCalculator(new CalculatorCanSubscription());
            RegisterCalculator(new CalculatorIOPVStatus());
            // The ByPreClose and ByOpen variants are separate classes registered alongside the
            // plain RiseAmount and RisePercentage calculators, so each keeps its own output field.
            RegisterCalculator(new CalculatorRiseAmountByPreClose());
            RegisterCalculator(new CalculatorRisePercentageByPreClose());
            RegisterCalculator(new CalculatorFuturesRiseAmountByOpen());
            RegisterCalculator(new CalculatorFuturesRisePercentageByOpen());
            // This is the last registration. A new calculator in this plugin takes effect only if
            // it is added to this method, because Run is the only place the plugin calls
            // RegisterCalculator.
            RegisterCalculator(new CalculatorPositionIncreaseDailyPre());
        }
    }
}
