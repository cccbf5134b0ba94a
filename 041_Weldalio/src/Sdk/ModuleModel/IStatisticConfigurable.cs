/*
 * Fetches statistic data for a rectangle passed by ref, so an implementation may change the
 * caller's Rect, and adds or removes a statistic.
 */
using System;
using System.Windows;
namespace Weldalio.Sdk.ModuleModel
{

	public interface IStatisticConfigurable
	{
		base_statistic_data get_statistic_data(ref Rect rect);

		base_statistic_data get_start_statistic_data(ref Rect rect);

		base_statistic_data get_start_statistic_data(DateTime start, DateTime end, ref Rect rect);

		void add_statistic(Rect rect);

		void remove_statistic();
	}
}
