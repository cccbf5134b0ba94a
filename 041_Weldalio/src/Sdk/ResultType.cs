/*
 * Outcome codes for a result, from Default through Error, Empty, Abnormal, Sucess and Fail.
 */
namespace Weldalio.Sdk
{
    public enum ResultType
    {
        Default,
        Error,
        Empty,
        Abnormal,
        Sucess,
        Fail
    }
}
