namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// The source language of a cloud indicator, compared by its description (its name)
/// with IndicatorModel.SourceCodeLang.
/// </summary>
public enum IndicatorLanguageTypeEnum
{
    Python,
}
