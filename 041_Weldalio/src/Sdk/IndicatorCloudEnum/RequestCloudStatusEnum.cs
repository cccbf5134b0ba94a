namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// The status_code of an indicator cloud reply: 0 is success, as in the project's other cloud replies
/// (the MCP indicator tools); the others follow.
/// </summary>
public enum RequestCloudStatusEnum
{
    Success,
    VersionInvalid,
    IndicatorCountOverMax,
    IndicatorNameDuplicated,
}
