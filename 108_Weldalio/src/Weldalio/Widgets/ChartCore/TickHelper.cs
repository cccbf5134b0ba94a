/*
 * Static helpers that pick tick positions for chart axes from a render context. They give integer
 * data indices for category and discrete X axes, and raw values for continuous X axes and the Y
 * axis. Discrete ticks follow a chain: a custom tick provider comes first, then month-boundary
 * labels for dates in smart mode, then nice time intervals mapped back to the nearest data index,
 * and otherwise evenly stepped integer indices. Tick counts come from the chart area's size in
 * pixels, and time values are read as Unix milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.ChartCore;

/// <summary>
/// 智能刻度计算辅助类
/// </summary>
internal static class TickHelper
{
    public static IEnumerable<int> GetCategoryIndices(RenderContext context)
    {
        // Example: with 10 labels and a visible X range of 1.3 to 4.2, floor and ceiling give the
        // indices 1 through 5.
        if (context.CategoryLabels.Length == 0 || context.XRange == null) yield break;

        // 智能计算显示范围，只显示可见的部分
        var startIndex = Math.Max(0, (int)Math.Floor(context.XRange.Min));
        var endIndex = Math.Min(context.CategoryLabels.Length - 1, (int)Math.Ceiling(context.XRange.Max));

        // 返回所有在可见范围内的整数索引
        for (var i = startIndex; i <= endIndex; i++) yield return i;
    }

    /// <summary>
    /// 获取离散刻度索引
    /// </summary>
    public static IEnumerable<int> GetDiscreteIndices(RenderContext context, ChartData data, ChartOptions options)
    {
        if (data?.XValues == null || context.XRange == null) yield break;

        if (context.XCoordinateSystem == null) yield break;

        // 自定义刻度提供者优先
        if (options.XAxis.CustomTickProvider != null)
        {
            // Provider values are rounded to the nearest index, and no other rule runs.
            foreach (var value in options.XAxis.CustomTickProvider(context.XRange.Min, context.XRange.Max))
                yield return (int)Math.Round(value);
            yield break;
        }

        // 智能日期格式化 - 仅在智能模式下
        if (options.XAxis.UseSmartDateLabels && options.XAxis.DataType == XAxisDataType.DateTime &&
            data.XValues.Count > 1)
        {
            foreach (var idx in GetSmartDateIndices(context, data, options))
                yield return idx;
            yield break;
        }

        // 如果是时间轴，使用智能计算的时间刻度
        if (options.XAxis.DataType == XAxisDataType.DateTime && data.XValues.Count > 1)
        {
            // 根据图表宽度和时间范围智能计算刻度
            var timeRange = data.XValues[(int)Math.Min(data.XValues.Count - 1, Math.Max(0, Math.Floor(context.XRange.Min)))]; // 开始时间
            // Both indices are clamped to the range from 0 to the last point. The start index
            // uses Floor.
            var endRange =
                data.XValues[(int)Math.Max(0, Math.Min(data.XValues.Count - 1, Math.Ceiling(context.XRange.Max)))]; // 结束时间

            // 智能计算合适的时间间隔
            var ticks = CalculateNiceTimeTicks(timeRange, endRange, context.ChartArea.Width);

            // Each time tick is mapped to its nearest data index by binary search, which needs
            // XValues sorted ascending; indices outside the visible range are dropped.
            foreach (var tick in ticks)
            {
                var idx = FindClosestIndex(data.XValues, tick);
                if (idx >= context.XRange.Min && idx <= context.XRange.Max)
                    yield return idx;
            }
        }
        else
        {
            // 非时间轴，生成整数索引刻度
            var startIdx = Math.Max(0, (int)Math.Floor(context.XRange.Min));
            var endIdx = Math.Min(data.XValues.Count - 1, (int)Math.Ceiling(context.XRange.Max));

            // Nothing is yielded when the visible window lies wholly past the data.
            if (startIdx > endIdx) yield break;

            // 计算合理的刻度数量
            var maxLabels = Math.Min(12, Math.Max(3, (int)(context.ChartArea.Width / 80))); // 每80像素一个刻度

            // 智能计算步长
            var step = options.XAxis.FixedStep ?? CalculateNiceIntegerStep((endIdx - startIdx) / (double)(maxLabels - 1));

            // 对齐到合理的起始点
            var alignedStart = Math.Ceiling(startIdx / step) * step; // 对齐到步长倍数

            // Example: width 800 gives 10 labels; with indices 3 to 50, the raw step 47/9 ≈ 5.2
            // becomes 10, so the start aligns to 10 and the ticks are 10, 20, 30, 40, 50.
            for (var idx = alignedStart; idx <= endIdx + 0.5; idx += step) // 加小量确保包含边界
            {
                var roundedIdx = (int)Math.Round(idx);
                if (roundedIdx <= endIdx) yield return roundedIdx;
            }
        }
    }

    /// <summary>
    /// 智能日期索引生成：根据实际数据动态决定刻度密度
    /// </summary>
    private static IEnumerable<int> GetSmartDateIndices(RenderContext context, ChartData data, ChartOptions options)
    {
        // Start rounds up and end rounds down, so only data points fully inside the visible range
        // are used.
        var totalDataPoints = data.XValues.Count;
        var start = Math.Max(0, (int)Math.Ceiling(context.XRange?.Min ?? 0));
        var end = Math.Min(totalDataPoints - 1, (int)Math.Floor(context.XRange?.Max ?? totalDataPoints - 1));
        var visibleRange = end - start;

        if (start > end) yield break;

        // 起始点
        yield return start;
        if (start == end) yield break;

        // 第一步：计算所有月份第一天的索引
        var monthBoundaries = new List<int>();
        // Months are compared in local time, only for points strictly between start and end, and
        // each one is checked against the last month seen.
        if (end > start + 1) // 至少要有2个数据点
        {
            var firstDate = DateTimeOffset.FromUnixTimeMilliseconds((long)data.XValues[start]).LocalDateTime;
            var prevMonth = firstDate.Month;

            for (var i = start + 1; i < end; i++)
            {
                var currentDate = DateTimeOffset.FromUnixTimeMilliseconds((long)data.XValues[i]).LocalDateTime;
                var currentMonth = currentDate.Month;

                if (currentMonth != prevMonth)
                {
                    monthBoundaries.Add(i);
                    prevMonth = currentMonth;
                }
            }
        }

        // 第二步：过滤掉距离两端太近的刻度
        var minDistanceFromEdge = visibleRange * 0.1; // 距离边缘至少10%
        // Example: with start 0 and end 100, the margin is 10, so only boundaries from 11 to 89
        // survive.
        var filteredBoundaries = monthBoundaries.Where(idx =>
                (idx - start) > minDistanceFromEdge && (end - idx) > minDistanceFromEdge)
            .ToList();

        // 第三步：返回符合数量限制的刻度
        if (filteredBoundaries.Count <= options.XAxis.SmartDateLabelMaxCount)
        {
            foreach (var idx in filteredBoundaries)
                yield return idx;
        }
        else
        {
            // 如果太多，间隔采样
            var step = (double)filteredBoundaries.Count / options.XAxis.SmartDateLabelMaxCount;
            // Example: 12 boundaries with a limit of 5 give step 2.4, which picks positions 0, 2,
            // 4, 7 and 9.
            for (var i = 0; i < options.XAxis.SmartDateLabelMaxCount; i++)
            {
                var idx = (int)(i * step);
                if (idx < filteredBoundaries.Count)
                    yield return filteredBoundaries[idx];
            }
        }

        // 结束点
        if (end > start)
            yield return end;
    }

    /// <summary>
    /// 智能时间刻度计算 - 根据时间范围和图表宽度自动选择最佳刻度间隔
    /// </summary>
    private static List<double> CalculateNiceTimeTicks(double min, double max, double width)
    {
        // 计算理想的刻度数量（根据图表宽度）
        var idealTickCount = Math.Max(2, (int)(width / 100)); // 每100像素一个刻度

        // 计算时间范围
        var timeRange = max - min;
        // At least two ticks are aimed for, one per 100 pixels, so rawInterval is the ideal
        // spacing in milliseconds.
        var rawInterval = timeRange / idealTickCount;

        // 预定义的时间间隔（从小到大）
        double[] timeIntervals =
        {
            // 秒级
            1000, // 1秒
            5000, // 5秒
            10000, // 10秒
            15000, // 15秒
            30000, // 30秒

            // 分钟级
            60000, // 1分钟
            300000, // 5分钟
            600000, // 10分钟
            900000, // 15分钟
            1800000, // 30分钟

            // 小时级
            3600000, // 1小时
            7200000, // 2小时
            10800000, // 3小时
            14400000, // 4小时
            21600000, // 6小时
            43200000, // 12小时

            // 天级
            86400000, // 1天
            172800000, // 2天
            259200000, // 3天
            604800000 // 1周
        };

        // 找到最接近理想间隔的时间间隔
        var selectedInterval = timeIntervals.Last(); // 默认使用最大间隔
        // Picks the smallest preset interval that is at least rawInterval; example: one hour at
        // width 600 gives 6 ticks, a raw interval of 600000, and so 10 minutes.
        foreach (var interval in timeIntervals)
            if (interval >= rawInterval)
            {
                selectedInterval = interval;
                break;
            }

        // 如果没有找到合适的间隔，使用自定义计算
        if (rawInterval > timeIntervals.Last())
        {
            // Beyond one week the interval is a power of ten times 1, 2 or 5; example: a raw
            // interval of 3e9 has factor 3, so the interval is 2e9.
            selectedInterval = Math.Pow(10, Math.Floor(Math.Log10(rawInterval)));
            // 调整到漂亮的数字
            var factor = rawInterval / selectedInterval;
            if (factor > 5)
                selectedInterval *= 5;
            else if (factor > 2) selectedInterval *= 2;
        }

        // 计算从min开始的第一个刻度点
        var firstTick = Math.Ceiling(min / selectedInterval) * selectedInterval;

        // 生成刻度列表
        var ticks = new List<double>();
        // Ticks fall on multiples of the interval counted from zero, from the first one at or
        // above min up to max.
        for (var tick = firstTick; tick <= max; tick += selectedInterval)
            ticks.Add(tick);

        return ticks;
    }

    /// <summary>
    /// 查找最接近目标值的索引
    /// </summary>
    private static int FindClosestIndex(List<double> values, double target)
    {
        // 使用二分查找优化性能
        var index = values.BinarySearch(target);
        // An exact match returns its own index; otherwise the complement of the result is the
        // insertion point.
        if (index >= 0) return index;

        // 如果没有精确匹配，找最接近的
        var insertion = ~index;
        var left = insertion - 1;
        var right = insertion;

        // At either end only one neighbour exists; between two neighbours a tie goes to the left
        // one.
        if (left < 0) return right;
        if (right >= values.Count) return left;

        return Math.Abs(values[right] - target) < Math.Abs(values[left] - target) ? right : left;
    }

    /// <summary>
    /// 智能整数步长计算 - 确保生成漂亮的整数刻度
    /// </summary>
    private static double CalculateNiceIntegerStep(double raw)
    {
        // 对于小于1的数值，返回1作为最小步长
        if (raw <= 1) return 1;

        // 找到最近的10的幂次
        var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));

        // 标准化到1-10范围
        var normalized = raw / magnitude;

        // 选择最漂亮的步长
        double niceStep;
        // Example: raw 34 has magnitude 10 and normalized value 3.4, which rounds up to 5, giving
        // a step of 50.
        if (normalized <= 1)
            niceStep = 1;
        else if (normalized <= 2)
            niceStep = 2;
        else if (normalized <= 5)
            niceStep = 5;
        else
            niceStep = 10;

        return niceStep * magnitude;
    }

    /// <summary>
    /// 连续值刻度（数值轴）
    /// </summary>
    public static IEnumerable<double> GetContinuousValues(RenderContext context, ChartOptions options)
    {
        if (context.XRange == null) yield break;

        // 自定义刻度提供者优先
        if (options.XAxis.CustomTickProvider != null)
        {
            foreach (var value in options.XAxis.CustomTickProvider(context.XRange.Min, context.XRange.Max))
                yield return value;
            yield break;
        }

        // 如果是时间轴，使用智能时间刻度
        if (options.XAxis.DataType == XAxisDataType.DateTime)
        {
            var timeTicks = CalculateNiceTimeTicks(context.XRange.Min, context.XRange.Max, context.ChartArea.Width);
            foreach (var tick in timeTicks) yield return tick;
            yield break;
        }

        // 普通数值轴
        var count = Math.Min(10, (int)(context.ChartArea.Width / 80)); // 每80像素一个刻度
        // At most 10 steps, one per 80 pixels; narrower than 80 pixels yields nothing. Otherwise
        // count+1 evenly spaced values are yielded, both ends included.
        if (count <= 0) yield break;

        var step = context.XRange.Range / count;
        for (var i = 0; i <= count; i++) yield return context.XRange.Min + i * step;
    }

    /// <summary>
    /// Y轴刻度（始终是连续的）
    /// </summary>
    public static IEnumerable<double> GetYAxisValues(RenderContext context)
    {
        if (context.YRange == null) yield break;

        // One step per 50 pixels, at most 8; example: height 300 gives 6 steps and 7 values from
        // YRange.Min to its maximum.
        var count = Math.Min(8, (int)(context.ChartArea.Height / 50)); // 每50像素一个刻度
        if (count <= 0) yield break;

        var step = context.YRange.Range / count;
        for (var i = 0; i <= count; i++) yield return context.YRange.Min + i * step;
    }
}
