/*
 * Passes a screenshot action to WeldalioBratenor.Current.SendActionNew, always with NoneKey and
 * LeftButtonDown around the given id and names.
 */
namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 用于截屏发送Cbas
    /// </summary>
    internal class WeldalioScreenShotBratenorSender : Weldalio.Screenshot.Interface.IBratenorSender
    {
        public void SendActionNew(int id, params string[] action_name)
        {
            WeldalioBratenor.Current.SendActionNew(id, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, action_name);
        }
    }
}
