namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Success is 0; any other code means the call did not succeed.
    /// </summary>
    public enum BussinessResponseCode
    {
        Success = 0,
        TimeOut = 1,
        /// <summary>The sort replies' name for TimeOut.</summary>
        OutTimeError = TimeOut,
        Forbidden = 2,
        Failed = 3,
        InternalError = 4,
        Unknow = 5,
        /// <summary>The name 023's call-auction parser gives ResponseSourceFormatError (its other version's name).</summary>
        FormatError = ResponseSourceFormatError,
        /// <summary>The request's arguments were refused before it was sent (after the reply parsers' 6-10).</summary>
        InvalidArgument = 11,
        /// <summary>The server answered with nothing.</summary>
        EmptyServerResponse = 12,
        /// <summary>The call threw while it was invoked.</summary>
        InvokedException = 13,
        /// <summary>The names other callers give the same codes: success, time-out, failure.</summary>
        OK = Success,
        Ok = Success,
        SUCCESS = Success,
        Successful = Success,
        Succeeded = Success,
        ErrorNone = Success,
        Timeout = TimeOut,
        TIMEOUT = TimeOut,
        ResponseTimeout = TimeOut,
        Fail = Failed,
        Failure = Failed,
        /// <summary>Codes the reply parsers set.</summary>
        APIFailedNoResult = 6,
        ResponseSourceFormatError = 7,
        DATAEXCEPTION = 8,
        OTHER = 9,
        Errors = 10,
        UnknowError = Unknow,
        /// <summary>Codes the data providers set: the service answered with an error status,
        /// a request or reply could not be (de)serialized, no reply came, a reply could not be read, an empty body.</summary>
        ParseError = 14,
        SerializeError = 15,
        NetWorkError = 16,
        ClientParseMessageError = 17,
        HttpContentIsNullError = 18,
        /// <summary>The names the older news-flash provider gives the last two.</summary>
        ParsingError = ClientParseMessageError,
        CommunicationError = HttpContentIsNullError,
        /// <summary>The smart stock pick's name for TimeOut.</summary>
        BussinessTimeOut = TimeOut,
        /// <summary>The V1 sort parser's names for a bad reply (Failed) and a timed-out one, which gave no data (APIFailedNoResult).</summary>
        GetDataFailed = Failed,
        DataUnavaible = APIFailedNoResult,
    }

    /// <summary>
    /// Shared error fields for every business response.
    /// </summary>
    public interface IBusinessResponse
    {
        BussinessResponseCode ErrorCode { get; set; }
        string ErrorMsg { get; set; }
    }
}
