namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public enum ResultCode
    {
        /// <summary>
        /// OK is zero, so a default ResultCode reads as OK.
        /// </summary>
        OK = 0, NotImplemented,
        /// <summary>No provider is registered for the query.</summary>
        ClientInvalid = 2,
    }
}
