/*
 * Holds one tag's key text, value text, key colour resource key, font size, a string list and an
 * Extension field. Each setter raises the inherited OnPropertyChanged without comparing against
 * the old value, so reassigning an identical value still notifies bindings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Weldalio.Plugins
{
    public class MultiTagsModel:ViewModeBase
    {
        private string _key;
        public string Key
        {
            get => _key;
            set
            {
                _key = value;
                OnPropertyChanged();
            }
        }

        private string _value;
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
            }
        }

        private List<string> _tag;
        public List<string> Tags
        {
            get => _tag;
            set
            {
                _tag = value;
                OnPropertyChanged();
            }
        }

        //Key字体颜色
        private string _keyForegroundKey;
        public string KeyForegroundKey
        {
            get => _keyForegroundKey;
            set
            {
                _keyForegroundKey = value;
                OnPropertyChanged();
            }
        }

        private double _fontSize;
        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Extension is a plain field, so changing it raises no notification. MultiTagsViewModel
        /// reads it when invoking its click and hover callbacks.
        /// </summary>
        public string Extension;
    }
}
