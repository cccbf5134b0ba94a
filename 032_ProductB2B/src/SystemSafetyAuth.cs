/*
 * Decides whether a login may go ahead without an extra safety check. Local-auth logins always
 * pass. Other logins pass while the counted errors stay below a limit read from the ini file,
 * which defaults to 3. After that, each login needs a LocalSafetyAuthContent dialog to be
 * confirmed.
 */
using Weldalio.UI.Controls;

namespace Product.B2B
{
    using static Weldalio.Sdk.ModuleModel.ModuleHost;

    internal class SystemSafetyAuth
    {
        public const int AccumulateErrorCode = -9990;
        public const int CoercionErrorCode = -9991;

        private int AuthLimitCount { get; set; }

        private int AuthErrorCount { get; set; }

        private CreateSafetyAuthWindow CreateSatetyAuthWindowHandler;
        private ShowTipMessageHandler ShowTipMessageHandler;

        public SystemSafetyAuth(CreateSafetyAuthWindow authHandler, ShowTipMessageHandler tipsHandler)
        {
            CreateSatetyAuthWindowHandler = authHandler;
            ShowTipMessageHandler = tipsHandler;
            if (int.TryParse(TradeIniReader.Instanse.GetSetting("SYSTEM", "SAFETY_LIMIT"), out int limitCount))
                AuthLimitCount = limitCount;
            else
                AuthLimitCount = 3;
        }

        public bool DoAuthLogin(WeituoHelper helper)
        {
            if (helper.LoginType == LoginTypes.LocalAuth || helper.comm_type == VerifyType.LocalAuthCode)
                return true;

            // For example, with a limit of 3, the fourth attempt after three counted errors finds
            // 3 < 3 false and opens the dialog.
            return AuthErrorCount < AuthLimitCount || ShowAuthWindow();
        }

        public void AddAuthErrorCount(int errorCode)
        {
            if (errorCode == AccumulateErrorCode)
                AuthErrorCount++;
            else if (errorCode == CoercionErrorCode)
                AuthLimitCount = int.MinValue;
        }

        private bool ShowAuthWindow()
        {
            WeldalioWindow window = CreateSatetyAuthWindowHandler?.Invoke();
            if (window == null)
                return false;

            window.Height = 180;
            window.Width = 340;
            window.SetTitleContentByKey("Product.LoginBoxWidget.SystemSafetyAuth");

            LocalSafetyAuthContent safetyAuthContent = new LocalSafetyAuthContent();
            window.Content = safetyAuthContent;

            // The tip handler is attached only while the modal dialog is open and is detached
            // right after ShowDialog returns.
            safetyAuthContent.ShowTipMessageHandler += ShowTipMessageHandler;
            bool result = window.ShowDialog() == true;
            safetyAuthContent.ShowTipMessageHandler -= ShowTipMessageHandler;

            return result;
        }
    }
}
