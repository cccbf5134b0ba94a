/*
 * A Button whose parameterless form is the default button, so Enter clicks it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class OkSellButton : Button
    {
        public OkSellButton()
        {
            IsDefault = true;
        }

        /// <summary>
        /// This form leaves IsDefault unset; a null or empty key leaves Content unset.
        /// </summary>
        public OkSellButton(string content_key = "")
        {
           if (!string.IsNullOrEmpty(content_key))           
               this.SetContentKey(content_key);           
        }
    }
}
