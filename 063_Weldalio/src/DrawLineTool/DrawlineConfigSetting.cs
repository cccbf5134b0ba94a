/*
 * Holds the drawing-line tool's default styling values, config file paths, the key tables and the
 * user's custom toolbar list, all as static state on one class. Each drawing tool has a
 * DrawlineConfigNames key, which the tables map to a ToolType, a display name and a geometry
 * resource key; toolbar functions are keyed the same way for tooltips and geometry. The custom
 * toolbar is a list of those keys, filled by the load or refresh methods from the comma-separated
 * ToolBarBtn2 setting and written back by SaveCustomDrawlineTools. When the setting yields no
 * keys, a fixed default list of ten tools is used instead.
 */
using System;
using System.Collections.Generic;

using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.DrawLineTool.Util;
using System.Linq;

using System.Windows;
using System.IO;
using static Jalsavan.Sdk.AppService;
using Flight.Base;

namespace Weldalio.DrawLineTool
{
    /// <summary>
    /// All members are static, so every caller shares the same defaults and the same custom toolbar
    /// list.
    /// </summary>
    internal static class DrawlineConfigSetting
    {
        /// <summary>
        /// Set by the static constructor to config.ini inside DrawLineCommon.DrawLineFolder;
        /// LoadCustomDrawlineToolList only reads the toolbar setting when a file exists at this
        /// path.
        /// </summary>
        public static string UserConfigPath { get; set; }
        /// <summary>
        /// Set by the static constructor to NewLineDefaultProperty.json in the same folder; both
        /// paths have public setters and can be replaced after initialization.
        /// </summary>
        public static string NewDrawlineDefaultPropertyFilePath { get; set; }
        #region 画线工具栏默认值
        /// <summary>
        /// Colours are held as BrushKeys names rather than brushes, and opacities as doubles, for
        /// example 0.15 for the line background below.
        /// </summary>
        public static string DefaultLineBrushKey { get; set; } = BrushKeys.Yellow6;
        public static double DefaultLineOpacity { get; set; } = 1;
        public static double DefaultLineThickness { get; set; } = 1;
        public static int DefaultDashLineType { get; set; } = 0;

        public static bool DefaultBackgroundVisible { get; set; } = true;
        public static string DefaultBackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public static double DefaultBackgroundOpacity { get; set; } = 0.15;
        #endregion

        #region 文本默认值
        public static string DefaultTextFontBrushKey { get; set; } = BrushKeys.Yellow6;//默认文本字体颜色
        /// <summary>
        /// Read from Theme once, when the type is first initialized, so a later change to
        /// Theme.DefaultFontFamily does not reach this value unless it is set again.
        /// </summary>
        public static string DefaultTextFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public static double DefaultTextFontSize { get; set; } = Theme.Fonts.Normal;
        public static bool DefaultTextBorderVisible { get; set; } = false;
        public static string DefaultTextBorderBrushKey { get; set; } = BrushKeys.Yellow6;
        public static string DefaultTextBackgroundBrushKey { get; set; } = BrushKeys.F1;
        public static double DefaultTextBackgroundOpacity { get; set; } = 0.15;
        public static bool DefaultTextBold { get; set; } = false;
        public static bool DefaultTextUnderline { get; set; } = false;
        #endregion

        #region 注释默认值
        public static string DefaultCalloutBorderBrushKey { get; set; } = BrushKeys.Blue6;//默认注释边框颜色
        public static string DefaultCalloutFontBrushKey { get; set; } = BrushKeys.Gray9;//默认注释字体颜色
        public static string DefaultCalloutBackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        public static double DefaultCalloutBackgroundOpacity { get; set; } = 1;

        #endregion

        #region 箭头默认值
        public static string DefaultArrowMarkUpFontBrushKey { get; set; } = BrushKeys.Red6;//向上箭头
        public static string DefaultArrowMarkUpBackgroundBrushKey { get; set; } = BrushKeys.Red6;//向上箭头
        public static double DefaultArrowMarkUpBackgroundOpacity { get; set; } = 1;

        public static string DefaultArrowMarkDownFontBrushKey { get; set; } = BrushKeys.Green6;//向下箭头
        public static string DefaultArrowMarkDownBackgroundBrushKey { get; set; } = BrushKeys.Green6;
        public static double DefaultArrowMarkDownBackgroundOpacity { get; set; } = 1;

