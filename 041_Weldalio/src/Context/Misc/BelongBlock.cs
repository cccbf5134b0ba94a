/*
 * Feeds a security into the shared Sdk BelongsWindow. It does this quietly when the window is
 * editable, or by showing the window first.
 */
namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class BelongBlock : Util.Singleton<BelongBlock>, IBelongBlock
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public void SetBelongs(Core.Security security)
        {
            // Both conditions must hold: the current window must report CanEidt(), and the
            // security must not be null or bad by Core.Security.IsNullOrBad. Otherwise the call
            // does nothing. The content is sent with an empty name and IsExposed set to false.
            if (Sdk.Controls.BelongsWindow.Current.CanEidt() && !Core.Security.IsNullOrBad(security))
            {
                Sdk.Controls.BelongsWindow.Current.setContent(new Sdk.Controls.BelongsConfiguare() { IsExposed = false, securityName = "", security = security });
            }
        }

        //打开所属板块窗口
        public void OpenBelongWindow(string securityName, Core.Security security, bool isExposed)
        {
#pragma warning disable BitHound_Framework__InappropriateCast // Casting to an unrelated type: This cast may fail at runtime
            ((System.Windows.Window)(Sdk.Controls.BelongsWindow.Current.getWindow())).Show();
#pragma warning restore BitHound_Framework__InappropriateCast // Casting to an unrelated type: This cast may fail at runtime
            // The window is shown before its content is set, and the caller's name, security and
            // exposure flag are passed as given.
            Sdk.Controls.BelongsWindow.Current.setContent(new Sdk.Controls.BelongsConfiguare() { securityName = securityName, security = security, IsExposed = isExposed });
        }
    }
}
