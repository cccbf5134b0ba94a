/*
 * Exposes one BlockAbility, created with this object and returned on every read.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Ability.Block;

namespace Product.Voyager.Abiliity.DataProcessing
{
    class DataProcessingAbility : IDataProcessingAbility
    {
        public IBlockAbility BlockAbility { get; } = new BlockAbility();
    }
}
