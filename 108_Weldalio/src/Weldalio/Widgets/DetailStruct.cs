using System;

namespace Weldalio.Widgets
{
    public class DetailStruct
    {
        public DateTime Time;
        public double Price;
        public int Volume;
        public int VolClass;
    }
}
