/*
 * Holds a single HTTPS switch that stays on unless set otherwise.
 */
namespace Weldalio.Sdk.Config
{
    public class HttpsUserJson
    {
        public bool UseHttps { get; set; } = true;
    }
}
