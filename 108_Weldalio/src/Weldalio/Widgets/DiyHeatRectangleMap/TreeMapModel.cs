/*
 * Turns a map of keyed values into treemap items whose Size is an area share of a width-by-height
 * background. Absolute values are used, so negative inputs take space too. With ifSmooth the
 * values are first pulled toward each other while keeping their total, so the sizes still add up
 * to the full area. The items are created with empty bounds for a layout step to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.DiyHeatRectangleMap
{
    public class RectModel
    {
        public double OffsetX { set; get; }

        public double OffsetY { set; get; }

        public double Width { set; get; }

        public double Heighth { set; get; }

        /// <summary>
        /// Gives 1 for a square and grows as the rectangle gets more elongated; a zero side gives
        /// infinity.
        /// </summary>
        public double AspectRatio()
        {
            return Math.Max(Width / Heighth, Heighth / Width);
        }
    }

    public class TreeMapItem
    {
        public RectModel Bounds { set; get; } = new RectModel();

        public double Size { set; get; }

        public string Id { set; get; }

        public double SortValue { set; get; }

        public double DisplayValue { set; get; }

        public string DisplayTitle { set; get; }

    }

    public class TreeMapModel
    {
        public TreeMapModel(Dictionary<string, double> dicValues, double width, double height, bool ifSmooth = false)
        {
            TreeMapItems = new List<TreeMapItem>();
            var bgArea = width * height;
            // An all-zero dictionary makes this total zero, and every Size then comes out NaN.
            var sourceTotalStockValue = dicValues.Sum(p => Math.Abs(p.Value));
            var sourceValues = dicValues;
            if (ifSmooth)
            {
                sourceValues = GetSmoothSourceRatioList(dicValues);
            }
            foreach (var key in dicValues.Keys)
            {
                // Example: width 100, height 50 and values A=30, B=-20 give a total of 50 and
                // sizes 3000 and 2000.
                TreeMapItems.Add(new TreeMapItem
                {
                    Size = bgArea / sourceTotalStockValue * Math.Abs(sourceValues[key]),
                    Id = key
                });
            }

        }


        /// <summary>
        /// 给数据源添加权重（保证最大值和最小值的差距不是1000倍，而是5倍之类的效果）
        /// </summary>
        /// <param name="dicValues"></param>
        /// <returns></returns>
        private Dictionary<string, double> GetSmoothSourceRatioList(Dictionary<string, double> dicValues)
        {
            //为了还能呈现占比关系，就加权，虽然做了加权后就做到了占比关系不对等，但的确是更符合用户要求。
            var sourceTotalStockValue = dicValues.Sum(p => Math.Abs(p.Value));
            // Half the mean absolute value: each item gets this as a floor, and the other half of
            // the total is shared by the original proportions.
            var smoothCount = sourceTotalStockValue / (dicValues.Count * 2);
            var newRatioDic = new Dictionary<string, double>();
            foreach (var key in dicValues.Keys)
            {
                // Example: A=90 and B=10 give total 100 and smoothCount 25, so A=25+50*0.9=70 and
                // B=25+50*0.1=30; the 9:1 split becomes 7:3 and the sum stays 100.
                newRatioDic[key] = smoothCount + smoothCount * dicValues.Count * (Math.Abs(dicValues[key]) / sourceTotalStockValue);
            }
            return newRatioDic;
        }
        public List<TreeMapItem> TreeMapItems { get; set; }
    }
}
