using Weldalio.Core;

#nullable enable
namespace Tools
{
}
#nullable restore
