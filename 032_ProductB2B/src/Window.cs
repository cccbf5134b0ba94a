/*
 * Declares ShowHandler, a delegate taking no arguments and returning nothing.
 */
using Weldalio.Sdk.ModuleModel;
using System.Windows;

namespace Product.B2B
{
    public delegate void ShowHandler();
}
