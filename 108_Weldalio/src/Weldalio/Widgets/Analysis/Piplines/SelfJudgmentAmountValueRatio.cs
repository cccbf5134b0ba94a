/*
 * Rescales every amount series in an aggregated reply to one shared Chinese magnitude unit before
 * the rest of the pipeline runs. PipeAsync first scans all single and multi date-keyed series for
 * the largest absolute value. GetEstimate then turns that magnitude into a ValueUnit, every value
 * is divided by its Ratio, and next is awaited.
 */
using Weldalio.Core;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Charting;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// 自己判定金额值的比例
    /// </summary>
    [System.Obsolete]
    public class SelfJudgmentAmountValueRatio : Pipeline
    {
        public ContinuousAxis AxisY { get; set; }

        public SelfJudgmentAmountValueRatio(ContinuousAxis axisY)
        {
            AxisY = axisY;
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            //循环每个序列，并调整每个序列的数据
            AggrateReplyData reply = context.Data as AggrateReplyData;
            // Starting at double.MinValue means that with no values at all, GetEstimate receives a
            // negative number and returns ratio 1, so the data is left unchanged.
            var max = double.MinValue;
            foreach (var item in reply.TotalData)
            {
                if (item.Value is SingleReplyData<System.DateTime> singleHistory)
                {
                    var values = singleHistory.Data.Values;
                    if (values.Count == 0) continue;
                    // Both ends are taken as absolute values, so a large negative amount sets the
                    // scale as much as a large positive one.
                    var m = System.Math.Abs(values.Min());
                    m = System.Math.Max(m, System.Math.Abs(values.Max()));
                    max = System.Math.Max(max, m);
                }
                if (item.Value is MultiReplyData<System.DateTime> multiHistory)
                {
                    var values = multiHistory.Data.SelectMany(it => it.Value.Values);
                    if (!values.Any()) continue;
                    var m = System.Math.Abs(values.Min());
                    m = System.Math.Max(m, System.Math.Abs(values.Max()));
                    max = System.Math.Max(max, m);
                }
            }
            var unit = GetEstimate(max);
            foreach (var item in reply.TotalData)
            {
                if (item.Value is SingleReplyData<System.DateTime> singleHistory)
                {
                    // The dictionary is replaced by a new one; with ratio 1e4, a value of 50000
                    // becomes 5.
                    singleHistory.Data = singleHistory.Data.ToDictionary(it => it.Key, it => it.Value / unit.Ratio);
                }
                if (item.Value is MultiReplyData<System.DateTime> multiHistory)
                {
                    multiHistory.Data = multiHistory.Data.ToDictionary(it => it.Key, it => it.Value.ToDictionary(a => a.Key, b => b.Value / unit.Ratio));
                }
            }
            await next(context);
        }

        private ValueUnit GetEstimate(double value)
        {
            var unit = new ValueUnit();
            // Values within 1e-6 of zero keep the default empty unit and ratio 1.
            if (value > -1e-6 && value < 1e-6) return unit;
            var a = value / 1e8;
            if (a > 1)
            {
                // Above 1e12 the quotient is estimated again and 亿 is appended; for 3e12, a is
                // 3e4, the inner call gives 万 with 1e4, and the result is 万亿 with ratio 1e12.
                if (a > 10000)
                {
                    unit = GetEstimate(a);
                }
                unit.Unit += "亿";
                unit.Ratio *= 1e8;
                return unit;
            }
            a = value / 1e4;
            // The comparison is strict, so exactly 1e8 yields 万 with ratio 1e4, and exactly 1e4
            // keeps ratio 1.
            if (a > 1)
            {
                unit.Unit += "万";
                unit.Ratio *= 1e4;
            }
            return unit;
        }

        public override void Clear()
        {
        }
    }

    public class ValueUnit
    {
        public string Unit { get; set; } = string.Empty;
        public double Ratio { get; set; } = 1;
    }
}
