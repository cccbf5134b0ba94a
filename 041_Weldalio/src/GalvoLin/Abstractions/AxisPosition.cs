/*
 * Names the four sides an axis can sit on; Bottom is an alias for Buttom, value 2.
 */
using System.Windows;
using Weldalio.Core;
namespace GalvoLin.Abstractions
{
    public enum AxisPosition
    {
        Left = 1,
        Buttom = 2,
        Bottom = Buttom,
        Right = 4,
        Top = 8
    }
}
