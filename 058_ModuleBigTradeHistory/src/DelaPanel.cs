/*
 * DelaPanel is a one-row control that lays out time, price, count and bitcount labels side by
 * side, each a quarter of the row width. SetData fills three of the labels. The count label's
 * content is a VolumeMask, which SetMask creates on its first call and updates in place after
 * that. VolumeMask pairs a text label with an arrow image chosen by an integer mask. It also
 * listens for theme-change weak events and reloads the image when one arrives, at once if the
 * control is visible or on its next visibility change if not. IsFocus tracks whether the row
 * background is anything other than transparent.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System.Windows.Media.Effects;

namespace Module.BigTradeHistory
{
  public class DelaPanel : UserControl
  {
    /// <summary>
    /// Stays null until SetMask is first called, which is why ClearAll checks it before use.
    /// </summary>
    private VolumeMask mask;
    private bool _IsFocus;
    public void SetMask(string Count, int Mask)
    {
      // The first call builds the mask and makes it the content of countLab. Later calls reuse
      // that instance, so the row's visual tree is not rebuilt.
      if (mask == null)
      {
        mask = new VolumeMask(Count, Mask);
        countLab.Content = mask;
      }
      else
      {
        mask.label.Text = Count;
        mask.ImageMask = Mask;
      }
    }
    public Boolean IsFocus 
    {
      get { return _IsFocus; }
      set { _IsFocus = value; }
    }

    private DockPanel MainPanel = new DockPanel() { LastChildFill = true };
    public TextLabel timeLab = new TextLabel()
    {
      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
      Padding = new Thickness(2, 0, 10, 0),
      BorderThickness = new Thickness(0, 1, 1, 0),
      TextPadding = new Thickness(0)
    };

    public TextLabel priceLab = new TextLabel()
    {
      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
      Padding = new Thickness(2, 0, 5, 0),
      BorderThickness = new Thickness(0, 1, 1, 0),
      TextPadding = new Thickness(0)
    };
    public TextLabel countLab = new TextLabel()
    {
      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
      Padding = new Thickness(2, 0, 5, 0),
      BorderThickness = new Thickness(0, 1, 1, 0),
      TextPadding = new Thickness(0)
    };

    public TextLabel bitcountLab = new TextLabel()
    {
      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
      Padding = new Thickness(2, 0, 5, 0),
      BorderThickness = new Thickness(0, 1, 1, 0),
      TextPadding = new Thickness(0)
    };

    /// <summary>
    /// Defaults to -1; nothing in this class assigns any other value.
    /// </summary>
    private int _index = -1;
    public int Index
    {
      get { return _index; }
      set { _index = value; }
    }

    public DelaPanel()
    {
      // DockPanel docks children in the order they are added. bitcountLab takes the right edge,
      // then countLab and priceLab stack to its left, and timeLab, added last, fills what remains
      // because LastChildFill is true. The result, left to right, is time, price, count, bitcount.
      DockPanel.SetDock(timeLab, Dock.Left);
      DockPanel.SetDock(priceLab, Dock.Right);
      DockPanel.SetDock(countLab, Dock.Right);
      DockPanel.SetDock(bitcountLab, Dock.Right);
      MainPanel.Children.Add(bitcountLab);
      MainPanel.Children.Add(countLab);
      MainPanel.Children.Add(priceLab);
      MainPanel.Children.Add(timeLab);

      timeLab.SetBorderBrushKey("Brush.GridLine");
      priceLab.SetBorderBrushKey("Brush.GridLine");
      countLab.SetBorderBrushKey("Brush.GridLine");
      bitcountLab.SetBorderBrushKey("Brush.GridLine");
      bitcountLab.SetForegroundKey("Brush.Macro");
      this.SizeChanged += (sender, e) =>
      {
        // For example, a width of 400 gives 100 to each label except bitcountLab, which gets 98.
        double fWidth = this.ActualWidth / 4;

        timeLab.Width = fWidth;
        priceLab.Width = fWidth;
        countLab.Width = fWidth;
        bitcountLab.Width = fWidth - 2;
      };

      this.Content = MainPanel;
    }

    /// <summary>
    /// The count label is not set here; its text comes only through SetMask.
    /// </summary>
    public void SetData(string time, string price, string bitcount, string priceBrushKey)
    {
      timeLab.Text = time;
      priceLab.Text = price;
      bitcountLab.Text = bitcount;
      priceLab.SetForegroundKey(priceBrushKey);
    }

    public void SetFocus()
    {
      this.SetBackgroundKey("Brush.HighLight");
      this.IsFocus = true;
    }

    public void UnFocus()
    {
      this.SetBackgroundKey("Brush.Transparent");
      this.IsFocus = false;
    }

    public void SetColor(string colorkey)
    {
      // Only the exact key "Brush.Transparent" clears IsFocus; any other key, including an unknown
      // one, sets it.
      if(colorkey =="Brush.Transparent")
      {
        this.IsFocus = false;
      }
      else
      {
        this.IsFocus =true;
      }
      this.SetBackgroundKey(colorkey);
    }

    public void ShowBorder()
    {
    }

    public void ClearAll()
    {
      timeLab.Text = "";
      priceLab.Text = "";
      bitcountLab.Text = "";
      if (mask != null)
      {
        mask.label.Text = "";
        // Going through the property with -1 reloads the image with an empty key and resets the
        // label to Brush.TextHighlight.
        mask.ImageMask = -1;
      }
    }

  }

  class VolumeMask : UserControl, System.Windows.IWeakEventListener
  {
    /// <summary>
    /// Starts at -1 so that a constructor call with mask -1 skips the setter branch, leaving the
    /// image source unset.
    /// </summary>
    private int _ImageMask = -1;
    public TextLabel label = new TextLabel();
    private Image image = new Image()
    {
      Height = 12,
      Margin = new Thickness(0, 2, 0, 0)
    };
    private string DrawingImageKey = string.Empty;
    /// <summary>
    /// Set by ReceiveWeakEvent while the control is hidden, and cleared after the reload on the
    /// next visibility change.
    /// </summary>
    private bool _reloadPending;
    public VolumeMask(string count, Int32 mask)
    {
      StackPanel MainPanel = new StackPanel()
      {
        Orientation = Orientation.Horizontal
      };
      string countStr = count;
      label.Text = countStr;
      ImageMask = mask;
      MainPanel.Children.Add(label);
      MainPanel.Children.Add(image);
      ThemeColorEventMananger.AddListener(Theme.current, this);
      this.IsVisibleChanged += (sender, e) =>
      {
        // The handler runs on every visibility change, but the reload happens only when the
        // control becomes visible with a pending flag. The flag is cleared first, so each pending
        // reload is done once.
        if (this.IsVisible && _reloadPending)
        {
          _reloadPending = false;
          image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
        }
      };
      this.Content = MainPanel;
    }

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
    {
      // Hidden rows defer the reload until shown; returning true still marks the event as handled.
      if (!this.IsVisible)
      {
        _reloadPending = true;
        return true;
      }
      image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
      return true;
    }

    public Int32 ImageMask
    {
      get { return _ImageMask; }
      set
      {
        // An unchanged value skips both the image reload and the recolouring.
        if (_ImageMask != value)
        {
          string brushKey = "Brush.TextHighlight";
          // The cases are: 1 gives Brush.Fall with a down arrow, 5 gives Brush.Rise with an up
          // arrow, -1 gives no image key and the highlight brush, and any other value gives a
          // white up arrow with the highlight brush.
          if (value == 1)
          {
            brushKey = "Brush.Fall";
            DrawingImageKey = "DrawingGroup.TradeDownArrowGreen";
          }
          else if (value == 5)
          {
            brushKey = "Brush.Rise";
            DrawingImageKey = "DrawingGroup.TradeUpArrowRise";
          }
          else if (value == -1)
          {
            DrawingImageKey = "";
          }
          else
          {
            DrawingImageKey = "DrawingGroup.TradeUpArrowWhite";
          }
          image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
          label.SetForegroundKey(brushKey);
        }
        _ImageMask = value;
      }
    }
  }
}
