/*
 * Shows a centered text in a fixed 77 by 26 bordered box and carries a grid position, a derived
 * slot index, an identifier and a security value. The constructor stores the position, computes
 * the index from it, then styles the border through theme brush keys and makes it the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Newtonsoft.Json;
using Product.B2B;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    public class ItemControl : UserControl
    {
        private ControlId id;
        private int _selfIndex;
        private PositionForZHwin _pz = new PositionForZHwin(0, 0);
        private ShowTipTextBlock user_text = new ShowTipTextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private Border user_bor = new Border { BorderThickness = new System.Windows.Thickness(1), Width = 77, Height = 26 };
        private Security _sec = Security.BadSecurity;

        public ItemControl(int x, int y, ControlId id)
        {
            this.id = id;
            // Writes into the default position object; assigning a new pz later leaves SelfIndex
            // unchanged.
            pz.x = x;
            pz.y = y;
            selfMapping(x, y);

            user_bor.Padding = new System.Windows.Thickness(3);
            BorderExtension.SetBorderBrushKey(user_bor, BrushKeys.L2);
            BorderExtension.SetBackgroundKey(user_bor, BrushKeys.T3);
            user_bor.Child = user_text;
            Content = user_bor;
        }

        public PositionForZHwin pz
        {
            get { return _pz; }
            set { _pz = value; }
        }

        public string Text
        {
            get { return user_text.Text; }
            set { user_text.Text = value; }
        }

        public Security Sec
        {
            get { return _sec; }
            set { _sec = value; }
        }

        public int SelfIndex
        {
            get { return _selfIndex; }
            set { _selfIndex = value; }
        }

        public ControlId Id
        {
            get { return id; }
            set { id = value; }
        }

        private void selfMapping(int x, int y)
        {
            // Row-major slot number: x = 2, y = 3 gives 19; indexes stay distinct only while y is
            // 0 to 7.
            SelfIndex = 8 * x + y;
        }
    }
}
