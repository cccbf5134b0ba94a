/*
 * Four ViewableModule classes are exported for MEF discovery. Each returns a fixed key from
 * InternalKeys and, in CreateWidget, builds a new widget of its own type with itself as the
 * widget's parent module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.TorteLio
{
    /// <summary>
    /// The export makes the class available to any MEF import of ViewableModule.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class BlockStrategyFilterBoardModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.BlockStrategyFilterBorad; }

        }


        /// <summary>
        /// Each call returns a new widget; nothing is cached here.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new BlockStrategyFilterBoardWidget(this);
        }

    }

    [Export(typeof(ViewableModule))]
    public class NegativeStockPoolModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.NegativeStockPool; }

        }


        public override Widget CreateWidget()
        {
            return new NegativeStockPoolWidget(this);
        }

    }

    [Export(typeof(ViewableModule))]
    public class MultitrayStockPoolModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.MultitrayStockPool; }

        }


        public override Widget CreateWidget()
        {
            return new MultitrayStockPoolWidget(this);
        }

    }

    [Export(typeof(ViewableModule))]
    public class AchievementExpectedIncreaselModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.AchievementExpectedIncreaselPool; }

        }


        public override Widget CreateWidget()
        {
            return new AchievementExpectedIncreaselPoolWidget(this);
        }

    }
}
