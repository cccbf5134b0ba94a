/*
 * Exposes themed pens for chart drawing as static properties, each looking up a fixed key in
 * ChartModule.ChartResource through Theme.SpecifiedResourceAs on every read. Nothing is cached
 * here, so once ChartModule replaces ChartResource, the next read returns the pen from the new
 * dictionary. The lookups rely on a ChartModule having been constructed, since that is what first
 * assigns ChartResource.
 */
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;

namespace Module.Charting
{
	/// <summary>
	/// Sealed and holding only static members, so it works as a lookup table rather than an object
	/// with state.
	/// </summary>
	public sealed class QuickPens
	{
		/// <summary>
		/// A caller that keeps a returned Pen holds the pen from the dictionary of that moment;
		/// reading the property again at draw time picks up a refreshed one.
		/// </summary>
		public static Pen DataRise
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.Rise");
			}
		}
		public static Pen DataFall
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.Fall");
			}
		}
		public static Pen DataRealLine
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.TrendLine");
			}
		}
		public static Pen DataFallCandle
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.CandleFall");
			}
		}
		public static Pen DataAveLine
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Data.pen.ave_line");
			}
		}
		public static Pen DataWhite
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.TextHighlight");
			}
		}
		public static Pen ShowCap
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "show_cap_pen");
			}
		}
		/// <summary>
		/// The k, d and j pens come from three separate keys, so each kdj line can be themed on its
		/// own.
		/// </summary>
		public static Pen kdj_k
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "kdj.pen.k");
			}
		}
		public static Pen kdj_d
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "kdj.pen.d");
			}
		}
		public static Pen kdj_j
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "kdj.pen.j");
			}
		}
		public static Pen boll_mid
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "boll.pen.mid");
			}
		}
		public static Pen boll_upper
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "boll.pen.upper");
			}
		}
		public static Pen boll_lower
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "boll.pen.lower");
			}
		}

		public static Pen column_ave
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "pen.main_colume_ave");
			}
		}
		public static Pen vr
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "vr.pen.vr");
			}
		}
		public static Pen vr_a
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "vr.pen.a");
			}
		}
		/// <summary>
		/// The rsi lower, upper and mid pens likewise use one key each.
		/// </summary>
		public static Pen rsi_lower
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "rsi.pen.lower");
			}
		}
		public static Pen rsi_upper
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "rsi.pen.upper");
			}
		}
		public static Pen rsi_mid
		{
			get
			{
				return Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "rsi.pen.mid");
			}
		}
	}
}
