/*
 * String values for the HTTP Content-Type header, passed as contentType into DrawLineHttpHelper
 * requests.
 */
using System;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class HttpContentType
    {
        public const String URLENCODED = "application/x-www-form-urlencoded";
        public const String FORMDATA = "multipart/form-data";
        public const String JSON = "application/json";
        public const String TEXT = "text/xml";  

    }
}
