/*
 * Event signature for reply notifications carrying a ReplyEventArgs payload.
 */
namespace Weldalio.Sdk
{
    public delegate void BodyReplyEventHandler(object sender, ReplyEventArgs e);
}
