/*
 * Implements IDrawLineManager by exposing one parameterless event, OnAllDrawLineUpdated, for
 * subscribers.
 */
using Weldalio.Core.StockAlert;
using System;

namespace Weldalio.Context
{
    public class DrawLineManager : IDrawLineManager
    {
        public event Action OnAllDrawLineUpdated;
    }
}
