/*
 * Response envelope: status code, message and untyped data payload.
 */
namespace Weldalio.Widgets
{
    public class UrlRequestBaseModel
    {
        public double code { get; set; }
        public string msg { get; set; }
        public object data { get; set; }
    }
}
