/*
 * Part of the partial SecurityGridNewWidget class. This part lists the widget's base class and its
 * many capability interfaces, and declares two delegate types. It has no fields or methods, so any
 * behaviour tied to these interfaces and delegates is defined in the class's other parts.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Scripting.Runtime;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable,
        IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// A public delegate type whose signature takes a NewWidgetGroup and a Security.
        /// </summary>
        public delegate void ChangeSecurityHandler(NewWidgetGroup group, Security Code);

        /// <summary>
        /// A private parameterless delegate type that can be used only inside this class.
        /// </summary>
        private delegate void SelectedHander();
    }
}
