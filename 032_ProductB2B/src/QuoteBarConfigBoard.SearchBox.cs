/*
 * Keeps the board's list of chosen securities in the same order as their chips in the input
 * paragraph, and builds a small prompt window that shows a message and a closing button.
 * SortMainList reads the InlineUIContainer elements of pa and numbers them by position. It copies
 * each number onto the MainControlList entry whose security equals the chip's Tag, then sorts a
 * copy and writes it back slot by slot. make_Tip only builds the window, and the caller decides
 * when and how to show it. The static fields are shared by every instance of the board.
 */
using Weldalio.Core;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Product.B2B
{
    public partial class QuoteBarConfigBoard : UserControl, ISetThreeSecurity
    {

        static Thickness InputBoxEmptyPadding = new Thickness(0, 0, 0, 0);
        static Thickness InputBoxDefautPadding = new Thickness(0, 0, 0, 0);

        #region 证券输入搜索框
        public enum ResultType
        {
            Nomal = 0,  
            NoStrategy = 1,
            Lodding = 2,
            NoResult = 3,
            NoResultEditMode = 4,
        };

        /// <summary>
        /// 标志是否为加载函数
        /// </summary>
        public static bool IsReload = false;

        /// <summary>
        /// Static, so one value is shared by every board instance in the process.
        /// </summary>
        public static bool BeforeHand_ReSet = false;
        /// <summary>
        /// A static collection, so every board instance reads and changes the same list.
        /// </summary>
        public static ObservableCollection<Security> SecurityInputboxList = new ObservableCollection<Security>();   //所有证券的list

        //排序输入框
        public void SortMainList()
        {
            // Only chip containers are kept and plain Runs of typed text are skipped, so the
            // numbering counts chips alone. Example: inlines [chip A, run, chip B] give A=1 and
            // B=2.
            List<Inline> Inline_in_controls = pa.Inlines.Where(it => it is InlineUIContainer).ToList();
            int i = 0;
            foreach (InlineUIContainer uic in Inline_in_controls)
            {
                i++;
                (uic.Child as TitleBoxSeachItem).SortId = i;
            }
            // Each matched container is removed from the working list. Two entries with the same
            // security therefore take consecutive chips instead of both taking the first. An entry
            // with no matching chip keeps its previous SortId, which is 0 for a new one, so it
            // sorts ahead of the numbered entries.
            foreach (TempItemInputBox temp in MainControlList)
            {
                for (int j = 0, len = Inline_in_controls.Count; j < len; j++)
                {
                    InlineUIContainer uic = Inline_in_controls[j] as InlineUIContainer;
                    if (uic != null)
                    {
                        TitleBoxSeachItem ItemShowInline = uic.Child as TitleBoxSeachItem;
                        if (ItemShowInline != null)
                        {
                            if (ItemShowInline.Tag.Equals(temp.Securityzs))
                            {
                                temp.SortId = ItemShowInline.SortId;
                                Inline_in_controls.Remove(Inline_in_controls[j]);
                                break;
                            }
                        }
                    }
                }
            }
            // Sorting a copy and then assigning by index keeps the same collection object and its
            // count. List.Sort is not stable, so entries with equal SortId may change their
            // relative order. Example: MainControlList [B, A] with SortIds 2 and 1 ends as [A, B].
            List<TempItemInputBox> temp2 = MainControlList.ToList();
            temp2.Sort(delegate (TempItemInputBox rep1, TempItemInputBox rep2)//冒泡顺序
            {
                if (rep1.SortId > rep2.SortId)
                {
                    return 1;
                }
                else if (rep1.SortId == rep2.SortId)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            });
            int k = 0;
            foreach (TempItemInputBox temp in temp2)
            {
                MainControlList[k] = temp;
                k++;
            }
        }


        /// <summary>
        /// Returns the window without showing it. The window sizes to its content, has a 300 by 130
        /// minimum and cannot be resized.
        /// </summary>
        public static WeldalioWindow make_Tip(string yourTip)//弹出提示
        {
            WeldalioWindow window = new WeldalioWindow(false, false)
            {
                Padding = new Thickness(5),
                Title = "提示",
                MinWidth = 300,
                MinHeight = 130,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };

            // The title text and the hiding of the maximize and minimize buttons are applied once
            // the window has loaded, not at construction, and ResizeMode is set again there.
            window.Loaded += (s1, e1) =>
            {
                window.SetTitleContent("提示");
                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
                window.ResizeMode = ResizeMode.NoResize;
            };

            Grid g1 = new Grid();

            // Row heights are 30 for an empty top row, 60 for the message and 30 for the button.
            RowDefinition rd_1 = new RowDefinition(); rd_1.Height = new GridLength(30);
            RowDefinition rd_2 = new RowDefinition(); rd_2.Height = new GridLength(60);
            RowDefinition rd_3 = new RowDefinition(); rd_3.Height = new GridLength(30);

            g1.RowDefinitions.Add(rd_1);
            g1.RowDefinitions.Add(rd_2);
            g1.RowDefinitions.Add(rd_3);

            g1.Margin = new Thickness(8);




            Label ll = new Label();
            ll.HorizontalAlignment = HorizontalAlignment.Center;
            ll.Content = yourTip;


            WeldalioPrimaryButton btn1 = new WeldalioPrimaryButton();

            DockPanel dd = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 0, 2, 0),
            };


            dd.Children.Add(btn1);
            DockPanel.SetDock(btn1, Dock.Right);
            // This button is the only element in the content that closes the prompt.
            btn1.Click += (s2, e2) =>
            {
                window.Close();
            };

            g1.Children.Add(ll);
            g1.Children.Add(dd);

            Grid.SetRow(dd, 2);
            Grid.SetRow(ll, 1);

            window.Content = g1;

            return window;
        }
        #endregion  
    }
}
