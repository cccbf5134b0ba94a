/*
 * Bindable item for one group entry: a name, an optional image built from a drawing source, and a
 * checked flag. Group, GroupImg and IsChecked are stored through the base class's
 * OnPropertyChanged helper under their property names, while IsFlexibleGroup is a plain property
 * with no notification.
 */
using System.Windows.Media;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    public class DiyGroupItem : NotifyPropertyChanged
    {       
        string group;
        public string Group
        {
            get
            {
                return group;
            }
            set
            {
                OnPropertyChanged<string>(value, ref group, "Group");
            }
        }
        Image groupImg;
        public Image GroupImg
        {
            get
            {
                return groupImg;
            }
            set
            {
                OnPropertyChanged(value, ref groupImg, "GroupImg");
            }
        }

        /// <summary>The item is the flexible group (<see cref="Weldalio.Interface.DiyGroup.FlexibleGroup"/>).</summary>
        public bool IsFlexibleGroup { get; set; }

        bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { OnPropertyChanged(value, ref isChecked, "IsChecked"); }
        }
        public DiyGroupItem(string _group,ImageSource _groupDrawingImage=null)
        {            
            Group = _group;
            // Without a source, GroupImg stays null, so bindings to it get no image rather than an
            // empty Image.
            if (_groupDrawingImage != null)
            {
                GroupImg = new Image { Source = _groupDrawingImage};                
            }
        }
    }
}
