namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public enum ResultCode
    {
        /// <summary>
        /// OK is zero, so a default ResultCode reads as OK.
        /// </summary>
        OK = 0, NotImplemented,
    }
}
