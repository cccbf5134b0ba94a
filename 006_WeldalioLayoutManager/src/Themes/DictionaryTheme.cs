/*
 * Abstract theme that carries its styles as a ResourceDictionary passed to the constructor,
 * instead of a resource URI, so GetResourceUri returns null.
 */
using System;
using System.Windows;

namespace Weldalio.LayoutManager.Themes
{
  public abstract class DictionaryTheme : Theme
  {
    #region Constructor

    /// <summary>
    /// Leaves ThemeResourceDictionary null.
    /// </summary>
    public DictionaryTheme() : base()
    {
    }

    public DictionaryTheme(ResourceDictionary themeResourceDictionary) :
      base()
    {
      ThemeResourceDictionary = themeResourceDictionary;
    }
    #endregion


    #region Properties

    public ResourceDictionary ThemeResourceDictionary
    {
      get;
      // Only the constructors of this class can assign it.
      private set;
    }

    #endregion Properties
    #region Methods

    public override Uri GetResourceUri()
    {
      return null;
    }

    #endregion
  }
}
