/*
 * Bindable pair of an option strategy and a selection flag; each setter goes through
 * OnPropertyChanged with its backing field passed by reference.
 */
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Interface;

namespace Product.FuturePro.OptionPage;

public class OptionStrategyModel : NotifyPropertyChanged
{
    private OptionStrategy _optionStrategy;
    private bool _isSelected;

    public OptionStrategy OptionStrategy
    {
        get => _optionStrategy;
        set => this.OnPropertyChanged(value, ref _optionStrategy);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => this.OnPropertyChanged(value, ref _isSelected);
    }
}
