using System.Collections.Generic;

namespace Weldalio.Interface
{
    /// <summary>
    /// Builds a security grid's components and context menu (registered under
    /// WidgetKeys.PaintGridComponent): the default component and menu lists, the functions of the
    /// chosen component kinds (with their settings), the menu bound to a grid, and the functions
    /// registered on it.
    /// </summary>
    public interface IPaintGridComponentAgent
    {
        List<PaintGridComponentType> DefaultComponentList { get; }

        List<PaintGridMenuType> DefaultMenuList { get; }

        void InitGridFunctionByType(HashSet<PaintGridComponentType> componentTypes,
            Dictionary<PaintGridComponentType, GridComponentBaseParams> componentParams, ref List<IPaintGridFunction> functions);

        void BindSecurityGridContextMenu(ISecurityGrid grid, List<PaintGridMenuType> menuList, ref List<IPaintGridFunction> functions);

        void RegisterFunctionByComponentType(ISecurityGrid grid, List<IPaintGridFunction> functions);
    }
}