        public static string DefaultArrowMarkerFontBrushKey { get; set; } = BrushKeys.Blue6;//向MARK箭头
        public static string DefaultArrowMarkerBackgroundBrushKey { get; set; } = BrushKeys.Blue6;//向MARK箭头
        public static double DefaultArrowMarkerBackgroundOpacity { get; set; } = 1;
        #endregion

        /// <summary>
        /// Runs after all static field initializers; it joins the folder and the file names with a
        /// literal backslash separator.
        /// </summary>
        static DrawlineConfigSetting()
        {
            UserConfigPath = DrawLineCommon.DrawLineFolder + "\\config.ini";
            NewDrawlineDefaultPropertyFilePath = DrawLineCommon.DrawLineFolder + "\\NewLineDefaultProperty.json";
        }

        /// <summary>
        /// 定义了所有的自助画线着色器的快捷建
        /// </summary>
        public static readonly Dictionary<string, ToolType> AllZiZhuToolType = new Dictionary<string, ToolType>()
        {            
            {DrawlineConfigNames.StraightLine,ToolType.RuyiLine},
            {DrawlineConfigNames.HalfLine,ToolType.HalfLine},

            {DrawlineConfigNames.XianDuan,ToolType.DuanLine},
            { DrawlineConfigNames.Arrow, ToolType.Arrow},
            {DrawlineConfigNames.ShuipPing,ToolType.PingLine},
            {DrawlineConfigNames.ChuiZhi,ToolType.Orthogonal},
            {DrawlineConfigNames.PingXing,ToolType.MovingAverage},
            {DrawlineConfigNames.Channel,ToolType.Channel},
            {DrawlineConfigNames.Pathline, ToolType.PolyLine},

            {DrawlineConfigNames.Graffiti,ToolType.Graffiti},
            {DrawlineConfigNames.Regressionline,ToolType.Regression},
            {DrawlineConfigNames.Rectangel,ToolType.Rect},
            {DrawlineConfigNames.Circle,ToolType.Ellipse},
            {DrawlineConfigNames.Truecircle,ToolType.Round},
            {DrawlineConfigNames.ResistanceArchLine,ToolType.Arc},
            {DrawlineConfigNames.Triangle,ToolType.Triangle},

            {DrawlineConfigNames.Period,ToolType.LinearTimeRuler},
            {DrawlineConfigNames.FibPeriod,ToolType.FibTimeRuler},
            {DrawlineConfigNames.GoldenLine,ToolType.GoldenRatioLine},
            { DrawlineConfigNames.JiangEn, ToolType.JiangENJiaoDuLine},

            {DrawlineConfigNames.LangThree,ToolType.ThreeWaveLine},//\u4E09\u6D6A\u7EBF
            {DrawlineConfigNames.LangFive,ToolType.FiveWaveLine},//\u4E94\u6D6A\u7EBF
            {DrawlineConfigNames.LangEight,ToolType.EightWaveLine},//\u516B\u6D6A\u7EBF
            {DrawlineConfigNames.AmplitudeRuler,ToolType.FuDuChi},//\u5E45\u5EA6\u5C3A
            {DrawlineConfigNames.TimeRuler,ToolType.TimeRuler},
            {DrawlineConfigNames.WaveRuler,ToolType.WaveRuler},
            {DrawlineConfigNames.Speed,ToolType.SuZuXian},//\u901F\u963B\u7EBF
            {DrawlineConfigNames.TargetMeasureLine,ToolType.MeasurementTarget},//\u5EA6\u91CF\u76EE\u6807\u7EBF
            {DrawlineConfigNames.NewboxLine,ToolType.BoxLine},//\u7BB1\u4F53\u7EBF
            {DrawlineConfigNames.PercentageLine, ToolType.BaiFenbiLine},

            {DrawlineConfigNames.BullProfitLossLine, ToolType.BullProfitLossLine},
            {DrawlineConfigNames.BearProfitLossLine, ToolType.BearProfitLossLine},
            { DrawlineConfigNames.FlagChannelLine, ToolType.FlagChannel},
            { DrawlineConfigNames.AndrewPichForkLine, ToolType.HuiGui},
            { DrawlineConfigNames.FenceLine, ToolType.Fence},

            {DrawlineConfigNames.Texticon, ToolType.Icon},
            {DrawlineConfigNames.Callout, ToolType.Label},

            {DrawlineConfigNames.ArrowMarkup, ToolType.ArrowMarkup},
            {DrawlineConfigNames.ArrowMarkdown, ToolType.ArrowMarkdown},
            { DrawlineConfigNames.ArrowMark, ToolType.ArrowSigns},
        };

