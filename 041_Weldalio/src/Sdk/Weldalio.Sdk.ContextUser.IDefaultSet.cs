/*
 * Single-method contract exposing ReSet, which takes no arguments and returns nothing.
 */
using Weldalio.Context;
using Weldalio.Core;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface IDefaultSet
    {
        void ReSet();
    }
}
