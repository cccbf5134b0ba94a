namespace Flight.Util
{
    /// <summary>
    /// 交易模块使用的内部用户判断，即 Weldalio.Util.InnerUser。
    /// </summary>
    public class InnerUser : Weldalio.Util.InnerUser
    {
        public static string GetUserId()
        {
            return GetUserID();
        }
    }
}
