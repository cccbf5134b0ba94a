/*
 * Plain data types for an indicator parameter dialog, with no logic beyond field defaults and two
 * constructors. IndicatorDialogParamter gathers the named parameter scheme, the parameter ranges,
 * the colour and change flags, the lists of added and removed names, and the per-group line
 * settings.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    public class IndicatorDialogParamter
    {
        /// <summary>
        /// param_scheme_name指标保存名字的组名
        /// </summary>
        public List<string> list_group_name { get; set; } = new List<string>() { "默认参数" };

        /// <summary>
        /// The default scheme name matches the single starting entry in list_group_name, so the
        /// initial scheme is already present in the group list.
        /// </summary>
        public string param_scheme_name { get; set; } = "默认参数";

        /// <summary>
        /// 涉及到指标的包名
        /// </summary>
        public string PackKey;
        /// <summary>
        /// 存储每一个参数以及对应的设置段
        /// </summary>
        public List<KeyValuePair<string, param_struct>> name_to_param;
        /// <summary>
        /// 存储颜色
        /// </summary>
        public Dictionary<string, ChangeLineInfo> name_to_rbparam;
        /// <summary>
        /// 新增参数名字列表
        /// </summary>
        public List<string> list_Add_name = new List<string>();
        /// <summary>
        /// 删除参数名字列表
        /// </summary>
        public List<string> list_Del_name = new List<string>();

        public bool is_need_show_tip_when_close = true;

        /// <summary>
        /// Starts empty and maps each group name to its own list of line settings.
        /// </summary>
        public Dictionary<string, List<line_info>> DicGroupName_NameToParam = new Dictionary<string, List<line_info>>();
    }

    public class ChangeLineInfo
    {
        public string name;
        public bool change_data;
        /// <summary>
        /// Despite its name, int_change_data is a bool and is copied unchanged into change_data.
        /// </summary>
        public ChangeLineInfo(string _name, bool int_change_data)
        {
            name = _name;
            change_data = int_change_data;
        }
    }

    public class line_info
    {
        public string name;
        public int param;
        public int is_show;
        public double line_width;
        public string color_index;
    }
    //参数值的结构
    public class param_struct
    {
        public int cur_param;
        public int max_param;
        public int min_param;

        /// <summary>
        /// The arguments come in the order current, minimum, maximum, unlike the field order, so
        /// callers must pass min before max. Nothing checks that cur lies inside min and max.
        /// </summary>
        public param_struct(int cur, int min, int max)
        {
            cur_param = cur;
            max_param = max;
            min_param = min;
        }
    }
}
