/*
 * JSON reply envelope: code starts as "0", and data holds the payload or stays null.
 */
using Newtonsoft.Json;

namespace Product.B2B.MelleTor
{
    public class HSQueryData
    {
        public string code { get; set; } = "0";
        public object data { get; set; }

        public HSQueryData(object data)
        {
            this.data = data;
        }

        public HSQueryData() { }
    }
}
