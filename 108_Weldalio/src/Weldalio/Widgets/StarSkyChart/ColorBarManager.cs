/*
 * Turns a value range into legend bands and maps values to marker sizes. GetColorBarItems splits
 * minColor..maxColor into colored bands, each stored only by its upper bound. The lowest bound is
 * minColor itself, and in any non-empty result the last bound is exactly maxColor. Two menu types
 * get blue bands. Four others get red or green bands depending on sign, or a green-then-red split
 * at zero when the range crosses it. BinaryWile finds the first index in an ascending list whose
 * value reaches a key. GetSecuritySize gives a whole size capped at 80.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Widgets.StarSkyChart.Dto;
using Weldalio.Core;

namespace Weldalio.Widgets.StarSkyChart
{
    public class ColorBarManager
    {
        /// <summary>
        /// 根据菜单类型创建色彩条的内容
        /// </summary>
        /// <param name="type">菜单类型</param>
        /// <returns></returns>
        public static List<ColorBarItem> GetColorBarItems(StarSkyMenuType type, double maxColor, double minColor)
        {
            // The step is rounded to two decimals, so multiples of it can drift. The last band's
            // bound is maxColor itself rather than minColor + 5 * step, so it always matches
            // maxColor. For example, min 0 and max 10 give step 2 and bounds 2, 4, 6, 8, 10.
            var step = Math.Round((maxColor - minColor) / 5, 2);
            // Menu types not handled by the switch return this empty list.
            List<ColorBarItem> colors = new List<ColorBarItem>();
            switch (type)
            {
                // Blue runs from Blue10 at the low end to Blue6 at the high end, whatever the sign
                // of the values.
                case StarSkyMenuType.ChangeHands:
                case StarSkyMenuType.MarketValue:
                    {
                        colors = new List<ColorBarItem>()
                        {
                            new ColorBarItem {
                                ColorKey = BrushKeys.Blue10,
                                Max = minColor + step
                            },
                            new ColorBarItem {
                                ColorKey = BrushKeys.Blue9,
                                Max = minColor + 2 * step
                            },
                            new ColorBarItem {
                                ColorKey = BrushKeys.Blue8,
                                Max = minColor + 3 * step
                            },
                            new ColorBarItem {
                                ColorKey = BrushKeys.Blue7,
                                Max = minColor + 4 * step
                            },
                            new ColorBarItem {
                                ColorKey = BrushKeys.Blue6,
                                Max = maxColor
                            }
                        };
                        break;
                    }
                case StarSkyMenuType.RisePercentage:
                case StarSkyMenuType.PERatio:
                case StarSkyMenuType.NetProfit:
                case StarSkyMenuType.OperatingIncome:
                    {
                        // minColor >= 0 is tested first, so a range from 0 to 0 gets red bands. An
                        // all-positive range goes Red10 up to Red6; an all-negative range goes
                        // Green6 up to Green10.
                        if (minColor >= 0)
                        {
                            colors = new List<ColorBarItem>()
                            {
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Red10,
                                    Max = minColor + step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Red9,
                                    Max = minColor + 2 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Red8,
                                    Max = minColor + 3 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Red7,
                                    Max = minColor + 4 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Red6,
                                    Max = maxColor
                                }
                            };
                        }
                        else if (maxColor <= 0)
                        {
                            colors = new List<ColorBarItem>()
                            {
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Green6,
                                    Max = minColor + step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Green7,
                                    Max = minColor + 2 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Green8,
                                    Max = minColor + 3 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Green9,
                                    Max = minColor + 4 * step
                                },
                                new ColorBarItem {
                                    ColorKey = BrushKeys.Green10,
                                    Max = maxColor
                                }
                            };
                        }
                        else
                        {
                            // This branch is reached only when minColor < 0 < maxColor, so
                            // maxMinCrossValue is positive and the division is never by zero.
                            // ratio compares the positive span to the negative span.
                            var maxMinCrossValue = Math.Abs(minColor);
                            var ratio = Math.Round(maxColor / maxMinCrossValue, 2);
                            // Sides of similar size get seven bands split 3/4 or 4/3, with zero as
                            // a fixed bound. A ratio of exactly 0.33 falls to the last branch, and
                            // exactly 3 falls to the next one.
                            if (ratio > 0.33 && ratio < 3)
                            {
                                // The larger positive side gets four bands. For example, min -3
                                // and max 6 give ratio 2, negaStep 1 and posiStep 1.5, so the
                                // bounds are -2, -1, 0, 1.5, 3, 4.5, 6.
                                if (maxColor > maxMinCrossValue)
                                {
                                    var posiStep = Math.Round(maxColor / 4, 2);
                                    var negaStep = Math.Round(maxMinCrossValue / 3, 2);
                                    colors = new List<ColorBarItem>()
                                    {
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green6,
                                            Max = minColor + negaStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green8,
                                            Max = minColor + 2 * negaStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green9,
                                            Max = 0
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red10,
                                            Max = 0 + posiStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red9,
                                            Max = 0 + 2 * posiStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red8,
                                            Max = 0 + 3 * posiStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red6,
                                            Max = maxColor
                                        }
                                    };
                                }
                                else
                                {
                                    // Here |minColor| >= maxColor, including equal sides, so the
                                    // negative side gets four bands. For example, min -8 and max 3
                                    // give ratio 0.38, negaStep 2 and posiStep 1, so the bounds
                                    // are -6, -4, -2, 0, 1, 2, 3.
                                    var posiStep = Math.Round(maxColor / 3, 2);
                                    var negaStep = Math.Round(maxMinCrossValue / 4, 2);
                                    colors = new List<ColorBarItem>()
                                    {
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green6,
                                            Max = minColor + negaStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green8,
                                            Max = minColor + 2 * negaStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green9,
                                            Max = minColor + 3 * negaStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Green10,
                                            Max = 0
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red9,
                                            Max = 0 + posiStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red8,
                                            Max = 0 + 2 * posiStep
                                        },
                                        new ColorBarItem {
                                            ColorKey = BrushKeys.Red6,
                                            Max = maxColor
                                        }
                                    };
                                }
                            }
                            else if (ratio >= 3)
                            {
                                // The positive span is at least three times the negative one,
                                // giving two negative bands and five positive ones. For example,
                                // min -1 and max 10 give negaStep 0.5 and posiStep 2, so the
                                // bounds are -0.5, 0, 2, 4, 6, 8, 10.
                                var posiStep = Math.Round(maxColor / 5, 2);
                                var negaStep = Math.Round(maxMinCrossValue / 2, 2);
                                colors = new List<ColorBarItem>()
                                {
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green6,
                                        Max = minColor + negaStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green8,
                                        Max = 0
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red10,
                                        Max = 0 + posiStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red9,
                                        Max = 0 + 2 * posiStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red8,
                                        Max = 0 + 3* posiStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red7,
                                        Max = 0 + 4 * posiStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red6,
                                        Max = maxColor
                                    }
                                };
                            }
                            else
                            {
                                // A ratio of 0.33 or less gives five negative bands and two
                                // positive ones. For example, min -10 and max 2 give ratio 0.2,
                                // negaStep 2 and posiStep 1, so the bounds are -8, -6, -4, -2, 0,
                                // 1, 2.
                                var posiStep = Math.Round(maxColor / 2, 2);
                                var negaStep = Math.Round(maxMinCrossValue / 5, 2);
                                colors = new List<ColorBarItem>()
                                {
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green6,
                                        Max = minColor + negaStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green7,
                                        Max = minColor + 2* negaStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green8,
                                        Max = minColor + 3* negaStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green9,
                                        Max = minColor + 4* negaStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Green10,
                                        Max = 0
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red10,
                                        Max = 0 + posiStep
                                    },
                                    new ColorBarItem {
                                        ColorKey = BrushKeys.Red8,
                                        Max = maxColor
                                    }
                                };
                            }
                        }
                        break;
                    }
            }

            return colors;
        }

        /// <summary>
        /// Searches between low and high of an ascending list for the first element &gt;= key. For
        /// example, [2, 4, 6, 8, 10] with low 0, high 4 and key 5 returns 2. A mid at Count - 1 or
        /// beyond is returned without any comparison, so keys above the last element get the last
        /// index: key 11 walks mid 2, 3, 4 and returns 4.
        /// </summary>
        public static int BinaryWile(List<double> array, int low, int high, double key)
        {
            // If every element equals key, the answer is high. An empty list also passes this test
            // and returns high unchanged.
            if (array.All(p => p == key))
            {
                return high;
            }
            while (low <= high)
            {
                int mid = (low + high) / 2;
                // This index is returned as is, even if the element there is below key.
                if (mid >= array.Count() - 1)
                {
                    return mid;
                }

                // Index 0 has no left neighbour, so the result is 0 when the first element already
                // reaches key and 1 otherwise. For example, key 1 in the list above moves high to
                // 1 and then returns 0.
                if (mid == 0)
                {
                    return array[0] >= key ? 0 : 1;
                }

                if (array[mid] >= key && array[mid - 1] < key)
                {
                    return mid;
                }
                else if (array[mid] < key)
                {
                    low = mid + 1;
                }
                else if (array[mid - 1] >= key)
                {
                    high = mid - 1;
                }
                else
                {
                    return -1;
                }
            }
            // The range is exhausted here, or low was already greater than high on entry.
            return -1;
        }

        /// <summary>
        /// 获取标的的Size
        /// </summary>
        /// <param name="sizeField">选择器字段编码</param>
        /// <param name="maxSize">最大尺寸</param>
        /// <param name="minSize">最小尺寸</param>
        /// <param name="value">当前值</param>
        /// <returns></returns>
        public static int GetSecuritySize((StarSkyMenuType Type, Weldalio.Core.Field fieldId) sizeField, double maxSize, double minSize, double value)
        {
            // A size that is not for ChangeHands or MarketValue, has no field, or has a negative
            // value gets the base size 10.
            if (sizeField.fieldId == null ||((sizeField.Type != StarSkyMenuType.ChangeHands && sizeField.Type != StarSkyMenuType.MarketValue) || value < 0))
            {
                return 10;
            }
            else
            {
                // A spread above 8 times, after rounding, uses linear scaling between 10 and 80;
                // narrower spreads use whole multiples of minSize.
                if (Math.Round(maxSize / minSize) > 8)
                {
                    if (value == maxSize)
                    {
                        return 80;
                    }
                    else if (value == minSize)
                    {
                        return 10;
                    }
                    // For example, min 1, max 20 and value 10.5 give 70 * 9.5 / 19 + 10 = 45. The
                    // cast truncates toward zero.
                    int result = (int)(70 * (value - minSize) / (maxSize - minSize) + 10);
                    if (result <= 80)
                    {
                        return result;
                    }
                    else
                    {
                        return 80;
                    }
                }
                else
                {
                    if (value == minSize)
                    {
                        return 10;
                    }
                    // The division is truncated before multiplying, so sizes step by 10. For
                    // example, min 2 and value 7 give 3 * 10 = 30, and any value below minSize
                    // gives 0.
                    int result = (int)(value / minSize) * 10;

                    if (result <= 80)
                    {
                        return result;
                    }
                    else
                    {
                        return 80;
                    }
                }

            }
        }
    }
}
