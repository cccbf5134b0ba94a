/*
 * Computes capital-flow figures for a security from a list of source fields: inflow, outflow, net,
 * total, and the net and total as ratios to a capital value. The layout of the list depends on the
 * money-size setting. Each instance is fixed to one size and one output type when it is
 * constructed. One overload reads values from the shared data pool and the other from a
 * caller-supplied per-security dictionary; both sum the inflow and outflow legs, check the inputs,
 * then pick the result by type, rounded to two decimals. Every failure comes back as NaN rather
 * than an exception.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
	public class CalculatorCapitalFlow : CalculatorBase, ICalculatorInterface, ICalculatorFromDicInterface
	{
		// class member
		private QuoteField[] _QuoteList { get; set; }
		/// <summary>
		/// Sets how many flow legs are summed: ALL uses four in and four out, Big two and two, and
		/// any other value one and one.
		/// </summary>
		private CalculatorCapitalFlowMoneySize _Size { get; set; }
		/// <summary>
		/// Sets which figure Calculator returns; values outside the six handled cases end in NaN.
		/// </summary>
		private CalculatorCapitalFlowDataType _Type { get; set; }

		/// <summary>
		/// The list goes to the base as the dependency fields and is also kept for index lookups,
		/// so its order must match the size. For ALL it holds eight flow fields with capital at
		/// index 8, for Big four with capital at 4, and otherwise two with capital at 2. A shorter
		/// list throws inside Calculator, and that becomes NaN.
		/// </summary>
		public CalculatorCapitalFlow(QuoteField calcId, CalculatorCapitalFlowMoneySize size, CalculatorCapitalFlowDataType type, QuoteField[] list)
			: base(calcId, list)
		{
			_Size = size;
			_QuoteList = list;
			_Type = type;
		}

		public object Calculator(Security security)
		{
			try
			{
				double? inputValue = null;
				double? outputValue = null;
				object capitalValue = null;
				if (_Size == CalculatorCapitalFlowMoneySize.ALL)
				{
					object larger_in = Protocols.DataPool.GetValue(security, _QuoteList[0]);
					object mediumer_in = Protocols.DataPool.GetValue(security, _QuoteList[1]);
					object small_in = Protocols.DataPool.GetValue(security, _QuoteList[2]);
					object Micro_in = Protocols.DataPool.GetValue(security, _QuoteList[3]);
					object larger_out = Protocols.DataPool.GetValue(security, _QuoteList[4]);
					object mediumer_out = Protocols.DataPool.GetValue(security, _QuoteList[5]);
					object small_out = Protocols.DataPool.GetValue(security, _QuoteList[6]);
					object Micro_out = Protocols.DataPool.GetValue(security, _QuoteList[7]);
					// Capital is read for every type, though only the two ratio types use it.
					capitalValue = Protocols.DataPool.GetValue(security, _QuoteList[8]);

					if (IsDouble(larger_in) && IsDouble(mediumer_in) && IsDouble(small_in) && IsDouble(Micro_in) && IsDouble(larger_out) && IsDouble(mediumer_out) && IsDouble(small_out) && IsDouble(Micro_out))
					{
						inputValue = (double)larger_in + (double)mediumer_in + (double)small_in + (double)Micro_in;
						outputValue = (double)larger_out + (double)mediumer_out + (double)small_out + (double)Micro_out;
					}
				}
				else if (_Size == CalculatorCapitalFlowMoneySize.Big)
				{
					object larger_in = Protocols.DataPool.GetValue(security, _QuoteList[0]);
					object mediumer_in = Protocols.DataPool.GetValue(security, _QuoteList[1]);
					object larger_out = Protocols.DataPool.GetValue(security, _QuoteList[2]);
					object mediumer_out = Protocols.DataPool.GetValue(security, _QuoteList[3]);
					capitalValue = Protocols.DataPool.GetValue(security, _QuoteList[4]);

					if (IsDouble(larger_in) && IsDouble(mediumer_in) && IsDouble(larger_out) && IsDouble(mediumer_out))
					{
						inputValue = (double)larger_in + (double)mediumer_in;
						outputValue = (double)larger_out + (double)mediumer_out;
					}
				}
				else
				{
					object larger_in = Protocols.DataPool.GetValue(security, _QuoteList[0]);
					object larger_out = Protocols.DataPool.GetValue(security, _QuoteList[1]);
					capitalValue = Protocols.DataPool.GetValue(security, _QuoteList[2]);

					if (IsDouble(larger_in) && IsDouble(larger_out))
					{
						inputValue = (double)larger_in;
						outputValue = (double)larger_out;
					}
				}

				// One missing or non-double leg makes the whole result NaN; the remaining legs are
				// not summed on their own.
				if (!inputValue.HasValue || !outputValue.HasValue)
				{
					return double.NaN;
				}

				// Ratio types need a positive double capital value, which keeps the division below
				// from dividing by zero or by a negative number.
				if ((_Type == CalculatorCapitalFlowDataType.JingEZhanbi || _Type == CalculatorCapitalFlowDataType.ZongEZhanbi) && (!IsDouble(capitalValue) || (double)capitalValue <= 0))
				{
					return double.NaN;
				}

				// Example: inflow 300, outflow 100 and capital 1000 give LiuRu 300, LiuChu 100,
				// JingE 200, JingEZhanbi 20, ZongE 400 and ZongEZhanbi 40.
				switch (_Type)
				{
					case CalculatorCapitalFlowDataType.LiuRu:
						return RoundSec(inputValue.Value);
					case CalculatorCapitalFlowDataType.LiuChu:
						return RoundSec(outputValue.Value);
					case CalculatorCapitalFlowDataType.JingE:
						return RoundSec(inputValue.Value - outputValue.Value);
					case CalculatorCapitalFlowDataType.JingEZhanbi:
						return RoundSec(((inputValue.Value - outputValue.Value) * 100) / (double)capitalValue);
					case CalculatorCapitalFlowDataType.ZongE:
						return RoundSec(inputValue.Value + outputValue.Value);
					case CalculatorCapitalFlowDataType.ZongEZhanbi:
						return RoundSec(((inputValue.Value + outputValue.Value) * 100) / (double)capitalValue);
				}
			}
			catch (Exception)
			{
			}

			return double.NaN;
		}

		/// <summary>
		/// Math.Round with no mode rounds midpoints to the even digit, so the second decimal
		/// follows banker's rounding.
		/// </summary>
		private double RoundSec(double num)
		{
			return Math.Round(num, 2);
		}

		public QuoteField GetCalcField()
		{
			return calc_field;
		}

		#region Dictionary
		/// <summary>
		/// Follows the same steps as the pool-based overload, but the values come from data. A
		/// security absent from it gives NaN, and a missing field key throws KeyNotFoundException,
		/// which the catch turns into NaN.
		/// </summary>
		public object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data)
		{
			try
			{
				if (!data.ContainsKey(security))
				{
					return double.NaN;
				}

				var singelData = data[security];

				double? inputValue = null;
				double? outputValue = null;
				object capitalValue = null;
				if (_Size == CalculatorCapitalFlowMoneySize.ALL)
				{
					object larger_in = singelData[_QuoteList[0]];
					object mediumer_in = singelData[_QuoteList[1]];
					object small_in = singelData[_QuoteList[2]];
					object Micro_in = singelData[_QuoteList[3]];
					object larger_out = singelData[_QuoteList[4]];
					object mediumer_out = singelData[_QuoteList[5]];
					object small_out = singelData[_QuoteList[6]];
					object Micro_out = singelData[_QuoteList[7]];
					capitalValue = singelData[_QuoteList[8]];

					if (IsDouble(larger_in) && IsDouble(mediumer_in) && IsDouble(small_in) && IsDouble(Micro_in) && IsDouble(larger_out) && IsDouble(mediumer_out) && IsDouble(small_out) && IsDouble(Micro_out))
					{
						inputValue = (double)larger_in + (double)mediumer_in + (double)small_in + (double)Micro_in;
						outputValue = (double)larger_out + (double)mediumer_out + (double)small_out + (double)Micro_out;
					}
				}
				else if (_Size == CalculatorCapitalFlowMoneySize.Big)
				{
					object larger_in = singelData[_QuoteList[0]];
					object mediumer_in = singelData[_QuoteList[1]];
					object larger_out = singelData[_QuoteList[2]];
					object mediumer_out = singelData[_QuoteList[3]];
					capitalValue = singelData[_QuoteList[4]];

					if (IsDouble(larger_in) && IsDouble(mediumer_in) && IsDouble(larger_out) && IsDouble(mediumer_out))
					{
						inputValue = (double)larger_in + (double)mediumer_in;
						outputValue = (double)larger_out + (double)mediumer_out;
					}
				}
				else
				{
					object larger_in = singelData[_QuoteList[0]];
					object larger_out = singelData[_QuoteList[1]];
					capitalValue = singelData[_QuoteList[2]];

					if (IsDouble(larger_in) && IsDouble(larger_out))
					{
						inputValue = (double)larger_in;
						outputValue = (double)larger_out;
					}
				}

				// The checks and formulas from here on are the same as in the pool-based overload,
				// so a change to either path must be made in the other as well.
				if (!inputValue.HasValue || !outputValue.HasValue)
				{
					return double.NaN;
				}

				if ((_Type == CalculatorCapitalFlowDataType.JingEZhanbi || _Type == CalculatorCapitalFlowDataType.ZongEZhanbi) && (!IsDouble(capitalValue) || (double)capitalValue <= 0))
				{
					return double.NaN;
				}

				switch (_Type)
				{
					case CalculatorCapitalFlowDataType.LiuRu:
						return RoundSec(inputValue.Value);
					case CalculatorCapitalFlowDataType.LiuChu:
						return RoundSec(outputValue.Value);
					case CalculatorCapitalFlowDataType.JingE:
						return RoundSec(inputValue.Value - outputValue.Value);
					case CalculatorCapitalFlowDataType.JingEZhanbi:
						return RoundSec(((inputValue.Value - outputValue.Value) * 100) / (double)capitalValue);
					case CalculatorCapitalFlowDataType.ZongE:
						return RoundSec(inputValue.Value + outputValue.Value);
					case CalculatorCapitalFlowDataType.ZongEZhanbi:
						return RoundSec(((inputValue.Value + outputValue.Value) * 100) / (double)capitalValue);
				}
			}
			catch (Exception)
			{
			}

			return double.NaN;
		}
		#endregion
	}
}
