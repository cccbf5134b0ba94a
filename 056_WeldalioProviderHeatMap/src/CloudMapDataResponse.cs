/*
 * Holds a heat map query's outcome: a result code, the data, and an error message that starts
 * empty rather than null.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Plugins;

namespace Weldalio.Provider.HeatMap;
internal class CloudMapDataResponse : IQueryCloudMapResponse
{
    /// <summary>
    ///     错误码
    /// </summary>
    public BussinessResponseCode ErrorCode { get; set; }

    /// <summary>
    /// Null unless the query succeeded.
    /// </summary>
    public IndustryData? Data { get; set; }

    /// <summary>
    ///     错误信息
    /// </summary>
    public string ErrorMsg { get; set; } = string.Empty;
}
