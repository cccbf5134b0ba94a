// The namespace that ZenveFen's SDK workers import (KLineDataWorker, KeyboardElfWorker). No type of it
// is used by any file of the source, so it is declared here with none, only so that those imports resolve.
namespace Weldalio.Core.Common.Math
{
}
