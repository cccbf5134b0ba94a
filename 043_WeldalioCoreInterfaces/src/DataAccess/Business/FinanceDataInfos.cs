/*
 * A finance query names a code and a market; its reply adds an I18nMsg string to the error code
 * and message.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IFinanceDataParameters
    {
        string Code { get; set; }
        string Market { get; set; }
    }

    public interface IFinanceDataResponse : IBusinessResponse
    {
        string I18nMsg { get; set; }
    }
}
