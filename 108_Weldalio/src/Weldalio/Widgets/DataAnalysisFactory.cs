/*
 * Maps each DataAnalysis value to a new chart pack. One shared instance chooses the concrete
 * ChartPack class through a switch, and most enum members map to the class of the same name. A few
 * members share a class or map to a class with a different name, and one choice depends on a
 * runtime operation switch.
 */
using Weldalio.Widgets.Charting;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.Operations.Defines;
using System;
using GalvoLin.Charting;

namespace Weldalio.Widgets
{
    public class DataAnalysisFactory : Singleton<DataAnalysisFactory>
    {
        /// <summary>
        /// Returns a new instance on every call, so two widgets that ask for the same analysis
        /// never share a chart pack.
        /// </summary>
        public ChartPack CreateDataAnalysis(DataAnalysis dataAnalysis)
        {
            switch (dataAnalysis)
            {
                case DataAnalysis.Attention:
                    return new Attention();
                case DataAnalysis.HistoricalPeak:
                    return new HistoricalPeak();
                case DataAnalysis.HSGTindex:
                    return new HSGTindex();
                case DataAnalysis.IndexVane:
                    return new IndexVane();
                case DataAnalysis.Invest:
                    return new Invest();
                case DataAnalysis.MoneyEffectDrawing:
                    return new MoneyEffectDrawing();
                // Both enum values fall through to the same branch and so produce the same chart.
                case DataAnalysis.LgtNetToday: 
                case DataAnalysis.NorthNetInflow:  
                    // The switch is read on each call, defaulting to closed, so a pack created
                    // after the switch changes gets the other implementation.
                    if (OperationSwitches.Instance.IsOpen(OperationDefines.LGTRevision, false))
                    {
                        return new LgtFundRevisonToday();
                    }
                    return new NorthLgtToday();
                case DataAnalysis.SSEVolumeTopten:
                    return new SSEVolumeTopten();
                case DataAnalysis.Strength:
                    return new Strength();
                case DataAnalysis.JALSAVANHotStock:
                    return new JALSAVANHotStock();
                case DataAnalysis.WeightExpression:
                    return new WeightExpression();
                case DataAnalysis.YesterdayBoomStock:
                    return new YesterdayBoomStock();
                case DataAnalysis.YesterdayChangeHands:
                    return new YesterdayChangeHands();
                case DataAnalysis.YesterdayTopten:
                    return new YesterdayTopten();
                case DataAnalysis.YesterdayHighAmp:
                    return new YesterdayHighAmp();
                case DataAnalysis.YesterdayVolumeTopten:
                    return new YesterdayVolumeTopten();
                case DataAnalysis.LgtCumulative:
                    return new LgtCumulative();
                case DataAnalysis.LgtMoney:
                    return new LgtMoney();
                case DataAnalysis.FinancingBalance:
                    return new FinancingBalance();
                case DataAnalysis.FinancingNet:
                    return new FinancingNet();
                case DataAnalysis.NewStock:
                    return new NewStock();
                case DataAnalysis.SellingShort:
                    return new SellingShort();
                case DataAnalysis.MarginNet:
                    return new MarginNet();//融资融券净额
                case DataAnalysis.HSTurnover:
                    return new HSTurnover();//沪深成交额
                // This full-screen value maps to a class whose name does not match the enum
                // member.
                case DataAnalysis.FullScreenLgtMoney:
                    return new OffshoreFundsDrawing();
                case DataAnalysis.FullScreenLgtMoneyRatio:
                    return new FullScreenLgtMoneyRatio();
                case DataAnalysis.FullScreenFinancingNet:
                    return new FullScreenFinancingNet();
                case DataAnalysis.FullScreenFinancingRatio:
                    return new FullScreenFinancingRatio();
                case DataAnalysis.MiniTrend:
                    return new MiniTrend();
                case DataAnalysis.MiniCandle:
                    return new MiniCandle();
                case DataAnalysis.NorthLgtMoney:
                    return new NorthLgtMoney();
                case DataAnalysis.NorthLgtCumulative:
                    return new NorthLgtCumulative();
                case DataAnalysis.SouthLgtMoney:
                    return new SouthLgtMoney();
                case DataAnalysis.SouthLgtCumulative:
                    return new SouthLgtCumulative();
                // The southbound net-today chart uses the fund-revision implementation, with no
                // switch check like the one used for the northbound chart.
                case DataAnalysis.SouthLgtNetToday:
                    return new SouthFundRevisonToday();
                case DataAnalysis.CelebrityEarning:
                    return new CelebrityEarning();
                case DataAnalysis.FinanceData:
                    return new FinanceData();
                // Any enum value that is not listed, including a cast integer, throws an
                // ArgumentException with no message.
                default:
                    throw new ArgumentException();
            }
        }
    }
}
