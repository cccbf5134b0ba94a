using Weldalio.Context;
using System.Windows;

#nullable enable
namespace Weldalio.Context
{
}
#nullable restore
