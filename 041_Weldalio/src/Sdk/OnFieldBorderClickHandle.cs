using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 点击
    /// </summary>
    public delegate void OnFieldBorderClickHandle(Field field, Weldalio.UI.Controls.ActionType actionType);
}
