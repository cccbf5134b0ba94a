/*
 * Callback taking an id string and an is_guanzhu string.
 */
namespace Weldalio.Sdk
{

	public delegate void delegate_refresh_hot_followed(string fid, string is_guanzhu);
}
