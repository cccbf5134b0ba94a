/*
 * Plain field bag of size, view width and visible-range counts; it has no logic, and all fields
 * start at zero.
 */
using Weldalio.Core;

namespace Weldalio.Widgets
{
   public class SecurityListBaseInfomation
    {
        public double width;
        public double height;
        public double view_width;
        public int visible_begin;
        public int visible_count;
        public int total_count;
    }
}
