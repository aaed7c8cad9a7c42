/*
 * Keeps the application to a single running instance through a named mutex. A second launch looks
 * for a process with the same name that has a main window, maximizes that window through the Win32
 * ShowWindow call and exits before the normal startup runs.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Windows;

using System.Runtime.InteropServices;

namespace BibleWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        static Mutex singleInstanceMutex = new Mutex(true, "BibliaAppSingleton");
        
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // WaitOne with a zero timeout returns at once; it succeeds in the process that
                // created and owns the named mutex and fails while another process holds it.
                if (!singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
                {
                    var processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    foreach (var process in processes.Where(p => p.MainWindowHandle != IntPtr.Zero))
                    {
                        ShowWindow(process.MainWindowHandle, SW_MAXIMIZE); // show it maximized
                        Environment.Exit(0);
                        return; // prevent showing another form instance
                    }
                }

                base.OnStartup(e);
            }

            catch (Exception)
            {
            }

            
        }

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOWNORMAL = 1;
    }
}
