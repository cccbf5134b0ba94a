/*
 * Static store for drawline settings: default brush keys, opacities and text styles, lookup tables
 * keyed by short tool keys, and persistence of the user's custom tool list in an INI file. The
 * static constructor builds the INI and JSON paths from DrawLineControler.Current.AccountStorage;
 * without it the paths stay null and only an error is logged. LoadCustomDrawlineToolList and
 * GetInitProfile read section "config" through GetPrivateProfileString under _sync, treating the
 * "-1" default as missing, while SaveCustomDrawlineTools and SaveInitProfile write through
 * WritePrivateProfileString. The dictionaries share the same tool keys, so a new tool needs an
 * entry in each table that should know it.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using System.Linq;
using static Weldalio.DrawLineLib.ConfigModels.DrawlineConfigNames;
using static Weldalio.UI.Theming.WinApi;

namespace Weldalio.DrawLineLib
{
    public static class DrawlineConfigSetting
    {
        /// <summary>
        /// Section name used by every INI read and write below.
        /// </summary>
        private static string _configName = "config";
        /// <summary>
        /// Taken by the two reading methods; SaveInitProfile writes without it.
        /// </summary>
        private static object _sync = new object();

        /// <summary>
        /// 自选画线列表
        /// </summary>
        public static List<string> CustomDrawlinesKeys { get; private set; } = new List<string>();

        /// <summary>
        /// 默认画线笔刷色
        /// </summary>
        public static string DefaultLineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 默认线条透明度
        /// </summary>
        public static double DefaultLineOpacity { get; set; } = 1;

        /// <summary>
        /// 画线默认线宽
        /// </summary>
        public static double DefaultLineThickness { get; set; } = 1;

        /// <summary>
        /// 默认背景是否显示
        /// </summary>
        public static bool DefaultBackgroundVisible { get; set; } = true;

        /// <summary>
        /// 背景笔刷色
        /// </summary>
        public static string DefaultBackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        ///     背景透明度
        /// </summary>
        public static double DefaultBackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        ///     默认虚线样式 默认：0（实线）
        /// </summary>
        public static int DefaultDashLineType { get; set; } = 0;

        /// <summary>
        ///     文字字体颜色
        /// </summary>
        public static string DefaultTextFontBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        ///     文字边框颜色
        /// </summary>
        public static string DefaultTextBorderBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        ///     文字背景颜色
        /// </summary>
        public static string DefaultTextBackgroundBrushKey { get; set; } = BrushKeys.F1;

        /// <summary>
        ///     文字背景透明度
        /// </summary>
        public static double DefaultTextBackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 引出线边框颜色
        /// </summary>
        public static string DefaultCalloutBorderBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 引出线文字字体颜色
        /// </summary>
        public static string DefaultCalloutFontBrushKey { get; set; } = BrushKeys.Gray9;

        /// <summary>
        /// 引出线文字背景颜色
        /// </summary>
        public static string DefaultCalloutBackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 引出线文字背景透明度
        /// </summary>
        public static double DefaultCalloutBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 向上箭头引出线文字字体颜色
        /// </summary>
        public static string DefaultArrowMarkUpFontBrushKey { get; set; } = BrushKeys.Red6;

        /// <summary>
        /// 向上箭头引出线文字背景颜色
        /// </summary>
        public static string DefaultArrowMarkUpBackgroundBrushKey { get; set; } = BrushKeys.Red6;

        /// <summary>
        /// 向上箭头引出线文字背景透明度
        /// </summary>
        public static double DefaultArrowMarkUpBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 向下箭头引出线文字字体颜色
        /// </summary>
        public static string DefaultArrowMarkDownFontBrushKey { get; set; } = BrushKeys.Green6;

        /// <summary>
        /// 向下箭头引出线文字背景颜色
        /// </summary>
        public static string DefaultArrowMarkDownBackgroundBrushKey { get; set; } = BrushKeys.Green6;

        /// <summary>
        /// 向下箭头引出线文字背景透明度
        /// </summary>
        public static double DefaultArrowMarkDownBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 箭头位置标注箭头字体颜色
        /// </summary>
        public static string DefaultArrowMarkerFontBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 箭头位置标注箭头背景颜色
        /// </summary>
        public static string DefaultArrowMarkerBackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 箭头位置标注箭头背景透明度
        /// </summary>
        public static double DefaultArrowMarkerBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 文字字体名称
        /// </summary>
        public static string DefaultTextFamilyName { get; set; } = Theme.Fonts.DefaultFontFamily.ToString();

        /// <summary>
        /// 文字字号
        /// </summary>
        public static double DefaultTextFontSize { get; set; } = Theme.Fonts.Normal;

        /// <summary>
        /// 默认是否显示文字边框
        /// </summary>
        public static bool DefaultTextBorderVisible { get; set; } = false;

        /// <summary>
        /// 文字粗体
        /// </summary>
        public static bool DefaultTextBold { get; set; } = false;

        /// <summary>
        /// 文字下划线
        /// </summary>
        public static bool DefaultTextUnderline { get; set; } = false;

        /// <summary>
        /// Full path of config.ini in the account's config directory, set by the static
        /// constructor; while it is null, File.Exists returns false, so the readers fall back to
        /// the default list or an empty string.
        /// </summary>
        public static string UserConfigPath { get; set; }

        /// <summary>
        /// Path of NewLineDefaultProperty.json in the same directory, assigned alongside
        /// UserConfigPath and null under the same condition.
        /// </summary>
        public static string DrawlineDefaultPropertyFilePath { get; set; }

        /// <summary>
        /// 所有of画线工具项缩写
        /// </summary>
        public static Dictionary<string, string> AllZiZhuDic = new Dictionary<string, string> {
            {"straightline","aipc_drawline_straight_line" },
            {"halfline","aipc_drawline_ray" },
            {"xianduan","aipc_drawline_trend_line" },
            {"arrow","aipc_drawline_arrow" },
            {"shuiping","aipc_drawline_horizontal_line" },
            {"chuizhi","aipc_drawline_vertical_line" },
            {"pingxing","aipc_drawline_parallel_channel" },
            {"channel","aipc_drawline_channel_line" },
            {"pathline","aipc_drawline_polyline" },
            {"graffiti","aipc_drawline_brush" },
            {"regressionline","aipc_drawline_regression_trend" },
            { "rectangel","aipc_drawline_rectangle" },
            { "circle","aipc_drawline_ellipse" },
            { "truecircle","aipc_drawline_circle" },
            { "resistancearchline","aipc_drawline_resistance" },
            { "triangle","aipc_drawline_triangle" },
            { "period", "aipc_drawline_cyclic_lines"},
            { "fib_period", "aipc_drawline_fib_time_zone"},
            { "golden_line", "aipc_drawline_fib_retracement"},
            { "jiang_en", "aipc_drawline_gann_fan"},
            { "3lang", "aipc_drawline_eliott_wave3"},
            { "5lang", "aipc_drawline_eliott_wave5"},
            { "8lang", "aipc_drawline_eliott_wave8"},
            { "amplitudeRuler", "aipc_drawline_price_range"},
            { "timeRuler", "aipc_drawline_date_range"},
            { "waveRuler", "aipc_drawline_wave_measure"},
            { "speed", "aipc_drawline_speed_resistance"},
            { "targetmeasureline", "aipc_drawline_target_measure"},
            { "newboxline", "aipc_drawline_box_line"},
            { "percentageline", "aipc_drawline_percentage_retracement"},
            { "flagchannelline", "aipc_drawline_triangle_pattern"},
            { "andrewpichforkline", "aipc_drawline_andrews"},
            { "fenceline", "aipc_drawline_grid_lines"},
            { "texticon", "aipc_drawline_text"},
            { "callout", "aipc_drawline_note"},
            { "arrowmarkup", "aipc_drawline_arrow_up"},
            { "arrowmarkdown", "aipc_drawline_arrow_down"},
            { "arrowmark", "aipc_drawline_arrow_marker"},
        };

        /// <summary>
        /// 所有of为toolType字典
        /// </summary>
        public static Dictionary<string, ToolType> ToolTypeDictionary = new Dictionary<string, ToolType> {
            {"straightline",ToolType.StraightLine},
            {"halfline",ToolType.HalfLine},
            {"xianduan",ToolType.Line},
            {"arrow",ToolType.ArrowLine},
            {"shuiping",ToolType.HorizonLine},
            {"chuizhi",ToolType.VerticalLine},
            {"pingxing",ToolType.ParallelLine},
            {"channel",ToolType.ChannelLine},
            { "rectangel",ToolType.Rectangle},
            { "circle",ToolType.Ellipse },
            { "period", ToolType.PeriodLine},
            { "fib_period", ToolType.FibPeriodLine},
            { "golden_line", ToolType.GoldenSectionLine},
            { "jiang_en", ToolType.JiangEnAngleLine},
            { "3lang", ToolType.Lang3Line},
            { "5lang", ToolType.Lang5Line},
            { "8lang", ToolType.Lang8Line},
            { "amplitudeRuler", ToolType.AmplitudeRuler},
            { "timeRuler", ToolType.TimeRuler},
            { "waveRuler", ToolType.WaveRuler},
            { "speed", ToolType.SpeedResistance},
            { "texticon", ToolType.Text},
            { "pathline", ToolType.PathLine},
            { "fenceline", ToolType.FenceLine},
            { "andrewpichforkline", ToolType.AndrewPichforkLine},
            { "targetmeasureline", ToolType.TargetMeasureLine},
            { "truecircle", ToolType.TrueCircle },
            { "newboxline",ToolType.NewBoxLine },
            { "resistancearchline", ToolType.ResistanceArchLine},
            { "callout", ToolType.Callout},
            { "arrowmarkup", ToolType.ArrowMarkUp},
            { "arrowmarkdown", ToolType.ArrowMarkDown},
            { "arrowmark", ToolType.ArrowMarker},
            { "triangle", ToolType.Triangle},
            { "graffiti", ToolType.Graffiti},
            { "regressionline", ToolType.RegressionTrend},
            { "percentageline", ToolType.PercentageLine},
            { "flagchannelline", ToolType.FlagChannelLine},
        };

        /// <summary>
        /// 画线工具集
        /// </summary>
        public static Dictionary<string, string> AllToolDic = new Dictionary<string, string>
        {
            {"moredrawline","aipc_drawline_more_drawings" },
            {"lianxu","aipc_drawline_drawing_mode" },
            {"cixi","aipc_drawline_magnet_mode" },
            {"crossperioddrawline","aipc_drawline_cross_period" },
            {"visible", "aipc_drawline_show_all"},
            {"hide", "aipc_drawline_hide_all"},
            {"delete", "aipc_drawline_remove_all"},
        };

        /// <summary>
        /// 所有of画下面画线显示和隐藏状态未加载时的名称配置文件
        /// </summary>
        public static Dictionary<string, string> AllNameGeometryDic = new Dictionary<string, string> {
            {"straightline", "Drawline.Type.StraightLine" },
            {"halfline", "Drawline.Type.HalfLine" },
            {"xianduan", "Drawline.Type.XianDuan" },
            {"arrow", "Drawline.Type.Arrow" },
            {"shuiping", "Drawline.Type.ShuiPing" },
            {"chuizhi", "Drawline.Type.ChuiZhi" },
            {"pingxing", "Drawline.Type.PingXing" },
            { "rectangel", "Drawline.Type.Rectangle"},
            { "circle", "Drawline.Type.Circle"},
            { "period","Drawline.Type.Period"},
            { "fib_period", "Drawline.Type.FibPeriod"},
            { "golden_line", "Drawline.Type.GoldenLine" },
            { "jiang_en", "Drawline.Type.JiangEn" },
            { "3lang", "Drawline.Type.3lang" },
            { "5lang", "Drawline.Type.5lang" },
            { "8lang", "Drawline.Type.8lang" },
            { "amplitudeRuler", "Drawline.Type.AmplitudeRuler" },
            { "timeRuler", "Drawline.Type.TimeRuler" },
            { "waveRuler", "Drawline.Type.WaveRuler" },
            { "speed", "Drawline.Type.Speed"},
            {"channel","Drawline.Type.Channel"},
            { "texticon", "Drawline.Type.Text" },
            { "pathline", "Drawline.Type.PathLine" },
            { "truecircle", "Drawline.Type.TrueCircle"},
            { "resistancearchline", "Drawline.Type.ResistanceArchLine" },
            { "targetmeasureline", "Drawline.Type.TargetMeasureLine" },
            { "newboxline", "Drawline.Type.NewBoxLine"},
            { "andrewpichforkline", "Drawline.Type.AndrewPichForkLine" },
            { "fenceline", "Drawline.Type.FenceLine" },
            { "callout", "Drawline.Type.Callout" },
            { "arrowmarkup", "Drawline.Type.ArrowMarkUp" },
            { "arrowmarkdown", "Drawline.Type.ArrowMarkDown"},
            { "arrowmark", "Drawline.Type.ArrowMark" },
            {"moredrawline","Drawline.Tool.More" },
            {"lianxu","Drawline.Tool.LianXu" },
            {"cixi","Drawline.Tool.CiXi" },
            {"crossperioddrawline","Drawline.Tool.CrossPeriodDrawLine" },
            {"collapsed", "Drawline.Tool.Collapsed"},
            {"visible", "Drawline.Tool.Visible"},
            {"Hide", "Drawline.Tool.Hide"},
            {"delete", "Drawline.Tool.Delete"},
            {"tip","Drawline.Tool.Tip" },
            { "graffiti", "Drawline.Type.Graffiti"},
            { "regressionline", "Drawline.Type.RegressionLine"},
            { "triangle", "Drawline.Type.Triangle"},
            { "percentageline", "Drawline.Type.Percentage"},
            { "bullprofitlossline", "Drawline.Type.BullProfitLoss"},
            { "bearprofitlossline", "Drawline.Type.BearProfitLoss"},
            { "flagchannelline", "Drawline.Type.FlagChannel"},
        };

        /// <summary>
        /// Each of these keys also appears in AllZiZhuDic, ToolTypeDictionary and
        /// AllNameGeometryDic.
        /// </summary>
        public static readonly List<string> NewLineKeys = new List<string>
        {
            "graffiti","regressionline","triangle","percentageline","flagchannelline",
        };

        //在副图上不支持展示的画线
        public static readonly List<ToolType> DeputNoSupportTypes = new List<ToolType>
        {
            ToolType.RegressionTrend,
            ToolType.BearProfitLine,
            ToolType.BullProfitLine,
            ToolType.NewBoxLine,
        };

        /// <summary>
        /// Static initializers run before this body, so every table and default already exists
        /// here. The check runs once, on first use of the class; AccountStorage injected after that
        /// does not set the paths.
        /// </summary>
        static DrawlineConfigSetting()
        {
            if (DrawLineControler.Current.AccountStorage != null)
            {
                // Both files sit in AccountStorage.UserConfigDirectory, with Path.Combine
                // supplying the separator.
                UserConfigPath = Path.Combine(DrawLineControler.Current.AccountStorage.UserConfigDirectory, "config.ini");
                DrawlineDefaultPropertyFilePath = Path.Combine(DrawLineControler.Current.AccountStorage.UserConfigDirectory, "NewLineDefaultProperty.json");
            }
            else
            {
                // The logger may itself be null, hence the conditional call.
                var loger = ToolSet.Current.Logger;
                loger?.Error("DrawlineConfigSetting:Please inject the AccountStorage interface!");
            }
        }

        #region Config
        /// <summary>
        /// 加载画线自选工具
        /// </summary>
        public static void LoadCustomDrawlineToolList()
        {
            // Clears the list first, so the result reflects only the file or the defaults.
            lock (_sync)
            {
                CustomDrawlinesKeys.Clear();
                if (File.Exists(UserConfigPath))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    // Reads at most 1024 characters into sb, and a missing key yields the "-1"
                    // default.
                    GetPrivateProfileString(_configName, ToolBarBtn2, "-1", sb, 1024, UserConfigPath);
                    // Trailing null characters left in the buffer are trimmed before the value is
                    // checked.
                    string red = sb.ToString().TrimEnd('\0');
                    if (!string.IsNullOrEmpty(red) && red != "-1")
                    {
                        // Empty items are dropped, so the trailing comma written by
                        // SaveCustomDrawlineTools adds nothing.
                        string[] splits = red.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var item in splits)
                        {
                            // Any "chengya" entry is stored as "straightline"; other items are
                            // kept as read, including duplicates and keys the dictionaries lack.
                            CustomDrawlinesKeys.Add(item == "chengya" ? "straightline" : item);
                        }
                    }
                }
                // A missing file, a missing key, "-1" or a value of only commas leaves the list
                // empty and selects these ten defaults.
                if (CustomDrawlinesKeys.Count <= 0)
                {
                    CustomDrawlinesKeys = new List<string>
                    {
                        "straightline", "xianduan", "pingxing", "rectangel", "fib_period", "golden_line", "jiang_en", "timeRuler", "waveRuler","texticon"
                    };
                }
            }
        }

        /// <summary>
        /// 保存自选画线工具
        /// </summary>
        public static void SaveCustomDrawlineTools()
        {
            // Puts a comma after each key, so straightline and xianduan become
            // "straightline,xianduan,"; an empty list writes an empty string, which the next load
            // treats as no custom list and replaces with the defaults.
            string temp = "";
            foreach (var item in CustomDrawlinesKeys)
            {
                temp += item + ",";
            }
            SaveInitProfile(DrawlineConfigNames.ToolBarBtn2, temp);
        }

        /// <summary>
        /// 获取配置文件 键对应的值
        /// </summary>
        public static string GetInitProfile(string key)
        {
            lock (_sync)
            {
                // Returns string.Empty for a missing file, a missing key, an empty value or a
                // stored "-1", so callers cannot tell these cases apart.
                if (File.Exists(UserConfigPath))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    GetPrivateProfileString(_configName, key, "-1", sb, 1024, UserConfigPath);
                    string red = sb.ToString().TrimEnd('\0');
                    if (!string.IsNullOrEmpty(red) && red != "-1")
                    {
                        return red;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存配置文件项
        /// </summary>
        public static void SaveInitProfile(string key, string value)
        {
            // The written value is what GetInitProfile and LoadCustomDrawlineToolList return the
            // next time they read the same key.
            WritePrivateProfileString(_configName, key, value, UserConfigPath);
        }
        #endregion

        /// <summary>
        /// trend画线的ID
        /// </summary>
        public const int TRENDPERIODID = 8192;

        /// <summary>
        /// week画线的ID
        /// </summary>
        public const int WEEKPERIODID = 20 * 1024;

        /// <summary>
        /// Month画线的ID
        /// </summary>
        public const int MONTHPERIODID = 24 * 1024;

        /// <summary>
        /// Year画线的ID
        /// </summary>
        public const int YEARPERIODID = 28 * 1024;
    }
}
