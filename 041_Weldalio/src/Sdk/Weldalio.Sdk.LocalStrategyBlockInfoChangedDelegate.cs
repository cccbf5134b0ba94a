/*
 * Callback signature carrying the Guid of a local strategy block whose info changed.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;

namespace Weldalio.Sdk
{
    public delegate void LocalStrategyBlockInfoChangedDelegate(Guid blockId);
}
