/*
 * Draws a one-line quote bar in which a name is followed by a row of value texts, all centred
 * vertically in a fixed 26-unit height. QuoteBarDrawingBoard is a Panel that owns two
 * DrawingVisual children: a NameSeries at index 0 and a ValueSeries at index 1. ReplotName draws
 * the name and records its width. ReplotValue then starts the values at that width, so the name
 * should be replotted first. Between BeginEdit and EndEdit, both replot calls are ignored.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Pairs one piece of text with the horizontal gap that ValueSeries inserts before drawing it.
	/// </summary>
	internal class ValueDrawingModel
	{
		public FormattedText formattedText;
		/// <summary>
		/// 横向间距
		/// </summary>
		public double horizontalMargin;
		public ValueDrawingModel(FormattedText text, double magin)
		{
			this.formattedText = text;
			this.horizontalMargin = magin;
		}
	}
	internal class NameSeries : DrawingVisual
	{
		public NameSeries()
		{
			TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
			TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);
		}

		public void Replot(FormattedText formattedText)
		{
			// Null or zero-size text returns before RenderOpen, so whatever was drawn before stays
			// visible.
			if (null == formattedText || formattedText.Width == 0 || formattedText.Height==0)
			{
				return;
			}

			var dc = RenderOpen();
			// Drawn at x = 0 and centred vertically; a text 16 high gets y = (26 - 16) / 2 = 5.
			dc.DrawText(formattedText, new Point(0, (QuoteBarDrawingBoard.defaultHeight - formattedText.Height) / 2));
			dc.Close();
		}
	}
	internal class ValueSeries : DrawingVisual
	{
		public ValueSeries()
		{
			TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
			TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);
		}

		/// <summary>
		/// Walks a horizontal cursor from startPos, adding each model's margin before drawing it
		/// and its width after. With startPos 40 and two models of margin 8 and width 30, they land
		/// at x = 48 and x = 86.
		/// </summary>
		public void Replot(double startPos, List<ValueDrawingModel> models)
		{
			if (null == models || models.Count == 0)
			{
				return;
			}
			var dc = RenderOpen();
			foreach (var item in models)
			{
				startPos += item.horizontalMargin;
				dc.DrawText(item.formattedText, new Point(startPos, (QuoteBarDrawingBoard.defaultHeight - item.formattedText.Height) / 2));
				startPos += item.formattedText.Width;
			}
			
			dc.Close();
		}
	}
	internal class QuoteBarDrawingBoard : Panel
	{
		/// <summary>
		/// Index 0 holds the NameSeries and index 1 the ValueSeries; ReplotName and ReplotValue
		/// cast by these positions.
		/// </summary>
		public List<DrawingVisual> _series { get; set; } = new List<DrawingVisual>();
		public static readonly double defaultHeight = 26;
		bool _IsEditStat = false;
		public QuoteBarDrawingBoard()
		{
			TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
			TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);
			AddSeries(new NameSeries());
			AddSeries(new ValueSeries());
		}
		private void AddSeries(DrawingVisual visual)
		{
			this.AddVisualChild(visual);
			this.AddLogicalChild(visual);
			_series.Add(visual);
		}

		/// <summary>
		/// Must match the two visuals added in the constructor, or WPF would ask GetVisualChild for
		/// children that do not exist.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get { return 2; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index >= 0 && index < 2)
			{
				return _series[index];
			}
			return null;
		}

		/// <summary>
		/// While editing, ReplotName and ReplotValue return without drawing; EndEdit only clears
		/// the flag and redraws nothing.
		/// </summary>
		public void BeginEdit()
		{
			_IsEditStat = true;
		}

		public void EndEdit()
		{
			if (true == _IsEditStat)
			{
				_IsEditStat = false;
			}
		}
		double valueStartPos = 0;
		public void ReplotName(FormattedText name)
		{
			if (true == _IsEditStat)
			{
				return;
			}
			// The values start right after the name, so ReplotValue uses the width from the most
			// recent ReplotName.
			valueStartPos = name.Width;
			(_series[0] as NameSeries).Replot(name);
		}
		public void ReplotValue(List<ValueDrawingModel> models)
		{
			if (true == _IsEditStat)
			{
				return;
			}
			(_series[1] as ValueSeries).Replot(valueStartPos, models);
		}
	}
}
