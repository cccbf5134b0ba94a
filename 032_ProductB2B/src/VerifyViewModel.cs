/*
 * Bindable state for the verification input, with each property raising change notifications. The
 * constructor sets the SSL default-pin checkbox and the input field from SecureSocketsLayer's
 * shared flags. RefreshVerifyText later fills or clears the input text according to the selected
 * item and that checkbox.
 */
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B;

/// <summary>
/// 文件验证数据绑定对象
/// </summary>
public class VerifyViewModel : NotifyPropertyChanged
{
    private List<VerifyListItem> allVerifyTypeItems;
    private List<VerifyListItem> verifyComboxItemsSource;
    private VerifyListItem verifyComboxSelectedItem;
    private string verifyControlTextValue;
    private bool verifyControlVisable;
    private string targetVerifyTextValue;
    private bool verifyControlEnable;
    private bool verifyInputBoxFocus;
    private bool sslDefaultChecked;
    private bool sslDefaultVisable;

    public VerifyViewModel()
    {
        // There are three cases. A forced default pin hides the checkbox and the input, with the
        // checkbox checked. A forced custom pin hides the checkbox, leaves it unchecked and shows
        // the input. Otherwise both are shown and the checkbox starts checked.
        if (SecureSocketsLayer.Instanse.ForceDefaultPinCode)
        {
            SSLDefaultVisable = false;
            SSLDefaultChecked = true;
            VerifyControlVisable = false;
        }
        else if (SecureSocketsLayer.Instanse.ForceDiyPinCode)
        {
            SSLDefaultVisable = false;
            SSLDefaultChecked = false;
            VerifyControlVisable = true;
        }
        else
        {
            SSLDefaultVisable = true;
            SSLDefaultChecked = true;
            VerifyControlVisable = true;
        }
    }

    /// <summary>
    /// 文件类型选项集合
    /// </summary>
    public List<VerifyListItem> AllVerifyTypeItems
    {
        get { return allVerifyTypeItems; }
        set { SetProperty(ref allVerifyTypeItems, value); }
    }

    public List<VerifyListItem> VerifyComboxItemsSource
    {
        get { return verifyComboxItemsSource; }
        set { SetProperty(ref verifyComboxItemsSource, value); }
    }

    public VerifyListItem VerifyComboxSelectedItem
    {
        get { return verifyComboxSelectedItem; }
        set { SetProperty(ref verifyComboxSelectedItem, value); }
    }

    public string VerifyControlTextValue
    {
        get { return verifyControlTextValue; }
        set { SetProperty(ref verifyControlTextValue, value); }
    }

    public bool VerifyControlVisable
    {
        get { return verifyControlVisable; }
        set { SetProperty(ref verifyControlVisable, value); }
    }

    public string TargetVerifyTextValue
    {
        get { return targetVerifyTextValue; }
        set { SetProperty(ref targetVerifyTextValue, value); }
    }

    /// <summary>
    /// 文件文本框是否可编辑
    /// </summary>
    public bool VerifyControlEnable
    {
        get { return verifyControlEnable; }
        set { SetProperty(ref verifyControlEnable, value); }
    }


    public bool VerifyInputBoxFocus
    {
        get { return verifyInputBoxFocus; }
        set { SetProperty(ref verifyInputBoxFocus, value); }
    }

    /// <summary>
    /// 国密默认验证
    /// </summary>
    public bool SSLDefaultChecked
    {
        get { return sslDefaultChecked; }
        set { SetProperty(ref sslDefaultChecked, value); }
    }

    public bool SSLDefaultVisable
    {
        get { return sslDefaultVisable; }
        set { SetProperty(ref sslDefaultVisable, value); }
    }

    public void SetVerifyInputBoxFocus()
    {
        // Resetting to false first means every call ends with a change from false to true.
        VerifyInputBoxFocus = false;
        VerifyInputBoxFocus = true;
    }

    /// <summary>
    /// 刷新文本内容
    /// </summary>
    public void RefreshVerifyText()
    {
        // When the SSL item is selected and the default checkbox is checked, the input is locked
        // and filled with the fixed text. Any other case unlocks the input and clears it, so a
        // typed value is discarded on every refresh.
        if (VerifyComboxSelectedItem.type == VerifyType.SSLEncryption && SSLDefaultChecked)
        {
            VerifyControlEnable = false;
            VerifyControlTextValue = "300033";
        }
        else
        {
            VerifyControlEnable = true;
            VerifyControlTextValue = string.Empty;
        }
    }
}
