namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// Where a custom indicator is kept, as IndicatorModel.IsCloudSync holds it (a long): the editor sets
/// 0 on the local groups it builds and 1 on the indicators it uploads.
/// </summary>
public enum IsCloudSyncEnum
{
    Local,
    Cloud,
}
