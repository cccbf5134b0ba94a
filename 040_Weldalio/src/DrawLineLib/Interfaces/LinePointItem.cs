/*
 * Carries one timestamped point for a drawn line: a value list seeded with the constructor's
 * single value, plus width, color and text.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DrawLineLib.Interfaces
{
	public class LinePointItem
	{
		public DateTime Time;
		public List<double> ListData = new List<double>();
		public int Width = 1;
		public string Color = "";

		public LinePointItem(DateTime time, double value, string color = "", int width = 1, string text = "")
		{
			Time = time;
			Width = width;
			ListData.Add(value);
			Color = color;
			Text = text;
		}

		public string Text = "";
	}
}
