/*
 * Provides the shared base for chart indicator packs. It keeps the pack's series, parameter list
 * and named parameter groups, reads and writes them as INI files under the user's index_setting
 * folder, and drives the modal settings dialog. Opening the dialog runs show_setting_dialog, which
 * reloads parameters through load_param and hands them to SettingDialog. OpenSettingDialog then
 * copies accepted values back with update_setting_dialog_set, saves them, reloads and recomputes
 * the series. Data arrives through the abstract request, pre_request and subscribe hooks that
 * StartDataFeed wires up, and the feed restarts when the security or zoom changes. Candle packs
 * also get drag-to-scroll on the time axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Sdk;
using ModuleModel = Weldalio.Sdk.ModuleModel;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Documents;
using System.Timers;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Subclasses supply pack_name, display_name, the request, reply and push handlers, the summary
    /// lookups and the parameter defaults; this base turns those into persisted settings and a feed
    /// lifecycle. It receives theme colour changes as an IWeakEventListener. CandlePack instances
    /// act as hosts whose cur_show_pack is the sub-pack actually being edited, and most methods
    /// below redirect to that sub-pack before touching files or the dialog.
    /// </summary>
    public abstract class SecuritySeriesPack : ModuleModel.ISecuritySettable, Weldalio.UI.IActivatable, IChartFamilySettable, i_summaryable, ModuleModel.IDateTimeConfigurable, ModuleModel.IZoomable, IWeakEventListener
    {
        /// <summary>
        /// Snapshot of one series' display settings inside a named parameter group, used as the
        /// value type of DicGroupName_NameToParam. param is the list_param entry at the same index
        /// as the series, is_show is 1 or 0, and color_index is the palette index string later
        /// turned into a brush key. save_group_plan writes each snapshot back as a
        /// "width,color,show," entry under the group's section.
        /// </summary>
        public class line_info
        {
            public string name = null;
            public int param;
            public int is_show;
            public double line_width;
            public string color_index = null;

            public line_info()
            {
            }
        }

        protected bool _is_history_trend = false;
        protected bool _is_history_lastest_day = false;
        protected bool _is_need_actuion = false;
        /// <summary>
        /// The security setter starts the feed only when this is true.
        /// </summary>
        protected bool _is_main_serise_in_group = false;
        /// <summary>
        /// Set by the security setter for a TrendAndMaPack just before it starts the feed.
        /// </summary>
        protected bool _is_from_security_cast = false;
        /// <summary>
        /// The security setter and init_mouse_move_event branch on this being chart_family.candle.
        /// </summary>
        public chart_family _family;
        public double pre_mouse_x;
        /// <summary>
        /// Current zoom level, an index into Misc.point_intervals. zoom_in lowers it to no less
        /// than 0, zoom_out raises it to no more than the last index, and zoom_reset puts it back
        /// to 6; the security setter calls zoom_reset when a candle chart switches to a different
        /// security.
        /// </summary>
        public int config_index = 6;

        /// <summary>
        /// Key passed to candle_instance.get_candle_info while dragging the time axis; the returned
        /// bar and gap widths decide how many pixels of mouse movement make one scroll step.
        /// </summary>
        public int m_group_manager_id = -1;

        /// <summary>
        /// Order matches get_left_param_name and get_list_min_max. load_param, on_check_label_click
        /// and update_setting_dialog_set replace or refill it, falling back to get_default_param
        /// whenever is_param_correct rejects a list. The group snapshot loops read it at every
        /// series index, so they expect at least as many parameters as series.
        /// </summary>
        public List<int> list_param = new List<int>();	 // 保存当前需要用到的参数
        /// <summary>
        /// Series drawn by this pack. Position is the link to everything else: INI entries are
        /// keyed by series name (or index when unnamed), and default colours, show flags and dialog
        /// rows are matched to series by index.
        /// </summary>
        public List<BaseSeries> list_series = new List<BaseSeries>();
        /// <summary>
        /// set_default and the default-group button compare each entry's text with "0" to clear the
        /// matching dialog checkbox; boxes past the end of this list end up checked.
        /// </summary>
        public List<int> list_check = new List<int>();// 保存指标中需要的checkbox
        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_series_cache_dic;

        /// <summary>
        /// Rows for the left side of the settings dialog: a parameter label paired with a
        /// param_struct built from the value and its allowed minimum and maximum. It is rebuilt
        /// each time the dialog opens or a group is switched, then passed by reference to
        /// set_left_param.
        /// </summary>
        public List<KeyValuePair<string, param_struct>> name_to_param = null;
        bool is_init = true;

        /// <summary>
        /// Starts with only the default group; the first load_param call replaces it with the keys
        /// of the file's [group] section when that section has any. The dialog's group panel is
        /// built from it in order.
        /// </summary>
        public List<string> list_group_name = new List<string>() { "默认参数" }; // 保存当前参数方案的所有参数组名称
        /// <summary>
        /// save_select_group writes it as config/select_group, and save_group_plan uses it as the
        /// section name for the live series values, so renaming or switching groups has to update
        /// it before saving.
        /// </summary>
        public string param_scheme_name = "默认参数"; // 当前参数组的名称, 是根据list_param动态设定的，不一定对应
        public SettingDialog _setting_dialog = null;
        /// <summary>
        /// Unsaved edits per group, keyed by group name. on_check_label_click stores the live
        /// values under the group being left, the add and rename handlers store them under the new
        /// name, and switching back to a group reads them from here instead of the file.
        /// save_group_plan writes unchecked groups from here; OpenSettingDialog clears the
        /// sub-pack's copy after OK so the next session starts from disk.
        /// </summary>
        private Dictionary<string, List<line_info>> DicGroupName_NameToParam = new Dictionary<string, List<line_info>>();

        public ChartWidget parent_chart_navi = null;
        public chart_group_Widget _parent_chart_Widget = null;

        // 请求 service 的各种任务
        protected Requestor pre_requestor = null; // 获取预占用数据的请求
        protected Requestor session_requestor = null; //获取交易时段
        /// <summary>
        /// Main data request. StartDataFeed cancels it from inside its own reply callback after
        /// on_replied runs, so each start yields one reply.
        /// </summary>
        protected Requestor requestor = null;
        protected Requestor[] list_mulity_requestor = new Requestor[9];
        /// <summary>
        /// Push subscription returned by subscribe(); StopDataFeed cancels it but leaves the
        /// reference in place.
        /// </summary>
        protected Subscriptor subscriptor = null;
        protected Requestor info_mine__history_list_requestor = null;
        protected Requestor info_mine_detail_requestor = null;
        /// <summary>
        /// Starts as Security.bad_value; the security setter returns early on any bad value, so no
        /// feed starts until a valid security is assigned.
        /// </summary>
        protected Security _security = Security.bad_value;
        /// <summary>
        /// Day used for history-trend requests; its setter restarts the feed only when the day
        /// changes and the canvas is visible.
        /// </summary>
        protected DateTime _history_trend_date = DateTime.Today;
        /// <summary>
        /// strParam, strFunction, strColor and strBegin hold the sections of a formula Python file
        /// as read by PythonFunction.ReadPythonParam. SaveFormulaSet stitches them back around the
        /// edited parameter and colour lines, so LoadFormulaPythonParam or ResetFormulaDefault must
        /// have run first for the same pack.
        /// </summary>
        private string strParam = "";
        private string strFunction = "";
        private string strColor = "";
        private string strBegin = "";
        public RightArgs right_opt = new RightArgs() { Status = RightStatus.right_none, IsVolumeExclude = false };
        /// <summary>
        /// Groups created in the current dialog session. cancel_add_group removes their keys and
        /// sections from the INI file when the user declines to save, then empties the list;
        /// show_setting_dialog also empties it when a CandlePack opens the dialog.
        /// </summary>
        private List<string> list_Add_name = new List<string>();
        /// <summary>
        /// Groups deleted or renamed in the dialog. save_group_plan erases each one's [group] key
        /// and section from the file and then clears the list; the add-group handler takes a name
        /// back out if it is reused.
        /// </summary>
        private List<string> list_Del_name = new List<string>();
        /// <summary>
        /// Defaults to day. Its name is part of the per-period INI file names and of the settings
        /// window title.
        /// </summary>
        private Period _candle_period = Periods.day;
        /// <summary>
        /// Controls whether closing a modified settings window asks to save. OpenSettingDialog
        /// resets it to true on every open and turns it off for a fixed set of pack names.
        /// </summary>
        public bool is_need_show_tip_when_close = true;

        /// <summary>
        /// Registers for theme colour changes, hooks the host chart's IsVisibleChanged so
        /// parameters load when the chart appears, and subscribes to this pack's own
        /// del_replot_pack so the dialog can push values into the pack while still open.
        /// </summary>
        public SecuritySeriesPack(ChartWidget parent_chart_navi)
        {
            // Captured by the visibility handler so init_mouse_move_event runs once per pack;
            // attaching it on every show would stack duplicate mouse handlers.
            bool is_first_visible_change = true;
            ThemeColorEventMananger.AddListener(Weldalio.UI.Theme.current, this);
            parent_chart_navi.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                // Acts only when the chart becomes visible, and not at all for TrendAndMaPack,
                // InvestPack or StrengthPack.
                if ((bool)e.NewValue == true && !(this is TrendAndMaPack) && !(this is InvestPack) && !(this is StrengthPack))
                {
                    // A CandlePack host does not reload itself here.
                    if (!(this is CandlePack))
                    {
                        // Under a CandlePack host only the sub-pack currently shown reloads; other
                        // sub-packs sharing the host skip the file read.
                        if (!(parent_chart_navi.series_pack is CandlePack)
                            || (parent_chart_navi.series_pack as CandlePack).cur_show_pack == this)
                        {
                            load_param(true);
                        }
                    }

                    // The five candle overlay types recognised by is_candle_main_pack do not get
                    // the drag handlers.
                    if (is_first_visible_change && !is_candle_main_pack(this))
                    {
                        is_first_visible_change = false;
                        init_mouse_move_event();
                    }
                }
            };
            // SettingDialog receives this event in its constructor and raises it to apply edits. A
            // CandleBasePack ignores it here; a CandlePack applies the dialog values to its shown
            // sub-pack, and any other pack applies them to itself.
            del_replot_pack += delegate()
            {
                if (!(this is CandleBasePack))
                {
                    if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                    {
                        update_setting_dialog_set((this as CandlePack).cur_show_pack);
                    }
                    else
                    {
                        update_setting_dialog_set(this);
                    }
                }
            };
        }

        /// <summary>
        /// Forwards each weak event from the theme manager to HandleColorProfileChanged and returns
        /// true to report it handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            HandleColorProfileChanged(sender, e);
            return true;
        }

        /// <summary>
        /// Rebuilds each series' pen from its ColorIndex using the new theme's brush for that
        /// palette key, keeping the current line width. A lookup that throws leaves that series'
        /// old pen. Gridlines and series are then redrawn, so parent_canvas must be available.
        /// </summary>
        public virtual void HandleColorProfileChanged(object sender, EventArgs e)
        {
            foreach (var series in list_series)
            {
                //会接受其他Pack的消息，去掉不合法的色系
                string brushKey=IndexedPalette.IndexToBrushKey(series.ColorIndex);
                try
                {
                    System.Windows.Media.Brush theBrush = Theme.ResourceBrush(brushKey);
                    series.series_pen = new Pen(theBrush, series._line_width);
                }
                catch (Exception)
                {

                }
            }
            parent_canvas.plot_gridlines();
            parent_canvas.re_plot_all_serieses();
        }

        #region public
        /// <summary>
        /// Win32 SetCursorPos, used by the drag handler to pin the pointer back inside the
        /// time-axis strip; it takes screen coordinates.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        public extern static int SetCursorPos(int x, int y);

        /// <summary>
        /// True for the five candle overlay types; the constructor uses it to keep those packs from
        /// installing the time-axis drag handlers.
        /// </summary>
        public bool is_candle_main_pack(SecuritySeriesPack pack)
        {
            if ((pack is Candle9ZhuanPack) || (pack is CandleBbiPack) || (pack is CandleExpmaPack) || (pack is CandleMaPack) || (pack is CandleBollPack))
                return true;
            return false;
        }

        /// <summary>
        /// Reads this pack's parameters, selected group, line widths, colours and show flags from
        /// INI files. The settings file is looked up as users\&lt;account&gt;\index_setting\candle
        /// (or trend)\NEW_&lt;pack&gt;_&lt;period&gt;.ini, then NEW_&lt;pack&gt;.ini in the same
        /// folder, then modules\document\default_param\&lt;pack&gt;.ini. is_first_load also reloads
        /// the group-name list, and is_label_check keeps the current group name instead of reading
        /// the selection. When no file exists, the get_default_* values are applied.
        /// </summary>
        public virtual void load_param(bool is_first_load, bool is_label_check = false)
        {
            string user_account = DataService.Current.auth_info.UserAccount;
            // Trend and candle packs keep separate folders; the folder is created on demand, and a
            // failure to create it is ignored, leaving the later File.Exists checks to fall back.
            string value = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
            if (this is CandleBasePack)
            {
                value += "candle\\";
            }
            else
            {
                value += "trend\\";
            }
            if (!Directory.Exists(value))
            {
                try
                {
                    Directory.CreateDirectory(value);
                }
                catch (Exception)
                {
                }
            }
            // Period-specific paths. Example: pack_name "MA" on a period named "day" gives
            // NEW_MA_day.ini in the user folder and default_param\MA_day.ini as the candidate
            // group-data file. The period comes from the host chart's series_pack, not from this
            // pack.
            string file_day_path = value + "NEW_" + this.pack_name.ToString() + "_" + parent_chart_navi.series_pack.candle_period.name + ".ini";
            string file_day_param_path = AppDomain.CurrentDomain.BaseDirectory + "modules\\document\\default_param\\" + this.pack_name.ToString() + "_" + parent_chart_navi.series_pack.candle_period.name + ".ini";
            if (File.Exists(file_day_path))
            {
                value = file_day_path;
            }
            else
            {
                value = value + "NEW_" + this.pack_name.ToString() + ".ini";
                if (!File.Exists(value))
                {
                    value = AppDomain.CurrentDomain.BaseDirectory + "modules\\document\\default_param\\" + this.pack_name.ToString() + ".ini";
                }
            }
            // Group names and values are read from file_day_param_path. When the host's shown pack
            // is not a CandleMaPack it points at the same file as the selection; for a
            // CandleMaPack it stays on the period-specific default_param file while
            // config/select_group still comes from the resolved file.
            SecuritySeriesPack cur_show_pack = parent_chart_navi.series_pack;
            if (cur_show_pack is CandlePack && (cur_show_pack as CandlePack).cur_show_pack != null)
                cur_show_pack = (cur_show_pack as CandlePack).cur_show_pack;
            if (!(cur_show_pack is CandleMaPack))
            {
                file_day_param_path = value;
            }

            if (File.Exists(value))
            {
                // Group names are replaced only on a first load and only when the [group] section
                // returned keys; null entries are skipped.
                if (is_first_load)
                {
                    string[] name_array = null;
                    string[] value_array = null;
                    ini_file.GetAllKeyValues("group", ref name_array, ref value_array, file_day_param_path);
                    if (name_array != null)
                    {
                        list_group_name.Clear();
                        foreach (string group_name in name_array)
                        {
                            if (group_name != null)
                            {
                                list_group_name.Add(group_name);
                            }
                        }
                    }
                }

                string sel_param_scheme_name = param_scheme_name;
                // A label-check reload keeps param_scheme_name as it is and only re-reads that
                // group's values.
                if (!is_label_check)
                {
                    // With no open dialog, or on a first load, the selection comes from
                    // config/select_group in the resolved file; an empty value keeps the current
                    // name. The name is mirrored into a CandlePack host so both agree on the
                    // group.
                    if (is_first_load || cur_show_pack._setting_dialog == null)
                    {
                        StringBuilder sb = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString("config", "select_group", "", sb, 1024, value);
                        sel_param_scheme_name = sb.ToString();
                        if (!string.IsNullOrEmpty(sel_param_scheme_name))
                        {
                            param_scheme_name = sel_param_scheme_name;
                            if (parent_chart_navi.series_pack is CandlePack)
                            {
                                (parent_chart_navi.series_pack as CandlePack).param_scheme_name = sel_param_scheme_name;
                            }
                        }
                    }
                    else
                    {
                        // With a dialog open, the checked label in its group panel decides the
                        // group; if more than one were checked, the last in panel order would win.
                        foreach (object child in cur_show_pack._setting_dialog.left_stack_panel.Children)
                        {
                            if (child is CheckLabel)
                            {
                                string check_label_param_scheme_name = (child as CheckLabel)._label.Content.ToString();
                                if ((child as CheckLabel).IsChecked == true)
                                {
                                    sel_param_scheme_name = check_label_param_scheme_name;

                                    param_scheme_name = sel_param_scheme_name;
                                    if (parent_chart_navi.series_pack is CandlePack)
                                    {
                                        (parent_chart_navi.series_pack as CandlePack).param_scheme_name = sel_param_scheme_name;
                                    }
                                }
                            }
                        }
                    }
                }
                // A group's parameters are one comma-separated value under [group]. Example:
                // "5,10,20," splits into 5, 10, 20 and a trailing empty piece that is skipped; a
                // non-numeric piece becomes 0 rather than being dropped. is_param_correct then
                // chooses between the parsed list and get_default_param.
                StringBuilder param_value_array = new StringBuilder(1024);
                ini_file.GetPrivateProfileString("group", sel_param_scheme_name, "", param_value_array, 1024, file_day_param_path);
                string param_group_str = param_value_array.ToString();
                if (!string.IsNullOrEmpty(param_group_str))
                {
                    string[] param_group_array = param_group_str.ToString().Split(',');
                    List<int> array_temp = new List<int>();
                    foreach (string param in param_group_array)
                    {
                        if (!string.IsNullOrEmpty(param))
                        {
                            int load_param = 0;
                            try
                            {
                                load_param = Convert.ToInt32(param);
                            }
                            catch (Exception)
                            {
                            }
                            array_temp.Add(load_param);
                        }
                    }
                    if (is_param_correct(array_temp))
                    {
                        list_param = array_temp;
                    }
                    else
                    {
                        list_param = get_default_param();
                    }
                    {
                        int index = 0;
                        // Per-series settings live in a section named after the group, keyed by
                        // series name, as "width,color,show". Example: "2,5,0" sets width 2,
                        // colour index "5" and hides the series; missing or empty pieces leave the
                        // series' current value.
                        foreach (BaseSeries series in list_series)
                        {
                            string name = series.name;
                            StringBuilder series_value_param = new StringBuilder(1024);
                            ini_file.GetPrivateProfileString(sel_param_scheme_name, name, "", series_value_param, 1024, file_day_param_path);
                            string[] series_param_arr = series_value_param.ToString().Split(',');
                            if (series_param_arr.Length >= 1 && !string.IsNullOrEmpty(series_param_arr[0]))
                            {
                                double width = 1;
                                try
                                {
                                    width = Convert.ToInt32(series_param_arr[0]);
                                }
                                catch (Exception)
                                {
                                }
                                // Widths outside 1 to 9, and unparsable ones, become 1.
                                if (width > 9 || width < 1)
                                {
                                    width = 1;
                                }
                                series._line_width = width;
                            }
                            if (series_param_arr.Length >= 2 && !string.IsNullOrEmpty(series_param_arr[1]))
                            {
                                // Runs after the width step so the new pen uses the width just
                                // read. If the brush lookup throws, ColorIndex is still updated
                                // but the old pen stays.
                                string brushKey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(series_param_arr[1]);
                                series.ColorIndex = series_param_arr[1];
                                try
                                {
                                    System.Windows.Media.Brush brush = Weldalio.UI.Theme.ResourceBrush(brushKey);
                                    series.series_pen = new Pen(brush, series._line_width);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (series_param_arr.Length >= 3 && !string.IsNullOrEmpty(series_param_arr[2]))
                            {
                                // Only "0" hides the series; any other non-empty text shows it.
                                if (series_param_arr[2] == "0")
                                {
                                    series.is_show = false;
                                }
                                else
                                {
                                    series.is_show = true;
                                }
                            }

                            index++;
                        }
                    }
                }
            }
            else
            {
                // No settings file was found. A CandleMaPack first copies
                // default_param\NEW_<pack>.ini onto the last path tried and, if that path now
                // exists, reloads from it and returns so the defaults below do not overwrite what
                // was read; that reload finds the file and so does not come back here.
                if (this is CandleMaPack)
                {
                    string def_param_file = AppDomain.CurrentDomain.BaseDirectory
                    + "modules\\document\\default_param\\NEW_"
                    + this.pack_name.ToString() + ".ini";
                    if (File.Exists(def_param_file))
                    {
                        try
                        {
                            File.Copy(def_param_file, value, true);
                        }
                        catch (Exception)
                        {
                        }
                        if (File.Exists(value))
                        {
                            load_param(true);
                            return;
                        }
                    }
                }
                // Defaults are applied by series index: colour from get_default_color, width 1,
                // and a show flag from get_default_show when it has an entry at that index. The
                // loop stops at the end of the colour list, and a brush lookup that throws also
                // skips that series' show flag.
                list_param = get_default_param();

                List<string> color_index_array = get_default_color();
                List<int> is_show_array = get_default_show();
                int temp = 0;
                foreach (BaseSeries series in list_series)
                {
                    if (temp >= color_index_array.Count)
                    {
                        break;
                    }
                    string brushKey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(color_index_array[temp]);
                    series.ColorIndex = color_index_array[temp];
                    series._line_width = 1;
                    try
                    {
                        System.Windows.Media.Brush brush = Weldalio.UI.Theme.ResourceBrush(brushKey);
                        series.series_pen = new Pen(brush, series._line_width);
                        if (temp < is_show_array.Count)
                        {
                            if (is_show_array[temp] == 1)
                            {
                                series.is_show = true;
                            }
                            else
                            {
                                series.is_show = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    temp++;
                }
            }
        }

        /// <summary>
        /// Writes the group data first and then the selected-group name, both through the shown
        /// sub-pack when this is a CandlePack.
        /// </summary>
        public void save_param(bool apply_all_period)
        {
            save_group_plan(apply_all_period);
            save_select_group(apply_all_period);
        }
        /// <summary>
        /// Writes the shown pack's groups into the user's INI file and queues the file for upload.
        /// For a CandleMaPack each group in the dialog panel is written, the checked one from live
        /// values and the others from their DicGroupName_NameToParam snapshots; any other pack
        /// writes just its current group. Groups in list_Del_name are then erased.
        /// </summary>
        public void save_group_plan(bool apply_all_period)
        {
            SecuritySeriesPack cur_show_pack = this;
            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                cur_show_pack = (this as CandlePack).cur_show_pack;

            string user_account = DataService.Current.auth_info.UserAccount;
            string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
            string server_dir = "index_setting\\";
            // The candle or trend folder is chosen by this pack's type, while the file name comes
            // from the shown sub-pack.
            if (this is CandleBasePack)
            {
                dir += "candle\\";
                server_dir += "candle\\";
            }
            else
            {
                dir += "trend\\";
                server_dir += "trend\\";
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // A CandleMaPack shares one NEW_<pack>.ini across periods; other packs get one file
            // per period, named after the host's current period.
            if (cur_show_pack is CandleMaPack)
            {
                string file_name = "NEW_" + cur_show_pack.pack_name.ToString() + ".ini";
                dir = dir + file_name;
                server_dir = server_dir + file_name;
            }
            else
            {
                string file_name = "NEW_" + cur_show_pack.pack_name.ToString() + "_" + parent_chart_navi.series_pack.candle_period.name + ".ini";
                dir = dir + file_name;
                server_dir = server_dir + file_name;
            }
            // Seeds a CandleMaPack's missing user file from default_param\NEW_<pack>.ini so the
            // shipped groups stay present next to the ones written below. The check uses this
            // pack's type, not the shown sub-pack's.
            if (this is CandleMaPack && !File.Exists(dir))
            {
                string def_param_file = AppDomain.CurrentDomain.BaseDirectory
                + "modules\\document\\default_param\\NEW_"
                + this.pack_name.ToString() + ".ini";
                if (File.Exists(def_param_file))
                {
                    File.Copy(def_param_file, dir);
                }
            }
            // The group panel of the shown pack's dialog drives this write, so that dialog must
            // exist when a CandleMaPack is saved.
            if (cur_show_pack is CandleMaPack)
            {
                foreach (object child in cur_show_pack._setting_dialog.left_stack_panel.Children)
                {
                    if (child is CheckLabel)
                    {
                        string param_scheme_name = (child as CheckLabel)._label.Content.ToString();
                        if ((child as CheckLabel).IsChecked == false)
                        {
                            List<line_info> list_line_info = new List<line_info>();
                            if (DicGroupName_NameToParam.TryGetValue(param_scheme_name, out list_line_info) == false)
                            {
                                // A group with no snapshot was not visited in this session; its
                                // entries in the file are left as they are.
                                continue;
                            }
                            // Example: a snapshot whose lines hold params 5 and 10 writes "5,10,"
                            // under [group], and each line writes "width,color,show," under the
                            // group's own section, the format load_param parses.
                            string param_str = "";
                            foreach (line_info line in list_line_info)
                            {
                                param_str += line.param.ToString() + ",";
                                string is_show = "0";
                                if (line.is_show != 0)
                                {
                                    is_show = "1";
                                }
                                string value = line.line_width.ToString() + "," + line.color_index + "," + is_show + ",";
                                Weldalio.Sdk.ini_file.WritePrivateProfileString(param_scheme_name, line.name, value, dir);
                            }
                            Weldalio.Sdk.ini_file.WritePrivateProfileString("group", param_scheme_name, param_str, dir);
                        }
                        else
                        {
                            // The checked group is written from the live pack, after
                            // is_param_correct has had a chance to swap in the defaults.
                            if (!cur_show_pack.is_param_correct(cur_show_pack.list_param))
                            {
                                cur_show_pack.list_param = cur_show_pack.get_default_param();
                            }
                            string param_str = "";
                            foreach (int param in cur_show_pack.list_param)
                            {
                                param_str += param.ToString() + ",";
                            }
                            Weldalio.Sdk.ini_file.WritePrivateProfileString("group", cur_show_pack.param_scheme_name, param_str, dir);
                            int index = 0;
                            foreach (BaseSeries series in cur_show_pack.list_series)
                            {
                                string name = cur_show_pack.list_series[index].name;
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = index.ToString(); // 如果没有线的名字， 那么用编号作为线的名字
                                }
                                string is_show = "0";
                                if (cur_show_pack.list_series[index].is_show)
                                {
                                    is_show = "1";
                                }
                                string value = cur_show_pack.list_series[index]._line_width.ToString() + "," + cur_show_pack.list_series[index].ColorIndex + "," + is_show + ",";
                                Weldalio.Sdk.ini_file.WritePrivateProfileString(cur_show_pack.param_scheme_name, name, value, dir);
                                index++;
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-MA packs write just the current group. The list written is this pack's
                // list_param, checked by the shown pack's is_param_correct and replaced by its
                // defaults if rejected.
                if (!cur_show_pack.is_param_correct(list_param))
                {
                    list_param = cur_show_pack.get_default_param();
                }
                string param_str = "";
                foreach (int param in list_param)
                {
                    param_str += param.ToString() + ",";
                }
                Weldalio.Sdk.ini_file.WritePrivateProfileString("group", cur_show_pack.param_scheme_name, param_str, dir);
                {
                    int index = 0;
                    foreach (BaseSeries series in cur_show_pack.list_series)
                    {
                        string name = cur_show_pack.list_series[index].name;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = index.ToString(); // 如果没有线的名字， 那么用编号作为线的名字
                        }
                        string is_show = "0";
                        if (cur_show_pack.list_series[index].is_show)
                        {
                            is_show = "1";
                        }
                        string value = cur_show_pack.list_series[index]._line_width.ToString() + "," + cur_show_pack.list_series[index].ColorIndex + "," + is_show + ",";
                        Weldalio.Sdk.ini_file.WritePrivateProfileString(cur_show_pack.param_scheme_name, name, value, dir);
                        index++;
                    }
                }

            }

            // Removes deleted or renamed groups from the file: in the profile-string convention a
            // null value drops the [group] key and a null section body drops the group's own
            // section. The list is cleared afterwards so a later save does not repeat it.
            foreach (string delete_name in cur_show_pack.list_Del_name)
            {
                Weldalio.Sdk.ini_file.WritePrivateProfileString("group", delete_name, null, dir);
                Weldalio.Sdk.ini_file.WritePrivateProfileSection(delete_name, null, dir);
            }
            cur_show_pack.list_Del_name.Clear();

            // Queues the path relative to the user folder with UsersDirectoryManager, matching the
            // file written above.
            UsersDirectoryManager.instance.uploadfiles += server_dir;
        }

        /// <summary>
        /// Undoes groups added during this dialog session by erasing their [group] keys and
        /// sections from the same file save_group_plan would write. show_question_window calls it
        /// when the user declines to save.
        /// </summary>
        public void cancel_add_group()
        {
            SecuritySeriesPack cur_show_pack = this;
            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                cur_show_pack = (this as CandlePack).cur_show_pack;

            string user_account = DataService.Current.auth_info.UserAccount;
            string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
            if (this is CandleBasePack)
            {
                dir += "candle\\";
            }
            else
            {
                dir += "trend\\";
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (cur_show_pack is CandleMaPack)
            {
                dir = dir + "NEW_" + cur_show_pack.pack_name.ToString() + ".ini";
            }
            else
            {
                dir = dir + "NEW_" + cur_show_pack.pack_name.ToString() + "_" + parent_chart_navi.series_pack.candle_period.name + ".ini";
            }
            foreach (string delete_name in cur_show_pack.list_Add_name)
            {
                Weldalio.Sdk.ini_file.WritePrivateProfileString("group", delete_name, null, dir);
                Weldalio.Sdk.ini_file.WritePrivateProfileSection(delete_name, null, dir);
            }
            cur_show_pack.list_Add_name.Clear();
        }

        /// <summary>
        /// Records the selected group as config/select_group. With apply_all_period, each file in
        /// the folder whose path contains NEW_&lt;pack&gt;_ is deleted and the selection goes into
        /// the shared NEW_&lt;pack&gt;.ini, so load_param falls through to that file for every
        /// period; otherwise it goes into the current period's file. Example: for pack MA,
        /// NEW_MA_day.ini and NEW_MA_week.ini would be deleted and NEW_MA.ini written.
        /// </summary>
        public void save_select_group(bool apply_all_period)
        {
            SecuritySeriesPack cur_show_pack = this;
            if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                cur_show_pack = (this as CandlePack).cur_show_pack;

            string user_account = DataService.Current.auth_info.UserAccount;
            string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
            string server_dir = "index_setting\\";
            if (this is CandleBasePack)
            {
                dir += "candle\\";
                server_dir += "candle\\";
            }
            else
            {
                dir += "trend\\";
                server_dir += "trend\\";
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (apply_all_period)
            {
                IEnumerable<string> eles = Directory.EnumerateFiles(dir);
                string filter_str = "NEW_" + cur_show_pack.pack_name + "_";
                foreach (string ele in eles)
                {
                    if (ele.IndexOf(filter_str) >= 0)
                    {
                        try
                        {
                            File.Delete(ele);
                        }
                        catch (Exception)
                        {}
                    }
                }
                string file_name = "NEW_" + cur_show_pack.pack_name + ".ini";
                dir = dir + file_name;
                server_dir = server_dir + file_name;
            }
            else
            {
                // The per-period file name here is built from this pack's own pack_name.
                string file_name = "NEW_" + pack_name.ToString() + "_" + parent_chart_navi.series_pack.candle_period.name + ".ini";
                dir = dir + file_name;
                server_dir = server_dir + file_name;
            }
            Weldalio.Sdk.ini_file.WritePrivateProfileString("config", "select_group", cur_show_pack.param_scheme_name, dir);

            UsersDirectoryManager.instance.uploadfiles += server_dir;
        }

        /// <summary>
        /// Attaches a MouseDown handler to the chart's set button, if it has one. Each click
        /// reports an action through SendActionInPage, opens the formula dialog for a
        /// CandleFormulaPack or the regular one otherwise, and marks the event handled so the chart
        /// underneath does not also react. Calling this twice attaches two handlers.
        /// </summary>
        public virtual void bind_setting_dialog()
        {
            if (parent_chart_navi.core_chart.set_button != null)
            {
                parent_chart_navi.core_chart.set_button.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.ClickUp, BratenorBurying.Self, new string[] { "设置", this.pack_name, "指标" });
                    if (this is CandleFormulaPack)
                    {
                        OpenPackSettingDialog();
                    }
                    else
                    {
                        show_setting_dialog();
                    }
                    e.Handled = true;
                };
            }
        }

        /// <summary>
        /// Builds the settings dialog for a formula pack from its Python formula file. Each
        /// parameter row gets the fixed range 0 to 500; get_list_min_max only has to return
        /// non-null and caps the row count. The default button reloads values through
        /// ResetFormulaDefault, and the dialog is shown through OpenSettingDialog on this pack.
        /// </summary>
        private void OpenPackSettingDialog()
        {
            if (!(this is CandleFormulaPack))
            {
                return;
            }

            List<string> left_name = new List<string>();
            List<LineInfo> ListLineParam = new List<LineInfo>();
            LoadFormulaPythonParam(true, ref left_name, ref ListLineParam);
            name_to_param = new List<KeyValuePair<string, param_struct>>();
            List<KeyValuePair<int, int>> min_max_list = get_list_min_max();
            if (min_max_list == null || left_name == null)
            {
                return;
            }
            // Rows stop at the shortest of the three lists. Example: 3 names, 2 parameters and 5
            // ranges give 2 rows.
            for (int index = 0; index < left_name.Count && index < this.list_param.Count && index < min_max_list.Count; index++)
            {
                name_to_param.Add(new KeyValuePair<string, param_struct>(left_name[index], new param_struct(this.list_param[index], 0, 500)));
            }

            _setting_dialog = new SettingDialog(this, del_replot_pack);
            _setting_dialog.set_left_param(ref name_to_param);
            _setting_dialog.SetFormulaRightParam(ref ListLineParam);
            _setting_dialog.btn_set_default.Click += delegate(object sender, RoutedEventArgs e)
            {
                ResetFormulaDefault(_setting_dialog);
            };
            OpenSettingDialog(null);
        }

        /// <summary>
        /// Restores formula defaults into the open dialog by re-reading the Python file from
        /// Helpers.GetFormulaPythonPath with Period(0, ""). Reading also overwrites strFunction,
        /// strParam, strColor and strBegin, so a later SaveFormulaSet rebuilds the file around the
        /// sections read here. A missing file shows a message and changes nothing.
        /// </summary>
        private void ResetFormulaDefault(SettingDialog dialog)
        {
            List<string> left_name = new List<string>();
            List<LineInfo> ListLineParam = new List<LineInfo>();
            string cur_py_path = Helpers.GetFormulaPythonPath(pack_name, true, true, new Period(0, ""));
            if (!System.IO.File.Exists(cur_py_path))
            {
                MessageBox.Show("公式丢失！");
                return;
            }
            SecuritySeriesPack cur_show_pack = parent_chart_navi.series_pack;
            List<KeyValuePair<string, int>> name_value_list = new List<KeyValuePair<string, int>>();
            Weldalio.Sdk.PythonFunction.ReadPythonParam(cur_py_path, ref name_value_list, ref ListLineParam, ref strFunction, ref strParam, ref strColor, ref strBegin);
            if (name_value_list.Count > 0)
            {
                List<int> array_temp = new List<int>();
                foreach (KeyValuePair<string, int> pair in name_value_list)
                {
                    array_temp.Add(pair.Value);
                    left_name.Add(pair.Key);
                }
                if (is_param_correct(array_temp))
                {
                    list_param = array_temp;
                }
                else
                {
                    list_param = get_default_param();
                }
            }
            name_to_param = new List<KeyValuePair<string, param_struct>>();
            // Rows are bounded by the names and parameters read, not by get_list_min_max, and use
            // the same 0 to 500 range as OpenPackSettingDialog.
            for (int index = 0; index < left_name.Count && index < this.list_param.Count; index++)
            {
                name_to_param.Add(new KeyValuePair<string, param_struct>(left_name[index], new param_struct(this.list_param[index], 0, 500)));
            }
            // Line names found in DicNameToChinese are replaced by their mapped display name;
            // unmapped names stay as read.
            for (int i = 0; i < ListLineParam.Count; i++)
            {
                var data = ListLineParam[i].LineName;
                if ((this as CandleFormulaPack).DicNameToChinese.TryGetValue(data, out data))
                {
                    ListLineParam[i].LineName = data;
                }
            }
            dialog.set_left_param(ref name_to_param);
            dialog.SetFormulaRightParam(ref ListLineParam);
        }

        /// <summary>
        /// Reads the formula file for the current candle_period, filling left_name and
        /// ListLineParam for the dialog and replacing list_param with the parsed values or, if
        /// rejected, the defaults. A missing file shows a message and returns with both lists
        /// untouched.
        /// </summary>
        private void LoadFormulaPythonParam(bool is_first_load, ref List<string> left_name, ref List<LineInfo> ListLineParam)
        {
            string file_path = Helpers.GetFormulaPythonFile(pack_name, true, candle_period);
            if (!File.Exists(file_path))
            {
                MessageBox.Show("公式丢失！");
                return;
            }

            SecuritySeriesPack cur_show_pack = parent_chart_navi.series_pack;
            if (File.Exists(file_path))
            {
                List<KeyValuePair<string, int>> name_value_list = new List<KeyValuePair<string, int>>();
                Weldalio.Sdk.PythonFunction.ReadPythonParam(file_path, ref name_value_list, ref ListLineParam, ref strFunction, ref strParam, ref strColor, ref strBegin);
                if (name_value_list.Count > 0)
                {
                    List<int> array_temp = new List<int>();
                    foreach (KeyValuePair<string, int> pair in name_value_list)
                    {
                        array_temp.Add(pair.Value);
                        left_name.Add(pair.Key);
                    }
                    if (is_param_correct(array_temp))
                    {
                        list_param = array_temp;
                    }
                    else
                    {
                        list_param = get_default_param();
                    }
                }
                for (int i = 0; i < ListLineParam.Count; i++)
                {
                    var data = ListLineParam[i].LineName;
                    if ((this as CandleFormulaPack).DicNameToChinese.TryGetValue(data, out data))
                    {
                        ListLineParam[i].LineName = data;
                    }
                }
            }
        }

        /// <summary>
        /// Raised by SettingDialog to apply edits and by the reset handler to redraw; the
        /// constructor subscribes update_setting_dialog_set to it.
        /// </summary>
        public event ReplotPackDelegate del_replot_pack;

        /// <summary>
        /// Loads the current parameters and opens the settings dialog. A CandlePack builds the
        /// dialog for its shown sub-pack and returns quietly when there is none; other packs build
        /// it for themselves. In both paths a pack whose get_list_min_max or get_left_param_name
        /// returns null gets no dialog.
        /// </summary>
        public void show_setting_dialog()
        {
            if (this is CandlePack)
            {
                CandleBasePack cur_pack = (this as CandlePack).cur_show_pack;
                if (cur_pack == null)
                {
                    return;
                }
                // Clearing first lets load_param(true) rebuild the group list from the file and
                // forgets groups added in an earlier, unsaved session.
                cur_pack.list_group_name.Clear();
                cur_pack.list_Add_name.Clear();
                cur_pack.load_param(true);
                name_to_param = new List<KeyValuePair<string, param_struct>>();
                List<KeyValuePair<int, int>> param_min_max_list = cur_pack.get_list_min_max();
                List<string> left_name_list = cur_pack.get_left_param_name();
                if (param_min_max_list == null || left_name_list == null)
                {
                    return; // 说明当前组合子图没有参数， 不显示， 没有必要继续执行.
                }
                for (int index = 0; index < left_name_list.Count && index < cur_pack.list_param.Count && index < param_min_max_list.Count; index++)
                {
                    name_to_param.Add(new KeyValuePair<string, param_struct>(left_name_list[index], new param_struct(cur_pack.list_param[index], param_min_max_list[index].Key, param_min_max_list[index].Value)));
                }

                // The dialog belongs to the sub-pack but raises this host's del_replot_pack, which
                // the constructor routes to the shown sub-pack.
                cur_pack._setting_dialog = new SettingDialog(cur_pack, del_replot_pack);
                cur_pack._setting_dialog.set_left_param(ref name_to_param);
                cur_pack._setting_dialog.set_right_param(ref cur_pack.list_series);

                if (cur_pack is CandleMaPack)
                {
                    // Selects the label matching the host's param_scheme_name, which load_param
                    // keeps in step with the sub-pack.
                    cur_pack.set_left_group(cur_pack.list_group_name, param_scheme_name, cur_pack);
                    cur_pack._setting_dialog.add_group_btn.Click += delegate(object sender, RoutedEventArgs e)
                    {
                        // Picks the first name from 新建组1 to 新建组17 not already on a label. Example:
                        // with 新建组1 and 新建组3 present it chooses 新建组2. If all seventeen exist,
                        // param_scheme_name keeps its current value and that name is used for the
                        // new label.
                        for (int i = 1; i <= 17; i++)
                        {
                            bool is_have = false;
                            foreach (object label_obj in cur_pack._setting_dialog.left_stack_panel.Children)
                            {
                                if (label_obj is CheckLabel)
                                {
                                    string create_group_name = (label_obj as CheckLabel)._label.Content.ToString();
                                    if (create_group_name == ("新建组" + i.ToString()))
                                    {
                                        is_have = true;
                                        break;
                                    }
                                }
                            }
                            if (!is_have)
                            {
                                cur_pack.param_scheme_name = "新建组" + i.ToString();
                                break;
                            }
                        }
                        // The new label is added and the name recorded in list_group_name and
                        // list_Add_name; set_left_group then rebuilds the whole panel from
                        // list_group_name with the new name checked, so each label ends up with
                        // its click, rename and delete handlers.
                        CheckLabel label = new CheckLabel();
                        label._label.Content = cur_pack.param_scheme_name;
                        foreach (object child in cur_pack._setting_dialog.left_stack_panel.Children)
                        {
                            if (child is CheckLabel)
                            {
                                (child as CheckLabel).IsChecked = false;
                            }
                        }
                        cur_pack._setting_dialog.left_stack_panel.Children.Add(label);
                        cur_pack.list_group_name.Add(cur_pack.param_scheme_name);
                        cur_pack.list_Add_name.Add(cur_pack.param_scheme_name);
                        cur_pack.set_left_group(cur_pack.list_group_name, cur_pack.param_scheme_name, cur_pack);
                        // At eight panel entries the add button is disabled, the same cap
                        // set_left_group applies.
                        if (cur_pack._setting_dialog.left_stack_panel.Children.Count >= 8)
                        {
                            cur_pack._setting_dialog.add_group_btn.IsEnabled = false;
                        }
                        foreach (object label_obj in cur_pack._setting_dialog.left_stack_panel.Children)
                        {
                            if (label_obj is CheckLabel)
                            {
                                if ((label_obj as CheckLabel)._label.Content.ToString() == cur_pack.param_scheme_name)
                                {
                                    (label_obj as CheckLabel).IsChecked = true;
                                }
                            }
                        }
                        // The new group starts from the defaults: set_default fills the dialog
                        // boxes and assigns default colours to the series.
                        cur_pack.set_default(cur_pack);
                        // A name deleted earlier in this session and now reused is taken off the
                        // deletion list, otherwise save_group_plan would erase the new group.
                        int remove_index = cur_pack.list_Del_name.IndexOf(cur_pack.param_scheme_name);
                        if (remove_index >= 0)
                        {
                            cur_pack.list_Del_name.Remove(cur_pack.param_scheme_name);
                        }
                        // Stores a snapshot for the new group so switching away and back, or
                        // saving while it is unchecked, finds it. Colours come from the series as
                        // set_default left them, while params come from list_param, not from the
                        // boxes set_default just filled.
                        List<line_info> list_line_info = new List<line_info>();
                        int index = 0;
                        foreach (BaseSeries series in cur_pack.list_series)
                        {
                            line_info info = new line_info();
                            string name = cur_pack.list_series[index].name;
                            if (string.IsNullOrEmpty(name))
                            {
                                name = index.ToString(); // 如果没有线的名字， 那么用编号作为线的名字
                            }
                            info.name = name;
                            info.is_show = (cur_pack.list_series[index].is_show ? 1 : 0);
                            info.line_width = cur_pack.list_series[index]._line_width;
                            info.color_index = cur_pack.list_series[index].ColorIndex;
                            info.param = cur_pack.list_param[index];
                            list_line_info.Add(info);
                            index++;
                        }
                        cur_pack.DicGroupName_NameToParam[cur_pack.param_scheme_name] = list_line_info;
                        e.Handled = true;

                    };
                }
                else
                {
                    // Non-MA sub-packs only get a reset button, which refills the dialog with
                    // defaults without redrawing.
                    cur_pack._setting_dialog.btn_set_default.Click += delegate(object sender, RoutedEventArgs e)
                    {
                        cur_pack.set_default(cur_pack);
                    };
                }
                OpenSettingDialog(cur_pack);

            }
            else
            {
                // Non-host path: the pack reloads, builds and opens its own dialog.
                load_param(true);
                name_to_param = new List<KeyValuePair<string, param_struct>>();
                List<KeyValuePair<int, int>> param_min_max_list = get_list_min_max();
                List<string> left_name_list = get_left_param_name();
                if (param_min_max_list == null || left_name_list == null)
                {
                    return; // 说明当前组合子图没有参数， 不显示， 没有必要继续执行.
                }
                for (int index = 0; index < left_name_list.Count && index < this.list_param.Count && index < param_min_max_list.Count; index++)
                {
                    name_to_param.Add(new KeyValuePair<string, param_struct>(left_name_list[index], new param_struct(this.list_param[index], param_min_max_list[index].Key, param_min_max_list[index].Value)));
                }

                this._setting_dialog = new SettingDialog(this, del_replot_pack);
                this._setting_dialog.set_left_param(ref name_to_param);
                this._setting_dialog.set_right_param(ref this.list_series);

                // Reset refills the dialog and then raises del_replot_pack so the defaults are
                // applied to the chart at once.
                this._setting_dialog.btn_set_default.Click += delegate(object sender, RoutedEventArgs e)
                {
                    set_default(this);
                    del_replot_pack();
                };
                OpenSettingDialog(null);
            }
        }

        /// <summary>
        /// Fills cur_pack's dialog controls with defaults: parameter boxes from get_default_param,
        /// width boxes with 1, checkboxes from list_check and colour swatches from
        /// get_default_color. Colours are written into the series' ColorIndex at once and each
        /// swatch's Tag is set to its series. Boxes and swatches are matched by index, so the
        /// default lists must be at least as long as the dialog's.
        /// </summary>
        private void set_default(SecuritySeriesPack cur_pack)
        {
            int index = 0;
            List<int> array_temp = cur_pack.get_default_param();
            foreach (NumberTextBoxSpin numberbox in cur_pack._setting_dialog.list_left_box)
            {
                (numberbox).text_box.Text = array_temp[index].ToString();
                index++;
            }
            foreach (NumberTextBoxSpin numberbox in cur_pack._setting_dialog.list_right_box)
            {
                (numberbox).text_box.Text = "1";
            }
            index = 0;
            int list_check_count = cur_pack.list_check.Count;
            foreach (CheckBox checkbox in cur_pack._setting_dialog.list_check_box)
            {
                if (index < list_check_count)
                {
                    if (cur_pack.list_check[index].ToString() == "0")
                    {
                        checkbox.IsChecked = false;
                        index++;
                        continue;
                    }
                }
                checkbox.IsChecked = true;
                index++;
            }
            index = 0;
            List<string> color_list = cur_pack.get_default_color();
            foreach (Label label in cur_pack._setting_dialog.list_right_color)
            {
                string brushKey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(color_list[index]);
                label.SetBackgroundKey(brushKey);
                cur_pack.list_series[index].ColorIndex = color_list[index];
                label.Tag = (cur_pack.list_series[index] as BaseSeries);
                index++;
            }
        }

        /// <summary>
        /// Rebuilds the group panel from list_name, checking the label equal to sel_group_name and
        /// setting the add button from the eight-entry cap. The 默认参数 group cannot be renamed and
        /// gets a button that restores defaults; other labels can be renamed and deleted. Handlers
        /// act on cur_pack and on this pack's _setting_dialog.
        /// </summary>
        public void set_left_group(List<string> list_name, string sel_group_name, CandleBasePack cur_pack)
        {
            _setting_dialog.left_stack_panel.Children.Clear();
            foreach (string name in list_name)
            {
                CheckLabel label = new CheckLabel();
                label._label.Content = name;
                if (name == "默认参数")
                {
                    label.CanRename = false;
                    // Same reset as set_default, applied to this pack's dialog.
                    label.DefaultButton.MouseLeftButtonDown += delegate(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
                    {
                        int index = 0;
                        List<int> array_temp = cur_pack.get_default_param();
                        foreach (NumberTextBoxSpin numberbox in _setting_dialog.list_left_box)
                        {
                            (numberbox).text_box.Text = array_temp[index].ToString();
                            index++;
                        }
                        foreach (NumberTextBoxSpin numberbox in _setting_dialog.list_right_box)
                        {
                            (numberbox).text_box.Text = "1";
                        }
                        index = 0;
                        int list_check_count = cur_pack.list_check.Count;
                        foreach (CheckBox checkbox in _setting_dialog.list_check_box)
                        {
                            if (index < list_check_count)
                            {
                                if (cur_pack.list_check[index].ToString() == "0")
                                {
                                    checkbox.IsChecked = false;
                                    index++;
                                    continue;
                                }
                            }
                            checkbox.IsChecked = true;
                            index++;
                        }

                        index = 0;
                        List<string> color_list = cur_pack.get_default_color();
                        foreach (Label color_label in _setting_dialog.list_right_color)
                        {
                            string brushKey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(color_list[index]);
                            color_label.SetBackgroundKey(brushKey);
                            if (cur_pack != null)
                            {
                                cur_pack.list_series[index].ColorIndex = color_list[index];
                                color_label.Tag = (cur_pack.list_series[index] as BaseSeries);
                            }
                            else
                            {
                                this.list_series[index].ColorIndex = color_list[index];
                                color_label.Tag = (this.list_series[index] as BaseSeries);
                            }
                            index++;
                        }

                    };
                }
                else
                {
                    label.CanRename = true;
                    // Deletes a group after confirmation. The name is read from the label text, or
                    // from its TextBox while a rename is in progress.
                    label.CloseButton.MouseLeftButtonDown += delegate(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
                    {
                        string group_name = string.Empty;
                        if (label._label.Content is string)
                        {
                            group_name = label._label.Content.ToString();
                        }
                        else if(label._label.Content is TextBox)
                        {
                            group_name = (label._label.Content as TextBox).Text;
                        }
                        NotifyBox question_content = new NotifyBox() { Mode = NotifyType.Default };
                        question_content.MessageContent.Text = "是否删除\"" + group_name + "\"均线组？";
                        question_content.MessageContent.TextWrapping = System.Windows.TextWrapping.Wrap;
                        question_content.ImageLabel.Visibility = Visibility.Collapsed;
                        question_content.LeftButton.SetContentKey("Common.DialogDelete");
                        question_content.RightButton.SetContentKey("Common.DialogCancel");

                        WeldalioIcon icon = new WeldalioIcon("DrawingGroup.About");
                        question_content.ImageLabel.Content = icon;
                        question_content.ImageLabel.Visibility = Visibility.Visible;
                        icon.Width = 30;
                        icon.Height = 30;
                        question_content.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
                        question_content.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
                        // Window size from the configured area and aspect: the two values are
                        // sqrt(area*ratio) and sqrt(area/ratio), which multiply back to the area
                        // and divide to the ratio. Example: area 60000 and AreaToHeight 1.5 give
                        // 300 and 200.
                        WeldalioWindow module_window1 = question_content.MakeNotifyWindow(question_content, Math.Sqrt(appSettings.Instance.IndicatorGroupSettingDialogArea * appSettings.Instance.AreaToHeight),
                                        Math.Sqrt(appSettings.Instance.IndicatorGroupSettingDialogArea / appSettings.Instance.AreaToHeight),
                                        WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "确认");
                        module_window1.Loaded += new RoutedEventHandler(delegate(object sender3, RoutedEventArgs e3)
                        {
                            module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
                        });
                        module_window1.ShowInTaskbar = false;
                        var r = module_window1.ShowDialog();
                        // Cancel leaves everything unchanged and stops the event from routing
                        // further.
                        if (r == false)
                        {
                            e.Handled = true; // 这个参数的含义是该事件都操作过了就不再路由了
                            return;
                        }
                        // If the deleted label was selected, selection falls back to the default
                        // group; otherwise the currently checked label stays selected.
                        string sel_name = "默认参数";
                        if (label.IsChecked == false)
                        {
                            foreach (object label_obj in _setting_dialog.left_stack_panel.Children)
                            {
                                if ((label_obj as CheckLabel).IsChecked == true)
                                {
                                    sel_name = (label_obj as CheckLabel)._label.Content.ToString();
                                    break;
                                }
                            }
                        }
                        // The name leaves list_group_name and joins list_Del_name so
                        // save_group_plan below erases it from the file.
                        cur_pack.param_scheme_name = sel_name;
                        cur_pack.list_group_name.Remove(group_name);
                        cur_pack.list_Del_name.Add(group_name);

                        if (cur_pack is CandleMaPack)
                        {
                            set_left_group(cur_pack.list_group_name, sel_name, cur_pack);
                        }
                        // Saved at once, so the deletion reaches the file even if the dialog is
                        // later cancelled.
                        save_group_plan(apply_all_period: true);
                        string user_account = DataService.Current.auth_info.UserAccount;
                        string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
                        string server_dir = "index_setting\\";
                        if (this is CandleBasePack)
                        {
                            dir += "candle\\";
                            server_dir += "candle\\";
                        }
                        else
                        {
                            dir += "trend\\";
                            server_dir += "trend\\";
                        }
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        // Any per-period file of this pack whose config/select_group named the
                        // deleted group is pointed at the new selection and queued for upload; a
                        // file that fails is skipped.
                        IEnumerable<string> eles = Directory.EnumerateFiles(dir);
                        string filter_str = "NEW_" + cur_pack.pack_name + "_";
                        foreach (string ele in eles)
                        {
                            if (ele.IndexOf(filter_str) >= 0)
                            {
                                try
                                {
                                    StringBuilder sb = new StringBuilder(1024);
                                    ini_file.GetPrivateProfileString("config", "select_group", "", sb, 1024, ele);
                                    string select_group_name = sb.ToString();
                                    if (group_name == select_group_name)
                                    {
                                        Weldalio.Sdk.ini_file.WritePrivateProfileString("config", "select_group", sel_name, ele);
                                        int dir_index = ele.LastIndexOf("\\");
                                        string filename = ele.Substring(dir_index + 1);
                                        UsersDirectoryManager.instance.uploadfiles += server_dir + filename;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        // Re-selects the fallback label with update set, so its values load into
                        // the dialog without first storing a snapshot under the deleted name.
                        foreach (object label_obj in _setting_dialog.left_stack_panel.Children)
                        {
                            if (label_obj is CheckLabel)
                            {
                                if ((label_obj as CheckLabel)._label.Content.ToString() == sel_name)
                                {
                                    on_check_label_click(label_obj as CheckLabel, true);
                                }
                            }
                        }

                        e.Handled = true;
                    };
                }
                _setting_dialog.left_stack_panel.Children.Add(label);
                if (sel_group_name == name)
                    label.IsChecked = true;

                // Clicking an unchecked label switches groups; clicking the checked one does
                // nothing.
                label.MouseLeftButtonDown += delegate(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
                {
                    if (label.IsChecked == false)
                    {
                        on_check_label_click(label);
                    }
                };
                // Rename handler. An unchanged name is ignored. Otherwise the name is replaced in
                // list_group_name, param_scheme_name follows if this label is checked, the old
                // name is queued in list_Del_name so its file entries go, and a snapshot of the
                // live series replaces any snapshot under the old name.
                label.group_change_modify += delegate(string src, string dst)
                {
                    if (src == dst)
                    {
                        return;
                    }
                    for (int i = 0; i < cur_pack.list_group_name.Count; i++)
                    {
                        if (cur_pack.list_group_name[i] == src)
                        {
                            cur_pack.list_group_name[i] = dst;
                            break;
                        }
                    }
                    if (label.IsChecked == true)
                    {
                        cur_pack.param_scheme_name = dst;
                    }
                    cur_pack.list_Del_name.Add(src);
                    List<line_info> list_line_info = new List<line_info>();
                    if (cur_pack.DicGroupName_NameToParam.TryGetValue(src, out list_line_info))
                    {
                        cur_pack.DicGroupName_NameToParam.Remove(src);
                    }
                    list_line_info = new List<line_info>();
                    int index = 0;
                    foreach (BaseSeries series in cur_pack.list_series)
                    {
                        line_info info = new line_info();
                        string series_name = cur_pack.list_series[index].name;
                        if (string.IsNullOrEmpty(series_name))
                        {
                            series_name = index.ToString(); // 如果没有线的名字， 那么用编号作为线的名字
                        }
                        info.name = series_name;
                        info.is_show = (cur_pack.list_series[index].is_show ? 1 : 0);
                        info.line_width = cur_pack.list_series[index]._line_width;
                        info.color_index = cur_pack.list_series[index].ColorIndex;
                        info.param = cur_pack.list_param[index];
                        list_line_info.Add(info);
                        index++;
                    }
                    cur_pack.DicGroupName_NameToParam[dst] = list_line_info;
                };
            }
            // Eight entries is the panel's cap; below it the add button is re-enabled, for example
            // after a delete.
            if (_setting_dialog.left_stack_panel.Children.Count >= 8)
            {
                _setting_dialog.add_group_btn.IsEnabled = false;
            }
            else
            {
                _setting_dialog.add_group_btn.IsEnabled = true;
            }

        }

        //将当前界面设置保存到字典中
        public void on_check_label_click(CheckLabel la, bool update = false)
        {
            // Makes la the only checked label. Unless update is set, the live values are first
            // stored under the group being left. If update is set or the name differs, the target
            // group is loaded from its snapshot when one exists, otherwise from the file, and the
            // dialog and chart are refreshed.
            SecuritySeriesPack cur_show_pack = this;
            if (cur_show_pack == null)
            {
                return;
            }
            foreach (object label_obj in _setting_dialog.left_stack_panel.Children)
            {
                ((label_obj as CheckLabel)).IsChecked = false;
            }
            la.IsChecked = true;
            // A label without content stays checked but nothing is loaded.
            if (la._label.Content == null)
            {
                return;
            }
            if (!update)
            {
                List<line_info> list_line_info = new List<line_info>();
                int index = 0;
                foreach (BaseSeries series in cur_show_pack.list_series)
                {
                    line_info info = new line_info();
                    string name = cur_show_pack.list_series[index].name;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = index.ToString(); // 如果没有线的名字， 那么用编号作为线的名字
                    }
                    info.name = name;
                    info.is_show = (cur_show_pack.list_series[index].is_show ? 1 : 0);
                    info.line_width = cur_show_pack.list_series[index]._line_width;
                    info.color_index = cur_show_pack.list_series[index].ColorIndex;
                    info.param = cur_show_pack.list_param[index];
                    list_line_info.Add(info);
                    index++;
                }
                cur_show_pack.DicGroupName_NameToParam[cur_show_pack.param_scheme_name] = list_line_info;
            }
            string param_scheme_name = la._label.Content.ToString();
            if (update || param_scheme_name != cur_show_pack.param_scheme_name)
            {
                this.param_scheme_name = param_scheme_name;
                cur_show_pack.param_scheme_name = param_scheme_name;
                List<KeyValuePair<int, int>> param_min_max_list = cur_show_pack.get_list_min_max();
                List<string> left_name_list = cur_show_pack.get_left_param_name();
                if (param_min_max_list == null || left_name_list == null)
                {
                    return; // 说明当前组合子图没有参数， 不显示， 没有必要继续执行.
                }
                List<line_info> list_line_info = new List<line_info>();
                // Snapshot path: list_param is refilled from the snapshot and each series gets its
                // show flag, width and colour back by index. The name and range lists are indexed
                // by the same position, so they need at least as many entries as the snapshot has
                // lines.
                if (cur_show_pack.DicGroupName_NameToParam.TryGetValue(param_scheme_name, out list_line_info))
                {
                    list_param.Clear();
                    int index = 0;
                    name_to_param = new List<KeyValuePair<string, param_struct>>();
                    foreach (line_info info in list_line_info)
                    {
                        list_param.Add(info.param);
                        cur_show_pack.list_series[index].is_show = (info.is_show == 1 ? true : false);
                        cur_show_pack.list_series[index]._line_width = info.line_width;
                        cur_show_pack.list_series[index].ColorIndex = info.color_index;
                        name_to_param.Add(new KeyValuePair<string, param_struct>(left_name_list[index], new param_struct(info.param, param_min_max_list[index].Key, param_min_max_list[index].Value)));
                        index++;
                    }
                }
                else
                {
                    string user_account = DataService.Current.auth_info.UserAccount;
                    string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + user_account + "\\index_setting\\";
                    if (this is CandleBasePack)
                    {
                        dir += "candle\\";
                    }
                    else
                    {
                        dir += "trend\\";
                    }
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    dir = dir + "NEW_" + cur_show_pack.pack_name.ToString() + ".ini";

                    if (!is_param_correct(list_param))
                    {
                        list_param = get_default_param();
                    }
                    string param_str = "";
                    foreach (int param in list_param)
                    {
                        param_str += param.ToString() + ",";
                    }

                    // 这里不会重复调用load_param， 只负责创建动态组会默认参数
                    cur_show_pack.load_param(false);
                    name_to_param = new List<KeyValuePair<string, param_struct>>();
                    for (int index = 0; index < left_name_list.Count && index < cur_show_pack.list_param.Count && index < param_min_max_list.Count; index++)
                    {
                        name_to_param.Add(new KeyValuePair<string, param_struct>(left_name_list[index], new param_struct(cur_show_pack.list_param[index], param_min_max_list[index].Key, param_min_max_list[index].Value)));
                    }
                }
                // The dialog is refreshed on either path before the chart is redrawn through
                // del_replot_pack.
                _setting_dialog.set_left_param(ref name_to_param);
                _setting_dialog.set_right_param(ref cur_show_pack.list_series);
                if (del_replot_pack != null)
                {
                    del_replot_pack();
                }
            }
        }

        /// <summary>
        /// Shows pack's settings dialog modally and applies the result. pack defaults to this pack,
        /// and nothing happens when it has no _setting_dialog. OK applies the dialog values, saves
        /// them if modified, reloads parameters and recomputes the series; on any close the Closing
        /// handler offers to save modified values.
        /// </summary>
        public void OpenSettingDialog(SecuritySeriesPack pack)
        {
            if (pack == null)
            {
                pack = this;
            }

            if (pack._setting_dialog == null)
            {
                return;
            }

            try
            {
                // 读取图表说明文件
                string introduce_path = AppDomain.CurrentDomain.BaseDirectory + "modules\\document\\series_pack\\" + pack.pack_name.ToString() + ".txt";
                if (File.Exists(introduce_path))
                {
                    // Text is read with Encoding.Default, the system ANSI code page, and rejoined
                    // with CRLF after each line; a read error just leaves the introduction out.
                    string[] allLines = System.IO.File.ReadAllLines(introduce_path, System.Text.Encoding.Default);
                    string introduce_text = "";
                    foreach (string sline in allLines)
                    {
                        introduce_text += sline + "\r\n";
                    }
                    pack._setting_dialog.set_introduce(introduce_text);
                }
            }
            catch (Exception)
            {
            }

            WeldalioWindow dialog = new WeldalioWindow(false, false) { ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // Trend packs are labelled intraday; other packs show the current period name.
            if (this is TrendBasePack)
            {
                dialog.Title = pack.display_name + "指标用法和设置（分时）";
            }
            else
            {
                dialog.Title = pack.display_name + "指标用法和设置（" + candle_period.name + "）";
            }

            // The field persists across opens, so it is reset before the size table below turns it
            // off for the packs that close without the prompt.
            pack.is_need_show_tip_when_close = true;
            // Fixed window sizes per pack_name; a pack not listed gets 363 by 402.
            if (pack.pack_name == "EXPMA")
            {
                dialog.Height = 473;
                dialog.Width = 402;
            }
            else if (pack.pack_name == "MA")
            {
                dialog.Height = 382;
                dialog.Width = 608;
            }
            else if (pack.pack_name == "BOLL" || pack.pack_name == "ENE")
            {
                dialog.Height = 392;
                dialog.Width = 402;
            }
            else if (pack.pack_name == "神奇九转")
            {
                dialog.Height = 193;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name == "OBV")
            {
                dialog.Height = 193;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if ((pack.pack_name.Equals("资金抄底")))
            {
                dialog.Height = 390;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("资金仓位"))
            {
                dialog.Height = 390;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else if (pack.pack_name.Equals("陆股通持股") || pack.pack_name.Equals("陆股通资金") || pack.pack_name.Equals("RZRQ"))
            {
                dialog.Height = 240;
                dialog.Width = 402;
                pack.is_need_show_tip_when_close = false;
            }
            else
            {
                dialog.Height = 363;
                dialog.Width = 402;
            }
            dialog.ShowInTaskbar = true;

            dialog.Content = pack._setting_dialog;
            pack._setting_dialog.set_parent_window(dialog);
            // Once loaded, the window hides its minimise and maximise buttons and swallows caption
            // double-clicks.
            dialog.Loaded += delegate(object sender1, RoutedEventArgs o)
            {
                dialog.SetTitleContent(dialog.Title);
                //改成自定义标题栏，隐藏最大化、最小化

                dialog.MinimizeButton.Visibility = Visibility.Collapsed;
                dialog.MaximizeButton.Visibility = Visibility.Collapsed;


                dialog.CaptionBar.PreviewMouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
                {
                    e.Handled = true;   //  双击会进行最大化，此处拦截此事件
                };
            };
            // Runs on every close, OK included. When the dialog reports changes and the prompt is
            // enabled, a yes answer saves: formula packs rewrite their Python file, other packs
            // their INI files for the current period.
            dialog.Closing += (object sender1, CancelEventArgs e) => 
            {
                if (pack._setting_dialog.is_has_modify && pack.is_need_show_tip_when_close)
                {
                    if (show_question_window())
                    {
                        if (pack is CandleFormulaPack)
                        {
                            pack.SaveFormulaSet(pack, false);
                        }
                        else
                        {
                            pack.save_param(apply_all_period: false);
                        }
                    }
                }
            }; 
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.EnableEscapeQuit();
            // OK: a formula pack writes its file, any other pack copies the dialog values into
            // itself first; then the INI files are saved if the dialog reports changes.
            if (dialog.ShowDialog() == true)
            {
                if (pack is CandleFormulaPack)
                {
                    SaveFormulaSet(pack, false);
                }
                else
                {
                    update_setting_dialog_set(pack); // 将设置窗口的参数设置到对象
                }
                if (pack._setting_dialog.is_has_modify)
                {
                    pack.save_param(apply_all_period: false);
                }

                // Detaching the dialog lets the same SettingDialog instance be placed in a new
                // window later, since a WPF element can have only one parent.
                dialog.Content = null;

                // Reloads from disk so the chart shows what was saved. A CandlePack host also
                // drops its sub-pack's snapshots, reloads it and recomputes it before refreshing
                // its own series.
                load_param(true);
                if (this is CandleBasePack)
                {
                    if (this is CandlePack)
                    {
                        if ((this as CandlePack).cur_show_pack != null)
                        {
                            (this as CandlePack).cur_show_pack.DicGroupName_NameToParam.Clear();
                            (this as CandlePack).cur_show_pack.load_param(true);
                            (this as CandlePack).cur_show_pack.UpdateSeriseFromMainSeries(false, true, false);
                        }
                        (this as CandlePack).update_series_data(false);
                    }
                    else
                    {
                        (this as CandleBasePack).UpdateSeriseFromMainSeries(false, true, false);
                    }
                }
                else if (this is TrendBasePack)
                {
                    (this as TrendBasePack).update_request_reply_from_main_series();
                }
            }
        }

        /// <summary>
        /// Modal save prompt. OK sets DialogResult true; cancel first runs cancel_add_group to
        /// remove groups added this session, then sets it false. Returns true only for OK, so
        /// closing the window any other way counts as no.
        /// </summary>
        public bool show_question_window()
        {
            WeldalioWindow question_window = new WeldalioWindow(false, false)
            {
                Title = "确认",
                MinWidth = 370,
                MinHeight = 170,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };
            Grid content_container = new Grid();
            question_window.Content = content_container;
            content_container.Margin = new Thickness(1);
            question_window.Loaded += new RoutedEventHandler((object sender, RoutedEventArgs o) =>
            {
                question_window.SetTitleContent("确认");
                question_window.MinimizeButton.Visibility = Visibility.Collapsed;
                question_window.MaximizeButton.Visibility = Visibility.Collapsed;
            });

            Label message_content = new Label() { HorizontalAlignment = HorizontalAlignment.Center, Content = "您已对指标参数进行了修改，是否保存修改？" };
            DialogButton cancel_btn = new DialogButton("Common.DialogCancel") { Margin = new Thickness(8, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
            cancel_btn.Click += delegate(object sende1r, RoutedEventArgs e)
            {
                if (question_window != null)
                {
                    cancel_add_group();
                    question_window.DialogResult = false;
                    question_window.Close();
                }
            };
            OkButton module_ok_button = new OkButton() { Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            module_ok_button.Click += delegate(object sende1r, RoutedEventArgs e)
            {
                if (question_window != null)
                {
                    question_window.DialogResult = true;
                    question_window.Close();
                }
            };
            // Three rows of 30, 60 and 30 pixels; the first stays empty as spacing, the message
            // sits in the second and the buttons in the third.
            RowDefinition reflect_title_row = new RowDefinition() { Height = new GridLength(30) };
            RowDefinition content_row = new RowDefinition() { Height = new GridLength(60) };
            RowDefinition button_row = new RowDefinition() { Height = new GridLength(30) };
            content_container.RowDefinitions.Add(reflect_title_row);
            content_container.RowDefinitions.Add(content_row);
            content_container.RowDefinitions.Add(button_row);

            Grid.SetRow(message_content, 1);
            StackPanel btn_panel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            btn_panel.Children.Add(module_ok_button);
            btn_panel.Children.Add(cancel_btn);
            Grid.SetRow(btn_panel, 2);
            content_container.Children.Add(message_content);
            content_container.Children.Add(btn_panel);
            
            question_window.Focus();
            return question_window.ShowDialog().Equals(true);
        }

        /// <summary>
        /// Copies the dialog's values into pack and recomputes. Parameter boxes fill list_param by
        /// index, unparsable text becoming 0, with defaults used if is_param_correct rejects them;
        /// width boxes set line widths, values outside 1 to 10 or unparsable becoming 1; colour
        /// swatches give each series a new pen and take their ColorIndex from the BaseSeries in the
        /// swatch's Tag. Boxes and swatches are matched to parameters and series by index.
        /// </summary>
        public void update_setting_dialog_set(SecuritySeriesPack pack)
        {
            if (pack.list_param == null)
            {
                return;
            }
            int index = 0;
            foreach (NumberTextBoxSpin numberbox in pack._setting_dialog.list_left_box)
            {
                int value = 0;
                try
                {
                    value = Convert.ToInt32(numberbox.text_box.Text);
                }
                catch (Exception)
                {
                }
                pack.list_param[index] = value;
                index++;
            }
            if (!pack.is_param_correct(pack.list_param))
            {
                pack.list_param = pack.get_default_param();
            }
            index = 0;
            foreach (NumberTextBoxSpin numberbox in pack._setting_dialog.list_right_box)
            {
                int temp = 1;
                try
                {
                    temp = Convert.ToInt32(numberbox.text_box.Text);
                }
                catch (Exception)
                {
                }
                if (temp > 10 || temp < 1)
                {
                    temp = 1;
                }
                pack.list_series[index]._line_width = temp;
                index++;
            }
            index = 0;
            foreach (Label label in pack._setting_dialog.list_right_color)
            {
                pack.list_series[index].series_pen = new Pen(label.Background, pack.list_series[index]._line_width);
                pack.list_series[index].ColorIndex = (label.Tag as BaseSeries).ColorIndex;
                index++;
            }
            // The edited pack recomputes from its main series and, for candles, redraws; a
            // Candle9ZhuanPack stops here.
            if (pack is TrendBasePack)
            {
                (pack as TrendBasePack).update_request_reply_from_main_series();
            }
            else if (pack is CandleBasePack)
            {
                if (pack is Candle9ZhuanPack)
                {
                    return;
                }
                (pack as CandleBasePack).UpdateSeriseFromMainSeries(false, true, false);
                (pack as CandleBasePack).plot_series_data();
            }
            if (pack.list_param.Count == 0)
            {
                return; // 某些指标没有参数
            }
            // The largest parameter is compared with additional_request_count. Example: params 5,
            // 10 and 60 with a count of 30 raise it to 60 and restart the feed; with a count of 60
            // or more the existing data is recomputed instead. These checks use this pack, not
            // pack.
            int max_num = pack.list_param.Max();
            if (this is CandleBasePack)
            {
                if (max_num > (this as CandleBasePack).additional_request_count)
                {
                    (this as CandleBasePack).additional_request_count = max_num;
                    StopDataFeed();
                    StartDataFeed();
                }
                else
                {
                    if (this is CandlePack)
                    {
                        (this as CandlePack).update_series_data(false);
                    }
                    else
                    {
                        (this as CandleBasePack).UpdateSeriseFromMainSeries(false, true, false);
                    }
                }
            }
            else if (this is TrendBasePack)
            {
                UpdateSeriseFromMainSeries(false, true, false);
            }
        }

        /// <summary>
        /// Rewrites a formula pack's Python file from the dialog and recomputes. The text is
        /// rebuilt as strBegin, a #Param block with one Name=Param(n) line per parameter box, the
        /// saved parameter text, the #Function and #Color blocks, and one SetColor(...) call per
        /// line. Example: a box labelled N holding 12 writes N=Param(12); an unparsable box writes
        /// 0.
        /// </summary>
        public void SaveFormulaSet(SecuritySeriesPack pack, bool apply_all_period)
        {
            // The coding line is appended to the strBegin field itself, so it is added once and
            // later saves find it.
            if (strBegin.IndexOf("#coding=")<0)
            {
                strBegin += "#coding=utf-8\r\n";
            }
            string strPython = strBegin + "#Param\r\n";
            foreach (var param in pack._setting_dialog.list_left_box)
            {
                int num = 0;
                try
                {
                    num = Convert.ToInt32(param.text_box.Text);
                }
                catch (Exception)
                {
                }
                strPython += param.LabelName + "=Param(" + num.ToString() + ")\r\n";
            }
            strPython += strParam;
            strPython += "#Function\r\n" + strFunction;
            strPython += "#Color\r\n" + strColor;
            int index = 0;
            foreach (var item in pack._setting_dialog.list_right_box)
            {
                int num = 1;
                try
                {
                    num = Convert.ToInt32(item.text_box.Text);
                }
                catch (Exception)
                {
                }
                // Each colour swatch's Tag holds the LineInfo for its line, and the width box at
                // the same index gives the width, 1 when unparsable. Example: a shown line A of
                // width 2 writes SetColor("A","<scheme>","<color>","<type>",2,True,"<decimal>");
                var data = pack._setting_dialog.list_right_color[index].Tag as LineInfo;
                string isshow = "False";
                if(data.IsShow)
                {
                    isshow = "True";
                }
                string strtemp = "SetColor(\"" + data.LineName + "\",\"" + data.ColorSechm + "\",\"" + data.Color
                    + "\",\"" + data.Type + "\"," +  num.ToString() + "," + isshow + ",\"" + data.demical + "\");\r\n";
                strPython += strtemp;
                index++;
            }
            // apply_all_period writes the file for Period(0, ""); otherwise the file for the
            // current candle_period.
            Period formula_period = apply_all_period ? new Period(0, "") : candle_period;
            string cur_py_path = Helpers.GetFormulaPythonPath(pack_name, true, false, formula_period);
            string dir_path = System.IO.Path.GetDirectoryName(cur_py_path);
            if (!System.IO.Directory.Exists(dir_path))
            {
                System.IO.Directory.CreateDirectory(dir_path);
            }
            // FileMode.Create truncates an existing file, and the text is written with
            // Encoding.Default.
            using (FileStream fs = new FileStream(cur_py_path, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    sw.Write(strPython);
                }
            }
            // Same recompute and request-count step as update_setting_dialog_set.
            if (pack is TrendBasePack)
            {
                (pack as TrendBasePack).update_request_reply_from_main_series();
            }
            else if (pack is CandleBasePack)
            {
                if (pack is Candle9ZhuanPack)
                {
                    return;
                }
                (pack as CandleBasePack).UpdateSeriseFromMainSeries(false, true, false);
                (pack as CandleBasePack).plot_series_data();
            }
            if (pack.list_param.Count == 0)
            {
                return; // 某些指标没有参数
            }
            int max_num = pack.list_param.Max();
            if (this is CandleBasePack)
            {
                if (max_num > (this as CandleBasePack).additional_request_count)
                {
                    (this as CandleBasePack).additional_request_count = max_num;
                    StopDataFeed();
                    StartDataFeed();
                }
                else
                {
                    if (this is CandlePack)
                    {
                        (this as CandlePack).update_series_data(false);
                    }
                    else
                    {
                        (this as CandleBasePack).UpdateSeriseFromMainSeries(false, true, false);
                    }
                }
            }
            else if (this is TrendBasePack)
            {
                UpdateSeriseFromMainSeries(false, true, false);
            }
        }
        #endregion
        #region requests
        /// <summary>
        /// Looked up lazily as the nearest chart_group_Widget ancestor of parent_chart_navi and
        /// cached; the setter overrides the cache.
        /// </summary>
        public chart_group_Widget parent_chart_Widget
        {
            get
            {
                if (_parent_chart_Widget == null)
                {
                    _parent_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                }
                return _parent_chart_Widget;
            }
            set
            {
                _parent_chart_Widget = value;
            }
        }

        /// <summary>
        /// Null when there is no host chart; otherwise the host's core chart canvas.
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

        /// <summary>
        /// Assigning a security stops the feed first, then stores the value and restarts the feed
        /// when the chart can show it.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                StopDataFeed();

                // A bad security, or no canvas, returns before storing, so _security keeps its old
                // value and the feed stays stopped.
                if (value.IsBad || parent_canvas == null)
                {
                    return;
                }

                // A candle chart that changes to another security returns to the default zoom;
                // reassigning the same security, as zoom_in and zoom_out do, keeps the level.
                if (_family == chart_family.candle && !_security.Equals(value))
                {
                    zoom_reset();
                }

                _security = value;
                // A hidden canvas with no width keeps the new security without clearing the axis
                // or starting the feed.
                if (!parent_canvas.IsVisible && parent_canvas.ActualWidth <= 0)
                {
                    return;
                }

                // 清理时间轴
                parent_canvas.axis_x.clear();

                // Candle charts also wait for a positive canvas width.
                if (_family == chart_family.candle && parent_canvas.ActualWidth <= 0 )
                {
                    return;
                }

                // Only the group's main series starts a feed here; a TrendAndMaPack also records
                // that this start came from a security change.
                if (parent_canvas.IsVisible && _is_main_serise_in_group)
                {
                    if (this is TrendAndMaPack)
                    {
                        _is_from_security_cast = true;
                    }
                    StartDataFeed();
                }
            }
        }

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

        public abstract string display_name
        {
            get;
            set;
        }

        public abstract string pack_name
        {
            get;
            set;
        }

        // 历史分时 浮动提示框 最后交易日的9：30-11：30的数据 计算涨跌平
        // 加载这个数据的最小粒度为1，而分时最小粒度为5， 所以历史分时
        // 的数据量可能加载进来为4800个点， 存储之后再来计算涨跌平消耗太大
        // 增加标记 is_history_lastest_day 提示两种指标需要的不同数据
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

        #region is_history_trend
        // 判断指标有是否是需要请求历史分时场景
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

        public DateTime history_trend_date
        {
            // Setter only. Restarts the feed when the day actually changes and the canvas is
            // visible; parent_canvas must not be null here.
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
        #endregion
        #region is_need_actuion
        // 对于iopv,分钟资金流向查询数据需要用到fundid,需要调用基金搜索去获取fundid，故需要增加是否需要在拉到数据之前出发某种动作的属性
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


        // 对于历史分时图 最小为分钟线， 秘钥最小日期线
        public Period candle_period
        {
            get
            {
                return _candle_period;
            }
            // Stores the period and copies it into a CandlePack's shown sub-pack by field, which
            // skips that sub-pack's own reload. This pack then reloads its parameters for the new
            // period unless it is the sub-pack currently shown under a CandlePack host.
            set
            {
                _candle_period = value;
                if (this is CandlePack && (this as CandlePack).cur_show_pack != null)
                {
                    (this as CandlePack).cur_show_pack._candle_period = value;
                }
                if (this.parent_chart_navi.series_pack is CandlePack)
                {
                    if ((this.parent_chart_navi.series_pack as CandlePack).cur_show_pack != this)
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

        #endregion
        /// <summary>
        /// Parses a reply time string. Over-day periods try yyyyMMdd, then the first eight
        /// characters as yyyyMMdd, then a number through converter.to_datetime. Shorter periods
        /// read text containing '-' as yyyy-MM-dd HH:mm, otherwise as a number for
        /// converter.to_datetime, with yyyyMMdd as a last try. When every attempt fails the result
        /// is default(DateTime); text that is not a number reaches converter.to_datetime as 0.
        /// </summary>
        public DateTime get_data_time(string expr)
        {
            if (candle_period.IsOverDay)
            {
                try
                {
                    return DateTime.ParseExact(expr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        // Covers values with a time part after the eight date digits.
                        return DateTime.ParseExact(expr.Substring(0, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            long tempLong = 0;
                            long.TryParse(expr, out tempLong);
                            return converter.to_datetime(tempLong);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return new DateTime();
            }
            else
            {
                try
                {
                    if (expr.IndexOf("-") >= 0)
                    {
                        return DateTime.ParseExact(expr, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    long tempLong = 0;
                    long.TryParse(expr, out tempLong);
                    return converter.to_datetime(tempLong);
                }
                catch (Exception)
                {
                    try
                    {
                        return DateTime.ParseExact(expr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
                return new DateTime();
            }
        }


        /// <summary>
        /// Like get_data_time, but numeric values go through converter.calc_base_time with this
        /// security and period. Over-day periods try yyyyMMdd first and shorter periods the number
        /// first; each falls back to the other form and then to default(DateTime).
        /// </summary>
        public DateTime calc_data_time(string expr)
        {
            DateTime date_time;
            if (candle_period.IsOverDay)
            {
                try
                {
                    date_time = DateTime.ParseExact(expr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        long tempLong = 0;
                        long.TryParse(expr, out tempLong);
                        date_time = converter.calc_base_time(security, candle_period, converter.to_datetime(tempLong));
                    }
                    catch (Exception)
                    {
                        date_time = new DateTime();
                    }
                }
            }
            else
            {
                try
                {
                    long tempLong = 0;
                    long.TryParse(expr, out tempLong);
                    date_time = converter.calc_base_time(security, candle_period, converter.to_datetime(tempLong));
                }
                catch (Exception)
                {
                    try
                    {
                        date_time = DateTime.ParseExact(expr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        date_time = new DateTime();
                    }
                }
            }
            return date_time;
        }

        /// <summary>
        /// Starts the three data paths in order: the pre-request, the main request and the push
        /// subscription. A hook may return null to skip its path. Replies and pushes are delivered
        /// through DoneUI and SetPushHandlerByUiThread to on_pre_replied, on_replied and on_pushed.
        /// </summary>
        public virtual void StartDataFeed()
        {
            pre_requestor = pre_request();
            if (pre_requestor != null)
            {
                pre_requestor.DoneUI((req, data) =>
                {
                    on_pre_replied(data);
                });
            }
            requestor = request();
            if (requestor != null)
            {
                requestor.DoneUI((req, data) =>
                {
                    // The callback reads the requestor field when the reply arrives and cancels
                    // whatever it holds then, making the main request one-shot.
                    on_replied(data);
                    data = null;
                    requestor.Cancel();
                });
            }
            subscriptor = subscribe();
            if (subscriptor != null)
            {
                subscriptor.SetPushHandlerByUiThread((sub, data) =>
                {
                    on_pushed(data);
                });
            }
        }
        /// <summary>
        /// Subclass hooks: each request method returns the request or subscription to start, or
        /// null, and the matching on_ method handles its data; the summary methods supply summary
        /// values for a mouse position or a time range.
        /// </summary>
        public abstract Requestor pre_request();
        public abstract void on_pre_replied(ReplyData pre_replied);
        public abstract Requestor request();
        public abstract void on_replied(ReplyData replied);
        public abstract Subscriptor subscribe();
        public abstract void on_pushed(PushData replied);
        public abstract List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x);
        public abstract List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time);

        /// <summary>
        /// Cancels the session, pre and main requests and the subscription where present. Only
        /// session_requestor is set to null, so the other fields keep pointing at their cancelled
        /// objects until the next StartDataFeed replaces them.
        /// </summary>
        public virtual void StopDataFeed()
        {
            if (session_requestor != null)
            {
                session_requestor.Cancel();
                session_requestor = null;
            }
            if (pre_requestor != null)
            {
                pre_requestor.Cancel();
            }
            if (requestor != null)
            {
                requestor.Cancel();
            }
            if (subscriptor != null)
            {
                subscriptor.Cancel();
            }
        }

        /// <summary>
        /// Stop followed by start; MarketChanged uses it.
        /// </summary>
        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }
        #endregion
        //放大
        public virtual void zoom_in(bool menu_is_show_cross_line, string sel_date)
        {
            // Zooms in by lowering config_index, stopping at 0, then reassigns the current
            // security so its setter stops and restarts the feed at the new level.
            if (config_index <= 0)
            {
                return;
            }
            config_index--;
            security = _security;
        }
        // 缩小
        public virtual void zoom_out(bool menu_is_show_cross_line, string sel_date)
        {
            // Zooms out by raising config_index up to the last entry of Misc.point_intervals, then
            // restarts the feed the same way.
            if (config_index >= (Misc.point_intervals.Length - 1))
            {
                return;
            }
            config_index++;
            security = _security;
        }

        /// <summary>
        /// Back to level 6; the security setter calls this when a candle chart switches security.
        /// </summary>
        public virtual void zoom_reset()
        {
            config_index = 6;
        }

        #region utilities
        // 根据当前鼠标位置获取时间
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
        /// <summary>
        /// Base returns null; subclasses may return the fields they need.
        /// </summary>
        public virtual List<Field> get_need_request_data_ids()
        {
            return null;
        }

        // 更新主线得指标都需要从主线获取数据
        public virtual void UpdateSeriseFromMainSeries(bool is_lastest_update, bool is_need_re_cal = false, bool is_test_mode = false) { return; }

        /// <summary>
        /// No-op in the base.
        /// </summary>
        public virtual void UpdateTitleData(DateTime select_before_date, DateTime select_time) { return; }

        #endregion

        /// <summary>
        /// Restarts the feed when a two-character market code appears starting at the second
        /// character of this security's market text. Example: code "AB" matches market text "xAB"
        /// but not "ABx"; codes of other lengths and a bad security are ignored.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length == 2 && security.IsBad == false)
            {
                if (security.market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Installs drag-to-scroll on the time axis of candle charts; other families return at
        /// once. Three handlers on the host chart share state through the candle_instance
        /// singleton: a press inside the strip starts a drag, moves scroll the chart group and keep
        /// the pointer in the strip, and release ends the drag.
        /// </summary>
        public void init_mouse_move_event()
        {
            if (family != chart_family.candle)
            {
                return;
            }
            if (parent_chart_navi != null)
            {
                parent_chart_navi.MouseLeftButtonDown += delegate(System.Object sender1, System.Windows.Input.MouseButtonEventArgs e1)
                {
                    if (parent_canvas.plot_margin_y <= 8)
                    {
                        return; // 指标全部隐藏时不执行鼠标拖拽效果
                    }
                    if (parent_canvas.IsMouseOver == false && candle_instance.get_instance().is_state_in_draging)
                    {
                        // 操作过程容易出现鼠标拖拽是先离开了指标主图再点击到指标上面
                        return; // 此时不会有什么作用
                    }
                    // The strip spans the x-axis area horizontally and the bottom
                    // default_plot_margin_y pixels of the host, less 2. Example: host height 400
                    // and margin 30 give a strip starting at y 370, 28 pixels tall.
                    System.Windows.Point mouse_point = e1.GetPosition(parent_chart_navi);
                    Rect time_rect = parent_canvas.axis_x_area;
                    Rect drag_rect = new Rect(time_rect.Left, parent_chart_navi.ActualHeight - ChartCanvas.default_plot_margin_y,
                                                          time_rect.Width, ChartCanvas.default_plot_margin_y - 2);
                    // A press inside the strip starts a drag: the scroll cursor is shown, the
                    // start point and this pack are recorded in the shared singleton, and the
                    // canvas captures the mouse so moves outside the chart still arrive.
                    if (drag_rect.Contains(mouse_point))
                    {
                        parent_chart_navi.Cursor = System.Windows.Input.Cursors.ScrollWE;
                        candle_instance.get_instance().is_state_in_draging = true;
                        candle_instance.get_instance().mouse_drag_src_point = mouse_point;
                        candle_instance.get_instance().draging_pack = this;

                        parent_canvas.CaptureMouse();
                    }
                };
                // Release ends the drag only if one is in progress, resetting the shared start
                // point to (-1, -1) and releasing capture.
                parent_chart_navi.MouseLeftButtonUp += delegate(System.Object sender1, System.Windows.Input.MouseButtonEventArgs e1)
                {
                    if (candle_instance.get_instance().is_state_in_draging)
                    {
                        parent_chart_navi.Cursor = System.Windows.Input.Cursors.Arrow;
                        candle_instance.get_instance().is_state_in_draging = false;
                        candle_instance.get_instance().mouse_drag_src_point = new Point(-1, -1);
                        candle_instance.get_instance().draging_pack = null;
                        parent_canvas.ReleaseMouseCapture();
                    }
                };
                // Per-pack flag so the cursor is reset to an arrow only after this handler has set
                // the scroll cursor, not on every move.
                bool has_enter_time_rect = false;
                parent_chart_navi.MouseMove += delegate(object s1, MouseEventArgs e1)
                {
                    // Acts only when the current drawing canvas has no tool or the pointer tool,
                    // so drawing tools keep their cursor.
                    if (drawline_instance.get_instance().get_cur_page_DrawingCanvas() != null
                    && (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.None
                            || drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Pointer))
                    {
                        if (parent_canvas.plot_margin_y <= 8)
                        {
                            //To open as security without focus.
                            if (parent_chart_navi.Cursor == Cursors.ScrollWE)
                            {
                                parent_chart_navi.Cursor = Cursors.Arrow;
                                drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.Arrow;
                                parent_chart_navi.core_chart.Cursor = Cursors.Arrow;
                            }
                            return; // 指标全部隐藏时不执行鼠标拖拽效果
                        }
                        System.Windows.Point mouse_point = e1.GetPosition(parent_chart_navi);
                        Rect time_rect = parent_canvas.axis_x_area;
                        Rect drag_rect = new Rect(time_rect.Left, parent_chart_navi.ActualHeight - ChartCanvas.default_plot_margin_y,
                                                              time_rect.Width, ChartCanvas.default_plot_margin_y - 2);
                        // Inside the strip the scroll cursor is set on the host, the drawing
                        // canvas and the core chart together.
                        if (drag_rect.Contains(mouse_point))
                        {
                            parent_chart_navi.Cursor = System.Windows.Input.Cursors.ScrollWE;
                            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.ScrollWE;
                            parent_chart_navi.core_chart.Cursor = Cursors.ScrollWE;
                            has_enter_time_rect = true;
                        }
                        else if (has_enter_time_rect && candle_instance.get_instance().is_state_in_draging == false)
                        {
                            parent_chart_navi.Cursor = System.Windows.Input.Cursors.Arrow;
                            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Cursor = Cursors.Arrow;
                            parent_chart_navi.core_chart.Cursor = Cursors.Arrow;
                            has_enter_time_rect = false;
                        }

                        // Not dragging and outside the strip: the mask is shown in full again.
                        if (candle_instance.get_instance().is_state_in_draging == false)
                        {
                            if (!drag_rect.Contains(mouse_point))
                            {
                                parent_canvas.mask.show_all();
                                candle_instance.get_instance().is_state_in_draging = false;
                            }
                        }
                        else
                        {
                            if (candle_instance.get_instance().is_state_in_draging)
                            {
                                // Dragging but outside the strip: the time under the pointer goes
                                // to the axis callback, the mask follows, and the pointer is
                                // pinned back to the nearest point of the strip; no scroll happens
                                // on this move. Example: a strip from x 50 to 650 and a pointer at
                                // x 700 moves the pointer to x 650.
                                if (!drag_rect.Contains(mouse_point))
                                {
                                    if (mouse_point.X > 0)
                                    {
                                        if (parent_canvas.axis_x.mouse_move_callback != null)
                                        {
                                            parent_canvas.axis_x.mouse_move_callback(parent_canvas.axis_x.date_time_from_width(mouse_point));
                                        }
                                        parent_canvas.mask.show_mask_by_enterTime(mouse_point);


                                        int move_x = (int)mouse_point.X;
                                        int move_y = (int)mouse_point.Y;
                                        if (mouse_point.X >= drag_rect.Right)
                                        {
                                            move_x = (int)drag_rect.Right;
                                        }
                                        else if (mouse_point.X <= drag_rect.Left)
                                        {
                                            move_x = (int)drag_rect.Left;
                                        }
                                        if (mouse_point.Y >= drag_rect.Bottom)
                                        {
                                            move_y = (int)drag_rect.Bottom;
                                        }
                                        else if (mouse_point.Y <= drag_rect.Top)
                                        {
                                            move_y = (int)drag_rect.Top;
                                        }
                                        Point set_point = new Point(move_x, move_y);
                                        // SetCursorPos takes screen coordinates, so the clamped
                                        // point is converted from host coordinates first.
                                        Point set_real_point = parent_chart_navi.PointToScreen(set_point);
                                        SetCursorPos((int)set_real_point.X, (int)set_real_point.Y);

                                    }

                                    return;

                                }
                                // Scrolls by the horizontal distance since the last recorded
                                // point. Moves whose truncated pixel count is under 5 are ignored,
                                // and the start point is updated only after a scroll, so small
                                // moves add up.
                                double move_size = mouse_point.X - candle_instance.get_instance().mouse_drag_src_point.X;
                                chart_group_Widget parent_chart_group = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                                if (parent_chart_group != null)
                                {
                                    if (-(int)move_size / 5 == 0)
                                    {
                                        return;
                                    }
                                    candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                                    // Bars wider than 20 pixels (bar plus gap) scroll one step per
                                    // 10 pixels, narrower ones one per 5, opposite to the drag
                                    // direction. Example: dragging right by 25 pixels with wide
                                    // bars calls drag_chart_group(-2); by 12 pixels with narrow
                                    // bars, -2 as well.
                                    if ((candle_info.point_width + candle_info.interval_width) > 20)
                                    {
                                        if ((int)(-move_size / 10) == 0)
                                        {
                                            return;
                                        }
                                        parent_chart_group.drag_chart_group((int)(-move_size / 10));
                                    }
                                    else
                                    {
                                        parent_chart_group.drag_chart_group((int)(-move_size / 5));
                                    }
                                    candle_instance.get_instance().mouse_drag_src_point = mouse_point;
                                }
                            }
                        }
                    }
                };
            }
        }

        #region prepare param
        /// <summary>
        /// Base returns null, which the dialog builders treat as a pack without parameters and open
        /// no dialog.
        /// </summary>
        public virtual List<string> get_left_param_name()
        {
            return null;
        }
        /// <summary>
        /// Base returns empty lists; these back load_param's fallbacks and set_default, which match
        /// them to dialog rows and series by index.
        /// </summary>
        public virtual List<int> get_default_param()
        {
            return new List<int>();
        }
        public virtual List<int> get_default_show()
        {
            return new List<int>();
        }
        public virtual List<string> get_default_color()
        {
            return new List<string>();
        }

        /// <summary>
        /// Base accepts any list; overrides decide when loaded or entered values are replaced by
        /// get_default_param.
        /// </summary>
        public virtual bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        /// <summary>
        /// Base returns null; a non-null list gives each parameter row its (min, max) pair.
        /// </summary>
        public virtual List<KeyValuePair<int, int>> get_list_min_max()
        {
            return null;
        }
        #endregion
    }
}
