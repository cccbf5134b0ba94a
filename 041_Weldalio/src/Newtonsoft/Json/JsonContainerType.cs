/*
 * Names the JSON container kinds (object, array, constructor), with None for no container.
 */
using System;

namespace Newtonsoft.Json
{
    internal enum JsonContainerType
    {
        None,
        Object,
        Array,
        Constructor
    }
}
