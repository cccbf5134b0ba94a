/*
 * Holds the sub-serializers exposed under the "data" key for the "code_status" subscription; the
 * list starts empty rather than null, and the setter replaces it whole.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;
namespace App.Dispatchers
{
    [Weldalio.Serialization.Protocol("V4")]

    [ProtocolJsonGmsSubscribe("code_status")]
    class CodeStatusRequest : ISerializer
    {
        private List<ISerializer> _data = new List<ISerializer>();
        [ProtocolSubSerilizersAttribute("data")]
        public List<ISerializer> SubSerializers
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
