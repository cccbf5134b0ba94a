namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The kind of a business line (<see cref="BusBaseLine.lineType"/>): the key under which
    /// <see cref="BussinessLineControler"/> keeps the line's manager and the eraser picks its lines.
    /// </summary>
    public enum BusLineType
    {
        ConditionLine,
    }
}
