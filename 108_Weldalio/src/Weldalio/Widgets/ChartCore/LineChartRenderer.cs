/*
 * Draws line and area series as polylines with optional fills, drop lines and point markers into
 * one visual clipped to the chart area. Render first narrows the data to the index window visible
 * in the X range, then, if downsampling is enabled and that window holds more points than the
 * pixel width warrants, renders a downsampled copy of the window instead, mapping its points back
 * to original indices so the X coordinate system places them correctly. Each series' pixel points
 * are kept in a list reused across renders, keyed by series name. Marker and drop-line selection
 * comes from the series' Extra entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// The chart renderer on lines.
	/// </summary>
	public class LineChartRenderer : ChartRenderer
	{
		/// <summary>
		/// Reused between renders; a series name seen before gets its old list cleared and refilled
		/// rather than a new list.
		/// </summary>
		private Dictionary<string, List<Point>> _linePoints = new Dictionary<string, List<Point>>();

		/// <summary>
		/// Gives an inclusive index range widened by one on each side, so the line continues to the
		/// edge of the clip instead of stopping at the first and last point inside the range. With
		/// no X range the whole data set is visible; with no X values the end index is -1.
		/// </summary>
		private void GetVisibleIndices(ChartData data, ChartOptions options, out int startIndex, out int endIndex)
		{
			startIndex = 0;
			endIndex = data.XValues.Count - 1;

			if (Context.XRange == null)
				return;

			// Discrete and category axes measure X in indices, so the range bounds are floored and
			// ceiled straight into indices.
			if (options.XAxis.Type == AxisType.Discrete || options.XAxis.Type == AxisType.Category)
			{
				startIndex = (int)Math.Floor(Context.XRange.Min);
				endIndex = (int)Math.Ceiling(Context.XRange.Max);
			}
			else
			{
				var startVal = Context.XRange.Min;
				var endVal = Context.XRange.Max;

				// BinarySearch expects XValues sorted ascending; a miss returns the complement of
				// the insertion point. For example, X values [0, 10, 20, 30, 40] with a range of
				// 12 to 28 give 2 and 3, widened below to 1 and 4.
				var i1 = data.XValues.BinarySearch(startVal);
				if (i1 < 0)
					i1 = ~i1;
				
				var i2 = data.XValues.BinarySearch(endVal);
				if (i2 < 0)
					i2 = ~i2;

				startIndex = i1;
				endIndex = i2;
			}
			
			// Clamping keeps the widened range inside the data, so a window at either end is not
			// widened past it.
			startIndex = Math.Max(0, startIndex - 1);
			endIndex = Math.Min(data.XValues.Count - 1, endIndex + 1);
		}

		/// <summary>
		/// Copies count consecutive entries starting at start into a new data set; X values stop at
		/// the end of the source, while each series is padded with NaN so every series has exactly
		/// count values.
		/// </summary>
		private static ChartData CreateSubset(ChartData source, int start, int count)
		{
			var subset = new ChartData();
			subset.Metadata = source.Metadata;
			
			for (int i = 0; i < count; i++)
			{
				int idx = start + i;
				if (idx < source.XValues.Count)
					subset.XValues.Add(source.XValues[idx]);
			}
			
			foreach (var s in source.Series)
			{
				var ns = new DataSeries 
				{ 
					Name = s.Name, 
					Type = s.Type, 
					Color = s.Color,
					Extra = s.Extra,
					Values = new List<double>(count)
				};
				for (int i = 0; i < count; i++)
				{
					int idx = start + i;
					if (idx < s.Values.Count)
						ns.Values.Add(s.Values[idx]);
					else
						ns.Values.Add(double.NaN);
				}
				subset.Series.Add(ns);
			}
			return subset;
		}

		/// <inheritdoc />
		public override void Render(ChartData data, ChartOptions options)
		{
			if (Host == null || Context == null)
				return;

			if (AutoClearHost)
				Host.Clear();

			// Viewport Culling
			int startIndex, endIndex;
			GetVisibleIndices(data, options, out startIndex, out endIndex);
			
			// A negative or zero count arises for empty data or a range that lies beyond the data,
			// and nothing is drawn.
			int visibleCount = endIndex - startIndex + 1;
			if (visibleCount <= 0)
				return;

			ChartData dataToRender;
			int renderStartIndex, renderEndIndex;
			
			// Calculate pixel width for downsampling
			double pixelRange = 0;
			if (Context.XCoordinateSystem != null)
			{
				var x1 = Context.XCoordinateSystem.GetDataPointX(startIndex);
				var x2 = Context.XCoordinateSystem.GetDataPointX(endIndex);
				pixelRange = Math.Abs(x2 - x1);
			}

			// Calculate dynamic threshold
			int threshold = (int)(pixelRange * DownsamplingDensity);
			threshold = Math.Max(MinDownsamplingPoints, threshold);

			if (EnableDownsampling && visibleCount > threshold)
			{
				// Create subset
				var subset = CreateSubset(data, startIndex, visibleCount);
				
				// The downsampled copy is indexed from 0, so the loops below run over all of it
				// and translate its indices back through OriginalIndices and startIndex.
				dataToRender = ApplyDownsampling(subset, pixelRange);
				renderStartIndex = 0;
				renderEndIndex = dataToRender.XValues.Count - 1;
			}
			else
			{
				dataToRender = data;
				renderStartIndex = startIndex;
				renderEndIndex = endIndex;
			}

			var visual = new DrawingVisual();

			using (var dc = visual.RenderOpen())
			{
				// Clip to the chart bounds
				dc.PushClip(new RectangleGeometry(Context.ChartArea));

				// Only draw line and area series
				foreach (var series in dataToRender.Series.Where(s => s.Type == SeriesType.Line || s.Type == SeriesType.Area))
				{
					// Use a pooled list
					if (!_linePoints.TryGetValue(series.Name, out List<Point> points))
					{
						points = new List<Point>(dataToRender.XValues.Count);
						_linePoints[series.Name] = points;
					}
					// The list is cleared before refilling so points from the previous render or
					// another data set are not kept.
					points.Clear();

					if (Context.XCoordinateSystem != null && Context.YCoordinateSystem != null)
					{
						// The upper bound is clamped to the X values actually present, and the
						// loop stops early when the series has fewer values than X values.
						for (int i = renderStartIndex; i <= Math.Min(renderEndIndex, dataToRender.XValues.Count - 1); i++)
						{
							if (i >= series.Values.Count) break;

							// NaN values are skipped, so the line joins the points on either side
							// of a gap and the point list can be shorter than the index range.
							if (!double.IsNaN(series.Values[i]))
							{
								int originalIndex;
								if (dataToRender == data)
								{
									originalIndex = i;
								}
								else
								{
									// OriginalIndices holds indices within the subset, so
									// startIndex is added to reach the index in the full data; for
									// example, startIndex 100 and a subset index of 42 give 142.
									int subsetIndex = (dataToRender.OriginalIndices != null && i < dataToRender.OriginalIndices.Count) ? dataToRender.OriginalIndices[i] : i;
									originalIndex = startIndex + subsetIndex;
								}

								points.Add(new Point(
									Context.XCoordinateSystem.GetDataPointX(originalIndex),
									Context.YCoordinateSystem.ValueToPixel(series.Values[i])));
							}
						}
						var brush = Weldalio.UI.Theme.Brushes[series.Color];
						
						// Areas and drop lines run down to this Y pixel: the chart area bottom by
						// default, or the reference line when one is set.
						var bottom = Context.ChartArea.Bottom;
						bool hasReferenceLine = options.YAxis.ReferenceLine != null;
						
						if (hasReferenceLine)
						{
							// If ReferenceLine value is NaN, it means fill from middle of the chart area.
							if (double.IsNaN(options.YAxis.ReferenceLine.Value))
							{
								bottom = Context.ChartArea.Top + (Context.ChartArea.Height / 2);
							}
							else
							{
								// A numeric reference value is converted through the Y coordinate
								// system, so areas fill towards that value rather than the chart
								// bottom.
								bottom = Context.YCoordinateSystem.ValueToPixel(options.YAxis.ReferenceLine.Value);
							}
						}

						if (series.Type == SeriesType.Area || options.SeriesDefaults.FillArea)
						{
							if (points.Count > 0)
							{
								bool colorBySign = series.Extra.ContainsKey("ColorBySign") && series.Extra["ColorBySign"] is bool colorBySignVal && colorBySignVal;
								
								// The same area is drawn twice at half opacity, each time clipped
								// to the part of the chart area on one side of the baseline, so
								// the two sides get different brushes; a gradient brush is used
								// when ColorHelper provides one, the theme brush otherwise.
								if (colorBySign && hasReferenceLine)
								{
								// Split colors based on reference line
								var negBrush = ColorHelper.GetLinearGradientBrush(Weldalio.UI.BrushKeys.Red6) ?? Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Red6];
								var posBrush = ColorHelper.GetLinearGradientBrush(Weldalio.UI.BrushKeys.Green6) ?? Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Green6];
									
									// Positive part (above reference line)
									dc.PushClip(new RectangleGeometry(new Rect(
										Context.ChartArea.Left,
										Context.ChartArea.Top,
										Context.ChartArea.Width,
										Math.Max(0, bottom - Context.ChartArea.Top))));
									ChartRenderPrimitives.DrawArea(dc, points, negBrush, 0.5, bottom);
									dc.Pop();

									// Negative part (below reference line)
									dc.PushClip(new RectangleGeometry(new Rect(
										Context.ChartArea.Left,
										bottom,
										Context.ChartArea.Width,
										Math.Max(0, Context.ChartArea.Bottom - bottom))));
									ChartRenderPrimitives.DrawArea(dc, points, posBrush, 0.5, bottom);
									dc.Pop();
								}
								else
								{
									ChartRenderPrimitives.DrawArea(dc, points, brush, options.SeriesDefaults.FillOpacity, bottom);
								}
							}
						}
						// DrawLine draws a single point as a small dot and two or more as a
						// connected polyline.
						if (points.Count >= 1)
						ChartRenderPrimitives.DrawLine(dc, points, brush, options.SeriesDefaults.LineThickness);

						// Points parsing
						HashSet<int> selectedIndices = null;
						System.Collections.IDictionary pointsDict = null;
						var displayValues = new Dictionary<int, string>();

						if (series.Extra.ContainsKey("Points"))
						{
							// A Points entry that is a dictionary selects which points get
							// markers; its keys are X values or indices and its values, as text,
							// are collected per index.
							if (series.Extra["Points"] is System.Collections.IDictionary dict)
							{
								pointsDict = dict;
								selectedIndices = new HashSet<int>();
								foreach (var keyObj in dict.Keys)
								{
									var valObj = dict[keyObj]?.ToString();
									
									if (keyObj is double xVal)
									{
										// Search X value. 
										for (int i = 0; i < dataToRender.XValues.Count; i++)
										{
											// A double key matches the first X value within 0.0001
											// of it and is turned into an index in the full data,
											// so selections survive downsampling.
											if (Math.Abs(dataToRender.XValues[i] - xVal) < 0.0001)
											{
												int originalIndex;
												if (dataToRender == data)
													originalIndex = i;
												else
												{
													int subsetIndex = (dataToRender.OriginalIndices != null && i < dataToRender.OriginalIndices.Count) ? dataToRender.OriginalIndices[i] : i;
													originalIndex = startIndex + subsetIndex;
												}

												selectedIndices.Add(originalIndex);
												if (valObj != null) displayValues[originalIndex] = valObj;
												break;
											}
										}
									}
									else if (keyObj is int index)
									{
										// An int key is taken as an index into the full data as it
										// stands, with no lookup.
										selectedIndices.Add(index);
										if (valObj != null) displayValues[index] = valObj;
									}
								}
							}
						}

						var visiblePointIndices = (HashSet<int>)null;

						// Markers and drop lines address positions in the point list, so the
						// selected original indices are translated into those positions here.
						if (selectedIndices != null)
						{
							visiblePointIndices = new HashSet<int>();
							for (int i = 0; i < points.Count; i++)
							{
								int localIndex = renderStartIndex + i;
								int originalIndex;
								if (dataToRender == data)
									originalIndex = localIndex;
								else
								{
									int subsetIndex = (dataToRender.OriginalIndices != null && localIndex < dataToRender.OriginalIndices.Count) ? dataToRender.OriginalIndices[localIndex] : localIndex;
									originalIndex = startIndex + subsetIndex;
								}

								if (selectedIndices.Contains(originalIndex))
								{
									visiblePointIndices.Add(i);
								}
							}
						}
						else
						{
							// Without a Points selection, a series whose ShowPoints entry is not
							// true gets neither drop lines nor markers.
							bool showPointsAll = series.Extra.ContainsKey("ShowPoints") && series.Extra["ShowPoints"] is bool bVal1 && bVal1;
							if (!showPointsAll)
								continue;
						}

						// Drop lines are dashed, 1 px thick, run to the same baseline as the area
						// fill, and are limited to the selected points when there is a selection.
						bool showDropLine = series.Extra.ContainsKey("ShowDropLine") && series.Extra["ShowDropLine"] is bool dlVal && dlVal;
						if (showDropLine)
							{
								ChartRenderPrimitives.DrawDropLines(dc, points, bottom, brush, 1, true, visiblePointIndices);
							}

						if (visiblePointIndices == null)
						{
							bool showPoints = series.Extra.ContainsKey("ShowPoints") && series.Extra["ShowPoints"] is bool pVal && pVal;
							if (!showPoints)
								continue;
						}

						// PointSize in Extra overrides the default marker size and must be
						// convertible to a double.
						double pointSize = series.Extra.ContainsKey("PointSize") ? Convert.ToDouble(series.Extra["PointSize"]) : options.SeriesDefaults.PointSize;
						
						var pBrush = brush;
						// PointColor is looked up by name among the theme brushes and replaces the
						// series brush for markers only.
						if (series.Extra.ContainsKey("PointColor") && series.Extra["PointColor"]?.ToString() is string pColor)
						{
							pBrush = Weldalio.UI.Theme.Brushes[pColor];
						}

						// Without a Points dictionary, a null index set draws a marker on every
						// point; with one, markers are drawn only when at least one selected point
						// is in the list.
						if (pointsDict == null)
						{
							ChartRenderPrimitives.DrawMarkers(dc, points, pBrush, pointSize, visiblePointIndices);
						}
						else 
						{
							var drawIndices = visiblePointIndices ?? new HashSet<int>(Enumerable.Range(0, points.Count));
							var combined = new HashSet<int>();
							foreach (var idx in drawIndices) combined.Add(idx);
							
							if (combined.Count > 0)
								ChartRenderPrimitives.DrawMarkers(dc, points, pBrush, pointSize, combined);
						}
					}
				}
				dc.Pop();
			}

			Host.AddVisual(visual);
		}

		/// <inheritdoc />
		public override DataPoint GetDataPointAt(Point position, ChartData data)
		{
			var index = FindIndexAtPosition(position, data);
			if (index == null)
				return null;

			var i = index.Value;
			// The reported Y value comes from the first series of any type, not just line series;
			// an index at which it is NaN gives no data point.
			var firstSeries = data.Series.FirstOrDefault();
			if (firstSeries != null && i < firstSeries.Values.Count && double.IsNaN(firstSeries.Values[i]))
				return null;

			return new DataPoint
			{
				XValue = data.XValues[i],
				Index = i,
				YValue = firstSeries != null && i < firstSeries.Values.Count ? firstSeries.Values[i] : 0
			};
		}
	}
}
