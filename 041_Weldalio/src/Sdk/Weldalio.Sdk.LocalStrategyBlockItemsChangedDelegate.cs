/*
 * Callback signature taking any number of group Guids through params, including none.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;

namespace Weldalio.Sdk
{
    public delegate void LocalStrategyBlockItemsChangedDelegate(params Guid[] groupids);
}
