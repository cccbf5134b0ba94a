/*
 * Provides the verification input of the login form: a text box next to a random four-digit number
 * that the user must copy, or a masked password box in password mode. The current number is kept
 * in TargetVerifyText so callers can compare it with GetVerifyInputBoxText. Clicking the number or
 * calling UpdateVerifyNum draws a new number and empties both inputs. setPasswordMode swaps which
 * prebuilt panel is the Content, and SetMarkContent and GetVerifyInputBoxText follow the same
 * flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Product.B2B.BaseControl;
using Weldalio.UI.Controls;

namespace Product.B2B
{
  public class VerifyControl : UserControl
  {
    /// <summary>
    /// Selects which panel and input box the other methods act on; it stays false until
    /// setPasswordMode is called.
    /// </summary>
    bool passwordMode;

    public VerifyMarkTextBox InputBox = new VerifyMarkTextBox { TabIndex = 2, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
    VerifyPasswordTextBox password = new VerifyPasswordTextBox { TabIndex = 2, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };

    private Image NumbImg = new System.Windows.Controls.Image();

    private Label NUmbLab = new Label { Padding = new Thickness(2), Height = 25, VerticalAlignment = VerticalAlignment.Center, HorizontalContentAlignment=HorizontalAlignment.Right };

    public TextBlockWithWordSpace NumbBlock = new TextBlockWithWordSpace { Height = 25, FontSize = 20, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };

    public String TargetVerifyText = string.Empty;

    DockPanel maindoc = new DockPanel { LastChildFill = true };

    DockPanel passdoc = new DockPanel { LastChildFill = true };

    public VerifyControl()
    {
      // NumbBlock is added before InputBox. With LastChildFill set, the later InputBox takes the
      // remaining width and the number stays at the right edge.
      maindoc.AddChild(NumbBlock, Dock.Right);
      maindoc.AddChild(InputBox, Dock.Right);
      passdoc.AddChild(password, Dock.Right);

      this.BorderThickness = new Thickness(1);

      NumbBlock.SetNumber(GetRandom(), 1);

      this.SetBorderBrushKey("BaseBrush.Border");

      NumbBlock.PreviewMouseLeftButtonDown += NumbBlock_PreviewMouseLeftButtonDown;
      Content = maindoc;
    }
    public void setPasswordMode(bool b)
    {
      passwordMode = b;
      if (passwordMode)
      {
        Content = passdoc;
      }
      else
      {
        Content = maindoc;
      }
    }

    public void SetMarkContent(string value)
    {
      if (passwordMode)
        password.SetMarkContent(value);
      else
        InputBox.SetMarkContent(value);

    }

    public void UpdateVerifyNum()
    {
      NumbBlock.SetNumber(GetRandom(), 2);
      Clear();
    }
    public void Clear()
    {
      InputBox.Clear();
      password.Clear();
    }
    #region ---------核心方法----------
    void NumbBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      this.UpdateVerifyNum();
    }

    private String GetRandom()
    {
      // Next(1000, 10000) excludes the upper bound, so the code always falls between 1000 and
      // 9999, for example 4821.
      Random num = new Random();
      TargetVerifyText = num.Next(1000, 10000).ToString();
      return TargetVerifyText;
    }

    public string GetVerifyInputBoxText()
    {
      if (passwordMode)
        return password.Password;
      else
        return InputBox.Text;
    }
    #endregion
  }
}
