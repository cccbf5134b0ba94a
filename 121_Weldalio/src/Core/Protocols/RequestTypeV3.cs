/*
 * Identifies a V3 request type by its method string, compared with ordinal string equality and
 * hashed on that string, so it can key RequestTypeV3Dictionary. Info returns the registered
 * RequestTypeV3Info, or null when the method is unknown. ToString prefixes the method with
 * "RequestMethod_".
 */
using System;

namespace Weldalio.Core.Protocols
{
    public struct RequestTypeV3
    {

        public readonly string Method;

        public RequestTypeV3Info Info
        {
            get
            {
                RequestTypeV3Info info;
                Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(this, out info);

                return info;
            }
        }

        public RequestTypeV3(string request_method)
        {
            this.Method = request_method;
        }

        public override string ToString()
        {
            return "RequestMethod_" + Method.ToString();
        }

        public override bool Equals(object obj)
        {
            var id = ((RequestTypeV3)obj).Method;
            return this.Method == id;
        }

        public static bool operator ==(RequestTypeV3 left, RequestTypeV3 right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(RequestTypeV3 left, RequestTypeV3 right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            return Method.GetHashCode();
        }
    }
}
