/*
 * Holds a mutable x and y pair that ItemControl fills from its constructor arguments.
 */
namespace Product.B2B
{
    public class PositionForZHwin
    {
        public int x { get; set; }
        public int y { get; set; }

        public PositionForZHwin(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
