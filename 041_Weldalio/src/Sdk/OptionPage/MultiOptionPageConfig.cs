/*
 * Implements IMSConfig with one settable config directory name, kept in a plain backing field that
 * stays null until assigned.
 */
namespace Weldalio.Sdk.OptionPage
{
    using Weldalio.Sdk.MultiScreen;

    /// <summary>
    /// 多股同列配置接口实现
    /// </summary>
    public class MultiOptionPageConfig : IMSConfig
    {
        private string _configDirectoryName;

        public string ConfigDirectoryName
        {
            get { return _configDirectoryName; }
            set { _configDirectoryName = value; }
        }

        public MultiOptionPageConfig()
        {
        }
    }
}
