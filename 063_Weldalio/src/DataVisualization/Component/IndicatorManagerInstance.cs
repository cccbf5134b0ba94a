/*
 * Holds a lazily created shared instance whose constructor precomputes four candle-indicator
 * directories: the system folder, the current user's folder, and the Main subfolder of each.
 */
using System;

namespace Weldalio.DataVisualization.Component
{
    public class IndicatorManagerInstance
    {

        private static IndicatorManagerInstance instance = null;

        /// <summary>
        /// The first call creates the instance and later calls return the same one, so the paths
        /// stay bound to the account that was logged in at that first call.
        /// </summary>
        public static IndicatorManagerInstance get_instance()
        {
            if (instance == null)
            {
                instance = new IndicatorManagerInstance();
            }
            return instance;
        }

        //  读取的是当前指标的文件路径

        string system_index_path = "";
        string system_main_index_path = "";
        string user_index_path = "";
        string user_main_index_path = "";


        public IndicatorManagerInstance()
        {
            string path = "modules\\function\\candle\\";

            system_index_path = AppDomain.CurrentDomain.BaseDirectory + path;

            path = "modules\\function\\candle\\Main";
            system_main_index_path = AppDomain.CurrentDomain.BaseDirectory + path;

            string userCode = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
            path = "users\\" + userCode + "\\function\\candle\\";
            user_index_path = AppDomain.CurrentDomain.BaseDirectory + path;

            // The two Main paths have no trailing separator, unlike the two folder paths above
            // them.
            path = "users\\" + userCode + "\\function\\candle\\Main";
            user_main_index_path = AppDomain.CurrentDomain.BaseDirectory + path;
        }
    }
}
