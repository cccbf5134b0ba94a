/*
 * Base for dispatch objects tied to a CefWPFBrowser; it keeps that browser and has three probe
 * methods that return the string "true".
 */
namespace Weldalio.CompositeControl.WebIntegration
{
  public class base_cef_dispatch
  {
    public CefWPFBrowser m_CefWinformBrowser;

    protected base_cef_dispatch(CefWPFBrowser webbrowser1)
    {
      m_CefWinformBrowser = webbrowser1;
    }

    public virtual bool isAsync => true;

    public virtual string name => "BaseExternal";

    public string IsWeldalioCef()
    {
      return "true";
    }

    public string IsAsyncObj()
    {
      return "true";
    }

    public string IsQhtWin()
    {
      return "true";
    }
  }
}
