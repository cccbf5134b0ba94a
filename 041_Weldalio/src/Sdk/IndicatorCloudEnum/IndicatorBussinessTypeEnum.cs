namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// The business sub-type of a pushed indicator change, compared by its description (its name: no file
/// gives the texts) with the push's SubType.
/// </summary>
public enum IndicatorBussinessTypeEnum
{
    Create,
}
