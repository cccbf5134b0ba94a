/*
 * Holds two dependency-property values for MyLanguageNameValidationRule to read through its
 * CurrentGroup: whether the item being named is a group, and its name before editing.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Component
{
    public class AttachedValidationDependencyObject : DependencyObject
    {
        /// <summary>
        /// Registered with RegisterAttached, but read and written through the instance wrapper
        /// below on this object; the default is false.
        /// </summary>
        public static readonly DependencyProperty IsGroupProperty =
            DependencyProperty.RegisterAttached("IsGroup", typeof(bool), typeof(AttachedValidationDependencyObject), new UIPropertyMetadata(false));

        public bool IsGroup
        {
            get => (bool)GetValue(IsGroupProperty);
            set => SetValue(IsGroupProperty, value);
        }

        /// <summary>
        /// The default is an empty string; the validation rule trims this value before comparing.
        /// </summary>
        public static readonly DependencyProperty OriginalNameProperty =
            DependencyProperty.RegisterAttached("OriginalName", typeof(string), typeof(AttachedValidationDependencyObject), new UIPropertyMetadata(string.Empty));

        public string OriginalName
        {
            get => (string)GetValue(OriginalNameProperty);
            set => SetValue(OriginalNameProperty, value);
        }
    }
}
