/*
 * Holds one box of a futures chain diagram: a fixed canvas position, plus the display name, latest
 * price, signed percent change and a brush key that picks the box's colour. The static constants
 * are layout sizes in canvas units that the diagram classes combine into box positions.
 * SetFuturesChain fills the given boxes from a quote map keyed by security code. It also finds
 * each box's Security in the list by case-insensitive code and flags the box whose simplified code
 * matches the selected security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.LayoutManager;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class FuturesChain
    {
        /// <summary>
        /// Width of a two-column contract box; StockIndex adds it to the 50-unit gap to place its
        /// right column 210 units past the middle one.
        /// </summary>
        public static readonly double RectangleWidth = 160;

        public static readonly double SmallerRectangleWidth = 140;

        public static readonly double TwoElementWidth = 160;

        public static readonly double RectangleHeight = 25;

        public static readonly double BiggerRectangleHeight = 30;

        public static readonly double RectangleGap = 50;

        public static readonly double MarginTop = 10;

        public static readonly double MarginLeft = 10;

        public static readonly double SingleRectangleWidth = 60;

        public static readonly double SmallerSingleRectangleWidth = 40;

        public int FontSize { get; set; } = 12;

        public FuturesChain()
        {
        }

        public FuturesChain(string securityCode)
        {
            SecurityCode = securityCode;
        }

        public string SecurityName { get; set; }

        public string CurrentPrice { get; set; }

        public string Diff { get; set; }

        public string SecurityCode { get; set; }

        public double Top { get; set; }

        public double Left { get; set; }

        public string CurrentColorBrushKey { get; set; }

        public Security CurrentSecurity { get; set; }

        public double Width { get; set; }

        public bool IsCurrentSecurity { get; set; }

        public static void SetFuturesChain(Security security, List<Security> securities, Dictionary<string, Dictionary<Field, object>> data, params FuturesChain[] chainList)
        {
            foreach (var chain in chainList)
            {
                // Codes with no entry in the quote map fall to the else branch and show
                // placeholder dashes.
                if (data.Any(f => f.Key.Equals(chain.SecurityCode, StringComparison.OrdinalIgnoreCase)))
                {
                    chain.CurrentSecurity = securities.FirstOrDefault(f => f.Code.ToString().Equals(chain.SecurityCode, StringComparison.OrdinalIgnoreCase));
                    // Marks the box that stands for the selected security, comparing simplified
                    // codes so contracts that differ only in that detail still match.
                    chain.IsCurrentSecurity = IndustryChain.GetSimplifyCode(security).Equals(IndustryChain.GetSimplifyCode(chain.CurrentSecurity), StringComparison.OrdinalIgnoreCase);
                    var innerdata = data[chain.SecurityCode];
                    var isName = innerdata[QuoteFields.security_name].ToString();
                    var securityName = isName;
                    // That two-character suffix is removed from the name, so the box shows only
                    // the product name.
                    if (securityName.EndsWith("主连"))
                    {
                        securityName = securityName.Substring(0, securityName.Length - 2);
                    }
                    foreach (var item in innerdata)
                    {
                        var currentdif = FieldTextConverter.Convert(FieldDataType.Price, innerdata[QuoteFields.rise_percentage], null);
                        var currentPrice = FieldTextConverter.Convert(chain.CurrentSecurity, QuoteFields.latest, innerdata, FieldValueFormat.DoNotShowLargerNumber);
                        // A price that formats as not-a-number, in either of the two spellings
                        // checked, is shown as "--".
                        if (currentPrice.Equals("NaN", StringComparison.OrdinalIgnoreCase) || currentPrice.Equals("非数字"))
                        {
                            chain.CurrentPrice = "--";
                        }
                        else
                        {
                            chain.CurrentPrice = currentPrice;
                        }
                        // A change that formats as "--" leaves Diff empty rather than showing a
                        // bare percent sign.
                        if (currentdif.Equals("--"))
                        {
                            chain.Diff = "";
                        }
                        else
                        {
                            // Positive values gain an explicit sign: "1.25" becomes "+1.25%",
                            // while "-0.50" stays "-0.50%".
                            chain.Diff = $"{(currentdif.StartsWith("-") ? currentdif : "+" + currentdif)}%";
                        }
                        chain.SecurityName = securityName;
                        // The colour comes from the sign: "-" means fall, anything else (including
                        // an empty Diff) means rise; the two checks below override it to
                        // unchanged.
                        chain.CurrentColorBrushKey = chain.Diff.StartsWith("-") ? BrushKeys.DataFall : BrushKeys.DataRise;
                        // A zero change becomes "+0.00%" after the line above, so this exact text
                        // marks an unchanged quote.
                        if (chain.Diff.Equals("+0.00%"))
                            chain.CurrentColorBrushKey = BrushKeys.DataUnchanged;
                        if(chain.CurrentPrice.Equals("--"))
                            chain.CurrentColorBrushKey = BrushKeys.DataUnchanged;
                    }
                }
                else
                {
                    // Without a quote the box shows an empty name and single-dash price and
                    // change, coloured as a rise.
                    chain.SecurityName = "";
                    chain.CurrentColorBrushKey = BrushKeys.DataRise;
                    chain.Diff = "-";
                    chain.CurrentPrice = "-";
                }
            }
        }
    }
}
