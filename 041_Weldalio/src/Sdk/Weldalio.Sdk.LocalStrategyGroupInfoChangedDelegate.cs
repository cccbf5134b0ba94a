/*
 * Callback signature carrying the Guid of a local strategy group whose info changed.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;

namespace Weldalio.Sdk
{
    public delegate void LocalStrategyGroupInfoChangedDelegate(Guid groupId);
}
