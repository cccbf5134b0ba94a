/*
 * Runs an action a given number of times, used to add several identical row or column definitions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public static class UIHelpers
    {

        /// <summary>
        /// A count of zero or less runs the action zero times.
        /// </summary>
        public static void LoopAction(int steps,Action action)
        {
            for (int i = 0; i < steps; i++)
            {
               action();
            }
        }

    }
}
