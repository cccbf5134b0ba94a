/*
 * Lists the possible outcomes of a push: success, timeout or failure.
 */
namespace CSharpGMS.Business.Session.Enum;

public enum GmsPushResult
{
    OK,
    TimeOut,
    Failed
};
