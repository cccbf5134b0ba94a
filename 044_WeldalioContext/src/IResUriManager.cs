#nullable enable
namespace Weldalio.Context
{
}
#nullable restore
