/*
 * Opens the monitor and UI tool windows as single instances and stores the host context for the
 * rest of the code. Each Open method builds its window on the first call and otherwise brings the
 * existing one forward. A Closed handler clears the field, so the next call builds a new window.
 * Initialize should run first, since it sets the context that WeldalioContexHelper reads.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;

namespace WelmeVan
{
    public class MonitorLauncher : IMonitorLauncher
    {
        /// <summary>
        /// Null whenever no monitor window is open; the window's Closed handler resets it.
        /// </summary>
        MonitorWindow _monitorWindow = null;
        UIToolWindow _uiToolWindow = null;

        public MonitorLauncher()
        {

        }

        public void Initialize(IWeldalioContext weldalioContext)
        {
            // Must run before anything reads WeldalioContexHelper.ApmCenter, which is null until a
            // context is set.
            WeldalioContexHelper.WeldalioConext = weldalioContext;
        }

        public void OpenMonitorWindow()
        {
            if (_monitorWindow is null)
            {
                _monitorWindow = new MonitorWindow();
                _monitorWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                _monitorWindow.Enable_close_window = true;
                _monitorWindow.PreviewKeyDown += _monitorWindow.HandleEscape;    
                // A closed WPF window cannot be shown again, so dropping the reference makes the
                // next Open build a fresh one.
                _monitorWindow.Closed += (sender5, e5) => this._monitorWindow = null;

                _monitorWindow.Show();
            }
            else
                _monitorWindow.Activate();
        }

       

        public void OpenUIToolWindow()
        {
            if (_uiToolWindow is null)
            {
                _uiToolWindow = new UIToolWindow();
                _uiToolWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                _uiToolWindow.Enable_close_window = true;
                _uiToolWindow.PreviewKeyDown += _uiToolWindow.HandleEscape;
                _uiToolWindow.Closed += (sender5, e5) => this._uiToolWindow = null;

                _uiToolWindow.Show();
            }
            else
                _uiToolWindow.Activate();
        }

      
    }


}
