/*
 * A bindable view model for a confirmation dialog that holds a main title, a subtitle and the
 * confirm-button text. It raises PropertyChanged only when a string actually changes. The confirm
 * button's normal and hover brushes come from one theme brush key at two opacity levels.
 */
using System.ComponentModel;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.Config;


public class SettingConfirmDialogViewModel : INotifyPropertyChanged
{

    /// <summary>
    /// The confirm text starts with a preset value, while both titles start null until they are
    /// assigned.
    /// </summary>
    private string _confirmContent = "确认取消";

    private string _mainTitle;
    private string _subTitle;

    public event PropertyChangedEventHandler PropertyChanged;
    public string MainTitle
    {
        get
        {
            return _mainTitle;
        }
        set
        {
            // String inequality is an ordinal value comparison, so assigning identical text again
            // raises no event.
            if (_mainTitle != value)
            {
                _mainTitle = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MainTitle)));
            }
        }
    }

    public string SubTitle
    {
        get
        {
            return _subTitle;
        }
        set
        {
            if (_subTitle != value)
            {
                _subTitle = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubTitle)));
            }
        }
    }
    public string ConfirmContent
    {
        get
        {
            return _confirmContent;
        }
        set
        {
            if (_confirmContent != value)
            {
                _confirmContent = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConfirmContent)));
            }
        }
    }

    /// <summary>
    /// These getter-only properties are built once per instance and are never reassigned
    /// afterwards.
    /// </summary>
    public Brush ConfirmNormalColor { get; } = SolidColorBrushes.MakeOpacityBrush(BrushKeys.DataRise, OpacityKeys.Opacity2);
    public Brush ConfirmHoverColor { get; } = SolidColorBrushes.MakeOpacityBrush(BrushKeys.DataRise, OpacityKeys.Opacity4);

    public SettingConfirmDialogViewModel()
    {
    }
}
