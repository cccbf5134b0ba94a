/*
 * Keeps one shared factory with fixed sets of indicator keys for trend and candle charts, plus two
 * static helpers that register chart functions with an IChartRegisterable. InitCandleMenuItems
 * registers function controls and builds the context menu from the same list, so both follow the
 * list's order.
 */
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Common
{
    /// <summary>
    /// Holds indicator presets and builds component lists and context menus for chart groups; the
    /// component and menu getters (ChartGroupFactory.Components.cs) read the embedded page
    /// configuration through FuncComponentConfigManager.
    /// </summary>
    public partial class ChartGroupFactory
    {
        /// <summary>
        /// Created when the type is first used; GetIntance returns this same object every time.
        /// </summary>
        static ChartGroupFactory chartGroupFactory = new ChartGroupFactory();
        public static ChartGroupFactory GetIntance()
        {
            return chartGroupFactory;
        }

        /// <summary>
        /// Passes each function in FunctionList to RegisterFunction in enumeration order; an empty
        /// list registers nothing.
        /// </summary>
        public static void RegisterFunctionByComponentType(IChartRegisterable chartRegisterable, ChartFamily chartFamily, IEnumerable<IChartFunction> FunctionList)
        {
            foreach (var cmpType in FunctionList)
            {
                chartRegisterable.RegisterFunction(cmpType);
            }
        }


        /// <summary>
        /// Every control in MenuItemList is added to the new menu in list order; controls that also
        /// implement IChartFunction are registered with chartGroup just before they are added.
        /// </summary>
        public static ContextMenu InitCandleMenuItems(IChartRegisterable chartGroup, List<Control> MenuItemList)
        {

            ContextMenu menu = new ContextMenu();

            foreach (Control control in MenuItemList)
            {
                var funConponent = control as IChartFunction;

                if (funConponent != null)
                {
                    chartGroup.RegisterFunction(funConponent);
                }

                menu.Items.Add(control);
            }

            return menu;
        }


        #region Mini Trend Data templates
        //搭配 MiniTrendIndicator 一起使用
        public HashSet<string> MiniCandleIndicator => new HashSet<string>() { Sdk.indictorskeys.CandlePack, Sdk.indictorskeys.candle_volume_pack, Sdk.indictorskeys.CandleMaPack };


        /// <summary>
        /// Like MiniCandleIndicator, this property builds a new set on every read, so a caller can
        /// change the result without affecting later reads.
        /// </summary>
        public HashSet<string> MiniTrendIndicator => new HashSet<string>() { Sdk.indictorskeys.TrendAndMaPack, Sdk.indictorskeys.VolumePack };


        /// <summary>
        /// The readonly field fixes only the reference; the set itself is shared by everyone using
        /// the factory instance and its contents can still be changed.
        /// </summary>
        public readonly HashSet<string> Trendindicators = new HashSet<string>() {
            Sdk.indictorskeys.TrendAndMaPack, Sdk.indictorskeys.VolumePack,
            Sdk.indictorskeys.Trend9ZhuanPack, Sdk.indictorskeys.TrendAiTopBottom, Sdk.indictorskeys.YestodayVolumePack,
            Sdk.indictorskeys.VolumeRatioPack, Sdk.indictorskeys.MacdPack, Sdk.indictorskeys.KdjPack, Sdk.indictorskeys.RsiPack,
            Sdk.indictorskeys.BollfsPack, Sdk.indictorskeys.SaleStrengthPack
        };

        /// <summary>
        /// Candle counterpart of Trendindicators, shared and mutable in the same way; use it for
        /// membership tests, since HashSet does not guarantee enumeration order.
        /// </summary>
        public readonly HashSet<string> Candleindicators = new HashSet<string>() {
            Sdk.indictorskeys.CandlePack, Sdk.indictorskeys.CandleBollPack, Sdk.indictorskeys.CandleMaPack,
            Sdk.indictorskeys.Candle9ZhuanPack, Sdk.indictorskeys.candle_volume_pack, Sdk.indictorskeys.candle_amount_pack,
            Sdk.indictorskeys.CandleMacdPack, Sdk.indictorskeys.CandleKdjPack, Sdk.indictorskeys.CandleMacdPack,
            Sdk.indictorskeys.CandleWuXianPuPack, Sdk.indictorskeys.CandleBbiPack, Sdk.indictorskeys.CandleDkxPack, Sdk.indictorskeys.CandleExpmaPack, Sdk.indictorskeys.CandleEnePack, Sdk.indictorskeys.CandleRsiPack,
            Sdk.indictorskeys.CandleBollMelviNexPack, Sdk.indictorskeys.CandleWrPack,
            Sdk.indictorskeys.CandleCciPack
            };

        #endregion
    }
}
