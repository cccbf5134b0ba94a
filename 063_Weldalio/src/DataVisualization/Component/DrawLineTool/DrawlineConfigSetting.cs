/*
 * Holds the drawing-line tool settings as static state: per-account file paths, tables that map
 * keys to display names and to "Drawline.*" strings, style defaults for new drawings, and the
 * user's custom toolbar key list. The static constructor builds the paths from the current
 * account's name, so that token has to be available when the class is first used.
 * LoadCustomDrawlineToolList fills CustomDrawlinesKeys from one value in the INI file under the
 * section named by _configName. SaveCustomDrawlineTools writes the list back through
 * SaveInitProfile as a comma-joined string. GetInitProfile and SaveInitProfile read and write any
 * other key in the same section and file.
 */
using Weldalio.UI;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    internal static class DrawlineConfigSetting
    {
        #region 文件存储路径

        public static string UserConfigPath { get; set; }

        /// <summary>
        /// Per-account JSON path, set by the static constructor; nothing in this class reads it.
        /// </summary>
        public static string NewDrawlineDefaultPropertyFilePath { get; set; }

        /// <summary>
        /// Shared JSON path under the modules folder; it doesn't depend on the account.
        /// </summary>
        public static string DrawlineDefaultPropertyFilePath { get; set; }

        #endregion

        /// <summary>
        /// Serves both as the INI section name and as the file name stem of UserConfigPath.
        /// </summary>
        private const string _configName = "config";

        /// <summary>
        /// Ordered toolbar keys. LoadCustomDrawlineToolList may replace the list with a new
        /// instance, so a reference held from before a load can go stale.
        /// </summary>
        public static List<string> CustomDrawlinesKeys
        {
            get => _customDrawlinesKeys;
            private set => _customDrawlinesKeys = value;
        }

        /// <summary>
        /// Maps drawing-type keys to display names. Its keys overlap AllNameGeometryDic, but
        /// "bullprofitlossline" and "bearprofitlossline" appear only in that other table.
        /// </summary>
        public static readonly Dictionary<string, string> AllZiZhuDic = new Dictionary<string, string>() {
            { "straightline"      , "直线"},
            { "halfline"          , "射线"},
            { "xianduan"          , "线段"},
            { "arrow"             , "箭头线段"},
            { "shuiping"          , "水平线"},
            { "chuizhi"           , "垂直线"},
            { "pingxing"          , "平行线"},
            { "channel"           , "通道线"},
            { "pathline"          , "折线"},
            { "graffiti"          , "自由画线"},
            { "regressionline"    , "线性回归带"},
            { "rectangel"         , "矩形"},
            { "circle"            , "椭圆"},
            { "truecircle"        , "圆形"},
            { "resistancearchline", "圆弧形"},
            { "triangle"          , "三角形"},
            { "period"            , "等周期线"      },
            { "fib_period"        , "斐波那契周期线" },
            { "golden_line"       , "黄金分割线"    }  ,
            { "jiang_en"          , "江恩角度线"  }   ,
            { "3lang"             , "三浪线"      },
            { "5lang"             , "五浪线"      },
            { "8lang"             , "八浪线"      },
            { "amplitudeRuler"    , "幅度尺"     },
            { "timeRuler"         , "时间尺"      },
            { "waveRuler"         , "波浪尺"      },
            { "speed"             , "速阻线"      },
            { "targetmeasureline" , "度量目标线" },
            { "newboxline"        , "箱体线" },
            { "percentageline"    , "百分比回撤线" },
            { "flagchannelline"   , "旗形通道线" },
            { "andrewpichforkline", "安德鲁音叉线" },
            { "fenceline"         , "栅形线" },
            { "texticon"          , "文本"      },
            { "callout"           , "注释"      },
            { "arrowmarkup"       , "上涨箭头"  },
            { "arrowmarkdown"     , "下跌箭头" },
            { "arrowmark"         , "趋势箭头"  }
        };

        /// <summary>
        /// Maps toolbar function keys to display names. "collapsed" and "Hide" exist in
        /// AllNameGeometryDic but not here.
        /// </summary>
        public static readonly Dictionary<string, string> AllToolDic = new Dictionary<string, string>()
        {
            { "moredrawline",        "更多画线"},
            { "lianxu",              "连续画线"},
            { "cixi",                "画线节点自动吸附"},
            { "crossperioddrawline", "跨周期画线"},
            { "visible",             "隐藏显示"},
            { "delete",              "全部删除"}
        };

        /// <summary>
        /// Maps drawing and tool keys to strings of the form "Drawline.Type.*" or
        /// "Drawline.Tool.*". Lookups use the default case-sensitive comparer, so mixed-case keys
        /// such as "Hide" and "amplitudeRuler" must be matched exactly.
        /// </summary>
        public static readonly Dictionary<string, string> AllNameGeometryDic = new Dictionary<string, string>()
        {
            { "straightline"      , "Drawline.Type.StraightLine"       },
            { "halfline"          , "Drawline.Type.HalfLine"           },
            { "xianduan"          , "Drawline.Type.XianDuan"           },
            { "arrow"             , "Drawline.Type.Arrow"              },
            { "shuiping"          , "Drawline.Type.ShuiPing"           },
            { "chuizhi"           , "Drawline.Type.ChuiZhi"            },
            { "pingxing"          , "Drawline.Type.PingXing"           },
            { "rectangel"         , "Drawline.Type.Rectangle"          },
            { "circle"            , "Drawline.Type.Circle"             },
            { "period"            , "Drawline.Type.Period"             },
            { "fib_period"        , "Drawline.Type.FibPeriod"          },
            { "golden_line"       , "Drawline.Type.GoldenLine"         },
            { "jiang_en"          , "Drawline.Type.JiangEn"            },
            { "3lang"             , "Drawline.Type.3lang"              },
            { "5lang"             , "Drawline.Type.5lang"              },
            { "8lang"             , "Drawline.Type.8lang"              },
            { "amplitudeRuler"    , "Drawline.Type.AmplitudeRuler"     },
            { "timeRuler"         , "Drawline.Type.TimeRuler"          },
            { "waveRuler"         , "Drawline.Type.WaveRuler"          },
            { "speed"             , "Drawline.Type.Speed"              },
            { "channel"           , "Drawline.Type.Channel"            },
            { "texticon"          , "Drawline.Type.Text"               },
            { "pathline"          , "Drawline.Type.PathLine"           },
            { "truecircle"        , "Drawline.Type.TrueCircle"         },
            { "resistancearchline", "Drawline.Type.ResistanceArchLine" },
            { "targetmeasureline" , "Drawline.Type.TargetMeasureLine"  },
            { "newboxline"        , "Drawline.Type.NewBoxLine"         },
            { "andrewpichforkline", "Drawline.Type.AndrewPichForkLine" },
            { "fenceline"         , "Drawline.Type.FenceLine"          },
            { "callout"           , "Drawline.Type.Callout"            },
            { "arrowmarkup"       , "Drawline.Type.ArrowMarkUp"        },
            { "arrowmarkdown"     , "Drawline.Type.ArrowMarkDown"      },
            { "arrowmark"         , "Drawline.Type.ArrowMark"          },
            { "graffiti"          , "Drawline.Type.Graffiti"           },
            { "regressionline"    , "Drawline.Type.RegressionLine"     },
            { "triangle"          , "Drawline.Type.Triangle"           },
            { "percentageline"    , "Drawline.Type.Percentage"         },
            { "bullprofitlossline", "Drawline.Type.BullProfitLoss"     },
            { "bearprofitlossline", "Drawline.Type.BearProfitLoss"     },
            { "flagchannelline"   , "Drawline.Type.FlagChannel"        },

            { "moredrawline"       , "Drawline.Tool.More"               },
            { "lianxu"             , "Drawline.Tool.LianXu"             },
            { "cixi"               , "Drawline.Tool.CiXi"               },
            { "crossperioddrawline", "Drawline.Tool.CrossPeriodDrawLine"},
            { "collapsed"          , "Drawline.Tool.Collapsed"          },
            { "visible"            , "Drawline.Tool.Visible"            },
            { "Hide"               , "Drawline.Tool.Hide"               },
            { "delete"             , "Drawline.Tool.Delete"             }
        };

        private static List<string> _customDrawlinesKeys = new List<string>();

        /// <summary>
        /// Style defaults grouped by kind: line, filled background, text, callout and the three
        /// arrow markers. Each starts from a theme brush key and can be overwritten at run time.
        /// </summary>
        public static string DefaultLineBrushKey { get; set; } = BrushKeys.Yellow6;
        public static double DefaultLineOpacity { get; set; } = 1;
        public static double DefaultLineThickness { get; set; } = 1;
        public static int DefaultDashLineType { get; set; } = 0;
        public static bool DefaultBackgroundVisible { get; set; } = true;

        public static string DefaultBackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public static double DefaultBackgroundOpacity { get; set; } = 0.15;

        public static string DefaultTextFontBrushKey { get; set; } = BrushKeys.Yellow6;
        public static string DefaultTextBorderBrushKey { get; set; } = BrushKeys.Yellow6;
        public static bool DefaultTextBorderVisible { get; set; } = false;
        public static string DefaultTextBackgroundBrushKey { get; set; } = BrushKeys.F1;
        public static double DefaultTextBackgroundOpacity { get; set; } = 0.15;
        public static bool DefaultTextBold { get; set; } = false;
        public static bool DefaultTextUnderline { get; set; } = false;

        public static string DefaultCalloutBorderBrushKey { get; set; } = BrushKeys.Blue6;
        public static string DefaultCalloutFontBrushKey { get; set; } = BrushKeys.Gray9;
        public static string DefaultCalloutBackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        public static double DefaultCalloutBackgroundOpacity { get; set; } = 1;

        public static string DefaultArrowMarkUpFontBrushKey { get; set; } = BrushKeys.Red6;
        public static string DefaultArrowMarkUpBackgroundBrushKey { get; set; } = BrushKeys.Red6;
        public static double DefaultArrowMarkUpBackgroundOpacity { get; set; } = 1;

        public static string DefaultArrowMarkDownFontBrushKey { get; set; } = BrushKeys.Green6;
        public static string DefaultArrowMarkDownBackgroundBrushKey { get; set; } = BrushKeys.Green6;
        public static double DefaultArrowMarkDownBackgroundOpacity { get; set; } = 1;

        public static string DefaultArrowMarkerFontBrushKey { get; set; } = BrushKeys.Blue6;
        public static string DefaultArrowMarkerBackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        public static double DefaultArrowMarkerBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// Read from Theme once, when the type is initialized, so a later theme change doesn't
        /// update these two values.
        /// </summary>
        public static string DefaultTextFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public static double DefaultTextFontSize { get; set; } = Theme.Fonts.Normal;

        /// <summary>
        /// Runs once, on first access to the class. It joins the raw account string into two paths
        /// under the application base directory. If reading the token throws, the type fails to
        /// initialize and stays unusable for the rest of the process.
        /// </summary>
        static DrawlineConfigSetting()
        {
            var account = NewProtocol.CurrentToken.Info.Account;
            UserConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{account}\\DrawLineData\\{_configName}.ini");
            NewDrawlineDefaultPropertyFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{account}\\DrawLineData\\NewLineDefaultProperty.json");
            DrawlineDefaultPropertyFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"modules\\DrawLine_Config\\DrawLineDefaultProperty.json");
        }

        /// <summary>
        /// 加载自定义画线工具条内容
        /// </summary>
        public static void LoadCustomDrawlineToolList()
        {
            // Clearing first means a missing file or an absent value falls through to the built-in
            // defaults below, rather than keeping the previous list.
            CustomDrawlinesKeys.Clear();
            if (File.Exists(UserConfigPath))
            {
                // "-1" is the default returned when the key is absent. Both "-1" and an empty
                // string are treated as "no saved list".
                var result = ini_file.GetPrivateProfileString(_configName, DrawlineConfigNames.ToolBarBtn2, "-1", UserConfigPath);
                if (!string.IsNullOrEmpty(result) && result != "-1")
                {
                    // A trailing comma, as written by SaveCustomDrawlineTools, yields an empty
                    // last key that is skipped.
                    var keys = result.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var key in keys)
                    {
                        // A stored "chengya" key is loaded as "straightline". All other keys are
                        // added as they are, without removing unknown keys or duplicates.
                        if (key == "chengya")
                            CustomDrawlinesKeys.Add("straightline");
                        else
                            CustomDrawlinesKeys.Add(key);
                    }
                }
            }
            // Fallback of ten keys, used when nothing valid was loaded. It is assigned as a new
            // list instance and is not written back to the file here.
            if (CustomDrawlinesKeys.Count <= 0)
                CustomDrawlinesKeys = new List<string>
                {
                    "straightline",
                    "xianduan",
                    "pingxing",
                    "rectangel",
                    "fib_period",
                    "golden_line",
                    "jiang_en",
                    "timeRuler",
                    "waveRuler",
                    "texticon",
                };
        }

        /// <summary>
        /// Builds a comma-terminated string, e.g. ["straightline","xianduan"] becomes
        /// "straightline,xianduan,". An empty list writes "", which the next load treats as absent
        /// and replaces with the defaults.
        /// </summary>
        public static void SaveCustomDrawlineTools()
        {
            var result = "";
            foreach (var item in CustomDrawlinesKeys)
            {
                result += $"{item},";
            }
            SaveInitProfile(DrawlineConfigNames.ToolBarBtn2, result);
        }

        /// <summary>
        /// Returns string.Empty when the file is missing, when the key is absent, or when the
        /// stored value is "" or "-1". A caller can't tell these cases apart.
        /// </summary>
        public static string GetInitProfile(string key)
        {
            if (File.Exists(UserConfigPath))
            {
                var result = ini_file.GetPrivateProfileString(_configName, key, "-1", UserConfigPath);
                if (!string.IsNullOrEmpty(result) && result != "-1")
                    return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes to the same section and file that GetInitProfile reads, so a value saved here can
        /// be read back under the same key.
        /// </summary>
        public static void SaveInitProfile(string key, string value)
        {
            WinApi.WritePrivateProfileString(_configName, key, value, UserConfigPath);
        }
    }
}
