/*
 * Empty abstract base for the data passed to a tool's Add_Griphics hook.
 */
using System.Windows;

namespace Module.Charting
{
  public abstract class basic_drawing_data { }
}
