/*
 * Shows a popup keyboard whose digit and letter keys are laid out in a new random order each time
 * an instance is built, and reports key presses through events. Init fills ButtonGrid with keys
 * shuffled by RandomSortList. ButtonGrid_Click then dispatches on the clicked button's text:
 * special keys raise Delete, Clear or Confirm or flip the letter case. Any other key raises Input
 * with the original event args, so subscribers read the pressed key from e.OriginalSource.
 */
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// SoftKeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class SoftKeyBoard : Popup
    {

        public event EventHandler Delete;
        public event EventHandler Clear;
        public event EventHandler Confirm;
        public event KeyBoardInputEventHandler Input;

        public delegate void KeyBoardInputEventHandler(object sender, RoutedEventArgs e);
        public SoftKeyBoard(string inputTitle=null)
        {
            InitializeComponent();
            Init();
            FullKeyboardTitle.Text = inputTitle;

        }
        private void Init()
        {
            // All ten digits, shuffled, go into the first group of keys (fixed argument 0), one
            // per loop index.
            var num = RandomSortList(Enumerable.Range(0, 10).ToList());
            for (int i = 0; i < num.Count();i++)
            {
                Button button = new Button()
                {
                    Content = num[i].ToString(),
                    Style = Application.Current.Resources["btnNum"] as Style
                };

                ButtonGrid.AddChildFLight(button, i, 0, 1, 1);
            }

            // Codes 65 to 90 are A to Z; after shuffling they fill groups of 10, 10 and 6 keys,
            // each loop reading from its own offset (0, 10, 20), so every letter appears exactly
            // once.
            var alfabel = RandomSortList(Enumerable.Range(65, 26).ToList());
            for (int i = 0; i < 10; i++)
            {
                Button button = new Button()
                {
                    Content = Convert.ToChar(alfabel[i]).ToString(),
                    Style = Application.Current.Resources["btnNum"] as Style
                };

                ButtonGrid.AddChildFLight(button, i, 1, 1, 1);
            }

            for (int i = 0; i < 10; i++)
            {
                Button button = new Button()
                {
                    Content = Convert.ToChar(alfabel[10+i]).ToString(),
                    Style = Application.Current.Resources["btnNum"] as Style
                };

                ButtonGrid.AddChildFLight(button, i, 2, 1, 1);
            }
            for (int i = 0; i < 6; i++)
            {
                Button button = new Button()
                {
                    Content = Convert.ToChar(alfabel[20+i]).ToString(),
                    Style = Application.Current.Resources["btnNum"] as Style
                };

                ButtonGrid.AddChildFLight(button, i, 3, 1, 1);
            }

        }

        private void ButtonGrid_Click(object sender, RoutedEventArgs e)
        {
            // Assumes every click routed here comes from a Button; special keys are recognised
            // only by their exact text.
            Button btn = (Button)e.OriginalSource;
            if ((string)btn.Content == "DEL")
            {
                Delete?.Invoke(sender, e);
            }
            else if ((string)btn.Content == "AC")
            {
                Clear?.Invoke(sender, e);
            }
            else if ((string)btn.Content == "确认")
            {
                Confirm?.Invoke(sender, e);
                // Confirm subscribers run before the popup closes.
                this.IsOpen = false;
            }
            else if ((string)btn.Content == "A/a")
            {
                int Count = ButtonGrid.Children.Count;
                // Starts at child 14 and expects every later child to be a Button with non-empty
                // string text. A first character above 90 counts as lowercase and is raised, and
                // anything else is lowered: "q" (113) becomes "Q", "Q" (81) becomes "q", and "7"
                // (55) is lowered and stays "7".
                for (int i = 14; i < Count; i++)
                {
                    var Ibtn = ButtonGrid.Children[i] as Button;
                    string str = Ibtn.Content as string;
                    Ibtn.Content = str[0] > 90 ? str.ToUpper() : str.ToLower();
                }
            }
            else
            {
                // The sender passed on is the element this handler is attached to, not the popup.
                Input?.Invoke(sender, e);
            }
        }
        public List<T> RandomSortList<T>(List<T> ListT)
        {
            Random random = new Random();
            List<T> newList = new List<T>();
            foreach (T item in ListT)
            {
                // Inserting each item at a random index from 0 to the current count gives a random
                // order. With 0,1,2 and draws 0, 0, 1: [0], then 1 at index 0 gives [1,0], then 2
                // at index 1 gives [1,2,0]. The input list is not changed, and an empty input
                // returns an empty list.
                newList.Insert(random.Next(newList.Count + 1), item);
            }
            return newList;
        }
    }
}
