#nullable enable
namespace Weldalio.Context.Misc
{
}
#nullable restore
