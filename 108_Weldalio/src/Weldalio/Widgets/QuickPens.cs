/*
 * Serves named chart pens: each static getter asks Weldalio.UI.Theme.SpecifiedResourceAs<Pen> for
 * one key in ChartModule.ChartSharedResources and returns the result. Nothing is stored here, so
 * every read repeats the lookup. The keys cover price rise and fall, trend and average lines, text
 * highlight, indicator lines (KDJ, BOLL, VR, RSI, wuxianpu), and numbered palette entries used for
 * quote and extra series.
 */
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Holds only static properties, so callers use the type name and never need an instance.
    /// </summary>
    public sealed class QuickPens
    {
        /// <summary>
        /// Rise and fall pens are separate keys, so changing one colour in the resources leaves the
        /// other untouched.
        /// </summary>
        public static Pen DataRise { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Rise"); } }
        public static Pen DataFall { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Fall"); } }
        public static Pen DataRealLine { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.TrendLine"); } }
        /// <summary>
        /// Candle falls use their own key, "Pen.CandleFall", rather than the general "Pen.Fall".
        /// </summary>
        public static Pen DataFallCandle { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.CandleFall"); } }
        /// <summary>
        /// This key follows a different naming pattern from its neighbours, so searches for "Pen."
        /// in the resources will not find it.
        /// </summary>
        public static Pen DataAveLine { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Data.pen.ave_line"); } }
        public static Pen DataWhite { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources,"Pen.TextHighlight"); } }
        /// <summary>
        /// Looked up under a bare key with no "Pen." prefix.
        /// </summary>
        public static Pen ShowCap { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "show_cap_pen"); } }
        //KDJ
        public static Pen kdj_k { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "kdj.pen.k"); } }
        public static Pen kdj_d { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "kdj.pen.d"); } }
        public static Pen kdj_j { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "kdj.pen.j"); } }
        //BOLL
        public static Pen boll_mid { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "boll.pen.mid"); } }
        public static Pen boll_upper { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "boll.pen.upper"); } }
        public static Pen boll_lower { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "boll.pen.lower"); } }
        //COLUME AVE
        public static Pen column_ave { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "pen.main_colume_ave"); } }
        //VR
        public static Pen vr { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "vr.pen.vr"); } }
        public static Pen vr_a { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "vr.pen.a"); } }
        //RSI
        public static Pen rsi_lower { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "rsi.pen.lower"); } }
        public static Pen rsi_upper { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "rsi.pen.upper"); } }
        public static Pen rsi_mid { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "rsi.pen.mid"); } }
        //WUXIANPU
        public static Pen wuxianpu_y1line { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "wuxianpu.pen.y1line"); } }
        public static Pen wuxianpu_y2line { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "wuxianpu.pen.y2line"); } }
        public static Pen wuxianpu_y3line { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "wuxianpu.pen.y3line"); } }
        public static Pen wuxianpu_y4line { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "wuxianpu.pen.y4line"); } }
        public static Pen wuxianpu_y5line { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "wuxianpu.pen.y5line"); } }
        /// <summary>
        /// Quote pens take palette entries out of numeric order: Quote_1 to Quote_4 read indexes
        /// 15, 12, 9 and 17.
        /// </summary>
        public static Pen Quote_1 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.15"); } }
        public static Pen Quote_2 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.12"); } }
        public static Pen Quote_3 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.9"); } }
        public static Pen Quote_4 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.17"); } }
        /// <summary>
        /// Extra pens read palette indexes 14, 6, 16 and 17; Extra_4 uses the same key as Quote_4,
        /// so both return the resource stored under "Pen.Pallete.17".
        /// </summary>
        public static Pen Extra_1 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.14"); } }
        public static Pen Extra_2 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.6"); } }
        public static Pen Extra_3 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.16"); } }
        public static Pen Extra_4 { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Pallete.17"); } }
        /// <summary>
        /// Another bare key without the "Pen." prefix.
        /// </summary>
        public static Pen BlurryBorder { get { return Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "BlurryBorder"); } }
    }
}
