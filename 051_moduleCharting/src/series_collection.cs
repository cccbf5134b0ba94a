/*
 * Holds chart series in a list and finds one by exact name, returning the first match or null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Module.Charting
{
    public class series_collection : List<BaseSeries>
	{

        // 查找指定的组件对象
        BaseSeries find_series(string name)
        {
            foreach (BaseSeries any in this) if (any.name == name) return any;
            return null;
        }
	}
}