        /// <summary>
        /// Uses the same 40 keys as AllZiZhuToolType and maps each to the tool's display text.
        /// Because collection initializers call Add, a repeated key in any of these tables throws
        /// during type initialization and leaves the whole class unusable.
        /// </summary>
        public static readonly Dictionary<string, string> AllZiZhuDic = new Dictionary<string, string>()
        {
            {DrawlineConfigNames.StraightLine, "直线"},
            {DrawlineConfigNames.HalfLine, "射线"},
            {DrawlineConfigNames.XianDuan, "线段"},
            {DrawlineConfigNames.Arrow, "箭头线段"},
            {DrawlineConfigNames.ShuipPing, "水平线"},
            {DrawlineConfigNames.ChuiZhi, "垂直线"},
            {DrawlineConfigNames.PingXing, "平行线"},
            {DrawlineConfigNames.Channel, "通道线"},
            {DrawlineConfigNames.Pathline, "折线"},

            {DrawlineConfigNames.Graffiti, "自由画线"},
            {DrawlineConfigNames.Regressionline, "线性回归带"},
            {DrawlineConfigNames.Rectangel, "矩形"},
            {DrawlineConfigNames.Circle, "椭圆"},
            {DrawlineConfigNames.Truecircle,"圆形"},
            {DrawlineConfigNames.ResistanceArchLine,"圆弧形"},
            {DrawlineConfigNames.Triangle,"三角形"},


            {DrawlineConfigNames.Period,"等周期线"},
            {DrawlineConfigNames.FibPeriod,"斐波那契周期线"},
            {DrawlineConfigNames.GoldenLine,"黄金分割线"},
            {DrawlineConfigNames.JiangEn, "江恩角度线"},

            {DrawlineConfigNames.LangThree,"三浪线"},//三浪线
            {DrawlineConfigNames.LangFive,"五浪线"},//五浪线
            {DrawlineConfigNames.LangEight,"八浪线"}, //八浪线
            {DrawlineConfigNames.AmplitudeRuler,"幅度尺"},///幅度尺
            {DrawlineConfigNames.TimeRuler,"时间尺"},
            {DrawlineConfigNames.WaveRuler,"波浪尺"},
            {DrawlineConfigNames.Speed,"速阻线"},
            {DrawlineConfigNames.TargetMeasureLine,"度量目标线"},
            {DrawlineConfigNames.NewboxLine,"箱体线"},
            {DrawlineConfigNames.PercentageLine, "百分比回撤线"},

            { DrawlineConfigNames.BullProfitLossLine, "多头盈亏线"},
            { DrawlineConfigNames.BearProfitLossLine, "空头盈亏线"},
            { DrawlineConfigNames.FlagChannelLine, "旗形通道线"},
            { DrawlineConfigNames.AndrewPichForkLine, "安德鲁音叉线"},
            { DrawlineConfigNames.FenceLine, "栅形线"},

            {DrawlineConfigNames.Texticon, "文本"},
            {DrawlineConfigNames.Callout, "注释"},

            {DrawlineConfigNames.ArrowMarkup, "上涨箭头"},
            {DrawlineConfigNames.ArrowMarkdown, "下跌箭头"},
            { DrawlineConfigNames.ArrowMark, "趋势箭头"},
        };

