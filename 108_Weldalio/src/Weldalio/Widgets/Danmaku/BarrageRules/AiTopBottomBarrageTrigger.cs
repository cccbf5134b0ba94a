/*
 * Wraps the base trigger under the key FSDD and checks a gate on every RegisterBarrage call; if
 * the gate fails, it returns without touching Status or timers.
 */
using System;
using System.Threading.Tasks;

namespace Weldalio.Widgets.Danmaku.BarrageRules
{
    /// <summary>
    /// 高位风险运营弹幕触发
    /// </summary>
    class AiTopBottomBarrageTrigger : BaseBarrageTrigger
    {
        public AiTopBottomBarrageTrigger() : base("FSDD")
        {
        }

        public override async Task RegisterBarrage()
        {
            // Passes only if the stored setting reads true in any letter case, the token is not a
            // guest, and IsAITopBottom is false for its passport.
            if (!Sdk.personal_center.instance.GetValue("danmaku/is_open").ToLower().Equals(true.ToString().ToLower()) ||
                Sdk.NewProtocol.CurrentToken.IsGuest ||
                Core.Auth.V1.AuthTokenExtension.IsAITopBottom(Sdk.NewProtocol.CurrentToken.AuthPassport))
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
