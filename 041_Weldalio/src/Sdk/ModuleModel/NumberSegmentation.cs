namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// How DataUnitsExtension groups a large number into units: by three digits (k, m, b), by
    /// four (万, 亿), or not at all (which the unit texts treat as four).
    /// </summary>
    public enum NumberSegmentation
    {
        NumberSegmentationNone,
        ThreeDigit,
        FourSeg,
    }
}
