using System.Collections.Generic;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Thins chart data to a number of points; the kept points remember their original indices.
    /// </summary>
    public static class DataDownsampler
    {
        public static ChartData Downsample(ChartData data, int targetPoints, DownsamplingMethod method)
        {
            int count = data.XValues.Count;
            if (targetPoints < 2 || count <= targetPoints)
                return data;

            // NthPoint: evenly spaced picks from the first point to the last.
            var picks = new List<int>(targetPoints);
            double step = (double)(count - 1) / (targetPoints - 1);
            for (int i = 0; i < targetPoints; i++)
            {
                int index = (int)(i * step + 0.5);
                if (picks.Count == 0 || picks[picks.Count - 1] != index)
                    picks.Add(index);
            }

            var result = new ChartData { Metadata = data.Metadata, OriginalIndices = new List<int>(picks.Count) };
            foreach (int index in picks)
            {
                result.XValues.Add(data.XValues[index]);
                result.OriginalIndices.Add(data.OriginalIndices != null ? data.OriginalIndices[index] : index);
            }
            foreach (var series in data.Series)
            {
                var thinned = new DataSeries { Name = series.Name, Color = series.Color, Type = series.Type, Extra = series.Extra };
                foreach (int index in picks)
                    thinned.Values.Add(index < series.Values.Count ? series.Values[index] : double.NaN);
                result.Series.Add(thinned);
            }
            return result;
        }
    }
}
