using System;
using System.Collections.Generic;
using DataProtocolHandlers;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public class CodeListItem
    {
        public CodeListItem(string market_string, string code, string name, string code_display)
        {
            market_str = market_string;
            this.code = code;
            this.name = name;
            this.code_display = code_display;
            // The "UNKN" market is not parsed; it gets a fixed display label and skips the
            // option-name trimming.
            if (market_string == "UNKN")
            {
                market_display = "未知";
                return;
            }
            Market market = Market.Parse(market_string);
            if (!(market.Info is null))
                market_display = market.Info.ShortPrompt.Zh_Cn;
            // Option names may carry extra text after '|'; only the part before the first '|' is
            // kept, and only when that part is non-empty.
            if (market.IsOption())
            {
                var split_name = name.Split('|');
                if (split_name.Length > 1 && split_name[0].Length > 0)
                {
                    this.name = split_name[0];
                }
            }
        }

        public CodeListItem(string market, string code, string name, string code_display, string market_display)
        {
            this.market_str = market;
            this.code = code;
            this.name = name;
            this.code_display = code_display;
            this.market_display = market_display;
        }

        public override bool Equals(object obj)
        {
            var other = obj as CodeListItem;
            if (other == null)
                return false;

            // Equality is by market and code only; name and display fields are ignored, so
            // duplicates with different names collapse in sets. Use TotallyEquals to compare every
            // display field.
            return this.market_str.Equals(other.market_str) && this.code.Equals(other.code);
        }

        public override int GetHashCode()
        {
            // Hashes market_str with code, the fields Equals compares.
            return (this.market_str + this.code).GetHashCode();
        }

        public bool TotallyEquals(object obj)
        {
            var other = obj as CodeListItem;
            if (other == null)
                return false;

            // Throws NullReferenceException if this item's name or code_display is null;
            // market_display stays null when the market has no Info.
            return this.market_str.Equals(other.market_str) && this.code.Equals(other.code) && this.name.Equals(other.name) && string.Equals(this.market_display, other.market_display) && this.code_display.Equals(other.code_display);
        }

        public string market_str { get; private set; }
        public string market => market_str;
        public string code { get; private set; }
        public string name { get; private set; }
        public string market_display { get; private set; }
        public string code_display { get; set; }
        public DateTime UpdateTime { get; set; }
        public string SpecialTag { get; set; }
    }
}