        /// <summary>
        /// 定义了所有工具栏工具的提示文案
        /// </summary>
        public static readonly Dictionary<string, string> AllToolTipDic = new Dictionary<string, string>()
        {
            { DrawlineConfigNames.MoreDrawline, "更多画线"},
            { DrawlineConfigNames.LianXu, "连续画线"},
            { DrawlineConfigNames.CiXi, "画线节点自动吸附"},
            { DrawlineConfigNames.CrossPeriodTool, "跨周期画线"},
            { DrawlineConfigNames.Visible, "全部显示"},
            { DrawlineConfigNames.Hide, "全部隐藏"},
            { DrawlineConfigNames.Delete, "全部删除"},
            { DrawlineConfigNames.DrawLineCommunity, "画线社区"},
            { DrawlineConfigNames.PlanManager, "方案管理"},
            { DrawlineConfigNames.PlanShare, "分享"},
            { DrawlineConfigNames.MeasureTool, "测量工具"},
        };

        /// <summary>
        /// Covers the same 40 drawing-tool keys plus the 11 toolbar-function keys of AllToolTipDic,
        /// so a key from either table has a geometry resource key here; drawing tools use the Type
        /// prefix and toolbar functions the Tool prefix.
        /// </summary>
        public static readonly Dictionary<string, string> AllNameGeometryDic = new Dictionary<string, string>()
        {
            {DrawlineConfigNames.StraightLine,"GeometryGroup.Drawline.Type.StraightLine"},
            {DrawlineConfigNames.HalfLine,"GeometryGroup.Drawline.Type.HalfLine"},

            {DrawlineConfigNames.XianDuan,"GeometryGroup.Drawline.Type.XianDuan"},
            { DrawlineConfigNames.Arrow,"GeometryGroup.Drawline.Type.Arrow"},
            {DrawlineConfigNames.ShuipPing,"GeometryGroup.Drawline.Type.ShuiPing"},
            {DrawlineConfigNames.ChuiZhi,"GeometryGroup.Drawline.Type.ChuiZhi"},
            {DrawlineConfigNames.PingXing,"GeometryGroup.Drawline.Type.PingXing"},
            {DrawlineConfigNames.Rectangel,"GeometryGroup.Drawline.Type.Rectangle"},
            {DrawlineConfigNames.Circle,"GeometryGroup.Drawline.Type.Circle"},

            {DrawlineConfigNames.Period,"GeometryGroup.Drawline.Type.Period"},
            {DrawlineConfigNames.FibPeriod,"GeometryGroup.Drawline.Type.FibPeriod"},
            {DrawlineConfigNames.GoldenLine,"GeometryGroup.Drawline.Type.GoldenLine"},
            { DrawlineConfigNames.JiangEn,"GeometryGroup.Drawline.Type.JiangEn"},

            {DrawlineConfigNames.LangThree,"GeometryGroup.Drawline.Type.3lang"},//\u4E09\u6D6A\u7EBF
            {DrawlineConfigNames.LangFive,"GeometryGroup.Drawline.Type.5lang"},//\u4E94\u6D6A\u7EBF
            {DrawlineConfigNames.LangEight,"GeometryGroup.Drawline.Type.8lang"},//\u516B\u6D6A\u7EBF
            {DrawlineConfigNames.AmplitudeRuler,"GeometryGroup.Drawline.Type.AmplitudeRuler"},//\u5E45\u5EA6\u5C3A
            {DrawlineConfigNames.TimeRuler,"GeometryGroup.Drawline.Type.TimeRuler"},
            {DrawlineConfigNames.WaveRuler,"GeometryGroup.Drawline.Type.WaveRuler"},
            {DrawlineConfigNames.Speed,"GeometryGroup.Drawline.Type.Speed"},//\u901F\u963B\u7EBF
            {DrawlineConfigNames.Channel,"GeometryGroup.Drawline.Type.Channel"},

            {DrawlineConfigNames.Texticon,"GeometryGroup.Drawline.Type.Text"},
            {DrawlineConfigNames.Pathline,"GeometryGroup.Drawline.Type.PathLine"},
            {DrawlineConfigNames.Truecircle,"GeometryGroup.Drawline.Type.TrueCircle"},
            {DrawlineConfigNames.ResistanceArchLine,"GeometryGroup.Drawline.Type.ResistanceArchLine"},
            {DrawlineConfigNames.TargetMeasureLine,"GeometryGroup.Drawline.Type.TargetMeasureLine"},//\u5EA6\u91CF\u76EE\u6807\u7EBF
            {DrawlineConfigNames.NewboxLine,"GeometryGroup.Drawline.Type.NewBoxLine"},//\u7BB1\u4F53\u7EBF

            {DrawlineConfigNames.AndrewPichForkLine,"GeometryGroup.Drawline.Type.AndrewPichForkLine"},
            {DrawlineConfigNames.FenceLine,"GeometryGroup.Drawline.Type.FenceLine"},
            {DrawlineConfigNames.Callout,"GeometryGroup.Drawline.Type.Callout"},
            {DrawlineConfigNames.ArrowMarkup,"GeometryGroup.Drawline.Type.ArrowMarkUp"},
            {DrawlineConfigNames.ArrowMarkdown,"GeometryGroup.Drawline.Type.ArrowMarkDown"},
            {DrawlineConfigNames.ArrowMark,"GeometryGroup.Drawline.Type.ArrowMark"},
            { DrawlineConfigNames.Graffiti, "GeometryGroup.Drawline.Type.Graffiti"},
            {DrawlineConfigNames.Regressionline, "GeometryGroup.Drawline.Type.RegressionLine"},
            {DrawlineConfigNames.Triangle, "GeometryGroup.Drawline.Type.Triangle"},
            {DrawlineConfigNames.PercentageLine, "GeometryGroup.Drawline.Type.Percentage"},

            {DrawlineConfigNames.BullProfitLossLine, "GeometryGroup.Drawline.Type.BullProfitLoss"},
            {DrawlineConfigNames.BearProfitLossLine, "GeometryGroup.Drawline.Type.BearProfitLoss"},
            {DrawlineConfigNames.FlagChannelLine, "GeometryGroup.Drawline.Type.FlagChannel"},

            {DrawlineConfigNames.MoreDrawline, "GeometryGroup.Drawline.Tool.More"},
            {DrawlineConfigNames.LianXu, "GeometryGroup.Drawline.Tool.LianXu"},
            {DrawlineConfigNames.CrossPeriodTool, "GeometryGroup.Drawline.Tool.CrossPeriodDrawLine"},
            {DrawlineConfigNames.CiXi, "GeometryGroup.Drawline.Tool.CiXi"},
            {DrawlineConfigNames.Hide, "GeometryGroup.Drawline.Tool.Hide"},
            {DrawlineConfigNames.Visible, "GeometryGroup.Drawline.Tool.Visible"},
            {DrawlineConfigNames.Delete, "GeometryGroup.Drawline.Tool.Delete"},
            { DrawlineConfigNames.MeasureTool, "GeometryGroup.Drawline.Tool.MeasureTool"},
            { DrawlineConfigNames.DrawLineCommunity, "GeometryGroup.Drawline.Tool.DrawLineCommunity"},
            { DrawlineConfigNames.PlanManager, "GeometryGroup.Drawline.Tool.PlanManager"},
            { DrawlineConfigNames.PlanShare, "GeometryGroup.Drawline.Tool.PlanShare"},

        };

