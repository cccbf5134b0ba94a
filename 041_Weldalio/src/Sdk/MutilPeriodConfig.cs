/*
 * Stores the name assigned to ConfigDirectoryName and returns it unchanged, with no file or
 * directory work.
 */
using Weldalio.Sdk.MultiScreen;

namespace Weldalio.Sdk
{
    public class MutilPeriodConfig : IMSConfig
    {
        #region 多周期布局修改配置文件


        private string _configDirectoryName = null;
        public string ConfigDirectoryName
        {
            get
            {
                return _configDirectoryName;
            }
            set
            {
                _configDirectoryName = value;
            }
        }
        #endregion
    }
}
