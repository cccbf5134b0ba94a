/*
 * Order levels for one security, identified by market and code strings, on the side given by
 * OrderSide.
 */
using System.Collections.Generic;


namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface IOrderLevelData
    {
        string Market { get; set; }

        string Code { get; set; }

        int OrderSide { get; set; }

        IList<IOrderLevel> OrderLevels { get; set; }
    }
}