        #region 和周期有关的常量
        /// <summary>
        /// Each value is a multiple of 1024, for example 8 * 1024 = 8192 and 16 * 1024 = 16384; the
        /// plain IDs step by 4 * 1024, and SECONDPERIODID is MINUTEPERIODID plus 256, which gives
        /// 12544.
        /// </summary>
        public const int TRENDPERIODID = 8 * 1024;
        public const int MINUTEPERIODID = 12 * 1024;
        public const int SECONDPERIODID = 12 * 1024 + 256;
        public const int DAYPERIODID = 16 * 1024;
        public const int WEEKPERIODID = 20 * 1024;
        public const int MONTHPERIODID = 24 * 1024;
        public const int YEARPERIODID = 28 * 1024;
        #endregion



        /// <summary>
        /// The getter returns the live list, so callers can add to or remove from it directly, and
        /// SaveCustomDrawlineTools persists whatever it holds.
        /// </summary>
        public static List<string> CustomDrawlinesKeys
        {
            get
            {
                return _customDrawlinesKeys;
            }
            private set
            {
                _customDrawlinesKeys = value;
            }
        }

        /// <summary>
        /// Starts empty; LoadDefaultCustomDrawlineToolList replaces this instance rather than
        /// filling it, so a reference taken before that call keeps pointing at the earlier list.
        /// </summary>
        private static List<string> _customDrawlinesKeys = new List<string>();


