/*
 * Deletes a chart's drawn lines through the cloud storage manager. A list that fits one batch is
 * sent in a single call with empty keys and both flags false. A larger list first marks two
 * upload-state keys, then goes out in batches, and only the final batch is marked last.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DrawLineLib.Util
{
	internal static class DrawLineActions
	{
		public static void DeleteLines(this IDrawLineChartFunction drawFunction, System.Collections.Generic.List<GraphicsBase> removeGraphics, string market, string code, string period, bool updateOtherChartFunction)
		{

			// An empty list sends nothing.
			if(removeGraphics.Count > 0)
			{
				
				// Up to and including DrawlineRequestBatchSize items go in one request.
				if(removeGraphics.Count < DrawlineManager.DrawlineRequestBatchSize + 1)
				{
					Dictionary<IDrawLineChartFunction, List<GraphicsBase>> drawlinesToDelete = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>() { { drawFunction, removeGraphics } };
					DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(drawlinesToDelete, string.Empty,string.Empty, updateOtherChartFunction, false, false);
				
				}
				else
				{
					
					string symbolId = IndicatorKeyHelper.GetInditorID(drawFunction.IsCandle(), drawFunction.IndicatorKey);
					var priceKey = $"{market}_{code}_{period}_{symbolId}";
					var stateKey = $"{market}_{code}_69632_{drawFunction.IndicatorKey}";
					// Both keys are marked as uploading before any batch is sent.
					DrawlineCloudStorageManager.GetInstance().UploadingStateDic[priceKey] = true;
					DrawlineCloudStorageManager.GetInstance().UploadingStateDic[stateKey] = true;

					var skip = 0;
					var batchSize = DrawlineManager.DrawlineRequestBatchSize;
					// Rounds up so the remainder gets its own batch; with a batch size of 50, 120
					// lines give 3 batches of 50, 50 and 20.
					var batchCount = (int)Math.Ceiling((double)removeGraphics.Count / batchSize);
					bool tagRequest = true;
					bool isLast = false;
					for (int i = 0; i < batchCount; i++)
					{
						var drawlines = removeGraphics.Skip(skip).Take(batchSize).ToList();
						skip += batchSize;
						var drawlinesToDelete = new Dictionary<IDrawLineChartFunction, List<GraphicsBase>>() { { drawFunction, drawlines } };
						// isLast turns true only on the final batch.
						if(i+1 == batchCount)
						{
							isLast = true;
						}
						DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(drawlinesToDelete, priceKey, stateKey, updateOtherChartFunction, tagRequest, isLast);
						

					}
				}
				
			}
		}
	}
}
