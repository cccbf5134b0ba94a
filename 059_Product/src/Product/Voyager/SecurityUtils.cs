/*
 * Result, login-type and error-code enums; the error codes are negative and cluster near -100 and
 * -200.
 */
namespace Product.Voyager
{
    public enum EnumSliderError { Success, Failed }

    internal enum EnumLoginType { SMSVertifyCode, Password }

    public enum EnumErrorMsg
    {
        网络错误 = -100,
        图片请求失败 = -101,
        滑块验证解析出错 = -200,
        发送验证码解析出错 = -199,
        验证失败 = -198,
        预处理解析失败 = -200,
        发送短信失败 = -201,
    }
}
