/*
 * Lazily created, process-wide holder for multi-period settings: the checkboxes that can be set
 * and the periods to show.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 多周期设置相关的设置
    /// </summary>
    class MultiPageSettingInstance
    {
        static MultiPageSettingInstance instance;
        public static MultiPageSettingInstance get_instance()
        {
            // The first call creates the instance, and every later call returns that same object,
            // so all callers share both lists.
            if(instance==null)
            {
                instance = new MultiPageSettingInstance();
            }
            return instance;
        }

        /// <summary>
        /// 可以设置的checkbox
        /// </summary>
        public List<System.Windows.Controls.CheckBox> list_check_box = new List<System.Windows.Controls.CheckBox>();
        /// <summary>
        /// 显示的周期
        /// </summary>
        public List<Core.Period> list_show_period = new List<Core.Period>();
    }
}
