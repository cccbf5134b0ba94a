/*
 * A plain holder pairing an integer count with a double width.
 */
namespace Weldalio.Widgets;

public class CountAndWidth
{
    public int count;
    public double width;
}
