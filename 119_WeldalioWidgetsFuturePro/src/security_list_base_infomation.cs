/*
 * Mutable field holder for a list's size, view width, visible range and total count.
 */
namespace Weldalio.Widgets.FuturePro
{
    public class security_list_base_infomation
    {
        public double width;
        public double height;
        public double view_width;
        public int visible_begin;
        public int visible_count;
        public int total_count;
    }
}
