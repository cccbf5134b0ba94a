namespace Weldalio.Plugins
{

}
