/*
 * A bordered confirmation dialog that reports through two parameterless callbacks: the close
 * element and the cancel button both invoke OnCancle, and the save button invokes OnComfirm.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.Config;

/// <summary>
/// EntryConfirmDialog.xaml 的交互逻辑
/// </summary>
public partial class EntryConfirmDialog : Border
{
    public EntryConfirmDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// If this is left null, the cancel and close actions do nothing, because each handler invokes
    /// it behind a null check.
    /// </summary>
    public Action OnCancle { get; set; }

    public Action OnComfirm { get; set; }


    private void OnCloseBtnClick(object sender, MouseButtonEventArgs e)
    {
        OnCancle?.Invoke();
    }

    private void OnCancleBtnClick(object sender, RoutedEventArgs e)
    {
        OnCancle?.Invoke();
    }

    private void OnSaveBtnClick(object sender, RoutedEventArgs e)
    {
        OnComfirm?.Invoke();
    }
}
