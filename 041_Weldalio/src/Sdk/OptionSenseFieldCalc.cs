/*
 * Wraps native option-calculation exports from option_calc_sdk.dll. Each wrapper passes its inputs
 * by ref, checks the returned error code and gives NaN or null for anything other than Ok.
 * CalcHistoryVolatilityAsync requests daily candles for a security, collects their previous closes
 * and hands them to the native volatility call. GetOptCalcField maps a quote field onto the native
 * field enum, and GetOptFieldValue reads the matching member from a full result, so a caller can
 * compute everything once and then pick single fields.
 */
using Jalsavan.Sdk;
using System;
using System.Runtime.InteropServices;
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public static class OptionSenseFieldCalc
    {

        /// <summary>
        /// NaN, not 0, marks failure, so a failed result cannot pass for a real zero value.
        /// </summary>
        public static double CalcSensitive(OptCalcModule mode, OptCalcField field, OptionData optionData)
        {
            double sensitiveField = 0;
            OptCalcErrorCode errorCode = OptionSenseFieldCalcDllImport.CalcSingleSensitive(mode, field, ref optionData, ref sensitiveField);
            if (errorCode == OptCalcErrorCode.Ok)
            {
                return sensitiveField;
            }
            return double.NaN;
        }

        /// <summary>
        /// The nullable return lets callers tell a failed native call (null) from a filled
        /// parameter set.
        /// </summary>
        public static SensitiveParameter? CalcSensitiveAll(OptCalcModule mode, OptionData optionData)
        {
            SensitiveParameter sensitiveParameter = new SensitiveParameter();
            OptCalcErrorCode errorCode = OptionSenseFieldCalcDllImport.CalcAllSensitive(mode, ref optionData, ref sensitiveParameter);
            if (errorCode == OptCalcErrorCode.Ok)
            {
                return sensitiveParameter;
            }
            return null;
        }

        /// <summary>
        /// The native side gets the element count apart from the array, so hisCloseSize must
        /// describe how many entries of hisCloseArray to use.
        /// </summary>
        public static double CalcHistoryVolatility(double[] hisCloseArray, int hisCloseSize)
        {
            double historyVolatility = 0;
            OptCalcErrorCode errorCode = OptionSenseFieldCalcDllImport.CalcHistoryVolatility(hisCloseArray, hisCloseSize, ref historyVolatility);
            if (errorCode == OptCalcErrorCode.Ok)
            {
                return historyVolatility;
            }
            return double.NaN;
        }

        /// <summary>
        /// endTime is passed unchanged to RequestCandleV2, with a default of "0". Prices are
        /// requested without adjustment (RightStatus.None).
        /// </summary>
        public static async Task<double> CalcHistoryVolatilityAsync(Security security, string endTime="0")
        {
            double volatility = Double.NaN;
            
            //获取最近20—50个交易日的每日昨收价
            CandleReplyDataV2 hisData = new CandleReplyDataV2(await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 29, endTime,new List<QuoteField>(){QuoteFields.prev_close}, new RightArgs(){Status = RightStatus.None}), Periods.day, null);
            List<double> closeList=new List<double>();
            // Closes are collected only when exactly 30 daily rows come back. Otherwise closeList
            // stays empty and the result stays NaN.
            if (hisData.data.Count == 30)
            {
                for (int i = 0; i < hisData.data.Count; i++)
                {
                    if (hisData.data[i].TryGetValue(QuoteFields.prev_close, out FieldValue preclose))
                    {
                        closeList.Add(preclose.ValueAsDouble());

                    }
                    else
                    {
                        // A row without prev_close adds NaN, which keeps the list one entry per
                        // row.
                        closeList.Add(Double.NaN);
                    }
                }
            }

            // closeList holds either 0 or 30 entries, so this 20–50 range check passes only in the
            // 30-entry case, which matches the size of 30 that is passed.
            if (closeList.Count>=20&&closeList.Count<=50)
            {
                volatility = CalcHistoryVolatility(closeList.ToArray(),30);
            }
            return volatility;
        }

        /// <summary>
        /// Case guards compare FieldIDs, because the quote fields are not constants. Any field not
        /// listed maps to ImpliedVolatility.
        /// </summary>
        public static OptCalcField GetOptCalcField(Field field)
        {
            switch (field.FieldID)
            {
                case var _ when field.FieldID == QuoteFields.theory_price.FieldID:
                    return OptCalcField.TheoryPrice;
                case var _ when field.FieldID == QuoteFields.implied_volatility.FieldID:
                    return OptCalcField.ImpliedVolatility;
                case var _ when field.FieldID == QuoteFields.delta.FieldID:
                    return OptCalcField.Delta;
                case var _ when field.FieldID == QuoteFields.gamma.FieldID:
                    return OptCalcField.Gamma;
                case var _ when field.FieldID == QuoteFields.vega.FieldID:
                    return OptCalcField.Vega;
                case var _ when field.FieldID == QuoteFields.theta.FieldID:
                    return OptCalcField.Theta;
                case var _ when field.FieldID == QuoteFields.rho.FieldID:
                    return OptCalcField.Rho;
                case var _ when field.FieldID == QuoteFields.real_lever_ratio.FieldID:
                    return OptCalcField.Rlvra;
                default:
                    return OptCalcField.ImpliedVolatility;
            }
        }

        /// <summary>
        /// OCF_ERROR_CODE and any unlisted enum value fall through to NaN.
        /// </summary>
        public static double GetOptFieldValue(SensitiveParameter parameter, OptCalcField field)
        {
            switch (field)
            {
                case OptCalcField.OCF_ERROR_CODE:
                    break;
                case OptCalcField.TheoryPrice:
                    return parameter.TheoryPrice;
                case OptCalcField.ImpliedVolatility:
                    return parameter.ImpliedVolatility;
                case OptCalcField.Delta:
                    return parameter.Delta;
                case OptCalcField.Gamma:
                    return parameter.Gamma;
                case OptCalcField.Vega:
                    return parameter.Vega;
                case OptCalcField.Theta:
                    return parameter.Theta;
                case OptCalcField.Rho:
                    return parameter.Rho;
                case OptCalcField.Rlvra:
                    return parameter.RealRatio;
            }
            return double.NaN;
        }
    }

    /// <summary>
    /// P/Invoke declarations using the Cdecl convention. Entry point names and parameter layouts
    /// must match the DLL exports exactly.
    /// </summary>
    public class OptionSenseFieldCalcDllImport
    {
        private const string ScriptDllName = "option_calc_sdk.dll";

        #region private dll import

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern OptCalcErrorCode CalcSingleSensitive(OptCalcModule calc_mode, OptCalcField calc_field,
            ref OptionData option_data, ref double sensitive_field_ret);

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern OptCalcErrorCode CalcAllSensitive(OptCalcModule calc_mode, ref OptionData option_data,
            ref SensitiveParameter sensitive_parameter);

        #endregion

        #region 历史波动率

        [DllImport(ScriptDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern OptCalcErrorCode CalcHistoryVolatility(double[] his_close, int his_close_size, ref double history_volatility);

        #endregion
    }

}
