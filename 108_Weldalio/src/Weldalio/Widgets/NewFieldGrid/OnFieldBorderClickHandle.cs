/*
 * Callback signature receiving a Field and an ActionType, Add or Delete.
 */
using Weldalio.Core;

namespace Weldalio.Widgets.NewFieldGrid
{
    public delegate void OnFieldBorderClickHandle(Field field,ActionType actionType);
}
