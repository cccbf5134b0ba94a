using Weldalio.Api.Quotes.Protocols.Api.Subscribe;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Subscribe operation of calculated-field trend pushes.
    /// </summary>
    public interface ICalcFieldsParserOperation : ISubscribeOperation
    {
    }
}
