/*
 * Scores each bar by where its close sits against moving averages of 5, 10, 20, 30 and 60 bars.
 * The constructor stores the closes and builds all six average lists, A2 being the one-bar
 * average, so GetCapitalWarehouseData can run straight away. That method awards points from nested
 * comparisons of A2 with each longer average, lets a final set of patterns replace the first term,
 * and adds the terms into one score per bar, returned in close order.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Charting
{
	public class CapitalWarehouseAlgorithm : ISetAlgorithmData<AlgorithmData>
	{
		private AlgorithmData AlgData;
		private List<double> closes = new List<double>();
		public CapitalWarehouseAlgorithm(AlgorithmData data)
		{
			// Sets the closes and builds the averages from them.
			SetalgorithmData(data);
		}
		private List<double> a2;
		private List<double> a5;
		private List<double> a10;
		private List<double> a20;
		private List<double> a30;
		private List<double> a60;

		public List<double> A2 { get { return a2; } }
		public List<double> A5 { get { return a5; } }
		public List<double> A10 { get { return a10; } }
		public List<double> A20 { get { return a20; } }
		public List<double> A30 { get { return a30; } }
		public List<double> A60 { get { return a60; } }


		/// <summary>
		/// Entries before the window fills stay NaN; after that each entry is the plain mean of the
		/// last cycle closes, e.g. cycle 5 over closes 1..6 gives NaN four times, then 3, then 4.
		/// </summary>
		public List<double> GetMAs(int cycle)
		{
			List<double> MAs = new List<double>();
			double MA = double.NaN;
			for (int i = 0; i < closes.Count; i++)
			{
				if (i >= (cycle - 1) && i <= closes.Count)
				{
					MA = closes.GetRange(i - (cycle - 1), cycle).ToList().Sum() / cycle;
				}
				MAs.Add(MA);
			}

			return MAs;
		}

		private List<double> GetA2()
		{
			// A window of one makes each entry the close itself, so A2 is the close series.
			return GetMAs(1);
		}
		private List<double> GetA5()
		{
			return GetMAs(5);
		}
		private List<double> GetA10()
		{
			return GetMAs(10);
		}
		private List<double> GetA20()
		{
			return GetMAs(20);
		}
		private List<double> GetA30()
		{
			return GetMAs(30);
		}
		private List<double> GetA60()
		{
			return GetMAs(60);
		}

		public void SetalgorithmData(AlgorithmData data)
		{
			this.AlgData = data;
			closes = AlgData.CloseValues;
			// All six lists get one entry per close; they are built once here and reused by every
			// later GetCapitalWarehouseData call.
			a2 = GetA2();
			a5 = GetA5();
			a10 = GetA10();
			a20 = GetA20();
			a30 = GetA30();
			a60 = GetA60();
		}

		/// <summary>
		/// NaN passes through, since double.Equals counts NaN equal to NaN; other values are
		/// rounded to two decimals by a current-culture string round trip, e.g. 12.345678 becomes
		/// 12.35.
		/// </summary>
		private double filterDoubleType(double dble)
		{
			if (dble.Equals(double.NaN)) return dble;
			return double.Parse(dble.ToString("0.00"));
		}

		public List<double> GetCapitalWarehouseData()
		{
			List<double> CapitalWarehouseData = new List<double>(); //函数赋值

			// Declared outside the loop, so a term that no branch reaches on a bar keeps its value
			// from the previous bar.
			double MMA = 0; // 均线切换值
			double DMA = 0;
			double SMA = 0;
			double OMA = 0;
			double PMA = 0;
			double NMA = 0;

			for (int i = 0; i < closes.Count; i++)
			{

				// Rounds the stored averages in place, so A2 to A60 are changed for later readers
				// too.
				A2[i] = filterDoubleType(A2[i]);
				A5[i] = filterDoubleType(A5[i]);
				A10[i] = filterDoubleType(A10[i]);
				A20[i] = filterDoubleType(A20[i]);
				A30[i] = filterDoubleType(A30[i]);
				A60[i] = filterDoubleType(A60[i]);

				// For the first four bars A5 is NaN, so with numeric closes MMA is 100, the > and
				// < tests against A5 both fail, and every pattern below holds a < test against a
				// NaN average, so the bar scores 100 + 0 + 0 + 0 + 0 = 100.
				if (A5[i].Equals(double.NaN))
				{
					MMA = 100;
				}
				// Close at or above the 5-bar average: MMA starts at 100 and DMA, SMA, OMA, PMA
				// are chosen level by level against the 10, 20, 30 and 60-bar averages. At each
				// level the < branch comes after the IsBiggerOrEqual branch, so when it runs its
				// values are the ones kept.
				if (A2[i] > A5[i] || A2[i].Equals(A5[i]))
				{
					MMA = 100;
					if (A2[i].IsBiggerOrEqual(A10[i]))
					{
						DMA = 0;
						if (A2[i].IsBiggerOrEqual(A20[i]))
						{
							SMA = 0;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -100;
								}
							};
							if (A2[i] < A30[i])
							{
								OMA = -70;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
						}
						if (A2[i] < A20[i])
						{
							SMA = -50;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -50;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -20;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;

								}
							}
						}
					}
					// Close below the 10-bar average: DMA becomes -50, and SMA takes 10 or -10
					// depending on the 20-bar average.
					if (A2[i] < A10[i])
					{
						DMA = -50;
						if (A2[i].IsBiggerOrEqual(A20[i]))
						{
							SMA = 10;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -60;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -30;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
						}
						if (A2[i] < A20[i])
						{
							SMA = -10;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -40;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -20;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -20;
								}
							}
						}
					}
				}
				// Close below the 5-bar average: MMA starts at 0 and the same ladder runs with
				// different weights.
				if (A2[i] < A5[i])
				{
					MMA = 0;
					if (A2[i].IsBiggerOrEqual(A10[i]))
					{
						DMA = 50;
						if (A2[i].IsBiggerOrEqual(A20[i]))
						{
							SMA = 20;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 10;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -80;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -40;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
						}
						if (A2[i] < A20[i])
						{
							SMA = 0;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -50;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -20;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
						}
					}
					if (A2[i] < A10[i])
					{
						DMA = 0;
						if (A2[i].IsBiggerOrEqual(A20[i]))
						{
							SMA = 50;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -50;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = -20;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
						}
						if (A2[i] < A20[i])
						{
							SMA = 0;
							if (A2[i].IsBiggerOrEqual(A30[i]))
							{
								OMA = 30;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 0;
								}
								if (A2[i] < A60[i])
								{
									PMA = -30;
								}
							}
							if (A2[i] < A30[i])
							{
								OMA = 0;
								if (A2[i].IsBiggerOrEqual(A60[i]))
								{
									PMA = 10;
								}
								if (A2[i] < A60[i])
								{
									PMA = 0;
								}
							}
						}
					}
				}
				// These patterns only overwrite MMA and run in order, so when several match the
				// last one wins; a bar meeting both this and the final pattern ends with 130, not
				// 150.
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
				{
					MMA = 150;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
				{
					MMA = 130;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i] < A30[i] && A2[i] < A60[i])
				{
					MMA = 130;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i] < A10[i] && A2[i] < A30[i] && A2[i] < A60[i])
				{
					MMA = 110;
				}
				if (A2[i] < A5[i] && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
				{
					MMA = 30;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A30[i] && A2[i] < A60[i])
				{
					MMA = 130;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
				{
					MMA = 120;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i] < A10[i] && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
				{
					MMA = 110;
				}
				if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i] && A5[i] < A10[i] && A10[i] < A30[i])
				{
					MMA = 130;
				}
				// For example, MMA 130, SMA -50, PMA -50 and the other terms at 0 give 30.
				double results = MMA + DMA + SMA + OMA + PMA + NMA;
				CapitalWarehouseData.Add(results);
			}
			return CapitalWarehouseData;
		}
	}
}
