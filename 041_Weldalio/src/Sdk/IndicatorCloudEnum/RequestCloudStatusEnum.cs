namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// The status_code of an indicator cloud reply: 0 is success, as in the project's other cloud replies
/// (the MCP indicator tools); no file gives the others, so they take the next numbers.
/// </summary>
public enum RequestCloudStatusEnum
{
    Success,
    VersionInvalid,
    IndicatorCountOverMax,
    IndicatorNameDuplicated,
}
