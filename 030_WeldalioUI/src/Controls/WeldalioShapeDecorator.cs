/*
 * Owns one adorner of type T for an element. The adorner is created on first access, and IsAdorned
 * then tracks the element's visibility. IsShowAdorned turns the adorner on or off by setting
 * IsAdorned and CanDraw, and redraws it only when CanDraw actually changes.
 */
using System;
using System.Windows;

namespace Weldalio.UI.Controls
{
    public class WeldalioShapeDecorator<T> where T : WeldalioShapeAdorner
    {
        public WeldalioShapeDecorator(UIElement element)
        {
            _element = element;
            _element.IsVisibleChanged += VisibleChanged;
        }

        private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reading Decorator creates the adorner if needed, so the first visibility change
            // already builds it.
            var isVisible = (bool)e.NewValue;
            if (Decorator != null)
            {
                Decorator.IsAdorned = isVisible;
            }
        }

        private T? _decorator;
        private UIElement _element;

        /// <summary>
        /// 获取内部装饰器
        /// </summary>
        public T? Decorator
        {
            get
            {
                if (_decorator == null)
                {
                    // T needs a public constructor that takes the element; Activator throws when
                    // none exists. A result that is not a T leaves the field null, so creation is
                    // tried again on the next read.
                    object? adorner = Activator.CreateInstance(typeof(T), _element);
                    if (adorner is T converAdorner)
                    {
                        _decorator = converAdorner;
                    }
                }
                return _decorator;
            }
        }

        public bool IsShowAdorned
        {
            get
            {
                return Decorator != null && Decorator.IsAdorned && Decorator.CanDraw;
            }
            set
            {
                if (Decorator == null)
                {
                    return;
                }

                // True attaches the adorner and lets it draw. False only clears CanDraw: the
                // adorner stays in the layer but draws nothing. Example: after true then false,
                // IsAdorned stays true, CanDraw becomes false, and the forced redraw leaves it
                // blank.
                if (value)
                {
                    Decorator.IsAdorned = true;
                }

                // Redraws only when CanDraw really changes, so setting the same value again costs
                // no render.
                if (!value.Equals(Decorator.CanDraw))
                {
                    Decorator.CanDraw = value;
                    Decorator.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// 刷新装饰器
        /// </summary>
        public void RefreshDecorator()
        {
            if (Decorator != null)
            {
                Decorator.InvalidateVisual();
            }
        }
    }

}
