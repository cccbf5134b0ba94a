using System.Collections.Generic;

namespace Weldalio.Interface
{
    /// <summary>
    /// A function plugged into a paint grid: the grid hands it the events it lists in NeededEvents,
    /// and, when IsNeedReverseNotify is set, listens to its NotifyHostEvent.
    /// </summary>
    public interface IPaintGridFunctionEventRegister
    {
        bool IsNeedReverseNotify { get; set; }

        event GridNotifyHostEventHandler NotifyHostEvent;
    }

    /// <summary>
    /// A grid function that reads the grid's data provider, set by the grid when it registers it.
    /// </summary>
    public interface IPaintGridDataProvider
    {
        IPaintGridOuterDataProvider DataProvider { get; set; }
    }

    /// <summary>
    /// A grid function that draws into the grid's panels, set by the grid when it registers it.
    /// </summary>
    public interface IPaintGridContainerProvider
    {
        IPaintGridContainer Containers { get; set; }
    }

    public interface IPaintGridFunction : IPaintGridFunctionEventRegister, IPaintGridDataProvider, IPaintGridContainerProvider
    {
        PaintGridComponentType ComponentType { get; }

        List<PaintGridEventType> NeededEvents { get; set; }

        ISecurityGrid SecurityGrid { get; set; }

        void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);

        /// <summary>
        /// Called when the grid unregisters the function, to take down what it added.
        /// </summary>
        void RemoveComponent();
    }
}
