/*
 * Recolours one line series according to the sign of the latest value in a given pack's reply. The
 * constructor fixes the series and the pack and rejects nulls. PipeAsync finds the pack's reply in
 * the aggregated data and copies its values under the reply's read lock. If there is at least one
 * value, it registers a replot action that picks a rise, fall or unchanged brush from that value.
 * The action also sets a fading gradient fill. The rest of the pipeline is awaited on every path.
 */
using GalvoLin;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin.Abstractions;
using Weldalio.UI;

using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;


/// <summary>
/// 左侧小图点亮用
/// 点亮时，修改缓存的颜色
/// </summary>
namespace Weldalio.Widgets.Analysis.Piplines
{
    public class ModifyColor : Pipeline
    {
        public ModifyColor(LineSeriesVisual seriesLine, SeriesPackBase pack)
        {
            // Both dependencies are required up front, so PipeAsync never has to check them.
            this.SeriesLine = seriesLine ?? throw new ArgumentNullException();
            this.Pack = pack ?? throw new ArgumentNullException();
        }
        private readonly LineSeriesVisual SeriesLine;
        private readonly SeriesPackBase Pack;

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if (context.Data.TryGetDataFromAggrate(Pack, out SingleReplyData<DateTime> data))
            {
                List<double> vs = null;
                // Values are copied while the read lock is held, so writers that use the same lock
                // cannot change the data during the copy; the list is then used without the lock.
                data.SyncRoot.EnterReadLock();
                try
                {
                    vs = data.Data.Select(it => it.Value).ToList();
                }
                finally
                {
                    data.SyncRoot.ExitReadLock();
                }
                // With no values, no colour change is registered and the pipeline just continues.
                if (vs.Count == 0)
                {
                    await next(context);
                    return;
                }
                var valsDouble = vs.LastOrDefault();

                // The colour logic is handed to OnReplot with the value and the series as
                // arguments, rather than being applied here.
                context.OnReplot(new Action<double, LineSeriesVisual>((l, ll) =>
                {
                    // 根据值修改颜色
                    var BrushKey = l > 0 ? BrushKeys.DataRise : l < 0 ? BrushKeys.DataFall: BrushKeys.DataUnchanged;
                    // The colour is obtained by turning the pen's brush into a string and parsing
                    // it back. This relies on the brush's string form being a colour, as it is for
                    // a solid colour brush.
                    Color color = (Color)ColorConverter.ConvertFromString(Pens.MakePen(BrushKey).Brush.ToString());
                    ll.BrushKey = BrushKey;
                    // Vertical gradient from the brush colour at alpha 30 at the top to fully
                    // transparent at the bottom. For a rising value the fill is the rise colour at
                    // 30/255 opacity fading to nothing.
                    ll.FillBrush = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection {
                            new GradientStop{ Offset = 0 , Color = Color.FromArgb(30,color.R,color.G,color.B)},
                            new GradientStop { Offset = 1 , Color = Color.FromArgb(0,color.R,color.G,color.B) }
                            }
                    };
                }), valsDouble, SeriesLine);
            }
            

            

            // The next step always runs, whether or not a colour change was registered.
            await next(context);
        }

        public override void Clear()
        {
        }
    }

}
