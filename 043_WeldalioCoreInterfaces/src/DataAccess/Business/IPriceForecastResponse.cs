/*
 * Forecast reply carrying a nullable forecast count and a target price.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IPriceForecastResponse : IFinanceDataResponse, IBusinessResponse
    {
        long? ForecastNum { get; set; }
        TargetPriceForecast TargetPrice { get; set; }
    }

}
