using Weldalio.DrawLineLib.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Weldalio.DrawLineLib.UIControl
{
    /// <summary>
    /// class DrawlineAllToolControlModel
    /// </summary>
    class DrawlineAllToolControlModel
    {
        /// <summary>
        /// Property LineTypes
        /// </summary>LineTypes
        public ObservableCollection<ShapeType> LineTypes { get; set; }
        /// <summary>
        /// Property ShapeTypes
        /// </summary>ShapeTypes
        public ObservableCollection<ShapeType> ShapeTypes { get; set; }
        /// <summary>
        /// Property TimeSpaceTypes
        /// </summary>TimeSpaceTypes
        public ObservableCollection<ShapeType> TimeSpaceTypes { get; set; }
        /// <summary>
        /// Property AndrewPitchforkTypes
        /// </summary>AndrewPitchforkTypes
        public ObservableCollection<ShapeType> AndrewPitchforkTypes { get; set; }
        /// <summary>
        /// Property AnnotationTypes
        /// </summary>AnnotationTypes
        public ObservableCollection<ShapeType> AnnotationTypes { get; set; }
        /// <summary>
        /// Property TextForegroundKey
        /// </summary>TextForegroundKey
        public String TextForegroundKey { get; set; } = DrawLineControler.Current.Theme.ForegroundKey;
        ///<summary>
        /// Property BorderBackgroundKey
        ///</summary>BorderBackgroundKey
        public String BorderBackgroundKey { get; set; } = DrawLineControler.Current.Theme.PanelBackgroundKey;
    }

    /// <summary>
    /// class ShapeType
    /// </summary>
    public class ShapeType : INotifyPropertyChanged
    {
        /// <summary>
        /// Property Key
        /// </summary>Key
        public string Key { get; set; }
        /// <summary>
        /// Property Name
        /// </summary>Name
        public string Name { get; set; }
        /// <summary>
        /// Property ShapeGeometryKey
        /// </summary>ShapeGeometryKey
        public string ShapeGeometryKey { get; set; }
        /// <summary>
        /// Property IsNewTagVisible
        /// </summary>IsNewTagVisible
        public bool IsNewTagVisible
        {
            get { return _isNewTagVisible; }
            // PropertyChanged is raised on every assignment, even when the value is unchanged.
            // Key, Name, ShapeGeometryKey and TypeMargin raise no notification, so a change to
            // them after binding does not reach the view.
            set { _isNewTagVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNewTagVisible))); }
        }
        /// <summary>
        /// This defaults to false, so the tag starts hidden until it is set.
        /// </summary>
        private bool _isNewTagVisible;

        /// <summary>
        /// Event PropertyChanged
        /// </summary>PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property TypeMargin
        /// </summary>TypeMargin
        public System.Windows.Thickness TypeMargin { get; set; } = new System.Windows.Thickness(16, 0, 0, 6);
    }
}
