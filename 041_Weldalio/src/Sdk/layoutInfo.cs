/*
 * Holds a mutable row and column pair, set by the constructor and changeable afterwards.
 */
namespace Weldalio.Sdk
{
    public class layoutInfo
    {
        public layoutInfo(int _row, int _col)
        {
            this.row = _row;
            this.col = _col;
        }

        public int row
        {
            get;set;
        }

        public int col
        {
            get; set;
        }
    }
}
