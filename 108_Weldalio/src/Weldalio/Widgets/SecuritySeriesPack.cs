/*
 * Provides the shared base for chart indicator packs: it loads and saves each pack's parameters
 * and its lines' width, colour and visibility in per-account INI files, builds the modal settings
 * dialogs and group lists that edit them, and wires drag-to-scroll on candle charts. Settings flow
 * from the INI file through load_param into list_param and list_series, then into a SettingDialog,
 * and back through update_setting_dialog_set and save_param. When the chart's pack is a
 * CandlePack, most operations redirect to its cur_show_pack, so the overlay currently shown is the
 * one read and written. While a dialog is open, parameter groups are snapshotted in
 * DicGroupName_NameToParam, and list_Add_name and list_Del_name hold unsaved additions and
 * removals until save_group_plan or cancel_add_group settles them. Data feeds run through the
 * abstract StartDataFeed and StopDataFeed, restarted for example on Security, zoom and market
 * changes.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Weldalio.Core;
    using Weldalio.Core.Common;
    using Weldalio.Core.DataModel;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Internals;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Misc;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.UI.Theming;
    using NotifyType = Weldalio.Sdk.NotifyType;

    /// <summary>
    /// Subclasses supply defaults, ranges and labels through the virtual getters near the end
    /// (get_default_param, get_default_color, get_default_show, get_list_min_max,
    /// get_left_param_name, is_param_correct) and implement the data feed and summary members; the
    /// base class calls those getters whenever it loads, saves or resets settings, so their lists
    /// must agree in order and length with list_series and list_param.
    /// </summary>
    public abstract class SecuritySeriesPack : ISecuritySettable, IActivatable, IChartFamilySettable, i_summaryable, IDateTimeConfigurable, IZoomable
    {
        /// <summary>
        /// Index into Misc.point_intervals that sets the zoom level; zoom_in lowers it toward 0,
        /// zoom_out raises it up to the last index, and zoom_reset returns it to 6.
        /// </summary>
        public int config_index { get; set; } = 6;
        /// <summary>
        /// Key into ChartGroupManager's group map; while no group is registered under it,
        /// candle_period falls back to this pack's own period field.
        /// </summary>
        public int m_group_manager_id { get; set; } = -1;

        /// <summary>
        /// Names of the parameter groups shown in the settings dialog; load_param replaces it from
        /// the file's group section on a first load, and the add, rename and delete handlers of the
        /// dialog edit it in place.
        /// </summary>
        public List<string> list_group_name { get; set; } = new List<string>() { "默认参数" };

        /// <summary>
        /// Name of the selected group: it is the key in the group section that holds the parameter
        /// list and the name of the section that holds the per-line entries.
        /// </summary>
        public string param_scheme_name { get; set; } = "默认参数";

        /// <summary>
        /// Read from the fourth field of each loaded line entry, or set from each line's default
        /// visibility when defaults apply, so the last line processed decides the value; only packs
        /// other than CandleMaPack write it back.
        /// </summary>
        public bool packModel = true;      //true 为批量替换  false 为只替换本周期

        /// <summary>
        /// Snapshot of unsaved edits per group while the dialog is open: on_check_label_click
        /// stores the group being left, the add and rename handlers store new names, and
        /// save_group_plan writes unchecked groups from here; OpenSettingDialog clears the shown
        /// overlay's entries after a successful close.
        /// </summary>
        private Dictionary<string, List<line_info>> DicGroupName_NameToParam = new Dictionary<string, List<line_info>>();  //key 为组名 value 为组内包含的数据 <name,is_show,width,color> <BaseSeries名字, 是否显示在K线上, 线宽，颜色>

        private string strParam = "";
        private string strFunction = "";
        private string strColor = "";
        private string strBegin = "";

        /// <summary>
        /// Standard .NET numeric format string; F3 prints three decimal places.
        /// </summary>
        public string PriceDecimal { get; set; } = "F3";

        public string SeriesPackDefaultValue { get; set; } = "0.000";

        /// <summary>
        /// Indicator parameters in the order of get_left_param_name; they are stored as one
        /// comma-separated value of the group key, e.g. [5,10,20] is written as 5,10,20, with a
        /// trailing comma.
        /// </summary>
        public List<int> list_param { get; set; } = new List<int>();

        /// <summary>
        /// Lines of the indicator; index i pairs with list_param[i] when a group snapshot is built
        /// and with the i-th width box and colour swatch of the dialog.
        /// </summary>
        public List<BaseSeries> list_series { get; set; } = new List<BaseSeries>();

        /// <summary>
        /// Per-check-box defaults read by set_default: a 0 leaves the matching box unchecked, any
        /// other value or a missing entry checks it.
        /// </summary>
        public List<int> list_check { get; set; } = new List<int>();

        private bool is_init = true;


        public bool IsNeedReSize;

        /// <summary>
        /// Replot callback passed to each SettingDialog; the constructor subscribes a handler that
        /// copies dialog values back into the shown pack, and on_check_label_click invokes it after
        /// switching groups.
        /// </summary>
        public event ReplotPackDelegate del_replot_pack;

        /// <summary>
        /// These menus are built on the first click of the settings button and reused afterwards;
        /// only their items' enabled states are refreshed on each click.
        /// </summary>
        private ContextMenu trendmenu;
        private MenuItem trenditem;

        private ContextMenu candlemenu;
        private MenuItem candleitem_tubiao;
        private MenuItem candleitem_zhibiao;
        public abstract string display_name { get; set; }

        public abstract string pack_name { get; set; }

        /// <summary>
        /// One line's saved state inside a group snapshot; is_show holds 1 or 0, and param is the
        /// list_param value at the same index as the line.
        /// </summary>
        public class line_info
        {
            public string name;
            public int param;
            public int is_show;
            public double line_width;
            public string color_index;
        }

        /// <summary>
        /// Groups created in the open dialog and not yet saved; cancel_add_group removes their
        /// entries from the file and clears this list.
        /// </summary>
        private List<string> list_Add_name = new List<string>();
        /// <summary>
        /// Groups deleted or renamed away in the dialog; save_group_plan removes their key and
        /// section from the file and then clears the list. Adding a group under a listed name takes
        /// that name off again.
        /// </summary>
        private List<string> list_Del_name = new List<string>();

        /// <summary>
        /// Decides whether closing a modified settings dialog asks to save; OpenSettingDialog
        /// resets it to true on every open and turns it off for a set of pack names.
        /// </summary>
        public bool is_need_show_tip_when_close = true;

        /// <summary>
        /// Trend colour keys edited by OpeningTrendColorDialog; their order sets the grid rows, and
        /// the dialog's reset handler relies on each key's border being grid child 1, 3, 5 and so
        /// on.
        /// </summary>
        private readonly List<string> Defaultkey = new List<string>() { BrushKeys.DataTrendLine, BrushKeys.DataAveLine, BrushKeys.NewTrend1, BrushKeys.NewTrend2, BrushKeys.NewTrend3, BrushKeys.PositionLine };

        #region 变量
        /// <summary>
        /// Label, current value and allowed range for each left-side parameter, rebuilt each time
        /// before the dialog's set_left_param call.
        /// </summary>
        public List<KeyValuePair<string, param_struct>> name_to_param;

        public SettingDialog _setting_dialog;
        public ChartWidget parent_chart_navi;

        public ChartGroupWidget _parent_chart_Widget;
        /// <summary>
        /// Finds the nearest ChartGroupWidget ancestor of parent_chart_navi on first read and
        /// caches it; while the search finds nothing, each read searches again.
        /// </summary>
        public ChartGroupWidget parent_chart_Widget
        {
            get
            {
                if (_parent_chart_Widget == null)
                {
                    _parent_chart_Widget = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                }

                return _parent_chart_Widget;
            }
            set
            {
                _parent_chart_Widget = value;
            }
        }

        protected bool _is_history_trend;
        protected bool _is_history_lastest_day;
        protected bool _is_need_actuion;
        /// <summary>
        /// The Security setter starts a data feed only while this is set and the canvas is visible.
        /// </summary>
        protected bool _is_main_serise_in_group;
        //大盘K线是否没有主动请求分时
        public bool _is_from_security_cast;
        /// <summary>
        /// Cleared by the Security setter before it decides whether to request data.
        /// </summary>
        public bool hasRequested;
        /// <summary>The pane is shown pinned outside its chart: the main candle pack redraws it with the visible panes (CandlePack.Axis). No pane sets it yet, so it starts false.</summary>
        public bool is_show_pin_momement;

        public double pre_mouse_x;

        #endregion

        #region 构造函数
        /// <summary>
        /// Subscribes to visibility changes of the chart and adds the default replot handler; no
        /// settings are read here, only when the chart is first shown.
        /// </summary>
        public SecuritySeriesPack(ChartWidget parent_chart_navi)
        {
            #region TrendPack和CandlePack下设置按钮的响应
            // Captured by the handler below so the drag handlers are attached at most once per
            // pack, however many times the chart is shown.
            bool is_first_visible_change = true;

            parent_chart_navi.IsVisibleChanged += (sender, e) =>
                                                    {
                                                        // Hiding transitions and packs of these three types
                                                        // are skipped entirely.
                                                        if ((bool)e.NewValue && !(this is TrendAndMaPack) && !(this is InvestPack) && !(this is StrengthPack))
                                                        {
                                                            if (!(this is CandlePack))
                                                            {
                                                                // A pack hosted under a CandlePack reloads only when
                                                                // it is that CandlePack's current overlay, so hidden
                                                                // overlays do not read their files on every show.
                                                                if (!(parent_chart_navi.series_pack is CandlePack) || (parent_chart_navi.series_pack as CandlePack).cur_show_pack == this)
                                                                {
                                                                    load_param(true);
                                                                }
                                                            }

                                                            // The overlay packs listed in is_candle_main_pack
                                                            // never register the drag handlers.
                                                            if (is_first_visible_change && !is_candle_main_pack(this))
                                                            {
                                                                is_first_visible_change = false;

                                                                init_mouse_move_event();
                                                            }
                                                        }
                                                    };
            //弹出提示框的回调
            del_replot_pack += () =>
                {
                    // With a CandlePack the dialog belongs to its current overlay, so the values
                    // are copied into that overlay rather than into the CandlePack.
                    if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                    {
                        update_setting_dialog_set((this as CandlePack).cur_show_pack);
                    }
                    else
                    {
                        update_setting_dialog_set(this);
                    }
                };
            #endregion
        }
        #endregion 构造函数

        #region 设置指标属性


        /// <summary>
        /// Sub-folder of index_setting that holds this pack's parameter files: candle, tick or
        /// trend.
        /// </summary>
        private string index_setting_folder()
        {
            // The checks run in this order, and any pack that is neither candle- nor tick-based
            // uses the trend folder.
            if (this is CandleBasePack)
            {
                return @"candle\";
            }
            if (this is TickBasePack)
            {
                return @"tick\";
            }
            return @"trend\";
        }

        /// <summary>
        /// Loads the selected group's parameters and each line's width, colour and visibility into
        /// list_param and list_series. is_first_load rereads group names and the selected group
        /// from the file, IsFromSettingDialog lets CandleMaPack write defaults for a group that has
        /// no entry, and is_label_check keeps the current group name. Without a settings file,
        /// defaults from the virtual getters are applied instead.
        /// </summary>
        public virtual void load_param(bool is_first_load = false, bool IsFromSettingDialog = false, bool is_label_check = false)
        {

            // Settings live under users\<account>\index_setting\ below the application folder,
            // then in a candle, tick or trend sub-folder.
            string account_path = NewProtocol.CurrentToken.Info.Account;
            string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";
            ini_path = ini_path + this.index_setting_folder();

            // If the folder cannot be created the method returns and every current setting stays
            // as it was.
            if (!Directory.Exists(ini_path))
            {
                try
                {
                    Directory.CreateDirectory(ini_path);
                }
                catch (Exception)
                {
                    return;
                }
            }

            // A per-period file, WELDALIO_<pack>_<period>.ini, takes precedence over the shared
            // WELDALIO_<pack>.ini. It only exists after a save that did not apply to all periods,
            // and save_select_group(true) deletes it again.
            string ini_path1 = ini_path + @"WELDALIO_" + pack_name.ToString() + @"_" + parent_chart_navi.series_pack.candle_period.name + @".ini";

            string ini_path2 = ini_path + @"WELDALIO_" + pack_name.ToString() + @".ini";

            // The per-period file wins when it exists, otherwise the shared file is used; the
            // existence check further down then decides between reading it and applying defaults.
            if (File.Exists(ini_path1))
            {
                ini_path = ini_path1;
            }
            else
            {
                ini_path = ini_path + @"WELDALIO_" + pack_name.ToString() + @".ini";
            }

            // The pack whose dialog holds the checked group label; under a CandlePack that is its
            // current overlay.
            var real_pack = parent_chart_navi.series_pack;

            if (real_pack is CandlePack && (real_pack as CandlePack).cur_show_pack != null)
            {
                real_pack = (real_pack as CandlePack).cur_show_pack;
            }

            if (!(real_pack is CandleMaPack))
            {
                // For CandleMaPack, ini_path2 stays the shared WELDALIO_<pack>.ini file, so
                // moving-average groups and their per-line entries are kept in one file for all
                // periods. For every other pack, ini_path2 follows whichever file was chosen
                // above, so the per-period file wins when it exists.
                ini_path2 = ini_path;
            }

            if (File.Exists(ini_path))
            {
                //只在初始加载的时候才去记录主文件所有的组名
                if (is_first_load)
                {
                    // Group names are the keys of the group section; a file without that section
                    // keeps the current list.
                    var ini_sections = WeldalioHelper.ParseIniFile(ini_path2);
                    if (ini_sections != null && ini_sections.ContainsKey("group"))
                    {
                        string[] keys = ini_sections["group"].Keys.ToArray();
                        list_group_name.Clear();
                        foreach (string one_key in keys)
                        {
                            list_group_name.Add(one_key);
                        }
                    }
                }

                // Starts from the current group name; the branches below may replace it.
                string sec = param_scheme_name;

                //如果是标签内容发生点击改变,那么就不需要去重置这些东西了
                if (!is_label_check)
                {
                    //如果是第一次加载数据,那么就从文件中读取配置信息
                    if (is_first_load || real_pack._setting_dialog == null)
                    {
                        // An empty or missing select_group value keeps the current
                        // param_scheme_name.
                        sec = ini_file.GetPrivateProfileString("config", "select_group", "", ini_path);
                        if (!string.IsNullOrEmpty(sec))
                        {
                            param_scheme_name = sec;
                            if (parent_chart_navi.series_pack is CandlePack)
                            {
                                (parent_chart_navi.series_pack as CandlePack).param_scheme_name = sec;
                            }
                        }
                    }
                    else//如果不是第一次加载数据  那么就先找到颜色标签被选中的 select_pack
                    {
                        // Each checked label overwrites sec, so with the single checked label the
                        // dialog keeps, that label's text becomes the group to load.
                        foreach (var one_ui in real_pack._setting_dialog.left_stack_panel.Children)
                        {
                            if (one_ui is CheckLabel)
                            {
                                var label_name = (one_ui as CheckLabel)._label.Content.ToString();

                                if ((one_ui as CheckLabel).IsChecked)
                                {
                                    sec = label_name;
                                    param_scheme_name = sec;

                                    if (parent_chart_navi.series_pack is CandlePack)
                                    {
                                        (parent_chart_navi.series_pack as CandlePack).param_scheme_name = sec;
                                    }
                                }
                            }
                        }
                    }
                }

                //用来重置颜色、是否显示、参数
                var def_1 = get_default_color();
                // Defaults used where the file has no entry: def_1 holds colour indexes and def_2
                // holds 1 for each line shown by default.
                var def_2 = get_default_show();
                // The group value is a comma-separated list of integers ending in a comma.
                var str = ini_file.GetPrivateProfileString("group", sec, "", ini_path2);
                if (!string.IsNullOrEmpty(str))
                {
                    // Example: 5,10,20, splits into 5, 10, 20 and an empty item; the empty item is
                    // skipped and the list becomes [5,10,20]. An item that is not a number becomes
                    // 0 rather than being dropped, and is_param_correct then judges the whole
                    // list.
                    string[] param = str.ToString().Split(',');
                    List<int> list_tmp = new List<int>();
                    foreach (var one in param)
                    {
                        if (!string.IsNullOrEmpty(one))
                        {
                            int tmp = 0;
                            try
                            {
                                tmp = Convert.ToInt32(one);
                            }
                            catch (System.Exception)
                            {
                            }

                            list_tmp.Add(tmp);
                        }
                    }

                    // The subclass validates the parsed list; a rejected list is replaced whole by
                    // the defaults rather than patched.
                    if (is_param_correct(list_tmp))
                    {
                        list_param = list_tmp;
                    }
                    else
                    {
                        list_param = get_default_param();
                    }
                }
                else
                {
                    list_param = get_default_param();

                    // Only a CandleMaPack reached from the dialog writes the defaults back, so a
                    // new group gets both its group key and one MA entry per default colour.
                    if (real_pack is CandleMaPack & IsFromSettingDialog)
                    {
                        string str_param = "";

                        foreach (var one in list_param)
                        {
                            str_param = str_param + one.ToString() + (",");
                        }

                        WinApi.WritePrivateProfileString("group", sec, str_param, ini_path2);

                        for (int i = 0; i < def_1.Count; i++)
                        {
                            bool is_show = false;
                            if (i < def_2.Count && def_2[i] == 1)
                                is_show = true;
                            int isshow = is_show ? 1 : 0;

                            // Example: with default colours c1 and c2 and only the first shown,
                            // this writes MA1=1,c1,1, and MA2=1,c2,0, into the group's section,
                            // all with width 1.
                            WinApi.WritePrivateProfileString(sec, string.Format("MA{0}", (i + 1)), string.Format("1,{0},{1},", def_1[i], isshow), ini_path2);
                        }
                    }
                }

                int index = 0;

                // Lines are matched by name to keys in the group's section, while index walks in
                // step so the defaults used for a missing entry are the ones at the same position.
                foreach (var one in this.list_series)
                {
                    var label_name = one.name;
                    var name = ini_file.GetPrivateProfileString(sec, label_name, "", ini_path2);
                    if (string.IsNullOrEmpty(name))
                    {
                        // Once the defaults run out for a line without an entry, loading stops
                        // here, so this line and all later ones keep their previous state.
                        if (index >= def_1.Count)
                        {
                            return;
                        }

                        var k = IndexedPalette.IndexToBrushKey(def_1[index]);

                        one.ColorIndex = def_1[index].ToString();
                        one._line_width = 1;

                        // A colour key missing from the theme brushes throws and is ignored; the
                        // line then keeps its old pen and visibility.
                        try
                        {
                            var tmp_color = Theme.Brushes[k];
                            one.series_pen = Factory.CreateFrozenPen(tmp_color, one._line_width);
                            if (index < def_2.Count && def_2[index] == 1)
                            {
                                one.is_show = true;
                                packModel = true;
                            }
                            else
                            {
                                one.is_show = false;
                                packModel = false;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Entry format is width,colour,shown, for moving averages, with a fourth
                        // packModel field for other packs.
                        var param = name.Split(',');
                        if (param.Length >= 1 && !string.IsNullOrEmpty(param[0]))
                        {
                            int width = 1;
                            try
                            {
                                width = Convert.ToInt32(param[0]);
                            }
                            catch (Exception)
                            {
                            }
                            // Widths outside 1 to 9 fall back to 1; e.g. a stored 0 or 12 loads as
                            // 1, and a width that fails to parse also stays 1.
                            if (width > 9 || width < 1)
                            {
                                width = 1;
                            }
                            one._line_width = width;
                        }

                        //写入该参数的颜色
                        if (param.Length >= 2 && !string.IsNullOrEmpty(param[1]))
                        {
                            var k = IndexedPalette.IndexToBrushKey(param[1]);
                            one.ColorIndex = param[1];
                            BrushConverter converter = new BrushConverter();
                            try
                            {
                                var tmp_color = Theme.Brushes[k];
                                one.series_pen = Factory.CreateFrozenPen(tmp_color, one._line_width);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (param.Length >= 3)
                        {
                            if (!string.IsNullOrEmpty(param[2]))
                            {
                                // Only the exact text 0 hides the line; any other non-empty text
                                // shows it.
                                if (param[2] == "0")
                                {
                                    one.is_show = false;
                                }
                                else
                                {
                                    one.is_show = true;
                                }
                            }

                            // A fourth field of 0 clears packModel, any other text sets it, and an
                            // empty field also sets it.
                            if (!string.IsNullOrEmpty(param[3]))
                            {
                                if (param[3] == "0")
                                {
                                    packModel = false;
                                }
                                else
                                {
                                    packModel = true;
                                }
                            }
                            else
                            {
                                packModel = true;
                            }
                        }
                    }

                    index++;
                }
            }
            else
            {
                //先从默认文件寻找相应的配置参数
                if (this is CandleMaPack)
                {
                    // The built-in default file is copied into the user folder. Once the copy
                    // exists, loading restarts as a first load so the group list and the selected
                    // group come from the copied file. The return stops the hard-coded defaults
                    // below from overwriting what was just loaded.
                    var ini_path3 = AppDomain.CurrentDomain.BaseDirectory + @"modules\document\default_param\" + @"WELDALIO_" + pack_name.ToString() + @".ini";
                    if (File.Exists(ini_path3))
                    {
                        try
                        {
                            File.Copy(ini_path3, ini_path, true);
                        }
                        catch (Exception)
                        {
                        }

                        if (File.Exists(ini_path))
                        {
                            load_param(true);
                            return;
                        }
                    }
                }

                //执行默认的配置
                list_param = get_default_param();
                var def_1 = get_default_color();
                var def_2 = get_default_show();

                int index = 0;
                foreach (var one in this.list_series)
                {
                    // Lines beyond the number of default colours stop the loop and keep their
                    // state.
                    if (index >= def_1.Count)
                    {
                        return;
                    }

                    var k = IndexedPalette.IndexToBrushKey(def_1[index]);

                    one.ColorIndex = def_1[index].ToString();
                    one._line_width = 1;

                    try
                    {
                        var tmp_color = Theme.Brushes[k];
                        one.series_pen = Factory.CreateFrozenPen(tmp_color, one._line_width);
                        if (index < def_2.Count && def_2[index] == 1)
                        {
                            one.is_show = true;
                            packModel = true;
                        }
                        else
                        {
                            one.is_show = false;
                            packModel = false;
                        }

                        index++;
                    }
                    catch (Exception)
                    {
                        // index still advances after a failed colour lookup so later lines keep
                        // their own default positions.
                        index++;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Saves both the groups and the selected group name; apply_all_period sends both writes to
        /// the shared file instead of the current period's file.
        /// </summary>
        public void save_param(bool apply_all_period)
        {
            save_group_plan(apply_all_period);
            save_select_group(apply_all_period);
        }

        /// <summary>
        /// Writes parameters and line entries for the shown pack's groups, then removes groups
        /// queued in list_Del_name and hands the file's relative path to UsersDirectoryManager.
        /// Under a CandlePack the current overlay supplies the data.
        /// </summary>
        public void save_group_plan(bool apply_all_period)
        {
            var real_pack = this;

            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
            {
                real_pack = (this as CandlePack).cur_show_pack;
            }

            string account_path = NewProtocol.CurrentToken.Info.Account;
            string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";
            // Relative path under the user folder, built in step with the absolute ini_path and
            // passed to UsersDirectoryManager at the end.
            string save_path = "index_setting\\";

            string setting_folder = this.index_setting_folder();
            ini_path = ini_path + setting_folder;
            save_path = save_path + setting_folder;


            if (!Directory.Exists(ini_path))
            {
                Directory.CreateDirectory(ini_path);
            }

            // CandleMaPack always saves to the shared file; other packs use it only when the save
            // applies to all periods.
            if (real_pack is CandleMaPack || apply_all_period)
            {
                var filename = @"WELDALIO_" + real_pack.pack_name.ToString() + @".ini";
                ini_path = ini_path + filename;
                save_path = save_path + filename;
            }
            else
            {
                var filename = @"WELDALIO_" + real_pack.pack_name.ToString() + @"_" + parent_chart_navi.series_pack.candle_period.name + @".ini";
                ini_path = ini_path + filename;
                save_path = save_path + filename;
            }

            //特殊处理ma的，文件不存在的时候，将默认文件拷贝出来
            if (this is CandleMaPack && File.Exists(ini_path) == false)
            {
                var inner_ini_path = AppDomain.CurrentDomain.BaseDirectory + @"modules\document\default_param\" + @"WELDALIO_" + pack_name.ToString() + @".ini";
                if (File.Exists(inner_ini_path))
                {
                    // Copying the built-in file first keeps its stock groups present before the
                    // dialog's groups are written into the same file.
                    File.Copy(inner_ini_path, ini_path);
                }
            }



            // For moving averages every group label in the dialog is written: unchecked groups
            // from their snapshots, the checked one from the live lists.
            if (real_pack is CandleMaPack)  //均线参数模型的存储
            {
                foreach (var one_ui in real_pack._setting_dialog.left_stack_panel.Children)
                {
                    if (one_ui is CheckLabel)
                    {
                        var label_name = (one_ui as CheckLabel)._label.Content.ToString();
                        if (!(one_ui as CheckLabel).IsChecked)
                        {
                            List<line_info> dic;
                            // An unchecked group without a snapshot was not opened in this dialog,
                            // so its stored entries are left as they are.
                            if (DicGroupName_NameToParam.TryGetValue(label_name, out dic))
                            {
                                string param_list_str = "";
                                foreach (var it in dic)
                                {
                                    param_list_str = param_list_str + it.param.ToString() + @",";
                                    var isshow = it.is_show == 0 ? "0" : "1";
                                    // Example: a shown line of width 2 with colour index 3 is
                                    // stored as 2,3,1, under the line's name.
                                    var value = it.line_width.ToString()
                                                    + "," + it.color_index
                                                    + "," + isshow + ",";
                                    WinApi.WritePrivateProfileString(label_name, it.name, value, ini_path);
                                }


                                //这里将全部的指标参数都存起来
                                WinApi.WritePrivateProfileString("group", label_name, param_list_str, ini_path);
                            }
                        }
                        else
                        {

                            // Invalid live parameters are replaced by the defaults before they are
                            // written, so the file gets a list the pack accepts.
                            if (!real_pack.is_param_correct(real_pack.list_param))
                            {
                                real_pack.list_param = real_pack.get_default_param();
                            }
                            string param_list_str = "";
                            foreach (var val in real_pack.list_param)
                            {
                                param_list_str = param_list_str + val.ToString() + ",";
                            }
                            WinApi.WritePrivateProfileString("group", real_pack.param_scheme_name, param_list_str, ini_path);

                            //再存储各个均线的情况
                            int j = 0;
                            // Lines with an empty name are stored under their position, e.g. the
                            // third unnamed line under key 2.
                            foreach (var val in real_pack.list_series)
                            {
                                var name = real_pack.list_series[j].name;
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = j.ToString();
                                }

                                var isshow = real_pack.list_series[j].is_show ? "1" : "0";
                                var value = real_pack.list_series[j]._line_width.ToString()
                                + "," + real_pack.list_series[j].ColorIndex
                                + "," + isshow + ",";

                                WinApi.WritePrivateProfileString(real_pack.param_scheme_name, name, value, ini_path);
                                j++;
                            }
                        }
                    }
                }
            }
            else
            {
                // Other packs keep one live group: its parameters go to the group key and each
                // line entry carries packModel as a fourth field, e.g. 1,2,1,1, for a shown
                // width-1 line with colour 2.
                if (!real_pack.is_param_correct(list_param))
                {
                    list_param = real_pack.get_default_param();
                }
                string param_list_str = "";
                foreach (var one in list_param)
                {
                    param_list_str = param_list_str + one.ToString() + ",";
                }

                WinApi.WritePrivateProfileString("group", real_pack.param_scheme_name, param_list_str, ini_path);

                //先存储所有label的情况
                {
                    int j = 0;
                    foreach (var one in real_pack.list_series)
                    {
                        var name = real_pack.list_series[j].name;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = j.ToString();
                        }
                        var isshow = real_pack.list_series[j].is_show ? "1" : "0";
                        var packmodel = real_pack.packModel ? "1" : "0";
                        var value = real_pack.list_series[j]._line_width.ToString()
                                        + "," + real_pack.list_series[j].ColorIndex
                                        + "," + isshow + ","
                                        + packmodel +",";
                        WinApi.WritePrivateProfileString(real_pack.param_scheme_name, name, value, ini_path);
                        j++;
                    }
                }
            }


            // Each deleted or renamed-away group loses its key in the group section (a null value
            // deletes an INI key) and has its own section cleared through
            // WritePrivateProfileSection.
            foreach (var one in real_pack.list_Del_name)
            {
                WinApi.WritePrivateProfileString("group", one, null, ini_path);
                WinApi.WritePrivateProfileSection(one, null, ini_path);
            }
            real_pack.list_Del_name.Clear();
            // UsersDirectoryManager receives the path relative to the user folder, not the
            // absolute one.
            UsersDirectoryManager.instance.uploadfiles += save_path;
        }

        /// <summary>
        /// Undoes groups added in a dialog that is closed without saving: each name in
        /// list_Add_name loses its group key and section in the file the pack saves to by default,
        /// the shared file for CandleMaPack and the current period's file otherwise.
        /// </summary>
        public void cancel_add_group()
        {
            var real_pack = this;

            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
            {
                real_pack = (this as CandlePack).cur_show_pack;
            }

            string account_path = NewProtocol.CurrentToken.Info.Account;
            string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";
            ini_path = ini_path + this.index_setting_folder();

            if (!Directory.Exists(ini_path))
            {
                Directory.CreateDirectory(ini_path);
            }

            if (real_pack is CandleMaPack)
            {
                ini_path = ini_path + @"WELDALIO_" + real_pack.pack_name.ToString() + @".ini";
            }
            else
            {
                ini_path = ini_path + @"WELDALIO_" + real_pack.pack_name.ToString() + @"_" + parent_chart_navi.series_pack.candle_period.name + @".ini";
            }

            foreach (var one in real_pack.list_Add_name)
            {
                WinApi.WritePrivateProfileString("group", one, null, ini_path);
                WinApi.WritePrivateProfileSection(one, null, ini_path);
            }
            real_pack.list_Add_name.Clear();
        }

        /// <summary>
        /// Records the selected group name under config/select_group, which load_param reads back
        /// on a first load.
        /// </summary>
        public void save_select_group(bool apply_all_period)
        {
            var real_pack = this;

            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
            {
                real_pack = (this as CandlePack).cur_show_pack;
            }

            string account_path = NewProtocol.CurrentToken.Info.Account;
            string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";
            string save_path = "index_setting\\";
            string setting_folder = this.index_setting_folder();
            ini_path = ini_path + setting_folder;
            save_path = save_path + setting_folder;

            if (!Directory.Exists(ini_path))
            {
                Directory.CreateDirectory(ini_path);
            }

            // "Apply to all periods" deletes every per-period file of this pack. The prefix ends
            // in an underscore, so the shared WELDALIO_<pack>.ini is not matched. Because
            // save_param writes the group plan before this runs, the next load for any period
            // falls back to the shared file just written.
            if (apply_all_period)
            {
                var user_ini_file_group = Directory.EnumerateFiles(ini_path);
                var user_file_prefix = @"WELDALIO_" + real_pack.pack_name + "_";        //针对用户修改的主配置文件都删除掉
                foreach (var one in user_ini_file_group)
                {
                    // The match is a substring test on the full path, so any file in the folder
                    // whose name contains the prefix is deleted.
                    if (one.IndexOf(user_file_prefix) > -1)
                    {
                        try
                        {
                            File.Delete(one);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                //同时修改主配置文件的分组信息
                var filename = @"WELDALIO_" + real_pack.pack_name + @".ini";
                ini_path = ini_path + filename;
                save_path = save_path + filename;
            }
            else
            {
                ini_path = ini_path + @"WELDALIO_" + pack_name.ToString() + @"_" + parent_chart_navi.series_pack.candle_period.name + @".ini";
                save_path = save_path + @"WELDALIO_" + pack_name.ToString() + @"_" + parent_chart_navi.series_pack.candle_period.name + @".ini";
            }

            // Written to the file chosen above; with apply_all_period that is the shared file,
            // which every period reads once its own file is gone.
            WinApi.WritePrivateProfileString("config", "select_group", real_pack.param_scheme_name, ini_path);
            UsersDirectoryManager.instance.uploadfiles += save_path;
        }


        /// <summary>
        /// Hooks the chart's settings button: a TrendAndMaPack gets a trend colour menu, a
        /// CandlePack gets a menu with indicator settings and candle colours, a CandleFormulaPack
        /// gets nothing, and any other pack opens its settings dialog directly. Nothing is hooked
        /// when the button is null.
        /// </summary>
        public virtual void bind_setting_dialog()
        {
            if (parent_chart_navi.core_chart.set_button != null)
            {
                // ReSharper disable once UseObjectOrCollectionInitializer
                parent_chart_navi.core_chart.set_button.MouseDown += (sender, e) =>
                    {
                        if (this is TrendAndMaPack)
                        {
                            // The menu is created on the first click with that click's sender as
                            // placement target and reused on later clicks.
                            if (trendmenu == null)
                            {
                                trendmenu = new ContextMenu();
                                trendmenu.PlacementTarget = sender as FrameworkElement;
                                trendmenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

                                trenditem = trendmenu.AddItem(Theme.Languages.GetCurrentLanguageText("分时图表管理"), (sender1, e1) =>
                                {
                                    WeldalioBratenor.Current.SendActionNew(25168, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "分时图表设置");

                                    OpeningTrendColorDialog();
                                });
                            }
                            // The colour item is enabled only under the ColorRedRiseGreenFallMode
                            // theme mode, checked again on each click.
                            trenditem.IsEnabled = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeMode) == "ColorRedRiseGreenFallMode";
                            trendmenu.IsOpen = true;
                        }
                        else if (this is CandlePack)
                        {
                            if (candlemenu == null)
                            {
                                candlemenu = new ContextMenu();
                                candlemenu.PlacementTarget = sender as FrameworkElement;
                                candlemenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

                                candleitem_tubiao = candlemenu.AddItem(Theme.Languages.GetCurrentLanguageText("指标设置"), (sender1, e1) =>
                                {
                                    show_setting_dialog();
                                });

                                candleitem_zhibiao = candlemenu.AddItem(Theme.Languages.GetCurrentLanguageText("K线图表管理"), (sender1, e1) =>
                                {
                                    WeldalioBratenor.Current.SendActionNew(25168, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "日线", "K线图表设置");


                                    OpeningCandleColorDialog();
                                });
                            }
                            // Indicator settings need a current overlay, since show_setting_dialog
                            // returns at once without one.
                            candleitem_tubiao.IsEnabled = (this as CandlePack).cur_show_pack != null;
                            candleitem_zhibiao.IsEnabled = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeMode) == "ColorRedRiseGreenFallMode";
                            candlemenu.IsOpen = true;
                        }
                        else if (!(this is CandleFormulaPack))
                        {
                            show_setting_dialog();
                        }

                        // Marking the press handled stops it from reaching further handlers on its
                        // route.
                        e.Handled = true;
                    };
                
            }
        }

        #endregion 设置指标属性
        #region 设置界面
        /// <summary>
        /// Shows a fixed-size modal window around this pack's SettingDialog, creating the dialog
        /// without a replot callback on first use and reusing it afterwards, with introduction text
        /// read from a document file when that file exists.
        /// </summary>
        public void show_9Zhuansetting_dialog()
        {
            try
            {
                if (_setting_dialog == null)
                {
                    _setting_dialog = new SettingDialog(this, null);
                }
                var file_name = "神奇九转";

                var doc_path = AppDomain.CurrentDomain.BaseDirectory + @"modules\document\series_pack\" + file_name + ".txt";
                if (File.Exists(doc_path))
                {
                    // Read with Encoding.Default, while OpenSettingDialog reads files from the
                    // same folder as GBK.
                    var all_lines_arr = File.ReadAllLines(doc_path, Encoding.Default);
                    var all_str = "";
                    foreach (var line in all_lines_arr)
                    {
                        all_str = all_str + line + "\r\n";
                    }
                    _setting_dialog.set_introduce(all_str);
                }
            }
            catch (Exception)
            {

            }

            var dialog = new WeldalioWindow()
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            // The title carries the current period name before the language lookup translates it.
            var tmp_title="神奇九转指标用法和设置（" + candle_period.name +"）";
            dialog.Title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(tmp_title);
            dialog.Height = 125;
            dialog.Width = 402;
            dialog.ShowInTaskbar = true;
            dialog.Content = _setting_dialog;

            _setting_dialog.set_parent_window(dialog);

            // ReSharper disable once UseObjectOrCollectionInitializer
            dialog.HideMaxAndMinBtn();

            dialog.Loaded += (sender1, o) =>
            {
                dialog.SetTitleContent(dialog.Title);
            };
            dialog.Owner = Application.Current.MainWindow;

            dialog.EnableEscapeQuit();
            dialog.ShowDialog();
        }
        /// <summary>
        /// Builds and opens the parameter dialog. For a CandlePack the current overlay is edited, a
        /// BigVolumePack opens its own threshold window instead, and any other pack edits itself.
        /// Each dialog path reloads from file before building, so the dialog starts from saved
        /// values.
        /// </summary>
        public void show_setting_dialog()
        {
            WeldalioBratenor.Current.SendActionInPage(24974, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Default, "设置", pack_name, "指标");
            if (this is CandlePack)
            {
                var cur_pack = (this as CandlePack).cur_show_pack;
                if (cur_pack == null)
                {
                    return;
                }

                // Clearing group names and pending additions before a first-load reload makes the
                // list mirror the file again; names added in an earlier dialog and never saved are
                // forgotten.
                cur_pack.list_group_name.Clear();
                cur_pack.list_Add_name.Clear();
                cur_pack.load_param(true);
                name_to_param = new List<KeyValuePair<string, param_struct>>();
                // A pack that returns null ranges or names has no editable parameters and gets no
                // dialog.
                var min_max = cur_pack.get_list_min_max();
                var left_param_name = cur_pack.get_left_param_name();

                if (min_max == null || left_param_name == null)
                {
                    return;
                }
                // Rows stop at the shortest of the three lists; e.g. three names, two parameters
                // and three ranges give two rows.
                for (int i = 0; i < left_param_name.Count && i < cur_pack.list_param.Count && i < min_max.Count; ++i)
                {
                    name_to_param.Add(new KeyValuePair<string, param_struct>(left_param_name[i], new param_struct(cur_pack.list_param[i], min_max[i].Key, min_max[i].Value)));
                }

                // The dialog is rebuilt on every open and receives the replot callback the
                // constructor set up.
                cur_pack._setting_dialog = new SettingDialog(cur_pack, del_replot_pack);

                cur_pack._setting_dialog.set_left_param(ref name_to_param);
                cur_pack._setting_dialog.set_right_param(cur_pack.list_series);

                if (cur_pack is CandleMaPack)
                {
                    // The group list marks the CandlePack's param_scheme_name as selected, which
                    // load_param keeps in step with the overlay's.
                    cur_pack.set_left_group(cur_pack.list_group_name, param_scheme_name, cur_pack);
                    cur_pack._setting_dialog.add_group_btn.Click += (sender, e) =>
                   {
                       string init_name = Theme.Languages.GetCurrentLanguageText("新建组");
                       // Picks the first name made of the base text plus 1 to 17 that no label
                       // already has; e.g. with suffixes 1 and 2 taken, the new group gets suffix
                       // 3.
                       for (int i = 1; i <= 17; ++i)
                       {
                           bool is_need_break = false;
                           foreach (var one in cur_pack._setting_dialog.left_stack_panel.Children)
                           {
                               if (one is CheckLabel && (one as CheckLabel)._label.Content.ToString() == (init_name + i.ToString()))
                               {
                                   is_need_break = true;
                                   break;
                               }
                           }
                           if (!is_need_break)
                           {
                               cur_pack.param_scheme_name = init_name + i.ToString();
                               break;
                           }
                       }

                       var la = new CheckLabel();
                       la._label.Content = cur_pack.param_scheme_name;

                       //先将所有的group checkbox取消关闭状态
                       foreach (var one in cur_pack._setting_dialog.left_stack_panel.Children)
                       {
                           if (one is CheckLabel)
                           {
                               (one as CheckLabel).IsChecked = false;
                           }
                       }

                       // This label is replaced when set_left_group rebuilds the panel from
                       // list_group_name just below; the rebuilt label with the new name is
                       // checked afterwards.
                       cur_pack._setting_dialog.left_stack_panel.Children.Add(la);
                       cur_pack.list_group_name.Add(cur_pack.param_scheme_name);
                       cur_pack.list_Add_name.Add(cur_pack.param_scheme_name);

                       cur_pack.set_left_group(cur_pack.list_group_name, cur_pack.param_scheme_name, cur_pack);

                       // Eight labels is the limit; reaching it disables further additions.
                       if (cur_pack._setting_dialog.left_stack_panel.Children.Count >= 8)
                       {
                           cur_pack._setting_dialog.add_group_btn.IsEnabled = false;
                       }

                       foreach (var one in cur_pack._setting_dialog.left_stack_panel.Children)
                       {
                           if (one is CheckLabel && (one as CheckLabel)._label.Content.ToString() == cur_pack.param_scheme_name)
                           {
                               // ReSharper disable once PossibleNullReferenceException
                               (one as CheckLabel).IsChecked = true;
                           }
                       }

                       //将new name移动出list_del_name
                       cur_pack.set_default(cur_pack);
                       // A name reused after deleting a group in the same dialog must leave the
                       // deletion list, or save_group_plan would erase the new group right after
                       // writing it.
                       if (cur_pack.list_Del_name.IndexOf(cur_pack.param_scheme_name) >= 0)
                       {
                           cur_pack.list_Del_name.Remove(cur_pack.param_scheme_name);
                       }
                        //将默认的值添加到dic中
                        var tmp_line_info_list = new List<line_info>();
                       int index = 0;
                       foreach (var one in cur_pack.list_series)
                       {
                           line_info tmp = new line_info();
                           var name = cur_pack.list_series[index].name;
                           if (string.IsNullOrEmpty(name))
                           {
                               name = index.ToString();
                           }
                           tmp.name = name;
                           var tmp_dic = new Dictionary<String, String>();
                           tmp.is_show = cur_pack.list_series[index].is_show ? 1 : 0;
                           tmp.line_width = cur_pack.list_series[index]._line_width;
                           tmp.color_index = cur_pack.list_series[index].ColorIndex;
                           tmp.param = cur_pack.list_param[index];
                           tmp_line_info_list.Add(tmp);
                           ++index;
                       }

                        // Snapshot of the current lines and parameters, taken after set_default
                        // recoloured the lines, stored under the new name so that switching away
                        // and back, or saving while another group is checked, keeps these values.
                        cur_pack.DicGroupName_NameToParam[cur_pack.param_scheme_name] = tmp_line_info_list;

                       e.Handled = true;
                   };
                }
                else
                {
                    // Packs without groups get a reset button that restores the dialog fields to
                    // their defaults.
                    cur_pack._setting_dialog.btn_set_default.Click += (sender, e) =>
                        {
                            //将底下的复选框组件设置为默认值
                            set_default(cur_pack);
                        };
                }


                // Opens the dialog for the overlay, not for the CandlePack itself.
                OpenSettingDialog(cur_pack);
            }
            else if (this is BigVolumePack pack)
            {
                // BigVolumePack uses its own threshold window and skips the parameter dialog.
                pack._bigTransactionThresholdSetting.SetSettingWindowVis();
            }
            else
            {
                load_param(true);
                name_to_param = new List<KeyValuePair<string, param_struct>>();

                var min_max = this.get_list_min_max();
                var left_param_name = this.get_left_param_name();
                if (min_max == null || left_param_name == null)
                {
                    return;
                }

                for (int i = 0; i < left_param_name.Count && i < list_param.Count && i < min_max.Count; ++i)
                {
                    name_to_param.Add(new KeyValuePair<string, param_struct>(left_param_name[i], new param_struct(list_param[i], min_max[i].Key, min_max[i].Value)));
                }

                _setting_dialog = new SettingDialog(this, del_replot_pack);

                _setting_dialog.set_left_param(ref name_to_param);
                _setting_dialog.set_right_param(this.list_series);

                // Reset also replots at once, copying the reset fields back into this pack through
                // the replot callback.
                _setting_dialog.btn_set_default.Click += (sender, e) =>
                    {
                        //将底下的复选框组件设置为默认值
                        set_default(this);

                        this.del_replot_pack();
                    };

                // null makes OpenSettingDialog use this pack.
                OpenSettingDialog(null);
            }
        }



        /// <summary>
        /// Resets the dialog controls rather than the saved file: parameter boxes get the defaults,
        /// width boxes 1, check boxes follow list_check, the first radio button is chosen, and
        /// colour swatches and the lines' ColorIndex take the default colours. It marks the dialog
        /// modified so closing asks to save.
        /// </summary>
        private void set_default(SecuritySeriesPack cur_pack)
        {
            //将底下的复选框组件设置为默认值
            int set_index = 0;
            var def_param = cur_pack.get_default_param();
            foreach (var one in cur_pack._setting_dialog.list_left_box)
            {
                // Boxes are filled by position, so the pack must supply at least as many defaults
                // as there are parameter boxes.
                one.text_box.Text = def_param[set_index].ToString();
                set_index++;
            }

            foreach (var one in cur_pack._setting_dialog.list_right_box)
            {
                one.text_box.Text = "1";
            }

            set_index = 0;
            int _for_count = cur_pack.list_check.Count;
            foreach (var one in cur_pack._setting_dialog.list_check_box)
            {
                if (set_index < _for_count && cur_pack.list_check[set_index].ToString() == "0")
                {
                    one.IsChecked = false;
                }
                else
                {
                    one.IsChecked = true;
                }

                set_index++;
            }

            if (cur_pack._setting_dialog.list_check_radiobutton.Count != 0)
            {
                cur_pack._setting_dialog.list_check_radiobutton[0].IsChecked = true;
            }

            set_index = 0;
            var def_color = cur_pack.get_default_color();
            foreach (var one in cur_pack._setting_dialog.list_right_color)
            {
                var k = IndexedPalette.IndexToBrushKey(def_color[set_index]);
                one.SetBackgroundKey(k);
                // Each swatch's Tag points at its line, and update_setting_dialog_set reads the
                // colour index back from there.
                cur_pack.list_series[set_index].ColorIndex = def_color[set_index].ToString();
                one.Tag = cur_pack.list_series[set_index];
                set_index++;
            }

            cur_pack._setting_dialog.is_has_modify = true;
        }


        /// <summary>
        /// Rebuilds the group labels from list_name, checking the one named sel_group_name. The
        /// built-in default group cannot be renamed and offers a reset; every other group can be
        /// renamed or deleted. Label clicks switch groups through on_check_label_click, and the add
        /// button is disabled once eight labels exist.
        /// </summary>
        public void set_left_group(List<string> list_name, string sel_group_name, CandleBasePack cur_pack)
        {
            // Captured by the handlers so they act on the pack that owns this dialog.
            var _this = this;
            _setting_dialog.left_stack_panel.Children.Clear();

            foreach (var one_name in list_name)
            {
                var la = new CheckLabel();
                la._label.Content = one_name;

                if (one_name == "默认参数")
                {
                    la.CanRename = false;
                    la.DefaultButton.MouseLeftButtonDown += (sender, e) =>
                        {
                            //将底下的复选框组件设置为默认值
                            set_default(cur_pack);
                        };
                }
                else
                {
                    la.CanRename = true;
                    la.CloseButton.MouseLeftButtonDown += (sender, e) =>
                    {
                        string src = string.Empty;

                        // While being renamed, the label content is a TextBox, so its text is the
                        // name to delete.
                        if (la._label.Content is string)
                        {
                            src = (la._label.Content).ToString();
                        }
                        else
                        {
                            if (la._label.Content is TextBox box)
                            {
                                src = box.Text;
                            }
                        }

                        var msgBox = new NotifyBox
                        {
                            Mode = NotifyType.Question
                        };


                        var notifyContent = Theme.Languages.GetCurrentLanguageText("是否删除") + "\"" + src + "\"" + Theme.Languages.GetCurrentLanguageText("均线组") + "?";

                        msgBox.MessageContent.Text = notifyContent;
                        msgBox.MessageContent.TextWrapping = TextWrapping.Wrap;

                        msgBox.ImageLabel.Visibility = Visibility.Collapsed;
                        msgBox.LeftButton.SetContentKey("Common.DialogDelete");
                        msgBox.RightButton.SetContentKey("Common.DialogCancel");

                        var aboutImageViewer = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Medium };
                        msgBox.ImageLabel.Content = aboutImageViewer;
                        msgBox.ImageLabel.Visibility = Visibility.Visible;
                        msgBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
                        msgBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;


                        var module_window1 = msgBox.MakeNotifyWindow(msgBox, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "确认");

                        module_window1.Loaded += (sender3, e3) =>
                        {
                            module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;

                        };
                        module_window1.ShowInTaskbar = false;
                        // Anything but a confirmed delete leaves the group untouched.
                        if (module_window1.ShowDialog() != true)
                        {
                            e.Handled = true;
                            return;
                        }
                        // Deleting the checked group moves the selection to the default group;
                        // otherwise the group that stays checked keeps the selection.
                        var sel_group_name = "默认参数";

                        if (la.IsChecked)
                        {
                            foreach (var one_ui in _setting_dialog.left_stack_panel.Children)
                            {
                                var label_name = (one_ui as CheckLabel)._label.Content.ToString();

                                if (label_name == sel_group_name)
                                {
                                    // update=true loads the default group into the dialog without
                                    // snapshotting the group being deleted.
                                    _this.on_check_label_click(one_ui as CheckLabel, true);

                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var one_ui in _setting_dialog.left_stack_panel.Children)
                            {
                                if ((one_ui as CheckLabel).IsChecked)
                                {
                                    sel_group_name = (one_ui as CheckLabel)._label.Content.ToString();

                                    break;
                                }
                            }
                        }

                        // The deleted name leaves the group list and waits in list_Del_name for
                        // save_group_plan, which runs just below.
                        cur_pack.param_scheme_name = sel_group_name;
                        cur_pack.list_group_name.Remove(src);
                        cur_pack.list_Del_name.Add(src);


                        if (cur_pack is CandleMaPack)
                        {
                            _this.set_left_group(cur_pack.list_group_name, sel_group_name, cur_pack);
                        }

                        // Saves to the shared file at once and removes the deleted group from it,
                        // so the deletion does not wait for the dialog's own save.
                        _this.save_group_plan(true);

                        var account_path = NewProtocol.CurrentToken.Info.Account;
                        string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";

                        string save_path = "index_setting\\";

                        string setting_folder = _this.index_setting_folder();
                        ini_path = ini_path + setting_folder;
                        save_path = save_path + setting_folder;

                        if (!Directory.Exists(ini_path))
                        {
                            Directory.CreateDirectory(ini_path);
                        }

                        // Per-period files that still select the deleted group are switched to the
                        // new selection and handed to UsersDirectoryManager; their other entries
                        // stay.
                        var user_ini_file_group = Directory.EnumerateFiles(ini_path);
                        var user_file_prefix = @"WELDALIO_" + cur_pack.pack_name + "_";
                        foreach (var one in user_ini_file_group)
                        {
                            if (one.IndexOf(user_file_prefix) > -1)
                            {
                                try
                                {
                                    var sect = ini_file.GetPrivateProfileString("config", "select_group", "", one);
                                    if (src == sect)
                                    {
                                        WinApi.WritePrivateProfileString("config", "select_group", sel_group_name, one);

                                        int index_dir_char = one.LastIndexOf(@"\");
                                        string filewithname = one.Substring(index_dir_char + 1);

                                        var file_save_path = save_path + filewithname;
                                        UsersDirectoryManager.instance.uploadfiles += file_save_path;
                                    }

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        // Reselects the chosen group with update=true so the dialog shows its
                        // values after the labels were rebuilt.
                        foreach (var one_ui in _setting_dialog.left_stack_panel.Children)
                        {
                            if (one_ui is CheckLabel)
                            {
                                var label_name = (one_ui as CheckLabel)._label.Content.ToString();
                                if (label_name == sel_group_name)
                                {
                                    _this.on_check_label_click(one_ui as CheckLabel, true);
                                    break;
                                }
                            }
                        }

                        e.Handled = true;
                    };
                }

                //label是否check跟sel_group_name有关
                if (sel_group_name == one_name)
                {
                    la.IsChecked = true;
                }

                _setting_dialog.left_stack_panel.Children.Add(la);
                // Clicking a label that is already checked does nothing.
                la.MouseLeftButtonDown += (sender, e) =>
                {
                    if (!la.IsChecked)
                    {
                        on_check_label_click(la);
                    }
                };

                //rename后边的events
                la.group_change_modify += (sender, src, dst) =>
                    {
                        // A rename with unchanged text does nothing. Otherwise the list entry is
                        // replaced in place, the selection follows when this label is checked, and
                        // the group's snapshot moves to the new name, rebuilt from the current
                        // lines.
                        if (src == dst)
                        {
                            return;
                        }

                        for (int i = 0; i < cur_pack.list_group_name.Count; ++i)
                        {
                            if (cur_pack.list_group_name[i] == src)
                            {
                                cur_pack.list_group_name[i] = dst;
                                break;
                            }
                        }

                        if (la.IsChecked)
                        {
                            cur_pack.param_scheme_name = dst;
                        }



                        // Queuing the old name makes the next save remove its key and section,
                        // while the new name is written from its snapshot or from the live lists.
                        cur_pack.list_Del_name.Add(src);

                        List<line_info> old_line_info_list;
                        if (cur_pack.DicGroupName_NameToParam.TryGetValue(src, out old_line_info_list))
                        {
                            cur_pack.DicGroupName_NameToParam.Remove(src);
                        }


                        var tmp_line_info_list = new List<line_info>();
                        int index = 0;
                        foreach (var one in cur_pack.list_series)
                        {
                            line_info tmp = new line_info();
                            var name = cur_pack.list_series[index].name;
                            if (string.IsNullOrEmpty(name))
                            {
                                name = index.ToString();
                            }
                            tmp.name = name;
                            var tmp_dic = new Dictionary<String, String>();
                            tmp.is_show = cur_pack.list_series[index].is_show ? 1 : 0;
                            tmp.line_width = cur_pack.list_series[index]._line_width;
                            tmp.color_index = cur_pack.list_series[index].ColorIndex;
                            tmp.param = cur_pack.list_param[index];
                            tmp_line_info_list.Add(tmp);
                            ++index;
                        }

                        cur_pack.DicGroupName_NameToParam[dst] = tmp_line_info_list;

                    };

            }

            if (_setting_dialog.left_stack_panel.Children.Count >= 8)
            {
                _setting_dialog.add_group_btn.IsEnabled = false;
            }
            else
            {
                _setting_dialog.add_group_btn.IsEnabled = true;
            }

        }

        /// <summary>
        /// Switches the dialog to group la. Without update, the group being left is snapshotted
        /// first so its unsaved edits survive; then, when the name changes or update is set, the
        /// target group's values come from its snapshot or from the file, the dialog is refilled
        /// and the replot callback copies them into the pack.
        /// </summary>
        public void on_check_label_click(CheckLabel la, bool update = false)
        {
            var real_this = this;
            if (real_this == null)
            {
                return;
            }

            // Labels act as a single choice: all are unchecked, then only la is checked.
            foreach (var one_ui in _setting_dialog.left_stack_panel.Children)
            {
                (one_ui as CheckLabel).IsChecked = false;
            }

            la.IsChecked = true;

            //更新本组的有关信息内容

            if (la._label.Content == null)
            {
                return;
            }

            if (!update)
            {
                var line_info_list = new List<line_info>();

                int index = 0;
                foreach (var one in real_this.list_series)
                {
                    line_info tmp_info = new line_info();

                    var name = real_this.list_series[index].name;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = index.ToString();
                    }

                    tmp_info.name = name;
                    var tmp_dic = new Dictionary<String, String>();

                    tmp_info.is_show = real_this.list_series[index].is_show ? 1 : 0;
                    tmp_info.line_width = real_this.list_series[index]._line_width;
                    tmp_info.color_index = real_this.list_series[index].ColorIndex;
                    tmp_info.param = real_this.list_param[index];
                    line_info_list.Add(tmp_info);
                    ++index;
                }

                // Keyed by param_scheme_name, which still holds the group being left at this
                // point.
                real_this.DicGroupName_NameToParam[real_this.param_scheme_name] = line_info_list;
            }

            // Marks the dialog modified, so closing asks to save even when only the selected group
            // changed.
            real_this._setting_dialog.is_has_modify = true;


            var label_name = la._label.Content.ToString();

            if (update || label_name != real_this.param_scheme_name)
            {
                param_scheme_name = label_name;

                real_this.param_scheme_name = label_name;
               
                var min_max = real_this.get_list_min_max();
                var left_param_name = real_this.get_left_param_name();
                if (min_max == null || left_param_name == null)
                {
                    return;
                }

                List<line_info> old_line_info_list;

                // A snapshot restores parameters and line settings by position, indexing
                // left_param_name and min_max at the same positions, so those lists need one entry
                // per stored line.
                if (real_this.DicGroupName_NameToParam.TryGetValue(label_name, out old_line_info_list))
                {
                    list_param.Clear();

                    int index = 0;
                    name_to_param = new List<KeyValuePair<string, param_struct>>();

                    foreach (var one in old_line_info_list)
                    {
                        list_param.Add(one.param);
                        real_this.list_series[index].is_show = one.is_show == 1 ? true : false;
                        real_this.list_series[index]._line_width = one.line_width;
                        real_this.list_series[index].ColorIndex = one.color_index;
                        name_to_param.Add(new KeyValuePair<string, param_struct>(left_param_name[index], new param_struct(one.param, min_max[index].Key, min_max[index].Value)));
                        ++index;
                    }
                }
                else  //否则就刷新过去   --------  不应该进入这里来
                {
                    // Without a snapshot the group is read from the file: load_param(false) finds
                    // la checked and loads that group, and the rows are then rebuilt from the
                    // reloaded parameters.
                    string account_path = NewProtocol.CurrentToken.Info.Account;
                    string ini_path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account_path + @"\index_setting\";

                    ini_path = ini_path + this.index_setting_folder();

                    if (!Directory.Exists(ini_path))
                    {
                        Directory.CreateDirectory(ini_path);
                    }

                    ini_path = ini_path + @"WELDALIO_" + real_this.pack_name.ToString() + @".ini";

                    if (!is_param_correct(list_param))
                    {
                        list_param = get_default_param();
                    }

                    string str = "";

                    foreach (var one in list_param)
                    {
                        str = str + one.ToString() + @",";
                    }

                    real_this.load_param(false);

                    name_to_param = new List<KeyValuePair<string, param_struct>>();

                    for (int i = 0; i < left_param_name.Count && i < real_this.list_param.Count && i < min_max.Count; ++i)
                    {
                        name_to_param.Add(new KeyValuePair<string, param_struct>(left_param_name[i], new param_struct(real_this.list_param[i], min_max[i].Key, min_max[i].Value)));
                    }
                }

                // Both sides of the dialog are refilled before replotting, because the replot
                // callback reads its values from these boxes.
                _setting_dialog.set_left_param(ref name_to_param);
                _setting_dialog.set_right_param(real_this.list_series);

                del_replot_pack();
            }
        }

        /// <summary>
        /// Lets the user choose the falling-candle colour from two presets. Each choice is applied
        /// to the live theme at once through a cloned colour scheme; Save stores the brush, while
        /// Cancel or closing puts the stored brush back when the shown one differs.
        /// </summary>
        private void OpeningCandleColorDialog()
        {
            var dialog = new SettingWeldalioWindow("SettingDialog.CandleColor") { Height = 294, Width = 306 };
            dialog.AddColumnDefinitions(100, GridUnitType.Star);
            dialog.AddRowDefinitions(100, GridUnitType.Star);

            var panel = new StackPanel { Margin = new Thickness(4) };

            var radioButton1 = new RadioButton { Margin = new Thickness(0, 0, 0, 4) };
            radioButton1.set_ui_text("SettingDialog.RedRiseGreenFall");
            radioButton1.VerticalContentAlignment = VerticalAlignment.Center;

            var radioButton2 = new RadioButton { Margin = new Thickness(0, 0, 0, 4) };
            radioButton2.set_ui_text("SettingDialog.RedRiseBlueFall");
            radioButton2.VerticalContentAlignment = VerticalAlignment.Center;

            // Radio states come from comparing brush text, so a falling colour equal to neither
            // preset leaves both unchecked.
            radioButton1.IsChecked = Theme.SolidColorBrushes[BrushKeys.CandleFall].ToString() == Theme.SolidColorBrushes[BrushKeys.Green5].ToString();
            radioButton2.IsChecked = Theme.SolidColorBrushes[BrushKeys.CandleFall].ToString() == Theme.SolidColorBrushes[BrushKeys.Cyan5].ToString();

            panel.Children.Add(radioButton1);
            panel.Children.Add(radioButton2);

            // Works on a clone of the current theme's colours, registered through
            // ChangeToBizColor, so previews can be applied and reverted without touching the
            // stored colours.
            var clone_scheme = Theme.CloneColorScheme(Theme.LastThemeName);
            ThemeManager.Current.ChangeToBizColor(Theme.LastThemeName, clone_scheme);

            radioButton1.Checked += (sender, e) =>
            {
                clone_scheme.ModifyBrush(BrushKeys.CandleFall, BrushKeys.Green5);
                Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                Theme.RaiseThemeColorChanged(false);
                WeldalioBratenor.Current.SendActionNew(25170, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "K线图表设置", "红涨绿跌");
            };

            radioButton2.Checked += (sender, e) =>
            {
                clone_scheme.ModifyBrush(BrushKeys.CandleFall, BrushKeys.Cyan5);
                Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                Theme.RaiseThemeColorChanged(false);
                WeldalioBratenor.Current.SendActionNew(25170, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "K线图表设置", "红涨蓝跌");
            };

            dialog.AddElement(panel, 0, 0);

            var btn_default = new DialogButton("") { Content = "恢复默认", Margin = new Thickness(12, 0, 12, 0) };
            btn_default.set_ui_text("Common.ResetDefault");
            btn_default.Click += (sender, e) =>
            {
                // Reset picks the first preset on the ThemeLight theme and the second on any other
                // theme.
                if (Theme.LastThemeName == "ThemeLight")
                {
                    radioButton1.IsChecked = true;
                }
                else
                {
                    radioButton2.IsChecked = true;
                }
            };
            dialog.AddButton(btn_default, Dock.Left);

            var btn_cancel = new DialogButton("") { Content = "取消", Margin = new Thickness(0, 0, 12, 0) };
            btn_cancel.set_ui_text("Common.DialogCancel");
            btn_cancel.Click += (sender, e) =>
            {
                dialog.CloseDialog(false);
            };
            dialog.AddButton(btn_cancel, Dock.Right);

            var btn_ok = new OkButton { Content = "保存", Margin = new Thickness(12, 0, 12, 0) };
            btn_ok.set_ui_text("Common.DialogSave");
            btn_ok.Click += (sender, e) =>
            {
                dialog.CloseDialog(true);
            };
            dialog.AddButton(btn_ok, Dock.Right);

            // Only the falling-candle brush is saved.
            if (dialog.ShowDialog() == true)
            {
                var dictionary = new ResourceDictionary();
                dictionary.Add(BrushKeys.CandleFall, Theme.SolidColorBrushes[BrushKeys.CandleFall]);
                ThemeManager.Current.SaveBizBrush(dictionary);
                return;
            }

            // Without a save, the stored brush for the current theme is compared with the shown
            // one and reapplied only when they differ, which avoids a needless theme refresh.
            var saved_brush = ThemeManager.Current.BizColorDictionary(Theme.LastThemeName)[BrushKeys.CandleFall] as SolidColorBrush;
            if (Theme.SolidColorBrushes[BrushKeys.CandleFall].ToString() != saved_brush.ToString())
            {
                clone_scheme.ModifyBrush(BrushKeys.CandleFall, saved_brush);
                Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                Theme.RaiseThemeColorChanged(false);
            }
        }

        /// <summary>
        /// Edits the six trend colours in Defaultkey plus the water effect flag. Each swatch opens
        /// a palette popup and applies the pick to the live theme; Save stores all six brushes,
        /// while Cancel or closing restores any brush or flag that changed.
        /// </summary>
        private void OpeningTrendColorDialog()
        {
            var dialog = new SettingWeldalioWindow("SettingDialog.TrendColor") { Height = 294, Width = 306 };
            dialog.AddColumnDefinitions(100, GridUnitType.Star);
            dialog.AddRowDefinitions(100, GridUnitType.Star);

            var grid = new Grid();
            grid.AddColumns(2);
            // Seven auto-height rows: six colour rows and one more for the check box.
            Helpers.LoopAction(7, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            });

            int row = 0;
            var clone_scheme = Theme.CloneColorScheme(Theme.LastThemeName);
            ThemeManager.Current.ChangeToBizColor(Theme.LastThemeName, clone_scheme);

            foreach (var brush_key in Defaultkey)
            {
                var border = new Border
                {
                    BorderThickness = new Thickness(1),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 0, 0, 4)
                };
                border.SetBorderBrushKey(BrushKeys.L2);

                var lb_color = new Label();
                border.Child = lb_color;
                border.Width = 48;
                border.Height = 20;
                lb_color.Width = 40;
                lb_color.Height = 14;
                lb_color.SetBorderBrushKey(BrushKeys.L2);
                lb_color.SetBackgroundKey(brush_key);

                var la_text = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 0, 0, 4)
                };
                la_text.set_ui_text(brush_key.Replace("Brush", "SettingDialog"));

                border.MouseLeftButtonUp += (sender, e) =>
                {
                    var color_popup = new TopMostPopup
                    {
                        Focusable = true,
                        IsActiovePop = false,
                        Topmost = false,
                        StaysOpen = false
                    };

                    var palette = new IndexedPalette((s1, e1) =>
                    {
                        var brush = (s1 as Shape).Fill as SolidColorBrush;
                        clone_scheme.ModifyBrush(brush_key, brush);
                        lb_color.SetBackgroundKey(brush_key);
                        color_popup.IsOpen = false;
                        Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                        Theme.RaiseThemeColorChanged(false);
                        WeldalioBratenor.Current.SendActionNew(25169, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "分时图表设置", Theme.Languages.GetCurrentLanguageText(la_text.Content.ToString(), true));
                    }, "");

                    color_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;

                    // The palette preselects the current colour's position in
                    // IndexedPalette.TrendBrushKeys, matched by brush text; a colour not in that
                    // list gives -1.
                    int selected_index = IndexedPalette.TrendBrushKeys.Select(it => Theme.SolidColorBrushes[it].ToString()).ToList().IndexOf(lb_color.Background.ToString());
                    palette.TargetLable = lb_color;
                    palette.SelectedBrushIndex = selected_index;
                    palette.MakeFocus(selected_index);
                    color_popup.Child = palette;
                    color_popup.PlacementTarget = lb_color;
                    color_popup.IsOpen = true;
                };

                grid.AddChild(la_text, 0, row);
                grid.AddChild(border, 1, row);
                row++;
            }

            var checkBox = new CheckBox { Content = "分时渐变效果", Margin = new Thickness(0, 0, 0, 4) };
            checkBox.set_ui_text("SettingDialog.WaterEffect");
            // The flag is stored as the text true or false and takes effect as soon as it is
            // toggled.
            checkBox.IsChecked = ThemeManager.Current.GetValue(ThemeConfigKeys.WaterEffect) == "true";
            bool old_water_effect = checkBox.IsChecked == true;

            checkBox.Checked += (sender, e) =>
            {
                ThemeManager.Current.SetValue(ThemeConfigKeys.WaterEffect, "true");
                Theme.RaiseThemeColorChanged(false);
            };
            checkBox.Unchecked += (sender, e) =>
            {
                ThemeManager.Current.SetValue(ThemeConfigKeys.WaterEffect, "false");
                Theme.RaiseThemeColorChanged(false);
            };

            grid.AddChild(checkBox, 0, 2, 6, 1);
            dialog.AddElement(grid, 0, 0);

            var btn_default = new DialogButton("") { Content = "恢复默认", Margin = new Thickness(12, 0, 12, 0) };
            btn_default.set_ui_text("Common.ResetDefault");
            // Reset takes colours from a fresh clone of the current theme and turns the water
            // effect on.
            btn_default.Click += (sender, e) =>
            {
                var default_scheme = Theme.CloneColorScheme(Theme.LastThemeName);
                // Grid children alternate text label and border, so the border for the k-th key is
                // child 2k+1; e.g. the third key's border is child 5.
                int child_index = 1;
                foreach (var key in Defaultkey)
                {
                    clone_scheme.ModifyBrush(key, default_scheme.ResourceDictionary[key] as SolidColorBrush);
                    ((grid.Children[child_index] as Border).Child as Label).Background = default_scheme.ResourceDictionary[key] as Brush;
                    child_index += 2;
                }

                checkBox.IsChecked = true;
                Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                Theme.RaiseThemeColorChanged(false);
            };
            dialog.AddButton(btn_default, Dock.Left);

            var btn_cancel = new DialogButton("") { Content = "取消", Margin = new Thickness(0, 0, 12, 0) };
            btn_cancel.set_ui_text("Common.DialogCancel");
            btn_cancel.Click += (sender, e) =>
            {
                dialog.CloseDialog(false);
            };
            dialog.AddButton(btn_cancel, Dock.Right);

            var btn_ok = new OkButton { Content = "保存", Margin = new Thickness(12, 0, 12, 0) };
            btn_ok.set_ui_text("Common.DialogSave");
            btn_ok.Click += (sender, e) =>
            {
                dialog.CloseDialog(true);
            };
            dialog.AddButton(btn_ok, Dock.Right);

            // Save stores the six brushes; the water flag was already written when toggled.
            if (dialog.ShowDialog() == true)
            {
                var dictionary = new ResourceDictionary();
                foreach (var key in Defaultkey)
                {
                    dictionary.Add(key, Theme.SolidColorBrushes[key]);
                }
                ThemeManager.Current.SaveBizBrush(dictionary);
                return;
            }

            // On cancel, each stored brush that differs from the shown one is put back, and a
            // changed water flag also forces the refresh that restores the flag value from before
            // the dialog opened.
            bool is_changed = false;
            foreach (var key in Defaultkey)
            {
                var saved_brush = ThemeManager.Current.BizColorDictionary(Theme.LastThemeName)[key] as SolidColorBrush;
                if (Theme.SolidColorBrushes[key].ToString() != saved_brush.ToString())
                {
                    clone_scheme.ModifyBrush(key, saved_brush);
                    is_changed = true;
                }

                if (old_water_effect != (checkBox.IsChecked == true))
                {
                    is_changed = true;
                }
            }

            if (is_changed)
            {
                checkBox.IsChecked = old_water_effect;
                ThemeManager.Current.SetValue(ThemeConfigKeys.WaterEffect, old_water_effect.ToString().ToLower());
                Theme.ApplyColorScheme(Application.Current.Resources, clone_scheme);
                Theme.RaiseThemeColorChanged(false);
            }
        }

        /// <summary>
        /// Shows pack's SettingDialog, or this pack's when pack is null, in a modal window sized by
        /// pack name. Closing a modified dialog may ask to save; a true dialog result copies the
        /// dialog values into the pack, saves when modified, reloads and refreshes the chart data
        /// by pack type.
        /// </summary>
        public void OpenSettingDialog(SecuritySeriesPack pack)
        {
            #region 显示设置dialog
            if (pack == null)
            {
                pack = this;
            }
            if (pack._setting_dialog == null)
            {
                // Returns without a window when no dialog has been built for the pack.
                return;
            }
            try
            {
                var file_name = pack.pack_name.ToString();

                // This pack type reads a document file named after the pack name plus a suffix.
                if (pack is CandleFutureQZXPack)
                {
                    file_name = file_name + "K线";
                }

                var doc_path = AppDomain.CurrentDomain.BaseDirectory + @"modules\document\series_pack\" + file_name + ".txt";
                if (File.Exists(doc_path))
                {
                    // The introduction text is decoded as GBK, line by line, and joined with CRLF
                    // line ends.
                    var all_lines_arr = File.ReadAllLines(doc_path, Encoding.GetEncoding("GBK"));
                    var all_str = "";
                    foreach (var line in all_lines_arr)
                    {
                        all_str = all_str + line + "\r\n";
                    }

                    pack._setting_dialog.set_introduce(all_str);
                }
            }
            catch (Exception)
            {

            }

            var dialog = new WeldalioWindow()
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.Width
            };

            string tmp_title = "";

            // Trend packs get a fixed period text in the title; other packs use candle_period's
            // name.
            if (this is TrendBasePack)
            {
                tmp_title = pack.display_name + "指标用法和设置（分时）";
            }
            else
            {
                tmp_title = pack.display_name + "指标用法和设置（" + candle_period.name + "）";
            }

            dialog.Title = Theme.Languages.GetCurrentLanguageText(tmp_title);


            // Reset to true on each open; the branches below turn the close prompt off for several
            // packs, which then close without asking.
            pack.is_need_show_tip_when_close = true;
            // Height and minimum width are chosen by pack name; the window sizes its width to its
            // content, no narrower than the minimum.
            if (pack.pack_name == "EXPMA")
            {
                dialog.Height = 473;
                dialog.MinWidth = 402;
            }
            else if (pack.pack_name == "MA")
            {
                dialog.Height = 382;
                dialog.MinWidth = 608;
            }
            else if (pack.pack_name == "BOLL" || pack.pack_name == "ENE")
            {
                dialog.Height = 392;
                dialog.MinWidth = 402;
            }
            else if (pack.pack_name == "神奇九转")
            {
                dialog.Height = 193;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name == "神奇五线谱")
            {
                dialog.Height = 193;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name == "期转现" && pack is not CandleFutureQZXPack)
            {
                dialog.Height = 193;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name == "OBV")
            {
                dialog.Height = 193;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("资金抄底"))
            {
                dialog.Height = 390;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("资金仓位"))
            {
                dialog.Height = 390;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("陆股通持股") ||
                pack.pack_name.Equals("陆股通资金") ||
                pack.pack_name.Equals("融资融券") ||
                pack.pack_name.Equals("主力净额"))
            {
                dialog.Height = 240;
                dialog.MinWidth = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("MTM") || pack.pack_name.Equals("ADTM"))
            {
                dialog.MinWidth = 420;
                dialog.Height = 363;
            }
            else
            {
                dialog.Height = 363;
                dialog.MinWidth = 402;
            }

            dialog.ShowInTaskbar = true;

            dialog.Content = pack._setting_dialog;


            pack._setting_dialog.set_parent_window(dialog);

            // ReSharper disable once UseObjectOrCollectionInitializer
            dialog.HideMaxAndMinBtn();

            dialog.Loaded += (sender1, o) =>
                                {
                                    dialog.SetTitleContent(dialog.Title);
                                    // The close button is wired after load, when the window's
                                    // CloseButton exists. A modified dialog with the prompt
                                    // enabled asks first, and closing the prompt itself, which
                                    // returns CLOSE, keeps the settings window open.
                                    dialog.CloseButton.PreviewMouseDown += (sender2, e) =>
                                        {
                                            if (pack._setting_dialog.is_has_modify && pack.is_need_show_tip_when_close)
                                            {
                                                var ret = show_question_window();
                                                if (ret != CloseConfirmWindowState.CLOSE)
                                                {
                                                    if ((!(pack is CandleFormulaPack)) && (ret == CloseConfirmWindowState.SAVEPARAM))
                                                    {
                                                        // Saves to the current period's file only; formula
                                                        // packs are not saved here.
                                                        pack.save_param(false);
                                                    }

                                                    dialog.Close();
                                                }
                                            }
                                            else
                                            {
                                                dialog.Close();
                                            }
                                        };

                                    // Esc raises a synthetic PreviewMouseDown on the close button,
                                    // so it follows the same save prompt as a click.
                                    dialog.EscCloseWindowEvent += (sender3, e) =>
                                        {
                                            MouseButtonEventArgs me = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                                            {
                                                RoutedEvent = Window.PreviewMouseDownEvent
                                            };
                                            dialog.CloseButton.RaiseEvent(me);
                                        };
                                };
            dialog.Owner = Application.Current.MainWindow;

            dialog.EnableEscapeQuit();

            // Closing through the close button calls Close without setting a dialog result, so
            // that path skips this block.
            if (dialog.ShowDialog() == true)
            {
                if (!(pack is CandleFormulaPack))
                {
                    update_setting_dialog_set(pack);
                }

                // save_param(false) writes the current period's file, which load_param then
                // prefers over the shared file for this period.
                if (pack._setting_dialog.is_has_modify)
                {
                    pack.save_param(false);
                }
                dialog.Content = null;

                load_param(true);

                if (this is CandleBasePack)
                {
                    if (this is CandlePack)
                    {
                        // Under a CandlePack the overlay's snapshots are cleared and it is
                        // reloaded from file and recalculated before the candle data is refreshed.
                        if ((this as CandlePack).cur_show_pack != null)
                        {
                            (this as CandlePack).cur_show_pack.DicGroupName_NameToParam.Clear();
                            (this as CandlePack).cur_show_pack.load_param(true);

                            (this as CandlePack).cur_show_pack.UpdateSeriseFromMainSeries(this.Security, false, true);
                        }
                        (this as CandlePack).update_series_data(false, _security);
                    }
                    else
                    {
                        (this as CandleBasePack).UpdateSeriseFromMainSeries(this.Security, false, true);
                    }
                }
                else if (this is TrendBasePack)
                {
                    (this as TrendBasePack).update_request_reply_from_main_series(false, true);
                }
            }
            #endregion
        }

        /// <summary>
        /// Asks whether to save a modified dialog and returns the choice: SAVEPARAM for OK,
        /// DROPPARAM for Cancel after reloading saved settings and replotting, and CLOSE for the
        /// window's close button or any other close, after unsaved group additions are removed from
        /// the file.
        /// </summary>
        private CloseConfirmWindowState show_question_window()
        {
            var ret = CloseConfirmWindowState.CLOSE;

            var question_window = new WeldalioWindow()
            {
                MinWidth = 370,
                MinHeight = 170,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };

            question_window.HideMaxAndMinBtn();
            var gri = new Grid();

            question_window.Content = gri;

            gri.Margin = new Thickness(1);

            question_window.Loaded += (sender, o) =>
            {
                question_window.SetTitleContentByKey("Common.Confirm");

                question_window.CloseButton.PreviewMouseDown += (sender1, e) =>
                    {
                        if (question_window != null)
                        {
                            // Closing the prompt also drops groups added in the dialog, while
                            // OpenSettingDialog keeps the settings window open.
                            cancel_add_group();
                            ret = CloseConfirmWindowState.CLOSE;
                        }
                    };
            };
            var text = new Label { HorizontalAlignment = HorizontalAlignment.Center };

            text.set_ui_text("SecuritySeriesPack.QuestionWindow.Content");


            var btnCancel = new DialogButton("Common.DialogCancel") { Margin = new Thickness(8, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
            btnCancel.Click += (sender, e) =>
                {
                    if (question_window != null)
                    {
                        // Cancel discards edits: new groups are removed from the file, the shown
                        // pack reloads its saved settings and its lines are recalculated.
                        cancel_add_group();

                        var real_candle = this;

                        if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                        {
                            real_candle = (this as CandlePack).cur_show_pack;
                        }

                        real_candle.load_param(true);

                        if (real_candle is TrendBasePack)
                        {
                            (real_candle as TrendBasePack).UpdateSeriseFromMainSeries(real_candle.Security, false, true);
                        }
                        else if (real_candle is CandleBasePack)
                        {
                            // Candle9ZhuanPack skips recalculation and returns DROPPARAM straight
                            // away.
                            if (real_candle is Candle9ZhuanPack)
                            {
                                ret = CloseConfirmWindowState.DROPPARAM;
                                question_window.Close();
                                return;
                            }
                            (real_candle as CandleBasePack).UpdateSeriseFromMainSeries(real_candle.Security, false, true);
                            (real_candle as CandleBasePack).plot_series_data(real_candle.Security);

                            if (real_candle is CandleMaPack)
                            {
                                (real_candle as CandleMaPack).UpdateSeriseFromMainSeries(real_candle.Security, false, true);
                            }
                        }

                        ret = CloseConfirmWindowState.DROPPARAM;
                        question_window.Close();
                    }
                };

            var btnOk = new OkButton { Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            btnOk.Click += (sender, e) =>
                {
                    if (question_window != null)
                    {
                        ret = CloseConfirmWindowState.SAVEPARAM;
                        question_window.Close();
                    }
                };



            // Three rows of 30, 60 and 30 pixels: the message sits in the middle row, the buttons
            // in the bottom row.
            var question_window_grid_r0 = new RowDefinition { Height = new GridLength(30) };
            var question_window_grid_r1 = new RowDefinition { Height = new GridLength(60) };
            var question_window_grid_r2 = new RowDefinition { Height = new GridLength(30) };

            gri.RowDefinitions.Add(question_window_grid_r0);
            gri.RowDefinitions.Add(question_window_grid_r1);
            gri.RowDefinitions.Add(question_window_grid_r2);

            Grid.SetRow(text, 1);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(btnOk);
            panel.Children.Add(btnCancel);

            Grid.SetRow(panel, 2);

            gri.Children.Add(text);
            gri.Children.Add(panel);
            question_window.Focus();
            question_window.ShowDialog();

            return ret;
        }

        /// <summary>
        /// Copies the dialog's values into pack by position: parameters from the left boxes, widths
        /// from the right boxes, pens and colour indexes from the colour swatches. It then
        /// recalculates the pack's lines and, when the largest parameter exceeds the candle pack's
        /// extra request count, raises that count and restarts the data feed.
        /// </summary>
        public void update_setting_dialog_set(SecuritySeriesPack pack)
        {
            if (pack.list_param == null)
            {
                return;
            }

            int index = 0;
            foreach (var one in pack._setting_dialog.list_left_box)
            {
                int value = 0;
                try
                {
                    // Text that fails to parse becomes 0; the whole list is then checked and
                    // replaced by defaults if rejected.
                    value = Convert.ToInt32(one.text_box.Text);
                }
                catch (Exception)
                {
                }

                // Writes by position, so list_param must already hold at least one entry per
                // parameter box.
                pack.list_param[index] = value;
                index++;
            }

            if (!pack.is_param_correct(pack.list_param))
            {
                pack.list_param = pack.get_default_param();
            }

            index = 0;
            foreach (var one in pack._setting_dialog.list_right_box)
            {
                int width = 1;
                try
                {
                    width = Convert.ToInt32(one.text_box.Text);
                }
                catch (Exception)
                {
                }

                // Widths outside 1 to 10 become 1; e.g. 0 or 15 is stored as 1.
                if (width > 10 || width < 1)
                {
                    width = 1;
                }

                pack.list_series[index]._line_width = width;
                index++;
            }

            index = 0;
            foreach (var one in pack._setting_dialog.list_right_color)
            {
                // Pens are rebuilt from each swatch's background with the width just set, so width
                // and colour changes apply together.
                pack.list_series[index].series_pen = Factory.CreateFrozenPen(one.Background, pack.list_series[index]._line_width);
                pack.list_series[index].ColorIndex = (one.Tag as BaseSeries).ColorIndex.ToString();
                index++;
            }

            if (pack is TrendBasePack)
            {
                (pack as TrendBasePack).update_request_reply_from_main_series(false, true);
            }
            else if (pack is CandleBasePack)
            {
                // Candle9ZhuanPack stops here, before the series refresh and the request count
                // check below.
                if (pack is Candle9ZhuanPack)
                {
                    return;
                }

                (pack as CandleBasePack).UpdateSeriseFromMainSeries(Security, false, true);
                (pack as CandleBasePack).plot_series_data(pack.Security);

                if (pack is CandleMaPack)
                {
                    (pack as CandleMaPack).UpdateSeriseFromMainSeries(Security, false, true);
                }
            }

            if (pack.list_param.Count == 0)
            {
                return;
            }

            // Example: parameters [5,10,60] with an extra request count of 30 raise the count to
            // 60 and restart the feed, so enough bars are requested for the longest line.
            int max_param = pack.list_param.Max();
            if (this is CandleBasePack)
            {
                //参数变大时需要重新请求更多的数据
                if (max_param > (this as CandleBasePack).additional_request_count)
                {
                    (this as CandleBasePack).additional_request_count = max_param;
                    StopDataFeed();
                    StartDataFeed();
                    return;
                }

                // Otherwise the data already held is enough and only the series are recalculated.
                if (this is CandlePack)
                {
                    (this as CandlePack).update_series_data(false, _security);
                    return;
                }

                (this as CandleBasePack).UpdateSeriseFromMainSeries(Security, false, true);
                return;
            }

            if (this is TrendBasePack)
            {
                UpdateSeriseFromMainSeries(Security, false, true);
            }
        }
        #endregion 设置界面

        #region IChartFamilySettable 实现
        /// <summary>
        /// null while parent_chart_navi is not set.
        /// </summary>
        public ChartCanvas parent_canvas
        {
            get
            {
                if (parent_chart_navi == null)
                {
                    return null;
                }

                return parent_chart_navi.core_chart.canvas;
            }
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            // The current feed is stopped first in every case; a bad security or missing canvas
            // then leaves the old security in place. A new feed starts only when the canvas is
            // visible and this pack is its group's main series.
            set
            {
                StopDataFeed();

                if (Security.IsNullOrBad(value) || parent_canvas == null)
                {
                    return;
                }

                // Candle and tick charts reset the zoom level when the security really changes;
                // reassigning the same security, as zoom_in and zoom_out do, keeps the zoom.
                if (family == chart_family.candle || family == chart_family.tick)
                {
                    if (!_security.Equals(value))
                    {
                        zoom_reset();
                    }
                }

                _security = value;

                // A hidden canvas with no width keeps the new security but starts no request.
                if (!parent_canvas.IsVisible && parent_canvas.ActualWidth <= 0)
                {
                    if (Logger.EnableDebugLog && family == chart_family.candle)
                    {
                        Logger.Info("不可见,不请求K线 111");
                    }
                    return;
                }

                hasRequested = false;

                // Candle charts additionally need a positive canvas width before requesting.
                if (family == chart_family.candle)
                {
                    if (parent_canvas.ActualWidth <= 0)
                    {
                        if (Logger.EnableDebugLog)
                        {
                            Logger.Info("不可见,不请求K线");
                        }
                        return;
                    }
                }

                if (parent_canvas.IsVisible && _is_main_serise_in_group)
                {
                    if (this is TrendAndMaPack)
                    {
                        // Marks that this request was started by a security change.
                        _is_from_security_cast = true;
                    }

                    if (Logger.EnableDebugLog)
                    {
                        Logger.Info("请求K线");
                    }
                    StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Starts as Security.BadSecurity until a valid security is assigned.
        /// </summary>
        protected Security _security = Security.BadSecurity;

        public chart_family family
        {
            get
            {
                return _family;
            }
            set
            {
                _family = value;
            }
        }

        public chart_family _family;

        protected DateTime _history_trend_date = DateTime.Today;
        /// <summary>
        /// Write-only: a different date is stored and, when the canvas is visible, the feed starts
        /// for it; assigning the same date does nothing.
        /// </summary>
        public DateTime history_trend_date
        {
            set
            {
                if (_history_trend_date != value)
                {
                    _history_trend_date = value;
                    if (parent_canvas.IsVisible)
                    {
                        StartDataFeed();
                    }
                }
            }
        }

        public bool is_history_lastest_day
        {
            get
            {
                return _is_history_lastest_day;
            }
            set
            {
                _is_history_lastest_day = value;
            }
        }

        public bool is_history_trend
        {
            get
            {
                return _is_history_trend;
            }
            set
            {
                _is_history_trend = value;
            }
        }

        public bool is_need_actuion
        {
            get
            {
                return _is_need_actuion;
            }
            set
            {
                _is_need_actuion = value;
            }
        }
        public RightArgs right_opt = new RightArgs { Status = RightStatus.Forward, IsVolumeExclude = false };

        /// <summary>
        /// Packs other than CandlePack report their group's main series period, looked up by
        /// m_group_manager_id, and fall back to their own field only when the group is not
        /// registered.
        /// </summary>
        public Period candle_period
        {
            get
            {
                if (!(this is CandlePack))
                {
                    GroupGather _class_ex = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out _class_ex))
                    {
                        return _class_ex.main_serise._candle_period;
                    }
                }

                return _candle_period;
            }

            set
            {
                // Leaving the day period while IsShowKXYD is on hides the linked canvas points
                // first.
                if (this is CandlePack && (this as CandlePack).IsShowKXYD && _candle_period == Periods.day && value != Periods.day)
                {
                    parent_chart_navi.core_chart.canvas.mask.link_canvas.HidePoints();
                }
                _candle_period = value;


                // The overlay's field is set directly, bypassing its setter, so the overlay does
                // not reload here.
                if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                {
                    (this as CandlePack).cur_show_pack._candle_period = value;
                }

                // Reloads settings for the new period, since each period may have its own file;
                // the pack that is its CandlePack's current overlay skips this reload.
                if (parent_chart_navi.series_pack is CandlePack)
                {
                    if ((parent_chart_navi.series_pack as CandlePack).cur_show_pack != this)
                    {
                        load_param(true);
                    }
                }
                else
                {
                    load_param(true);
                }
            }
        }

        Period _candle_period = Periods.day;

        /// <summary>
        /// Parses a time text by chart type: tick times carry date, time and milliseconds; over-day
        /// periods try a date, then its first eight characters, then a number converted by
        /// converter.to_datetime; second and other intraday periods take a dashed text or a number.
        /// Text that fits none yields DateTime's default value.
        /// </summary>
        public DateTime get_data_time(string expr)
        {
            if (family == chart_family.tick)
            {
                try
                {
                    return DateTime.ParseExact(expr, "yyyyMMdd HH:mm:ss fff", CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return new DateTime();
                }
            }

            if (candle_period.IsOverDay)
            {
                try
                {
                    return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        // Accepts longer texts that begin with an eight-digit date.
                        return DateTime.ParseExact(expr.Substring(0, 8), "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            long res = 0;
                            // A failed long parse leaves 0, which is still passed to the
                            // converter.
                            long.TryParse(expr, out res);
                            return converter.to_datetime(res);
                        }
                        catch (Exception)
                        {
                            return new DateTime();
                        }
                    }
                }
            }
            else if (candle_period.IsSecond)
            {
                try
                {
                    if (expr.IndexOf("-") >= 0)
                    {
                        return DateTime.ParseExact(expr, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                    }

                    long res = 0;
                    long.TryParse(expr, out res);
                    return converter.to_datetime(res);
                }
                catch (Exception)
                {
                    return new DateTime();
                }
            }
            else
            {
                try
                {
                    if (expr.IndexOf("-") >= 0)
                    {
                        return DateTime.ParseExact(expr, "yyyy-MM/dd HH:mm", CultureInfo.CurrentCulture);
                    }

                    long res = 0;
                    long.TryParse(expr, out res);
                    return converter.to_datetime(res);
                }
                catch (Exception)
                {
                    // A conversion that throws falls back to the plain eight-digit date format.
                    try
                    {
                        return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        return new DateTime();
                    }
                }
            }
        }

        /// <summary>
        /// Like get_data_time, but numeric times are aligned to their bar with
        /// converter.calc_base_time for this security and period; over-day periods try the date
        /// format first, other periods try the number first.
        /// </summary>
        public DateTime calc_data_time(string expr)
        {
            if (candle_period.IsOverDay)
            {
                try
                {
                    return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        long res = 0;
                        long.TryParse(expr, out res);
                        return converter.calc_base_time(Security, candle_period, converter.to_datetime(res));
                    }
                    catch (Exception)
                    {
                        return new DateTime();
                    }
                }
            }
            else
            {
                try
                {
                    long res = 0;
                    long.TryParse(expr, out res);
                    return converter.calc_base_time(Security, candle_period, converter.to_datetime(res));
                }
                catch (Exception)
                {
                    try
                    {
                        return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        return new DateTime();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Called by MarketChanged; each pack implements the abstract stop and start pair.
        /// </summary>
        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }
        public abstract void StartDataFeed();
        public abstract void StopDataFeed();

        #region i_summaryable 实现

        /// <summary>
        /// 根据鼠标位置得到摘要，如果不能显示当前时间范围的数据，返回空列表
        /// </summary>
        /// <param name="mouse_x">鼠标的x坐标</param>
        /// <returns>给定x位置，得到的摘要值数组列表</returns>
        public abstract List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x);
        public abstract List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time);

        #endregion

        /// <summary>
        /// The base pack asks for no extra quote fields.
        /// </summary>
        public virtual List<Core.QuoteField> get_need_request_data_ids()
        {
            return null;
        }

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_series_cache_dic { get; set; }

        public Dictionary<DateTime, Dictionary<Field, FieldValue>> tick_series_cache_dic { get; set; }

        /// <summary>
        /// 用户触发更新标题数据的操作
        /// </summary>
        public virtual void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
        }

        /// <summary>
        /// 从主serise取得cache，然后update_all_serieses
        /// </summary>
        public virtual void UpdateSeriseFromMainSeries(Security CurPacksSecurity, bool is_lastest_update = false, bool is_need_re_cal = false)
        {
        }

        /// <summary>
        /// Rebuilds each line's pen from the theme using its stored ColorIndex and width, then
        /// replots the canvas; a failing lookup skips only that line, and any other failure is
        /// logged.
        /// </summary>
        public virtual void DoThemeColorChanged()
        {
            try
            {
                foreach (var one in list_series)
                {
                    var brushKey = IndexedPalette.IndexToBrushKey(one.ColorIndex);
                    try
                    {
                        one.series_pen = Theme.Pens.MakePen(brushKey, one._line_width);
                    }
                    catch (Exception)
                    {
                    }
                }

                parent_canvas.re_plot_all_serieses();
            }
            catch (Exception ex)
            {
                Logger.Error("Error:" + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// True for six overlay pack types; the constructor uses it to keep them from registering
        /// the drag handlers.
        /// </summary>
        public bool is_candle_main_pack(SecuritySeriesPack pack)
        {
            if (pack is Candle9ZhuanPack ||
                pack is CandleBbiPack ||
                pack is CandleExpmaPack ||
                pack is CandleMaPack ||
                pack is CandleBollPack ||
                pack is CandleWuXianPuPack)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lowers config_index by one, stopping at 0, and reassigns the same security so the feed
        /// restarts at the new level without a zoom reset.
        /// </summary>
        public virtual void zoom_in(bool menu_is_show_cross_line, string sel_date)
        {
            if (config_index <= 0)
            {
                return;
            }

            config_index--;
            Security = _security;
        }

        /// <summary>
        /// Raises config_index by one up to the last index of Misc.point_intervals; e.g. with 12
        /// intervals the highest index is 11.
        /// </summary>
        public virtual void zoom_out(bool menu_is_show_cross_line, string sel_date)
        {
            if (config_index >= Misc.point_intervals.Length - 1)
            {
                return;
            }

            config_index++;
            Security = _security;
        }

        /// <summary>
        /// 6 is also the level config_index starts at.
        /// </summary>
        public virtual void zoom_reset()
        {
            config_index = 6;
        }

        public virtual DateTime get_date_time(double mouse_x)
        {
            return new DateTime();
        }

        public virtual DateTime get_date_time_before(double mouse_x)
        {
            return new DateTime();
        }

        public virtual DateTime get_date_time_before(DateTime time)
        {
            return new DateTime();
        }
        #region 鼠标拖动事件
        /// <summary>
        /// Chart styles in which mouse moves are handled without checking the active drawing tool.
        /// </summary>
        private List<ChartGroupType> WhiteListType = new List<ChartGroupType> { ChartGroupType.Normal, ChartGroupType.NormalEnlarge, ChartGroupType.Trend, ChartGroupType.TrendEnlarge };
        /// <summary>
        /// Attaches drag-to-scroll handlers for candle charts. Pressing the left button in the
        /// strip along the bottom x axis starts a drag recorded in the shared candle_instance
        /// singleton, moving scrolls the chart group, and releasing ends it. Other chart families
        /// return at once, and any exception while attaching is swallowed.
        /// </summary>
        public void init_mouse_move_event()
        {

            try
            {
                if (family != chart_family.candle)
                {
                    return;
                }
                if (parent_chart_navi != null)
                {
                    //在此注册主图的拖动事件
                    parent_chart_navi.MouseLeftButtonDown += (sender1, e1) =>
                        {
                            // A bottom margin of 8 pixels or less leaves no axis strip to drag.
                            if (parent_canvas.plot_margin_y <= 8)
                            {
                                return;
                            }

                            // A drag already in progress is not taken over while the pointer is
                            // outside this canvas.
                            if (!parent_canvas.IsMouseOver && candle_instance.get_instance().is_state_in_draging)
                            {
                                return;
                            }
                            Point p = e1.GetPosition(parent_chart_navi);
                            Rect axis_x_area = parent_canvas.axis_x_area;
                            // The strip spans the x-axis width and the bottom
                            // default_plot_margin_y pixels minus 2; e.g. with a 300-pixel chart
                            // and a 20-pixel margin it covers y from 280 to 298.
                            Rect dragging_point_area = new Rect(axis_x_area.Left,
                                                                parent_chart_navi.ActualHeight - ChartCanvas.default_plot_margin_y,
                                                                axis_x_area.Width, ChartCanvas.default_plot_margin_y - 2);
                            if (dragging_point_area.Contains(p))
                            {
                                parent_chart_navi.Cursor = Cursors.ScrollWE;
                                candle_instance.get_instance().is_state_in_draging = true;
                                candle_instance.get_instance().mouse_drag_src_point = p;
                                candle_instance.get_instance().draging_pack = this;
                                // Capturing the mouse keeps move and up events coming while the
                                // pointer is outside the strip.
                                parent_canvas.CaptureMouse();
                            }
                        };

                    parent_chart_navi.MouseLeftButtonUp += (sender1, e1) =>
                    {
                        // Release clears the shared drag state whichever pack started the drag.
                        if (candle_instance.get_instance().is_state_in_draging)
                        {
                            parent_chart_navi.Cursor = Cursors.Arrow;
                            candle_instance.get_instance().is_state_in_draging = false;
                            candle_instance.get_instance().mouse_drag_src_point = new Point(-1, -1);
                            candle_instance.get_instance().draging_pack = null;
                            parent_canvas.ReleaseMouseCapture();
                        }
                    };

                    // Remembers whether the pointer was last inside the strip, so the cursor is
                    // reset once when it leaves.
                    bool has_enter_time_rect = false;
                    parent_chart_navi.MouseMove += (s1, e1) =>
                        {
                            // Outside the whitelisted styles, moves are ignored when no drawing
                            // canvas exists or a drawing tool other than None or Pointer is
                            // active.
                            if (!(this is TrendAndMaPack))    //任何其他图表类型，都不触发
                            {
                                if (!WhiteListType.Any(it => it == this.parent_chart_Widget.chart_style_type))
                                {

                                    if (drawline_instance.get_instance().get_cur_page_DrawingCanvas() == null
                                    || (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.None
                                    && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.Pointer))
                                        return;
                                }

                            }

                            // With no axis strip, a leftover scroll cursor is put back to the
                            // arrow.
                            if (parent_canvas.plot_margin_y <= 8)
                            {
                                if (parent_chart_navi.Cursor == Cursors.ScrollWE)
                                {
                                    parent_chart_navi.Cursor = Cursors.Arrow;
                                    if (!WhiteListType.Any(it => it == this.parent_chart_Widget.chart_style_type))
                                    {
                                         drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.Arrow;
                                    }
                                    parent_chart_navi.core_chart.Cursor = Cursors.Arrow;
                                }
                                return;
                            }
                            Point p = e1.GetPosition(parent_chart_navi);
                            Rect axis_x_area = parent_canvas.axis_x_area;
                            Rect dragging_point_area = new Rect(axis_x_area.Left,
                                                                parent_chart_navi.ActualHeight - ChartCanvas.default_plot_margin_y,
                                                                axis_x_area.Width, ChartCanvas.default_plot_margin_y - 2);
                            if (dragging_point_area.Contains(p))
                            {
                                parent_chart_navi.Cursor = Cursors.ScrollWE;
                                if (!WhiteListType.Any(it => it == this.parent_chart_Widget.chart_style_type))
                                {
                                     drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.ScrollWE;
                                }
                                parent_chart_navi.core_chart.Cursor = Cursors.ScrollWE;
                                has_enter_time_rect = true;
                            }
                            else if (has_enter_time_rect)
                            {
                                if (!candle_instance.get_instance().is_state_in_draging)
                                {
                                    parent_chart_navi.Cursor = Cursors.Arrow;
                                    if (!WhiteListType.Any(it => it == this.parent_chart_Widget.chart_style_type))
                                    {
                                         drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.Arrow;
                                    }
                                    parent_chart_navi.core_chart.Cursor = Cursors.Arrow;
                                    has_enter_time_rect = false;
                                }
                            }

                            if (!candle_instance.get_instance().is_state_in_draging)
                            {
                                if (!dragging_point_area.Contains(p))
                                {
                                    // Outside a drag, moving over the plot area shows the chart
                                    // mask.
                                    if (parent_canvas.plot_area.Contains(p))
                                    {
                                        parent_canvas.mask.show_all();
                                        candle_instance.get_instance().is_state_in_draging = false;
                                    }
                                }
                            }

                            else if (candle_instance.get_instance().is_state_in_draging)  //如果左键按下
                            {
                                // Leaving the strip mid-drag moves the system cursor back to the
                                // nearest edge so the drag stays on the axis; e.g. a pointer 40
                                // pixels below the strip is pulled up to its bottom.
                                if (!dragging_point_area.Contains(p))
                                {
                                    int x = (int)p.X;
                                    int y = (int)p.Y;
                                    if (p.X >= dragging_point_area.Right)
                                    {
                                        x = (int)dragging_point_area.Right;
                                    }
                                    else if (p.X <= dragging_point_area.Left)
                                    {
                                        x = (int)dragging_point_area.Left;
                                    }
                                    if (p.Y >= dragging_point_area.Bottom)
                                    {
                                        y = (int)dragging_point_area.Bottom;
                                    }
                                    else if (p.Y <= dragging_point_area.Top)
                                    {
                                        y = (int)dragging_point_area.Top;
                                    }
                                    // ReSharper disable once UseObjectOrCollectionInitializer
                                    Point p1 = new Point(x, y);
                                    try
                                    {
                                        Point pt = parent_chart_navi.PointToScreen(p1);
                                        WinApi.SetCursorPos((int)pt.X, (int)pt.Y);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    return;
                                }
                                {
                                    double xdelta = p.X - candle_instance.get_instance().mouse_drag_src_point.X;
                                    ChartGroupWidget chart_group = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                                    if (chart_group != null)
                                    {
                                        // One bar of scroll needs at least 5 pixels of movement,
                                        // or 10 when a bar plus its gap is wider than 20 pixels.
                                        // Dragging left (negative delta) moves forward. Example: a
                                        // 23-pixel drag to the left moves 4 bars, or 2 bars with
                                        // such wide bars.
                                        if (((int)(-xdelta / 5)) == 0) return;
                                        candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                                        if (ci.point_width + ci.interval_width > 20)
                                        {
                                            if (((int)(-xdelta / 10)) == 0) return;
                                            chart_group.drag_chart_group((int)(-(xdelta) / 10));
                                        }
                                        else
                                        {
                                            chart_group.drag_chart_group((int)(-(xdelta) / 5));
                                        }
                                        // The reference point moves only after a scroll, so small
                                        // movements accumulate until they reach a whole bar.
                                        candle_instance.get_instance().mouse_drag_src_point = p;
                                    }
                                }
                            }
                        };
                }
            }
            catch
            {
            }
        }
        #endregion
        #region 纯虚函数
        /// <summary>
        /// 当前界面需要的参数排序需要与list保持一致!
        /// </summary>
        /// <returns></returns>
        public virtual List<string> get_left_param_name()
        {
            // null means no editable parameters, and show_setting_dialog and on_check_label_click
            // then stop early.
            return null;
        }

        public virtual List<int> get_default_param()
        {
            //默认参数请从小到大排列
            return new List<int>();
        }

        /// <summary>
        /// 1 marks a line shown by default; a missing entry counts as hidden.
        /// </summary>
        public virtual List<int> get_default_show()
        {
            return new List<int>();
        }

        /// <summary>
        /// Colour indexes for IndexedPalette, one per line; its length also caps how many lines
        /// load_param sets from defaults.
        /// </summary>
        public virtual List<string> get_default_color()
        {
            return new List<string>();
        }

        /// <summary>
        /// The base accepts every list; subclasses reject lists that should fall back to defaults.
        /// </summary>
        public virtual bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        /// <summary>
        /// Minimum and maximum per parameter, in the order of get_left_param_name.
        /// </summary>
        public virtual List<KeyValuePair<int, int>> get_list_min_max()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Restarts the feed only for a two-character market code found first at position 1 of the
        /// current security's market text; any other code, or a bad security, is ignored.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length != 2 || Security.IsNullOrBad(_security) || _security.Market.ToString().IndexOf(market) != 1)
            {
                return;
            }

            RestartDataFeed();
        }
    }
}
