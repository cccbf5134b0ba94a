/*
 * Lets a component raise per-security field values for a state bar, and exposes a flag for it.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    public delegate void StateBarHandler(Security sec, FieldValue value);
    public interface IStateBarData
    {
        event StateBarHandler StateBarEvent;
        bool IsStateBar { set; get; }
    }
}
