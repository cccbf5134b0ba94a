/*
 * Display model for one row of the security list. It holds formatted text and brush resource keys
 * for name, code, latest price, change percentage and one configurable extra field. UpdateData
 * fills these from a field-to-value dictionary, and ShowOutOfDateSecurity fills them with
 * placeholders. Neither method raises PropertyChanged for these fields; they redraw the view
 * through UIUpdateAction, which Refresh invokes with true. Equality and hash code depend only on
 * Security.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Widgets.FutureSecurityList
{
    // 证券列表Item的数据模型
    public class ItemViewModel : INotifyPropertyChanged, IEquatable<ItemViewModel>
    {
        /// <summary>
        /// Set by the list view model once data or placeholders were applied; cleared when the row
        /// leaves the visible range, so the row is requested again.
        /// </summary>
        public bool IsVMLoaded = false;

        /// <summary>
        /// Filled only while the rise_down_flag setting is on and a latest value arrives; otherwise
        /// they keep their last values.
        /// </summary>
        public double Upperlim;
        public double Lowerlim;

        /// <summary>
        /// Mutable: the list view model reassigns it when a slot is reused for another security,
        /// which also changes what Equals and GetHashCode return.
        /// </summary>
        public Security? Security {  get; set; }
        public string Name = string.Empty;
        public string Code = string.Empty;
        public string Latest = string.Empty;
        public string RisePercentage = string.Empty;
        public string DiyField = string.Empty;

       
        /// <summary>
        /// Brush resource keys, one for each text field, chosen by the colour converters.
        /// </summary>
        public string NameForegroundKey= string.Empty;
        public string CodeForegroundKey = string.Empty;
        public string LatestForegroundKey = string.Empty;
        public string RisePercentageForegroundKey = string.Empty;
        public string DiyFieldForegroundKey = string.Empty;


        /// <summary>
        /// Redraw callback attached by the view; when it is null, Refresh redraws nothing.
        /// </summary>
        public Action<bool> UIUpdateAction;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ItemViewModel(Security item)
        {
           Security = item;
        }

        public override bool Equals(object obj) => Equals(obj as ItemViewModel);

        /// <summary>
        /// Two rows are equal when their Security values compare equal with ==, whatever their
        /// displayed data.
        /// </summary>
        public bool Equals(ItemViewModel other) =>
            other != null && Security == other.Security;

        public override int GetHashCode() => HashCode.Combine(Security);

        /// <summary>
        /// Copies every displayed value plus Security and IsVMLoaded, but not UIUpdateAction or
        /// PropertyChanged handlers, so the target keeps its own view binding. Null leaves the
        /// target unchanged, and no redraw happens here.
        /// </summary>
        public void CopyDataFrom(ItemViewModel other)
        {

            if (other == null) 
            { 
                return;
            }

            Security = other.Security;
            Name = other.Name;
            Code = other.Code;
            Latest = other.Latest;
            RisePercentage = other.RisePercentage;
            DiyField = other.DiyField;
            NameForegroundKey = other.NameForegroundKey;
            CodeForegroundKey = other.CodeForegroundKey;
            LatestForegroundKey = other.LatestForegroundKey;
            RisePercentageForegroundKey = other.RisePercentageForegroundKey;
            DiyFieldForegroundKey = other.DiyFieldForegroundKey; 
            IsVMLoaded = other.IsVMLoaded;

            Upperlim = other.Upperlim;
            Lowerlim = other.Lowerlim; 
        }

        public void Refresh()
        {
            UIUpdateAction?.Invoke(true);
        }

        /// <summary>
        /// Shows placeholders for a security missing from a snapshot reply. As an async void
        /// method, it lets the caller continue before the DIY arbitrage lookups finish.
        /// </summary>
        public async void ShowOutOfDateSecurity()
        {
            if (MarketTypeExtension.IsDiyArbitrageMarket(Security.Market))
            {
                var contract = await DiyArbitrageContractManager.GetDiyArbitrageContract(Security);
                Name = contract.Name;
                // This key is overwritten further down by GetSelfStockBrushColorKey, so the later
                // value is the one displayed.
                NameForegroundKey = BrushKeys.SecurityName;

                Code = await DiyArbitrageContractManager.GetInFixShowTip(Security);
            }
            else
            {
                // Without data only the code is known; the name shows the bad-value marker.
                Code = Security.Code.ToString();
                Name = ChartHelpers.BadValue;
            }

            Latest = ChartHelpers.BadValue;
            RisePercentage = ChartHelpers.BadValue;
            LatestForegroundKey = BrushKeys.C2;
            RisePercentageForegroundKey = BrushKeys.C2;

            DiyField = ChartHelpers.BadValue;
            DiyFieldForegroundKey = BrushKeys.C2;

            NameForegroundKey = Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(Security);
            CodeForegroundKey = FieldColorKeyCoverter.get_single_brush(FieldValueColor.SecurityFullCode);

            Refresh();
        }

        /// <summary>
        /// Updates only the fields present in dic, leaves the rest as they were, then redraws. A
        /// snapshot (is_push false) always recomputes name and code colours, while a push
        /// recomputes them only while either one is still empty. A null dic changes nothing.
        /// </summary>
        public async void UpdateData(Dictionary<Field, object> dic, bool is_push, Field addfield)
        {
            if (dic == null)
            {
                return;
            }

            if (false == is_push || String.IsNullOrEmpty(NameForegroundKey) || String.IsNullOrEmpty(CodeForegroundKey))
            {
                NameForegroundKey = FieldColorKeyCoverter.Convert(Security, QuoteFields.security_name, dic, FieldValueColor.SecurityName);
                CodeForegroundKey = FieldColorKeyCoverter.Convert(Security, QuoteFields.full_code, dic, FieldValueColor.SecurityFullCode);
            }
            
            if (dic.ContainsKey(QuoteFields.security_name))
            {
                if(MarketTypeExtension.IsDiyArbitrageMarket(Security.Market))
                {
                    var contract = await DiyArbitrageContractManager.GetDiyArbitrageContract(Security);
                    Name = contract.Name;
                }
                else
                {
                    var name = FieldTextConverter.Convert(Security, QuoteFields.security_name, dic, FieldValueFormat.Default);
                    this.Name = name;
                }
            }

            if (dic.ContainsKey(QuoteFields.full_code))
            {
                // Captures the security before the await; if the slot was reused for another
                // security in the meantime, the code computed for the old one is dropped.
                var codeSecurity = Security;
                string code;
                if (MarketTypeExtension.IsOption(Security.Market) || SecurityExtension.IsOtcFund(Security))
                {
                    code = await StockNameCache.instance.AsyncGetOptionCodeByKey(Security);
                }
                else if (MarketTypeExtension.IsDiyArbitrageMarket(Security.Market))
                {
                    code = await DiyArbitrageContractManager.GetInFixShowTip(Security);
                }
                else
                {
                    code = FieldTextConverter.Convert(Security, QuoteFields.full_code, Security.Code.ToString(), FieldValueFormat.Default, dic);
                }
                if (codeSecurity == Security)
                    Code = code;
            }
            
            if (dic.ContainsKey(QuoteFields.original_code))
            {
                // For arbitrage markets the raw code replaces Code even when it is empty; for
                // options only a non-empty value does.
                if (MarketTypeExtension.IsArbitrageMarket(Security.Market) || MarketTypeExtension.IsOption(Security.Market))
                {
                    var code = dic[QuoteFields.original_code].ValueAsString();
                    if ((!String.IsNullOrEmpty(code) && MarketTypeExtension.IsOption(Security.Market)) || MarketTypeExtension.IsArbitrageMarket(Security.Market))
                    {
                        Code = code;
                    }
                }
            }

            if (dic.ContainsKey(QuoteFields.latest))
            {
                LatestForegroundKey = FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, dic, FieldValueColor.RealtimeLatest);
                Latest = FieldTextConverter.Convert(Security, QuoteFields.latest, dic, FieldValueFormat.Realtime_BothLatest_V2);
                // Limits are read only when a latest value is present and the same setting that
                // makes the list request them is on.
                if(personal_center.instance.GetValue("quotation_set/flag/rise_down_flag") == "true")
                {
                    Upperlim = dic.get_value(QuoteFields.upperlim);
                    Lowerlim = dic.get_value(QuoteFields.lowerlim);
                }
            }

            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                string percentageKey = FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.LatestChg);
                RisePercentageForegroundKey = percentageKey;
                RisePercentage = FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueFormat.ContractChgperAndArrow_V2);
            }

            if (dic.ContainsKey(addfield))
            {
                // When the field has no entry in TextMap or ColorMap, the default format and basic
                // colour apply.
                if (addfield != QuoteFields.zero)
                {
                    FieldValueFormat fieldValueFormat = FieldValueFormat.Default;
                    FieldValueColor fieldValueColor = FieldValueColor.Basic;
                    if (Weldalio.Sdk.FieldConvertors.TextMap.TryGetValue(addfield, out var v) )
                    {
                        fieldValueFormat = v;
                    }
                    if (Weldalio.Sdk.FieldConvertors.ColorMap.TryGetValue(addfield, out var c))
                    {
                        fieldValueColor = c;
                    }

                    DiyFieldForegroundKey = FieldColorKeyCoverter.Convert(Security, addfield, dic, fieldValueColor);
                    DiyField = FieldTextConverter.Convert(Security, addfield, dic, fieldValueFormat);
                }
            }

            // A single redraw after all fields; because of the awaits above, it may run on a later
            // continuation than the caller's.
            Refresh();
        }
    }
}
