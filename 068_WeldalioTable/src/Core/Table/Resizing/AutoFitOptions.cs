/*
 * Settings with defaults: header included, 100 sample rows, padding 10, cached measurements on.
 */
namespace Weldalio.Table.Core.Table.Resizing;

public class AutoFitOptions
{
    public bool IncludeHeader { get; set; } = true;

    public int SampleRows { get; set; } = 100;

    public double Padding { get; set; } = 10;

    public bool UseCachedMeasurements { get; set; } = true;
}