        /// <summary>
        /// 加载自定义工具栏的画线工具
        /// </summary>
        public static void LoadCustomDrawlineToolList()
        {
            // Clearing first keeps keys from an earlier load from being appended to again.
            CustomDrawlinesKeys.Clear();

            //读取.ini的配置
            if (System.IO.File.Exists(UserConfigPath))
            {
                // The file check only gates the read; the value itself comes from ConfigAccessor's
                // ToolBarBtn2 property of DrawLineConfig.
                LoadCustomDrawlineToolListFromConfigValue(ConfigAccessor.GetProperty<DrawLineConfig, string>(s => s.Config.ToolBarBtn2));
            }
            
            // Covers a missing file, an empty or "-1" setting, and a setting holding only empty
            // items, for example ",,".
            if (CustomDrawlinesKeys.Count <= 0)
            {                
                LoadDefaultCustomDrawlineToolList();
            }
        }

        /// <summary>
        /// 刷新自定义工具栏的画线配置
        /// </summary>
        public static void RefreshCustomDrawlineToolListFromConfig()
        {
            // Same flow as LoadCustomDrawlineToolList but without the file-exists check, so the
            // setting is always read.
            CustomDrawlinesKeys.Clear();
            LoadCustomDrawlineToolListFromConfigValue(ConfigAccessor.GetProperty<DrawLineConfig, string>(s => s.Config.ToolBarBtn2));
            if (CustomDrawlinesKeys.Count <= 0)
            {
                LoadDefaultCustomDrawlineToolList();
            }
        }

        /// <summary>
        /// Appends to CustomDrawlinesKeys without clearing it, so callers must clear the list first
        /// to avoid duplicates.
        /// </summary>
        private static void LoadCustomDrawlineToolListFromConfigValue(string value)
        {
            // Both an empty value and "-1" add nothing, which makes the caller fall back to the
            // default list.
            if (string.IsNullOrEmpty(value) || value == "-1")
            {
                return;
            }
            else
            {
                // The trailing comma written by SaveCustomDrawlineTools leaves an empty last item,
                // which the check below skips. Items are not trimmed, so " xianduan" would be kept
                // with its leading space.
                string[] array = value.Split(',');
                foreach (var item in array)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Four tokens are translated into DrawlineConfigNames constants; for
                        // example "chengya,xianduan,,5lang," yields StraightLine, "xianduan" and
                        // LangFive.
                        switch (item)
                        {
                            case "chengya":
                                CustomDrawlinesKeys.Add(DrawlineConfigNames.StraightLine);
                                break;
                            case "3lang":
                                CustomDrawlinesKeys.Add(DrawlineConfigNames.LangThree);
                                break;
                            case "5lang":
                                CustomDrawlinesKeys.Add(DrawlineConfigNames.LangFive);
                                break;
                            case "8lang":
                                CustomDrawlinesKeys.Add(DrawlineConfigNames.LangEight);
                                break;
                            // Any other token is added as-is and is not checked against the
                            // tables, and a repeated token is added again.
                            default:
                                CustomDrawlinesKeys.Add(item);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list through the private setter instead of adding to the cleared list.
        /// </summary>
        private static void LoadDefaultCustomDrawlineToolList()
        {
            // Written as literal strings, not DrawlineConfigNames constants, so each must equal a
            // constant's value to match a key in the tables above.
            CustomDrawlinesKeys = new List<string>()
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
        /// Stores keys in the form LoadCustomDrawlineToolListFromConfigValue reads. A key loaded
        /// from "chengya" is written back as the StraightLine constant's value, not as "chengya".
        /// </summary>
        public static void SaveCustomDrawlineTools()
        {
            var valueStr = "";
            foreach (var item in CustomDrawlinesKeys)
            {
                // Every key is followed by a comma, so ["straightline","xianduan"] becomes
                // "straightline,xianduan,".
                valueStr += item + ",";
            }
            // An empty list saves "", which the next load treats as no keys and replaces with the
            // default list.
            ConfigAccessor.SetProperty<DrawLineConfig, string>(s => s.Config.ToolBarBtn2, valueStr); 
        }

    }
}
