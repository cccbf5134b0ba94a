/*
 * Models one price level of orders as read from JSON: side, price text, per-order quantities and
 * totals. PriceDelegate derives one DelegateData row per entry of OrderAmounts, priced at the
 * level, on the first Delegates read. It parses Price from PriceFormatted on first read and caches
 * it until the text changes. BrushInfo holds the default colors for main and large buy and sell
 * bars.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    internal class BrushInfo
    {
        public IndicatorLineInfo MainBuy { get; set; } = new IndicatorLineInfo() {
            ColorIndex = BrushKeys.Red4,
            Opacity = 1.0,
            LineWidth = 1.0
        };
        public IndicatorLineInfo MainSell { get; set; } = new IndicatorLineInfo() {
            ColorIndex = BrushKeys.Green4,
            Opacity = 1.0,
            LineWidth = 1.0
        };
        public IndicatorLineInfo BigBuy { get; set; } = new IndicatorLineInfo() {
            ColorIndex = BrushKeys.Red6,
            Opacity = 1.0,
            LineWidth = 1.0
        };
        public IndicatorLineInfo BigSell { get; set; } = new IndicatorLineInfo() {
            ColorIndex = BrushKeys.Green6,
            Opacity = 1.0,
            LineWidth = 1.0
        };
    }

    public class DelegateData
    {
        public int Amount { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// For example, 200 at 10.5 gives 2100.
        /// </summary>
        public double TotalMoney => Amount * Price;
        public OrderDirection Direction { get; set; }
    }

    public class PriceDelegate : ICloneable
    {
        [JsonPropertyName("orderside")]
        public OrderDirection Direction { get; set; }

        [JsonPropertyName("ordersque")]
        public List<int> OrderAmounts { get; set; } = new List<int>();

        /// <summary>
        /// Built once on the first Delegates read; later changes to OrderAmounts don't rebuild it.
        /// </summary>
        List<DelegateData> _delegates;
        public List<DelegateData> Delegates {
            get {
                if (_delegates == null)
                    Reset ();
                return _delegates;
            }
        }

        [JsonPropertyName("total_quantity")]
        public int TotalAmountV2 { get; set; }
        int? _totalAmount;

        void Reset()
        {
            _delegates = new List<DelegateData> ();
            _totalAmount = 0;
            foreach (var lot in OrderAmounts) {
                _delegates.Add (new DelegateData () {
                    Amount = lot,
                    Price = Price,
                    Direction = Direction,
                });
                _totalAmount += lot;
            }
        }

        /// <summary>
        /// The copy is shallow, so OrderAmounts and any built Delegates list are shared with the
        /// original.
        /// </summary>
        public object Clone ()
        {
            return MemberwiseClone ();
        }

        [JsonPropertyName("price")]
        public string PriceFormatted {
            get => _priceFormatted;
            set {
                _priceFormatted = value;
                // Clears the cached number so the next Price read parses the new text.
                this._price = null;
            }
        }
        string _priceFormatted;
        double? _price;
        public double Price {
            get {
                if (!_price.HasValue) {
                    _price = Convert.ToDouble (PriceFormatted);
                }
                return _price ?? double.MinValue;
            }
        }

        [JsonPropertyName("total_large_quantity")]
        public int BiggerThanV2 { get; set; }
        public int BiggerThan { get; set; }

        public Field Field { get; set; }
    }
}
