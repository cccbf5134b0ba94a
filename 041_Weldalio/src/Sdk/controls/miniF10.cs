/*
 * A DockPanel that stores the security assigned through ISecuritySettable and displays a single
 * TextBlock whose text is "1".
 */
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// miniF10，显示股票的相关F10信息。
    /// </summary>
    public class miniF10 : DockPanel, ISecuritySettable
    {
        /// <summary>
        /// The explicit interface property forwards to the public security property, so both routes
        /// read and write the same _security field.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }
        Security _security;
        public miniF10()
        {
            TextBlock tb = new TextBlock() { Text = "1" };
            Children.Add(tb);
        }

        #region ISecuritySettable 成员

        /// <summary>
        /// 控件对应的证券。
        /// </summary>
        public Security security
        {
            get { return _security; }
            set { _security = value; }
        }

        #endregion
    }
}
