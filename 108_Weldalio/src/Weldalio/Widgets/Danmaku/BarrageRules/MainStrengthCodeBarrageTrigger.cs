/*
 * Wraps the base trigger under the key ZLMIMA and checks a gate on every RegisterBarrage call; if
 * the gate fails, it returns without changing Status or timers.
 */
using System;
using System.Threading.Tasks;

namespace Weldalio.Widgets.Danmaku.BarrageRules
{
    /// <summary>
    /// 主力密码运营弹幕触发
    /// </summary>
    class MainStrengthCodeBarrageTrigger : BaseBarrageTrigger
    {
        public MainStrengthCodeBarrageTrigger() : base("ZLMIMA")
        {
        }

        public override async Task RegisterBarrage()
        {
            // Passes only if the stored setting reads true in any letter case, the token is not a
            // guest, and IsMainCapital is false for its passport.
            if (!Sdk.personal_center.instance.GetValue("danmaku/is_open").ToLower().Equals(true.ToString().ToLower()) ||
                Sdk.NewProtocol.CurrentToken.IsGuest ||
                Core.Auth.V1.AuthTokenExtension.IsMainCapital(Sdk.NewProtocol.CurrentToken.AuthPassport))
            {
                return;
            }
            else
            {
                await base.RegisterBarrage();
            }
        }
    }
}
