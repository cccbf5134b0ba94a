/*
 * Holds the running state and arithmetic of a bottom-fishing signal built from smoothed RSI-style
 * strength and the close's position within a high-low range. GetFXXS is the entry point: it blends
 * GetXDQR (three RSI values with periods 3, 5 and 8) and GetDXBD (three range positions with the
 * same periods) half and half. Each call updates the smoothing state in pre_rsi_list and
 * pre_wave_list, so it must be called once per bar, in time order, on one instance. The getCD
 * methods and getSignalBuy turn FXXS and bar prices into buy conditions.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization
{
	public class FundBarginHuntingAlgorithm
	{
		/// <summary>
		/// 资金抄底算法
		/// </summary>
		public List<double> pre_rsi_list = new List<double>{0, 0, 0, 0, 0, 0 };
		/// <summary>
		/// Only the even slots 0, 2 and 4 are used, one smoothed wave per period.
		/// </summary>
		public List<double> pre_wave_list = new List<double> { 100, 100, 100, 100, 100, 100 };
		private bool CD1 = false;
		private bool CD2 = false;
		private bool CD3 = false;

		public double getSMAForMAX(double close, double refclose)
		{
			return System.Math.Max(close - refclose, 0);
		}

		public double filterDoubleType(double dble)
		{
			if (double.IsNaN(dble))
			{
				return 0;
			}
			// Rounds to two places through text, so 3.14159 becomes 3.14; NaN becomes 0.
			return double.Parse(dble.ToString("0.00"));
		}

		public double getSMAForABS(double close, double lc)
		{
			return System.Math.Abs((close - lc));
		}

		public double getSMApart(double part1, double part2)
		{
			return 100 * (part1 / part2);
		}

		public bool getCD1(double fxxs, double close, double open, double r)
		{
			close = filterDoubleType(close);
			open = filterDoubleType(open);
			r = filterDoubleType(r);
			CD1 = fxxs < 20 && close > open && r > 0;
			return CD1;
		}

		public bool getCD2(double fxxs, double low, double prelow, double r)
		{
			low = filterDoubleType(low);
			prelow = filterDoubleType(prelow);
			r = filterDoubleType(r);
			CD2 = fxxs < 20 && low > prelow && r > 0;
			return CD2;
		}

		public bool getCD3(double fxxs, double prefxxs)
		{
			// True when the previous FXXS was below 20 and the current one is higher.
			CD3 = prefxxs < 20 && fxxs > prefxxs;
			return CD3;
		}

		public bool getSignalBuy(bool CD1, bool CD2, bool CD3)
		{
			// Uses its arguments, not the CD fields set by the getCD methods.
			return CD1 || CD2 || CD3;
		}

		public double LLV(double low, List<double> list_low)
		{
			var llv_low = 0.0;
			if (list_low.Contains(low))
			{
				var index_low = list_low.IndexOf(low);
				// Takes the minimum of up to 8 values before the first occurrence of low, not
				// counting that entry. At index 10 it reads indexes 2 to 9; at index 0 it returns
				// low itself; a value not in the list gives 0.
				llv_low = index_low >= 8 ? list_low.GetRange(index_low - 8, 8).Min() : list_low.Take(index_low).DefaultIfEmpty(low).Min();
			}

			return llv_low;
		}

		public double HHV(double high, List<double> list_high)
		{
			var hhv_high = 0.0;
			if (list_high.Contains(high))
			{
				var index_high = list_high.IndexOf(high);
				// Same window rule as LLV, taking the maximum instead.
				hhv_high = index_high >= 8 ? list_high.GetRange((index_high - 8), 8).Max() : list_high.Take(index_high).DefaultIfEmpty(high).Max();
			}

			return hhv_high;
		}


		/// <summary>
		/// 抄底算法计算方法
		/// </summary>
		public double getSMA(double x, double n, double m, double refclose)
		{
			// Weighted smoothing clamped to 0..100: n=3, m=1, x=30 and refclose=0 give 10.
			var SMA = (m * x + (n - m) * refclose) / n;
			if (SMA < 0)
			{
				SMA = 0;
			}
			if (SMA > 100)
			{
				SMA = 100;
			}
			return SMA;
		}
		public double GetRSI(int n, int m, double refclose, double close, int index)
		{
			if (double.IsNaN(refclose) || double.IsNaN(close))
				return double.NaN;
			var SMAFORMAX = getSMAForMAX(close, refclose);
			var SMAFORABS = getSMAForABS(close, refclose);
			// Each period owns two slots of pre_rsi_list: index*2 smooths the gain and index*2+1
			// the absolute change. NaN prices return NaN before the state is touched.
			pre_rsi_list[index * 2] = getSMA(SMAFORMAX, n, m, pre_rsi_list[index * 2]);
			pre_rsi_list[index * 2 + 1] = getSMA(SMAFORABS,n,m,pre_rsi_list[index*2+1]);
			var rsi = pre_rsi_list[index * 2 + 1] != 0 ? pre_rsi_list[index * 2] / pre_rsi_list[index * 2 + 1] * 100 : 0;
			return rsi;
		}

		public double getWavePart1(double close, double llv)
		{
			return (close - llv) * 100;
		}

		public double getWavePart2(double hhv, double llv)
		{
			return hhv - llv;
		}

		public double GetWave(int n,int m,double close,double hhv , double llv,  int index)
		{
			var part1 = getWavePart1(close, llv);
			var part2 = getWavePart2(hhv, llv);
			// When hhv, llv and close are all equal, 0/0 is NaN and becomes 0; a nonzero numerator
			// over a zero range gives an infinity that getSMA clamps to 0 or 100.
			var wave = part1 / part2;
			if (wave.Equals(double.NaN))
			{
				wave = 0;
			}

			if (pre_wave_list[index * 2].Equals(double.NaN))
			{
				pre_wave_list[index * 2] = 0;
			}
		    
			pre_wave_list[index * 2] = getSMA(wave, n, m, pre_wave_list[index * 2]);
			return pre_wave_list[index * 2];
		}

		public double GetDDJL(double ZDMR, double ZDMC, double BDMR, double BDMC, double SHGZG)
		{
			// ZDMR plus BDMR minus ZDMC and BDMC, as a percentage of SHGZG.
			return (ZDMR + BDMR - (ZDMC+BDMC)) / SHGZG * 100;
		}
		public double GetXDQR(double close, double refclose)
		{
			var rsi3 = GetRSI(3, 1, refclose, close,0);
			var rsi5 = GetRSI(5, 1, refclose, close,1);
			var rsi8 = GetRSI(8, 1, refclose, close,2);
			// The weights sum to 1 and favour the shortest period.
			return 0.5 * rsi3 + 0.31 * rsi5 + 0.19 * rsi8;
		}
		public double GetDXBD(double close, double hhv, double llv)
		{
			var wave3 = GetWave(3, 1, close, hhv, llv, 0);
			var wave5 = GetWave(5, 1, close, hhv, llv, 1);
			var wave8 = GetWave(8, 1, close, hhv, llv, 2);
			return 0.5 * wave3 + 0.31 * wave5 + 0.19 * wave8;
		}

		public double GetFXXS(double close, double refclose, double hhv, double llv)
		{
			var xdqr = GetXDQR(close, refclose);
			var dxbd = GetDXBD(close, hhv, llv);
			return 0.5 * xdqr + 0.5 * dxbd;
		}
	}
}
