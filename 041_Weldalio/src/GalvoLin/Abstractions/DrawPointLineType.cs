namespace GalvoLin.Abstractions
{
    /// <summary>
    /// How a mark series shows a point of a group (DataGroup.DrawPointLineTypes): a dot on the
    /// point, a line from it down to the x axis.
    /// </summary>
    public enum DrawPointLineType
    {
        Mark,
        Line
    }
}
