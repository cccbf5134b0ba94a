/*
 * Where an added stock is placed: Top is 0, Bottom is 1.
 */
namespace Weldalio.Context.Misc
{
		public enum AddStockDirectionType
		{
				Top=0,
				Bottom=1,
		}
}
