/*
 * Event data with one flag telling handlers whether a grid edit is in progress.
 */
using System;
using System.Xml.Serialization;

using Weldalio.Core;
using Weldalio.Core.Interfaces;

namespace Weldalio.Widgets
{
    internal class EventGridEditArgs : EventArgs
    {
        public bool IsOnEditing = false;
    }
}
