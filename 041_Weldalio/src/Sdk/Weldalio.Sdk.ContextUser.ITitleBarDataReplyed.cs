/*
 * Single-method contract for receiving the title bar data reply.
 */
using Weldalio.Core;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface ITitleBarDataReplyed
    {
        void TitleBarDataReply();
    }
}
