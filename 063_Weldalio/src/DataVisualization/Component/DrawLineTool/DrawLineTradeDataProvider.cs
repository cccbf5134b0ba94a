/*
 * Supplies the drawing tool with per-security trading figures. Price step and trade unit each load
 * variety data, resolve a code and look up its variety info. When no entry matches, they fall back
 * to the market's own settings. Trade times are delegated to TradeTimeServer.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    internal class DrawLineTradeDataProvider : ITradeDataProvider
    {
        public async Task<double> GetPriceStepHandlerAsync(Security security)
        {
            // Awaited before the lookup so VarietyInfos is read only after this initialization
            // finishes.
            await VarietyManager.InitVariety(true, true).ConfigureAwait(false);
            string code = security.Code.ToString();
            // For securities passing IsGood, the code from FutureHelper replaces the raw code
            // before the variety code is derived.
            if (Security.IsGood(security))
            {
                code = await FutureHelper.GetQuamevikOrderCode(security);
            }

            Code_F codeF = new Code_F(code);
            Flight.Base.VarietyInfo varietyInfo;
            if (VarietyManager.VarietyInfos.TryGetValue(codeF.GetVarietyCode(), out varietyInfo))
            {
                return varietyInfo.PriceStep;
            }

            // Fallback from decimal places: 2 digits gives 1/10^2 = 0.01, and zero or negative
            // gives 1.
            var dicimalDigits = security.Market.Info.DecimalDigits;
            if (dicimalDigits<=0)
            {
                return 1;
            }
            else
            {
                return 1.0 / Math.Pow(10, dicimalDigits);
            }
        }

        public async Task<TradeTimeSpanCollection> GetTradeTimeHandlerAsync(Security security)
        {
            return await TradeTimeServer.GetTradeTimeFromQuote(security).ConfigureAwait(false);
        }

        public async Task<double> GetTradeUnitHandlerAsync(Security security)
        {
            await VarietyManager.InitVariety(true, true).ConfigureAwait(false);
            string code = security.Code.ToString();
            if (Security.IsGood(security))
            {
                code = await FutureHelper.GetQuamevikOrderCode(security);
            }

            Code_F codeF = new Code_F(code);
            Flight.Base.VarietyInfo varietyInfo;
            if (VarietyManager.VarietyInfos.TryGetValue(codeF.GetVarietyCode(), out varietyInfo))
            {
                // The cast to int drops any fractional part of TradeUnit, so 2.5 becomes 2.
                return (int)varietyInfo.TradeUnit;
            }

            return security.Market.Info.ShareCountPerUnit;
        }
    }
}
