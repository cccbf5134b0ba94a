/*
 * Event signature for replies with sender and ReplyEventArgs, matching BodyReplyEventHandler.
 */
namespace Weldalio.Sdk
{
    public delegate void OnleEventHandler(object sender, ReplyEventArgs e);
}
