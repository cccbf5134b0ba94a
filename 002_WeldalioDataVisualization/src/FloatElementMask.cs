/*
 * Provides a canvas for floating UI elements and groups them by a function key, so the elements of
 * one key can be taken off together. AddElement puts each element on the canvas and in its key's
 * list, and ClearAll empties both.
 */
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization
{
    public class FloatElementMask : Canvas, IFloatElementMask
    {
        private Dictionary<string, List<UIElement>> DicFuncToElements = new Dictionary<string, List<UIElement>>();        
      
        public FloatElementMask()
        {
            // With a null background, the empty areas of the canvas take no mouse input.
            Background = null;

            SizeChanged += ElementMask_SizeChanged;          

        }

        public  void ClearAll()
        {
            Children.Clear();

            DicFuncToElements.Clear();
        }

        public void AddElement(string funcType, UIElement element)
        {
            Children.Add(element);

            List<UIElement> li;
            if(!DicFuncToElements.TryGetValue(funcType,out li))
            {
                li = new List<UIElement>();
            }

            li.Add(element);

            DicFuncToElements[funcType] = li;

        }

        public void ClearElement(UIElement element)
        {
            Children.Remove(element);
        }

        public void ClearElementByFunc(string funcType)
        {
            List<UIElement> li;
            // A key with no list leaves the canvas unchanged.
            if (DicFuncToElements.TryGetValue(funcType,out li))
            {
                foreach (UIElement element in li)
                {
                    Children.Remove(element);
                }
            }
        }

        private void ElementMask_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        public Canvas AsCanvas()
        {
            return this;
        }
       
    }
}
