/*
 * WPF on-screen keyboard that lays out 38 buttons in a random order: 26 lowercase letters, 10
 * digits, underscore and dot. The order is chosen once in the constructor using a cryptographic
 * random generator, and the buttons are added to _Panel in that order. Clicking a button passes
 * its text to the OnKeyDown delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Product.B2B
{
    /// <summary>
    /// 安全键盘控件
    /// </summary>
    public partial class SafeKeyboard : UserControl
    {


        public delegate void OnKeyDownEvent(string key);
        public delegate void OnBackspaceEvent();

        public OnKeyDownEvent OnKeyDown { get; set; }

        public OnBackspaceEvent OnBackspace { get; set; }

        string[] AlphableTable = new string[] {
            "a",
            "b",
            "c",
            "d",
            "e",
            "f",
            "g",
            "h",
            "i",
            "j",
            "k",
            "l",
            "m",
            "n",
            "o",
            "p",
            "q",
            "r",
            "s",
            "t",
            "u",
            "v",
            "w",
            "x",
            "y",
            "z"
        };
        string[] NumerationTable = new string[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"
        };
        string[] SpecialCharacterTable = new string[]{
            "_",
            "."
        };

        public SafeKeyboard()
        {
            // This must run first, because _Panel is created by the XAML initialization used
            // below.
            InitializeComponent();

            //RandomNumber
            List<string> RandomTable = new List<string>();
            RandomTable.AddRange(AlphableTable);
            RandomTable.AddRange(NumerationTable);
            RandomTable.AddRange(SpecialCharacterTable);


            // Unfilled slots stay null, and the loop below treats null as a free slot.
            string[] outputList = new string[RandomTable.Count];
            for (int i = 0; i < RandomTable.Count; i++)
            {
                int seed;
                do
                {
                    // Four random bytes read as a uint, taken modulo 38, give a slot from 0 to 37;
                    // a value of 100 gives slot 24. Occupied slots are drawn again, so the last
                    // character may need many draws, since each draw hits the single free slot
                    // with probability 1/38.
                    using (var generator = RandomNumberGenerator.Create()) { var bytes = new byte[4]; generator.GetBytes(bytes); seed = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)RandomTable.Count); }
                }
                while (!string.IsNullOrEmpty(outputList[seed])); //若该位置已有值，则重新生成位置
                // Each character is placed exactly once, so every slot is filled when the loop
                // ends.
                outputList[seed] = RandomTable[i];
            }

            foreach (var item in outputList)
            {
                Button button = new Button();
                button.Content = item;
                button.Height = 30;
                button.Width = 30;
                button.Click += Btn_Click;
                _Panel.Children.Add(button);
            }
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            // OnKeyDown must be assigned before any click, because it is invoked without a null
            // check.
            this.OnKeyDown((sender as Button).Content.ToString());
        }
    }
}
