using Weldalio.Core;

#nullable enable
namespace Weldalio.Context
{
}
#nullable restore
