/*
 * Turns an integer auth flag from a service reply into a prompt object and decides whether the
 * flag still lets the user proceed. MakeUserAuth picks a UserAuthStatus subclass for each known
 * nonzero flag, and calling Execute on it runs DoUserAuth. By default that shows a modal notify
 * window with AuthMessage, while the suspended and phone-link cases open a web page window
 * instead. IsUserAuthValid works separately: it accepts success and three flags that also have
 * prompts.
 */
using System.Timers;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public static class UserAuthManager
    {
        /// <summary>
        /// These are the flag values the service returns, and both MakeUserAuth and IsUserAuthValid
        /// compare against them.
        /// </summary>
        const int FLAG_AuthValid = 0; //鉴权通过（程序可以发起服务请求，服务端返回成功非-99,-22,-16)

        const int FLAG_AuthServiceErr = -1; //鉴权服务异常(程序不可发起服务请求)

        const int FLAG_AuthSuspended = -16; //因被举报被禁交互（程序可以发起服务请求，服务返回-16）

        const int FLAG_UserAuthMessageExcess = -22; //消息发送过多被禁交互（程序可以发起服务请求，服务返回-22）

        const int FLAG_UserAuthNicknameReset = -55; //用户被要求重置昵称（程序可以发起服务请求，服务返回-55）

        const int FLAG_AuthNicknameReview = -56; //用户的昵称需要审核

        const int FLAG_UserAuthPhoneNumLinked = -99; //未绑定手机号（程序可以发起服务请求，服务返回-99）

        const int FLAG_UserAuthUnauthorized = -2000; //未授权（没登录，登录状态异常）

        /// <summary>
        /// Returns true with a matching prompt object for the seven listed nonzero flags. Any other
        /// flag, success 0 included, yields a plain UserAuthStatus and false, so callers should
        /// check the result before calling Execute.
        /// </summary>
        public static bool MakeUserAuth(int flag, out UserAuthStatus userAuth)
        {
            switch (flag)
            {
                case FLAG_AuthServiceErr:
                    userAuth = new UserAuthServiceErr();
                    break;
                case FLAG_AuthSuspended:
                    userAuth = new UserAuthSuspended();
                    break;
                case FLAG_UserAuthMessageExcess:
                    userAuth = new UserAuthMessageExcess();
                    break;
                case FLAG_UserAuthNicknameReset:
                    userAuth = new UserAuthNicknameReset();
                    break;
                case FLAG_AuthNicknameReview:
                    userAuth = new UserAuthNicknameReview();
                    break;
                case FLAG_UserAuthPhoneNumLinked:
                    userAuth = new UserAuthPhoneNumLinked();
                    break;
                case FLAG_UserAuthUnauthorized:
                    userAuth = new UserAuthUnauthorized();
                    break;
                default:
                    userAuth = new UserAuthStatus();
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true for 0, -22, -55 and -56, so those users may proceed, even though
        /// MakeUserAuth still builds prompts for the last three.
        /// </summary>
        public static bool IsUserAuthValid(int flag)
        {
            return flag == FLAG_AuthValid || flag == FLAG_UserAuthMessageExcess || flag == FLAG_UserAuthNicknameReset ||
                   flag == FLAG_AuthNicknameReview;
        }
    }

    #region 用户鉴权提示
    public class UserAuthStatus
    {
        protected int flag;
        /// <summary>
        /// Each instance creates its own notify style, and DoUserAuth fills in only ShowText before
        /// showing it.
        /// </summary>
        protected Weldalio.Notification.NotifyWindowStyle notifyparams = new Weldalio.Notification.NotifyWindowStyle();
        public string AuthMessage = "服务异常";

        /// <summary>
        /// ShowDialog blocks until the window closes. If the business services or the window
        /// service is missing, nothing is shown, yet the method still returns true.
        /// </summary>
        protected virtual bool DoUserAuth()
        {
            notifyparams.ShowText = AuthMessage;
            var windows = Weldalio.Business.BusinessServices.Services?.WindowsService?.MakeNotifyWindow(notifyparams);
            windows?.ShowDialog();
            return true;
        }

        public virtual bool Execute(int userFlag)
        {
            return DoUserAuth();
        }
    }

    public class UserAuthServiceErr : UserAuthStatus
    {
        public UserAuthServiceErr()
        {
            flag = -1;
            AuthMessage = "服务异常";
        }
    }

    public class UserAuthSuspended : UserAuthStatus
    {
        public UserAuthSuspended()
        {
            flag = -16;
            AuthMessage = "用户被禁";
        }

        /// <summary>
        /// Opens a fixed-size web window instead of the notify window, so AuthMessage is never
        /// displayed in this case.
        /// </summary>
        protected override bool DoUserAuth()
        {
            Business.BusinessServices.Services?.WindowsService?.OpenWebWindow("https://comments.example/platform/stockcommentsfront/html/toast.html?type=5", "申诉解禁", 380, 200);
            return true;
        }
    }

    public class UserAuthMessageExcess : UserAuthStatus
    {
        public UserAuthMessageExcess()
        {
            flag = -16;
            AuthMessage = "发贴过于频繁";
        }
    }

    public class UserAuthNicknameReset : UserAuthStatus
    {
        public UserAuthNicknameReset()
        {
            flag = -55;
            AuthMessage = "用户昵称需要重置!";
        }
    }

    public class UserAuthNicknameReview : UserAuthStatus
    {
        public UserAuthNicknameReview()
        {
            flag = -56;
            AuthMessage = "用户昵称需要审核!";
        }
    }

    public class UserAuthPhoneNumLinked : UserAuthStatus
    {
        public UserAuthPhoneNumLinked()
        {
            flag = -99;
            AuthMessage = "用户需要绑定手机号";
        }
        /// <summary>
        /// Opens the phone-binding page in a fixed-size web window, and DoUserAuth below calls it
        /// in place of the notify window.
        /// </summary>
        private static void ShowPrompt()
        {
            Business.BusinessServices.Services?.WindowsService?.OpenWebWindow(
                "https://comments.example/platform/stockcommentsfront/html/toast.html?type=4",
                "绑定手机", 380, 200);
        }
        protected override bool DoUserAuth()
        {
            ShowPrompt();
            return true;
        }
    }

    public class UserAuthUnauthorized : UserAuthStatus
    {
        public UserAuthUnauthorized()
        {
            flag = -2000;
            AuthMessage = "用户没有授权";
        }
    }

    #endregion
}
