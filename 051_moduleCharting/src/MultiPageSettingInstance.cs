/*
 * Holds one process-wide pair of lists, checkboxes and periods, shared by every caller of
 * get_instance.
 */
using System.Collections.Generic;
using Weldalio.Sdk;
using System.Windows.Controls;

namespace Module.Charting
{
    public class MultiPageSettingInstance
    {
        private static MultiPageSettingInstance instance;

        /// <summary>
        /// Creates the instance lazily on the first call and returns that same object afterwards.
        /// </summary>
        public static MultiPageSettingInstance get_instance()
        {
            if (instance == null)
            {
                instance = new MultiPageSettingInstance();
            }
            return instance;
        }

        public List<CheckBox> list_check_box = new List<CheckBox>();
        public List<Period> list_show_period = new List<Period>();
    }
}
