/*
 * Holds the fixed catalogue of multi-period chart layouts and stores, for each user account and
 * page, the chosen layout group option and the chosen layout index. The two static tables are read
 * as one flat list, L1 entries first and then L2, so a layout is identified by its position in
 * that list. The highest position a user may reach depends on whether the passport is at level 2.
 * Settings live in INI files under users\<account>\index_setting in the base directory:
 * MutilPeriod.ini keeps each page's option, and MutilPeriod{option}.ini keeps each page's layout
 * index for that option, so callers read the option first and pass it to the index methods. Reads
 * clamp or fall back to defaults on missing files, unparsable values or exceptions, and writes
 * create the folder when needed.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Theming;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 多周期K线业务帮助类
    /// </summary>
    public class MutilPeriodLayoutConfig
    {
        /// <summary>
        /// 布局配置
        /// </summary>
        public static readonly List<List<LayoutConfig>> L1MENULAYOUT = new List<List<LayoutConfig>>()
        {
            // 新二图
            new List<LayoutConfig>
            {
                // Each DefaultPeriod string lists one comma-separated period per chart, so its
                // entry count matches ChartCount in every layout of both tables.
                // GetDefaultPeriodByIndex hands the string out unparsed.
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowTwoCol","MutilPeriod.Tip.OneRowTwoCol","-1,5",1,2,LayoutType.Rank, 2, "OneRowTwoCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TowRowOneCol","MutilPeriod.Tip.TowRowOneCol","-1,5",2,1,LayoutType.Rank, 2,"TwoRowOneCol"),
            },

            // 新三图
            new List<LayoutConfig>
            {
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowThreeCol","MutilPeriod.Tip.OneRowThreeCol","-1,5,11",1,3,LayoutType.Rank, 3, "OneRowThreeCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeRowOneCol","MutilPeriod.Tip.ThreeRowOneCol","-1,5,11",3,1,LayoutType.Rank, 3, "ThreeRowOneCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneLeftTwoRight","MutilPeriod.Tip.OneLeftTwoRight","-1,5,11",1,2,LayoutType.LeftRight, 3, "OneLeftTwoRight"){LayoutModelType = 4},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneUpTwoDown","MutilPeriod.Tip.OneUpTwoDown","-1,5,11",1,2,LayoutType.UpDown,3, "OneUpTwoDown"){LayoutModelType = 5},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoLeftOneRight","MutilPeriod.Tip.TwoLeftOneRight","-1,5,11",2,1,LayoutType.LeftRight, 3, "TwoLeftOneRight"){LayoutModelType = 2},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoUpOneDown","MutilPeriod.Tip.TwoUpOneDown","-1,5,11",2,1,LayoutType.UpDown, 3, "TwoUpOneDown"){LayoutModelType = 8},
            },

            // 新四图
            new List<LayoutConfig>
            {
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowFourCol","MutilPeriod.Tip.OneRowFourCol","-1,5,11,12",1,4,LayoutType.Rank, 4, "OneRowFourCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowTwoCol","MutilPeriod.Tip.TwoRowTwoCol","-1,5,11,12",2,2,LayoutType.Rank, 4, "TwoRowTwoCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneLeftThreeRight","MutilPeriod.Tip.OneLeftThreeRight","-1,5,11,12",1,3,LayoutType.LeftRight, 4, "OneLeftThreeRight"){LayoutModelType = 1},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneUpThreeDown","MutilPeriod.Tip.OneUpThreeDown","-1,5,11,12",1,3,LayoutType.UpDown, 4,"OneUpThreeDown"){LayoutModelType = 6},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeLeftOneRight","MutilPeriod.Tip.ThreeLeftOneRight","-1,5,11,12",3,1,LayoutType.LeftRight, 4, "ThreeLeftOneRight"){LayoutModelType = 14},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeUpOneDown","MutilPeriod.Tip.ThreeUpOneDown","-1,5,11,12",3,1,LayoutType.UpDown, 4, "ThreeUpOneDown"){LayoutModelType = 10},
            },

            // 新五图
            new List<LayoutConfig>
            {
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowFiveCol","MutilPeriod.Tip.OneRowFiveCol","-1,5,11,12,13",1,5,LayoutType.Rank, 5, "OneRowFiveCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoUpThreeDown","MutilPeriod.Tip.TwoUpThreeDown","-1,5,11,12,13",2,3,LayoutType.UpDown, 5, "TwoUpThreeDown"){LayoutModelType = 9},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneLeftFourRight","MutilPeriod.Tip.OneLeftFourRight","-1,5,11,12,13",1,4,LayoutType.LeftRight, 5, "OneLeftFourRight"){LayoutModelType = 15},
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneUpFourDown","MutilPeriod.Tip.OneUpFourDown","-1,5,11,12,13",1,4,LayoutType.UpDown, 5, "OneUpFourDown"){LayoutModelType = 7},
            },

            // 新六图
            new List<LayoutConfig>
            {
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowSixCol","MutilPeriod.Tip.OneRowSixCol","-1,5,11,12,13,14",1,6,LayoutType.Rank, 6, "OneRowSixCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowThreeCol","MutilPeriod.Tip.TwoRowThreeCol","-1,5,11,12,13,14",2,3,LayoutType.Rank, 6, "TwoRowThreeCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeRowTwoCol","MutilPeriod.Tip.ThreeRowTwoCol","-1,5,11,12,13,14",3,2,LayoutType.Rank, 6, "ThreeRowTwoCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneBigFiveSmall","MutilPeriod.Tip.OneBigFiveSmall","-1,5,11,12,13,14",1,5,LayoutType.Special, 6, "OneBigFiveSmall"){LayoutModelType = 13},
            },
        };

        /// <summary>
        /// Must equal the number of entries in L1MENULAYOUT (2 + 6 + 6 + 4 + 4 = 22).
        /// GetLayoutLimit subtracts one from it to get the last L1 flat index, 21.
        /// </summary>
        private static readonly int L1_LAYOUT_COUNT = 22;

        /// <summary>
        /// 布局配置
        /// </summary>
        public static readonly List<List<LayoutConfig>> L2MENULAYOUT = new List<List<LayoutConfig>>
        {
            // 新七图
            new List<LayoutConfig>
            {
                // GetLayout appends these groups after all of L1, so this first entry,
                // OneRowSevenCol, has flat index 22.
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowSevenCol","MutilPeriod.Tip.OneRowSevenCol","-1,5,11,12,13,14,15",1,7,LayoutType.Rank, 7, "OneRowSevenCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.OneRowEightCol","MutilPeriod.Tip.OneRowEightCol","-1,5,11,12,13,14,15,16",1,8,LayoutType.Rank, 8, "OneRowEightCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowFourCol","MutilPeriod.Tip.TwoRowFourCol","-1,5,11,12,13,14,15,16",2,4,LayoutType.Rank, 8, "TwoRowFourCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.FourRowTwoCol","MutilPeriod.Tip.FourRowTwoCol","-1,5,11,12,13,14,15,16",4,2,LayoutType.Rank, 8, "FourRowTwoCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeRowThreeCol","MutilPeriod.Tip.ThreeRowThreeCol","-1,5,11,12,13,14,15,16,18",3,3,LayoutType.Rank, 9, "ThreeRowThreeCol"),
            },

            // 新九图 
            new List<LayoutConfig>
           {
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowFiveCol","MutilPeriod.Tip.TwoRowFiveCol","-1,5,11,12,13,14,15,16,18,19",2,5,LayoutType.Rank, 10, "TwoRowFiveCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowSixCol","MutilPeriod.Tip.TwoRowSixCol","-1,5,11,12,13,14,15,16,18,19,5,5",2,6,LayoutType.Rank, 12, "TwoRowSixCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.ThreeRowFourCol","MutilPeriod.Tip.ThreeRowFourCol","-1,5,11,12,13,14,15,16,18,19,5,5",3,4,LayoutType.Rank, 12, "ThreeRowFourCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TwoRowSevenCol","MutilPeriod.Tip.TwoRowSevenCol","-1,5,11,12,13,14,15,16,18,19,5,5,5,5",2,7,LayoutType.Rank, 14, "TwoRowSevenCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.TowRowEightCol","MutilPeriod.Tip.TowRowEightCol","-1,5,11,12,13,14,15,16,18,19,5,5,5,5,5,5",2,8,LayoutType.Rank, 16, "TwoRowEightCol"),
                new LayoutConfig( @"DrawingGroup.MutilPeriod.FourRowFourCol","MutilPeriod.Tip.FourRowFourCol","-1,5,11,12,13,14,15,16,18,19,5,5,5,5,5,5",4,4,LayoutType.Rank, 16, "FourRowFourCol"),
           }
        };

        /// <summary>
        /// This is the total across both tables, 22 from L1 plus 5 + 6 from L2, so the last flat
        /// index a level-2 user can reach is 32.
        /// </summary>
        private static readonly int L2_LAYOUT_COUNT = 33;

        /// <summary>
        /// 从配置文件读取布局
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static int GetSelectOption(string pageName)
        {
            // This default is returned when the page name is empty or nothing usable is stored.
            var option = 1;
            if (string.IsNullOrEmpty(pageName))
            {
                return option;
            }
            try
            {
                // The path depends on the logged-in account, so each user keeps separate settings.
                // Any failure while building the path or parsing the file is caught below.
                var path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + CurrentToken.Info.Account +
                           "\\index_setting\\MutilPeriod.ini";
                if (!File.Exists(path)) return option;
                var ini = WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.EscapeIniString);
                // Reads a section and a key that are both named pageName_SelectOption, with "-1"
                // as the default when absent. When the text does not parse, TryParse leaves option
                // at 0.
                if (!int.TryParse(ini_file.GetPrivateProfileString(ini, $"{pageName}_SelectOption",
                        $"{pageName}_SelectOption", "-1"), out option) || option == -1)
                {
                    // Only the SHSZ page falls back to the older SelectIndex entry, which defaults
                    // to "1". For any other page, option stays at 0 or -1 here and the clamp below
                    // raises it to 1.
                    if (pageName == QuotationLayoutKeys.SHSZ &&
                        !int.TryParse(ini_file.GetPrivateProfileString(ini, "SelectIndex", "SelectIndex", "1"), out option))
                    {
                        option = 1;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is reported to the APM center and swallowed. Option keeps whatever
                // value it had and is still clamped below.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLayoutConfig",
                    Business = "GetSelectOption",
                },e);
            }
            // Forces the result into 1..3 whatever path was taken. For example, a stored 0 or -1
            // becomes 1 and a stored 7 becomes 3.
            option = Math.Max(1, Math.Min(option, 3));
            return option;
        }

        /// <summary>
        /// 保存pageName的option(1,2,3)到MutilPeriod.ini配置文件
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="option"></param>
        public static void SaveSelectOption(string pageName, int option)
        {
            try
            {
                if (string.IsNullOrEmpty(pageName))
                {
                    return;
                }
                var user=CurrentToken.Info.Account;
                var userFloderPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user + "\\"+"index_setting\\";
                // Creates users\<account>\index_setting\ under the base directory when it is
                // absent, so the profile write has a folder to write into.
                if(!Directory.Exists(userFloderPath))
                {
                    Directory.CreateDirectory(userFloderPath);
                }
                var path = userFloderPath + "MutilPeriod.ini";
                // Writes through the profile API with byte arrays encoded by
                // WeldalioHelper.GbkEncoding; the section and the key are both
                // pageName_SelectOption. The option is stored without a range check, and
                // GetSelectOption clamps it when it is read back.
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes($"{pageName}_SelectOption"),
                    WeldalioHelper.GbkEncoding.GetBytes($"{pageName}_SelectOption"),
                    WeldalioHelper.GbkEncoding.GetBytes(option.ToString()), path);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLayoutConfig",
                    Business = "GetSelectOption",
                },e);
            }
        }

        /// <summary>
        /// 根据会员等级获取布局最大个数
        /// </summary>
        /// <returns></returns>
        public static int GetLayoutLimit()
        {
            // Returns the highest valid flat index, not a count. Users whose passport is not level
            // 2 get 21, so only L1 layouts are reachable; level-2 users get 32, which covers both
            // tables.
            if (!CurrentToken.AuthPassport.IsLevel2())
            {
                return L1_LAYOUT_COUNT - 1;
            }
            return L2_LAYOUT_COUNT - 1;
        }

        /// <summary>
        /// 根据布局下标获取周期
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetDefaultPeriodByIndex(int index)
        {
            // Out-of-range indices resolve through GetLayoutByIndex, so they yield the first L1
            // layout's "-1,5".
            return GetLayoutByIndex(index).DefaultPeriod;
        }

        /// <summary>
        /// 根据布局下标确定创建控件个数
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetDefaultChartCount(int index)
        {
            // For example, index 9 (TwoRowTwoCol) gives 4, and an out-of-range index gives 2.
            return GetLayoutByIndex(index).ChartCount;
        }

        /// <summary>
        /// 根据布局下标获取布局
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static LayoutConfig GetLayoutByIndex(int index)
        {
            // Indices outside 0..GetLayoutLimit() fall back to the first L1 layout (OneRowTwoCol).
            // For example, index 25 gives that layout for a user without level 2.
            if (index < 0 || index > GetLayoutLimit())
            {
                return L1MENULAYOUT[0][0];
            }
            return GetLayout(index);
        }

        /// <summary>
        /// 根据布局下标获取布局详情
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private static LayoutConfig GetLayout(int index)
        {
            // Walks the L1 groups followed by the L2 groups, with temp holding how many layouts
            // came before the current group. For example, index 19 passes groups of 2, 6, 6 and 4,
            // so temp reaches 18; then 18 + 4 > 19 selects row[1] of the fifth group,
            // TwoRowThreeCol.
            var temp = 0;

            var layoutConfig = L1MENULAYOUT.Concat(L2MENULAYOUT);
            foreach (var row in layoutConfig)
            {
                if (temp + row.Count > index)
                {
                    return row[index - temp];
                }
                temp += row.Count;
            }
            // Reached when the index is not below the combined count of both tables.
            return L1MENULAYOUT[0][0];
        }

        /// <summary>
        /// 获取页面的选择布局,根据不同page使用不同的选中逻辑
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static int GetPageSelectIndex(string pageName,int option)
        {
            var index = -1;
            // Default index per option, traced through GetLayout: 1 gives 0 (OneRowTwoCol), 2
            // gives 9 (TwoRowTwoCol), 3 gives 19 (TwoRowThreeCol), and any other option gives 1
            // (TwoRowOneCol).
            var defaultValue = option switch
            {
                1 => 0,
                2 => 9,
                3 => 19,
                _ => 1,
            };
            if (string.IsNullOrEmpty(pageName))
            {
                return defaultValue;
            }
            try
            {
                // Each option has its own file, so the same page can keep a different index under
                // options 1, 2 and 3.
                var path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + CurrentToken.Info.Account + $"\\index_setting\\MutilPeriod{option}.ini";
                if (!File.Exists(path)) return defaultValue;
                var ini = WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.EscapeIniString);
                // A missing, unparsable or -1 entry leaves index at -1 unless the SHSZ legacy
                // lookup below succeeds. That -1 is then replaced by the default at the range
                // check.
                if (!int.TryParse(ini_file.GetPrivateProfileString(ini, $"{pageName}_SelectIndex",
                        $"{pageName}_SelectIndex", "-1"), out var miniIndex) || miniIndex == -1)
                {
                    //兼容之前保存数据
                    if (QuotationLayoutKeys.SHSZ == pageName)
                    {
                        // For legacy SHSZ settings, the Config/MutilCount string is mapped to a
                        // flat layout index when it is one of the keys in OldConfigToNewConfig.
                        var mutilLayoutString = ini_file.GetPrivateProfileString(ini, "Config", "MutilCount", "");
                        //判断旧配置是不是当前配置的下标,即判断旧版本是不是保存了当前配置
                        if (!string.IsNullOrEmpty(mutilLayoutString) &&
                            OldConfigToNewConfig.TryGetValue(mutilLayoutString, out var newMiniIndex))
                        {
                            index = newMiniIndex;
                        }
                    }
                }
                else
                {
                    index = miniIndex;
                }
            }
            catch (Exception e)
            {
                // On an exception, index takes the default, which the range check below leaves
                // unchanged.
                index = defaultValue;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLinkConfig",
                    Business = "GetPageSelectIndex",
                },e);
            }
            // Any stored index beyond the current user's limit is replaced by the option's
            // default. So an index above 21 falls back whenever it is read for a user without
            // level 2.
            if (index < 0 || index > GetLayoutLimit())
            {
                index = defaultValue;
            }
            return index;
        }

        /// <summary>
        /// 判断旧版本布局,对旧的配置文件进行兼容判断
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static bool CanUseOldConfig(string pageName,int option)
        {
            // True only for the SHSZ page when the given number equals one of
            // OldConfigToNewConfig's values (0, 1, 2, 9 or 19). No file is read here.
            return pageName == QuotationLayoutKeys.SHSZ &&
                   OldConfigToNewConfig.Values.Contains(option);
        }

        /// <summary>
        /// 保存页面的布局下标
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="index"></param>
        public static void SavePageSelectIndex(string pageName,int option,int index)
        {
            // Negative indices or options and an empty page name are ignored. There is no
            // upper-bound check here; GetPageSelectIndex replaces out-of-range values when
            // reading.
            if (index < 0 || option<0 || string.IsNullOrEmpty(pageName))
            {
                return;
            }
            try
            {
                var account=CurrentToken.Info.Account;
                var userFloderPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\"+"index_setting\\";
                if(!Directory.Exists(userFloderPath))
                {
                    Directory.CreateDirectory(userFloderPath);
                }
                var path = userFloderPath + $"MutilPeriod{option}.ini";
                // Uses the same encoded byte-array write as SaveSelectOption, keyed by
                // pageName_SelectIndex in the option's own file.
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes($"{pageName}_SelectIndex"),
                    WeldalioHelper.GbkEncoding.GetBytes($"{pageName}_SelectIndex"),
                    WeldalioHelper.GbkEncoding.GetBytes(index.ToString()), path);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLinkConfig",
                    Business = "SavePageSelectIndex",
                },e);
            }
        }
        
        /// <summary>
        /// Maps legacy Config/MutilCount strings to positions in the flat layout list. The values
        /// 0, 1, 2, 9 and 19 resolve to OneRowTwoCol, TwoRowOneCol, OneRowThreeCol, TwoRowTwoCol
        /// and TwoRowThreeCol. Both GetPageSelectIndex and CanUseOldConfig read this map.
        /// </summary>
        private static readonly Dictionary<string, int> OldConfigToNewConfig = new Dictionary<string, int>()
        {
            {"2_1", 0},
            {"1_2", 1},
            {"3_1", 2},
            {"2_2", 9},
            {"3_2", 19},
        };
    }

    /// <summary>
    /// 多周期布局配置
    /// </summary>
    public class LayoutConfig
    {
        /// <summary>
        /// 布局标识
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 图标模板
        /// </summary>
        public string IconKey { get; set; }

        /// <summary>
        /// 提示模板
        /// </summary>
        public string TipKey { get; set; }

        /// <summary>
        /// 行数
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Column count. For Rank entries, Row * Col equals ChartCount. For LeftRight, UpDown and
        /// Special entries, Row and Col instead add up to ChartCount; for example,
        /// OneLeftThreeRight uses 1 and 3 for 4 charts.
        /// </summary>
        public int Col { get; set; }

        /// <summary>
        /// 此控件指定的默认周期
        /// </summary>
        public string DefaultPeriod { get; set; }

        /// <summary>
        /// 行列类型
        /// </summary>
        public LayoutType LayoutType { get; set; }

        /// <summary>
        /// 数量下标
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 布局图标样式类型
        /// </summary>
        public int LayoutModelType { get; set; }

        /// <summary>
        /// 图表数量
        /// </summary>
        public int ChartCount { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: icon key, tip key, default periods,
        /// rows, columns, layout type, chart count, then Key. No table entry passes index, so Index
        /// is 0 for every layout shown. LayoutModelType is set only by object initializers and
        /// stays 0 for all Rank entries.
        /// </summary>
        public LayoutConfig(string iconKey, string tipKey, string defaultPeriod, int row, int col, LayoutType layoutType, int chartCount,string key, int index = 0)
        {
            IconKey = iconKey;
            TipKey = tipKey;
            DefaultPeriod = defaultPeriod;
            LayoutType = layoutType;
            Col = col;
            Row = row;
            ChartCount = chartCount;
            Key = key;
            Index = index;
        }
    }
}
