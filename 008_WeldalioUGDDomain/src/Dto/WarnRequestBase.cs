/*
 * Shared base of the request types here, holding only Channel, named "channel".
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto
{
    public class WarnRequestBase
    {
        [Description("channel")]
        public string Channel { get; set; }
    }
    
}
