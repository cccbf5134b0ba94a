namespace Weldalio.Sdk.DataApi
{
    /// <summary>
    /// Status codes of the data-service replies' status_code: 0 is success, as every caller that
    /// reads the envelope compares it.
    /// </summary>
    public enum EnumServiceApiStatusCode
    {
        EnumSuccess = 0,
    }
}
