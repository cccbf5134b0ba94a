/*
 * A discrete axis with no format provider and no interval positions that lays out its categories
 * from context data and maps a category value to a vector along the axis. CalculateRequireData has
 * to run first: it fills ValueRatios and stores IsInterregional in VisualData.Items. Until that
 * entry exists, GetPosition returns Tools.BadVector.
 */
using GalvoLin.Abstractions;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using AxisPosition = GalvoLin.Abstractions.AxisPosition;

namespace GalvoLin
{
	public class CategoryAxis : DiscreteAxis
	{
		public override IFormatProvider FormatProvider => null;

		public CategoryAxis(AxisPosition position) : base(position)
		{
		}

		public override double IntervalPositioning(ValueSection section, IVariable variable, int step)
		{
			return double.NaN;
		}

		#region CalculateRequireData
		public override void CalculateRequireData()
		{
			if (!Tools.TryTransformVisualData(this.VisualData, out DiscreteAxisContextData rightVisualData))
				return;
			List<IVariable> splitValues = null;
			var isInterregional = this.IsInterregional;
			List<double> ratios = null;
			// FollowData is set even when the method returns early below.
			FollowData = true;

			if (rightVisualData.Data == null || rightVisualData.Data.Count == 0)
				return;
			if (!CalculateDrawingParams(End - Start, Start, ratios, ref isInterregional, ref splitValues, out List<double> sortedSplitRatios, out var valueRatios, out var valueRatioCoordinates, out var sortedSplitPoints))
				return;

			ValueRatioCoordinates = valueRatioCoordinates;
			ValueRatios = valueRatios;
			SortedSplitRatios = sortedSplitRatios;
			SortedSplitPoints = sortedSplitPoints;


			// Dictionary.Add throws if a key already exists, so running this twice on the same
			// Items throws. The ratios variable is never reassigned here, so the Ratios entry is
			// null.
			VisualData.Items.Add(ContextDataItem.Ratios, ratios);
			VisualData.Items.Add(ContextDataItem.IsInterregional, isInterregional);
			VisualData.Items.Add(ContextDataItem.SplitValues, splitValues);
		}
		#endregion

		#region used for primitive
		public override Vector GetPosition(IVariable value)
		{
			DiscreteAxisContextData visualData;
			if (!VisualData.Items.ContainsKey(ContextDataItem.IsInterregional) ||
				!(VisualData.Items[ContextDataItem.IsInterregional] is bool) ||
				!Tools.TryTransformVisualData(this.VisualData, out visualData))
				return Tools.BadVector;
			// The first matching category wins. For example, ratio 0.25 on an axis running from
			// (0,0) to (400,0) yields (100,0), measured from Start.
			int index = visualData.Data.IndexOf(value);
			if (index < 0)
				return Tools.BadVector;
			double ratio = ValueRatios[index];
			return Vector.Multiply(this.End - this.Start, ratio);
		}
		#endregion
	}
}
