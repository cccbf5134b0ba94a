/*
 * View model holding a tree-map data model and a style model, each raising a property-change
 * notification when replaced. RefreshNode publishes a RefreshDataEvent on the aggregator this
 * instance creates for itself, so only subscribers to that aggregator receive it.
 */
using Weldalio.EventAggragetor;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;

namespace Weldalio.Plugins.ViewModel
{
    public class NestedTreeMapViewModel : ViewModeBase
    {
        public IEventAggregator EventAggregator { get; } = new Weldalio.EventAggragetor.EventAggregator();
        private NestedTreeMapModel dataModel = new NestedTreeMapModel();
        public NestedTreeMapModel DataModel
        {
            get { return dataModel; }
            set
            {
                dataModel = value;
                OnPropertyChanged(nameof(DataModel));
            }
        }
        private MultiLevelTreeMapStyle styleModel = new MultiLevelTreeMapStyle();
        public MultiLevelTreeMapStyle StyleModel
        {
            get { return styleModel; }
            set
            {
                styleModel = value;
                OnPropertyChanged(nameof(StyleModel));
            }
        }

        public void RefreshNode()
        {
            EventAggregator.Publisher(new RefreshDataEvent());
        }
    }

}
